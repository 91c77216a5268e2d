#region Using Directives

using System.Collections.Generic;
using Dravelin.Galactica.Server.Common;

#endregion

namespace Dravelin.Galactica.Server
{
    /// <summary>
    /// Interface of jobs
    /// </summary>
    public interface IJob
    {
        /// <summary>
        /// Job id
        /// </summary>
        int ID { get; }

        /// <summary>
        /// Job name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Job schedule
        /// </summary>
        ISchedule Schedule { get; set; }

        /// <summary>
        /// List of virtual machines
        /// </summary>
        List<VirtualMachineId> Machines { get; }

        /// <summary>
        /// List of repositories
        /// </summary>
        List<RepositoryId> Repositories { get; }

        /// <summary>
        /// Check if job is started
        /// </summary>
        bool IsStarted { get; }

        /// <summary>
        /// Add virtual machine to the job
        /// </summary>
        /// <param name="id">Machine id</param>
        void AddMachine(VirtualMachineId id);

        /// <summary>
        /// Remove virtual machine from the job
        /// </summary>
        /// <param name="id">Machine id</param>
        void RemoveMachine(VirtualMachineId id);

        /// <summary>
        /// Add repository to the job
        /// </summary>
        /// <param name="repositoryId">Repository id</param>
        void AddRepository(RepositoryId repositoryId);

        /// <summary>
        /// Remove repository from the job
        /// </summary>
        /// <param name="repositoryId">Repository id</param>
        void RemoveRepository(RepositoryId repositoryId);
    }
}
