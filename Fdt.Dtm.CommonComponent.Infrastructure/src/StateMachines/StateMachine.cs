using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using Fdt.Dtm.CommonComponent.Contract;
using Sanford.StateMachineToolkit;

namespace Fdt.Dtm.CommonComponent.Infrastructure.StateMachines
{
    /// <summary>Represents a state machine.</summary>
    public partial class StateMachine<TState, TSignal>
    {
        #region Fields

        #region Constant Fields

        private const string StateMachineAlreadyStartedConfigurationErrorMessage = "The state machine has already been started. The configuration shall be done before the state machine is started.";

        #endregion

        #region Attribute Fields

        private readonly StateMachineEngine _Engine;

        private volatile int _StateFlags;

        private ParallelTransitionDictionary _ParallelTransitions;

        private Transition<TState, TSignal> _RunningTransition;

        private List<Transition<TState, TSignal>> _RunningParallelTransitions;

        /// <summary>It is used in the BeginTransition method.</summary>
        private readonly object _TransitionSyncObject;

        private Func<TSignal, string> _FormatSignal;

        private Action<Transition<TState, TSignal>> _OnBeginTransition;

        #endregion

        #region Configurable Own Fields 

        private IDtmLogger _Logger;

        private string _Name;

        private bool _ThrowOnBeginTransition;

        private bool _ParallelTransitionsTrackingEnabled;

        private bool _AutoSyncTransactionsEnabled;

        private Action<TState> _CurrentStateChanged;

        #endregion

        #region Non-Configurable Own Fields

        private bool _IsCurrentStateChangedRunning;

        private int _CurrentStateChangedRunningThreadId;

        private readonly object _CurrentStateChangedRunningSyncObject;

        #endregion

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="StateMachine{TState, TSignal}"/> class.</summary>
        public StateMachine()
        {
            _Engine = new StateMachineEngine();

            // Synchronization notes: The BeginTransition method may be accessed by another thread during Release or Start method (transitions started by devices/connections).
            // Synchronization notes: Use flags instead of boolean fields to avoid difficulties of thread-safety.
            _StateFlags = State.None;
            _ParallelTransitions = null;
            _RunningTransition = null;
            _RunningParallelTransitions = null;
            _TransitionSyncObject = new object();

            _FormatSignal = null;
            _OnBeginTransition = null;

            _Logger = null;
            _Name = null;
            _ThrowOnBeginTransition = false;
            _ParallelTransitionsTrackingEnabled = false;
            _AutoSyncTransactionsEnabled = false;
            _CurrentStateChanged = null;

            _IsCurrentStateChangedRunning = false;
            _CurrentStateChangedRunningThreadId = 0;
            _CurrentStateChangedRunningSyncObject = new object();
        }

        #endregion

        #region Methods and Functions

        public void Release()
        {
            if (AtomicStateUpdate(newFlags: State.Released, illegalFlags: State.Released))
            {
                _Engine.Release();

                _OnBeginTransition = null;
                _ParallelTransitions?.Clear();
                _ParallelTransitions = null;
                _Logger = null;
            }
            else
            {
                throw NewInvalidOperationException("The state machine has already been released.");
            }
        }

        #endregion

        #region Properties

        #region Configurable Properties

        /// <summary>The logger to log trace messages about the state machine.</summary>
        public IDtmLogger Logger
        {
            get { return _Logger; }
            set
            {
                if (State.IsStarted(_StateFlags))
                    throw NewInvalidOperationException(StateMachineAlreadyStartedConfigurationErrorMessage);
                this._Logger = value;
            }
        }

        /// <summary>A name to distinguish the state machine while formatting exception messages.</summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                if (State.IsStarted(_StateFlags))
                    throw NewInvalidOperationException(StateMachineAlreadyStartedConfigurationErrorMessage);
                this._Name = value;
            }
        }

        /// <summary>If <c>true</c> the BeginTransition method throws an <see cref="InvalidStateException"/> when the transition shall be declined; otherwise the method returns a declined transition.</summary>
        public bool ThrowOnBeginTransition
        {
            get { return _ThrowOnBeginTransition; }
            set
            {
                if (State.IsStarted(_StateFlags))
                    throw NewInvalidOperationException(StateMachineAlreadyStartedConfigurationErrorMessage);
                this._ThrowOnBeginTransition = value;
            }
        }

        /// <summary>
        /// If <c>true</c> the state machine preserves information about running parallel transitions prior the host program calls the Release() method explicitly.
        /// Remarks: Consider the state machine is supposed to be destroyed automatically to call the Release() method from a destructor and there may be uncompleted parallel transitions, the state machine may become ill-defined. It is recommended the program preserves all running transitions prior to call the destructor.
        /// </summary>
        public bool ParallelTransitionsTrackingEnabled
        {
            get { return _ParallelTransitionsTrackingEnabled; }
            set
            {
                if (State.IsStarted(_StateFlags))
                    throw NewInvalidOperationException(StateMachineAlreadyStartedConfigurationErrorMessage);
                this._ParallelTransitionsTrackingEnabled = value;
            }
        }

        /// <summary>
        /// If <c>true</c> a transition request that is declined because another transition is running waits until that transition completes and is then retried; otherwise it is declined.
        /// Remarks: Firstly if transition is running a separate transition request shall be blocked until the first one completes; otherwise its not possible to define the state machine behavior generally if there may be many transition requests from a various code points synchronously, e.g. like responding device states and calling code states in the Host.
        /// </summary>
        public bool AutoSyncTransactionsEnabled
        {
            get { return _AutoSyncTransactionsEnabled; }
            set
            {
                if (State.IsStarted(_StateFlags))
                    throw NewInvalidOperationException(StateMachineAlreadyStartedConfigurationErrorMessage);
                this._AutoSyncTransactionsEnabled = value;
            }
        }

        /// <summary>
        /// CurrentState: Action to perform whenever state has changed.
        /// </summary>
        public Action<TState> CurrentStateChanged
        {
            get { return _CurrentStateChanged; }
            set
            {
                this._CurrentStateChanged = value;
            }
        }

        #endregion

        #region Attribute Properties

        /// <summary>Returns current state ID.</summary>
        public TState CurrentState
        {
            get
            {
                if (!State.IsStarted(_StateFlags))
                    throw NewInvalidOperationException("The CurrentState is inaccessible until state machine is started. Call the Start method before.");
                return _Engine.CurrentStateID;
            }
        }

        #endregion

        #region Helper Properties

        private ParallelTransitionDictionary ParallelTransitions
        {
            get { return _ParallelTransitions ?? (_ParallelTransitions = new ParallelTransitionDictionary()); }
        }

        private bool HasRunningParallelTransitions
        {
            get { return _RunningParallelTransitions != null && _RunningParallelTransitions.Any(); }
        }

        private List<Transition<TState, TSignal>> InternalRunningParallelTransitions
        {
            get { return _RunningParallelTransitions ?? (_RunningParallelTransitions = new List<Transition<TState, TSignal>>()); }
        }

        #endregion

        #endregion

        #region Methods and Functions

        #region Main Methods

        /// <summary>
        /// Configures actions or creates/cancels transitions that are assigned with the given state.
        /// </summary>
        /// <param name="state">The configured state.</param>
        /// <returns>The configuration of the state.</returns>
        public IStateConfiguration Configure(TState state)
        {
            // The implementation is not thread-safe because of configuration shall be done before the state machine is started. 
            if (State.IsStarted(_StateFlags))
                throw NewInvalidOperationException(StateMachineAlreadyStartedConfigurationErrorMessage);

            return new StateConfiguration(this, _Engine, state);
        }

        /// <summary>
        /// Starts the state machine with the given initial state ID.
        /// </summary>
        /// <param name="initialState">Initial state ID.</param>
        public void Start(TState initialState)
        {
            // Atomic implementation: Prerequisites: Start or reStart may be called by only Main Thread ((worker thread may be in BeginTransition()), before BeginTransaction() may be called by any thread); POST: Is pausable, terminable and restartable.
            // StateMachine.Engine.CurrentStateID set in the StateMachine.Engine.Start method of from the StateMachine.Engine.InitializeStateMachine method.
            if (AtomicStateUpdate(newFlags: State.Started, illegalFlags: State.Started))
            {
                _Engine.Start(initialState);
                LogVerbose("The state machine started. CurrentState={0}.", CurrentState);
            }
            else
            {
                throw NewInvalidOperationException("The state machine has already been started.");
            }
        }

        /// <summary>
        /// Does the state machine transition with the given signal.
        /// </summary>
        /// <param name="signal">Transition signal.</param>
        public void DoTransition(TSignal signal)
        {
            this.DoTransitionInternal(signal, null);
        }

        /// <summary>
        /// Does the state machine transition with the given signal and user action.
        /// </summary>
        /// <param name="signal">Transition signal.</param>
        /// <param name="action">The action to generate the signal.</param>
        public void DoTransition(TSignal signal, Action<TState> action)
        {
            if (action == null)
                throw NewArgumentNullException("action");
            this.DoTransitionInternal(signal, action);
        }

        /// <summary>
        /// Does the state machine transition with the given signal and user action.
        /// </summary>
        /// <param name="signal">Transition signal.</param>
        /// <param name="action">The action to generate the signal.</param>
        public void DoTransition(TSignal signal, Action action)
        {
            if (action == null)
                throw NewArgumentNullException("action");
            this.DoTransitionInternal(signal, state => action());
        }

        /// <summary>Does the state machine transition with the given signal and user action.</summary>
        /// <param name="signal">Transition signal.</param>
        /// <param name="action">The action to generate the signal.</param>
        private void DoTransitionInternal(TSignal signal, Action<TState> action)
        {
            // Atomic implementation: Prerequisites: Start must be called (BeginTransition may be called by any thread).
            Transition<TState, TSignal> transition = BeginTransition(signal);
            if (transition.Allowed)
            {
                try
                {
                    // Performs requested action; for example, a method call.
                    LogVerbose("Do transition action for Signal={0}, SourceState={1}, TargetState={2}, CurrentState={3}.", FormatSignal(transition.Signal), transition.SourceState, transition.TargetState, CurrentState);
                    if (action != null) 
                        action(transition.SourceState);

                    transition.Finish();
                }
                catch (Exception ex)
                {
                    transition.Finish(ex);
                    throw;
                }
                finally
                {
                    // Do not need to wait if it is parallel transition (even if one is running).
                    // In any case transition.Wait method must be called to guarantee state machine gets into the correct state.
                    if (!transition.IsParallel)
                        transition.Wait();
                }
            }
            else
            {
                // There's no state transaction with the received signal for the current state, cant break the execution.
                throw NewInvalidStateException(transition);
            }
        }

        /// <summary>
        /// Does the state machine transition with the given signal and user function.
        /// Return value: Result of the function for the signal.
        /// </summary>
        /// <typeparam name="TResult">Result type.</typeparam>
        /// <param name="signal">Transition signal.</param>
        /// <param name="function">The function to generate the signal.</param>
        /// <returns>Result of the <paramref name="function"/> for the <paramref name="signal"/>.</returns>
        public TResult DoTransition<TResult>(TSignal signal, Func<TResult> function)
        {
            if (function == null)
                throw NewArgumentNullException("function");
            return DoTransition(signal, state => function());
        }

        /// <summary>
        /// Does the state machine transition with the given signal and user function.
        /// </summary>
        /// <typeparam name="TResult">Result type.</typeparam>
        /// <param name="signal">Transition signal.</param>
        /// <param name="function">The function to generate the signal.</param>
        /// <returns>Result of the <paramref name="function"/> for the <paramref name="signal"/>.</returns>
        public TResult DoTransition<TResult>(TSignal signal, Func<TState, TResult> function)
        {
            if (function == null)
                throw NewArgumentNullException("function");

            // Atomic implementation: Prerequisites: Start must be called (BeginTransition may be called by any thread).
            Transition<TState, TSignal> transition = BeginTransition(signal);
            if (transition.Allowed)
            {
                try
                {
                    // Use the received transition informations, e.g. transition.SourceStateID to call appropriate function!
                    LogVerbose("Do transition function for Signal={0}, SourceState={1}, TargetState={2}, CurrentState={3}.", FormatSignal(transition.Signal), transition.SourceState, transition.TargetState, CurrentState);
                    TResult result = function(transition.SourceState);

                    transition.Finish();
                    return result;
                }
                catch (Exception ex)
                {
                    transition.Finish(ex);
                    throw;
                }
                finally
                {
                    // Do not need to wait if it is parallel transition (even if one is running).
                    // In any case transition.Wait method must be called to guarantee state machine gets into the correct state.
                    if (!transition.IsParallel)
                        transition.Wait();
                }
            }
            else
            {
                // There's no state transaction with the received signal and current state, can't continue execution.
                throw NewInvalidStateException(transition);
            }
        }

        public void WaitTransition()
        {
            Transition<TState, TSignal> transition;
            lock (_TransitionSyncObject)
            {
                transition = _RunningTransition;
            }
            transition?.Wait();
        }

        /// <summary>
        /// Begins the state machine transition with the given signal.
        /// </summary>
        /// <param name="signal">Transition signal.</param>
        /// <returns>The transition result.</returns>
        public Transition<TState, TSignal> BeginTransition(TSignal signal)
        {
            // Atomic implementation: Prerequisites: Start must be called (thread synchronized) before BeginTransaction() (thread-safe).
            if (!State.IsStarted(_StateFlags))
                throw NewInvalidOperationException("The BeginTransition is inaccessible until state machine is started. Call the Start method before.");

            if (State.IsReleased(_StateFlags))
                throw NewInvalidOperationException("The BeginTransition is inaccessible after state machine is released.");

            lock (_CurrentStateChangedRunningSyncObject)
            {
                // Check if the CurrentStateChanged action was executed in this scope, because there will be deadlock in the ResolveState method otherwise and the SM will hang.
                if (_IsCurrentStateChangedRunning && _CurrentStateChangedRunningThreadId == Thread.CurrentThread.ManagedThreadId)
                    throw NewInvalidOperationException("The BeginTransition cannot be called from the CurrentStateChanged action scope.");
            }

            Transition<TState, TSignal> transition;
            while (true)
            {
                lock (_TransitionSyncObject)
                {
                    var currentState = this.CurrentState;
                    LogVerbose("BeginTransition for Signal={0}, CurrentState={1}.", FormatSignal(signal), currentState);

                    // Parallel transitions rules have priority to allow parallel transition immediately in the running transition. 
                    transition = BeginParallelTransition(signal, currentState);
                    if (transition == null)
                    {
                        if (AtomicStateUpdate(newFlags: State.TransitionRunning, illegalFlags: State.TransitionRunning | State.WaitParallelTransitions))
                        {
                            _Engine.BeginDispatchTransition(signal, EventArgs.Empty, out bool managedTransition, out TState sourceState, out TState targetState);
                            if (managedTransition)
                            {
                                LogVerbose("Allow transition for Signal={0}, CurrentState={1}, TargetState={2}.", FormatSignal(signal), sourceState, targetState);
                                transition = new Transition<TState, TSignal>(this, signal, isParallel: false, sourceState, targetState, EndTransition);
                                _RunningTransition = transition;
                            }
                            else
                            {
                                _Engine.EndDispatchTransition(targetState, cancelTransition: true); // simply resets the state machine to not pending.

                                AtomicStateClear(State.TransitionRunning); // flags may be modified by another thread. 

                                string declineReason = FormatDeclineReason(signal, currentState);
                                LogVerbose("Decline transition for Signal={0}, CurrentState={1}, DeclineReason={2}.", FormatSignal(signal), currentState, declineReason);
                                transition = new Transition<TState, TSignal>(this, signal, isParallel: false, currentState, currentState, declineReason, needsWaitForCurrentTransition: false); // Declined explicitly.
                                if (ThrowOnBeginTransition)
                                    throw NewInvalidStateException(transition);
                            }
                        }
                        else
                        {
                            string declineReason = FormatDeclineReason(signal, currentState, _RunningTransition);
                            transition = new Transition<TState, TSignal>(this, signal, isParallel: false, currentState, currentState, declineReason, needsWaitForCurrentTransition: true); // Transient decline.
                        }
                    }
                }

                if (transition.Allowed || !transition.NeedsWaitForCurrentTransition)
                    break;

                // Decline because another transition is currently running and continue cycle, wait for transition completed.
                if (!_AutoSyncTransactionsEnabled)
                {
                    LogVerbose("Decline {0}transition for Signal={1}, CurrentState={2}, DeclineReason={3}.", (transition.IsParallel ? "parallel " : String.Empty), FormatSignal(signal), transition.SourceState, transition.DeclineReason);
                    if (ThrowOnBeginTransition)
                        throw NewInvalidStateException(transition);
                    break;
                }
                LogVerbose("Delay transition for Signal={0}, CurrentState={1}, TargetState={2} until the state machine finishes processing of already running transition.", FormatSignal(signal), transition.SourceState, transition.TargetState);
                WaitTransition();
            }

            try
            {
                OnBeginTransition(transition);
            }
            catch (Exception ex)
            {
                if (_Logger != null)
                    _Logger.LogError(this, ex, "The OnBeginTransition throwing an exception that is ignored.");
            }
            return transition;
        }

        private Transition<TState, TSignal> BeginParallelTransition(TSignal signal, TState currentState)
        {
            var parallelTransitions = _ParallelTransitions;
            if (parallelTransitions == null || !parallelTransitions.Any())
                return null;

            while (true)
            {
                ParallelTransitionState parallelTransitionState = parallelTransitions.GetTransition(currentState, signal);
                switch (parallelTransitionState)
                {
                    case ParallelTransitionState.Allowed:
                        if (State.IsWaitParallelTransitions(_StateFlags)) // wait until all parallel transitions completed
                        {
                            // do immediately decline
                            string declineReason = FormatDeclineReason(signal, currentState, _RunningTransition);
                            return new Transition<TState, TSignal>(this, signal, isParallel: true, currentState, currentState, declineReason, needsWaitForCurrentTransition: true);
                        }
                        else
                        {
                            LogVerbose("Allow parallel transition for Signal={0}, CurrentState={1}.", FormatSignal(signal), currentState);

                            var transition = new Transition<TState, TSignal>(this, signal, isParallel: true, currentState, currentState, EndParallelTransition);
                            if (_ParallelTransitionsTrackingEnabled)
                                InternalRunningParallelTransitions.Add(transition);
                            return transition;
                        }
                    case ParallelTransitionState.Denied:
                    {
                        string declineReason = FormatDeclineReason(signal, currentState);
                        LogVerbose("Decline parallel transition for Signal={0}, CurrentState={1}, DeclineReason={2}.", FormatSignal(signal), currentState, declineReason);
                        var transition = new Transition<TState, TSignal>(this, signal, isParallel: true, currentState, currentState, declineReason, needsWaitForCurrentTransition: false); // Declined explicitly.
                        if (ThrowOnBeginTransition)
                            throw NewInvalidStateException(transition);
                        return transition;
                    }
                    case ParallelTransitionState.NotConfigured:
                        break;
                    default:
                        throw new InvalidOperationException("The ParallelTransitionState value is unknown.");
                }

                // parallel transition is not configured for the state, but may be configured for its super state.
                if (_Engine.TryGetSuperState(currentState, out TState superState))
                    currentState = superState;
                else
                    break;
            }

            // return null state for the signal because there is no parallel transition or a general rule configured, thus continue regular transition.
            return null; 
        }

       private void EndTransition(Transition<TState, TSignal> transition, Exception exception)
        {
            lock (_TransitionSyncObject)
            {
                if (exception != null)
                {
                    // Fails anyway the non-parallel transition
                    // ignore whether the parallel transitions are still running
                    EndTransition(cancelTransition: true);
                    return;
                }

                if (!HasRunningParallelTransitions)
                {
                    // no parallel transitions running
                    EndTransition();
                }
                else
                {
                    // may be parallel transitions are still running, wait for transition EndParallelTransition 
                    if (!AtomicStateUpdate(newFlags: State.WaitParallelTransitions, illegalFlags: State.WaitParallelTransitions))
                    {
                        // Atomic update failed, may be in EndParallelTransition currently. Probably all running transitions are completed with the method, do normal finishing. 
                    }
                }
            }
        }

        private void EndTransition(bool cancelTransition = false)
        {
            Transition<TState, TSignal> transition = _RunningTransition;
            try
            {
                _Engine.EndDispatchTransition(_RunningTransition.TargetState, cancelTransition);
                _RunningTransition = null; // to prevent running the EndParallelTransition method once again; 
                AtomicStateClear(State.TransitionRunning | State.WaitParallelTransitions); // in any case reset state flags; Release may modify flags concurrently; probably cancel transition.
            }
            finally
            {
                LogVerbose(cancelTransition ? "Fail transition for Signal={0}, SourceState={1}, TargetState={2}, CurrentState={3}." : "Finish transition for Signal={0}, SourceState={1}, TargetState={2}, CurrentState={3}.", FormatSignal(transition.Signal), transition.SourceState, transition.TargetState, CurrentState);

                transition.SetCompleted();

                // Firstly send completion, and then Current State Change
                if (!transition.SourceState.Equals(transition.TargetState))
                {
                    if (this.CurrentState.Equals(transition.TargetState))
                    {
                        // Raise the CurrentSateChanged event handler.
                        var currentSateChangedHandler = _CurrentStateChanged;
                        if (currentSateChangedHandler != null)
                        {
                            lock (_CurrentStateChangedRunningSyncObject)
                            {
                                _IsCurrentStateChangedRunning = true;
                                _CurrentStateChangedRunningThreadId = Thread.CurrentThread.ManagedThreadId;
                            }

                            try
                            {
                                currentSateChangedHandler(transition.TargetState);
                            }
                            finally
                            {
                                lock (_CurrentStateChangedRunningSyncObject)
                                {
                                    _IsCurrentStateChangedRunning = false;
                                    _CurrentStateChangedRunningThreadId = 0;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void EndParallelTransition(Transition<TState, TSignal> transition, Exception exception)
        {
            lock (_TransitionSyncObject)
            {
                if (_ParallelTransitionsTrackingEnabled)
                    InternalRunningParallelTransitions.Remove(transition);

                LogVerbose(exception != null ? "Fail parallel transition for Signal={0}, SourceState={1}, CurrentState={2}." : "Finish parallel transition for Signal={0}, SourceState={1}, CurrentState={2}.", FormatSignal(transition.Signal), transition.SourceState, CurrentState);

                transition.SetCompleted();

                // Do finally Finish remaining previously requested transition and do not allow start new parallel sub transitions;
                // Finish transition with the SourceState (called from the running main transition's thread).
                if (State.IsWaitParallelTransitions(_StateFlags) && !HasRunningParallelTransitions)
                    EndTransition();
            }
        }

        #endregion

        #region Main Helper Methods

        private bool AtomicStateUpdate(int newFlags, int illegalFlags)
        {
            // Atomic state flags update to protect against EndTransition <-> BeginParallelTransition and BeginTransition <-> ConnectionTerminate/Release functions.
            while (true)
            {
                int oldFlags = _StateFlags; // local copy from volatile (_StateFlags);
                if ((oldFlags & illegalFlags) != 0)
                    return false;
                if (Interlocked.CompareExchange(ref _StateFlags, value: oldFlags | newFlags, comparand: oldFlags) == oldFlags)
                    return true;
                Thread.Sleep(0);
            }
        }

        private void AtomicStateClear(int flags)
        {
            while (true)
            {
                int oldFlags = _StateFlags; // local copy from volatile (_StateFlags);
                if (Interlocked.CompareExchange(ref _StateFlags, value: oldFlags & ~flags, comparand: oldFlags) == oldFlags)
                    return;
                Thread.Sleep(0);
            }
        }

        #endregion

        #region Utility Methods
        
        public virtual Exception NewInvalidStateException(Transition<TState, TSignal> transition)
        {
            if (transition == null)
                throw NewArgumentNullException("transition");
            if (transition.Allowed)
                throw NewInvalidOperationException("Cannot initialize InvalidStateException for an allowed transition.");
            
            return new InvalidStateException(transition.DeclineReason); // transition instance cannot be accessed in the class argument because of non-serializable.
        }

        /// <summary>Creates an InvalidOperationException instance for the current object.</summary>
        /// <param name="message">The message; it is prefixed with the name of the current object.</param>
        /// <returns>An InvalidOperationException instance.</returns>
        protected virtual Exception NewInvalidOperationException(string message)
        {
            message = String.Format(CultureInfo.InvariantCulture, "[{0}] {1}", FormatName, message);
            return new InvalidOperationException(message);
        }

        /// <summary>Creates an ArgumentNullException instance for the current object.</summary>
        /// <param name="parameterName">The name of the parameter that caused the exception.</param>
        /// <returns>An ArgumentNullException instance.</returns>
        protected virtual Exception NewArgumentNullException(string parameterName)
        {
            var message = String.Format(CultureInfo.InvariantCulture, "[{0}] Argument cannot be null.", FormatName);
            return new ArgumentNullException(parameterName, message);
        }

        #endregion

        #region Helper Methods

        /// <summary>Gets the name of the current state machine to use in exception messages.</summary>
        protected string FormatName 
        { 
            get { return String.IsNullOrEmpty(_Name) ? "StateMachine" : _Name; }
        }

        private string FormatDeclineReason(TSignal signal, TState state, Transition<TState, TSignal> runningTransition = null)
        {
            return runningTransition != null
                ? String.Format(CultureInfo.InvariantCulture, "[{0}] The '{1}' signal is not allowed as parallel to an already running signal in the state: {2}. Currently running signal: {3}.", FormatName, FormatSignal(signal), state, FormatSignal(runningTransition.Signal))
                : String.Format(CultureInfo.InvariantCulture, "[{0}] The '{1}' signal is not allowed in the state: {2}.", FormatName, FormatSignal(signal), state);
        }

        private static string DefaultFormatSignal(TSignal signal)
        {
            return signal.ToString();
        }

        public Func<TSignal, string> FormatSignal
        {
            get { return _FormatSignal ?? DefaultFormatSignal; }
            set
            {
                if (State.IsStarted(_StateFlags))
                    throw NewInvalidOperationException(StateMachineAlreadyStartedConfigurationErrorMessage);
                this._FormatSignal = value;
            }
        }

        internal Action<Transition<TState, TSignal>> OnBeginTransition
        {
            get { return _OnBeginTransition ?? DefaultOnBeginTransition; }
            set
            {
                if (State.IsStarted(_StateFlags))
                    throw NewInvalidOperationException(StateMachineAlreadyStartedConfigurationErrorMessage);
                this._OnBeginTransition = value;
            }
        }
      
        private static void DefaultOnBeginTransition(Transition<TState, TSignal> transition)
        {
            // Usefull place for making something related with the signal, e.g. clearing of the outout queue, canceli awaiting response for the detected signal etc.
        }

        private void LogVerbose(string messageFormat, params object[] args)
        {
            if (_Logger != null)
            {
                string message = String.Format(CultureInfo.InvariantCulture, messageFormat, args);
                _Logger.LogVerbose(this, "[{0}] {1}", FormatName, message);
            }
        }

        #endregion

        #endregion
    }
}
