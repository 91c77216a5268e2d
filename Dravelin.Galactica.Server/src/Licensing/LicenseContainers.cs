using System.Runtime.InteropServices;
using Dravelin.Shared.License.Enums;
using Dravelin.Shared.License.Containers;

namespace Dravelin.Galactica.Server.Licensing
{
	/// <summary>
	/// All LicenseProtocol containers
	/// </summary>
	static internal class LicenseContainers
	{
		/// <summary>size of serial number field</summary>
		public const int SerialNumberSize = 24;

    /// <summary>size of session id field</summary>
    public const int sessionIdSize = 64;

		/// <summary>size of Unique Hardware key size</summary>
		public const int SystemUniqueIdSize = 20;

		/// <summary>
		/// Version of the activation protocol this build speaks.
		/// </summary>
		public const int CurrentActivationProtocolVersion= 2;

    // CLIENT REQUESTS

    //Packet size 20
    const int ActivationRequestSize = 20;

    //RSA signature size.
    const int SignatureSize = 128;

    // CLIENT RESPONSES

    #region ResponseLicenseInformation
    [StructLayout(LayoutKind.Sequential, Pack=1)]
		public class ResponseLicenseInformation : LicenseProtocolResponseHeader
		{
			/// <summary>Server error code enumaration</summary>
			public LicenseServerResponseCode ResponseCode;
			/// <summary>E.g. Trial</summary>
			public LicenseRestrictions RestrictionMask;
			/// <summary>Valid only if trial</summary>
			public short TrialDaysLeft;
			/// <summary>Valid only if trial</summary>
			public short TrialDaysTotal;
			/// <summary>Serial number meaningfull only if registered product</summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=25)]
			public byte[] SerialNumber; //24 bytes + 1 terminator

			/// <summary>
			/// With sequential layout and Pack=1 no padding is inserted, so fields follow one
			/// another byte for byte in declaration order; reordering or resizing any field shifts
			/// everything after it.
			/// </summary>
			public int sourceSystemsCount;
			/// <summary>
			/// Each ByValArray must hold exactly SizeConst elements when marshaled, here 8, or the
			/// marshaler rejects the instance; leaving it null is not equivalent.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)]
			public int[] counters;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)]
			public int[] parameters;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)]
			public int[] countersInitial;

			/// <summary>
			/// Fixed at 128 bytes including the terminator, so the registration text itself fits in
			/// at most 127 bytes.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=128)]
			public byte[] registeredTo; //max 128 bytes for registration + terminator.
		}
		#endregion
	}
}
