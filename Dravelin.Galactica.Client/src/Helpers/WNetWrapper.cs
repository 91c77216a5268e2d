using System;
using Dravelin.Galactica.Client.Objects.Net;
using Dravelin.Galactica.Client.Objects;
using System.Runtime.InteropServices;
using Dravelin.Shared;


namespace Dravelin.Galactica.Client.Helpers
{
    /// <summary>
    /// WNet wrapper
    /// </summary>
    internal class WNetWrapper
    {
        /// <summary>
        /// error codes
        /// </summary>
        public enum ErrorCode
        {
            /// <summary>
            /// ERROR_MORE_DATA: the enumeration returned only part of the data, and more remains to
            /// be fetched.
            /// </summary>
            MoreData = 234,
            /// <summary>
            /// ERROR_SESSION_CREDENTIAL_CONFLICT: the server already has a connection from this
            /// session under different credentials.
            /// </summary>
            SessionCredentialConflict = 1219
        }

        /// <summary>
        /// the win32 dll
        /// </summary>
        private const string DllName = "mpr.dll";

        /// <summary>
        /// NetResource size
        /// </summary>
        public static readonly int NetResourceSize = Marshal.SizeOf(typeof(NetResource));

        /// <summary>
        /// NetInfo size
        /// </summary>
        public static readonly int NetInfoSize = Marshal.SizeOf(typeof(NetInfo));

        #region Methods

        /// <summary>
        /// WNetOpenEnum
        /// </summary>
        /// <param name="scope"></param>
        /// <param name="type"></param>
        /// <param name="usage"></param>
        /// <param name="netResource"></param>
        /// <param name="handle"></param>
        /// <returns></returns>
        [DllImport(DllName)]
        public static extern int WNetOpenEnum(NetResourceEnums.ResourceScope scope, NetResourceEnums.ResourceType type, int usage, IntPtr netResource, out IntPtr handle);

        /// <summary>
        /// WNetEnumResource
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="count"></param>
        /// <param name="buffer"></param>
        /// <param name="bufferSize"></param>
        /// <returns></returns>
        [DllImport(DllName)]
        public static extern int WNetEnumResource(IntPtr handle, ref int count, IntPtr buffer, ref int bufferSize);

        /// <summary>
        /// WNetCloseEnum
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        [DllImport(DllName)]
        public static extern int WNetCloseEnum(IntPtr handle);

        /// <summary>
        /// WNetGetNetworkInformation
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="netInfo"></param>
        /// <returns></returns>
        [DllImport(DllName)]
        public static extern int WNetGetNetworkInformation(string provider, IntPtr netInfo);

        /// <summary>
        /// WNetGetResourceParent
        /// </summary>
        /// <param name="netResource"></param>
        /// <param name="buffer"></param>
        /// <param name="bufferSize"></param>
        /// <returns></returns>
        [DllImport(DllName)]
        public static extern int WNetGetResourceParent(IntPtr netResource, IntPtr buffer, ref int bufferSize);

        /// <summary>
        /// WNetAddConnection2
        /// </summary>
        /// <param name="netResource"></param>
        /// <param name="password"></param>
        /// <param name="username"></param>
        /// <param name="flags"></param>
        /// <returns></returns>
        [DllImport(DllName)]
        public static extern int WNetAddConnection2(IntPtr netResource, string password, string username, int flags);

        /// <summary>
        /// WNetCancelConnection2
        /// </summary>
        /// <param name="resourceName"></param>
        /// <param name="flags"></param>
        /// <param name="force"></param>
        /// <returns></returns>
        [DllImport(DllName)]
        public static extern int WNetCancelConnection2(
            string resourceName,
            int flags,
            bool force);


        /// <summary>
        /// WNet calls return 0 on success and a Win32 error code otherwise; any nonzero code,
        /// including MoreData, is turned into a Win32Exception.
        /// </summary>
        public static void CheckResult(int result)
        {

            if (result != 0)
            {
                throw new System.ComponentModel.Win32Exception(result);
            }
        }
        #endregion 
    }
}
