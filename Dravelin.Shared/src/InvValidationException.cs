/*
 * Defines a serializable InvException subtype that adds no state and passes its constructor
 * arguments to the base.
 */
using System;
using System.Runtime.Serialization;

namespace Dravelin.Shared
{
    [Serializable()]
    public class InvValidationException : InvException
    {
        public InvValidationException() { }
        public InvValidationException(string message) : base(message) { }
        /// <summary>
        /// Used by runtime serialization to rebuild the exception from stored data.
        /// </summary>
        public InvValidationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
