/*
 * Carries the VirtualMachine that was double-clicked to event handlers; it is set once in the
 * constructor and exposed read-only.
 */
using System;

namespace Dravelin.Galactica.Client.Gui.Components
{
	/// <summary>
	/// Summary description for MachineDoubleClickEventArgs.
	/// </summary>
	internal class MachineDoubleClickEventArgs : EventArgs
	{
		private Objects.TaskManagement.VirtualMachine vMachine;

		internal MachineDoubleClickEventArgs(Objects.TaskManagement.VirtualMachine vMachine)
		{
			this.vMachine = vMachine;
		}

		internal Objects.TaskManagement.VirtualMachine VMachine
		{
			get { return vMachine; }
		}
	}
}
