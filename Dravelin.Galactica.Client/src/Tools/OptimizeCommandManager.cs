/*
 * Runs an optimize command off the calling thread on one lazily created BackgroundWorker, and
 * relays its progress and outcome as events. ExecuteCommand hands the parameters to the worker,
 * and OnDoCommand runs them through the cached OptimizeTool instance. That tool's progress events
 * are forwarded through ReportProgress to ProgressChanged. When the work ends,
 * OnRunCommandCompleted closes any cancel mutex, raises CommandCompleted with a Failed, Cancelled
 * or Succeeded status, and rethrows errors that are not InvException. Only one command runs at a
 * time, because a busy BackgroundWorker rejects another RunWorkerAsync.
 */
using System.ComponentModel;
using System.Threading;
using Dravelin.Shared;
using Dravelin.Shared.Utils;


namespace Dravelin.Galactica.Client.Tools
{
    using Dravelin.Galactica.Server.Tools.Commands;

    /// <summary>
    /// Calls OptimizeTool to run OptimizeParams command
    /// 
    /// </summary>
    class OptimizeCommandManager
    {
        private BackgroundWorker worker;
        private OptimizeTool optimizeTool;

        /// <summary>
        /// Occurs when command reports its progress
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        public event CommandCompletedEventHandler CommandCompleted;

        #region Worker

        /// <summary>
        /// Created on first access with progress and cancellation enabled and its three handlers
        /// wired once, so every command reuses the same worker and the handlers are never attached
        /// twice.
        /// </summary>
        private BackgroundWorker Worker
        {
            get
            {
                if (worker == null)
                {
                    worker = new BackgroundWorker();

                    worker.WorkerReportsProgress = true;
                    worker.WorkerSupportsCancellation = true;
                    worker.DoWork += new DoWorkEventHandler(OnDoCommand);
                    worker.ProgressChanged += new ProgressChangedEventHandler(OnProgressChanged);
                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnRunCommandCompleted);
                }
                return worker;
            }
        }

        #endregion
        
        #region OptimizeTool

        private OptimizeTool OptimizeTool
        {
            get
            {
                if (optimizeTool == null)
                {
                    // Cached from OptimizeTool.Current on first use, so a later change to Current
                    // is not seen by this manager.
                    optimizeTool = OptimizeTool.Current;
                }
                return optimizeTool;
            }
        }
        #endregion

        #region OptimizeCommandManager

        /// <summary>
        /// Returns at once, and the command runs in OnDoCommand on a thread-pool thread. Calling
        /// this while a command is still running makes RunWorkerAsync throw
        /// InvalidOperationException.
        /// </summary>
        public void ExecuteCommand(CommandParamsBase commandParams)
        {
            Worker.RunWorkerAsync(commandParams);
        }

        public void CancelCommand()
        {
            // Cancelling when nothing runs does nothing. CancelAsync only sets CancellationPending
            // and does not interrupt RunOptimizing.
            if (Worker.IsBusy)
            {
                Worker.CancelAsync();
                // Creates an initially owned named mutex while a cancel is pending, once however
                // often cancel is asked. It is released in OnRunCommandCompleted.
                if (cancelMutex == null)
                    cancelMutex = new Mutex(true, "Libra_CancelMutex");
            }
        }

        #endregion

        private void Optimize(OptimizeParams args)
        {
            OptimizeTool.RunOptimizing(args);
        }

        private void OnDoCommand(object sender, DoWorkEventArgs e)
        {

            // The handler is subscribed per run and removed in the finally block, so the cached
            // tool never piles up handlers across commands. Removal works with a new delegate
            // because delegates compare by target and method.
            OptimizeTool.ProgressChanged += new ProgressChangedEventHandler(OnOptimizeToolProgressChanged);

            try
            {
                CommandParamsBase param = e.Argument as CommandParamsBase;
                if (param != null)
                {
                    Optimize(param as OptimizeParams);
                }
            }
            catch (InvException)
            {
                // An InvException raised while a cancel is pending is not shown
                // to the user; the command is treated as cancelled.
                if (Worker.CancellationPending)
                {
                    e.Cancel = true;
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                OptimizeTool.ProgressChanged -= new ProgressChangedEventHandler(OnOptimizeToolProgressChanged);
            }

        }

        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, e);
            }
        }

        private Mutex cancelMutex;

        /// <summary>
        /// Status precedence: an error means Failed even if a cancel was asked, otherwise
        /// Cancelled, otherwise Succeeded. The result is passed only on success.
        /// </summary>
        private void OnRunCommandCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if(e.Error != null)
            {
                Log.Error(e.Error);
            }
            if (cancelMutex != null)
            {
                cancelMutex.Close();
                cancelMutex = null;
            }
            if (CommandCompleted != null)
            {
                CommandCompleted(this,
                    new CommandCompletedEventArgs(e.Error != null ? CommandCompletedStatus.Failed :
                                                     (e.Cancelled ? CommandCompletedStatus.Cancelled : CommandCompletedStatus.Succeeded),
                                                     ((e.Error == null && !e.Cancelled) ? e.Result : null),
                                                     e.Error)
                                                     );
            }

            // rethrow unexpected errors (InvExceptions are not rethrown)
            if (e.Error != null && !(e.Error is InvException))
            {
                // This is thrown from the completion handler after subscribers have been notified,
                // so listeners still see the Failed status before the exception propagates.
                throw e.Error;
            }
        }

        private void OnOptimizeToolProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the worker thread inside RunOptimizing, and ReportProgress carries it to
            // OnProgressChanged.
            Worker.ReportProgress(e.ProgressPercentage, e.UserState);
        }


    }
}
