using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Common.Exceptions;
using Dravelin.Galactica.Server.Events;
using Dravelin.Galactica.Server.Projects;
using Dravelin.Shared.Utils;

namespace Dravelin.Galactica.Server.Jobs
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Object represents job configuration.
    /// </summary>
    [Serializable]
    internal class Job : IJob, IServerObj
    {
        /// <summary>
        /// Description of machineId + jobId
        /// </summary>
        [Serializable]
        internal struct JobMachineId
        {
            public int jobId;

            public VirtualMachineId machineId;
        }

        /// <summary>
        /// Every job keeps its settings in this one file inside its own directory, which is named
        /// after the job ID.
        /// </summary>
        private static string JobSettingsFileName = "Settings.job";

        private TimerCallback timerDelegate;

        private Timer fireTimer;

        private DateTime nearestFireTime;

        private string jobSettingsFilePath;

        private int id = -1;

        private string jobRootPath;

        private string name;

        /// <summary>Collection that contains ids of defined machines that will be optimized by this job</summary>
        private List<VirtualMachineId> machines = new List<VirtualMachineId>();

        /// <summary>Collection that contains ids of defined repositories that machines will be optimized by this job</summary>
        private List<RepositoryId> repositories = new List<RepositoryId>();

        private ISchedule schedule = new Schedule();

        private Hashtable runningMachine = new Hashtable();

        // Job Status
 		private bool isStarted;

        /// <summary>Using to notice if job started. True - job started, False - job doesn't started</summary>
        public bool IsStarted
        {
            get { return isStarted; }
        }

        #region properties

        public int ID
        {
            get { return this.id; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public ISchedule Schedule
        {
            get { return schedule; }
            set { schedule = value; }
        }

        /// <summary>All defined machines(not for running)</summary>
        public List<VirtualMachineId> Machines
        {
            get { return machines; }
        }

        /// <summary>All machines_ids from defined machines and all ids of machine in defined repositories (not for running)</summary>
        internal List<VirtualMachineId> AllMachines
        {
            get
            {
                List<VirtualMachineId> all_machines = new List<VirtualMachineId>();
                //add defined machines
                all_machines.AddRange(machines);

                //add machines from repositories with the same projectID
                List<IVirtualMachine> repo_machines;
                foreach (RepositoryId repo_id in repositories)
                {
                    try
                    {
                        repo_machines = GalacticaServer.Instance().GetRepositoryMachines(repo_id);
                        foreach (IVirtualMachine repo_machine in repo_machines)
                        {
                            all_machines.Add(new VirtualMachineId(repo_id.ProjectID, repo_id.RepositoryID, repo_machine.ID));
                        }
                    }
                    catch (GalacticaFunctionalException)
                    {
                        //if all machines in repositories are not exist now - ignore
                    }
                }
                return all_machines;
            }
        }

        /// <summary>All defined repositories</summary>
        public List<RepositoryId> Repositories
        {
            get { return repositories; }
        }

        #endregion properties

        #region constructors

        /// <summary>
        /// Creates new job with accepting params.
        /// </summary>
        /// <param name="id">Unique job id in project</param>
        /// <param name="name">Human readable name of the job</param>
        public Job(int id, string name)
        {
            timerDelegate += new TimerCallback(ActivateJobByTimer);

            this.id = id;
            this.name = name;
            this.jobRootPath = Path.Combine(GalacticaServer.JobRootDirectory, id.ToString());

            // An existing directory means the ID is already taken; the job is refused rather than
            // overwriting that job's settings.
            if (Directory.Exists(jobRootPath))
            {
                Log.ErrorFormat("Couldn't create job with id {0} and name {1}: " +
                                "directory {2} already exists in the projects root folder",
                                id, name, jobRootPath);
                throw new GalacticaFunctionalException(FunctionalErrorCode.JobDirectoryExists);
            }

            jobSettingsFilePath = Path.Combine(jobRootPath, JobSettingsFileName);
            // Writes the settings right away, so a job created here can be reloaded from disk.
            this.Flush();
        }

        /// <summary>
        /// Loads the job from an existing job directory.
        /// </summary>
        /// <param name="jobRootPath">The directory from where the job will be loaded. It is correct only if the dir exists.</param>
        public Job(string jobRootPath)
        {
            timerDelegate += new TimerCallback(ActivateJobByTimer);

            this.jobRootPath = jobRootPath;
            if (!Directory.Exists(jobRootPath))
            {
                Log.ErrorFormat("Couldn't create job from {0}: the directory doesn't exist", jobRootPath);
                throw new GalacticaFunctionalException(FunctionalErrorCode.JobDirectoryDoesntExist);
            }

            jobSettingsFilePath = Path.Combine(jobRootPath, JobSettingsFileName);

            Reload();
        }

        #endregion constructors

        #region public methods

        /// <summary>
        /// Add defined virtual machine to the job using machine id.(Only virtual machines for running!)
        /// </summary>
        /// <param name="id">Machine id</param>
        public void AddMachine(VirtualMachineId id)
        {
            machines.Add(id);
        }

        /// <summary>
        /// Remove defined virtual machine from the job using machine id.(Only virtual machines for running!)
        /// </summary>
        /// <param name="id">Machine id</param>
        public void RemoveMachine(VirtualMachineId id)
        {
            machines.Remove(id);
        }

        /// <summary>
        /// Add defined repository to the job using repository id.(Machines from this repository will be for running!)
        /// </summary>
        /// <param name="id">Repository id</param>
        public void AddRepository(RepositoryId id)
        {
            repositories.Add(id);
        }

        /// <summary>
        /// Remove defined repository from the job using respository id
        /// </summary>
        /// <param name="id">Repository id</param>
        public void RemoveRepository(RepositoryId id)
        {
            repositories.Remove(id);
        }

        /// <summary>
        /// Returns false when the job is running or the schedule lookup throws. A fire time more
        /// than a day away still returns true, but no timer is created.
        /// </summary>
        public bool SetupTimer()
        {
            if (isStarted)
            {
                return false;
            }

            if (fireTimer != null)
            {
                fireTimer.Dispose();
            }

            try
            {
                DateTime fire_time =
                    schedule.NearestRunDateTime(DateTime.Now);

                if (DateTime.Now.AddDays(-1.0) < fire_time &&
                    fire_time < DateTime.Now.AddDays(1.0))
                {
                    // Drops the seconds so the fire time falls on a whole minute and the
                    // one-minute ticks can hit it.
                    nearestFireTime = fire_time.AddSeconds(-fire_time.Second);

                    // The first tick lands on the next minute boundary. For example, at 12:00:42
                    // the delay is 60000 - 42000 = 18000 ms, and ticks come every 60 s after that.
                    int period_mls = 1000 * 60 - DateTime.Now.Second * 1000;

                    TimeSpan period = TimeSpan.FromMinutes(1);

                    fireTimer = new Timer(timerDelegate, this, period_mls,
                                            (long)period.TotalMilliseconds);
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        public void ActivateJobByTimer(Object job)
        {
            // A tick fires the job only within 10 seconds of the whole-minute fire time. Other
            // ticks do nothing, so the timer keeps running until the matching minute.
            if (nearestFireTime.CompareTo(DateTime.Now.AddSeconds(10)) < 0 &&
                nearestFireTime.CompareTo(DateTime.Now.AddSeconds(-10)) > 0)
            {
                // The timer is disposed before the job starts, so a job fires once per SetupTimer
                // call.
                fireTimer.Dispose();
                
                if(isStarted)
                {
                    Log.WarnFormat(" Failed to start job {0}. Job already started.", (job as Job).ID);
                    return;
                }

                isStarted = true;
                try
                {
                    // The completion handler is registered before activation, so isStarted is
                    // cleared even when the job finishes quickly.
                    JobsActivator.Instance.SignJobCompleteEvent(JobCompleted, (job as Job).ID);
                    JobsActivator.Instance.ActivateJob(job as Job,
                        JobsActivator.ActivationMode.Automatically);

                }
                catch (Exception ex)
                {
                    Log.ErrorFormat("Execution job {0} is failed. {1}", (job as Job).ID, ex.Message);
                    isStarted = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Clears the started flag; a new SetupTimer is needed before the job can fire again.
        /// </summary>
        public void JobCompleted(JobCompletedEventArgs e)
        {
            isStarted = false;
        }

        /// <summary>
        /// A job is never reported expired while it is running. One-time jobs expire once their
        /// start time has passed.
        /// </summary>
        public bool IsLifeTimeExpired()
        {
            //Don't need to run one time job after start time
            if (this.schedule.ReccurrenceSettings.RecurrenceType == JobRecurrenceType.Once &&
                schedule.StartDateTime < DateTime.Now && !isStarted)
            {
                return true;
            }

            DateTime endDate = this.schedule.ReccurrenceSettings.EndDate;
            // MinValue means no end date was set, so the recurrence never expires.
            if (endDate != DateTime.MinValue && this.schedule.ReccurrenceSettings.EndDate < DateTime.Now && !isStarted)
            {
                return true;
            }

            return false;
        }


        #region persistence methods

        /// <summary>
        /// Save job settings to the job root directory.
        /// </summary>
        public void Flush()
        {
            if (!Directory.Exists(jobRootPath))
            {
                Directory.CreateDirectory(jobRootPath);
            }

            SaveJobSettings();
        }

        /// <summary>
        /// Loads job settings from job root directory.
        /// </summary>
        public void Reload()
        {
            LoadJobSettings();
        }

        /// <summary>
        /// Remove job directory from disk
        /// </summary>
        public void RemoveJobDirectory()
        {
            if (Directory.Exists(jobRootPath))
            {
                Directory.Delete(jobRootPath, true);
            }
        }

        #endregion persistence methods

        #endregion public methods

        #region private methods

        #region jobSettings

        private void LoadJobSettings()
        {
            bool isExceptionCaught = false;
            object[] settings = null;

            if (!File.Exists(jobSettingsFilePath))
            {
                Log.ErrorFormat("Couldn't load job settings: {0} doesn't exist", jobSettingsFilePath);
                throw new GalacticaFunctionalException(FunctionalErrorCode.JobSettingsLoadingFailed);
            }

            try
            {
                using (FileStream fileStream = File.OpenRead(jobSettingsFilePath))
                {
                    var settingsSerializer = new BinaryFormatter();
                    settings = (object[])settingsSerializer.Deserialize(fileStream);
                }
            }
            catch (System.Runtime.Serialization.SerializationException ex)
            {
                isExceptionCaught = true;
                Log.ErrorFormat("Couldn't load serialized job {0}. {1}", jobSettingsFilePath, ex.Message);
                throw new GalacticaFunctionalException(FunctionalErrorCode.JobSettingsLoadingFailed);

            }
            catch (IOException ex)
            {
                isExceptionCaught = true;
                Log.ErrorFormat("Couldn't load serialized job {0}. {1}", jobSettingsFilePath, ex.Message);
                throw new GalacticaFunctionalException(FunctionalErrorCode.JobSettingsLoadingFailed);
            }

            // Every path that sets the flag also throws, so this check is always true when
            // reached.
            if (!isExceptionCaught)
            {
                // The positions must match the array order in SaveJobSettings: ID, name, machines,
                // repositories, schedule.
                id = (int)settings[0];
                name = (string)settings[1];
                machines = (List<VirtualMachineId>)settings[2];
                repositories = (List<RepositoryId>)settings[3];
                Schedule = (Schedule)settings[4];
            }
        }

        private void SaveJobSettings()
        {
            try
            {
                // OpenWrite does not truncate the file. A shorter payload leaves old bytes after
                // it, which deserialization ignores.
                using (FileStream fileStream = File.OpenWrite(jobSettingsFilePath))
                {
                    var settingsSerializer = new BinaryFormatter();
                    // A file written here with a schedule of another ISchedule type fails this
                    // cast; only Schedule instances are stored.
                    settingsSerializer.Serialize(fileStream, new object[] { id, name, machines, repositories, (Schedule)Schedule });
                }
            }
            catch (System.Runtime.Serialization.SerializationException ex)
            {
                Log.ErrorFormat("Failed to save jobs. {0}", ex.Message);
                throw new GalacticaFunctionalException(FunctionalErrorCode.JobSettingsSavingFailed);
            }
        }

        #endregion jobSettings


        #endregion private methods

        int IServerObj.ID
        {
            get { return id; }
        }
    }
}
