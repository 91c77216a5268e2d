#region Using Directives

using System;
using System.Collections.Generic;
using Dravelin.Shared.License.Containers;
using Dravelin.Shared.License;
using Dravelin.Galactica.Server.Events;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Projects;
using Dravelin.Galactica.Server.Jobs;
using Dravelin.Galactica.Server.Reports.Requests;

#endregion

namespace Dravelin.Galactica.Server
{
    /// <summary>
    /// Interface of Galactica server
    /// </summary>
    public interface IGalacticaServer
    {
        /// <summary>
        /// Progress events
        /// </summary>
        event ProgressEventHandler progressEvent;

        /// <summary>
        /// Completed progress events
        /// </summary>
        event CompletedProgressEventHandler completedProgressEvent;

        /// <summary>
        /// Jobs List Changed event.
        /// </summary>
        event JobsListChangedEventHandler jobsListChangedEvent;

        /// <summary>
        /// Job Completed event.
        /// </summary>
        event JobCompletedEventHandler jobCompletedEvent;

        /// <summary>
        /// Job Started event.
        /// </summary>
        event JobStartedEventHandler jobStartedEvent;
        
        /// <summary>
        /// Start monitoring on jobs defined for current user
        /// </summary>
        void Start();

        /// <summary>
        /// Stop monitoring on active jobs
        /// </summary>
        void Stop();
        
        /// <summary>
        /// Check if galactica server is available
        /// </summary>
        /// <returns>True is galactica server is available</returns>
        bool Available();
        
        /// <summary>
        /// Create galactica project
        /// </summary>
        /// <param name="name">Project name</param>
        /// <returns>Project object</returns>
        IProject CreateProject(string name);

        /// <summary>
        /// Return galactica project
        /// </summary>
        /// <param name="id">Project id</param>
        /// <returns>Project object</returns>
        IProject GetProject(int id);

        /// <summary>
        /// Return list of projects
        /// </summary>
        /// <returns>List of projects</returns>
        List<IProject> GetProjects();

        /// <summary>
        /// Remove galactica project
        /// </summary>
        /// <param name="id">Project id</param>
        void RemoveProject(int id);

        /// <summary>
        /// Save all modification made to the projects
        /// </summary>
        void FlushProjects();

        /// <summary>
        /// Save project modifications on disk
        /// </summary>
        /// <param name="project">Project object</param>
        void UpdateProject(IProject project);

        /// <summary>
        /// Create virtual machine in the specified project
        /// </summary>
        /// <param name="projectId">Project id</param>
        /// <param name="name">Virtual machine name</param>
        /// <param name="configFilePath">Configuration file path</param>
        /// <returns>Virtual machine object</returns>
        IVirtualMachine CreateMachine(int projectId, string name, string configFilePath);

        /// <summary>
        /// Remove machine from the associated project
        /// </summary>
        /// <param name="machine">Virtual machine id</param>
        void RemoveMachine(VirtualMachineId machine);

        /// <summary>
        /// Update virtual machine
        /// </summary>
        /// <param name="projectId">Project id</param>
        /// <param name="machine">Virtual machine object</param>
        void UpdateMachine(int projectId, IVirtualMachine machine);

        /// <summary>
        /// Re-read virtual machine data from file
        /// </summary>
        void InvalidateMachines();

        /// <summary>
        /// Re-read virtual machine data from file
        /// </summary>
        /// <param name="machine">Virtual machine id</param>
        void InvalidateMachine(VirtualMachineId machine);

        /// <summary>
        /// Create new repository
        /// </summary>
        /// <param name="projectId">Project id</param>
        /// <param name="repositoryPath">Repository path</param>
        /// <returns></returns>
        IRepository CreateRepository(int projectId, string repositoryPath);

        /// <summary>
        /// Remove repository
        /// </summary>
        /// <param name="repository">Repostory id</param>
        void RemoveRepository(RepositoryId repository);

        /// <summary>
        /// Gets all machines contained in repository
        /// </summary>
        /// <param name="repository">Repository id</param>
        /// <returns>List of virtual machines</returns>
         List<IVirtualMachine> GetRepositoryMachines(RepositoryId repository);

        /// <summary>
        /// Gets virtual machine contained in repository
        /// </summary>
        /// <param name="repository">Repository id</param>
        /// <param name="machineId">Machine id</param>
        /// <returns>Virtual machines</returns>
         IVirtualMachine GetRepositoryMachine(RepositoryId repository, int machineId);

        /// <summary>
        /// Create new job
        /// </summary>
        /// <param name="name">Job name</param>
        /// <param name="startDateTime">The start time of the job</param>
        /// <returns></returns>
        IJob CreateJob(string name, DateTime startDateTime);

        /// <summary>
        /// Return galactica job
        /// </summary>
        /// <param name="jobId">Job id</param>
        /// <returns>Job object</returns>
        IJob GetJob(int jobId);

        /// <summary>
        /// Return list of jobs
        /// </summary>
        /// <returns>List of jobs</returns>
        List<IJob> GetJobs();

        /// <summary>
        /// Remove job
        /// </summary>
        /// <param name="job">Job object</param>
        void RemoveJob(IJob job);

        /// <summary>
        /// Save job modifications
        /// </summary>
        /// <param name="job">Job object</param>
        void UpdateJob(IJob job);

        /// <summary>
        /// Check if computer credentials is registered in Galactica
        /// </summary>
        /// <param name="computerName">Master computer name</param>
        /// <returns>True if credentials match the stored password for this computer name</returns>
        bool HasComputerCredentials(string computerName);

        /// <summary>
        /// Assign specified user name and passsword to access virtual machines of the server
        /// </summary>
        /// <param name="computerName">Master computer name</param>
        /// <param name="userName">User name to set</param>
        /// <param name="password">Password</param>
        void SetComputerCredentials(string computerName, string userName, string password);
        
        /// <summary>
        /// Start job optimization
        /// </summary>
        /// <param name="job">Job object</param>
        void StartOptimize(IJob job);

        /// <summary>
        /// Stop job optimization
        /// </summary>
        /// <param name="job">Job object</param>
        void StopOptimize(IJob job);

        /// <summary>
        /// Gets machine optimize history
        /// </summary>
        /// <param name="machine">Machine id</param>
        List<OptimizationResult> GetOptimizationHistory(VirtualMachineId machine);

        /// <summary>
        /// Gets optimization statistics
        /// </summary>
        /// <param name="machine">Machine id</param>
        /// <param name="dateTime">Optimization date</param>
        IOptimizationStatistics GetOptimizationStatistics(VirtualMachineId machine, DateTime dateTime);

        /// <summary>
        /// Gets last optimization statistics
        /// </summary>
        /// <param name="machine">Machine id</param>
        IOptimizationStatistics GetLastOptimizationStatistics(VirtualMachineId machine);

        /// <summary>
        /// Gets last session optimization statistics
        /// </summary>
        /// <param name="machine">Machine id</param>
        IOptimizationStatistics GetLastSessionOptimizationStatistics(VirtualMachineId machine);

        /// <summary>
        /// Gets optimization report for specified machines and period
        /// </summary>
        /// <param name="request">Request containing all report parameters</param>
        List<OptimizationReport> GetOptimizationReports(ReportRequestBase request);

        /// <summary>
        /// Retrieve information about license
        /// </summary>
        /// <returns>Galactica license info object</returns>
        ILicenseInfo GetLicenseInformation();

        /// <summary>
        /// Activate local server installation
        /// </summary>
        /// <param name="url">The url of the remote activation service you wish to use.</param>
        /// <param name="serialNumber">Serial number for this product</param>
        /// <param name="proxySettings">Proxy server settings if necessary</param>
        void ActivateProduct(string url, string serialNumber, ProxySettings proxySettings);

        /// <summary>
        /// Activate local server installation
        /// </summary>
        /// <param name="activationData">All required activation data to be sait to activation server</param>
        void ActivateProduct(LicenseProtocolAskSetActivation activationData);

        /// <summary>
        /// Activate local server using already installed racks activation service
        /// </summary>
        /// <param name="remoteServiceHost">Hostname of the machine with Sets activation service already installed.</param>
        /// <param name="serialNumber">Serial number for Sets product</param>
        void ActivateProduct(string remoteServiceHost, string serialNumber);

        /// <summary>
        /// Returns container of raw activation data
        /// </summary>
        /// <returns></returns>
        LicenseProtocolResponseGetActivation GetActivationRawData();

        /// <summary>
        /// Get galactica log file path
        /// </summary>
        string LogPath { get; }

        /// <summary>
        /// Get directory for log files
        /// </summary>
        /// <returns></returns>
        string GetLogsDirectory();

        /// <summary>
        /// Check for MAPI Access
        /// </summary>
        /// <returns>True if MAPI is accessible</returns>
        bool IsMapiAccessible();
    } // end of interface IGalacticaServer
}
