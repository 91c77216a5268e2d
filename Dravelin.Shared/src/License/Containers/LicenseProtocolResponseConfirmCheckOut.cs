/*
 * Checkout-confirmation reply: the inherited header followed by a server response code, packed
 * sequentially without padding.
 */
using System.Runtime.InteropServices;
using Dravelin.Shared.License.Enums;

namespace Dravelin.Shared.License.Containers {
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public class LicenseProtocolResponseConfirmCheckOut : LicenseProtocolResponseHeader {
		public LicenseServerResponseCode ResponseCode;
	}
}
