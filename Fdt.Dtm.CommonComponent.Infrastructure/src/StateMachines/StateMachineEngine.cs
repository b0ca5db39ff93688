using System;
using Sanford.StateMachineToolkit;

namespace Fdt.Dtm.CommonComponent.Infrastructure.StateMachines
{
    public partial class StateMachine<TState, TSignal>
    {
        /// <summary>
        /// The engine based on the Sanford.StateMachineToolkit state machine that executes the configured transitions.
        /// </summary>
        private sealed class StateMachineEngine : StateMachine<TState, TSignal, EventArgs>
        {
            /// <summary>
            /// Starts the state machine.
            /// </summary>
            /// <param name="initialState">The state in which the state machine should be started.</param>
            public void Start(TState initialState)
            {
                InitializeStateMachine(initialState);
            }
            #region Overrides of StateMachine<TState,TSignal,EventArgs>

            /// <summary>
            /// When overriden by a subclass, sends an event to the current state to act on.
            /// </summary>
            /// <param name="eventId">The identifier of the event.</param>
            /// <param name="args">The args of the event.</param>
            public override void Send(TSignal eventId, EventArgs args)
            {
                Dispatch(eventId, args);
            }

            /// <summary>
            /// When overridden by a subclass, handles any exceptions thrown during dispatch.
            /// </summary>
            /// <param name="ex">The exception to handle.</param>
            protected override void HandleDispatchException(Exception ex)
            {
                ResetPendingEntryActions();
                throw new InvalidOperationException("An unhandled exception is thrown during transition dispatch.", ex);
            }

            /// <summary>
            /// When overriden by a subclass, initializes the state machine to the given state.
            /// </summary>
            /// <param name="initialState">The state that should serve as the initial state of the state machine.</param>
            protected override void Initialize(TState initialState)
            {
                InitializeStateMachine(initialState);
            }

            /// <summary>
            /// Priority events are not supported.
            /// </summary>
            /// <param name="eventId">The identifier of the event.</param>
            /// <param name="args">The args of the event.</param>
            protected override void SendPriority(TSignal eventId, EventArgs args)
            {
                throw new NotSupportedException();
            }

            #endregion
        }
    }
}
