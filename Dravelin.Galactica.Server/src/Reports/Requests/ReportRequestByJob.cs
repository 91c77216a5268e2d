using System;
using System.Collections.Generic;

namespace Dravelin.Galactica.Server.Reports.Requests
{
    /// <summary>
    /// Requests the runs of the given jobs within a time window.
    /// </summary>
    [Serializable]
    public class ReportRequestByJob : ReportRequestBase
    {
        #region Accessors

        /// <summary>
        /// IDs of the jobs whose runs are requested.
        /// </summary>
        public List<int> JobIds
        {
            get
            {
                return jobIds;
            }
        }

        #endregion

        #region Constructors

        public ReportRequestByJob(TimeRequest timeRequest, List<int> jobIds)
            : base(RequestType.ByJobs, timeRequest)
        {
            this.jobIds = jobIds;
        }

        #endregion

        #region Data

        private List<int> jobIds;

        #endregion
    }
}
