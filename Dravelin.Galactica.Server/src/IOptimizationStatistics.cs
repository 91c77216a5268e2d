#region Using Directives
using Dravelin.Galactica.Server.Events;
#endregion

namespace Dravelin.Galactica.Server
{
    /// <summary>
    /// Interface of optimization statistics
    /// </summary>
    public interface IOptimizationStatistics
    {
        /// <summary>
        /// Date and time of optimization start
        /// </summary>
        System.DateTime OptimizationStartDateTime { get; }

        /// <summary>
        /// Date and time of optimization end
        /// </summary>
        System.DateTime OptimizationEndDateTime { get; }

        /// <summary>
        /// Result of optimization
        /// </summary>
        CompletedProgressStatus OptimizationResult { get; }

        /// <summary>
        /// Job id
        /// </summary>
        int JobId { get; }

        /// <summary>
        /// Optimized virtual disk count
        /// </summary>
        int VirtualDiskCount { get; }

        /// <summary>
        /// Path to virtual disk
        /// </summary>
        /// <param name="index">index of virtual disk</param>
        string VirtualDiskPath(int index);

        /// <summary>
        /// Get virtual disk size before optimization
        /// </summary>
        /// <param name="index">Virtual disk index</param>
        long VirtualDiskInitialSize(int index);

        /// <summary>
        /// Get the virtual disk size after optimization. It is loaded from a value written as a
        /// possibly fractional number and truncated to whole units.
        /// </summary>
        long VirtualDiskResultSize(int index);

        /// <summary>
        /// The number of volumes on virtual disk
        /// </summary>
        /// <param name="index">Virtual disk index</param>
        int VirtualDiskVolumeCount(int index);

        /// <summary>
        /// Get number of OS's on disk
        /// </summary>
        /// <param name="index">Virtual disk index</param>
        int VirtualDiskOsCount(int index);

        /// <summary>
        /// Get optimization result for specified virtual disk
        /// </summary>
        /// <param name="index">Virtual disk index</param>
        int VirtualDiskOptimizationResult(int index);

        /// <summary>
        /// Get volume letter
        /// </summary>
        /// <param name="diskIndex">Virtual disk index</param>
        /// <param name="volumeIndex">Volume index</param>
        char VolumeLetter(int diskIndex, int volumeIndex);

        /// <summary>
        /// Get type of os existing on volume
        /// </summary>
        /// <param name="diskIndex">Virtual disk index</param>
        /// <param name="volumeIndex">Volume index</param>
        int VolumeOsType(int diskIndex, int volumeIndex);

        /// <summary>
        /// Get type of os
        /// </summary>
        /// <param name="diskIndex">Virtual disk index</param>
        /// <param name="osIndex">Index of OS</param>
        int OsType(int diskIndex, int osIndex);

        /// <summary>
        /// Get volume letter which contains OS
        /// </summary>
        /// <param name="diskIndex">Virtual disk index</param>
        /// <param name="osIndex">Index of OS</param>
        char OsVolumeLetter(int diskIndex, int osIndex);

        /// <summary>
        /// Get optimization result for virtual disk
        /// </summary>
        /// <param name="diskIndex">Virtual disk index</param>
        /// <param name="osIndex">Index of OS</param>
        int OsOptimizationResult(int diskIndex, int osIndex);
    }
}
