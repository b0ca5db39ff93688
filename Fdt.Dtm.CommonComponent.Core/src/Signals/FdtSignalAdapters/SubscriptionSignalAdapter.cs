/*
 * Starts and ends subscriptions on one channel as signal executions. Each Begin packs the channel
 * id with its request and starts the matching signal through IncomingSignalConnector. Each End
 * completes that signal with the IAsyncResult from its Begin.
 */
using System;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using ISubscription = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ISubscription;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    internal sealed class SubscriptionSignalAdapter : SignalAdapter, Fdt.Communication.ISubscription
    {
        // Construction ---------------------------------------------------------
        public SubscriptionSignalAdapter(String channelId, ISignalAdapter parent) : base(parent)
        {
            // Null and empty ids are rejected; whitespace-only ids pass.
            if (String.IsNullOrEmpty(channelId))
            {
                throw new ArgumentException("Channel identifier cannot be empty or null.", "channelId");
            }
            _ChannelId = channelId;
        }

        public IAsyncResult BeginSubscriptionInitialization(SubscribeRequest request, ProgressCallback progress, SubscriptionCallback subscriptionCallback, AsyncCallback callback, Object asyncState)
        {
            // The subscription callback travels inside the parameter object, apart from the
            // progress and completion callbacks given to StartExecution.
            var lParameters = new ISubscription.BeginSubscriptionInitializationParameters(_ChannelId, request, subscriptionCallback);
            return ISubscription.BeginSubscriptionInitialization.StartExecution(lParameters, Logger, IncomingSignalConnector, progress, callback, asyncState);
        }

        public SubscribeResponse EndSubscriptionInitialization(IAsyncResult asyncResult)
        {
            // Expects the IAsyncResult from BeginSubscriptionInitialization, whose execution
            // supplies the response.
            return ISubscription.BeginSubscriptionInitialization.EndExecution(Logger, asyncResult, true);
        }

        public IAsyncResult BeginSubscriptionTermination(UnsubscribeRequest request, ProgressCallback progress, AsyncCallback callback, Object asyncState)
        {
            // Termination carries no subscription callback; only the channel id and the request go
            // into the parameters.
            var lParameters = new ISubscription.BeginSubscriptionTerminationParameters(_ChannelId, request);
            return ISubscription.BeginSubscriptionTermination.StartExecution(lParameters, Logger, IncomingSignalConnector, progress, callback, asyncState);
        }

        public UnsubscribeResponse EndSubscriptionTermination(IAsyncResult asyncResult)
        {
            // Expects the IAsyncResult from BeginSubscriptionTermination.
            return ISubscription.BeginSubscriptionTermination.EndExecution(Logger, asyncResult, true);
        }

        // Fields ---------------------------------------------------------------
        private readonly String _ChannelId;
    }
}
