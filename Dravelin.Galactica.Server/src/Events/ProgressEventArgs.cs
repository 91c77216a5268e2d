/*
 * Event arguments that pair a progress snapshot with the virtual machine it belongs to, plus the
 * handler type for completed-progress events.
 */
using System;
using Dravelin.Galactica.Server.Common;

namespace Dravelin.Galactica.Server.Events
{
    /// <summary>
    /// Takes CompletedProgressEventArgs, not ProgressEventArgs.
    /// </summary>
    public delegate void CompletedProgressEventHandler(object sender, CompletedProgressEventArgs e);

    /// <summary>
    /// The progress of the optimization of one machine.
    /// </summary>
    [Serializable]
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Both fields are set once in the constructor and are only read afterwards.
        /// </summary>
        private IProgress progress;
        private VirtualMachineId machineId;

        public ProgressEventArgs(IProgress progress, VirtualMachineId machineId)
        {
            this.progress = progress;
            this.machineId = machineId;
        }

        public IProgress Progress
        {
            get { return progress; }
        }

        public VirtualMachineId MachineId
        {
            get { return machineId; }
        }
    }
}
