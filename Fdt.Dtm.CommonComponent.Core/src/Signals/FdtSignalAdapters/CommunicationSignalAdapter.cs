/*
 * Carries out the communication calls for a single channel by turning each Begin, Cancel and End
 * call into a signal execution. Each Begin method packs the channel id and the request data into a
 * parameter object. It then starts the matching signal through IncomingSignalConnector, passing
 * progress, completion callback and state alongside. Each End method completes the same signal
 * with the IAsyncResult returned by its Begin. Each Cancel method hands that IAsyncResult to the
 * matching cancel signal. The channel id is fixed at construction, so one instance serves one
 * channel only.
 */
using System;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using ICommunication = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    internal sealed class CommunicationSignalAdapter : SignalAdapter, Fdt.Communication.ICommunication
    {
        // Construction ---------------------------------------------------------
        public CommunicationSignalAdapter(String channelId, ISignalAdapter parent) : base(parent)
        {
            // Only null and empty ids are rejected; an id made only of whitespace is accepted.
            if (String.IsNullOrEmpty(channelId))
            {
                throw new ArgumentException("Channel identifier cannot be empty or null.", "channelId");
            }
            _ChannelId = channelId;
        }

        // ICommunication -------------------------------------------------------

        public IAsyncResult BeginConnect(ConnectRequest request, AbortCallback abortCallback, ProgressCallback progress, AsyncCallback callback, Object asyncState)
        {
            // The abort callback travels inside the parameter object, whereas the progress and
            // completion callbacks are handed to StartExecution.
            var lParameters = new ICommunication.BeginConnectParameters(_ChannelId, request, abortCallback);
            return ICommunication.BeginConnect.StartExecution(lParameters, Logger, IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelConnect(IAsyncResult asyncResult)
        {
            // The IAsyncResult must come from BeginConnect on this adapter for the cancel to
            // address the running connect.
            ICommunication.CancelConnect.Execute(asyncResult, Logger, IncomingSignalConnector);
        }

        public ConnectResponse EndConnect(IAsyncResult asyncResult)
        {
            // EndConnect completes the BeginConnect signal, so it expects the IAsyncResult
            // returned by BeginConnect.
            return ICommunication.BeginConnect.EndExecution(Logger, asyncResult, true);
        }

        public IAsyncResult BeginCommunicationRequest(FdtList<TransactionRequest> request, Guid communicationReference, ProgressCallback<FdtList<TransactionResponse>> progress, AsyncCallback callback, Object asyncState)
        {
            // The communication reference is forwarded unchanged next to the channel id and the
            // transaction list.
            var lParameters = new ICommunication.BeginCommunicationRequestParameters(_ChannelId, request, communicationReference);
            return ICommunication.BeginCommunicationRequest.StartExecution(lParameters, Logger, IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelCommunicationRequest(IAsyncResult asyncResult)
        {
            ICommunication.CancelCommunicationRequest.Execute(asyncResult, Logger, IncomingSignalConnector);
        }

        public FdtList<TransactionResponse> EndCommunicationRequest(IAsyncResult asyncResult)
        {
            // The transaction responses come from the BeginCommunicationRequest execution that the
            // given IAsyncResult belongs to.
            return ICommunication.BeginCommunicationRequest.EndExecution(Logger, asyncResult, true);
        }

        public IAsyncResult BeginDisconnect(DisconnectRequest request, ProgressCallback progress, AsyncCallback callback, Object asyncState)
        {
            var lParameters = new ICommunication.BeginDisconnectParameters(_ChannelId, request);
            // Disconnect has no abort callback; only the channel id and the request go into the
            // parameters.
            return ICommunication.BeginDisconnect.StartExecution(lParameters, Logger, IncomingSignalConnector, progress, callback, asyncState);           
        }

        public DisconnectResponse EndDisconnect(IAsyncResult asyncResult)
        {
            return ICommunication.BeginDisconnect.EndExecution(Logger, asyncResult, true);
        }

        // Fields ---------------------------------------------------------------
        private readonly String _ChannelId;
    }
}
