/*
 * Carries the licence error code that refused an operation, and uses that code's name as the
 * message. The code survives serialization because it is written under one key and read back from
 * the same key as an int.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Dravelin.Shared;

namespace Dravelin.Galactica.Server.Licensing
{
	/// <summary>
	/// An operation refused by a limit of the licence.
	/// </summary>
	[Serializable]
	public class GalacticaLicenseException : InvException
	{
		private LicenseErrorCode errorCode;

		public GalacticaLicenseException(LicenseErrorCode errorCode)
			: base(errorCode.ToString())
		{
			this.errorCode = errorCode;
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public GalacticaLicenseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// The key must match the one used in GetObjectData, or deserialization can't find the
			// code.
			errorCode = (LicenseErrorCode)info.GetInt32("errorCode");
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("errorCode", errorCode);
		}

		public LicenseErrorCode ErrorCode
		{
			get { return errorCode; }
		}
	}
}
