/*
 * Activation result codes: implicit values 0 to 12, then an explicit block from 100.
 */
namespace Dravelin.Galactica.Server.Licensing
{
	public enum ActivationErrorCode
	{
		RequestSucceeded,
		NoValidMigrationsLeft,
		TrialModeExpired,
		LicenseInfoDamaged,
		InvalidArgument,
		InvalidActivationReply,
		UnknownHardwareConfiguration,
		SourceSystemCountLimitExceeded,
		SubsequentTrialActivationNotPermitted,
		SerialNumberNotFound,
		SerialNumberAlreadyActivated,
		RemoteConnectionIsNotAccepted,
		UnknownError,
		/// <summary>
		/// Names from 100 to 103 match LicenseStatus entries, but their numbers differ.
		/// </summary>
		LicenseIsNotAvailable = 100,
		LicenseServiceIsNotRunning = 101,
		NetworkError = 102,
		UnexpectedError = 103
	}
}
