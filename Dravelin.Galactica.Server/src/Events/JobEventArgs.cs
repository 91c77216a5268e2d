using System;

namespace Dravelin.Galactica.Server.Events
{
    /// <summary>
    /// Event args providing event args info with information about Job.
    /// </summary>
    [Serializable]
    public class JobEventArgs: EventArgs
    {
        /// <summary>
        /// Underlying job object.
        /// </summary>
        private IJob job;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="job">
        /// A <see cref="IJob"/> - job object.
        /// </param>
        public JobEventArgs(IJob job)
        {
            // The job reference is stored as given; a null job is not rejected.
            this.job = job;
        }

        /// <summary>
        /// Job object.
        /// </summary>
        public IJob Job
        {
            get { return job; }
        }
    }

    /// <summary>
    /// Event args providing event args info with information about started Job.
    /// </summary>
    [Serializable]
    public class JobStartedEventArgs: JobEventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="job">
        /// A <see cref="IJob"/> - job object.
        /// </param>
        public JobStartedEventArgs(IJob job)
            : base(job) {}
    }

    /// <summary>
    /// Event args providing event args info with information about completed Job.
    /// </summary>
    [Serializable]
    public class JobCompletedEventArgs: JobEventArgs
    {
        /// <summary>
        /// True if the job was removed.
        /// </summary>
        private bool removed;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="job">
        /// A <see cref="IJob"/> - job object.
        /// </param>
        /// <param name="removed">
        /// True if the job was removed.
        /// </param>
        public JobCompletedEventArgs(IJob job, bool removed)
            : base(job)
        {
            // Lets handlers tell a job that completed normally from one that was removed.
            this.removed = removed;
        }

        /// <summary>
        /// True if the job was removed.
        /// </summary>
        public bool IsJobRemoved
        {
            get { return removed; }
        }
    }
}
