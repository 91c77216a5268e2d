/*
 * Runs one optimization of one job machine on a BackgroundWorker and reports its progress and
 * outcome. The constructor finds the project and machine, takes the source server from the
 * machine's config path, creates a session id and builds the tool's command line. Start passes
 * that command to ExecuteCommand, which starts the status timer and the worker. OnDoCommand waits
 * on startedEvent, checks the license out, runs the tool and checks it back in. Its finally block
 * stops the polling, makes sure a result exists, updates the statistics, sets startedEvent and
 * raises completedEvent. Cancellation is signalled through the worker and is picked up at the
 * CheckCancellation checkpoints.
 */
namespace Dravelin.Galactica.Server.Jobs
{
    using System;
    using System.Text.RegularExpressions;
    using System.Threading;

    using Dravelin.Galactica.Server.Events;
    using Dravelin.Galactica.Server.Licensing;
    using Dravelin.Galactica.Server.Projects;
    using Dravelin.Galactica.Server.Tools;
    using Dravelin.Galactica.Server.Tools.Commands;
    using Dravelin.Galactica.Server.Tools.Protocol;
    using Dravelin.Shared.Utils;

    using ProgressChangedEventArgs = System.ComponentModel.ProgressChangedEventArgs;
    using IO = System.IO;

    using Dravelin.Galactica.Server.Common.Net;
    using Dravelin.Shared;
    using Dravelin.Galactica.Server.Reports;

    internal class VMachineOptimizer : IVMOptimizer
    {
        #region Events

        public event ProgressEventHandler progressEvent;
        public event CompletedProgressEventHandler completedEvent;
        public event System.ComponentModel.ProgressChangedEventHandler ProgressChanged;
        public event CommandCompletedEventHandler CommandCompleted;

        #endregion // End Events

        #region Members

        /// <summary>
        /// The event starts signalled, so the first WaitOne in OnDoCommand passes at once and
        /// resets it until the finally block sets it again. If several optimizers are given the
        /// same event through StartedEvent, only one of them gets past the wait at a time.
        /// </summary>
        private AutoResetEvent startedEvent = new AutoResetEvent(true);

        /// <summary>
        /// The counter is shared by all instances and read and changed only under SessionCountLock,
        /// so each session id created in the process is built from a different count.
        /// </summary>
        private static int SessionCount = 0;

        private static readonly object SessionCountLock = new object();

        /// <summary>
        /// Interval in milliseconds between two status polls of the running tool.
        /// </summary>
        private static readonly int StatusCheckInterval = 200;

        /// <summary>
        /// Stays Terminated unless the tool returns a code or an ObbenoToolException sets one, so a
        /// run that fails before the tool starts is reported as Terminated.
        /// </summary>
        private int exitCode = (int)CompletedProgressStatus.Terminated;

        private Dravelin.Galactica.Server.Tools.Commands.OptimizeParams commandParams =
            new Dravelin.Galactica.Server.Tools.Commands.OptimizeParams();

        private string sessionId;

        private Job.JobMachineId jobMachineId;

        private OptimizeTool optimizeTool = null;

        private OptimizeToolEnvironment toolEnv = null;

        private System.ComponentModel.BackgroundWorker worker = null;

        private System.Timers.Timer statusCheckerTimer;

        /// <summary>
        /// Set under the lock on statusCheckerTimer when the run ends; the timer handler checks it
        /// under the same lock before it restarts the timer.
        /// </summary>
        private bool statusCheckStopped;

        private OptimizationProgress progress = null;

        private System.Threading.Mutex cancelMutex = null;

        private LicenseManager licenseManager = null;

        #endregion // End Members

        private int osCount;

        private int succeededOsCount;

        #region Constructors

        /// <summary>
        /// AutoReset is off, so each tick fires once and StatusCheckerTimerMethod starts the next
        /// one itself.
        /// </summary>
        public VMachineOptimizer(Job.JobMachineId jobId)
        {
            this.jobMachineId = jobId;
            statusCheckerTimer = new System.Timers.Timer(StatusCheckInterval);
            statusCheckerTimer.Elapsed += new System.Timers.ElapsedEventHandler(StatusCheckerTimerMethod);
            statusCheckerTimer.AutoReset = false;
            progress = new OptimizationProgress(0, 0, 0, "");
            Initialize();
        }

        private void Initialize()
        {
            Project project = GalacticaServer.Instance().GetProject(jobMachineId.machineId.ProjectId) as Project;
            // If the project or the machine is not found, setup stops here, and toolEnv, sessionId
            // and licenseManager are left null.
            if (project == null)
            {
                return;
            }

            VirtualMachine machine = project.GetMachine(jobMachineId.machineId) as VirtualMachine;
            if (machine == null)
            {
                return;
            }

            InitializeEnvironment(project, machine);

            // The session id must exist before the LicenseManager and the OptimizeTool are
            // created, because both of them take it.
            CreateSessionId();

            licenseManager =
                new LicenseManager(sessionId, toolEnv.SourceServer.UniqueId);

            machine.LastSessionId = sessionId;

            // The settings file is listed as an additional file on every path. Only the opt
            // argument below changes between a local server and a remote one.
            commandParams.AddAdditionalFile(project.OptimizationSettingsFilePath);

            CommandLineBuilder builder = new CommandLineBuilder();
            builder.AppendParam("vm", machine.ConfigFilePath);
            if (toolEnv.SourceServer.Local)
            {
                // If optimization server is local then try to use full path of optimization settings file.
                builder.AppendParam("opt", project.OptimizationSettingsFilePath);
            }
            else
            {
                // For a remote server only the bare file name is passed, for example Settings.opt
                // instead of its full local path.
                builder.AppendParam("opt", IO.Path.GetFileName(project.OptimizationSettingsFilePath));
            }

            commandParams.AddCommandParam(builder.ToString());
        }

        /// <summary>
        /// The worker is created on first use, and its three handlers are attached only once.
        /// </summary>
        private System.ComponentModel.BackgroundWorker Worker
        {
            get
            {
                if (worker == null)
                {
                    worker = new System.ComponentModel.BackgroundWorker();
                    worker.WorkerReportsProgress = true;
                    worker.WorkerSupportsCancellation = true;
                    worker.DoWork += OnDoCommand;
                    worker.ProgressChanged += OnProgressChanged;
                    worker.RunWorkerCompleted += OnRunCommandCompleted;
                }

                return worker;
            }
        }

        #endregion // End Constructors

        #region Properties

        public LicenseManager LicenseManager
        {
            get { return licenseManager; }
        }

        /// <summary>
        /// Returns the environment set up by Initialize, or an empty one if Initialize stopped
        /// early.
        /// </summary>
        public OptimizeToolEnvironment ToolEnv
        {
            get
            {
                if (toolEnv == null)
                {
                    toolEnv = new OptimizeToolEnvironment();
                }

                return toolEnv;
            }
        }

        /// <summary>
        /// The tool is created on the first call, which is made from Optimize on the worker thread.
        /// </summary>
        private OptimizeTool OptimizeTool
        {
            get
            {
                if (optimizeTool == null)
                {
                    optimizeTool = new OptimizeTool(sessionId, toolEnv);
                }

                return optimizeTool;
            }
        }

        public Job.JobMachineId JobMachineId
        {
            get { return jobMachineId; }
        }

        #endregion // End Properties

        #region timer

        void StatusCheckerTimerMethod(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Reads the field and not the property, so a tick never creates the tool. Until
                // Optimize creates it, each tick only restarts the timer.
                ObbenoTool currentTool = optimizeTool;
                if (currentTool == null || !currentTool.SupportProtocol)
                    return;

                ObbenoToolContainers.ResponseToolStatus response = currentTool.GetToolStatus();

                // CurrentOperationId counts from 1, and a value below 1 means no operation has
                // been reported yet.
                if (response == null || response.CurrentOperationId < 1)
                {
                    return;
                }

                progress.OperationID = response.CurrentOperationId;
                progress.OperationDecription = response.CurrentOperationString;
                // The id is turned into an index; for example, operation 3 reads
                // OperationProgress[2].
                progress.CurrentIndication = response.OperationProgress[response.CurrentOperationId - 1];

                // Raised on the timer's thread-pool thread, not on the worker thread.
                progressEvent(this, new ProgressEventArgs(progress, jobMachineId.machineId));

            }
            finally
            {
                // Restarting here keeps the polling alive even when a status call throws. Stopping
                // the timer in OnDoCommand ends the loop, also for a tick that runs meanwhile.
                lock (statusCheckerTimer)
                {
                    if (!statusCheckStopped)
                        statusCheckerTimer.Start();
                }

            }
        }
        #endregion timer

        #region Events handling

        public void Start()
        {
            ExecuteCommand(commandParams);
        }

        /// <summary>
        /// A tool error while breaking execution is logged, and the worker is then cancelled all
        /// the same.
        /// </summary>
        public void Stop()
        {
            // Concurrent Stop calls break the tool one at a time. Before Optimize has run,
            // optimizeTool is null and only the worker is cancelled.
            lock (this)
            {
                if (optimizeTool != null)
                {
                    try
                    {
                        optimizeTool.BreakExecution();
                    }
                    catch (InvException ex)
                    {
                        Log.Error(ex);
                    }
                }
            }
            // CancelAsync only sets CancellationPending; the run stops at its next
            // CheckCancellation.
            if (worker.IsBusy)
            {
                worker.CancelAsync();
            }
        }

        public Dravelin.Galactica.Server.Common.Net.Computer HostServer
        {
            get
            {
                return toolEnv.SourceServer;
            }
        }

        public AutoResetEvent StartedEvent
        {
            get
            {
                return startedEvent;
            }
            set
            {
                this.startedEvent = value;
            }
        }

        #endregion

        #region Private methods

        private void InitializeEnvironment(IProject project, IVirtualMachine machine)
        {
            toolEnv = new OptimizeToolEnvironment();

            // Takes the host part of a UNC path; for example, \\host1\vms\m1\m1.cfg gives host1. A
            // local path does not match, and the local machine name is used instead.
            Regex r = new Regex(@"^\\\\(?<server>[^\\]+)\\(?<share>[^\\]+)\\.+$", RegexOptions.Compiled);
            Match m = r.Match(machine.ConfigFilePath);
            string srcServerAddress;
            if (m.Success)
            {
                srcServerAddress = m.Groups["server"].Value;
            }
            else
            {
                srcServerAddress = Environment.MachineName;
            }
            toolEnv.SourceServer = new Computer(srcServerAddress);
        }

        private void CreateSessionId()
        {
            lock (SessionCountLock)
            {
                // The buffer holds the longest id allowed plus one byte for the terminating NUL.
                byte[] sessionIdBuf = new byte[ObbenoProtocol.SessionIdMaxLength + 1];

                // Get the serial number
                GalacticaLicenseInfo licInfo = (GalacticaLicenseInfo)GalacticaServer.Instance().GetLicenseInformation();

                if (!ObbenoProtocol.CreateNewSessionId(
                    System.Text.Encoding.ASCII.GetBytes(licInfo.SerialNumber),
                    SessionCount,
                    sessionIdBuf,
                    ObbenoProtocol.SessionIdMaxLength + 1))
                {
                    // On failure the counter is not increased, so the next attempt uses the same
                    // count.
                    throw new InvException("Failed to create session ID");
                }

                // Update session ID
                sessionId = System.Text.Encoding.ASCII.GetString(sessionIdBuf, 0, ObbenoProtocol.SessionIdMaxLength + 1);
                // The protocol writes a NUL-terminated id, so the string is cut at the first NUL
                // to drop the unused bytes after it.
                sessionId = sessionId.Substring(0, sessionId.IndexOf('\0'));

                ++SessionCount;
            }
        }

        #endregion //End private methods

        #region Tool Wrapping

        /// <summary>
        /// The timer is started before the worker so that polling covers the whole run.
        /// </summary>
        public void ExecuteCommand(CommandParamsBase commandParams)
        {
            statusCheckerTimer.Start();
            Worker.RunWorkerAsync(commandParams);
        }

        /// <summary>
        /// While a cancellation is pending, this instance holds a named mutex, created as owned,
        /// until OnRunCommandCompleted closes it.
        /// </summary>
        public void CancelCommand()
        {
            if (Worker.IsBusy)
            {
                Worker.CancelAsync();
                if (cancelMutex == null)
                    cancelMutex = new Mutex(true, "Optimizer_CancelMutex");
            }
        }

        private void Optimize(OptimizeParams args)
        {
            // The tool's return value is later cast to CompletedProgressStatus for completedEvent.
            exitCode = OptimizeTool.RunOptimizing(args);
        }

        #endregion

        #region Worker Events Handling

        private void OnDoCommand(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Exception exception = null;
            try
            {
                try
                {
                    // Blocks until the shared startedEvent is signalled. This checkpoint is
                    // outside the inner try, so a cancellation here skips the license undo and
                    // leaves exception null.
                    startedEvent.WaitOne();

                    // Checkpoint #1
                    CheckCancellation();

                    try
                    {
                        CommandParamsBase args = e.Argument as CommandParamsBase;
                        if (args != null)
                        {
                            if (!GalacticaServer.Instance().Freeware)
                            {
                                // A fresh license is checked out for each run. In freeware mode
                                // the manager from Initialize is used for check-in without a
                                // checkout.
                                licenseManager =
                                    new LicenseManager(sessionId, toolEnv.SourceServer.UniqueId);

                                licenseManager.DoCheckOut();
                            }

                            // Checkpoint #2
                            CheckCancellation();

                            Optimize(args as OptimizeParams);

                            CheckCancellation();

                            // Check-in comes after the last checkpoint. If the run is cancelled
                            // after the tool has finished, the catch below undoes the checkout
                            // instead.
                            licenseManager.DoCheckIn();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Any failure inside the block undoes the checkout, keeps the exception
                        // for completedEvent and passes it on to the outer handlers.
                        licenseManager.DoUndoCheckOut();
                        exception = ex;
                        throw;
                    }
                }
                catch (ObbenoToolException toolEx)
                {
                    // Both tool failures and checkpoint cancellations, which carry code 4, end
                    // here. The code is kept as the status; a cancellation is reported as one, a
                    // tool failure goes on to the worker's Error.
                    exitCode = toolEx.Code;
                    if (Worker.CancellationPending)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (InvException)
                {
                    // Handled like a tool failure, except that exitCode keeps its current value.
                    if (Worker.CancellationPending)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (System.Exception ex)
                {
                    // Any other exception is logged and rethrown, and it reaches
                    // OnRunCommandCompleted as the worker's Error.
                    e.Cancel = true;
                    Log.Error(ex);
                    throw;
                }
            }
            finally
            {
                // Polling stops before the results are handled, so no progress event follows
                // completion.
                lock (statusCheckerTimer)
                {
                    statusCheckStopped = true;
                    statusCheckerTimer.Stop();
                }
                #region creating fake reports
                try
                {
                    // When no real result can be fetched, a generated result carrying exitCode is
                    // written, so the statistics update below has a result to work from.
                    if (!DeploymentManager.GetOptimizationResult(toolEnv.SourceServer, jobMachineId.machineId, sessionId))
                    {
                        //If optimization process was canceled
                        //or there was problem with tool
                        //then we have no results. Then we will creat fake result.
                        DeploymentManager.GenerateFakeResult(jobMachineId.machineId, sessionId, exitCode);
                    }

                    Project project = GalacticaServer.Instance().GetProject(jobMachineId.machineId.ProjectId) as Project;
                    // The statistics history is updated whether the result is real or generated.
                    project.UpdateOptimizationStatisticsHistory(jobMachineId.machineId);
                }
                catch (InvException ex)
                {
                    Log.Error(ex);
                }
                catch (System.Exception ex)
                {
                    Log.Error(ex);
                }
                #endregion creating fake reports
                finally
                {
                    // This runs even if the report step failed. The event is set before
                    // completedEvent is raised, so a waiting optimizer can start while the
                    // listeners are still handling completion.
                    CompletedProgressStatus status = (CompletedProgressStatus)exitCode;
                    startedEvent.Set();
                    completedEvent(this, new CompletedProgressEventArgs(status, exception, jobMachineId.machineId));
                }
            }
        }

        private void OnProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, e);
            }
        }

        /// <summary>
        /// The outcome is mapped in this order: an Error gives Failed, otherwise a cancelled run
        /// gives Cancelled, otherwise the run gives Succeeded together with the worker's Result.
        /// </summary>
        private void OnRunCommandCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Log.Error(e.Error);
            }

            if (cancelMutex != null)
            {
                cancelMutex.Close();
                cancelMutex = null;
            }
            // Subscribers are told about the outcome before any error is rethrown below.
            if (CommandCompleted != null)
            {
                CommandCompleted(this, new CommandCompletedEventArgs(e.Error == null ?
                    (e.Cancelled ? CommandCompletedStatus.Cancelled : CommandCompletedStatus.Succeeded) :
                    CommandCompletedStatus.Failed, e.Error == null && !e.Cancelled ? e.Result : null, e.Error));
            }

            if (e.Error != null)
            {
                // InvException and Win32Exception end with logging. Any other error is rethrown
                // after subscribers have been told.
                if ((!(e.Error is InvException)) && (!(e.Error is System.ComponentModel.Win32Exception)))
                {
                    throw e.Error;
                }
            }

        }

        #endregion // End Worker Event Handling

        #region Progress Event Handling

        /// <summary>
        /// Passes the tool's progress to the worker, which then raises ProgressChanged through
        /// OnProgressChanged.
        /// </summary>
        private void OnOptimizeToolProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            Worker.ReportProgress(e.ProgressPercentage, e.UserState);
        }

        #endregion // End Progress Event Handling

        #region Utility

        private void CheckCancellation()
        {
            if (worker.CancellationPending)
            {
                // The Cancelled code is caught by the ObbenoToolException handler in OnDoCommand.
                // It becomes exitCode there, and because CancellationPending is true the run ends
                // as cancelled.
                throw new ObbenoToolException((int)CompletedProgressStatus.Cancelled);
            }
        }

        #endregion //utility

    }
}
