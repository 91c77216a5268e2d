/*
 * Carries the outcome of a finished command to CommandCompleted subscribers: a status, a result
 * object and the exception, all fixed at construction and exposed read-only.
 */
#region Using
using System;
#endregion

namespace Dravelin.Galactica.Server.Tools.Commands
{
    /// <summary>
    /// Represents End of a Command Event Args
    /// </summary>
    internal class CommandCompletedEventArgs : EventArgs
    {
        #region private variables
        private CommandCompletedStatus status;
        private object result;
        private Exception error;
        #endregion

        #region Ctor

        /// <summary>
        /// Result and error may be null: OptimizeCommandManager passes a result only on success,
        /// and the error only when one occurred.
        /// </summary>
        public CommandCompletedEventArgs(CommandCompletedStatus status, object result, Exception error)
        {
            this.status = status;
            this.result = result;
            this.error = error;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Command completed status
        /// </summary>
        public CommandCompletedStatus Status
        {
            get { return status; }
        }


        /// <summary>
        /// Command completed result
        /// </summary>
        public object Result
        {
            get { return result; }
        }

        public Exception Error
        {
            get { return error; }
        }
        #endregion
    }
}
