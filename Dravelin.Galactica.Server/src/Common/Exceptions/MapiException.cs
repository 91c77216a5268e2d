/*
 * An exception for a failed MAPI call, keeping the MAPI33.Error beside the caller's message. For
 * serialization the error is stored as an int under "mapiError", and the serialization constructor
 * casts it back to the enum. Both members must keep that key and that type.
 */
using System;
using System.Runtime.Serialization;
using Dravelin.Shared;

namespace Dravelin.Galactica.Server.Common.Exceptions
{
	/// <summary>
	/// A failed MAPI call, with its error.
	/// </summary>
	[Serializable]
	public class MapiException : InvException
	{
		private MAPI33.Error mapiError;

		public MapiException(string message, MAPI33.Error mapiError) : base(message)
		{
			this.mapiError = mapiError;
		}

		public MapiException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			mapiError = (MAPI33.Error)info.GetInt32("mapiError");
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("mapiError", (int)mapiError);
		}

		public MAPI33.Error MapiError
		{
			get { return mapiError; }
		}
	}
}
