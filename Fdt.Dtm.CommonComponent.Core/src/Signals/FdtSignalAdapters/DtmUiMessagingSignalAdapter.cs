/*
 * Forwards the DTM UI messaging calls to the FdtSignal.Dtm.IDtmUiMessaging descriptors through the
 * inherited logger and incoming connector. It also holds four events that other code fires through
 * the internal Raise methods. Sending messages is a begin, cancel and end triple: the IAsyncResult
 * returned by BeginSendMessages is the handle that CancelSendMessages and EndSendMessages take.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;


namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    internal sealed class DtmUiMessagingSignalAdapter : SignalAdapter, IDtmUiMessaging
    {
		public DtmUiMessagingSignalAdapter(ISignalAdapter parent)
            : base(parent)
        {
		}

        public IAsyncResult BeginSendMessages(FdtList<DtmRequestMessage> requests, ProgressCallback<FdtList<DtmResponseMessage>> progress, AsyncCallback callback, object asyncState)
        {
            var parameter = new FdtSignal.Dtm.IDtmUiMessaging.BeginSendMessagesParameters(requests);
            return FdtSignal.Dtm.IDtmUiMessaging.BeginSendMessages
                .StartExecution(parameter, Logger, IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelSendMessages(IAsyncResult asyncResult)
        {
            FdtSignal.Dtm.IDtmUiMessaging.CancelSendMessages.Execute(asyncResult, Logger, IncomingSignalConnector);
        }

        public FdtList<DtmResponseMessage> EndSendMessages(IAsyncResult asyncResult)
        {
            // EndExecution is called on the BeginSendMessages descriptor with
            // BeginSendMessagesParameters as a generic argument. This matches the parameter type
            // that was used when the call was started.
            return FdtSignal.Dtm.IDtmUiMessaging.BeginSendMessages
                .EndExecution<FdtSignal.Dtm.IDtmUiMessaging, FdtSignal.Dtm.IDtmUiMessaging.BeginSendMessagesParameters, FdtList<DtmResponseMessage>>(Logger, asyncResult, true);
        }

        public DtmMessageTypes UiMessageTypes
        {
            get
            {
                return FdtSignal.Dtm.IDtmUiMessaging.UiMessageTypes.Get.Execute<FdtSignal.Dtm.IDtmUiMessaging, DtmMessageTypes>( Logger, IncomingSignalConnector, true);
            }
        }

        public event TransactionStartedEventHandler TransactionStarted;

        public event TransactionCommittedEventHandler TransactionCommitted;

        public event TransactionClosedEventHandler TransactionClosed;

        public event DtmUiEventOccuredEventHandler DtmSpecificEventOccured;

        internal void RaiseTransactionStartedEvent()
        {
            // The delegate is copied to a local before the null check, so if a handler is removed
            // on another thread between the check and the call, the call never hits null. With no
            // subscribers the raise does nothing. The other three Raise methods follow the same
            // pattern.
            var dtmWrapper = TransactionStarted;
            if (dtmWrapper != null)
                dtmWrapper();
        }

        internal void RaiseTransactionCommittedEvent(FdtList<Frame.Storage.DataSubsetInfo> subsetsChanged)
        {
            var dtmWrapper = TransactionCommitted;
            if (dtmWrapper != null)
                dtmWrapper(subsetsChanged);
        }

        internal void RaiseTransactionClosedEvent()
        {
            var dtmWrapper = TransactionClosed;
            if (dtmWrapper != null)
                dtmWrapper();
        }

        internal void RaiseDtmSpecificEventOccurredEvent( FdtList<DtmEventMessage> messages )
        {
            var dtmWrapper = DtmSpecificEventOccured;
            if( dtmWrapper != null )
                dtmWrapper( messages );
        }
    }
}
