/*
 * Report request fixed to RequestType.LatestOptimization, carrying a time request supplied by the
 * caller.
 */
using System;
using Dravelin.Galactica.Server.Common;

namespace Dravelin.Galactica.Server.Reports.Requests
{
    [Serializable]
    public class ReportRequestLast : ReportRequestBase
    {
        #region Constructors

        public ReportRequestLast(TimeRequest timeRequest)
            : base(RequestType.LatestOptimization, timeRequest)
        {

        }

        #endregion
    }
}
