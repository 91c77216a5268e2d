#region Using Directives

using System.Collections;

#endregion

namespace Dravelin.Galactica.Server
{
    /// <summary>
    /// Interface of virtual machine
    /// </summary>
    public interface IVirtualMachine
    {
        /// <summary>
        /// Virtual machine id
        /// </summary>
        int ID { get; }

        /// <summary>
        /// Virtual disks of IVirtualDisk type
        /// </summary>
        ArrayList VirtualDisks { get; }

        /// <summary>
        /// Virtual machine name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Full path to the virtual machine configuration file
        /// </summary>
        string ConfigFilePath { get; set; }

        /// <summary>
        /// Check if machine is available for optimization
        /// </summary>
        bool Available { get; }

        /// <summary>
        /// Number of warnings after last optimization
        /// </summary>
        int Warnings { get; }
    }
}
