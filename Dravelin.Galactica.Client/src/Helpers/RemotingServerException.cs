#region Using Directives

using System;
using System.Runtime.Serialization;
using Dravelin.Shared;

#endregion

namespace Dravelin.Galactica.Client.Helpers
{
    #region Classes

    /// <summary>
    /// The server cannot be reached: the message is already translated for the user and the
    /// network error that caused it is kept as the inner exception.
    /// </summary>
    [Serializable]
    internal class RemotingServerException : InvException
    {
        #region Constructors

        public RemotingServerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The formatter calls this when rebuilding the exception; deserialization fails without it.
        /// </summary>
        protected RemotingServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion Constructors
    }

    #endregion Classes
}
