#region Using Directives

using System;
using Dravelin.Galactica.Server.Jobs;

#endregion

namespace Dravelin.Galactica.Server
{
    /// <summary>
    /// Interface for schedule of jobs
    /// </summary>
    public interface ISchedule
    {
        /// <summary>
        /// Start date and time of schedule
        /// </summary>
        DateTime StartDateTime { get; set; }

        /// <summary>
        /// Schedule recurrence settings
        /// </summary>
        JobRecurrenceSettings ReccurrenceSettings { get; set; }

        /// <summary>
        /// Find nearest date and time when should be run job with specified schedule
        /// </summary>
        /// <param name="from">Date time from which to calculate</param>
        DateTime NearestRunDateTime(DateTime from);

        /// <summary>
        /// Exclude run date and time
        /// </summary>
        /// <param name="excluded">Date time to exclude run</param>
        void ExcludeRunDateTime(DateTime excluded);
    }
}
