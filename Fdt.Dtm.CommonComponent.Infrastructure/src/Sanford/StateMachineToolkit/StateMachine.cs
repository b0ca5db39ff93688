/*
 * Declares toolkit support types: an exception policy with two choices, a history type numbered
 * from zero, and a generic storage interface exposing one readable and writable Value. Also
 * declares the hierarchical state machine core that the framework's StateMachineEngine derives
 * from; a transition can be dispatched in one step or begun and ended in two.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace Sanford.StateMachineToolkit {
	/// <summary>
	/// ExceptionPolicy enumeration
	/// </summary>
	///
	public enum ExceptionPolicy {
		Swallow,
		RaiseExceptionEvent
	}

	/// <summary>
	/// HistoryType enumeration
	/// </summary>
	
	public enum HistoryType {
		None = 0,
		Shallow,
		Deep,
	}

	/// <summary>
	/// IStateStorage interface
	/// </summary>

	public interface IStateStorage<T> {
		T Value { get;set; }
	}


	/// <summary>
	/// StateMachine: states with guarded transitions, substates with history, and entry and exit
	/// handlers. The current state is always a state without substates.
	/// </summary>

	public abstract class StateMachine<TState, TEvent, TArgs> {
		private readonly Dictionary<TState, StateNode> _States = new Dictionary<TState, StateNode>();

		private TState _CurrentStateID;

		// Entry handlers of a begun transition, run when the transition ends.
		private List<StateNode> _PendingEntries;

		private TransitionEventArgs<TState, TEvent, TArgs> _PendingArgs;

		/// <summary>
		/// The state and its handlers.
		/// </summary>
		public sealed class StateNode {
			internal StateNode(TState id) {
				ID = id;
				Transitions = new List<TransitionEntry>();
			}

			public event EventHandler<TransitionEventArgs<TState, TEvent, TArgs>> EntryHandler;

			public event EventHandler<TransitionEventArgs<TState, TEvent, TArgs>> ExitHandler;

			internal readonly TState ID;
			internal readonly List<TransitionEntry> Transitions;
			internal StateNode Superstate;
			internal StateNode InitialSubstate;
			internal StateNode HistoryState;
			internal HistoryType HistoryType;

			internal void Enter(object sender, TransitionEventArgs<TState, TEvent, TArgs> args) {
				EntryHandler?.Invoke(sender, args);
			}

			internal void Exit(object sender, TransitionEventArgs<TState, TEvent, TArgs> args) {
				ExitHandler?.Invoke(sender, args);
			}
		}

		internal sealed class TransitionEntry {
			internal TransitionEntry(TEvent eventID, GuardHandler<TState, TEvent, TArgs> guard, StateNode target) {
				EventID = eventID;
				Guard = guard;
				Target = target;
			}

			internal readonly TEvent EventID;
			internal readonly GuardHandler<TState, TEvent, TArgs> Guard;
			internal readonly StateNode Target;
		}

		public TState CurrentStateID {
			get { return _CurrentStateID; }
		}

		public StateNode this[TState stateID] {
			get { return GetState(stateID); }
		}

		public void AddTransition(TState source, TEvent eventID, TState target) {
			AddTransition(source, eventID, null, target);
		}

		public void AddTransition(TState source, TEvent eventID, GuardHandler<TState, TEvent, TArgs> guard, TState target) {
			GetState(source).Transitions.Add(new TransitionEntry(eventID, guard, GetState(target)));
		}

		public void SetupSubstates(TState superState, HistoryType historyType, TState initialSubstate, params TState[] additionalSubstates) {
			StateNode super = GetState(superState);
			super.HistoryType = historyType;
			super.InitialSubstate = GetState(initialSubstate);
			super.InitialSubstate.Superstate = super;
			foreach (TState substate in additionalSubstates) {
				GetState(substate).Superstate = super;
			}
		}

		public bool TryGetSuperState(TState stateID, out TState superStateID) {
			StateNode state;
			if (_States.TryGetValue(stateID, out state) && state.Superstate != null) {
				superStateID = state.Superstate.ID;
				return true;
			}
			superStateID = default(TState);
			return false;
		}

		/// <summary>
		/// Looks for a transition on the event from the current state or, failing that, from its
		/// superstates; the first one whose guard passes is taken. The exit handlers of the states
		/// left run now, the entry handlers of the states entered when the transition ends.
		/// </summary>
		public void BeginDispatchTransition(TEvent eventID, TArgs args, out bool managedTransition, out TState sourceStateID, out TState targetStateID) {
			managedTransition = false;
			sourceStateID = _CurrentStateID;
			targetStateID = _CurrentStateID;
			_PendingEntries = null;
			try {
				StateNode current = GetState(_CurrentStateID);
				var transitionArgs = new TransitionEventArgs<TState, TEvent, TArgs>(_CurrentStateID, eventID);
				TransitionEntry transition = FindTransition(current, transitionArgs);
				if (transition == null) {
					return;
				}

				// The superstates that hold both the current state and the target stay active.
				var kept = new HashSet<StateNode>(Ancestors(transition.Target.Superstate));
				kept.IntersectWith(Ancestors(current));

				StateNode child = null;
				for (StateNode state = current; state != null && !kept.Contains(state); child = state, state = state.Superstate) {
					if (state.HistoryType == HistoryType.Shallow) {
						state.HistoryState = child;
					}
					else if (state.HistoryType == HistoryType.Deep) {
						state.HistoryState = current;
					}
					state.Exit(this, transitionArgs);
				}

				StateNode target = ResolveSubstate(transition.Target);
				var entries = new List<StateNode>();
				for (StateNode state = target; state != null && !kept.Contains(state); state = state.Superstate) {
					entries.Insert(0, state);
				}

				_PendingEntries = entries;
				_PendingArgs = transitionArgs;
				managedTransition = true;
				targetStateID = target.ID;
			}
			catch (Exception ex) {
				HandleDispatchException(ex);
			}
		}

		/// <summary>
		/// Ends a begun transition: makes the target the current state and runs the pending entry
		/// handlers, or, if cancelled, stays in the source state and drops them.
		/// </summary>
		public void EndDispatchTransition(TState targetStateID, bool cancelTransition) {
			List<StateNode> entries = _PendingEntries;
			_PendingEntries = null;
			if (cancelTransition || entries == null) {
				return;
			}

			_CurrentStateID = targetStateID;
			try {
				foreach (StateNode state in entries) {
					state.Enter(this, _PendingArgs);
				}
			}
			catch (Exception ex) {
				HandleDispatchException(ex);
			}
		}

		public void Release() {
			_States.Clear();
			_PendingEntries = null;
		}

		public abstract void Send(TEvent eventID, TArgs args);

		protected abstract void SendPriority(TEvent eventID, TArgs args);

		protected abstract void Initialize(TState initialState);

		protected abstract void HandleDispatchException(Exception ex);

		protected void Dispatch(TEvent eventID, TArgs args) {
			bool managedTransition;
			TState sourceStateID;
			TState targetStateID;
			BeginDispatchTransition(eventID, args, out managedTransition, out sourceStateID, out targetStateID);
			EndDispatchTransition(targetStateID, !managedTransition);
		}

		protected void InitializeStateMachine(TState initialState) {
			_PendingEntries = null;
			_CurrentStateID = ResolveSubstate(GetState(initialState)).ID;
		}

		protected void ResetPendingEntryActions() {
			_PendingEntries = null;
		}

		private StateNode GetState(TState stateID) {
			StateNode state;
			if (!_States.TryGetValue(stateID, out state)) {
				state = new StateNode(stateID);
				_States.Add(stateID, state);
			}
			return state;
		}

		private TransitionEntry FindTransition(StateNode current, TransitionEventArgs<TState, TEvent, TArgs> args) {
			for (StateNode state = current; state != null; state = state.Superstate) {
				foreach (TransitionEntry transition in state.Transitions) {
					if (EqualityComparer<TEvent>.Default.Equals(transition.EventID, args.EventID) && (transition.Guard == null || transition.Guard(this, args))) {
						return transition;
					}
				}
			}
			return null;
		}

		// Descends from a superstate to the substate to enter: the one its history holds, else the initial one.
		private static StateNode ResolveSubstate(StateNode state) {
			while (state.InitialSubstate != null) {
				state = state.HistoryState ?? state.InitialSubstate;
			}
			return state;
		}

		private static IEnumerable<StateNode> Ancestors(StateNode state) {
			for (; state != null; state = state.Superstate) {
				yield return state;
			}
		}
	}

}
