/*
 * Exposes the UI messaging interface to callers by turning each call into a signal and running it
 * through the signal-execution extensions, so callers never touch the custom code directly. The
 * begin, cancel and end calls and the message-type property become custom-code signals sent to the
 * interaction controller's incoming connector. The On* methods go the other way: they wrap frame
 * signals and fire them asynchronously into the execution engine's incoming connector. The Raise*
 * methods invoke this adapter's own events. All calls share the logger, and the end call and
 * property also use the thread-check delegate, which the owner has to assign after construction.
 */
using System;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.Managers;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt;
using Fdt.Frame.Storage;
using CustomCodeDtmUiMessaging = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging;
using FdtDtmUiMessaging = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.IDtmUiMessaging;

namespace Fdt.Dtm.CommonComponent.UserInterface.Container
{
    internal sealed class DtmUiMessagingSignalAdapter : IDtmUiMessaging
    {
        /// <summary>
        /// Shared by every signal this adapter starts, incoming and outgoing alike.
        /// </summary>
        private readonly DtmLogger _Logger;
        /// <summary>
        /// Used only by the outgoing On* methods; incoming calls use the interaction controller
        /// instead.
        /// </summary>
        private readonly GuiFunctionExecutionEngine _ExecutionEngine;
        private readonly InteractionController<InteractionControllerState> _InteractionController;

        /// <summary>
        /// All three dependencies are required, and each null argument throws ArgumentNullException
        /// under its own parameter name.
        /// </summary>
        public DtmUiMessagingSignalAdapter(DtmLogger logger, GuiFunctionExecutionEngine executionEngine, InteractionController<InteractionControllerState> interactionController)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (executionEngine == null)
            {
                throw new ArgumentNullException("executionEngine");
            }

            if (interactionController == null)
            {
                throw new ArgumentNullException("interactionController");
            }

            _Logger = logger;
            _ExecutionEngine = executionEngine;
            _InteractionController = interactionController;
        }

        /// <summary>
        /// Wraps the request list in the begin-parameters object and starts the signal
        /// asynchronously; progress reports, completion callback and state object pass through
        /// unchanged, and the returned IAsyncResult is the handle that the cancel and end calls
        /// expect.
        /// </summary>
        public IAsyncResult BeginSendMessages(FdtList<DtmRequestMessage> requests, ProgressCallback<FdtList<DtmResponseMessage>> progress, AsyncCallback callback, object asyncState)
        {
            CustomCodeDtmUiMessaging.BeginSendMessagesParameters parameters = new CustomCodeDtmUiMessaging.BeginSendMessagesParameters(requests);
            return SignalExecutionExtension.StartExecution<CustomCodeDtmUiMessaging, CustomCodeDtmUiMessaging.BeginSendMessagesParameters, FdtList<DtmResponseMessage>>(CustomCodeDtmUiMessaging.BeginSendMessages, parameters, _Logger, IncomingSignalConnectorCustomCode, progress, callback, asyncState);
        }

        /// <summary>
        /// The cancel signal has empty parameters; the asyncResult from BeginSendMessages is what
        /// ties the cancel to the running operation.
        /// </summary>
        public void CancelSendMessages(IAsyncResult asyncResult)
        {
            CancelSignalParameters parameters = new CancelSignalParameters();
            SignalExecutionExtension.Execute<CustomCodeDtmUiMessaging, CancelSignalParameters, VoidSignalResult>(CustomCodeDtmUiMessaging.CancelSendMessages, parameters, asyncResult, _Logger, IncomingSignalConnectorCustomCode);
        }

        /// <summary>
        /// Ends the operation by naming the BeginSendMessages signal again, so the parameter and
        /// result types match the ones the begin call started; the thread-check delegate goes along
        /// with the call.
        /// </summary>
        public FdtList<DtmResponseMessage> EndSendMessages(IAsyncResult asyncResult)
        {
            return SignalExecutionExtension.EndExecution<CustomCodeDtmUiMessaging, CustomCodeDtmUiMessaging.BeginSendMessagesParameters, FdtList<DtmResponseMessage>>(CustomCodeDtmUiMessaging.BeginSendMessages, ThrowIfCalledOnGuiThread, _Logger, asyncResult, true);
        }
        /// <summary>
        /// Read synchronously as a property-get signal through the same custom-code connector,
        /// again with the thread-check delegate.
        /// </summary>
        public DtmMessageTypes UiMessageTypes
        {
            get
            {
                return SignalExecutionExtension.Execute<CustomCodeDtmUiMessaging, DtmMessageTypes>(CustomCodeDtmUiMessaging.UiMessageTypes.Get, ThrowIfCalledOnGuiThread, _Logger, IncomingSignalConnectorCustomCode, true);
            }
        }

        /// <summary>
        /// This class never assigns this delegate itself, so whoever creates the adapter has to set
        /// it before EndSendMessages or UiMessageTypes is used.
        /// </summary>
        internal Action ThrowIfCalledOnGuiThread { get; set; }

        /// <summary>
        /// Reads the connector from the controller on every access instead of caching it.
        /// </summary>
        private IInteractionControllerSignalConnector IncomingSignalConnectorCustomCode
        {
            get { return _InteractionController.IncomingSignalConnector; }
        }

        #region IDtmUiMessaging-specific events

        public event TransactionStartedEventHandler TransactionStarted;
        public event TransactionCommittedEventHandler TransactionCommitted;
        public event TransactionClosedEventHandler TransactionClosed;
        public event DtmUiEventOccuredEventHandler DtmSpecificEventOccured;

        /// <summary>
        /// The handler is copied to a local first, so a subscriber removing itself between the null
        /// check and the call cannot cause a NullReferenceException; with no subscribers nothing
        /// happens. The other three Raise methods follow the same pattern.
        /// </summary>
        internal void RaiseDtmSpecificEventOccurredEvent(FdtList<DtmEventMessage> eventMessages)
        {
            DtmUiEventOccuredEventHandler tempEvent = this.DtmSpecificEventOccured;

            if (tempEvent != null)
            {
                tempEvent(eventMessages);
            }
        }

        internal void RaiseTransactionClosedEvent()
        {
            TransactionClosedEventHandler tempEvent = this.TransactionClosed;

            if (tempEvent != null)
            {
                tempEvent();
            }
        }

        internal void RaiseTransactionCommittedEvent(FdtList<DataSubsetInfo> subsetsChanged)
        {
            TransactionCommittedEventHandler tempEvent = this.TransactionCommitted;

            if (tempEvent != null)
            {
                tempEvent(subsetsChanged);
            }
        }

        internal void RaiseTransactionStartedEvent()
        {
            TransactionStartedEventHandler tempEvent = this.TransactionStarted;

            if (tempEvent != null)
            {
                tempEvent();
            }
        }
        #endregion

        #region Outgoing-related

        /// <summary>
        /// Fire-and-forget: the signal is only queued on the execution engine's connector, so this
        /// returns without waiting for the handler to finish.
        /// </summary>
        internal void OnDtmSpecificEventOccurred(FdtList<DtmEventMessage> eventMessages)
        {
            FdtDtmUiMessaging.DtmSpecificEventOccurredParameters parameters = new FdtDtmUiMessaging.DtmSpecificEventOccurredParameters(eventMessages);
            SignalExecutionExtension.AsyncExecute<FdtDtmUiMessaging, FdtDtmUiMessaging.DtmSpecificEventOccurredParameters, VoidSignalResult>(FdtDtmUiMessaging.DtmSpecificEventOccurred, parameters, _Logger, _ExecutionEngine.IncomingSignalConnector);
        }

        internal void OnTransactionCommitted(FdtList<DataSubsetInfo> subsetsChanged)
        {
            FdtDtmUiMessaging.TransactionCommittedParameters parameters = new FdtDtmUiMessaging.TransactionCommittedParameters(subsetsChanged);
            SignalExecutionExtension.AsyncExecute<FdtDtmUiMessaging, FdtDtmUiMessaging.TransactionCommittedParameters, VoidSignalResult>(FdtDtmUiMessaging.TransactionCommitted, parameters, _Logger, _ExecutionEngine.IncomingSignalConnector);
        }

        /// <summary>
        /// The transaction closed and started signals carry no data, so they use the overload that
        /// needs no parameters object.
        /// </summary>
        internal void OnTransactionClosed()
        {
            SignalExecutionExtension.AsyncExecute<FdtDtmUiMessaging, VoidSignalResult>(FdtDtmUiMessaging.TransactionClosed, _Logger, _ExecutionEngine.IncomingSignalConnector);
        }

        internal void OnTransactionStarted()
        {
            SignalExecutionExtension.AsyncExecute<FdtDtmUiMessaging, VoidSignalResult>(FdtDtmUiMessaging.TransactionStarted, _Logger, _ExecutionEngine.IncomingSignalConnector);
        }

        #endregion
    }
}
