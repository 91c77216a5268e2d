using System;
using System.Runtime.InteropServices;

namespace Dravelin.Shared.License.Containers {
	/// <summary>
	/// Container class used for detailed status of activation of license via URL
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)] 
	public class LicenseUrlActivationResponse {
		public Int16 Version;
		public LicenseInformation License;
		/// <summary>
		/// With Pack = 1 there is no padding. The signature is marshalled as exactly 128 inline
		/// bytes after License.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public byte[] Signature;
	}
}
