/*
 * Base for report requests: holds the request type and the time request, both fixed at
 * construction and exposed read-only. Subclasses choose the request type; the single-argument
 * constructor supplies a new TimeRequest when none is given.
 */
using System;
using System.Net.Sockets;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server.Common;


namespace Dravelin.Galactica.Server.Reports.Requests
{
    [Serializable]
    public abstract class ReportRequestBase
    {
    #region Accessors

        /// <summary>
        /// Read only property.
        /// </summary>
        public RequestType RequestType
        {
            get
            {
                return request;
            }
        }

        public TimeRequest TimeRequest
        {
            get
            {
                return timeRequest;
            }
        }

    #endregion

    #region Constructors

        /// <summary>
        /// Stores both values as given.
        /// </summary>
        protected ReportRequestBase(RequestType request, TimeRequest timeRequest)
        {
            this.request = request;
            this.timeRequest = timeRequest;
        }

        protected ReportRequestBase(RequestType request)
        {
            this.request = request;
            // Used when the caller has no time criteria, so TimeRequest is never left unset.
            this.timeRequest = new TimeRequest();
        }

    #endregion

    #region Data

        private RequestType request;

        private TimeRequest timeRequest;

    #endregion
    }
}
