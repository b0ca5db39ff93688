/*
 * Tracks and runs signal operations for one component instance, split into an incoming and an
 * outgoing direction. Each Start call first installs a progress object on the signal. It then
 * registers a SignalOperation under the synchronizer's lock, notifies the deadlock detector and
 * hands the operation to that direction's ExecutionScheduler. When a signal finishes,
 * SignalExecutionFinished closes its progress, runs the finished hook and attaches a completion
 * action that removes the operation and refreshes the wait status. Release refuses while
 * non-internal operations run, waits out internal ones, and from then on rejects new operations;
 * progress and incoming async callbacks reach the tool as internal signals sent through the
 * outgoing connector.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;
using Fdt.Frame;
using Fdt.Interfaces;

namespace Fdt.Dtm.CommonComponent.Core.SignalExecution
{
    //----------------------------------------------------------------------------------------------
    internal class InteractionController<TStateMachineState> : IInteractionController
    {
        /// <summary>
        /// Set only inside Release, under the synchronizer's lock; it is volatile so Released and
        /// CheckReleasedState can read it without taking the lock. Once it is true, StartOperation
        /// throws for every new signal.
        /// </summary>
        private volatile bool _Released;
        private readonly ISignalConnector _ExecutionRouter;
        /// <summary>
        /// Both schedulers share the state machine and report finished signals back through
        /// SignalExecutionFinished.
        /// </summary>
        private readonly ExecutionScheduler<TStateMachineState> _IncomingExecutionScheduler, _OutgoingExecutionScheduler;
        private readonly FdtStateMachine<TStateMachineState, ISignalType> _StateMachine;
        /// <summary>
        /// Holds the display names (SignalNameWithId) of registered operations. It is kept in step
        /// with _RunningOperations under the same lock, and GetCurrentState copies it.
        /// </summary>
        private readonly HashSet<String> _RunningOperationNames = new HashSet<String>();
        private volatile int _RunningOperationChangesCounter = 0;
        /// <summary>
        /// Registered operations, keyed by signal identifier. An entry stays from StartOperation
        /// until the completion action attached in SignalExecutionFinished removes it, so completed
        /// operations can still be present.
        /// </summary>
        private readonly SignalOperationCollection _RunningOperations = new SignalOperationCollection();
        private readonly ActiveDtmOperationsSynchronizer _RunningOperationsSynchronizer;

        public InteractionController(DtmLogger logger, String name, ConcurrentSignalController concurrentSignalController,
            DeadlockDetector deadlockDetector, IDtmOperationScheduler incomingDtmScheduler, IDtmOperationScheduler outgoingDtmScheduler,
            ISignalConnector executionRouter, FdtStateMachine<TStateMachineState, ISignalType> stateMachine)
        {
            if (logger == null)
                throw new ArgumentNullException("logger");
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            if (concurrentSignalController == null)
                throw new ArgumentNullException("concurrentSignalController");
            if (deadlockDetector == null)
                throw new ArgumentNullException("deadlockDetector");
            if (incomingDtmScheduler == null)
                throw new ArgumentNullException("incomingDtmScheduler");
            if (outgoingDtmScheduler == null)
                throw new ArgumentNullException("outgoingDtmScheduler");
            if (executionRouter == null)
                throw new ArgumentNullException("executionRouter");

            Logger = logger;
            Name = name;
            ConcurrentSignalController = concurrentSignalController;
            DeadlockDetector = deadlockDetector;
            _ExecutionRouter = executionRouter;
            _StateMachine = stateMachine;

            // Scheduler names are derived from the controller name, e.g. name "Ctl" gives
            // "Ctl.IncomingScheduler" and "Ctl.OutgoingScheduler".
            _IncomingExecutionScheduler = new ExecutionScheduler<TStateMachineState>(logger, name + ".IncomingScheduler",
                concurrentSignalController, _StateMachine, incomingDtmScheduler, SignalExecutionFinished);
            _OutgoingExecutionScheduler = new ExecutionScheduler<TStateMachineState>(logger, name + ".OutgoingScheduler",
                concurrentSignalController, _StateMachine, outgoingDtmScheduler, SignalExecutionFinished);

            // The proxies fix the direction, so callers of IncomingSignalConnector always reach
            // StartIncomingOperation and callers of OutgoingSignalConnector reach
            // StartOutgoingOperation.
            IncomingSignalConnector = new IncomingSignalConnectorProxy(this);
            OutgoingSignalConnector = new OutgoingSignalConnectorProxy(this);
            // The synchronizer gets the parameterless HasRunningOperations, which counts every
            // registered operation, including completed ones whose completion action has not yet
            // removed them.
            _RunningOperationsSynchronizer = new ActiveDtmOperationsSynchronizer(name, HasRunningOperations);
        }

        /// <summary>
        /// The tool's callback is not handed to the operation directly: the wrapper sends it
        /// through SendAsyncCallback as an internal signal. The wrapper is passed even when
        /// callback is null.
        /// </summary>
        public SignalOperation StartIncomingOperation(ISignal signal, Object asyncState, AsyncCallback callback, ProgressCallback progressCallback)
        {
            // Installing progress first also performs the null check on signal before anything is
            // registered.
            SetSignalProgress(signal, progressCallback, asyncState);
            return StartOperation(_IncomingExecutionScheduler, SignalDirection.Incoming, signal, asyncState,
                asyncResult =>
                {
                    SendAsyncCallback(asyncResult, callback);
                });
        }

        public SignalOperation StartIncomingOperation<TIntermediateResult>(ISignal signal, Object asyncState, AsyncCallback callback, ProgressCallback<TIntermediateResult> progressCallback)
        {
            SetSignalProgress(signal, progressCallback, asyncState);
            return StartOperation(_IncomingExecutionScheduler, SignalDirection.Incoming, signal, asyncState,
                asyncResult =>
                {
                    SendAsyncCallback(asyncResult, callback);
                });
        }
        /// <summary>
        /// Even without callbacks the signal still gets a progress object, with null progress
        /// callback and null state, and the operation gets a null callback.
        /// </summary>
        public SignalOperation StartIncomingOperation(ISignal signal)
        {
            SetSignalProgress(signal);
            return StartOperation(_IncomingExecutionScheduler, SignalDirection.Incoming, signal);
        }

        /// <summary>
        /// Unlike the incoming overloads, the outgoing callback is handed to the operation
        /// unchanged, without going through the internal callback signal.
        /// </summary>
        public SignalOperation StartOutgoingOperation(ISignal signal, Object asyncState, AsyncCallback callback, ProgressCallback progressCallback)
        {
            SetSignalProgress(signal, progressCallback, asyncState);
            return StartOperation(_OutgoingExecutionScheduler, SignalDirection.Outgoing, signal, asyncState, callback);
        }

        public SignalOperation StartOutgoingOperation<TIntermediateResult>(ISignal signal, object asyncState, AsyncCallback callback, ProgressCallback<TIntermediateResult> progressCallback)
        {
            SetSignalProgress(signal, progressCallback, asyncState);
            return StartOperation(_OutgoingExecutionScheduler, SignalDirection.Outgoing, signal, asyncState, callback);
        }

        public SignalOperation StartOutgoingOperation(ISignal signal)
        {
            SetSignalProgress(signal);
            return StartOperation(_OutgoingExecutionScheduler, SignalDirection.Outgoing, signal);
        }

        public IInteractionControllerSignalConnector IncomingSignalConnector { get; private set; }
        public IInteractionControllerSignalConnector OutgoingSignalConnector { get; private set; }

        /// <summary>
        /// Throws once released; otherwise blocks on the synchronizer, whose wait status is
        /// refreshed by each completion action attached in SignalExecutionFinished.
        /// </summary>
        public virtual void WaitForIdle()
        {
            CheckReleasedState();
            _RunningOperationsSynchronizer.WaitAll();
        }

        public InteractionControllerInformation GetCurrentState()
        {
            List<String> runningOperationNames;
            // Copies the names under the lock so the returned list is a snapshot; the scheduler
            // states are read afterwards without the lock.
            lock (_RunningOperationsSynchronizer.SyncObject)
            {
                runningOperationNames = new List<string>(_RunningOperationNames);
            }
            var incomingSchedulerInfo = _IncomingExecutionScheduler.GetCurrentState();
            var outgoingSchedulerInfo = _OutgoingExecutionScheduler.GetCurrentState();

            return new InteractionControllerInformation(_StateMachine.Name, _StateMachine.CurrentState.ToString(), runningOperationNames,
                incomingSchedulerInfo, outgoingSchedulerInfo);
        }

        public bool HasDtmProxyRunningOperations(IDtmProxy proxy)
        {
            if (proxy == null)
                throw new ArgumentNullException("proxy");

            lock (RunningOperationsSynchronizer.SyncObject)
            {
                // Matches operations whose signal targets this exact proxy instance, by reference,
                // but ignores the proxy's Dispose signal, so a running dispose alone does not
                // report the proxy as busy.
                return RunningOperations.Any(operation => ReferenceEquals(operation.Signal.DtmProxy, proxy)
                    && !ReferenceEquals(operation.Signal.Type, CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.Dispose));
            }
        }

        public Boolean Released { get { return _Released; } }

        public void CheckReleasedState()
        {
            if (_Released)
                throw ExceptionFactory.FdtInvalidStateException(this, Logger, "[{0}] The Dtm Common Component is already released.", Name);
        }

        /// <summary>
        /// Loops until released: each pass checks under the lock and, if needed, waits outside it
        /// before checking again.
        /// </summary>
        public void Release()
        {
            while (!_Released)
            {
                lock (_RunningOperationsSynchronizer.SyncObject)
                {
                    bool hasInternalRunningOperations;
                    IEnumerable<String> stillRunningSignals;
                    // Operations that are neither completed nor wait-on-shutdown make the release
                    // fail at once, listing their names, without any waiting.
                    if (HasRunningOperations(out hasInternalRunningOperations, out stillRunningSignals))
                    {
                        StringBuilder builder = FormatStillRunningSignalList(stillRunningSignals);
                        throw ExceptionFactory.FdtOperationFailedException(this, Logger,
                            "[{0}] The Dtm Common Component release failed due to still running operations.{1}{2}", Name, Environment.NewLine, builder);
                    }

                    // Only internal operations (completed but not yet removed, or wait-on-shutdown
                    // signals) can remain here. With none left, the flag is set under the same
                    // lock StartOperation checks, so no new operation can be registered between
                    // this check and the release.
                    if (!hasInternalRunningOperations)
                    {
                        _Released = true;
                        _StateMachine.Release();
                        break;
                    }
                }
                // The wait happens after leaving the lock so completion actions can take it and
                // remove operations; _Released is still false here, so WaitForIdle does not throw.
                WaitForIdle();
            }
        }

        /// <summary>
        /// Formats messageFormat with args using the invariant culture and throws with the
        /// still-running list appended; internal operations alone never make it throw.
        /// </summary>
        public void CheckRunningOperations(object context, String messageFormat, params object[] args)
        {
            bool hasInternalRunningOperations;
            IEnumerable<String> stillRunningSignals;
            if (HasRunningOperations(out hasInternalRunningOperations, out stillRunningSignals))
            {
                string message = String.Format(CultureInfo.InvariantCulture, messageFormat, args);
                StringBuilder builder = FormatStillRunningSignalList(stillRunningSignals);
                throw ExceptionFactory.FdtOperationFailedException(this, Logger, "{0}{1}{2}", message, Environment.NewLine, builder);
            }
        }

        private StringBuilder FormatStillRunningSignalList(IEnumerable<String> stillRunningSignals)
        {
            // Each name becomes one indented line, e.g. names A and B give "   - A" and "   - B",
            // each followed by a newline; an empty sequence yields an empty builder.
            return stillRunningSignals.Aggregate(new StringBuilder(),
                (builder, signal) => builder.AppendFormat("   - {0}", signal).AppendLine());
        }

        /// <summary>
        /// Returns true only for operations that make Release or CheckRunningOperations fail;
        /// internal ones only set hasInternalRunningOperations. The lock is reentrant for the
        /// holding thread, so Release can call this while already holding it.
        /// </summary>
        private bool HasRunningOperations(out bool hasInternalRunningOperations, out IEnumerable<String> stillRunningSignals)
        {
            hasInternalRunningOperations = false;
            lock (this.RunningOperationsSynchronizer.SyncObject)
            {
                bool hasRunningOperations = false;
                List<ISignal> stillRunningSignalList = new List<ISignal>();
                foreach (SignalOperation operation in RunningOperations)
                {
                    if (operation.IsCompleted)
                    {
                        // The operation itself is completed, but there still a callback
                        // operation going on. Thus it will be handled here anyway,
                        // because we want to be sure that the complete call comes
                        // after the callback.
                        hasInternalRunningOperations = true;
                        continue;
                    }
                    // Signals whose type needs waiting on shutdown count as internal, so Release
                    // waits for them instead of failing.
                    if (operation.Signal.Type.IsWaitOnShutdownNeeded())
                    {
                        hasInternalRunningOperations = true;
                        continue;
                    }
                    stillRunningSignalList.Add(operation.Signal);
                    hasRunningOperations = true;
                }
                // FullName is read lazily, when the caller enumerates the sequence, from a list
                // private to this call.
                stillRunningSignals = stillRunningSignalList.Select(signal => signal.FullName);
                return hasRunningOperations;
            }
        }

        /// <summary>
        /// Used by the synchronizer and the deadlock detector; unlike the overload above, any
        /// registered operation counts, completed or not.
        /// </summary>
        private bool HasRunningOperations()
        {
            lock (this.RunningOperationsSynchronizer.SyncObject)
            {
                return RunningOperations.Count != 0;
            }
        }

        //-----------------------------------------------------------------------------
        protected DtmLogger Logger { get; private set; }
        protected String Name { get; private set; }
        protected ConcurrentSignalController ConcurrentSignalController { get; private set; }
        protected DeadlockDetector DeadlockDetector { get; private set; }
        protected SignalOperationCollection RunningOperations { get { return _RunningOperations; } }
        protected int RunningOperationChangesCounter { get { return _RunningOperationChangesCounter; } private set { _RunningOperationChangesCounter = value; } }
        protected ActiveDtmOperationsSynchronizer RunningOperationsSynchronizer { get { return _RunningOperationsSynchronizer; } }

        //-----------------------------------------------------------------------------
        private void SetSignalProgress(ISignal signal, ProgressCallback progressCallback = null, object asyncState = null)
        {
            // Replaces the signal's Progress with one whose report delegate routes through
            // SendProgress, so a report is only passed on while the operation is still registered.
            if (signal == null)
            {
                throw new ArgumentNullException("signal");
            }

            signal.Progress = new OperationProgress(Logger, signal.Identifier, signal.FullName,
            (operationProgress, progressInfo) => SendProgress(signal, operationProgress, progressInfo),
                progressCallback, asyncState);
        }

        /// <summary>
        /// Same as the non-generic overload, but the progress object and callback are typed by the
        /// intermediate result.
        /// </summary>
        private void SetSignalProgress<TIntermediateResult>(ISignal signal, ProgressCallback<TIntermediateResult> progressCallback = null, object asyncState = null)
        {
            if (signal == null)
            {
                throw new ArgumentNullException("signal");
            }

            signal.Progress = new OperationProgress<TIntermediateResult>(Logger, signal.Identifier, signal.FullName,
                (operationProgress, progressInfo) => SendProgress(signal, operationProgress, progressInfo),
                progressCallback, asyncState);
        }

        /// <summary>
        /// Registration must come before scheduler.StartOperation, because SignalExecutionStarted,
        /// SignalExecutionFinished and SendProgress look operations up by signal identifier and
        /// throw or log when one is absent.
        /// </summary>
        private SignalOperation StartOperation(ExecutionScheduler<TStateMachineState> scheduler, SignalDirection operationType,
            ISignal signal, Object asyncState = null, AsyncCallback callback = null)
        {
            if (scheduler == null)
                throw new ArgumentNullException("scheduler");

            // The operation's work is only ExecuteSignalAsynchronously; when it runs is up to the
            // scheduler.
            SignalOperation operation = new SignalOperation(signal, operationType, () => ExecuteSignalAsynchronously(signal), callback, asyncState);

            lock (_RunningOperationsSynchronizer.SyncObject)
            {
                // Checking inside the lock pairs with Release setting _Released under the same
                // lock; on a released controller this throws and nothing is registered.
                CheckReleasedState();

                // A second operation whose signal identifier is already present makes the keyed
                // collection throw, before its name is recorded.
                _RunningOperations.Add(operation);
                _RunningOperationNames.Add(operation.SignalNameWithId);
            }
            // The deadlock detector is notified outside the lock and receives the check method
            // rather than a snapshot.
            DeadlockDetector.RunningOperationsChanged(this, HasRunningOperations, true);
            Logger.LogVerbose(this, "[{0}]: Start operation: [{1}], Signal Name={2}, Id={3}.", Name, operationType, operation.Signal.FullName, operation.Signal.Identifier);

            scheduler.StartOperation(operation);
            return operation;
        }

        /// <summary>
        /// Action signals run inline here, between the started and finished notifications; all
        /// other signals go to the execution router together with those notifications.
        /// </summary>
        private void ExecuteSignalAsynchronously(ISignal signal)
        {
            Logger.LogVerbose(this, "[{0}]: Execute signal asynchronously. Signal Name={1}, Id={2}.", Name, signal.FullName, signal.Identifier);
            IActionSignal actionSignal = signal as IActionSignal;
            if (actionSignal != null)
            {
                SignalExecutionStarted(signal);
                try
                {
                    actionSignal.ExecuteAction();
                }
                catch (Exception e)
                {
                    // An exception from the action becomes the signal's result instead of
                    // propagating, and the finally block still reports completion.
                    signal.SetExecutionResult(e);
                }
                finally
                {
                    SignalExecutionFinished(signal);
                }
                return;
            }

            try
            {
                // The container hands SignalExecutionStarted and SignalExecutionFinished to the
                // router along with the signal.
                _ExecutionRouter.Execute(new SignalExecutionContainer(signal, SignalExecutionStarted,
                    SignalExecutionFinished));
            }
            catch (Exception)
            {
                // Ignore, because the signal will be finished (called above)
            }
        }

        /// <summary>
        /// Looks the operation up under the lock and throws if it is not registered, but invokes
        /// OperationStartedAction after releasing the lock.
        /// </summary>
        private void SignalExecutionStarted(ISignal signal)
        {
            Logger.LogVerbose(this, "[{0}]: Signal execution started (enter). Signal Name={1}, Id={2}.", Name, signal.FullName, signal.Identifier);
            SignalOperation operation;
            lock (_RunningOperationsSynchronizer.SyncObject)
            {
                if (!_RunningOperations.TryGetValue(signal.Identifier, out operation))
                    throw ExceptionFactory.InvalidOperationException(this, Logger, "[{0}]: Failed to find a running operation by signal: {1}.", Name, signal.Identifier);
            }

            if (operation.OperationStartedAction != null)
            {
                operation.OperationStartedAction(operation);
            }
            Logger.LogVerbose(this, "[{0}]: Signal execution started (exit). Signal Name={1}, Id={2}.", Name, signal.FullName, signal.Identifier);
        }

        /// <summary>
        /// Also passed to both schedulers. Order matters: progress is closed first so later reports
        /// stop, then the finished hook runs, then removal is attached as a completion action
        /// before SetCompleted.
        /// </summary>
        private void SignalExecutionFinished(ISignal signal)
        {
            Logger.LogVerbose(this, "[{0}]: Signal execution finished (enter). Signal Name={1}, Id={2}.", Name, signal.FullName, signal.Identifier);
            SignalOperation operation;
            lock (_RunningOperationsSynchronizer.SyncObject)
            {
                if (!_RunningOperations.TryGetValue(signal.Identifier, out operation))
                    throw ExceptionFactory.InvalidOperationException(this, Logger, "[{0}]: Failed to find a running operation by signal: {1}.", Name, signal.Identifier);
            }
            signal.Progress.Close();
            Logger.LogVerbose(this, "[{0}]: Signal execution finished (exit). Signal Name={1}, Id={2}.", Name, signal.FullName, signal.Identifier);

            if (operation.OperationFinishedAction != null)
            {
                operation.OperationFinishedAction(operation);
            }

            // Removal is deferred to this completion action, so the operation can be completed yet
            // still registered; HasRunningOperations counts that state as internal, and Release
            // waits through it.
            operation.AddCompletionAction(parent =>
            {
                Logger.LogVerbose(this, "[{0}]: Signal execution finished - completion action (enter). Signal Name={1}, Id={2}.", Name, signal.FullName, signal.Identifier);
                lock (_RunningOperationsSynchronizer.SyncObject)
                {
                    _RunningOperations.Remove(signal.Identifier);
                    _RunningOperationNames.Remove(operation.SignalNameWithId);
                }
                DeadlockDetector.RunningOperationsChanged(this, HasRunningOperations, true);
                Logger.LogVerbose(this, "[{0}]: Signal execution finished - completion finished (exit). Signal Name={1}, Id={2}.", Name, signal.FullName, signal.Identifier);
                // The wait status is updated last, after removal, so WaitForIdle and Release see
                // the smaller collection.
                _RunningOperationsSynchronizer.UpdateWaitStatus();
            });
            operation.SetCompleted();
        }

        //----------------------------------------------------------------------------------------------
        private void SendProgress(ISignal runningSignal, OperationProgress operationProgress, ProgressInfo progressInfo)
        {
            // These argument checks sit outside the try and propagate; every later failure,
            // including an operation that is no longer registered, is logged instead of thrown.
            if (operationProgress == null)
            {
                throw new ArgumentNullException("operationProgress");
            }
            if (progressInfo == null)
            {
                throw new ArgumentNullException("progressInfo");
            }

            try
            {
                lock (_RunningOperationsSynchronizer.SyncObject)
                {
                    SignalOperation operation;
                    // Looks up by the progress object's own identifier, which SetSignalProgress
                    // took from signal.Identifier.
                    if (!_RunningOperations.TryGetValue(operationProgress.OperationIdentifier, out operation))
                    {
                        throw ExceptionFactory.InvalidOperationException(this, Logger, "[{0}]: Failed to find a running operation by signal: {1}.", Name, operationProgress.OperationIdentifier);
                    }
                }

                // The tool's progress callback is invoked from within an internal progress signal
                // sent through the outgoing connector.
                InternalSignal.Core.SendProgressCallback.ExecuteCallback(runningSignal,
                    () => operationProgress.InvokeFdtProgressCallback(progressInfo),
                    Logger, OutgoingSignalConnector);
            }
            catch (Exception e)
            {
                Logger.LogError(this, e, "[{0}]: Failed to send progress information for signal: Id={1}, Name={2}.", Name, operationProgress.OperationIdentifier, operationProgress.OperationName);
            }
        }

        //----------------------------------------------------------------------------------------------
        private void SendAsyncCallback(IAsyncResult originalSignalOperation, AsyncCallback originalCallback)
        {
            // Reached through the wrapper built in StartIncomingOperation; it needs the
            // SignalOperation created in StartOperation to recover the original signal.
            if (originalSignalOperation == null)
            {
                throw new ArgumentNullException("originalSignalOperation");
            }

            if (!(originalSignalOperation is SignalOperation))
            {
                throw new ArgumentException("Parameter originalSignalOperation shall be inherited from SignalOperation.", "originalSignalOperation");
            }

            ISignal originalSignal = ((SignalOperation)originalSignalOperation).Signal;

            // The internal callback signal is sent even when originalCallback is null; in that
            // case it invokes nothing.
            InternalSignal.Core.AsyncCallbackFromCommonComponent.ExecuteCallback(originalSignal,
                /* Call the callback given from the tool */
                () =>
                {
                    if (originalCallback != null)
                    {
                        originalCallback(originalSignalOperation);
                    }
                },
                Logger, OutgoingSignalConnector);
        }

        /// <summary>
        /// Proxy class to "IInteractionController.IncomingSignalConnector".
        /// </summary>
        private class IncomingSignalConnectorProxy : IInteractionControllerSignalConnector
        {
            /// <summary>
            /// Back-reference to the owning controller; the proxy keeps no state of its own.
            /// </summary>
            private readonly InteractionController<TStateMachineState> _InteractionController;

            public IncomingSignalConnectorProxy(InteractionController<TStateMachineState> interactionController)
            {
                _InteractionController = interactionController;
            }

            public SignalOperation StartOperation(ISignal signal, object asyncState, AsyncCallback callback, ProgressCallback progressCallback)
            {
                return _InteractionController.StartIncomingOperation(signal, asyncState, callback, progressCallback);
            }

            public SignalOperation StartOperation<TIntermediateResult>(ISignal signal, object asyncState, AsyncCallback callback, ProgressCallback<TIntermediateResult> progressCallback)
            {
                return _InteractionController.StartIncomingOperation(signal, asyncState, callback, progressCallback);
            }

            public SignalOperation StartOperation(ISignal signal)
            {
                return _InteractionController.StartIncomingOperation(signal);
            }

            /// <summary>
            /// Fixed to Incoming, matching the Start methods it forwards to.
            /// </summary>
            public SignalDirection SupportedSignalDirection
            {
                get { return SignalDirection.Incoming; }
            }
        }


        /// <summary>
        /// Proxy class to "IInteractionController.OutgoingSignalConnector".
        /// </summary>
        private class OutgoingSignalConnectorProxy : IInteractionControllerSignalConnector
        {
            /// <summary>
            /// Back-reference to the owning controller; every call is forwarded to its outgoing
            /// Start methods.
            /// </summary>
            private readonly InteractionController<TStateMachineState> _InteractionController;

            public OutgoingSignalConnectorProxy(InteractionController<TStateMachineState> interactionController)
            {
                _InteractionController = interactionController;
            }

            public SignalOperation StartOperation(ISignal signal, object asyncState, AsyncCallback callback, ProgressCallback progressCallback)
            {
                return _InteractionController.StartOutgoingOperation(signal, asyncState, callback, progressCallback);
            }

            public SignalOperation StartOperation<TIntermediateResult>(ISignal signal, object asyncState, AsyncCallback callback, ProgressCallback<TIntermediateResult> progressCallback)
            {
                return _InteractionController.StartOutgoingOperation(signal, asyncState, callback, progressCallback);
            }

            public SignalOperation StartOperation(ISignal signal)
            {
                return _InteractionController.StartOutgoingOperation(signal);
            }

            /// <summary>
            /// Fixed to Outgoing, matching the Start methods it forwards to.
            /// </summary>
            public SignalDirection SupportedSignalDirection
            {
                get { return SignalDirection.Outgoing; }
            }
        }
    }
}
