/*
 * Declares a serializable exception derived from ApplicationException; each constructor passes its
 * arguments unchanged to the matching base constructor and adds no state of its own.
 */
using System;

namespace Dravelin.Shared
{
	[Serializable]
	public class InvException : ApplicationException
	{
		public InvException()
		{
		}

		public InvException(String message)
			: base (message)
		{
		}

		public InvException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Rebuilds the exception from serialized data by handing the stored info and context to
		/// the base constructor.
		/// </summary>
		public InvException(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
