/*
 * An exception raised for a DesktopEditionErrorCode, whose name becomes the message. The code goes
 * through serialization with the exception: GetObjectData writes it under the key "errorCode", and
 * the serialization constructor reads it back as an Int32 cast to the enum. Both members must keep
 * that key.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Dravelin.Shared;

namespace Dravelin.Galactica.Server.Common.Exceptions
{
	/// <summary>
	/// An operation that the desktop edition does not offer.
	/// </summary>
	[Serializable]
	public class GalacticaDesktopEditionException : InvException
	{
		private DesktopEditionErrorCode errorCode;

		/// <summary>
		/// The enum's ToString gives the member name, or plain digits for a value that has no
		/// member.
		/// </summary>
		public GalacticaDesktopEditionException(DesktopEditionErrorCode errorCode)
			: base(errorCode.ToString())
		{
			this.errorCode = errorCode;
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public GalacticaDesktopEditionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			errorCode = (DesktopEditionErrorCode)info.GetInt32("errorCode");
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("errorCode", errorCode);
		}

		public DesktopEditionErrorCode ErrorCode
		{
			get { return errorCode; }
		}
	}
}
