using System;
using System.Runtime.Serialization;
using Dravelin.Shared;

namespace Dravelin.Galactica.Server.Tools.Protocol
{
    /// <summary>
    /// A failure to talk to a tool or service through the protocol.
    /// </summary>
    [Serializable]
    internal class ObbenoProtocolException : InvException
    {
        public ObbenoProtocolException(string message) : base(message) { }

        public ObbenoProtocolException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
