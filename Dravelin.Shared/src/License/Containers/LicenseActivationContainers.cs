using System;
using System.Runtime.InteropServices;
using Dravelin.Shared.License.Enums;

namespace Dravelin.Shared.License.Containers
{
    /// <summary>
    /// The signed licence record of the activation service, embedded in its response.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LicenseInformation
    {
        public LicenseRestrictions RestrictionMask;
        public short TrialDaysLeft;
        public short TrialDaysTotal;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
        public byte[] SerialNumber;
        public int SourceSystemsCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public int[] Counters;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public int[] Parameters;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public int[] CountersInitial;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] RegisteredTo;
    }

    /// <summary>
    /// Licence record, its signature and the 24 characters of the serial number.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ActivationData
    {
        public LicenseInformation License;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] Signature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public byte[] SerialNumber;
    }

    /// <summary>
    /// Hands the activation service's answer to the licence service.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LicenseProtocolAskSetActivation : LicenseProtocolAskHeader
    {
        public ActivationData ActivationData;
    }

    /// <summary>
    /// The licence service's activation request body, sent on to the activation service.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LicenseProtocolResponseGetActivation : LicenseProtocolResponseHeader
    {
        public LicenseServerResponseCode ResponseCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] RequestBody;
    }
}
