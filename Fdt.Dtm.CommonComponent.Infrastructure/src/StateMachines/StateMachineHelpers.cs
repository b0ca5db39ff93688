/*
 * Holds the parallel-transition rules for each state, as a per-state list of signal entries that
 * are each marked allowed or denied and carry a guard. Rules are added through
 * AddAllowedTransition and AddDeniedTransition, which StateConfiguration's AllowParallel and
 * DenyParallel call. A lookup first finds the state's list, then keeps the entries whose signal
 * matches and whose guard returns true. A matching deny wins over any matching allow, and if
 * nothing matches the result is NotConfigured.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fdt.Dtm.CommonComponent.Infrastructure.StateMachines
{
    public partial class StateMachine<TState, TSignal>
    {
        /// <summary>
        /// The three possible outcomes of a parallel-transition lookup for a state and signal.
        /// </summary>
        private enum ParallelTransitionState
        {
            NotConfigured,
            Allowed,
            Denied
        }

        private class ParallelTransition
        {
            /// <summary>Returns the value for the state machine parameter TSignal.</summary>
            public TSignal Signal { get; private set; }
            
            /// <summary>
            /// True when the entry is a deny rule; false when it is an allow rule.
            /// </summary>
            public bool ExplicitlyDenied { get; private set; }
            
            /// <summary>Returns the guard procedure.</summary>
            public Func<TState, TSignal, bool> Guard { get; private set; }

            public ParallelTransition(TSignal signal, bool explicitlyDenied = false, Func<TState, TSignal, bool> guard = null)
            {
               Signal = signal;
               ExplicitlyDenied = explicitlyDenied;
               // A null guard is replaced by one that always returns true, so the entry matches on
               // its signal alone.
               Guard = guard ?? DefaultGuard;
            }
            private static bool DefaultGuard(TState state, TSignal signal)
            {
                return true;
            }
        }

        private class ParallelTransitionCollection : List<ParallelTransition>
        {
            public ParallelTransitionState GetTransition(TState state, TSignal signal)
            {
                // The signal check runs first, so guards of entries for other signals are never
                // called.
                var filteredTransitions = this.FindAll(transition => transition.Signal.Equals(signal) && transition.Guard(state, signal));
                // Example: allow X plus deny X whose guard returns false gives Allowed; if that
                // guard returns true it gives Denied, whatever the order they were added in.
                if (filteredTransitions.Any(transition => transition.ExplicitlyDenied))
                    return ParallelTransitionState.Denied; // first check any denied transitions
                if (filteredTransitions.Any())
                    return ParallelTransitionState.Allowed; // and then allowed transitions
                return ParallelTransitionState.NotConfigured;
            }
        }

        private class ParallelTransitionDictionary : Dictionary<TState, ParallelTransitionCollection>
        {
            public ParallelTransitionState GetTransition(TState state, TSignal signal)
            {
                if (TryGetValue(state, out var transitionCollection))
                    return transitionCollection.GetTransition(state, signal);
                return ParallelTransitionState.NotConfigured;
            }

            public void AddAllowedTransition(TState state, TSignal signal, Func<TState, TSignal, bool> guard = null)
            {
                AddTransition(state, signal, false, guard);
            }

            public void AddDeniedTransition(TState state, TSignal signal, Func<TState, TSignal, bool> guard = null)
            {
                AddTransition(state, signal, true, guard);
            }

            private void AddTransition(TState state, TSignal signal, bool explicitlyDenied, Func<TState, TSignal, bool> guard)
            {
                // Creates the state's list on its first rule; later rules for the same signal are
                // appended, not replaced.
                if (!TryGetValue(state, out var transitionCollection))
                {
                    transitionCollection = new ParallelTransitionCollection();
                    this.Add(state, transitionCollection);
                }

                var transition = new ParallelTransition(signal, explicitlyDenied: explicitlyDenied, guard);
                transitionCollection.Add(transition);
            }
        }
    }
}
