/*
 * Declares the arguments handed to transition guards and to state entry and exit handlers: the
 * state the transition starts from and the event that triggered it.
 */
using System;

namespace Sanford.StateMachineToolkit
{
    public class TransitionEventArgs<TState, TEvent, TArgs> : EventArgs
    {
        private readonly TState _SourceStateID;
        private readonly TEvent _EventID;

        public TransitionEventArgs(TState sourceStateID, TEvent eventID)
        {
            _SourceStateID = sourceStateID;
            _EventID = eventID;
        }

        /// <summary>The current state when the event was dispatched.</summary>
        public TState SourceStateID
        {
            get { return _SourceStateID; }
        }

        /// <summary>The event being dispatched.</summary>
        public TEvent EventID
        {
            get { return _EventID; }
        }
    }
}
