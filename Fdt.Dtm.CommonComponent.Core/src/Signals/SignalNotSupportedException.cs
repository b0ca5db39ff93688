/*
 * Exception for unsupported signals; it has no access modifier, so it is internal, and it is
 * marked serializable so it can be rebuilt after serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    [Serializable]
    class SignalNotSupportedException : Exception
    {

        public SignalNotSupportedException() { }

        public SignalNotSupportedException(string message) : base(message) { }

        public SignalNotSupportedException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Deserialization constructor: the base Exception restores the message and inner exception
        /// from info.
        /// </summary>
        protected SignalNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    }
}
