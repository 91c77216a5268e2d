using System;
using System.Runtime.InteropServices;
using Dravelin.Shared.License.Enums;

namespace Dravelin.Shared.License.Containers
{
    /// <summary>
    /// Marker of the licence information a product returns; implementers cross remoting, so they
    /// are [Serializable].
    /// </summary>
    public interface ILicenseInfo
    {
    }

    /// <summary>
    /// Pack = 1: 2 + 4 = 6 bytes precede the fields of every ask.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LicenseProtocolAskHeader
    {
        public Int16 TotalLength;
        public LicenseServerAskCode AskCode;
    }

    /// <summary>
    /// Pack = 1: 2 bytes precede the fields of every response.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LicenseProtocolResponseHeader
    {
        public Int16 TotalLength;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LicenseProtocolAskCheckOut : LicenseProtocolAskHeader
    {
        public LicenseServiceCheckOutSource Source;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 65)]
        public byte[] TransactionId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public byte[] SystemUniqueId;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LicenseProtocolResponseCheckOut : LicenseProtocolResponseHeader
    {
        public LicenseServerResponseCode ResponseCode;
        public int CheckOutCookie;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LicenseProtocolAskUndoCheckOut : LicenseProtocolAskHeader
    {
        public int CheckOutCookie;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LicenseProtocolResponseUndoCheckOut : LicenseProtocolResponseHeader
    {
        public LicenseServerResponseCode ResponseCode;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LicenseProtocolAskCheckIn : LicenseProtocolAskHeader
    {
        public LicenseServiceCheckOutSource Source;
        public int CheckOutCookie;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LicenseProtocolResponseCheckIn : LicenseProtocolResponseHeader
    {
        public LicenseServerResponseCode ResponseCode;
    }
}
