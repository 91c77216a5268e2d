using System;
using System.Runtime.InteropServices;

namespace Dravelin.Shared.License.Containers {
	/// <summary>
	/// Container for sending activation information via URL
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)] 
	public class LicenseUrlActivationRequest {
		/// <summary>
		/// The packed layout is 2 + 2 + 20 + 24 + 1 = 49 bytes, with no padding.
		/// </summary>
		public Int16 Version;
		public Int16 ProductId;
		/// <summary>
		/// 15 and 18 are multiples of 3, so their Base64 forms are exactly 20 and 24 characters
		/// with no padding.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20 /* 15 bytes --> 20 bytes Base64 */)]
		public byte[] RequestBody;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 24 /* 18 bytes --> 24 bytes Base64 */)]
		public byte[] SerialNumber;
		public byte ActivationMode;
	}
}
