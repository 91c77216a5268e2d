using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Dravelin.Shared;
using Dravelin.Shared.License.Enums;

namespace Dravelin.Galactica.Server.Licensing
{
	/// <summary>
	/// Exception type for Galactica activation
	/// </summary>
	[Serializable]
	public class GalacticaActivationException: InvException
	{
		/// <summary>
		/// Error code used unless the error-code constructor sets another one.
		/// </summary>
		private ActivationErrorCode errorCode = ActivationErrorCode.UnexpectedError;

		/// <summary>
		/// Empty constructor
		/// </summary>
		public GalacticaActivationException() {}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Error message</param>
		public GalacticaActivationException(string message) : base(message) {}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Error message</param>
		/// <param name="innerException">Inner exception</param>
		public GalacticaActivationException(string message, Exception innerException) : base(message, innerException) {}

		/// <summary>
		/// Constructor for exceptions with specified error code
		/// </summary>
		/// <param name="errorCode">Functional error code</param>
		public GalacticaActivationException(ActivationErrorCode errorCode)
		{
			this.errorCode = errorCode;
		}

		/// <summary>
		/// Constructor for the exceptions which are passed from the other domain, thread, or different machine
		/// </summary>
		/// <summary>
		/// Constructor for a refusal of the licence service; its response codes have the values of
		/// ActivationErrorCode.
		/// </summary>
		/// <param name="responseCode">Response code of the licence service</param>
		public GalacticaActivationException(LicenseServerResponseCode responseCode) : this((ActivationErrorCode)responseCode) {}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public GalacticaActivationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Must match the key written in GetObjectData. A mismatch makes deserialization across
			// domains or machines throw.
			errorCode = (ActivationErrorCode)info.GetInt32("errorCode");
		}

		/// <summary>
		/// Get object data from serialization info
		/// </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Serialization context</param>
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Persists the code so it survives remoting. The base fields are stored first by the
			// call above.
			info.AddValue("errorCode", errorCode);
		}

		/// <summary>
		/// Get error code
		/// </summary>
		public ActivationErrorCode ErrorCode
		{
			get { return errorCode; }
		}
	}
}
