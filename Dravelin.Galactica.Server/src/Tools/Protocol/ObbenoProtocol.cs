/*
 * Declares the entry points of one native library for the protocol and helper calls used by the
 * server. Session calls share an IntPtr handle, which InitProtocolClient or InitProtocolLicService
 * returns through an out parameter and ReleaseProtocol ends. As LicenseManager uses them, the
 * order is: open, SendProtocolAskEx with a caller-filled unmanaged buffer, GetProtocolResponse
 * into a caller-allocated buffer, then release. Imports without a CharSet marshal strings as ANSI,
 * the DllImport default, while those marked Unicode pass UTF-16. Other helpers take virtual
 * machine configuration file paths, tagged with ConfigFileType, or set up logging.
 */
using System;
using System.Runtime.InteropServices;

namespace Dravelin.Galactica.Server.Tools.Protocol
{
	public static class ObbenoProtocol
	{
		/// <summary>
		/// Every import below binds to this one library name, which the runtime resolves on the
		/// first call.
		/// </summary>
		private const string DllName = "vUtils.dll";

		#region Common commands

		/// <summary>
		/// Maximum length of session id buffer.
		/// </summary>
		public static readonly int SessionIdMaxLength = 64;

		/// <summary>
		/// Maximum length of host name buffer.
		/// </summary>
		public static readonly int HostNameMaxLength = 64;

		/// <summary>
		/// Returns false on failure. On success, sessionHandle holds the handle that the other
		/// session calls take.
		/// </summary>
		[DllImport(DllName, EntryPoint = "InitProtocolClient")]
		public static extern bool InitProtocolClient(	ObbenoUtility target, 
														string hostAddress, 
														string sessionId, 
														int protocolOptions,
														out IntPtr sessionHandle);

		/// <summary>
		/// LicenseManager opens its session through this one, passing a target name, a host
		/// location and the serial number as sessionId.
		/// </summary>
		[DllImport(DllName, EntryPoint = "InitProtocolLicService")]
		public static extern bool InitProtocolLicService(ObbenoUtility target, 
														string targetName, 
														string hostAddress, 
														string sessionId, 
														int protocolOptions,
														out IntPtr sessionHandle);

		[DllImport(DllName, EntryPoint = "Bind")]
		public static extern bool Bind(IntPtr sessionSourceHandle, IntPtr sessionTargetHandle);

		/// <summary>
		/// hostName is a caller-allocated byte buffer whose length goes in bufferLength. Byte
		/// arrays are blittable and pinned during the call, so the native side writes straight into
		/// them.
		/// </summary>
		[DllImport(DllName, EntryPoint = "DiscoverUtility")]
		public static extern bool DiscoverUtility(ObbenoUtility target, string key, byte[] hostName, int bufferLength);
		
		[DllImport(DllName, EntryPoint = "IsServerAvailable")]
		public static extern bool IsServerAvailable(IntPtr sessionHandle);
		
		[DllImport(DllName, EntryPoint = "SetProtocolOptions")]
		public static extern bool SetProtocolOptions(IntPtr sessionHandle, ObbenoProtocolEnums.ObbenoProtocolOptions options);

		[DllImport(DllName, EntryPoint = "SendProtocolAsk")]
		public static extern bool SendProtocolAsk(IntPtr sessionHandle, int code);

		/// <summary>
		/// protocolData points to unmanaged memory that the caller allocates, fills and frees.
		/// protocolDataSize is its byte count.
		/// </summary>
		[DllImport(DllName, EntryPoint = "SendProtocolAskEx")]
		public static extern bool SendProtocolAskEx(IntPtr sessionHandle, IntPtr protocolData, int protocolDataSize);
		
		[DllImport(DllName, EntryPoint = "PeekProtocolResponse")]
		public static extern bool PeekProtocolResponse(IntPtr sessionHandle, IntPtr bufferSize);
		
		/// <summary>
		/// buffer is owned by the caller and must hold at least bufferSize bytes. A false return
		/// means no response was read into it.
		/// </summary>
		[DllImport(DllName, EntryPoint = "GetProtocolResponse")]
		public static extern bool GetProtocolResponse(IntPtr sessionHandle, IntPtr buffer, int bufferSize);
		
		[DllImport(DllName, EntryPoint = "GetProtocolError")]
		public static extern bool GetProtocolError(IntPtr sessionHandle, IntPtr windowsErrorCode);
		
		/// <summary>
		/// The handle must not be used afterwards; LicenseManager zeroes its copy right after this
		/// call.
		/// </summary>
		[DllImport(DllName, EntryPoint = "ReleaseProtocol")]
		public static extern bool ReleaseProtocol(IntPtr sessionHandle);

		[DllImport(DllName, EntryPoint = "CreateNewSessionId")]
		public static extern bool CreateNewSessionId(byte[] serialNumber, int migrationNumber, byte[] buffer, int bufferLength);

		[DllImport(DllName, EntryPoint = "GetClientLicenseInformation")]
		public static extern int GetClientLicenseInformation(string serialNumber, string serviceLocation, IntPtr licenseInformation);

		#endregion

		#region InvShared

		/// <summary>
		/// Strings are passed as UTF-16 because of CharSet.Unicode.
		/// </summary>
		[DllImport(DllName, EntryPoint = "InitializeLogTracer", CharSet = CharSet.Unicode)]
		public static extern void InitializeLogTracer(InvSharedLogPlacement placementType, 
			string company, 
			string product, 
			string pathToLogFolder);

		/// <summary>
		/// The members take the values 0 to 4 in declaration order, and those integers are what the
		/// native call receives, so reordering them changes their meaning.
		/// </summary>
		public enum InvSharedLogPlacement
		{
			NearExeModule,
			UserFolderPath,
			UserFilePath,
			SystemPath,
			EvmcStyle
		};


		[DllImport(DllName, EntryPoint = "GetLogFolderPath", CharSet = CharSet.Unicode)]
		public static extern void GetLogFolderPath(System.Text.StringBuilder buffer, int sizebuf);

		/// <summary>
		/// diskList receives a natively allocated list of diskCount entries. It is released through
		/// FreeVirtualDisksList.
		/// </summary>
		[DllImport(DllName, EntryPoint = "GetVirtualDisks", CharSet = CharSet.Unicode)]
		public static extern int GetVirtualDisks(string configFile, ConfigFileType type, out IntPtr diskList, out int diskCount);

		/// <summary>
		/// Vmx is 0 and Vmc is 1 on the native side.
		/// </summary>
		public enum ConfigFileType
		{
			Vmx, Vmc
		}

		[DllImport(DllName, EntryPoint = "GetVirtualMachineUuid", CharSet = CharSet.Unicode)]
		public static extern int GetVirtualMachineUuid(string configFile, ConfigFileType type, System.Text.StringBuilder buffer, int size);

		/// <summary>
		/// The pointer is passed by reference, so the native side can update the caller's variable.
		/// </summary>
		[DllImport(DllName, EntryPoint = "FreeVirtualDisksList")]
		public static extern void FreeVirtualDisksList(ref IntPtr diskList, int diskCount);

		[DllImport(DllName, EntryPoint = "GetDiskImageSize", CharSet = CharSet.Unicode)]
		public static extern int GetDiskImageSize(string path, out long size);

		/// <summary>
		/// There is no CharSet here, so these strings go out as ANSI, unlike the Unicode imports
		/// around it.
		/// </summary>
		[DllImport(DllName, EntryPoint = "SetServiceStartCredentials")]
		public static extern int SetServiceStartCredentials(string friendlyServiceName, string userName, string userPassword);

		[DllImport(DllName, EntryPoint = "ContainsSnapshots", CharSet = CharSet.Unicode)]
		public static extern int ContainsSnapshots(string configFile);

		[DllImport(DllName, EntryPoint = "ContainsUndoDisks", CharSet = CharSet.Unicode)]
		public static extern int ContainsUndoDisks(string configFile);

		[DllImport(DllName, EntryPoint = "IsSuspended", CharSet = CharSet.Unicode)]
		public static extern int IsSuspended(string configFile, ConfigFileType type);

		[DllImport(DllName, EntryPoint = "IsFreeware", CharSet = CharSet.Unicode)]
		public static extern int IsFreeware();

		#endregion
	}
}
