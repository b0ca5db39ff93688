/*
 * Dispatches each incoming signal to a registered processing action and tracks it in
 * _RunningSignals under a caller-supplied processing id until its execution has begun and ended.
 * Actions are registered either per signal type or per parent interface.
 * StartSynchronousSignalProcessing and StartAsynchronousSignalProcessing look up the action,
 * record a ProcessingSignalContainer under the id and invoke the action. Synchronous processing
 * wraps the action in begin and end automatically, while asynchronous processing leaves begin and
 * end to the action or to later callers, and EndProcessSignal removes the entry. The nested
 * helpers start a child signal only after the parent has begun, register its handle so
 * CancelNestedOperation can reach it, and end the parent from the child's completion callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using static Fdt.Dtm.CommonComponent.Core.Signals.InternalSignal;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;

namespace Fdt.Dtm.CommonComponent.Core.SignalExecution
{
    internal class SignalProcessor
    {
        private const string                  NamePrefix                   = "[SignalProcessor] ";
        /// <summary>
        /// Group actions keyed by the parent interface type, consulted only when no exact signal
        /// type action is registered.
        /// </summary>
        private readonly Dictionary<Type, Action<ISignal>> _SignalGroupProcessingActions;
        /// <summary>
        /// Actions keyed by exact signal type; these take priority over group actions in
        /// StartSignalProcessing.
        /// </summary>
        private readonly Dictionary<ISignalType, Action<ISignal>> _SignalProcessingActions;
        /// <summary>
        /// Running signals keyed by processing id: an entry is added when processing starts and
        /// removed when it ends. The dictionary also serves as the lock object for every lookup,
        /// check and state change on the containers.
        /// </summary>
        private readonly Dictionary<object, ProcessingSignalContainer> _RunningSignals;
        private readonly string         _Name;
        private readonly DtmLogger      _Logger;
        private readonly bool _SingnalProcessorUnitTestActivated;

        /// <summary>
        /// Both arguments are mandatory; an empty name is rejected with ArgumentNullException just
        /// like a null one.
        /// </summary>
        public SignalProcessor(DtmLogger logger, string name)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            _Logger = logger;
            _Name   = NamePrefix + name;

            _SignalGroupProcessingActions = new Dictionary<Type, Action<ISignal>>();
            _SignalProcessingActions      = new Dictionary<ISignalType, Action<ISignal>>();
            _RunningSignals               = new Dictionary<object, ProcessingSignalContainer>();
        }

        public SignalProcessor(DtmLogger logger, string name, bool unitTestActivated) : this(logger, name)
        {
            _SingnalProcessorUnitTestActivated = unitTestActivated;
        }
        /// <summary>
        /// Registers one action for every signal whose type reports TParentInteraface as its
        /// ParentInterface. A second registration for the same interface throws instead of
        /// replacing the first.
        /// </summary>
        public void RegisterProcessingAction<TParentInteraface>(Action<ISignal> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            Type parentInterfaceType = typeof(TParentInteraface);
            if (_SignalGroupProcessingActions.ContainsKey(parentInterfaceType))
            {
                throw ExceptionFactory.ArgumentException(this, _Logger, parentInterfaceType.FullName, "{0}: The specified signal group is already registered.", _Name);
            }

            _SignalGroupProcessingActions.Add(parentInterfaceType, action);
        }

        /// <summary>
        /// Registers an action for one exact signal type; a duplicate registration throws rather
        /// than overwriting the existing action.
        /// </summary>
        public void RegisterProcessingAction(ISignalType signalType, Action<ISignal> action)
        {
            if (signalType == null)
            {
                throw new ArgumentNullException(nameof(signalType));
            }

            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (_SignalProcessingActions.ContainsKey(signalType))
            {
                throw ExceptionFactory.ArgumentException(this, _Logger, nameof(signalType), "{0}: The specified signal is already registered.", _Name);
            }

            _SignalProcessingActions.Add(signalType, action);
        }

        /// <summary>
        /// Expands the group into one entry per signal type, all sharing the same action.
        /// </summary>
        public void RegisterProcessingAction(SignalGroup signalGroup, Action<ISignal> action)
        {
            if (signalGroup == null)
            {
                throw new ArgumentNullException(nameof(signalGroup));
            }

            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // Types are added one by one with no rollback: for a group of A, B and C where B is
            // already registered, A stays registered, the call throws at B, and C is never added.
            foreach (ISignalType signalType in signalGroup.GetSignalTypes())
            {
                if (_SignalProcessingActions.ContainsKey(signalType))
                {
                    throw ExceptionFactory.ArgumentException(this, _Logger, nameof(signalType), "{0}: The specified signal is already registered: {1}", _Name, signalType.FullName);
                }

                _SignalProcessingActions.Add(signalType, action);
            }
        }

        /// <summary>
        /// The caller must not pass a signal whose type requires synchronous execution unless the
        /// flag is set. The check runs before anything is recorded, so a rejected signal leaves no
        /// entry in _RunningSignals.
        /// </summary>
        public void StartAsynchronousSignalProcessing(object signalProcessingId, SignalExecutionContainer container, bool ignoreSynchronousExecutionRequiredFeature = false)
        {
            ISignal signal = container.Signal;
            _Logger.LogVerbose(this, "{0}: Start signal processing asynchronously. Signal identifier: {1}, Signal name: {2}", _Name, signal.Identifier, signal.FullName);

            if (!ignoreSynchronousExecutionRequiredFeature && signal.Type.IsSynchronousExecutionRequired())
            {
                throw ExceptionFactory.InvalidOperationException(this, _Logger, "{0}: Signal processing is started asynchronously, but synchronous processing is required. Signal identifier: {1}, Signal name: {2}", _Name, signal.Identifier, signal.FullName);
            }

            StartSignalProcessing(signalProcessingId, container, false);
        }

        /// <summary>
        /// Public entry for asynchronous actions. The check flag makes this throw for synchronous
        /// signals, because those are begun automatically by StartSignalProcessing.
        /// </summary>
        public void BeginProcessSignal(object signalProcessingId)
        {
            BeginProcessSignal(signalProcessingId, true);
        }

        /// <summary>
        /// Begins processing only if the id is still running and has not begun yet, and returns
        /// whether it did. It returns false if the signal has already ended and been removed.
        /// Because the check and the whole begin run under the _RunningSignals lock (which is
        /// reentrant for the inner locks), two concurrent callers cannot both begin the same
        /// signal.
        /// </summary>
        public bool TryBeginProcessSignal(object signalProcessingId)
        {
            bool beginProcessingStarted = false;
            lock (_RunningSignals)
            {
                ProcessingSignalContainer processingSignalContainer;
                if (TryGetProcessingSignalContainer(signalProcessingId, out processingSignalContainer) && processingSignalContainer.BeginExecuted == false)
                {
                    BeginProcessSignal(signalProcessingId);
                    beginProcessingStarted = true;
                }
            }
            return beginProcessingStarted;
        }

        /// <summary>
        /// Public counterpart to BeginProcessSignal for asynchronous actions. The check flag makes
        /// it throw for synchronous signals.
        /// </summary>
        public void EndProcessSignal(object signalProcessingId)
        {
            EndProcessSignal(signalProcessingId, true);
        }

        /// <summary>
        /// Unlike the asynchronous variant, this performs no check against the
        /// synchronous-execution requirement of the signal type.
        /// </summary>
        public void StartSynchronousSignalProcessing(object signalProcessingId, SignalExecutionContainer container)
        {
            _Logger.LogVerbose(this, "{0}: Start signal processing synchronously. Signal identifier: {1}, Signal name: {2}", _Name, container.Signal.Identifier, container.Signal.FullName);
            StartSignalProcessing(signalProcessingId, container, true);
        }

        /// <summary>
        /// Throws ArgumentException if the id is not running. The container is fetched under the
        /// lock, but the wait itself runs outside it, so BeginProcessSignal can take the lock and
        /// complete the begin while this thread blocks.
        /// </summary>
        public void WaitForSingalProcessingBegin(object signalProcessingId)
        {
            ProcessingSignalContainer processingSignalContainer = GetProcessingSignalContainer(signalProcessingId);

            ISignal parentSignal = processingSignalContainer.SignalExecutionContainer.Signal;
            _Logger.LogVerbose(this, "{0}: Start waiting for the begin of the signal processing. Signal identifier: {1}, Signal name: {2}", _Name, parentSignal.Identifier, parentSignal.FullName);

            processingSignalContainer.WaitForBegin();
            _Logger.LogVerbose(this, "{0}: Finish wait for the begin of the signal processing. Signal identifier: {1}, Signal name: {2}", _Name, parentSignal.Identifier, parentSignal.FullName);
        }

        /// <summary>
        /// Uses the parent signal's Identifier as its processing id. If the parent is not running,
        /// nothing is registered and nothing is logged.
        /// </summary>
        public void RegisterActiveNestedOperation(ISignal parentSignal, IAsyncResult nestedOperation)
        {
            ProcessingSignalContainer parentProcessingSignalContainer;
            if (TryGetProcessingSignalContainer(parentSignal.Identifier, out parentProcessingSignalContainer))
            {
                ISignal parentSignalContainerSignal = parentProcessingSignalContainer.SignalExecutionContainer.Signal;
                _Logger.LogVerbose(this, "{0}: Register the nested signal. Parent signal identifier: {1}, Parent signal name: {2}", _Name, parentSignalContainerSignal.Identifier, parentSignalContainerSignal.FullName);

                parentProcessingSignalContainer.RegisterActiveNestedOperation(nestedOperation);
                _Logger.LogVerbose(this, "{0}: Finished registering of the nested signal. Parent signal identifier: {1}, Parent signal name: {2}", _Name, parentSignalContainerSignal.Identifier, parentSignalContainerSignal.FullName);
            }
        }

        /// <summary>
        /// Cancels the nested operation that was registered for a running parent. Every case where
        /// the parent already has a result, or no uncompleted handle exists, is reported as
        /// FdtCancelFailedException.
        /// </summary>
        public void CancelNestedOperation(ISignal parentSignal, Action<IAsyncResult> cancelAction)
        {
            if (cancelAction == null)
            {
                throw ExceptionFactory.ArgumentNullException(this, _Logger, nameof(cancelAction));
            }

            ProcessingSignalContainer parentProcessingSignalContainer;
            // Busy-waits until the parent appears in _RunningSignals, because cancellation may be
            // requested before StartSignalProcessing has recorded it. The loop exits with an error
            // if the parent already has an execution result, since it will never be registered
            // again.
            while (!TryGetProcessingSignalContainer(parentSignal.Identifier, out parentProcessingSignalContainer))
            {
                if (parentSignal.HasExecutionResult())
                {
                    throw ExceptionFactory.FdtCancelFailedException(this, _Logger, "{0}: The nested operation was already finished. Signal identifier: {1}, Signal name: {2}", _Name, parentSignal.Identifier, parentSignal.FullName);
                }

                // Sleep(0) only yields the rest of the time slice, so this loop keeps polling
                // without a delay.
                Thread.Sleep(0);
            }

            // Checked again after the loop because the parent may have been found on the first try
            // without the loop body ever running.
            if (parentSignal.HasExecutionResult())
            {
                throw ExceptionFactory.FdtCancelFailedException(this, _Logger, "{0}: The nested operation was already finished. Signal identifier: {1}, Signal name: {2}", _Name, parentSignal.Identifier, parentSignal.FullName);
            }

            ISignal parentSignalContainerSignal = parentProcessingSignalContainer.SignalExecutionContainer.Signal;
            _Logger.LogVerbose(this, "{0}: Cancel the nested signal. Parent signal identifier: {1}, Parent signal name: {2}", _Name, parentSignalContainerSignal.Identifier, parentSignalContainerSignal.FullName);
            // Cancelling needs the handle returned by the nested begin call. A handle that is
            // missing or already completed after this wait means there is nothing left to cancel.
            parentProcessingSignalContainer.WaitForActiveNestedOperation();
            IAsyncResult nestedOperation = parentProcessingSignalContainer.ActiveNestedOperation;

            if (nestedOperation == null || nestedOperation.IsCompleted)
            {
                throw ExceptionFactory.FdtCancelFailedException(this, _Logger, "{0}: The nested operation was already finished. Signal identifier: {1}, Signal name: {2}", _Name, parentSignal.Identifier, parentSignal.FullName);
            }

            try
            {
                cancelAction.Invoke(nestedOperation);
            }
            catch (FdtCancelFailedException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw ExceptionFactory.FdtCancelFailedException(this, _Logger, e, "{0}: Unhandled exception during the nested operation cancel. Signal identifier: {1}, Signal name: {2}", _Name, parentSignal.Identifier, parentSignal.FullName);
            }
            finally
            {
                _Logger.LogVerbose(this, "{0}: Finished cancelling of the nested signal. Parent signal identifier: {1}, Parent signal name: {2}", _Name, parentSignalContainerSignal.Identifier, parentSignalContainerSignal.FullName);
            }
        }

        /// <summary>
        /// Independent variant: the child signal is executed without the parent's
        /// DeviceRoleContainer, and the begin action receives a null progress callback, so the
        /// child's progress is not forwarded to the parent.
        /// </summary>
        public void StartNestedIndependentAsyncSignal<TParent, TIntermediateResult>
            (ActionSignalType<TParent, TIntermediateResult> signalType,
            ISignal parentSignal,
            DtmLogger logger,
            IInteractionController interactionController,
            InitNestedAsyncSignalAction initNestedAsyncSignalAction,
            BeginNestedAsyncSignalAction<TIntermediateResult> beginNestedAsyncSignalAction,
            NestedSignalCallbackAction nestedSignalCallbackAction,
            FinishNestedAsyncSignalAction finishNestedAsyncSignalAction = null,
            AfterNestedAsyncSignalAction afterNestedAsyncSignalAction = null,
            bool automaticalEndSignalProcessingOnlyForErrors = false)
        {
            // Adapts the typed AsyncExecute call to the common shape that
            // InternalStartNestedAsyncSignal expects.
            Action<Action<ISignal>, Action<Exception>> asyncExecuteAction = (signalAction, cannotExecuteAction) =>
    {
        SignalExecutionExtension.AsyncExecute(signalType, signalAction, cannotExecuteAction, logger, interactionController.OutgoingSignalConnector);
    };

            Func<AsyncCallback, IAsyncResult> innerBeginAction = (internalCallback) =>
            {
                return beginNestedAsyncSignalAction(null, internalCallback);
            };

            InternalStartNestedAsyncSignal(parentSignal, asyncExecuteAction, initNestedAsyncSignalAction, innerBeginAction, nestedSignalCallbackAction, finishNestedAsyncSignalAction, afterNestedAsyncSignalAction, logger, interactionController, automaticalEndSignalProcessingOnlyForErrors);
        }

        /// <summary>
        /// Same as the independent overload above, for action signal types without an intermediate
        /// result.
        /// </summary>
        public void StartNestedIndependentAsyncSignal<TParent>
            (ActionSignalType<TParent> signalType,
            ISignal parentSignal,
            DtmLogger logger,
            IInteractionController interactionController,
            InitNestedAsyncSignalAction initNestedAsyncSignalAction,
            BeginNestedAsyncSignalAction beginNestedAsyncSignalAction,
            NestedSignalCallbackAction nestedSignalCallbackAction,
            FinishNestedAsyncSignalAction finishNestedAsyncSignalAction = null,
            AfterNestedAsyncSignalAction afterNestedAsyncSignalAction = null,
            bool automaticalEndSignalProcessingOnlyForErrors = false)
        {
            Action<Action<ISignal>, Action<Exception>> asyncExecuteAction = (signalAction, cannotExecuteAction) =>
    {
        SignalExecutionExtension.AsyncExecute(signalType, signalAction, cannotExecuteAction, logger, interactionController.OutgoingSignalConnector);
    };

            Func<AsyncCallback, IAsyncResult> innerBeginAction = (internalCallback) =>
            {
                return beginNestedAsyncSignalAction(null, internalCallback);
            };

            InternalStartNestedAsyncSignal(parentSignal, asyncExecuteAction, initNestedAsyncSignalAction, innerBeginAction, nestedSignalCallbackAction, finishNestedAsyncSignalAction, afterNestedAsyncSignalAction, logger, interactionController, automaticalEndSignalProcessingOnlyForErrors);
        }

        /// <summary>
        /// Dependent variant: the child runs with the parent's DeviceRoleContainer, and the
        /// parent's progress callback is passed to the nested begin call.
        /// </summary>
        public void StartNestedAsyncSignal<TParent, TIntermediateResult>
            (ActionSignalType<TParent, TIntermediateResult> signalType,
            ISignal parentSignal,
            DtmLogger logger,
            IInteractionController interactionController,
            InitNestedAsyncSignalAction initNestedAsyncSignalAction,
            BeginNestedAsyncSignalAction<TIntermediateResult> beginNestedAsyncSignalAction,
            NestedSignalCallbackAction nestedSignalCallbackAction,
            FinishNestedAsyncSignalAction finishNestedAsyncSignalAction = null,
            AfterNestedAsyncSignalAction afterNestedAsyncSignalAction = null,
            bool automaticalEndSignalProcessingOnlyForErrors = false)
        {
            Action<Action<ISignal>, Action<Exception>> asyncExecuteAction = (signalAction, cannotExecuteAction) =>
                {
                    SignalExecutionExtension.AsyncExecute(signalType, signalAction, cannotExecuteAction, logger, interactionController.OutgoingSignalConnector, parentSignal.DeviceRoleContainer);
                };

            Func<AsyncCallback, IAsyncResult> innerBeginAction = (internalCallback) =>
            {
                // The double cast through object requires the parent's Progress to be an
                // OperationProgress<TIntermediateResult>; any other runtime type throws
                // InvalidCastException when the begin action runs.
                return beginNestedAsyncSignalAction(((OperationProgress<TIntermediateResult>)(object)parentSignal.Progress).ProgressCallback, internalCallback);
            };

            InternalStartNestedAsyncSignal(parentSignal, asyncExecuteAction, initNestedAsyncSignalAction, innerBeginAction, nestedSignalCallbackAction, finishNestedAsyncSignalAction, afterNestedAsyncSignalAction, logger, interactionController, automaticalEndSignalProcessingOnlyForErrors);
        }

        /// <summary>
        /// Same as the dependent overload above, without an intermediate result; the parent's
        /// progress callback is passed through without a cast.
        /// </summary>
        public void StartNestedAsyncSignal<TParent>
            (ActionSignalType<TParent> signalType,
            ISignal parentSignal,
            DtmLogger logger,
            IInteractionController interactionController,
            InitNestedAsyncSignalAction initNestedAsyncSignalAction,
            BeginNestedAsyncSignalAction beginNestedAsyncSignalAction,
            NestedSignalCallbackAction nestedSignalCallbackAction,
            FinishNestedAsyncSignalAction finishNestedAsyncSignalAction = null,
            AfterNestedAsyncSignalAction afterNestedAsyncSignalAction = null,
            bool automaticalEndSignalProcessingOnlyForErrors = false)
        {
            Action<Action<ISignal>, Action<Exception>> asyncExecuteAction = (signalAction, cannotExecuteAction) =>
                {
                    SignalExecutionExtension.AsyncExecute(signalType, signalAction, cannotExecuteAction, logger, interactionController.OutgoingSignalConnector, parentSignal.DeviceRoleContainer);
                };

            Func<AsyncCallback, IAsyncResult> innerBeginAction = (internalCallback) =>
            {
                // This progress callback is captured when the begin action runs, not when the
                // overload is called.
                return beginNestedAsyncSignalAction(parentSignal.Progress.ProgressCallback, internalCallback);
            };

            InternalStartNestedAsyncSignal(parentSignal, asyncExecuteAction, initNestedAsyncSignalAction, innerBeginAction, nestedSignalCallbackAction, finishNestedAsyncSignalAction, afterNestedAsyncSignalAction, logger, interactionController, automaticalEndSignalProcessingOnlyForErrors);
        }

        /// <summary>
        /// Runs the init action, then asks asyncExecuteAction to execute the child signal. In the
        /// signal action, it waits for the parent to begin, calls the nested begin and registers
        /// the returned handle. Completion, whether from the nested callback or from any failure
        /// path, goes through finishWithError, which sets the parent result and normally ends the
        /// parent.
        /// </summary>
        private void InternalStartNestedAsyncSignal(
            ISignal parentSignal,
            Action<Action<ISignal>, Action<Exception>> asyncExecuteAction,
            InitNestedAsyncSignalAction initNestedAsyncSignalAction,
            Func<AsyncCallback, IAsyncResult> beginNestedAsyncSignalAction,
            NestedSignalCallbackAction nestedSignalCallbackAction,
            FinishNestedAsyncSignalAction finishNestedAsyncSignalAction,
            AfterNestedAsyncSignalAction afterNestedAsyncSignalAction,
            DtmLogger logger,
            IInteractionController interactionController,
            bool automaticalEndSignalProcessingOnlyForErrors)
        {
            if (beginNestedAsyncSignalAction == null)
            {
                throw new ArgumentNullException(nameof(beginNestedAsyncSignalAction));
            }

            if (nestedSignalCallbackAction == null)
            {
                throw new ArgumentNullException(nameof(nestedSignalCallbackAction));
            }

            // Assigned inside the signal action before the nested begin call, so the callback
            // closure sees the executing signal whenever the nested operation completes.
            ISignal runningSignal = null;
            // Pairs the handle returned by the begin call with the one delivered to the callback,
            // and lets that callback run at most once.
            AsyncCallbackSynchronizer callbackSynchronizer = new AsyncCallbackSynchronizer();

            // Shared finish path for both success (null) and error. A finish action, if given,
            // decides the parent result; otherwise only an error is stored. After that the parent
            // is ended, and the after action runs last.
            Action<Exception> finishWithError = (ex) =>
            {
                if (finishNestedAsyncSignalAction != null)
                {
                    finishNestedAsyncSignalAction(ex);
                }
                else if (ex != null)
                {
                    parentSignal.SetExecutionResult(ex);
                }
                bool endSignalProcessing = true;
                // With the flag set, a successful finish leaves the parent running for the caller
                // to end. For example, if the callback succeeds and there is no finish action, no
                // exception is stored, so EndProcessSignal is skipped and the caller must call it
                // later.
                if (automaticalEndSignalProcessingOnlyForErrors && !parentSignal.HasException())
                {
                    endSignalProcessing = false;
                }
                if (endSignalProcessing)
                {
                    // If EndProcessSignal throws (for example because the parent was already ended
                    // and removed), the after action does not run and the exception propagates to
                    // whoever called finishWithError.
                    EndProcessSignal(parentSignal.Identifier);
                }
                if (afterNestedAsyncSignalAction != null)
                {
                    afterNestedAsyncSignalAction();
                }
            };

            // The nested completion is routed through AsyncExecuteCallback on the incoming
            // connector, so the parent's callback code runs as its own internal signal rather than
            // directly on the completing thread.
            AsyncCallback internalCallback = (asyncResult) =>
            {
                SignalExecutionExtension.AsyncExecuteCallback(Signals.InternalSignal.Core.AsyncCallbackToCommonComponent, runningSignal, () =>
                {
                    // Only the first callback carrying the expected handle is processed; a
                    // different handle or a repeated callback raises FdtInvalidReferenceException
                    // instead.
                    if (callbackSynchronizer.TrySetCallbackProcessed(asyncResult))
                    {
                        Exception error = null;
                        try
                        {
                            // Exceptions from the callback are captured rather than rethrown, so
                            // finishWithError still runs and the parent still ends with that error
                            // as its result.
                            nestedSignalCallbackAction(asyncResult);
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }
                        finally
                        {
                            finishWithError(error);
                        }
                    }
                    else
                    {
                        throw ExceptionFactory.FdtInvalidReferenceException(this, logger, "Invalid asyncResult object was found. This object should be the same as received from Begin call. The callback can be started only once.");
                    }
                }, logger, interactionController.IncomingSignalConnector);
            };

            try
            {
                if (initNestedAsyncSignalAction != null)
                {
                    initNestedAsyncSignalAction();
                }

                // The signal action may run after this call has returned, so every failure inside
                // it must be handled there and funnelled into finishWithError.
                asyncExecuteAction((signal) =>
                {
                    try
                    {
                        runningSignal = signal;
                        // Blocks until the parent has begun, which happens no later than the
                        // TryBeginProcessSignal call after asyncExecuteAction returns. This
                        // guarantees the nested operation never starts before the parent's
                        // execution has been started.
                        WaitForSingalProcessingBegin(parentSignal.Identifier);

                        IAsyncResult nestedOperation = beginNestedAsyncSignalAction(internalCallback);

                        // A null handle could never be matched by the callback synchronizer or
                        // cancelled, so it is treated as a failed begin.
                        if (nestedOperation == null)
                        {
                            throw ExceptionFactory.FdtInvalidReferenceException(this, logger, "The returned for {0} call handle is null.", signal.FullName);
                        }

                        RegisterActiveNestedOperation(parentSignal, nestedOperation);
                        callbackSynchronizer.SetBeginCallCompleted(nestedOperation);
                    }
                    catch (Exception ex)
                    {
                        // Releases the synchronizer with no handle so it is not left waiting for
                        // one, then finishes the parent with the begin error.
                        callbackSynchronizer.SetBeginCallCompleted(null);
                        finishWithError(ex);
                    }
                },
                (unhandledException) =>
                {
                    // The parent must have begun before finishWithError can end it, because
                    // EndProcessSignal rejects a signal whose begin was never called.
                    // TryBeginProcessSignal is harmless if the begin already happened.
                    TryBeginProcessSignal(parentSignal.Identifier);
                    finishWithError(unhandledException);
                });
                // Begins the parent once the child signal has been handed off. This is what
                // releases the wait in the signal action.
                TryBeginProcessSignal(parentSignal.Identifier);
            }
            catch (Exception ex)
            {
                // Covers failures in the init action or in asyncExecuteAction itself: the parent
                // is begun first so the end in finishWithError is allowed.
                TryBeginProcessSignal(parentSignal.Identifier);
                finishWithError(ex);
            }
        }

        /// <summary>
        /// Lookup that throws ArgumentException when the id is not running, for example after
        /// EndProcessSignal has removed it.
        /// </summary>
        private ProcessingSignalContainer GetProcessingSignalContainer(object signalProcessingId)
        {
            ProcessingSignalContainer processingSignalContainer;
            lock (_RunningSignals)
            {
                if (_RunningSignals.TryGetValue(signalProcessingId, out processingSignalContainer) == false)
                {
                    var ex = ExceptionFactory.ArgumentException(this, _Logger, "signalProcessingId", "{0}: Invalid signal processing identifier found. No running signal found. Signal identifier: {1}", _Name, signalProcessingId);
                    throw ex;
                }
            }
            return processingSignalContainer;
        }

        /// <summary>
        /// Non-throwing lookup; the out value is null when the id is not running.
        /// </summary>
        private bool TryGetProcessingSignalContainer(object signalProcessingId, out ProcessingSignalContainer processingSignalContainer)
        {
            bool signalFound = false;
            processingSignalContainer = null;

            lock (_RunningSignals)
            {
                if (_RunningSignals.TryGetValue(signalProcessingId, out processingSignalContainer))
                {
                    signalFound = true;
                }
            }

            return signalFound;
        }

        /// <summary>
        /// Validation and the container read happen under the lock, while StartSignalExecution runs
        /// outside it unless the caller already holds the lock, as TryBeginProcessSignal does.
        /// Validation errors are stored as the signal's execution result before being thrown.
        /// </summary>
        private void BeginProcessSignal(object signalProcessingId, bool performCheck)
        {
            ProcessingSignalContainer processingSignalContainer;
            SignalExecutionContainer executionContainer;
            lock (_RunningSignals)
            {
                processingSignalContainer = GetProcessingSignalContainer(signalProcessingId);

                // performCheck is false only for calls made by StartSignalProcessing itself, so
                // user code cannot begin a synchronous signal a second time.
                if (processingSignalContainer.Synchronous && performCheck)
                {
                    var exception = ExceptionFactory.InvalidOperationException(this, _Logger, "{0}: Invalid signal processing of synchronous signal. Begin and End methods are called automatically and should not be called additionally. Signal identifier: {1}, Signal name: {2}", _Name, signalProcessingId, processingSignalContainer.SignalExecutionContainer.Signal.FullName);
                    processingSignalContainer.SignalExecutionContainer.Signal.SetExecutionResult(exception);

                    throw exception;
                }

                if (processingSignalContainer.EndExecuted)
                {
                    var exception = ExceptionFactory.InvalidOperationException(this, _Logger, "{0}: Invalid signal processing. End method was already called before. Signal identifier: {1}, Signal name: {2}", _Name, signalProcessingId, processingSignalContainer.SignalExecutionContainer.Signal.FullName);
                    processingSignalContainer.SignalExecutionContainer.Signal.SetExecutionResult(exception);
                    throw exception;
                }

                executionContainer = processingSignalContainer.SignalExecutionContainer;
            }

            _Logger.LogVerbose(this, "{0}: BeginProcessSignal is called for signal. Signal identifier: {1}, Signal name: {2}", _Name, executionContainer.Signal.Identifier, executionContainer.Signal.FullName);
            executionContainer.StartSignalExecution(executionContainer.Signal);
            // Marked only after StartSignalExecution returns, so if that call throws,
            // BeginExecuted stays false.
            processingSignalContainer.SetBeginExecuted();
        }

        /// <summary>
        /// Validates the call, marks the container as ended and removes it, all under one lock,
        /// then calls FinishSignalExecution outside the lock. After this,
        /// TryGetProcessingSignalContainer no longer finds the id, and the id can be reused by a
        /// new start.
        /// </summary>
        private void EndProcessSignal(object signalProcessingId, bool performCheck)
        {
            SignalExecutionContainer executionContainer;

            lock (_RunningSignals)
            {
                ProcessingSignalContainer processingSignalContainer = GetProcessingSignalContainer(signalProcessingId);

                if (processingSignalContainer.Synchronous && performCheck)
                {
                    var exception = ExceptionFactory.InvalidOperationException(this, _Logger, "{0}: Invalid signal processing. Begin and End methods are called automatically and should not be called additionally. Signal identifier: {1}, Signal name: {2}", _Name, signalProcessingId, processingSignalContainer.SignalExecutionContainer.Signal.FullName);
                    processingSignalContainer.SignalExecutionContainer.Signal.SetExecutionResult(exception);
                    throw exception;
                }

                // End requires a prior begin, so callers that may fail early must begin the signal
                // first, as the catch blocks in StartSignalProcessing and
                // InternalStartNestedAsyncSignal do.
                if (processingSignalContainer.BeginExecuted == false)
                {
                    var exception = ExceptionFactory.InvalidOperationException(this, _Logger, "{0}: Invalid signal processing. Begin method was not called. Signal identifier: {1}, Signal name: {2}", _Name, signalProcessingId, processingSignalContainer.SignalExecutionContainer.Signal.FullName);
                    processingSignalContainer.SignalExecutionContainer.Signal.SetExecutionResult(exception);
                    throw exception;
                }

                if (processingSignalContainer.EndExecuted)
                {
                    var exception = ExceptionFactory.InvalidOperationException(this, _Logger, "{0}: Invalid signal processing. End method was already called before. Signal identifier: {1}, Signal name: {2}", _Name, signalProcessingId, processingSignalContainer.SignalExecutionContainer.Signal.FullName);
                    processingSignalContainer.SignalExecutionContainer.Signal.SetExecutionResult(exception);
                    throw exception;
                }

                processingSignalContainer.SetEndExecuted();
                executionContainer = processingSignalContainer.SignalExecutionContainer;
                // Because the entry is removed here, a second End call fails with
                // ArgumentException from GetProcessingSignalContainer rather than with the
                // "already called" message above.
                _RunningSignals.Remove(signalProcessingId);
            }

            _Logger.LogVerbose(this, "{0}: EndProcessSignal is called for signal. Signal identifier: {1}, Signal name: {2}", _Name, executionContainer.Signal.Identifier, executionContainer.Signal.FullName);
            executionContainer.FinishSignalExecution(executionContainer.Signal);
        }

        /// <summary>
        /// Chooses the action, records the container, then runs the action. The exact signal type
        /// wins over its parent interface: a type registered both ways uses its own action.
        /// </summary>
        private void StartSignalProcessing(object signalProcessingId, SignalExecutionContainer container, bool synchronous)
        {
            Action<ISignal> processorAction;
            if (_SignalProcessingActions.ContainsKey(container.Signal.Type))
            {
                processorAction = _SignalProcessingActions[container.Signal.Type];
            }
            else if (_SignalGroupProcessingActions.ContainsKey(container.Signal.Type.ParentInterface))
            {
                processorAction = _SignalGroupProcessingActions[container.Signal.Type.ParentInterface];
            }
            else
            {
                // Unsupported signals throw before any entry is added, so no begin or end is
                // attempted for them.
                string message = "Signal processing is not supported for this signal: {0}.";
                message = String.Format(CultureInfo.InvariantCulture, message, container.Signal.FullName);
                _Logger.LogError(this, "{0}: " + message, _Name);
                throw new SignalNotSupportedException(message);
            }

            ProcessingSignalContainer processingSignalContainer = new ProcessingSignalContainer(synchronous, container);
            lock (_RunningSignals)
            {
                // Dictionary.Add throws ArgumentException if the id is already running. This
                // happens outside the try block, so that exception reaches the caller without an
                // execution result being set on the signal.
                _RunningSignals.Add(signalProcessingId, processingSignalContainer);
            }

            try
            {
                // Synchronous signals are begun and ended around the action automatically;
                // asynchronous ones stay in _RunningSignals after the action returns until someone
                // ends them.
                if (synchronous)
                {
                    BeginProcessSignal(signalProcessingId, false);
                }

                processorAction(container.Signal);

                if (synchronous)
                {
                    EndProcessSignal(signalProcessingId, false);
                }

                // An asynchronous action must at least call BeginProcessSignal before returning.
                // Otherwise the resulting exception is handled by one of the catch blocks below.
                if (processingSignalContainer.BeginExecuted == false)
                {
                    var exception = ExceptionFactory.InvalidOperationException(this, _Logger, "{0}: The BeginProcessSignal method shall be called during asynchronous signal processing. Signal identifier: {1}, Signal name: {2}", _Name, signalProcessingId, processingSignalContainer.SignalExecutionContainer.Signal.FullName);
                    throw exception;
                }
            }
            catch (FdtException ex)
            {
                // Begins the signal if needed so that the following EndProcessSignal is allowed;
                // the begin check is skipped for the same reason.
                if (processingSignalContainer.BeginExecuted == false)
                {
                    BeginProcessSignal(signalProcessingId, false);
                }

                _Logger.LogError(this, ex, "{0}: Error during signal processing. Signal identifier: {1}, Signal name: {2}", _Name, container.Signal.Identifier, container.Signal.FullName);
                // Fdt exceptions are stored as the signal's result unchanged.
                container.Signal.SetExecutionResult(ex);

                // Ends the signal if the action failed before ending it. If the action ended it
                // and then threw, this is skipped and the entry is already gone.
                if (processingSignalContainer.EndExecuted == false)
                {
                    EndProcessSignal(signalProcessingId, false);
                }
            }
            catch (Exception ex)
            {
                if (processingSignalContainer.BeginExecuted == false)
                {
                    BeginProcessSignal(signalProcessingId, false);
                }

                _Logger.LogError(this, ex, "{0}: Error during signal processing. Signal identifier: {1}, Signal name: {2}", _Name, container.Signal.Identifier, container.Signal.FullName);
                // Internal and custom-code signals keep the raw exception. Every other signal gets
                // it wrapped in FdtOperationFailedException naming the failed call.
                if (container.Signal.Type.IsInternal() || container.Signal.Type.IsCustomCode())
                {
                    container.Signal.SetExecutionResult(ex);
                }
                else
                {
                    container.Signal.SetExecutionResult(ExceptionFactory.FdtOperationFailedException(ex, "The {0} call failed.", container.Signal.FullName));
                }

                if (processingSignalContainer.EndExecuted == false)
                {
                    EndProcessSignal(signalProcessingId, false);
                }
            }
        }
    }
}
