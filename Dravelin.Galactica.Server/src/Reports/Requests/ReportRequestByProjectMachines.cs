using System;
using System.Collections.Generic;
using Dravelin.Galactica.Server.Common;

namespace Dravelin.Galactica.Server.Reports.Requests
{
    /// <summary>
    /// Requests the runs of the given machines within a time window.
    /// </summary>
    [Serializable]
    public class ReportRequestByProjectMachines : ReportRequestBase
    {
        #region Accessors

        /// <summary>
        /// IDs of the machines whose runs are requested.
        /// </summary>
        public List<VirtualMachineId> MachineIds
        {
            get
            {
                return machineIds;
            }
        }

        #endregion

        #region Constructors

        public ReportRequestByProjectMachines(TimeRequest timeRequest, List<VirtualMachineId> machineIds)
            : base(RequestType.ByProjectMachines, timeRequest)
        {
            this.machineIds = machineIds;
        }

        #endregion

        #region Data

        private List<VirtualMachineId> machineIds;

        #endregion
    }
}
