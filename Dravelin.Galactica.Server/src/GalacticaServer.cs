/*
 * Holds the server's projects and jobs in memory, loaded from folders under the data folder, and
 * serves the project, machine, repository, job, report, licence and settings calls through one
 * lazily created instance. Start must run first: it fills both lists and starts an hourly sweep
 * that drops expired jobs and arms the timers of the rest. Stop ends the sweep, stops every job
 * and flushes every project. The lists share one lock and are read through copies, and lookups by
 * id throw GalacticaFunctionalException when nothing matches. Licence calls go through native
 * ObbenoProtocol calls that fill marshalled structures in unmanaged buffers.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Dravelin.Shared.License;
using Dravelin.Shared.License.Containers;
using Dravelin.Shared.License.Enums;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Common.Exceptions;
using Dravelin.Galactica.Server.Common.Net;
using Dravelin.Galactica.Server.Common.Security;
using Dravelin.Galactica.Server.Events;
using Dravelin.Galactica.Server.Helpers;
using Dravelin.Galactica.Server.Jobs;
using Dravelin.Galactica.Server.Licensing;
using Dravelin.Galactica.Server.Projects;
using Dravelin.Galactica.Server.Reports.Requests;
using Dravelin.Galactica.Server.Tools;
using Dravelin.Galactica.Server.Tools.Protocol;
#endregion

namespace Dravelin.Galactica.Server
{
    /// <summary>
    /// The server's core: keeps the projects and jobs in the data folder, runs the optimizations
    /// and answers for the licence. RemotingGalacticaServer hands every call of a client to it.
    /// </summary>
    internal sealed class GalacticaServer : IGalacticaServer, INotifications
    {
        #region Data
        /// <summary>
        /// Guards creation of the single instance, so concurrent first calls to Instance all get
        /// the same object.
        /// </summary>
        private static readonly object instanceLock = new object();
        private static GalacticaServer instance;

        /// <summary>
        /// Guards both lists and the changes made through the projects. Job stops, timer setup and
        /// events run outside it, so handlers never run while it is held.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// Replaced as a whole by Start; other members add to it or remove from it only under sync.
        /// </summary>
        private List<IProject> projects = new List<IProject>();
        private List<IJob> jobs = new List<IJob>();
        /// <summary>
        /// Fires SetupJobTimers at once and then every JobsTimerPeriod. It is null before Start and
        /// after Stop.
        /// </summary>
        private System.Threading.Timer jobsTimer;
        /// <summary>
        /// The cached answer of ObbenoProtocol.IsFreeware; it stays null until Freeware is first
        /// read.
        /// </summary>
        private int? freeware;

        private static readonly string ServiceName = "DravelinGalacticaServer";
        private static readonly TimeSpan JobsTimerPeriod = TimeSpan.FromHours(1);
        #endregion

        #region Events
        public event ProgressEventHandler progressEvent;
        public event CompletedProgressEventHandler completedProgressEvent;
        public event JobsListChangedEventHandler jobsListChangedEvent;
        public event JobCompletedEventHandler jobCompletedEvent;
        public event JobStartedEventHandler jobStartedEvent;

        /// <summary>
        /// The delegate is copied to a local, so the null check and the call see the same
        /// subscribers even if another thread unsubscribes in between. Each Raise method here
        /// follows this pattern.
        /// </summary>
        internal void RaiseProgress(object sender, ProgressEventArgs e)
        {
            ProgressEventHandler handler = progressEvent;
            if (handler != null)
                handler(sender, e);
        }

        internal void RaiseCompletedProgress(object sender, CompletedProgressEventArgs e)
        {
            CompletedProgressEventHandler handler = completedProgressEvent;
            if (handler != null)
                handler(sender, e);
        }

        internal void RaiseJobStarted(IJob job)
        {
            JobStartedEventHandler handler = jobStartedEvent;
            if (handler != null)
                handler(new JobStartedEventArgs(job));
        }

        /// <summary>
        /// The removed flag goes into the event args unchanged; RemoveJobItem passes true.
        /// </summary>
        internal void RaiseJobCompleted(IJob job, bool removed)
        {
            JobCompletedEventHandler handler = jobCompletedEvent;
            if (handler != null)
                handler(new JobCompletedEventArgs(job, removed));
        }

        private void RaiseJobsListChanged()
        {
            JobsListChangedEventHandler handler = jobsListChangedEvent;
            if (handler != null)
                handler();
        }
        #endregion

        #region Instance
        /// <summary>
        /// Private, so Instance is the only way to get a server.
        /// </summary>
        private GalacticaServer()
        {
        }

        /// <summary>
        /// Creates the server on the first call under instanceLock; every later call returns that
        /// same object.
        /// </summary>
        public static GalacticaServer Instance()
        {
            lock (instanceLock)
            {
                if (instance == null)
                    instance = new GalacticaServer();
                return instance;
            }
        }

        /// <summary>
        /// Each subfolder of this folder is loaded as one project by Start; JobRootDirectory plays
        /// the same part for jobs.
        /// </summary>
        public static string ProjectRootDirectory
        {
            get { return Path.Combine(ServerSettings.DataFolder, "Projects"); }
        }

        public static string JobRootDirectory
        {
            get { return Path.Combine(ServerSettings.DataFolder, "Jobs"); }
        }

        /// <summary>
        /// True for the freeware edition, which runs without a licence check-out.
        /// </summary>
        public bool Freeware
        {
            get
            {
                // The native library is asked only once; a nonzero answer means freeware and zero
                // means a licensed edition.
                if (!freeware.HasValue)
                    freeware = ObbenoProtocol.IsFreeware();
                return freeware.Value != 0;
            }
        }
        #endregion

        #region Lifecycle
        /// <summary>
        /// Loads the projects and jobs kept in the data folder and arms the job timers.
        /// </summary>
        public void Start()
        {
            // Starts the native log tracer, with its logs folder under the data folder.
            ObbenoProtocol.InitializeLogTracer(ObbenoProtocol.InvSharedLogPlacement.UserFolderPath,
                "Dravelin", "Galactica", Path.Combine(ServerSettings.DataFolder, "logs"));
            // CreateDirectory does nothing when the folder already exists, so a first start gets
            // empty folders and later starts keep their contents.
            Directory.CreateDirectory(ProjectRootDirectory);
            Directory.CreateDirectory(JobRootDirectory);
            lock (sync)
            {
                // New lists are built, so a second Start reloads from disk instead of adding
                // duplicates to the old lists.
                projects = new List<IProject>();
                foreach (string directory in Directory.GetDirectories(ProjectRootDirectory))
                {
                    // A folder that fails with GalacticaFunctionalException is logged with its
                    // code and skipped, so one broken project doesn't stop the start. Any other
                    // exception leaves Start.
                    try
                    {
                        projects.Add(new Project(directory));
                    }
                    catch (GalacticaFunctionalException e)
                    {
                        Log.ErrorFormat("Couldn't load the project in {0}: {1}", directory, e.ErrorCode);
                    }
                }
                // Jobs are loaded the same way as projects: one per subfolder, and a failing
                // folder is logged and skipped.
                jobs = new List<IJob>();
                foreach (string directory in Directory.GetDirectories(JobRootDirectory))
                {
                    try
                    {
                        jobs.Add(new Job(directory));
                    }
                    catch (GalacticaFunctionalException e)
                    {
                        Log.ErrorFormat("Couldn't load the job in {0}: {1}", directory, e.ErrorCode);
                    }
                }
            }
            Log.InfoFormat("Server started with {0} projects and {1} jobs", projects.Count, jobs.Count);
            // A due time of zero runs the first sweep at once on a thread-pool thread, so the jobs
            // loaded above get their timers without waiting a full period.
            jobsTimer = new System.Threading.Timer(delegate { SetupJobTimers(); }, null, TimeSpan.Zero, JobsTimerPeriod);
        }

        public void Stop()
        {
            // The timer is disposed before any job is stopped, so no later sweep starts while the
            // server shuts down.
            if (jobsTimer != null)
            {
                jobsTimer.Dispose();
                jobsTimer = null;
            }
            // Stops each job by its id through JobsActivator, then writes every project with
            // FlushProjects.
            foreach (IJob job in GetJobs())
                JobsActivator.Instance.StopJob(job.ID);
            FlushProjects();
            Log.Info("Server stopped");
        }

        public bool Available()
        {
            return true;
        }

        /// <summary>
        /// Removes the jobs that will not run again and arms the timers of the others; a timer
        /// arms only for a run within a day, so this runs every hour.
        /// </summary>
        private void SetupJobTimers()
        {
            // Remembers whether any job was removed, so listeners get one list-changed event per
            // sweep rather than one per job.
            bool removed = false;
            // Loops over a copy from GetJobs, so RemoveJobItem can drop entries from the real list
            // during the loop.
            foreach (Job job in GetJobs())
            {
                if (job.IsLifeTimeExpired())
                {
                    RemoveJobItem(job);
                    removed = true;
                }
                else
                {
                    job.SetupTimer();
                }
            }
            if (removed)
                RaiseJobsListChanged();
        }
        #endregion

        #region Projects
        public IProject CreateProject(string name)
        {
            lock (sync)
            {
                // Utility.GenerateId works over the current projects and runs under the lock, so
                // two concurrent creations see the list in turn.
                Project project = new Project(Utility.GenerateId(projects.GetEnumerator()), name);
                projects.Add(project);
                return project;
            }
        }

        /// <summary>
        /// The project with the id; null if there is none.
        /// </summary>
        public IProject GetProject(int id)
        {
            // Returns null when no project has the id; callers that need a project use
            // GetExistingProject instead.
            lock (sync)
                return projects.Find(delegate(IProject project) { return project.ID == id; });
        }

        public List<IProject> GetProjects()
        {
            // Returns a copy, so callers can loop over it without holding sync while projects are
            // added or removed.
            lock (sync)
                return new List<IProject>(projects);
        }

        private Project GetExistingProject(int id)
        {
            // The cast also turns an IProject that isn't a Project into null, which then fails
            // exactly like a missing id.
            Project project = GetProject(id) as Project;
            if (project == null)
            {
                Log.ErrorFormat("Couldn't find the project with id {0}", id);
                throw new GalacticaFunctionalException(FunctionalErrorCode.InvalidProjectId);
            }
            return project;
        }

        /// <summary>
        /// A project is removed with its folder, unless a job holds one of its machines or
        /// repositories.
        /// </summary>
        public void RemoveProject(int id)
        {
            Project project = GetExistingProject(id);
            // The job check runs before the lock and before anything is deleted, so a refused
            // removal leaves the project as it was. A job blocks removal when any of its machines
            // or repositories carries this project id.
            foreach (IJob job in GetJobs())
            {
                if (job.Machines.Exists(delegate(VirtualMachineId machine) { return machine.ProjectId == id; }) ||
                    job.Repositories.Exists(delegate(RepositoryId repository) { return repository.ProjectID == id; }))
                    throw new GalacticaFunctionalException(FunctionalErrorCode.ProjectItemsAddedToJobs);
            }
            lock (sync)
            {
                // The folder is deleted before the project leaves the list, so if the deletion
                // throws, the project stays listed.
                project.RemoveProjectDirectory();
                projects.Remove(project);
            }
        }

        public void FlushProjects()
        {
            // Flushes each project from a copy of the list, outside sync.
            foreach (Project project in GetProjects())
                project.Flush();
        }

        /// <summary>
        /// Takes the name and optimization settings of the client's copy of a project.
        /// </summary>
        public void UpdateProject(IProject project)
        {
            // An unknown id throws InvalidProjectId before anything changes. Only Name and
            // Settings are taken from the client's copy; Flush then writes them.
            Project stored = GetExistingProject(project.ID);
            lock (sync)
            {
                stored.Name = project.Name;
                stored.Settings = project.Settings;
                stored.Flush();
            }
        }
        #endregion

        #region Machines
        public IVirtualMachine CreateMachine(int projectId, string name, string configFilePath)
        {
            Project project = GetExistingProject(projectId);
            lock (sync)
            {
                // The machine id is generated from this project's own machines. The statistics
                // history is then updated for the pair of project id and new machine id.
                VirtualMachine machine = new VirtualMachine(Utility.GenerateId(project.Machines.GetEnumerator()), name, configFilePath);
                project.AddMachine(machine);
                project.UpdateOptimizationStatisticsHistory(new VirtualMachineId(projectId, machine.ID));
                return machine;
            }
        }

        /// <summary>
        /// A machine is removed with its statistics, unless a job holds it.
        /// </summary>
        public void RemoveMachine(VirtualMachineId machine)
        {
            Project project = GetExistingProject(machine.ProjectId);
            // Refused with VmAddedToJob when any job lists a machine EqualTo this one; the check
            // runs before the lock, before the machine is touched.
            foreach (IJob job in GetJobs())
            {
                if (job.Machines.Exists(delegate(VirtualMachineId id) { return id.EqualTo(machine); }))
                    throw new GalacticaFunctionalException(FunctionalErrorCode.VmAddedToJob);
            }
            lock (sync)
                project.RemoveMachine(machine);
        }

        /// <summary>
        /// After the project id is checked, the project itself applies the client's machine under
        /// the lock.
        /// </summary>
        public void UpdateMachine(int projectId, IVirtualMachine machine)
        {
            Project project = GetExistingProject(projectId);
            lock (sync)
                project.UpdateMachine(machine);
        }

        public void InvalidateMachines()
        {
            // The lock is taken per project, so other calls can run between two projects.
            foreach (Project project in GetProjects())
            {
                lock (sync)
                    project.InvalidateMachines();
            }
        }

        public void InvalidateMachine(VirtualMachineId machine)
        {
            Project project = GetExistingProject(machine.ProjectId);
            lock (sync)
                project.InvalidateMachine(machine);
        }
        #endregion

        #region Repositories
        public IRepository CreateRepository(int projectId, string repositoryPath)
        {
            Project project = GetExistingProject(projectId);
            lock (sync)
            {
                // Paths are compared ordinally and without case: "D:\VMs" and "d:\vms" count as
                // the same folder and raise RepositoryExists.
                foreach (IRepository existing in project.Repositories)
                {
                    if (string.Equals(existing.FolderPath, repositoryPath, StringComparison.OrdinalIgnoreCase))
                        throw new GalacticaFunctionalException(FunctionalErrorCode.RepositoryExists);
                }
                // The repository id is generated from this project's repositories; the repository
                // is added and the project flushed before returning.
                Repository repository = new Repository(Utility.GenerateId(project.Repositories.GetEnumerator()), repositoryPath);
                project.AddRepository(repository);
                project.Flush();
                return repository;
            }
        }

        /// <summary>
        /// A repository is removed with its statistics, unless a job holds it.
        /// </summary>
        public void RemoveRepository(RepositoryId repository)
        {
            Project project = GetExistingProject(repository.ProjectID);
            foreach (IJob job in GetJobs())
            {
                // A job blocks removal only when one of its repositories has both the same project
                // id and the same repository id.
                if (job.Repositories.Exists(delegate(RepositoryId id) { return id.ProjectID == repository.ProjectID && id.RepositoryID == repository.RepositoryID; }))
                    throw new GalacticaFunctionalException(FunctionalErrorCode.RepositoryAddedToJob);
            }
            lock (sync)
            {
                project.RemoveRepository(repository.RepositoryID);
                // The repository's reports sit in a subfolder named after its id under the
                // project's reports path, so id 4 gives <RepositoriesReportsPath>\4. It is deleted
                // recursively if present.
                string reportsPath = Path.Combine(project.RepositoriesReportsPath, repository.RepositoryID.ToString());
                if (Directory.Exists(reportsPath))
                    Directory.Delete(reportsPath, true);
            }
        }

        private Repository GetExistingRepository(RepositoryId repositoryId)
        {
            // An unknown project throws InvalidProjectId from GetExistingProject; a known project
            // without this repository throws RepositoryLoadingFailed.
            Repository repository = GetExistingProject(repositoryId.ProjectID).GetRepository(repositoryId.RepositoryID) as Repository;
            if (repository == null)
            {
                Log.ErrorFormat("Couldn't find the repository with id {0}", repositoryId.RepositoryID);
                throw new GalacticaFunctionalException(FunctionalErrorCode.RepositoryLoadingFailed);
            }
            return repository;
        }

        /// <summary>
        /// Scans the repository's folder again and returns its machines.
        /// </summary>
        public List<IVirtualMachine> GetRepositoryMachines(RepositoryId repository)
        {
            Repository stored = GetExistingRepository(repository);
            lock (sync)
            {
                // Rescans the folder, then brings the project's reports for this repository in
                // line, and returns a copy of the fresh cache.
                stored.ScanMachines();
                GetExistingProject(repository.ProjectID).SynchronizeRepositoryReports(repository.RepositoryID);
                return new List<IVirtualMachine>(stored.CacheMachines);
            }
        }

        /// <summary>
        /// A machine found by the last scan of the repository; null if there is none.
        /// </summary>
        public IVirtualMachine GetRepositoryMachine(RepositoryId repository, int machineId)
        {
            Repository stored = GetExistingRepository(repository);
            // No rescan happens here: only the machines found by the last scan are searched.
            lock (sync)
                return stored.CacheMachines.Find(delegate(IVirtualMachine machine) { return machine.ID == machineId; });
        }
        #endregion

        #region Jobs
        public IJob CreateJob(string name, DateTime startDateTime)
        {
            Job job;
            lock (sync)
            {
                // The job is flushed before it is listed, so it enters the list only once written.
                // Its timer and the event follow outside the lock.
                job = new Job(Utility.GenerateId(jobs.GetEnumerator()), name);
                job.Schedule.StartDateTime = startDateTime;
                job.Flush();
                jobs.Add(job);
            }
            job.SetupTimer();
            RaiseJobsListChanged();
            return job;
        }

        /// <summary>
        /// The job with the id; null if there is none.
        /// </summary>
        public IJob GetJob(int jobId)
        {
            lock (sync)
                return jobs.Find(delegate(IJob job) { return job.ID == jobId; });
        }

        public List<IJob> GetJobs()
        {
            lock (sync)
                return new List<IJob>(jobs);
        }

        private Job GetExistingJob(int jobId)
        {
            // An unknown id, or an IJob that isn't a Job, throws JobDirectoryDoesntExist.
            Job job = GetJob(jobId) as Job;
            if (job == null)
            {
                Log.ErrorFormat("Couldn't find the job with id {0}", jobId);
                throw new GalacticaFunctionalException(FunctionalErrorCode.JobDirectoryDoesntExist);
            }
            return job;
        }

        /// <summary>
        /// A running job is stopped before it is removed.
        /// </summary>
        public void RemoveJob(IJob job)
        {
            // Only the id of the client's copy is used, to find the stored job.
            Job stored = GetExistingJob(job.ID);
            RemoveJobItem(stored);
            RaiseJobsListChanged();
        }

        private void RemoveJobItem(Job job)
        {
            // A completed event with removed set is raised only when StopJob returns true. The
            // stop and the event happen before sync is taken.
            if (JobsActivator.Instance.StopJob(job.ID))
                RaiseJobCompleted(job, true);
            lock (sync)
            {
                // As with projects, the folder goes before the list entry.
                job.RemoveJobDirectory();
                jobs.Remove(job);
            }
        }

        /// <summary>
        /// Takes the name, schedule, machines and repositories of the client's copy of a job.
        /// </summary>
        public void UpdateJob(IJob job)
        {
            Job stored = GetExistingJob(job.ID);
            // The client's lists are copied first. If the caller passed the stored job itself,
            // clearing stored.Machines would otherwise also empty the source before AddRange,
            // leaving the job with no machines.
            List<VirtualMachineId> machines = new List<VirtualMachineId>(job.Machines);
            List<RepositoryId> repositories = new List<RepositoryId>(job.Repositories);
            lock (sync)
            {
                stored.Name = job.Name;
                stored.Schedule = job.Schedule;
                stored.Machines.Clear();
                stored.Machines.AddRange(machines);
                stored.Repositories.Clear();
                stored.Repositories.AddRange(repositories);
                stored.Flush();
            }
            // The timer is set up again from the new schedule and listeners are told, both outside
            // the lock.
            stored.SetupTimer();
            RaiseJobsListChanged();
        }

        public void StartOptimize(IJob job)
        {
            // An unknown id throws before activation; a known job is activated in Manually mode.
            JobsActivator.Instance.ActivateJob(GetExistingJob(job.ID), JobsActivator.ActivationMode.Manually);
        }

        public void StopOptimize(IJob job)
        {
            // Unlike StartOptimize, no lookup is made: the id goes straight to JobsActivator.
            JobsActivator.Instance.StopJob(job.ID);
        }
        #endregion

        #region Credentials
        public bool HasComputerCredentials(string computerName)
        {
            // Logins are kept per Computer in LoginsCache; this is true when a login is stored for
            // a host equal to this one.
            return LoginsCache.Current[new Computer(computerName)] != null;
        }

        public void SetComputerCredentials(string computerName, string userName, string password)
        {
            // Replaces any login already kept for that host.
            LoginsCache.Current[new Computer(computerName)] = new Login(userName, password);
        }
        #endregion

        #region Statistics and reports
        public List<OptimizationResult> GetOptimizationHistory(VirtualMachineId machine)
        {
            // Each statistics call throws InvalidProjectId for an unknown project and hands the
            // rest to the project.
            return GetExistingProject(machine.ProjectId).GetOptimizationHistory(machine);
        }

        public IOptimizationStatistics GetOptimizationStatistics(VirtualMachineId machine, DateTime dateTime)
        {
            return GetExistingProject(machine.ProjectId).GetOptimizationStatistics(machine, dateTime);
        }

        public IOptimizationStatistics GetLastOptimizationStatistics(VirtualMachineId machine)
        {
            return GetExistingProject(machine.ProjectId).GetLastOptimizationStatistics(machine);
        }

        public IOptimizationStatistics GetLastSessionOptimizationStatistics(VirtualMachineId machine)
        {
            return GetExistingProject(machine.ProjectId).GetLastSessionOptimizationStatistics(machine);
        }

        /// <summary>
        /// The runs a report asks for, within its period: the last run of every machine, all runs
        /// of every machine, the runs of the given jobs, or all runs of the given machines.
        /// </summary>
        public List<OptimizationReport> GetOptimizationReports(ReportRequestBase request)
        {
            // A ReportRequestByProjectMachines names its machines. Any other request takes every
            // machine of every project: the project's own machines, and those found by the last
            // scan of each repository, whose ids also carry the repository id.
            List<VirtualMachineId> machines = new List<VirtualMachineId>();
            ReportRequestByProjectMachines byMachines = request as ReportRequestByProjectMachines;
            if (byMachines != null)
            {
                machines.AddRange(byMachines.MachineIds);
            }
            else
            {
                foreach (Project project in GetProjects())
                {
                    foreach (IVirtualMachine machine in project.Machines)
                        machines.Add(new VirtualMachineId(project.ID, machine.ID));
                    foreach (Repository repository in project.Repositories)
                    {
                        foreach (IVirtualMachine machine in repository.CacheMachines)
                            machines.Add(new VirtualMachineId(project.ID, repository.ID, machine.ID));
                    }
                }
            }

            List<OptimizationReport> reports = new List<OptimizationReport>();
            foreach (VirtualMachineId machineId in machines)
            {
                // A machine whose project or entry can no longer be found is skipped rather than
                // failing the whole report.
                Project project = GetProject(machineId.ProjectId) as Project;
                if (project == null || project.GetMachine(machineId) == null)
                    continue;
                // Gets the runs within the From to To period of the request.
                List<IOptimizationStatistics> runs = project.GetOptimizationStatistics(machineId, request.TimeRequest.From, request.TimeRequest.To);
                // LatestOptimization keeps only the last entry of the returned list; for 3 runs
                // this is GetRange(2, 1).
                if (request.RequestType == RequestType.LatestOptimization && runs.Count > 1)
                    runs = runs.GetRange(runs.Count - 1, 1);
                // A by-job request also drops runs whose JobId isn't among its JobIds. This filter
                // comes after the LatestOptimization cut.
                ReportRequestByJob byJob = request as ReportRequestByJob;
                foreach (IOptimizationStatistics run in runs)
                {
                    if (byJob != null && !byJob.JobIds.Contains(run.JobId))
                        continue;
                    OptimizationReport report = new OptimizationReport();
                    report.machineId = machineId;
                    report.statistics = run;
                    reports.Add(report);
                }
            }
            return reports;
        }
        #endregion

        #region Licence
        private string ActivationServiceHost
        {
            get
            {
                // "." stands for this computer; otherwise the stored location of the remote
                // licence service is used.
                return ServerSettings.Current.ActivationServiceType == ActivationServerType.ThisComputer ?
                    "." : ServerSettings.Current.ActivationServiceLocation;
            }
        }

        /// <summary>
        /// Asks the licence service for the licence; throws GalacticaActivationException when no
        /// licence is available.
        /// </summary>
        public ILicenseInfo GetLicenseInformation()
        {
            // Reads with an empty serial number from the configured service host.
            return ReadLicenseInformation(string.Empty, ActivationServiceHost);
        }

        private GalacticaLicenseInfo ReadLicenseInformation(string serialNumber, string serviceLocation)
        {
            // The buffer is sized to the marshalled structure and freed in finally on every path,
            // including the throw below.
            int size = Marshal.SizeOf(typeof(LicenseContainers.ResponseLicenseInformation));
            IntPtr buffer = Marshal.AllocCoTaskMem(size);
            try
            {
                // The native call fills the buffer and returns the licence status.
                LicenseEnums.LicenseStatus status = (LicenseEnums.LicenseStatus)ObbenoProtocol.GetClientLicenseInformation(serialNumber, serviceLocation, buffer);
                if (status != LicenseEnums.LicenseStatus.LicenseOk)
                {
                    Log.ErrorFormat("The licence service at {0} answered {1}", serviceLocation, status);
                    // The status is mapped to the ActivationErrorCode of the same name; Enum.Parse
                    // throws ArgumentException when there is none.
                    throw new GalacticaActivationException((ActivationErrorCode)Enum.Parse(typeof(ActivationErrorCode), status.ToString()));
                }
                // The structure is read back only on LicenseOk.
                LicenseContainers.ResponseLicenseInformation response = (LicenseContainers.ResponseLicenseInformation)
                    Marshal.PtrToStructure(buffer, typeof(LicenseContainers.ResponseLicenseInformation));

                GalacticaLicenseInfo info = new GalacticaLicenseInfo();
                info.TrialDaysLeft = response.TrialDaysLeft;
                info.TrialDaysTotal = response.TrialDaysTotal;
                info.RestrictionMask = (int)response.RestrictionMask;
                // Trailing zero bytes of the fixed-size fields are trimmed off the decoded ASCII
                // text.
                info.SerialNumber = Encoding.ASCII.GetString(response.SerialNumber).TrimEnd('\0');
                info.LicensedTo = Encoding.ASCII.GetString(response.registeredTo).TrimEnd('\0');
                // The counters and parameters are arrays indexed by the licence enums' offsets.
                // counters holds what is left, and countersInitial holds the starting amount.
                info.OptimizationsCountLeft = response.counters[(int)LicenseEnums.LicenseOffsetCounters.OptimizationsCount];
                info.OptimizationsCountTotal = response.countersInitial[(int)LicenseEnums.LicenseOffsetCounters.OptimizationsCount];
                info.RepositariesCount = response.parameters[(int)LicenseEnums.LicenseOffsetParameters.RepositoriesCount];
                info.ProjectsCount = response.parameters[(int)LicenseEnums.LicenseOffsetParameters.ProjectsCount];
                info.OptimizationsCountInOneRun = response.parameters[(int)LicenseEnums.LicenseOffsetParameters.OptimizationsCountInOneRun];
                info.StandardLicenseType = response.parameters[(int)LicenseEnums.LicenseOffsetParameters.StandardLicenseType];
                // The freeware flag doesn't come from the response; the cached Freeware property
                // supplies it.
                info.Freeware = Freeware;
                return info;
            }
            finally
            {
                Marshal.FreeCoTaskMem(buffer);
            }
        }

        /// <summary>
        /// Online activation, done by the server through the licence service.
        /// </summary>
        public void ActivateProduct(string url, string serialNumber, ProxySettings proxySettings)
        {
            try
            {
                // ServerActivator routes each activation step back into this server. A
                // ProductActivationException is logged and rethrown as
                // GalacticaActivationException, with the original kept as the inner exception.
                new ServerActivator(this).ActivateViaInternet(url, serialNumber, proxySettings);
            }
            catch (ProductActivationException e)
            {
                Log.Error(e);
                throw new GalacticaActivationException(e.Message, e);
            }
        }

        /// <summary>
        /// Hands the activation service's answer to the licence service.
        /// </summary>
        public void ActivateProduct(LicenseProtocolAskSetActivation activationData)
        {
            // AskLicenseService fills this response container, and any code other than Ok is
            // thrown with it.
            LicenseProtocolResponseConfirmCheckOut response = new LicenseProtocolResponseConfirmCheckOut();
            AskLicenseService(activationData, response, string.Empty);
            if (response.ResponseCode != LicenseServerResponseCode.Ok)
                throw new GalacticaActivationException(response.ResponseCode);
        }

        /// <summary>
        /// Uses the licence service of another computer, once it answers with a licence.
        /// </summary>
        public void ActivateProduct(string remoteServiceHost, string serialNumber)
        {
            // Throws before any setting changes if the remote host has no licence to give, so the
            // settings switch to the remote service only after a successful read.
            ReadLicenseInformation(serialNumber, remoteServiceHost);
            ServerSettings.Current.ActivationServiceType = ActivationServerType.RemoteComputer;
            ServerSettings.Current.ActivationServiceLocation = remoteServiceHost;
            ServerSettings.Current.Save();
        }

        /// <summary>
        /// The licence service's request body for an activation.
        /// </summary>
        public LicenseProtocolResponseGetActivation GetActivationRawData()
        {
            // Only the ask code is set here; AskLicenseService fills in TotalLength.
            LicenseProtocolAskHeader ask = new LicenseProtocolAskHeader();
            ask.AskCode = LicenseServerAskCode.GetActivation;
            LicenseProtocolResponseGetActivation response = new LicenseProtocolResponseGetActivation();
            AskLicenseService(ask, response, string.Empty);
            if (response.ResponseCode != LicenseServerResponseCode.Ok)
                throw new GalacticaActivationException(response.ResponseCode);
            return response;
        }

        /// <summary>
        /// Sends an ask to the licence service and reads its response into the given container.
        /// </summary>
        private void AskLicenseService(LicenseProtocolAskHeader ask, LicenseProtocolResponseHeader response, string serialNumber)
        {
            IntPtr session;
            // Opens a session with the licence service at ActivationServiceHost. A failure throws
            // LicenseServiceIsNotRunning before any buffer is allocated, so the finally below is
            // not reached.
            if (!ObbenoProtocol.InitProtocolLicService(ObbenoUtility.LicenseServer, "gltclc", ActivationServiceHost, serialNumber,
                (int)ObbenoProtocolEnums.ObbenoProtocolOptions.InvpUdpClientOrServerSide, out session))
                throw new GalacticaActivationException(ActivationErrorCode.LicenseServiceIsNotRunning);
            // The sizes come from the runtime types, so a derived ask or response passed as its
            // header type is still marshalled whole.
            int askSize = Marshal.SizeOf(ask.GetType());
            int responseSize = Marshal.SizeOf(response.GetType());
            // The header carries its own marshalled length.
            ask.TotalLength = (short)askSize;
            IntPtr askBuffer = Marshal.AllocCoTaskMem(askSize);
            IntPtr responseBuffer = Marshal.AllocCoTaskMem(responseSize);
            try
            {
                // Marshals the ask, sends it and reads the reply into its buffer; a failure of
                // either call throws NetworkError.
                Marshal.StructureToPtr(ask, askBuffer, false);
                if (!ObbenoProtocol.SendProtocolAskEx(session, askBuffer, askSize) ||
                    !ObbenoProtocol.GetProtocolResponse(session, responseBuffer, responseSize))
                    throw new GalacticaActivationException(ActivationErrorCode.NetworkError);
                // Copies the unmanaged reply into the caller's container object, which is why the
                // response is passed in rather than returned.
                Marshal.PtrToStructure(responseBuffer, response);
            }
            finally
            {
                // Both buffers and the session are released on every path once the session has
                // opened.
                Marshal.FreeCoTaskMem(askBuffer);
                Marshal.FreeCoTaskMem(responseBuffer);
                ObbenoProtocol.ReleaseProtocol(session);
            }
        }

        /// <summary>
        /// Online activation of this server: the request comes from and the answer goes to the
        /// licence service.
        /// </summary>
        private class ServerActivator : ProductActivator
        {
            /// <summary>
            /// The server whose licence methods the overrides call.
            /// </summary>
            private readonly GalacticaServer server;

            public ServerActivator(GalacticaServer server)
            {
                this.server = server;
            }

            protected override short ProductId
            {
                get { return 3; }
            }

            public override string[] Urls
            {
                get { return new string[0]; }
            }

            /// <summary>
            /// Each override calls back into the server: the licence read, the raw activation
            /// request, and the answer handed to ActivateProduct.
            /// </summary>
            public override ILicenseInfo GetLicenseInfo()
            {
                return server.GetLicenseInformation();
            }

            protected override LicenseProtocolResponseGetActivation GetActivationRequest()
            {
                return server.GetActivationRawData();
            }

            protected override void SetActivationResponse(LicenseProtocolAskSetActivation activationResponse)
            {
                server.ActivateProduct(activationResponse);
            }
        }
        #endregion

        #region Logs, mail and service
        /// <summary>
        /// The server's own log file.
        /// </summary>
        public string LogPath
        {
            get { return Log.File; }
        }

        /// <summary>
        /// The folder of the logs of the server's tools.
        /// </summary>
        public string GetLogsDirectory()
        {
            // A buffer with a capacity of 260 is handed to the native call, with that capacity as
            // its size limit.
            StringBuilder folder = new StringBuilder(260);
            ObbenoProtocol.GetLogFolderPath(folder, folder.Capacity);
            return folder.ToString();
        }

        public bool IsMapiAccessible()
        {
            // Asks the shared MapiHelper instance.
            return MapiHelper.Instance().IsMapiAccessble();
        }

        public void SetSettings(string eMailTo, bool failedNotifications, string failedSubject, bool successNotifications,
            string successSubject, string accountName)
        {
            // All mail settings are set on the shared settings object and saved once.
            ServerSettings settings = ServerSettings.Current;
            settings.EMailTo = eMailTo;
            settings.FailedNotifications = failedNotifications;
            settings.FailedSubject = failedSubject;
            settings.SuccessNotifications = successNotifications;
            settings.SuccessSubject = successSubject;
            settings.AccountName = accountName;
            settings.Save();
        }

        /// <summary>
        /// Sets the password of the account the server's service runs under.
        /// </summary>
        public bool ChangeServiceAccount(string password)
        {
            // Uses the account name saved by SetSettings, so that must be set first. A nonzero
            // native result counts as success.
            return ObbenoProtocol.SetServiceStartCredentials(ServiceName, ServerSettings.Current.AccountName, password) != 0;
        }
        #endregion
    }
}
