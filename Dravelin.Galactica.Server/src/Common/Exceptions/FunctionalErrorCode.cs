/*
 * Two enumerations of error codes: one for failures with projects, machines, repositories, jobs
 * and statistics, and one for features missing from the desktop edition. Members have implicit
 * values counting up from zero.
 */
using System;

namespace Dravelin.Galactica.Server.Common.Exceptions
{
	/// <summary>
	/// Galactica server errors type
	/// </summary>
	[Serializable]
	public enum FunctionalErrorCode
	{
		/// <summary>
		/// ProjectDirectoryExists is 0 and each later member is one higher, so inserting a member
		/// renumbers every member after it.
		/// </summary>
		ProjectDirectoryExists,
		ProjectDirectoryDoesntExist,
		ProjectSettingsLoadingFailed,
		ProjectSettingsSavingFailed,
		ProjectContainsVmWithSuchId,
		InvalidVmId,
		InvalidProjectId,
		InvalidVmConfigFileType,
		GettingVmDisksFailed,
		GettingVmIdFailed,
		ProjectsLoadingFailed,
		JobsLoadingFailed,
		VmContainsSnapshots,
		VmContainsUndoDisks,
        RepositoryLoadingFailed,
		RepositoryExists,
		JobDirectoryExists,
		JobDirectoryDoesntExist,
		JobSettingsLoadingFailed,
		JobSettingsSavingFailed,
		StatisticsLoadingFailed,
		VmAddedToJob,
        RepositoryAddedToJob,
		ProjectItemsAddedToJobs,
		VmIsSuspended,
		IncompleteJobOptimization,
		MachineAlreadyOptimized
	}

	/// <summary>
	/// Galactica Desktop Edition errors types
	/// </summary>
	[Serializable]
	public enum DesktopEditionErrorCode
	{
		/// <summary>
		/// NoRepositorySupport is 0 and NoRemoteOptimization is 1.
		/// </summary>
		NoRepositorySupport,
		NoRemoteOptimization
	}
}
