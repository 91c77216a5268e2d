/*
 * Declares a serializable exception type derived from InvException, whose constructors pass a
 * message or serialized state to the base.
 */
using System;
using System.Runtime.Serialization;

using Dravelin.Shared;

namespace Dravelin.Galactica.Server.Tools
{
    [Serializable]
    class ObbenoValidationException : InvException {
        public ObbenoValidationException() { }
        public ObbenoValidationException(string message) : base(message) { }
        /// <summary>
        /// The runtime serializer calls this constructor to rebuild the exception from stored data.
        /// </summary>
        public ObbenoValidationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
