/*
 * Checks a license out from a license service over a native protocol session, and later returns it
 * by check-in or undo. DoCheckOut opens the session into protocolSession, sends a check-out ask
 * copied into unmanaged memory, and keeps the returned cookie. DoCheckIn and DoUndoCheckOut reuse
 * that session and cookie, so one of them must follow a successful DoCheckOut. Both end by
 * releasing the session, which zeroes the handle, so a repeated call returns at once. Every ask
 * and response is a struct whose byte size comes from Marshal.SizeOf.
 */
using System;
using System.Runtime.InteropServices;
using Dravelin.Galactica.Server.Tools.Protocol;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Tools;
using Dravelin.Shared.License.Enums;
using Dravelin.Shared.License.Containers;
using Dravelin.Shared.Utils;

namespace Dravelin.Galactica.Server.Licensing
{
	internal class LicenseManager
	{
		/// <summary>
		/// IntPtr.Zero means no open session. DoCheckIn and DoUndoCheckOut return early on it, and
		/// ReleaseProtocol resets it.
		/// </summary>
		private IntPtr protocolSession = IntPtr.Zero;

		private string sessionId;
		private string serverUniqueId;

		/// <summary>
		/// Set from the check-out response and sent back in check-in and undo asks.
		/// </summary>
		private int checkoutCookie;

		public LicenseManager(string sessionId, string serverUniqueId)
		{
			this.sessionId = sessionId;
			this.serverUniqueId = serverUniqueId;
		}

		/// <summary>
		/// Throws ObbenoProtocolException when the session can't be opened or the exchange fails.
		/// Throws GalacticaActivationException when the server's response code isn't Ok.
		/// protocolSession is not released here, so after a throw a later DoUndoCheckOut or
		/// DoCheckIn still finds it set.
		/// </summary>
		public void DoCheckOut()
		{
			// "." is used when the activation service is on this computer; otherwise the
			// configured location is used.
			string activationLocation = ".";
			if (ServerSettings.Current.ActivationServiceType != ActivationServerType.ThisComputer)
				activationLocation = ServerSettings.Current.ActivationServiceLocation;

			// The serial number from this license info is passed as the session id when the
			// license session is opened.
			GalacticaLicenseInfo licInfo =
				GalacticaServer.Instance().GetLicenseInformation() as GalacticaLicenseInfo;

			if (!ObbenoProtocol.InitProtocolLicService(ObbenoUtility.LicenseServer, "gltclc", activationLocation, licInfo.SerialNumber, (int)ObbenoProtocolEnums.ObbenoProtocolOptions.InvpUdpClientOrServerSide, out protocolSession))
				throw new ObbenoProtocolException("Couldn't connect to license service for current serial.");
			
			LicenseProtocolAskCheckOut ask = new LicenseProtocolAskCheckOut();

			ask.AskCode = LicenseServerAskCode.CheckOut;
			ask.Source = LicenseServiceCheckOutSource.CorporateDesktop;
			// The ASCII bytes are resized to exactly 65. Shorter ids are padded with zero bytes
			// and longer ones are cut, so a 36-character id gets 29 trailing zeros.
			ask.TransactionId = System.Text.Encoding.ASCII.GetBytes(sessionId);
			Array.Resize(ref ask.TransactionId, 65);
			
			// A null server id becomes an empty array, so the resize below yields 21 zero bytes.
			if (serverUniqueId != null)
				ask.SystemUniqueId = System.Text.Encoding.ASCII.GetBytes(serverUniqueId);
			else
				ask.SystemUniqueId = System.Text.Encoding.ASCII.GetBytes(String.Empty);

			Array.Resize(ref ask.SystemUniqueId, 21);
			
			// The ask carries its own total marshalled size.
			ask.TotalLength = (short)AskCheckOutSize;

			// The buffer is freed in finally whether the send succeeds or throws. StructureToPtr
			// gets false because the fresh buffer holds no earlier structure to clean up.
			IntPtr askBuffer = Marshal.AllocCoTaskMem(AskCheckOutSize);
			try
			{
				// Copy the struct to unmanaged memory.
				Marshal.StructureToPtr(ask, askBuffer, false);

				//Send check out
				if (!ObbenoProtocol.SendProtocolAskEx(protocolSession, askBuffer, AskCheckOutSize))
					throw new ObbenoProtocolException("DoCheckOut: Couldn't send ask.");
			}
			finally
			{
				Marshal.FreeCoTaskMem(askBuffer);
			}

			// The response is read into a buffer of the response struct's size, then copied back
			// into a managed struct.
			IntPtr responseBuffer = Marshal.AllocCoTaskMem(ResponseCheckOutSize);
			try
			{
				if (!ObbenoProtocol.GetProtocolResponse(protocolSession, responseBuffer, ResponseCheckOutSize))
					throw new ObbenoProtocolException("DoCheckOut: failed to get response.");

				LicenseProtocolResponseCheckOut checkOutResponse =
						(LicenseProtocolResponseCheckOut)Marshal.PtrToStructure(responseBuffer, typeof(LicenseProtocolResponseCheckOut));

				if (checkOutResponse.ResponseCode != LicenseServerResponseCode.Ok)
				{
					Log.ErrorFormat("LicenseProtocolResponseCheckOut response code is {0}", checkOutResponse.ResponseCode);
					throw new GalacticaActivationException(checkOutResponse.ResponseCode);
				}
				// The cookie is stored only after an Ok response.
				checkoutCookie = checkOutResponse.CheckOutCookie;
			}
			finally
			{
				Marshal.FreeCoTaskMem(responseBuffer);
			}
		}
		
		/// <summary>
		/// Undoes the checkout without throwing on protocol failures. A failed send, receive or
		/// non-Ok code is logged and the method returns, yet the outer finally still releases the
		/// session.
		/// </summary>
		public void DoUndoCheckOut()
		{
			if (protocolSession == IntPtr.Zero)
				return;
			try
			{
				LicenseProtocolAskUndoCheckOut ask = new LicenseProtocolAskUndoCheckOut();
				ask.AskCode = LicenseServerAskCode.UncheckOut;
				ask.CheckOutCookie = checkoutCookie;
				ask.TotalLength = (short)AskUndoCheckOutSize;

				IntPtr askBuffer = Marshal.AllocCoTaskMem(AskUndoCheckOutSize);
				try
				{
					// Copy the struct to unmanaged memory.
					Marshal.StructureToPtr(ask, askBuffer, false);

					if (!ObbenoProtocol.SendProtocolAskEx(protocolSession, askBuffer, AskUndoCheckOutSize))
					{
						Log.Error("DoUndoCheckOut: Couldn't send undo ask.");
						return;
					}
				}
				finally
				{
					Marshal.FreeCoTaskMem(askBuffer);
				}

				IntPtr responseBuffer = Marshal.AllocCoTaskMem(ResponseUndoCheckOutSize);
				try
				{
					if (!ObbenoProtocol.GetProtocolResponse(protocolSession, responseBuffer, ResponseUndoCheckOutSize))
					{
						Log.Error("DoUndoCheckOut: failed to get response.");
						return;
					}
					LicenseProtocolResponseUndoCheckOut checkOutResponse =
							(LicenseProtocolResponseUndoCheckOut)Marshal.PtrToStructure(responseBuffer, typeof(LicenseProtocolResponseUndoCheckOut));

					if (checkOutResponse.ResponseCode != LicenseServerResponseCode.Ok)
					{
						Log.Error("DoUndoCheckOut: operation is failed; response: "+checkOutResponse.ResponseCode);
						return;
					}
				}
				finally
				{
					Marshal.FreeCoTaskMem(responseBuffer);
				}
			}
			finally
			{
				ReleaseProtocol();
			}
		}

		/// <summary>
		/// Unlike DoUndoCheckOut, this throws on send, receive or non-Ok failures. The session is
		/// released either way.
		/// </summary>
		public void DoCheckIn()
		{
			if (protocolSession == IntPtr.Zero)
				return;
			try
			{
				LicenseProtocolAskCheckIn ask = new LicenseProtocolAskCheckIn();
				ask.AskCode = LicenseServerAskCode.CheckIn;
				ask.Source = LicenseServiceCheckOutSource.CorporateDesktop;
				ask.CheckOutCookie = checkoutCookie;
				ask.TotalLength = (short)AskCheckInSize;

				IntPtr askBuffer = Marshal.AllocCoTaskMem(AskCheckInSize);
				try
				{
					// Copy the struct to unmanaged memory.
					Marshal.StructureToPtr(ask, askBuffer, false);

					if (!ObbenoProtocol.SendProtocolAskEx(protocolSession, askBuffer, AskCheckInSize))
						throw new ObbenoProtocolException("DoCheckIn: Couldn't send undo ask.");
				}
				finally
				{
					Marshal.FreeCoTaskMem(askBuffer);
				}

				IntPtr responseBuffer = Marshal.AllocCoTaskMem(ResponseCheckInSize);
				try
				{
					if (!ObbenoProtocol.GetProtocolResponse(protocolSession, responseBuffer, ResponseCheckInSize))
						throw new ObbenoProtocolException("DoCheckIn: failed to get response.");

					LicenseProtocolResponseCheckIn checkInResponse =
							(LicenseProtocolResponseCheckIn)Marshal.PtrToStructure(responseBuffer, typeof(LicenseProtocolResponseCheckIn));

					if (checkInResponse.ResponseCode != LicenseServerResponseCode.Ok)
						throw new GalacticaActivationException(checkInResponse.ResponseCode);
				}
				finally
				{
					Marshal.FreeCoTaskMem(responseBuffer);
				}
			}
			finally
			{
				ReleaseProtocol();
			}
		}

		/// <summary>
		/// Zeroing the handle makes repeat calls no-ops, and turns later DoCheckIn and
		/// DoUndoCheckOut calls into early returns.
		/// </summary>
		private void ReleaseProtocol()
		{
			if (protocolSession != IntPtr.Zero)
			{
				ObbenoProtocol.ReleaseProtocol(protocolSession);
				protocolSession = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Byte sizes of the marshalled layouts, computed once. They size both the allocated
		/// buffers and the lengths passed to the native calls.
		/// </summary>
		public static readonly int AskCheckOutSize = Marshal.SizeOf(typeof(LicenseProtocolAskCheckOut));
		private static readonly int ResponseCheckOutSize = Marshal.SizeOf(typeof(LicenseProtocolResponseCheckOut));

		private static readonly int AskUndoCheckOutSize = Marshal.SizeOf(typeof(LicenseProtocolAskUndoCheckOut));
		private static readonly int ResponseUndoCheckOutSize = Marshal.SizeOf(typeof(LicenseProtocolResponseUndoCheckOut));

		private static readonly int AskCheckInSize = Marshal.SizeOf(typeof(LicenseProtocolAskCheckIn));
		private static readonly int ResponseCheckInSize = Marshal.SizeOf(typeof(LicenseProtocolResponseCheckIn));
	}
}
