/*
 * Carries the outcome of ReportsHelper's background work to RequestCompleted handlers: which task
 * ended, whether it succeeded, and the exception if it failed.
 */
using System;

namespace Dravelin.Galactica.Client.Helpers
{
    /// <summary>
    /// Represents End of a Command Event Args
    /// </summary>
    internal class ReportCompletedEventArgs : EventArgs
    {
        #region Members
        private ReportCompletedStatus status;
        private Exception error;
        private TypeOfReportWorking task;
        #endregion

        #region Ctor

        /// <summary>
        /// ReportsHelper passes Failed together with the error and Succeeded with a null error; the
        /// values are set once and only read afterwards.
        /// </summary>
        public ReportCompletedEventArgs(ReportCompletedStatus status, TypeOfReportWorking task, Exception error)
        {
            this.status = status;
            this.error = error;
            this.task = task;
        }
        #endregion

        #region Properties

        public TypeOfReportWorking Task
        {
            get { return task; }
        }

        public ReportCompletedStatus Status
        {
            get { return status; }
        }


        public Exception Error
        {
            get { return error; }
        }
        #endregion
    }
}
