namespace Dravelin.Galactica.Server.Tools.Protocol
{
	public static class ObbenoProtocolEnums
	{
		public enum ObbenoProtocolOptions
		{
			// if hostserver not ready exit without any retries
			ExitIfServerNotReady = 0,
			/// <summary>
			/// Not combined bit flags: WriteDetailedLog is 2, not a separate bit.
			/// </summary>
			WaitIfServerOffline = 1,
			WriteDetailedLog = 2,
			/// <summary>
			/// The default is WaitIfServerOffline, which has the value 1.
			/// </summary>
			DefaultProtocolOptions = WaitIfServerOffline,
			// the licence service is reached over UDP, as client or server side
			InvpUdpClientOrServerSide = 4,
		}

		/// <summary>
		/// NoError is zero, so a default value means success.
		/// </summary>
		public enum ObbenoProtocolError
		{
			NoError,
			ReceiverNotRegistered,
			NetworkNotAvailable,
			SendTimeOutExceeded,
			ReceiveTimeOutExceeded,
			InvalidSessionHandle,
			WindowsError
		}
	}
}
