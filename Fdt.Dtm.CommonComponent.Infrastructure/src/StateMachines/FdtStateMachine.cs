/*
 * The state machine of the FDT framework parts: a StateMachine whose refusals and misuse come out
 * as the FDT exception its callers catch (FdtInvalidStateException), built through ExceptionFactory.
 */
using System;
using System.Globalization;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.Infrastructure.StateMachines
{
    /// <summary>Represents a state machine that reports its failures as FDT exceptions.</summary>
    public class FdtStateMachine<TState, TSignal> : StateMachine<TState, TSignal>
    {
        /// <summary>Creates an FdtInvalidStateException for a declined transition.</summary>
        /// <param name="transition">The declined transition.</param>
        /// <returns>An FdtInvalidStateException instance carrying the decline reason.</returns>
        public override Exception NewInvalidStateException(Transition<TState, TSignal> transition)
        {
            if (transition == null)
                throw NewArgumentNullException("transition");
            if (transition.Allowed)
                throw NewInvalidOperationException("Cannot initialize FdtInvalidStateException for an allowed transition.");

            return ExceptionFactory.FdtInvalidStateException(transition.DeclineReason);
        }

        /// <summary>Creates an FdtInvalidStateException for an operation the state machine does not allow now.</summary>
        /// <param name="message">The message; it is prefixed with the name of the current object.</param>
        /// <returns>An FdtInvalidStateException instance.</returns>
        protected override Exception NewInvalidOperationException(string message)
        {
            return ExceptionFactory.FdtInvalidStateException(String.Format(CultureInfo.InvariantCulture, "[{0}] {1}", FormatName, message));
        }
    }
}
