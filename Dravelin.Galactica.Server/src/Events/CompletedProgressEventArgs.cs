/*
 * Passes the outcome of a finished operation to event handlers: a status, the exception supplied
 * by the raiser, and the machine it concerns. Status and Error are fixed at construction.
 */
using System;
using Dravelin.Galactica.Server.Events;
using Dravelin.Galactica.Server.Common;

namespace Dravelin.Galactica.Server.Events
{
	[Serializable]
	public class CompletedProgressEventArgs: EventArgs
	{
		private CompletedProgressStatus status;
		private VirtualMachineId machineId;
		private Exception error;

		public CompletedProgressEventArgs(CompletedProgressStatus status, Exception error, VirtualMachineId machineId)
		{
			this.status = status;
			this.error = error;
			this.machineId = machineId;
		}

		public CompletedProgressStatus Status
		{
			get
			{
				return status;
			}
		}

		public Exception Error
		{
			get
			{
				return error;
			}
		}

		/// <summary>
		/// The only settable member, so handlers can reassign the machine after construction.
		/// </summary>
		public VirtualMachineId MachineId
		{
			get
			{
				return machineId;
			}
			set
			{
				machineId = value;
			}
		}


	}
}
