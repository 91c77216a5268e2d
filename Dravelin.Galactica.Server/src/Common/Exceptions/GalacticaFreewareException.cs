/*
 * A serializable exception type built on InvException that adds no members; each constructor
 * passes its arguments unchanged to the matching base constructor.
 */
namespace Dravelin.Galactica.Server.Common.Exceptions
{
    using System;
    using System.Runtime.Serialization;
    using Shared;

    /// <summary>
    /// Galactica freeware exception class for the license exceptions.
    /// </summary>
    [Serializable]
    public class GalacticaFreewareException : InvException
    {
        /// <summary>
        /// Leaves the message to the base default.
        /// </summary>
        public GalacticaFreewareException()
        {
        }

        public GalacticaFreewareException(string message) : base(message)
        {
        }

        public GalacticaFreewareException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor, called by the serialization runtime to rebuild the
        /// exception from stored state.
        /// </summary>
        public GalacticaFreewareException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
