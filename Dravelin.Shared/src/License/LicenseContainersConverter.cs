/*
 * Maps license containers between the local protocol and URL activation. A local activation
 * request becomes a URL request stamped with the current protocol version. A URL response becomes
 * a set-activation ask. Serial numbers are encoded as ASCII bytes in both directions.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Dravelin.Shared.License.Containers;

namespace Dravelin.Shared.License {
	static class LicenseContainersConverter {
		public static LicenseUrlActivationRequest ConvertActivationRequest(LicenseProtocolResponseGetActivation activationRequest, short productId, string serialNumber) {
			LicenseUrlActivationRequest result = new LicenseUrlActivationRequest();
			result.Version = ActivationProtocolVersion.Current;
			result.ProductId = productId;
			result.RequestBody = activationRequest.RequestBody;
			// Encoding.ASCII replaces any non-ASCII character with '?', so such serial numbers
			// change when encoded.
			result.SerialNumber = Encoding.ASCII.GetBytes(serialNumber);
			result.ActivationMode = 5;
			return result;
		}

		public static LicenseProtocolAskSetActivation ConvertActivationResponse(LicenseUrlActivationResponse activationResponse, string serialNumber) {
			LicenseProtocolAskSetActivation result = new LicenseProtocolAskSetActivation();
			result.ActivationData = new ActivationData();
			result.ActivationData.License = activationResponse.License;
			result.ActivationData.Signature = activationResponse.Signature;
			result.ActivationData.SerialNumber = Encoding.ASCII.GetBytes(serialNumber);
			// TotalLength is the marshalled size of the whole ask structure, cast down to short.
			result.TotalLength = (short)Marshal.SizeOf(typeof(LicenseProtocolAskSetActivation));
			result.AskCode = Enums.LicenseServerAskCode.SetActivationResponse;
			return result;
		}
	}
}
