/*
 * Publishes the process-wide GalacticaServer singleton to remote clients through .NET Remoting.
 * Every interface method passes its arguments to GalacticaServer.Instance() and returns whatever
 * it returns, unchanged. The constructor subscribes to five singleton events. Each one is relayed
 * to the clients that subscribed to the matching event on this object. Relaying locks this object,
 * calls each subscriber on its own and asynchronously, and drops any subscriber whose call cannot
 * be started. The remoting lease is disabled, so the object stays reachable however long clients
 * are idle.
 */
using System;
using System.Collections.Generic;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Events;
using Dravelin.Galactica.Server.Reports.Requests;
using Dravelin.Shared.License.Containers;
using Dravelin.Shared.License;

namespace Dravelin.Galactica.Server.Remoting
{
  public class RemotingGalacticaServer : MarshalByRefObject, IGalacticaServer {

    /// <summary>
    /// Instantiate new RemotingGalacticaServer object.
    /// </summary>
    public RemotingGalacticaServer() {
      // Each new instance attaches its own dispatchers to the singleton, so the singleton keeps a
      // reference to this object and every instance relays every event.
      GalacticaServer.Instance().progressEvent += new ProgressEventHandler(DispatchProgress);
      GalacticaServer.Instance().completedProgressEvent += new CompletedProgressEventHandler(DispatchCompletedProgress);
      GalacticaServer.Instance().jobsListChangedEvent += new JobsListChangedEventHandler(DispatchJobsListChanged);
      GalacticaServer.Instance().jobStartedEvent += new JobStartedEventHandler(DispatchJobStartedEvent);
      GalacticaServer.Instance().jobCompletedEvent += new JobCompletedEventHandler(DispatchJobCompletedEvent);
    }

    /// <summary>
    /// Remote clients subscribe to these five events; only the private Dispatch methods raise them,
    /// in response to the singleton's events.
    /// </summary>
    public event ProgressEventHandler progressEvent;

    public event CompletedProgressEventHandler completedProgressEvent;

    public event JobsListChangedEventHandler jobsListChangedEvent;

    public event JobStartedEventHandler jobStartedEvent;

    public event JobCompletedEventHandler jobCompletedEvent;

    /// <summary>
    /// Add event handler for progress event.
    /// </summary>
    public void AddEventHandler(ProgressEventHandler handler, int idJob) {
      // The handler then gets every progress notification that DispatchProgress relays.
      progressEvent += handler;
    }

    /// <summary>
    /// Forbid AppDomain to uninitialized RemotingGalacticaServer object.
    /// </summary>
    public override object InitializeLifetimeService() {
      // In .NET Remoting a null lease gives the object an infinite lifetime, so it is not
      // disconnected after the default idle timeout.
      return null;
    }

    /// <summary>
    /// Server manipulations methods.
    /// </summary>
    public void Start() {
      // Start, Stop and Available act directly on the singleton; this object keeps no state of its
      // own apart from its event subscribers.
      GalacticaServer.Instance().Start();
    }

    public void Stop() {
      GalacticaServer.Instance().Stop();
    }

    public bool Available() {
      return GalacticaServer.Instance().Available();
    }

    /// <summary>
    /// Methods for project management.
    /// </summary>
    public IProject CreateProject(string name) {
      // Like the other pass-through methods below, this returns the singleton's result to the
      // remote caller without checking or changing it.
      return GalacticaServer.Instance().CreateProject(name);
    }

    public IProject GetProject(int id) {
      return GalacticaServer.Instance().GetProject(id);
    }

    public List<IProject> GetProjects() {
      return GalacticaServer.Instance().GetProjects();
    }

    public void RemoveProject(int id) {
      GalacticaServer.Instance().RemoveProject(id);
    }

    public void FlushProjects() {
      GalacticaServer.Instance().FlushProjects();
    }

    public void UpdateProject(IProject project) {
      GalacticaServer.Instance().UpdateProject(project);
    }

    /// <summary>
    /// Methods for repository management.
    /// </summary>
    public IRepository CreateRepository(int projectId, string repositoryPath) {
      return GalacticaServer.Instance().CreateRepository(projectId, repositoryPath);
    }

    public void RemoveRepository(RepositoryId repository) {
      GalacticaServer.Instance().RemoveRepository(repository);
    }

    public List<IVirtualMachine> GetRepositoryMachines(RepositoryId repository) {
      return GalacticaServer.Instance().GetRepositoryMachines(repository);
    }

    public IVirtualMachine GetRepositoryMachine(RepositoryId repositoryId, int machineId) {
      return GalacticaServer.Instance().GetRepositoryMachine(repositoryId, machineId);
    }

    /// <summary>
    /// Methods for machine management.
    /// </summary>
    public IVirtualMachine CreateMachine(int projectId, string name, string configFilePath) {
      return GalacticaServer.Instance().CreateMachine(projectId, name, configFilePath);
    }

    public void RemoveMachine(VirtualMachineId machine) {
      GalacticaServer.Instance().RemoveMachine(machine);
    }

    public void UpdateMachine(int projectId, IVirtualMachine machine) {
      GalacticaServer.Instance().UpdateMachine(projectId, machine);
    }

    public void InvalidateMachines() {
      GalacticaServer.Instance().InvalidateMachines();
    }

    public void InvalidateMachine(VirtualMachineId machine) {
      GalacticaServer.Instance().InvalidateMachine(machine);
    }

    /// <summary>
    /// Methods for job management.
    /// </summary>
    public IJob CreateJob(string name, DateTime startDateTime) {
      return GalacticaServer.Instance().CreateJob(name, startDateTime);
    }

    public IJob GetJob(int jobId) {
      return GalacticaServer.Instance().GetJob(jobId);
    }

    public List<IJob> GetJobs() {
      return GalacticaServer.Instance().GetJobs();
    }

    public void RemoveJob(IJob job) {
      GalacticaServer.Instance().RemoveJob(job);
    }

    public void UpdateJob(IJob job) {
      GalacticaServer.Instance().UpdateJob(job);
    }

    /// <summary>
    /// Methods for credential processing.
    /// </summary>
    public bool HasComputerCredentials(string computerName) {
      return GalacticaServer.Instance().HasComputerCredentials(computerName);
    }

    public void SetComputerCredentials(string computerName, string userName, string password) {
      GalacticaServer.Instance().SetComputerCredentials(computerName, userName, password);
    }

    /// <summary>
    /// Methods for optimization.
    /// </summary>
    public void StartOptimize(IJob job) {
      GalacticaServer.Instance().StartOptimize(job);
    }

    public void StopOptimize(IJob job) {
      GalacticaServer.Instance().StopOptimize(job);
    }

    public List<OptimizationResult> GetOptimizationHistory(VirtualMachineId machine) {
      return GalacticaServer.Instance().GetOptimizationHistory(machine);
    }

    public IOptimizationStatistics GetOptimizationStatistics(VirtualMachineId machine, DateTime dateTime) {
      return GalacticaServer.Instance().GetOptimizationStatistics(machine, dateTime);
    }

    public IOptimizationStatistics GetLastOptimizationStatistics(VirtualMachineId machine) {
      return GalacticaServer.Instance().GetLastOptimizationStatistics(machine);
    }

    public IOptimizationStatistics GetLastSessionOptimizationStatistics(VirtualMachineId machine) {
      return GalacticaServer.Instance().GetLastSessionOptimizationStatistics(machine);
    }

    public List<OptimizationReport> GetOptimizationReports(ReportRequestBase request) {
      return GalacticaServer.Instance().GetOptimizationReports(request);
    }


    private void DispatchProgress(Object sender, ProgressEventArgs args) {
      // The lock keeps two dispatches on this object from running at once, and it protects the
      // removals below from changes made by other threads.
      lock (this)
      {
        if (progressEvent == null)
        {
          return;
        }
        // BeginInvoke works only on a delegate with a single target, so the multicast event is
        // split into its individual handlers first.
        foreach (ProgressEventHandler handler in progressEvent.GetInvocationList())
        {
          try
          {
            // The call is asynchronous, so a slow or distant client does not hold the singleton's
            // raising thread. Exceptions thrown inside the handler itself are not seen here; only
            // failures to start the call reach the catch.
            handler.BeginInvoke(this, args, null, null);
          }
          catch (Exception)
          {
            // Removing a handler inside the loop is allowed because GetInvocationList returned a
            // separate array. A client that failed once gets no later notifications until it
            // subscribes again.
            progressEvent -= handler;
          }
        }
      }
    }

    /// <summary>
    /// Uses the same relay pattern as DispatchProgress: a null check, one BeginInvoke per handler,
    /// and removal of any handler that fails.
    /// </summary>
    private void DispatchCompletedProgress(Object sender, CompletedProgressEventArgs args) {
      lock (this) {
        if (completedProgressEvent == null) {
          return;
        }
        foreach (CompletedProgressEventHandler handler in completedProgressEvent.GetInvocationList()) {
          try {
            handler.BeginInvoke(this, args, null, null);
          } catch (Exception) {
            completedProgressEvent -= handler;
          }
        }
      }
    }

    /// <summary>
    /// Relays a change to the job list. The handler takes no arguments, so BeginInvoke receives
    /// only the null callback and null state.
    /// </summary>
    private void DispatchJobsListChanged() {
      lock (this) {
        if (jobsListChangedEvent == null) {
          return;
        }
        foreach (JobsListChangedEventHandler handler in jobsListChangedEvent.GetInvocationList()) {
          try {
            // Both null arguments are the async callback and its state; EndInvoke is never called,
            // so the result and any exception from the client are discarded.
            handler.BeginInvoke(null, null);
          } catch (Exception) {
            jobsListChangedEvent -= handler;
          }
        }
      }
    }

    /// <summary>
    /// Passes the singleton's event arguments on unchanged. Unlike the progress relays, no sender
    /// is included because the delegate has only the args parameter.
    /// </summary>
    private void DispatchJobStartedEvent(JobStartedEventArgs e) {
      lock (this) {
        if (jobStartedEvent == null) {
          return;
        }
        foreach (JobStartedEventHandler handler in jobStartedEvent.GetInvocationList()) {
          try {
            handler.BeginInvoke(e, null, null);
          } catch (Exception) {
            jobStartedEvent -= handler;
          }
        }
      }
    }

    /// <summary>
    /// Uses the same pattern as DispatchJobStartedEvent, but for job completion.
    /// </summary>
    private void DispatchJobCompletedEvent(JobCompletedEventArgs e) {
      lock (this) {
        if (jobCompletedEvent == null) {
          return;
        }
        foreach (JobCompletedEventHandler handler in jobCompletedEvent.GetInvocationList()) {
          try {
            handler.BeginInvoke(e, null, null);
          } catch (Exception) {
            jobCompletedEvent -= handler;
          }
        }
      }
    }

    #region License interface
    /// <summary>
    /// The three ActivateProduct overloads each pass their own argument set to the matching
    /// singleton overload; no overload is chosen here.
    /// </summary>
    public ILicenseInfo GetLicenseInformation() {
      return GalacticaServer.Instance().GetLicenseInformation();
    }

    public void ActivateProduct(string url, string serialNumber, ProxySettings proxySettings) {
      GalacticaServer.Instance().ActivateProduct(url, serialNumber, proxySettings);
    }

    public void ActivateProduct(LicenseProtocolAskSetActivation activationData) {
      GalacticaServer.Instance().ActivateProduct(activationData);
    }

    public void ActivateProduct(string remoteServiceHost, string serialNumber) {
      GalacticaServer.Instance().ActivateProduct(remoteServiceHost, serialNumber);
    }

    public LicenseProtocolResponseGetActivation GetActivationRawData() {
      return GalacticaServer.Instance().GetActivationRawData();
    }
    #endregion

    #region Log Service
    /// <summary>
    /// Local path of the log - in the server machine.
    /// </summary>
    public string LogPath {
      get {
        // This is the singleton's path on the server, returned as it is; a remote client cannot
        // open it directly as a local path.
        return GalacticaServer.Instance().LogPath;
      }
    }

    public string GetLogsDirectory() {
      return GalacticaServer.Instance().GetLogsDirectory();
    }

    public bool IsMapiAccessible() {
      return GalacticaServer.Instance().IsMapiAccessible();
    }

    public void SetSettings(string eMailTo, bool failedNotifications,
    string failedSubject, bool successNotifications,
      string successSubject, string accountName) {
      // The arguments are passed on in the same order; nothing here checks the address or
      // subjects.
      GalacticaServer.Instance().SetSettings(eMailTo, failedNotifications, failedSubject,
        successNotifications, successSubject, accountName);
    }

    #endregion

    public bool ChangeServiceAccount(string password) {
      // Returns the singleton's success flag to the remote caller.
      return GalacticaServer.Instance().ChangeServiceAccount(password);
    }
  }
}
