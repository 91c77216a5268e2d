/*
 * Declares the job and progress event delegates and the codes a completed run can report. Only
 * ProgressEventHandler passes a sender; the job handlers take just their event args, and the
 * list-change handler takes nothing.
 */
namespace Dravelin.Galactica.Server.Events
{
	public delegate void JobCompletedEventHandler(JobCompletedEventArgs e);

	public delegate void JobStartedEventHandler(JobStartedEventArgs e);

	public delegate void JobsListChangedEventHandler();

	public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

	public enum CompletedProgressStatus
	{
		Success = 0,
		WrongCommandLine=1,
		FailedLoadingDriver=2,
		Incomplete = 3,
		Cancelled = 4,
		Terminated = 5,
		NoDisks = 6,
		InaccessibleDisks = 7,
		DuplicatedDisks = 8,
		NoOs = 9,
		FailedMountingDisk = 10,
		HasParentImage = 11,
		FailedMountingDiskAsDiskBusy = 12,
		UnsupportedOs = 13,
		/// <summary>
		/// Values from 100 up carry the RL prefix, so 14 to 99 are unused.
		/// </summary>
		RLFailedToConnectToRemoteHost = 100,
		RLLogonFailure = 101,
		RLFailedToCopyFile = 102,
		RLFailedToCreateDirectory = 103,
		RLFailedToOpenServiceManager = 104,
		RLFailedToCreateOrOpenService = 105,
		RLFailedToStartService = 106,
		RLFailedToQueryServiceStatus = 107,
		RLRemoteServiceRunFailed = 108,
		RLRemoteProcessAlreadyLaunched = 109,
		RLRemoteServiceLogonFailure = 110,
	}
}
