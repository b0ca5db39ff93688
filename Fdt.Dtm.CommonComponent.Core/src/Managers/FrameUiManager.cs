/*
 * Bridges custom-code frame UI signals to the frame application's IFrameUi: the constructor
 * registers one handler per signal with a SignalProcessor, and Execute routes each incoming signal
 * to it. Opening and closing a DTM UI run as nested asynchronous FDT signals with separate
 * validate, begin and end steps, while message boxes, progress display and progress updates run
 * synchronously as outgoing FDT signals through ExecutionEngine.OutgoingSignalConnector. Progress
 * UIs from the frame are wrapped in ProgressUiSignalAdapter objects that are kept in a lazily
 * created, locked list so Release can dispose any left open. SetFrameInterface and the
 * ExecutionEngine property must be set before signals arrive, because every handler reads
 * _FrameInterface.FrameUi and the engine directly.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Fdt.Datatypes;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Core.Managers.FunctionManagement;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.Functions;
using Fdt.Frame.Ui;
using CustomFrameUi = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.IFrameUi;
using CustomProgressUi = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.IProgressUi;
using Signal_FdtFrameUi = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.IFrameUi;
using Signal_FdtProgressUi = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.IProgressUi;
using Frame = Fdt.Frame;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    using System.Windows;

    /// <summary>
    /// Implements ISignalConnector so an execution engine can hand it frame UI signals; subclasses
    /// can override the async classification and the UI function and invoke id checks.
    /// </summary>
    internal class FrameUiManager : ISignalConnector
    {
        #region Variables

        /// <summary>
        /// Shared with the signal processor and every progress adapter created here, so all their
        /// logging goes through one logger.
        /// </summary>
        protected readonly DtmLogger Logger;

        /// <summary>
        /// Owns the map from signal type to handler; it is filled once in the constructor and never
        /// changed afterwards.
        /// </summary>
        protected readonly SignalProcessor SignalProcessor;

        /// <summary>
        /// Handed unchanged to each ProgressUiSignalAdapter; this class does not use it otherwise.
        /// </summary>
        protected readonly InteractionController<InteractionControllerState> InteractionController;

        /// <summary>
        /// Null until SetFrameInterface is called and again after Release; handlers dereference it
        /// without a null check.
        /// </summary>
        private Frame.IFrame _FrameInterface;

        /// <summary>
        /// Stays null until the first ShowProgress signal creates it. Every access to its contents
        /// is made under a lock on the list object itself.
        /// </summary>
        private List<ProgressUiSignalAdapter> _ProgressUiSignalAdapters;

        #endregion


        #region Constructor

        /// <summary>
        /// Both arguments are required; a null one throws ArgumentNullException before any field is
        /// assigned.
        /// </summary>
        public FrameUiManager(DtmLogger logger, InteractionController<InteractionControllerState> interactionController)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (interactionController == null)
            {
                throw new ArgumentNullException("interactionController");
            }

            Logger = logger;
            SignalProcessor = new SignalProcessor(Logger, "FunctionManager");
            InteractionController = interactionController;

            // The adapter list is created lazily in ProcessShowProgressCall, so a manager that
            // never shows progress allocates no list.
            _ProgressUiSignalAdapters = null;

            // Registration has to finish inside the constructor, because Execute can be called as
            // soon as the object exists and an unregistered signal would have no handler.
            ConfigureSignalProcessing();

            Logger.LogVerbose(this, "FrameUiManager created.");
        }

        #endregion


        #region ISignalConnector

        /// <summary>
        /// Picks the processing mode from the signal type: the three Begin*DtmUi signals use the
        /// asynchronous path and every other signal is processed synchronously on the calling
        /// thread. Both paths are keyed by the signal's identifier.
        /// </summary>
        public void Execute(SignalExecutionContainer signalExecutionContainer)
        {
            if (signalExecutionContainer == null)
            {
                throw new ArgumentNullException("signalExecutionContainer");
            }

            // The check is virtual, so a subclass that changes it also changes which path a signal
            // takes here.
            if (IsAsynchronousSignal(signalExecutionContainer.Signal.Type))
            {
                SignalProcessor.StartAsynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier,
                                                                  signalExecutionContainer,
                                                                  false);
            }
            else
            {
                SignalProcessor.StartSynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier,
                                                                 signalExecutionContainer);
            }
        }

        #endregion


        #region ExecutionEngine connection

        /// <summary>
        /// Passed to each nested async signal, and its OutgoingSignalConnector is used by every
        /// synchronous handler, so it must be set before the first signal is processed.
        /// </summary>
        public IInteractionController ExecutionEngine
        {
            get;
            set;
        }

        public OutgoingEventInvoker OutgoingEventInvoker
        {
            get;
            set;
        }

        /// <summary>
        /// Not called here; it is copied into each progress adapter when that adapter is created,
        /// so changing it later does not affect adapters that already exist.
        /// </summary>
        public Action ThrowIfCalledOnGuiThread
        {
            get;
            set;
        }

        #endregion


        #region Release

        /// <summary>
        /// Disposes all tracked progress adapters and detaches the frame, so SetFrameInterface can
        /// be called again. Calling it twice is harmless, because the list and frame fields are
        /// null after the first call.
        /// </summary>
        public void Release()
        {
            if (_ProgressUiSignalAdapters != null)
            {
                // Disposal runs over a snapshot made with ToArray. If an adapter's disposal
                // invokes its OnDisposed callback, that callback removes it from this same list
                // under the same lock; Monitor locks are reentrant, so the nested lock on this
                // thread does not block, and the snapshot keeps the loop from enumerating a list
                // that is being changed.
                lock (_ProgressUiSignalAdapters)
                {
                    foreach (ProgressUiSignalAdapter signalAdapter in _ProgressUiSignalAdapters.ToArray())
                    {
                        signalAdapter.Dispose();
                    }
                }

                // With the field cleared, the next ShowProgress builds a new list rather than
                // reusing the one that was just emptied.
                _ProgressUiSignalAdapters = null;
            }

            _FrameInterface = null;
            Logger.LogVerbose(this, "FrameUiManager released.");
        }

        #endregion


        #region SetFrameInterface

        /// <summary>
        /// Write-once setter: a null argument throws, and a second call while a frame is already
        /// set throws InvalidOperationException; only Release clears it again.
        /// </summary>
        public void SetFrameInterface(Frame.IFrame frameInterface)
        {
            if (frameInterface == null)
            {
                throw ExceptionFactory.ArgumentNullException(this, Logger, "frameInterface");
            }

            if (_FrameInterface != null)
            {
                throw ExceptionFactory.InvalidOperationException(this,
                                                                 Logger,
                                                                 "FrameInterface is already set.");
            }

            _FrameInterface = frameInterface;
        }

        #endregion

        #region Signal checks

        /// <summary>
        /// Only BeginOpenDtmUi, BeginOpenDtmUiModal and BeginCloseDtmUi count as asynchronous;
        /// these are exactly the three handlers that use StartNestedAsyncSignal.
        /// </summary>
        protected virtual bool IsAsynchronousSignal(ISignalType signalType)
        {
            return signalType == CustomFrameUi.BeginOpenDtmUi ||
                   signalType == CustomFrameUi.BeginOpenDtmUiModal ||
                   signalType == CustomFrameUi.BeginCloseDtmUi;
        }

        /// <summary>
        /// Empty by default. Called in the validation step of both open handlers before the frame's
        /// Begin method runs, so an exception thrown by an override stops the open before the frame
        /// is called.
        /// </summary>
        protected virtual void CheckUiFunction(UiFunction function)
        {
        }

        /// <summary>
        /// Empty by default. Called in the validation step of the close handler with the invoke id
        /// of the UI to close, before BeginCloseDtmUi is called on the frame.
        /// </summary>
        protected virtual void CheckRunningFunction(InvokeId invokeId)
        {
        }

        #endregion


        #region CheckParameters

        /// <summary>
        /// Used first in every End step: a null IAsyncResult throws FdtInvalidReferenceException
        /// before the frame's End method is called with it.
        /// </summary>
        protected void CheckParameters(IAsyncResult checkingAsyncResult)
        {
            if (checkingAsyncResult == null)
            {
                throw ExceptionFactory.FdtInvalidReferenceException(this, Logger, "IAsyncResult object is invalid.");
            }
        }

        #endregion


        #region Signal configuration

        /// <summary>
        /// Eleven registrations: nine frame UI signals and two progress UI signals. The progress UI
        /// signals act on frame progress objects that were returned earlier by ShowProgress.
        /// </summary>
        private void ConfigureSignalProcessing()
        {
            SignalProcessor.RegisterProcessingAction(CustomFrameUi.BeginOpenDtmUi, ProcessBeginOpenDtmUiCall);
            SignalProcessor.RegisterProcessingAction(CustomFrameUi.BeginOpenDtmUiModal, ProcessBeginOpenDtmUiModalCall);
            SignalProcessor.RegisterProcessingAction(CustomFrameUi.BeginCloseDtmUi, ProcessBeginCloseDtmUiCall);
            SignalProcessor.RegisterProcessingAction(CustomFrameUi.ShowMessageBox1, ProcessShowMessageBox1Call);
            SignalProcessor.RegisterProcessingAction(CustomFrameUi.ShowMessageBox2, ProcessShowMessageBox2Call);
            SignalProcessor.RegisterProcessingAction(CustomFrameUi.ShowMessageBox3, ProcessShowMessageBox3Call);
            SignalProcessor.RegisterProcessingAction(CustomFrameUi.ShowMessageBox4, ProcessShowMessageBox4Call);
            SignalProcessor.RegisterProcessingAction(CustomFrameUi.ShowMessageBox5, ProcessShowMessageBox5Call);
            SignalProcessor.RegisterProcessingAction(CustomFrameUi.ShowProgress, ProcessShowProgressCall);

            SignalProcessor.RegisterProcessingAction(CustomProgressUi.Dispose, ProcessProgressUiDisposeCall);
            SignalProcessor.RegisterProcessingAction(CustomProgressUi.UpdateProgress, ProcessProgressUiUpdateProgressCall);
        }

        /// <summary>
        /// Opens a non-modal DTM UI as a nested async signal. FrameUi and the function are read
        /// when processing starts, and all three lambdas use these captured values rather than
        /// reading the field again.
        /// </summary>
        private void ProcessBeginOpenDtmUiCall(ISignal processingSignal)
        {
            Signal<CustomFrameUi.BeginOpenDtmUiParameters, VoidSignalResult> signal = CustomFrameUi.BeginOpenDtmUi.Cast(processingSignal);
            IFrameUi frameUiInterface = _FrameInterface.FrameUi;
            UiFunction function = signal.Parameters.Function;

            SignalProcessor.StartNestedAsyncSignal<Signal_FdtFrameUi>(Signal_FdtFrameUi.BeginOpenDtmUi,
                                                                      signal,
                                                                      Logger,
                                                                      ExecutionEngine,
                () =>
                {
                    // The availability check sits in the validation lambda rather than before
                    // StartNestedAsyncSignal, so the failure is raised inside the nested signal's
                    // own processing.
                    if (frameUiInterface == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this,
                                                                           Logger,
                                                                           "The FrameUi interface is currently not available.");
                    }

                    CheckUiFunction(function);
                },
                (progressCallback, asyncCallback) =>
                {
                    // The frame is given the processor's asyncCallback so that completion runs the
                    // End lambda; no state object is passed, and progressCallback is not used.
                    return frameUiInterface.BeginOpenDtmUi(function, asyncCallback, null);
                },
                asyncResult =>
                {
                    CheckParameters(asyncResult);
                    frameUiInterface.EndOpenDtmUi(asyncResult);
                    // The void result completes the custom signal only after EndOpenDtmUi has
                    // returned without throwing.
                    signal.SetExecutionResult(VoidSignalResult.Value);
                });
        }

        /// <summary>
        /// Same three-step pattern as the non-modal open, except that the End step returns the
        /// frame's FunctionResult as the signal's result.
        /// </summary>
        private void ProcessBeginOpenDtmUiModalCall(ISignal processingSignal)
        {
            Signal<CustomFrameUi.BeginOpenDtmUiModalParameters, FunctionResult> signal = CustomFrameUi.BeginOpenDtmUiModal.Cast(processingSignal);
            IFrameUi frameUiInterface = _FrameInterface.FrameUi;
            UiFunction function = signal.Parameters.Function;

            SignalProcessor.StartNestedAsyncSignal<Signal_FdtFrameUi>(Signal_FdtFrameUi.BeginOpenDtmUiModal,
                                                                      signal,
                                                                      Logger,
                                                                      ExecutionEngine,
                () =>
                {
                    if (frameUiInterface == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this,
                                                                           Logger,
                                                                           "The FrameUi interface is currently not available.");
                    }

                    CheckUiFunction(function);
                },
                (progressCallback, asyncCallback) =>
                {
                    return frameUiInterface.BeginOpenDtmUiModal(function, asyncCallback, null);
                },
                asyncResult =>
                {
                    CheckParameters(asyncResult);
                    // EndOpenDtmUiModal returns the FunctionResult reported by the frame, and it
                    // becomes the custom signal's result unchanged.
                    FunctionResult functionResult = frameUiInterface.EndOpenDtmUiModal(asyncResult);
                    signal.SetExecutionResult(functionResult);
                });
        }

        /// <summary>
        /// Closes a DTM UI by its invoke id through a nested async signal; validation calls
        /// CheckRunningFunction instead of CheckUiFunction.
        /// </summary>
        private void ProcessBeginCloseDtmUiCall(ISignal processingSignal)
        {
            Signal<CustomFrameUi.BeginCloseDtmUiParameters, VoidSignalResult> signal = CustomFrameUi.BeginCloseDtmUi.Cast(processingSignal);
            IFrameUi frameUiInterface = _FrameInterface.FrameUi;
            InvokeId invokeId = signal.Parameters.InvokeId;

            SignalProcessor.StartNestedAsyncSignal<Signal_FdtFrameUi>(Signal_FdtFrameUi.BeginCloseDtmUi,
                                                                      signal,
                                                                      Logger,
                                                                      ExecutionEngine,
                () =>
                {
                    if (frameUiInterface == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this,
                                                                           Logger,
                                                                           "The FrameUi interface is currently not available.");
                    }

                    CheckRunningFunction(invokeId);
                },
                (progressCallback, asyncCallback) =>
                {
                    return frameUiInterface.BeginCloseDtmUi(invokeId, asyncCallback, null);
                },
                asyncResult =>
                {
                    CheckParameters(asyncResult);
                    frameUiInterface.EndCloseDtmUi(asyncResult);
                    signal.SetExecutionResult(VoidSignalResult.Value);
                });
        }

        /// <summary>
        /// Synchronous message box with text only. Checks run in a fixed order, frame first and
        /// then text, and only null text is rejected, so an empty string is still shown.
        /// </summary>
        private void ProcessShowMessageBox1Call(ISignal processingSignal)
        {
            Signal<CustomFrameUi.ShowMessageBox1Parameters, MessageBoxResult> signal = CustomFrameUi.ShowMessageBox1.Cast(processingSignal);
            IFrameUi frameUiInterface = _FrameInterface.FrameUi;
            string messageBoxText = signal.Parameters.MessageBoxText;

            if (frameUiInterface == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this,
                                                                   Logger,
                                                                   "The FrameUi interface is currently not available.");
            }

            if (messageBoxText == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this,
                                                                   Logger,
                                                                   "The messageBoxText parameter is null.");
            }

            // Execute wraps the frame call as an outgoing FDT signal on the engine's connector and
            // returns the frame's MessageBoxResult, which becomes the custom signal's result.
            MessageBoxResult messageBoxResult =
                Signal_FdtFrameUi.ShowMessageBox.Execute(
                    () =>
                    {
                        return frameUiInterface.ShowMessageBox(messageBoxText);
                    }, Logger, ExecutionEngine.OutgoingSignalConnector);

            signal.SetExecutionResult(messageBoxResult);
        }

        /// <summary>
        /// Adds a caption to the text-only variant; text and caption are both null-checked, in that
        /// order, before the frame is called.
        /// </summary>
        private void ProcessShowMessageBox2Call(ISignal processingSignal)
        {
            Signal<CustomFrameUi.ShowMessageBox2Parameters, MessageBoxResult> signal = CustomFrameUi.ShowMessageBox2.Cast(processingSignal);
            IFrameUi frameUiInterface = _FrameInterface.FrameUi;
            string messageBoxText = signal.Parameters.MessageBoxText;
            string caption = signal.Parameters.Caption;

            if (frameUiInterface == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this,
                                                                   Logger,
                                                                   "The FrameUi interface is currently not available.");
            }

            if (messageBoxText == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this,
                                                                   Logger,
                                                                   "The messageBoxText parameter is null.");
            }

            if (caption == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this,
                                                                   Logger,
                                                                   "The caption parameter is null.");
            }

            MessageBoxResult messageBoxResult =
                Signal_FdtFrameUi.ShowMessageBox.Execute(
                    () =>
                    {
                        return frameUiInterface.ShowMessageBox(messageBoxText, caption);
                    }, Logger, ExecutionEngine.OutgoingSignalConnector);

            signal.SetExecutionResult(messageBoxResult);
        }

        /// <summary>
        /// Adds a MessageBoxButton choice; the enum value is passed to the frame without
        /// validation, and only the two strings are checked.
        /// </summary>
        private void ProcessShowMessageBox3Call(ISignal processingSignal)
        {
            Signal<CustomFrameUi.ShowMessageBox3Parameters, MessageBoxResult> signal = CustomFrameUi.ShowMessageBox3.Cast(processingSignal);
            IFrameUi frameUiInterface = _FrameInterface.FrameUi;
            string messageBoxText = signal.Parameters.MessageBoxText;
            string caption = signal.Parameters.Caption;
            MessageBoxButton button = signal.Parameters.Button;

            if (frameUiInterface == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this,
                                                                   Logger,
                                                                   "The FrameUi interface is currently not available.");
            }

            if (messageBoxText == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this,
                                                                   Logger,
                                                                   "The messageBoxText parameter is null.");
            }

            if (caption == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this,
                                                                   Logger,
                                                                   "The caption parameter is null.");
            }

            MessageBoxResult messageBoxResult =
                Signal_FdtFrameUi.ShowMessageBox.Execute(
                    () =>
                    {
                        return frameUiInterface.ShowMessageBox(messageBoxText, caption, button);
                    }, Logger, ExecutionEngine.OutgoingSignalConnector);

            signal.SetExecutionResult(messageBoxResult);
        }

        /// <summary>
        /// Adds a MessageBoxImage icon; as with the button, the icon is forwarded without any
        /// check.
        /// </summary>
        private void ProcessShowMessageBox4Call(ISignal processingSignal)
        {
            Signal<CustomFrameUi.ShowMessageBox4Parameters, MessageBoxResult> signal = CustomFrameUi.ShowMessageBox4.Cast(processingSignal);
            IFrameUi frameUiInterface = _FrameInterface.FrameUi;
            string messageBoxText = signal.Parameters.MessageBoxText;
            string caption = signal.Parameters.Caption;
            MessageBoxButton button = signal.Parameters.Button;
            MessageBoxImage icon = signal.Parameters.Icon;

            if (frameUiInterface == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this,
                                                                   Logger,
                                                                   "The FrameUi interface is currently not available.");
            }

            if (messageBoxText == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this,
                                                                   Logger,
                                                                   "The messageBoxText parameter is null.");
            }

            if (caption == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this,
                                                                   Logger,
                                                                   "The caption parameter is null.");
            }

            MessageBoxResult messageBoxResult =
                Signal_FdtFrameUi.ShowMessageBox.Execute(
                    () =>
                    {
                        return frameUiInterface.ShowMessageBox(messageBoxText, caption, button, icon);
                    }, Logger, ExecutionEngine.OutgoingSignalConnector);

            signal.SetExecutionResult(messageBoxResult);
        }

        /// <summary>
        /// The fullest overload, also passing a default MessageBoxResult. Only the text and caption
        /// are validated, and the other three values go straight to the frame.
        /// </summary>
        private void ProcessShowMessageBox5Call(ISignal processingSignal)
        {
            Signal<CustomFrameUi.ShowMessageBox5Parameters, MessageBoxResult> signal = CustomFrameUi.ShowMessageBox5.Cast(processingSignal);
            IFrameUi frameUiInterface = _FrameInterface.FrameUi;
            string messageBoxText = signal.Parameters.MessageBoxText;
            string caption = signal.Parameters.Caption;
            MessageBoxButton button = signal.Parameters.Button;
            MessageBoxImage icon = signal.Parameters.Icon;
            MessageBoxResult defaultResult = signal.Parameters.DefaultResult;

            if (frameUiInterface == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this,
                                                                   Logger,
                                                                   "The FrameUi interface is currently not available.");
            }

            if (messageBoxText == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this,
                                                                   Logger,
                                                                   "The messageBoxText parameter is null.");
            }

            if (caption == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this,
                                                                   Logger,
                                                                   "The caption parameter is null.");
            }

            MessageBoxResult messageBoxResult =
                Signal_FdtFrameUi.ShowMessageBox.Execute(
                    () =>
                    {
                        return frameUiInterface.ShowMessageBox(messageBoxText, caption, button, icon, defaultResult);
                    }, Logger, ExecutionEngine.OutgoingSignalConnector);

            signal.SetExecutionResult(messageBoxResult);
        }

        /// <summary>
        /// Shows frame progress and returns a ProgressUiSignalAdapter wrapping the frame's
        /// IProgressUi, not the frame object itself, so later dispose and update calls arrive here
        /// as progress UI signals.
        /// </summary>
        private void ProcessShowProgressCall(ISignal processingSignal)
        {
            Signal<CustomFrameUi.ShowProgressParameters, IProgressUi> signal = CustomFrameUi.ShowProgress.Cast(processingSignal);
            IFrameUi frameUiInterface = _FrameInterface.FrameUi;
            string progressMessage = signal.Parameters.Message;
            CancelEventHandler cancelCallback = signal.Parameters.CancelCallback;

            if (frameUiInterface == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this,
                                                                   Logger,
                                                                   "The FrameUi interface is currently not available.");
            }

            // Unlike the message boxes, this rejects an empty message as well as a null one.
            if (String.IsNullOrEmpty(progressMessage))
            {
                throw ExceptionFactory.FdtOperationFailedException(this,
                                                                   Logger,
                                                                   "The progress message for ShowProgress is missing.");
            }

            IProgressUi progressUi =
                Signal_FdtFrameUi.ShowProgress.Execute(
                    () =>
                    {
                        return frameUiInterface.ShowProgress(progressMessage, cancelCallback);
                    }, Logger, ExecutionEngine.OutgoingSignalConnector);

            // Lazy creation that is safe when two threads run this at once. CompareExchange
            // installs newAdapters only if the field is still null and returns the value it held
            // before: null if this thread won, in which case ?? picks newAdapters, or another
            // thread's list, which is then used and newAdapters is dropped.
            List<ProgressUiSignalAdapter> progressUiSignalAdapters = _ProgressUiSignalAdapters;
            if (progressUiSignalAdapters == null)
            {
                List<ProgressUiSignalAdapter> newAdapters = new List<ProgressUiSignalAdapter>();
                progressUiSignalAdapters = Interlocked.CompareExchange(ref _ProgressUiSignalAdapters, newAdapters, null) ?? newAdapters;
            }

            // The callback captures the local list rather than the field, so after Release nulls
            // the field, removal still targets the list this adapter was added to.
            Action<ProgressUiSignalAdapter> removeAdapterCallback = (signalAdapter) =>
            {
                lock (progressUiSignalAdapters)
                {
                    progressUiSignalAdapters.Remove(signalAdapter);
                }
            };

            // The adapter receives the removal callback and the current GUI-thread guard at
            // construction; the frame's original progressUi stays inside the adapter.
            ProgressUiSignalAdapter progressUiSignalAdapter = new ProgressUiSignalAdapter(Logger, InteractionController, progressUi)
                                                              {
                                                                  OnDisposed = removeAdapterCallback,
                                                                  ThrowIfCalledOnGuiThread = ThrowIfCalledOnGuiThread
                                                              };

            // Adding happens after the frame's ShowProgress has returned, so if that call throws,
            // nothing is tracked and no adapter is created.
            lock (progressUiSignalAdapters)
            {
                progressUiSignalAdapters.Add(progressUiSignalAdapter);
            }

            signal.SetExecutionResult(progressUiSignalAdapter);
        }

        /// <summary>
        /// Forwards disposal of the frame's original progress UI as an outgoing FDT signal. It
        /// relies on that object implementing IDisposable; the cast throws otherwise.
        /// </summary>
        private void ProcessProgressUiDisposeCall(ISignal processingSignal)
        {
            Signal<CustomProgressUi.DisposeParameters, VoidSignalResult> signal = CustomProgressUi.Dispose.Cast(processingSignal);
            IProgressUi progressUi = signal.Parameters.OriginalProgressUi;

            Signal_FdtProgressUi.Dispose.Execute(
                new Action(((IDisposable)progressUi).Dispose), Logger, ExecutionEngine.OutgoingSignalConnector);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Forwards a progress update to the frame's original progress UI. A null ProgressInfo is
        /// rejected before any outgoing signal is started.
        /// </summary>
        private void ProcessProgressUiUpdateProgressCall(ISignal processingSignal)
        {
            Signal<CustomProgressUi.UpdateProgressParameters, VoidSignalResult> signal = CustomProgressUi.UpdateProgress.Cast(processingSignal);
            IProgressUi progressUi = signal.Parameters.OriginalProgressUi;
            ProgressInfo progressInfo = signal.Parameters.ProgressInfo;

            if (progressInfo == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this,
                                                                   Logger,
                                                                   "The progressInfo parameter for UpdateProgress is missing.");
            }

            Signal_FdtProgressUi.UpdateProgress.Execute(
                () =>
                {
                    progressUi.UpdateProgress(progressInfo);
                }, Logger, ExecutionEngine.OutgoingSignalConnector);

            // The void result is set only after the outgoing UpdateProgress call has returned
            // without throwing.
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        #endregion
    }
}
