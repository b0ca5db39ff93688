/*
 * Implements the subscription interface by forwarding subscribe and unsubscribe requests as
 * signals through the interaction controller's incoming signal connector. Each Begin method adapts
 * the caller's untyped progress callback to the typed form that signal execution expects. It then
 * packs the request into a parameters object and starts an asynchronous execution. The matching
 * End method collects the typed response from the IAsyncResult by naming the same Begin signal.
 * Initialization and termination are separate Begin/End pairs, and each End call expects a result
 * from its own Begin.
 */
using System;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using ChannelSignals = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.ParentCommunicationChannel;
using SignalExecutionExtension = Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension;

namespace Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement
{
    internal sealed class ParentSubscriptionSignalAdapter : Fdt.Communication.ISubscription
    {
        private readonly DtmLogger _Logger;
        private readonly InteractionController<DtmOnlineState> _InteractionController;

        /// <summary>
        /// A null logger or controller is rejected with ArgumentNullException, so later calls can
        /// use both fields without checks.
        /// </summary>
        public ParentSubscriptionSignalAdapter(DtmLogger logger, InteractionController<DtmOnlineState> interactionController)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (interactionController == null)
            {
                throw new ArgumentNullException("interactionController");
            }

            _Logger = logger;
            _InteractionController = interactionController;
        }

        public IAsyncResult BeginSubscriptionInitialization(SubscribeRequest request, ProgressCallback progress,
                                                            SubscriptionCallback subscriptionCallback,
                                                            AsyncCallback callback, object asyncState)
        {
            // The wrapper casts each progress item to ProgressInfo and forwards it only when the
            // caller passed a callback, so a null progress argument turns progress reports into
            // no-ops rather than a null call.
            ProgressCallback<SubscribeResponse> progressAdapter = (progressInfo, state) => { if (progress != null) progress((ProgressInfo)progressInfo, state); };

            // The subscription callback travels inside the parameters together with the request,
            // so it reaches whatever handles the signal rather than being held by this adapter.
            var parameter = new ChannelSignals.ISubscription.BeginSubscriptionInitializationParameters(request, subscriptionCallback);

            return SignalExecutionExtension.StartExecution(ChannelSignals.ISubscription.BeginSubscriptionInitialization, parameter,
                _Logger, _InteractionController.IncomingSignalConnector, progressAdapter, callback, asyncState);
        }

        public SubscribeResponse EndSubscriptionInitialization(IAsyncResult asyncResult)
        {
            // This is keyed to the BeginSubscriptionInitialization signal, so passing a result
            // from BeginSubscriptionTermination here does not match.
            return SignalExecutionExtension.EndExecution(ChannelSignals.ISubscription.BeginSubscriptionInitialization, _Logger, asyncResult, true);
        }

        public IAsyncResult BeginSubscriptionTermination(UnsubscribeRequest request, ProgressCallback progress,
                                                         AsyncCallback callback, object asyncState)
        {
            // This uses the same null-tolerant progress wrapper as initialization, typed here to
            // UnsubscribeResponse.
            ProgressCallback<UnsubscribeResponse> progressAdapter = (progressInfo, state) => { if (progress != null) progress((ProgressInfo)progressInfo, state); };

            // Termination parameters carry only the request, because no subscription callback is
            // involved in unsubscribing.
            var parameter = new ChannelSignals.ISubscription.BeginSubscriptionTerminationParameters(request);

            return SignalExecutionExtension.StartExecution(ChannelSignals.ISubscription.BeginSubscriptionTermination, parameter, _Logger,
                _InteractionController.IncomingSignalConnector, progressAdapter, callback, asyncState);
        }

        public UnsubscribeResponse EndSubscriptionTermination(IAsyncResult asyncResult)
        {
            // This is keyed to BeginSubscriptionTermination and returns that execution's
            // UnsubscribeResponse.
            return SignalExecutionExtension.EndExecution(ChannelSignals.ISubscription.BeginSubscriptionTermination, _Logger, asyncResult, true);
        }
    }
}
