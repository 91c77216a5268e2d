/*
 * Keeps one process-wide registry of running jobs, keyed by job ID and changed under a lock on the
 * activator. ActivateJob checks that no machine of the job is already in a running job and makes
 * one optimizer per existing machine. Optimizers on the same host share one AutoResetEvent; their
 * progress goes to the server and their completion comes back here. Each completion is added to
 * the job's results. When the results match the optimizer count, CompleteJob stamps the
 * statistics, may mail a notice, drops the job, fires its one-shot completion handlers and
 * reschedules or removes it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Common.Exceptions;
using Dravelin.Galactica.Server.Common.Net;
using Dravelin.Galactica.Server.Events;
using Dravelin.Galactica.Server.Helpers;
using Dravelin.Galactica.Server.Projects;
using Dravelin.Galactica.Server.Reports;

namespace Dravelin.Galactica.Server.Jobs
{
    /// <summary>
    /// Runs jobs: one VMachineOptimizer for each machine of a job, one run at a time on each host.
    /// Hands the runs' events on to the server and ends the job when all its machines are done.
    /// </summary>
    internal class JobsActivator
    {
        /// <summary>
        /// Used only in the start log line; activation runs the same way in both modes.
        /// </summary>
        internal enum ActivationMode
        {
            Automatically,
            Manually
        }

        /// <summary>
        /// A job that runs, with its optimizers and the results of the machines that are done.
        /// </summary>
        private class RunningJob
        {
            public Job Job;
            public List<IVMOptimizer> Optimizers = new List<IVMOptimizer>();
            /// <summary>
            /// One entry per completion event; the job is done once this list is as long as
            /// Optimizers.
            /// </summary>
            public List<CompletedProgressEventArgs> Results = new List<CompletedProgressEventArgs>();
        }

        private static readonly JobsActivator instance = new JobsActivator();

        /// <summary>
        /// An entry lives from the end of ActivateJob's locked block until CompleteJob removes it,
        /// so the job's machines count as optimized for that whole span.
        /// </summary>
        private readonly Dictionary<int, RunningJob> runningJobs = new Dictionary<int, RunningJob>();
        /// <summary>
        /// Handlers for a job ID combine into one multicast delegate, which is taken out whole when
        /// fired.
        /// </summary>
        private readonly Dictionary<int, JobCompletedEventHandler> completeHandlers = new Dictionary<int, JobCompletedEventHandler>();
        /// <summary>
        /// Searched linearly by Computer.Equals; an entry is added for each new host and never
        /// removed, so later jobs on that host reuse its event.
        /// </summary>
        private readonly List<KeyValuePair<Computer, AutoResetEvent>> hostEvents = new List<KeyValuePair<Computer, AutoResetEvent>>();

        public static JobsActivator Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The handler is called once, when the job next completes.
        /// </summary>
        public void SignJobCompleteEvent(JobCompletedEventHandler handler, int jobId)
        {
            lock (this)
            {
                JobCompletedEventHandler handlers;
                completeHandlers.TryGetValue(jobId, out handlers);
                // Delegate addition treats the missing (null) entry as empty, so the first handler
                // is stored alone; signing the same handler twice makes it run twice.
                completeHandlers[jobId] = handlers + handler;
            }
        }

        /// <summary>
        /// Starts the optimization of every machine of the job. Making the optimizers reads the
        /// licence, so without one this throws and nothing runs.
        /// </summary>
        public void ActivateJob(Job job, ActivationMode mode)
        {
            // Compares references, so a job removed or replaced on the server since it was
            // scheduled is skipped without raising any event.
            if (GalacticaServer.Instance().GetJob(job.ID) != job)
            {
                Log.WarnFormat("Job {0} was removed; it is not run", job.ID);
                return;
            }
            RunningJob running = new RunningJob();
            running.Job = job;
            lock (this)
            {
                List<VirtualMachineId> machines = job.AllMachines;
                foreach (VirtualMachineId machineId in machines)
                {
                    // Every machine is checked before any optimizer is made, so a clash builds
                    // nothing; only jobs already in runningJobs are seen.
                    if (IsOptimized(machineId))
                        throw new GalacticaFunctionalException(FunctionalErrorCode.MachineAlreadyOptimized);
                }
                foreach (VirtualMachineId machineId in machines)
                {
                    Project project = GalacticaServer.Instance().GetProject(machineId.ProjectId) as Project;
                    if (project == null || project.GetMachine(machineId) == null)
                    {
                        Log.WarnFormat("Machine {0} of project {1} of job {2} doesn't exist", machineId.MachineId, machineId.ProjectId, job.ID);
                        // Missing machines are left out, so Optimizers can be shorter than
                        // AllMachines and the job completes on the rest.
                        continue;
                    }
                    Job.JobMachineId jobMachineId = new Job.JobMachineId();
                    jobMachineId.jobId = job.ID;
                    jobMachineId.machineId = machineId;
                    try
                    {
                        running.Optimizers.Add(new VMachineOptimizer(jobMachineId));
                    }
                    catch (Exception)
                    {
                        // The job doesn't run: those waiting for its end are told now.
                        InvokeCompleteHandlers(job);
                        // The job was not yet put in runningJobs, so no entry is left behind.
                        throw;
                    }
                }
                foreach (IVMOptimizer optimizer in running.Optimizers)
                {
                    // An AutoResetEvent lets one waiter through per signal, so sharing it per host
                    // serializes the runs there.
                    optimizer.StartedEvent = GetHostEvent(optimizer.HostServer);
                    optimizer.progressEvent += GalacticaServer.Instance().RaiseProgress;
                    // The closure captures this job's RunningJob, so each completion is counted
                    // against the right job without a lookup.
                    optimizer.completedEvent += delegate(object sender, CompletedProgressEventArgs e) { OnMachineCompleted(running, e); };
                }
                // Registered before any optimizer starts, so StopJob and IsOptimized see the job
                // as soon as it can run.
                runningJobs[job.ID] = running;
            }
            Log.InfoFormat("Job {0} started {1} with {2} machines", job.ID, mode, running.Optimizers.Count);
            GalacticaServer.Instance().RaiseJobStarted(job);
            // With no existing machines no completion will come, so the job completes here with no
            // results, no failure and no mail, since there are no statistics.
            if (running.Optimizers.Count == 0)
                CompleteJob(running);
            // Started after the lock is released, so callbacks into OnMachineCompleted, which take
            // the lock, don't run while this method holds it.
            foreach (IVMOptimizer optimizer in running.Optimizers)
                optimizer.Start();
        }

        /// <summary>
        /// Stops every run of the job; false when the job doesn't run.
        /// </summary>
        public bool StopJob(int jobId)
        {
            RunningJob running;
            lock (this)
            {
                if (!runningJobs.TryGetValue(jobId, out running))
                    return false;
            }
            // Stop is called outside the lock; the job leaves runningJobs only through
            // CompleteJob, not here.
            foreach (IVMOptimizer optimizer in running.Optimizers)
                optimizer.Stop();
            return true;
        }

        private bool IsOptimized(VirtualMachineId machineId)
        {
            foreach (RunningJob running in runningJobs.Values)
            {
                foreach (IVMOptimizer optimizer in running.Optimizers)
                {
                    // Called under the lock from ActivateJob; machines match by EqualTo, not by
                    // reference.
                    if (((VMachineOptimizer)optimizer).JobMachineId.machineId.EqualTo(machineId))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The event the runs on a host share, so that they go one at a time.
        /// </summary>
        private AutoResetEvent GetHostEvent(Computer host)
        {
            foreach (KeyValuePair<Computer, AutoResetEvent> hostEvent in hostEvents)
            {
                if (hostEvent.Key.Equals(host))
                    return hostEvent.Value;
            }
            // Created signalled, so the first run on a new host goes ahead without waiting.
            AutoResetEvent started = new AutoResetEvent(true);
            hostEvents.Add(new KeyValuePair<Computer, AutoResetEvent>(host, started));
            return started;
        }

        private void OnMachineCompleted(RunningJob running, CompletedProgressEventArgs e)
        {
            // Forwarded before counting, so clients get each machine's result before the job's
            // completion.
            GalacticaServer.Instance().RaiseCompletedProgress(this, e);
            bool completed;
            lock (this)
            {
                running.Results.Add(e);
                // Example: with three optimizers the third completion makes 3 == 3 and completes
                // the job; the first two only record.
                completed = running.Results.Count == running.Optimizers.Count;
            }
            if (completed)
                CompleteJob(running);
        }

        /// <summary>
        /// Marks the runs' statistics with the job, sends the mail notice, and tells the clients
        /// and the job that it completed.
        /// </summary>
        private void CompleteJob(RunningJob running)
        {
            Job job = running.Job;
            // Ends as the statistics of the last result that has any; the mail carries that one.
            IOptimizationStatistics lastStatistics = null;
            StringBuilder body = new StringBuilder(string.Format("Job \"{0}\" completed.", job.Name)).AppendLine();
            bool failed = false;
            foreach (CompletedProgressEventArgs result in running.Results)
            {
                Project project = GalacticaServer.Instance().GetProject(result.MachineId.ProjectId) as Project;
                IVirtualMachine machine = project == null ? null : project.GetMachine(result.MachineId);
                OptimizationStatistics statistics = machine == null ? null :
                    project.GetLastSessionOptimizationStatistics(result.MachineId) as OptimizationStatistics;
                if (statistics != null)
                {
                    statistics.JobId = job.ID;
                    lastStatistics = statistics;
                }
                // One result whose status isn't Success marks the whole job failed.
                failed |= result.Status != CompletedProgressStatus.Success;
                // Falls back to the machine ID when the machine no longer exists.
                body.AppendLine(string.Format("{0}: {1}", machine == null ? result.MachineId.MachineId.ToString() : machine.Name, result.Status));
            }
            SendNotice(failed, body.ToString(), lastStatistics);

            // Removed before the handlers run, so a handler can activate the job again without its
            // machines counting as optimized.
            lock (this)
                runningJobs.Remove(job.ID);
            InvokeCompleteHandlers(job);
            // Only a job still registered on the server is announced and then rescheduled or
            // removed.
            if (GalacticaServer.Instance().GetJob(job.ID) == job)
            {
                GalacticaServer.Instance().RaiseJobCompleted(job, false);
                // A job that will not run again, such as a run started by hand, goes.
                if (job.IsLifeTimeExpired())
                    GalacticaServer.Instance().RemoveJob(job);
                else
                    job.SetupTimer();
            }
            Log.InfoFormat("Job {0} completed", job.ID);
        }

        private void InvokeCompleteHandlers(Job job)
        {
            JobCompletedEventHandler handlers;
            lock (this)
            {
                completeHandlers.TryGetValue(job.ID, out handlers);
                // Removing the entry makes the handlers one-shot; they run after the lock is
                // released, and a handler that signs again goes into a fresh entry.
                completeHandlers.Remove(job.ID);
            }
            if (handlers != null)
                handlers(new JobCompletedEventArgs(job, false));
        }

        private static void SendNotice(bool failed, string body, IOptimizationStatistics statistics)
        {
            ServerSettings settings = ServerSettings.Current;
            // No mail without a recipient, without statistics to attach, or when notices for this
            // outcome are switched off.
            if (string.IsNullOrEmpty(settings.EMailTo) || statistics == null ||
                !(failed ? settings.FailedNotifications : settings.SuccessNotifications))
                return;
            MapiHelper.Instance().SendMessage(new SendingInfo(body, settings.EMailTo,
                failed ? settings.FailedSubject : settings.SuccessSubject, statistics));
        }
    }
}
