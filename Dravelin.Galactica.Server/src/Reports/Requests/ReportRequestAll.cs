using System;

namespace Dravelin.Galactica.Server.Reports.Requests
{
    /// <summary>
    /// Contains data of the all active users request.
    /// </summary>
    [Serializable]
    public class ReportRequestAll : ReportRequestBase
    {
        #region Constructors

        /// <summary>
        /// Both constructors fix the request type to All; the time request is passed on unchanged
        /// when given.
        /// </summary>
        public ReportRequestAll() : base(RequestType.All) { }
        public ReportRequestAll(TimeRequest timeRequest) : base(RequestType.All, timeRequest) { }

        #endregion
    }
}
