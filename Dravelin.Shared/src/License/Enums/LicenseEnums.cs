using System;

namespace Dravelin.Shared.License.Enums
{
    /// <summary>
    /// Answer of the licence service; the values follow the server's ActivationErrorCode, so a code
    /// converts to it by value.
    /// </summary>
    public enum LicenseServerResponseCode
    {
        Ok,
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
        LicenseIsNotAvailable = 100,
        LicenseServiceIsNotRunning = 101,
        NetworkError = 102,
        UnexpectedError = 103
    }

    /// <summary>
    /// Ask sent to the licence service.
    /// </summary>
    public enum LicenseServerAskCode
    {
        CheckOut = 1,
        UncheckOut = 2,
        CheckIn = 3,
        SetActivationResponse = 4,
        GetActivation = 5
    }

    /// <summary>
    /// Kind of product that checks a licence out.
    /// </summary>
    public enum LicenseServiceCheckOutSource
    {
        CorporateDesktop = 1
    }

    /// <summary>
    /// Restriction bits of a licence record.
    /// </summary>
    [Flags]
    public enum LicenseRestrictions
    {
        None = 0
    }

    /// <summary>
    /// Where the licence service runs.
    /// </summary>
    public enum ActivationServerType
    {
        ThisComputer,
        RemoteComputer
    }
}
