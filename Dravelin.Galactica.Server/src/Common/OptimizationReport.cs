#region Using Directives

using System;
using Dravelin.Galactica.Server.Events;

#endregion

namespace Dravelin.Galactica.Server.Common
{
    /// <summary>
    /// Optimization report
    /// </summary>
    [Serializable]
    public struct OptimizationReport
    {
        /// <summary>
        /// Virtual machine id
        /// </summary>
        public VirtualMachineId machineId;
        /// <summary>
        /// Statistics of last optimization
        /// </summary>
        public IOptimizationStatistics statistics;
    }
}
