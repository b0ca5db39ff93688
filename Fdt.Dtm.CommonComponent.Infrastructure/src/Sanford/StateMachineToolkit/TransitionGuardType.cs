/*
 * Declares a generic delegate that returns a bool for a sender and typed transition event
 * arguments.
 */
using Sanford.StateMachineToolkit;

namespace Sanford.StateMachineToolkit
{
    public delegate bool GuardHandler<TState, TEvent, TArgs>(object sender, TransitionEventArgs<TState, TEvent, TArgs> args);
}
