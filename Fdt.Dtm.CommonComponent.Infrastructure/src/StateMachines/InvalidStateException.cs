/*
 * The exception a StateMachine gives for a declined transition; it carries only the decline
 * reason, so it stays serializable.
 */
using System;
using System.Runtime.Serialization;

namespace Fdt.Dtm.CommonComponent.Infrastructure.StateMachines
{
    /// <summary>The signal is not allowed in the current state of the state machine.</summary>
    [Serializable]
    public class InvalidStateException : Exception
    {
        /// <summary>Initializes a new instance of the <see cref="InvalidStateException"/> class.</summary>
        /// <param name="declineReason">Why the transition was declined.</param>
        public InvalidStateException(string declineReason)
            : base(declineReason)
        {
        }

        protected InvalidStateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
