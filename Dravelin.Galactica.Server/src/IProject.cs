#region Using Directives

using System.Collections.Generic;

#endregion

namespace Dravelin.Galactica.Server
{
    /// <summary>
    /// Interface of projects
    /// </summary>
    public interface IProject
    {
        /// <summary>
        /// Project id
        /// </summary>
        int ID { get; }

        /// <summary>
        /// Project name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Get machine by id
        /// </summary>
        /// <param name="id">Machine id</param>
        IVirtualMachine GetMachine(int id);

        /// <summary>
        /// Number of machines in the project
        /// </summary>
        int MachineCount();

        /// <summary>
        /// Get repository by id
        /// </summary>
        /// <param name="id">Repository id</param>
        IRepository GetRepository(int id);

        /// <summary>
        /// Number of repositories in project
        /// </summary>
        int RepositoryCount();

        /// <summary>
        /// List of machines which present in project
        /// </summary>
        List<IVirtualMachine> Machines { get; }

        /// <summary>
        /// List of repositories which present in project
        /// </summary>
        List<IRepository> Repositories { get; }

        /// <summary>
        /// Optimization settings
        /// </summary>
        IOptimizationSettings Settings { get; set; }
    }
}
