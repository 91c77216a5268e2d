using System;

namespace Dravelin.Galactica.Server.Reports.Requests
{
    /// <summary>
    /// Period of a report request, both ends included. An unbounded side is DateTime.MinValue
    /// (from) or DateTime.MaxValue (to).
    /// </summary>
    [Serializable]
    public class TimeRequest
    {
        #region Accessors

        public DateTime From
        {
            get
            {
                return from;
            }
        }

        public DateTime To
        {
            get
            {
                return to;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// A period without bounds.
        /// </summary>
        public TimeRequest() : this(DateTime.MinValue, DateTime.MaxValue) { }

        /// <summary>
        /// A period from the given time on, without an end.
        /// </summary>
        public TimeRequest(DateTime from) : this(from, DateTime.MaxValue) { }

        public TimeRequest(DateTime from, DateTime to)
        {
            this.from = from;
            this.to = to;
        }

        #endregion

        #region Methods

        /// <summary>
        /// True when the time lies within the period, its ends included.
        /// </summary>
        public bool Contains(DateTime time)
        {
            return from <= time && time <= to;
        }

        #endregion

        #region Data

        private DateTime from;

        private DateTime to;

        #endregion
    }
}
