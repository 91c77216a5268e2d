/*
 * An exception carrying a FunctionalErrorCode, whose name becomes the message. The server throws
 * it for unknown ids and refused removals, and logs its code when a project or job folder fails to
 * load. For serialization the code is written under "errorCode" and read back as an Int32 cast to
 * the enum.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Dravelin.Shared;

namespace Dravelin.Galactica.Server.Common.Exceptions
{
	/// <summary>
	/// A server operation refused with a functional error code.
	/// </summary>
	[Serializable]
	public class GalacticaFunctionalException : InvException
	{
		private FunctionalErrorCode errorCode;

		public GalacticaFunctionalException(FunctionalErrorCode errorCode)
			: base(errorCode.ToString())
		{
			this.errorCode = errorCode;
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public GalacticaFunctionalException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// The key must match the one GetObjectData writes, or GetInt32 finds no value.
			errorCode = (FunctionalErrorCode)info.GetInt32("errorCode");
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("errorCode", errorCode);
		}

		public FunctionalErrorCode ErrorCode
		{
			get { return errorCode; }
		}
	}
}
