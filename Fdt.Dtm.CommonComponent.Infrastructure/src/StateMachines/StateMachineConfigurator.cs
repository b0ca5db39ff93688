using System;
using Sanford.StateMachineToolkit;

namespace Fdt.Dtm.CommonComponent.Infrastructure.StateMachines
{
    public partial class StateMachine<TState, TSignal>
    {
        /// <summary>The configuration of a state. Provides methods that allow the configuration of states.</summary>
        public interface IStateConfiguration
        {
            /// <summary>Configures the transition that should take place upon an instantiated event that has this state as its source state, in which the passed in state substitutes as the transition's destination state.</summary>
            /// <param name="signal">The signal that activates the transition.</param>
            /// <param name="destinationState">The state that is the destination state for the transition.</param>
            /// <returns>The state configuration instance.</returns>
            IStateConfiguration Allow(TSignal signal, TState destinationState);
            /// <summary>Configures the transition that should take place upon an instantiated event that has this state as its source state, in which the destination state will be the same as the source state.</summary>
            /// <param name="signal">The signal that activates the transition.</param>
            /// <returns>The state configuration instance.</returns>
            IStateConfiguration Allow(TSignal signal);
            /// <summary>Use a delegate to guard a transition.</summary>
            /// <param name="signal">The signal that activates the transition.</param>
            /// <param name="destinationState">The state that is the destination state for the transition.</param>
            /// <param name="guard">The predicate that indicates whether the transition should be cancelled.</param>
            /// <returns>The state configuration instance.</returns>
            IStateConfiguration Allow(TSignal signal, TState destinationState, Func<TState, TSignal, bool> guard);
            /// <summary>Use a delegate to guard a transition.</summary>
            /// <param name="signal">The signal that activates the transition.</param>
            /// <param name="guard">The predicate that indicates whether the transition should be cancelled.</param>
            /// <returns>The state configuration instance.</returns>
            IStateConfiguration Allow(TSignal signal, Func<TState, TSignal, bool> guard);

            /// <summary>Configures the parallel transition that should take place upon an instantiated event that has this state as its source state, in which the destination state will be the same as the source state.</summary>
            /// <param name="parallelSignal">The parallel signal.</param>
            /// <returns>The state configuration instance.</returns>
            IStateConfiguration AllowParallel(TSignal parallelSignal);
            /// <summary>Use a delegate to guard a parallel transition.</summary>
            /// <param name="parallelSignal">The parallel signal.</param>
            /// <param name="guard">The predicate that indicates whether the transition should be cancelled.</param>
            /// <returns>The state configuration instance.</returns>
            IStateConfiguration AllowParallel(TSignal parallelSignal, Func<TState, TSignal, bool> guard);

            /// <summary>Configures the denied parallel transition that should take place upon an instantiated event that has this state as its source state, in which the destination state will be the same as the source state.</summary>
            /// <param name="parallelSignal">The parallel signal.</param>
            /// <returns>The state configuration instance.</returns>
            IStateConfiguration DenyParallel(TSignal parallelSignal);
            /// <summary>Use a delegate to guard a parallel transition.</summary>
            /// <param name="parallelSignal">The parallel signal.</param>
            /// <param name="guard">The predicate that indicates whether the transition should be cancelled.</param>
            /// <returns>The state configuration instance.</returns>
            IStateConfiguration DenyParallel(TSignal parallelSignal, Func<TState, TSignal, bool> guard);

            /// <summary>Assigns a handler that will be called upon entering this state.</summary>
            /// <param name="entry">The handler.</param>
            /// <returns>The state configuration instance.</returns>
            IStateConfiguration OnEntry(Action<TState, TSignal> entry);
            /// <summary>Assigns a handler that will be called upon leaving this state.</summary>
            /// <param name="exit">The handler.</param>
            /// <returns>The state configuration instance.</returns>
            IStateConfiguration OnExit(Action<TState, TSignal> exit);
            /// <summary>Specifies that the state being configured is a superstate of a set of substates.</summary>
            /// <param name="initialSubstate">The substate that the state machine should switch to upon entering this superstate.</param>
            /// <param name="additionalSubstates">Additional sibling states to be added to the superstate.</param>
            /// <returns>The state configuration instance.</returns>
            IStateConfiguration SuperstateOf(TState initialSubstate, params TState[] additionalSubstates);
            /// <summary>Specifies that the state being configured is a superstate of a set of substates.</summary>
            /// <param name="history">The historical type for substate transitions.</param>
            /// <param name="initialSubstate">The substate that the state machine should switch to upon entering this superstate the first time.</param>
            /// <param name="additionalSubstates">Additional sibling states to be added to the superstate.</param>
            /// <returns>The state configuration instance.</returns>
            IStateConfiguration SuperstateOf(StateHistoryType history, TState initialSubstate, params TState[] additionalSubstates);
        }

        private sealed class StateConfiguration : IStateConfiguration
        {
            private readonly StateMachine<TState, TSignal> _Machine;
            private readonly StateMachineEngine _Engine;
            private readonly TState _State;

            public StateConfiguration(StateMachine<TState, TSignal> machine, StateMachineEngine engine, TState state)
            {
                _Machine = machine;
                _Engine = engine;
                _State = state;
            }
            public IStateConfiguration Allow(TSignal signal, TState destinationState)
            {
                _Engine.AddTransition(_State, signal, destinationState);
                return this;
            }
            public IStateConfiguration Allow(TSignal signal)
            {
                _Engine.AddTransition(_State, signal, _State);
                return this;
            }
            public IStateConfiguration Allow(TSignal signal, TState destinationState, Func<TState, TSignal, bool> guard)
            {
                if (guard == null)
                    throw new ArgumentNullException("guard");
                _Engine.AddTransition(_State, signal, (sender, args) => guard(args.SourceStateID, args.EventID), destinationState);
                return this;
            }
            public IStateConfiguration Allow(TSignal signal, Func<TState, TSignal, bool> guard)
            {
                if (guard == null)
                    throw new ArgumentNullException("guard");
                _Engine.AddTransition(_State, signal, (sender, args) => guard(args.SourceStateID, args.EventID), _State);
                return this;
            }

            public IStateConfiguration AllowParallel(TSignal parallelSignal)
            {
                _Machine.ParallelTransitions.AddAllowedTransition(_State, parallelSignal);
                return this;
            }
            public IStateConfiguration AllowParallel(TSignal parallelSignal, Func<TState, TSignal, bool> guard)
            {
                if (guard == null)
                    throw new ArgumentNullException("guard");
                _Machine.ParallelTransitions.AddAllowedTransition(_State, parallelSignal, guard);
                return this;
            }

            public IStateConfiguration DenyParallel(TSignal parallelSignal)
            {
                _Machine.ParallelTransitions.AddDeniedTransition(_State, parallelSignal);
                return this;
            }
            public IStateConfiguration DenyParallel(TSignal parallelSignal, Func<TState, TSignal, bool> guard)
            {
                if (guard == null)
                    throw new ArgumentNullException("guard");
                _Machine.ParallelTransitions.AddDeniedTransition(_State, parallelSignal, guard);
                return this;
            }
            
            public IStateConfiguration OnEntry(Action<TState, TSignal> entry)
            {
                if(entry == null)
                    throw new ArgumentNullException("entry");
                _Engine[_State].EntryHandler += (sender, args) => entry(args.SourceStateID, args.EventID);
                return this;
            }
            public IStateConfiguration OnExit(Action<TState, TSignal> exit)
            {
                if (exit == null)
                    throw new ArgumentNullException("exit");
                _Engine[_State].ExitHandler += (sender, args) => exit(args.SourceStateID, args.EventID);
                return this;
            }

            public IStateConfiguration SuperstateOf(TState initialSubstate, params TState[] additionalSubstates)
            {
                _Engine.SetupSubstates(_State, HistoryType.None, initialSubstate, additionalSubstates);
                return this;
            }
            public IStateConfiguration SuperstateOf(StateHistoryType history, TState initialSubstate, params TState[] additionalSubstates)
            {
                HistoryType type;
                switch (history)
                {
                    case StateHistoryType.None:
                        type = HistoryType.None;
                        break;
                    case StateHistoryType.Shallow:
                        type = HistoryType.Shallow;
                        break;
                    case StateHistoryType.Deep:
                        type = HistoryType.Deep;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("history");
                }
                _Engine.SetupSubstates(_State, type, initialSubstate, additionalSubstates);
                return this;
            }
        }
    }
}
