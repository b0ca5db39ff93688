/*
 * Exposes one communication channel of a DTM by forwarding each property read to a signal keyed by
 * the channel identifier. It also hands out child adapters for the channel's sub-interfaces. Each
 * child adapter is created on its first read and cached in a field, with the same channel
 * identifier and this adapter as its parent, so later reads reuse one instance. The signal still
 * runs on every read, even when a cached adapter already exists.
 */
using System;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    /// <summary>
    /// Implementation of <see cref="ICommunicationChannel"/> interface.
    /// </summary>
    internal sealed class CommunicationChannelSignalAdapter : SignalAdapter, ICommunicationChannel
    {
        #region Fields

        /// <summary>
        /// Set once in the constructor and passed unchanged to every signal call and every child
        /// adapter, so all of them address the same channel.
        /// </summary>
        private readonly string _ChannelId;

        /// <summary>
        /// Each of these caches stays null until the first read of its matching property fills it.
        /// </summary>
        private ICommunication _Communication;
        private IScanning _Scanning;
        private ISubscription _Subscription;

        private ISubTopology _SubTopology;

        #endregion

        /// <summary>
        /// Initializes new instance of <see cref="CommunicationChannelSignalAdapter"/> class.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="parent">Parent signal adapter in DTM hierarchy.</param>
        /// <exception cref="ArgumentException">Thrown if channel identifier parameter is null or empty.</exception>
        public CommunicationChannelSignalAdapter(string channelId, ISignalAdapter parent)
            :
            base(parent)
        {
            // Only null and "" are rejected here; a whitespace-only identifier passes.
            if (string.IsNullOrEmpty(channelId))
            {
                throw new ArgumentException("Channel identifier cannot be empty or null.", "channelId");
            }


            this._ChannelId = channelId;
        }

        #region Properties

        /// <see cref="ICommunicationChannel.Communication"/>
        public ICommunication Communication
        {
            get
            {
                // The signal's result is ignored here, so unlike Scanning and Subscription, this
                // property returns an adapter whatever the signal reports.
                FdtSignal.Dtm.ICommunicationChannel.ChildChannel.Communication.Execute(_ChannelId, Logger, IncomingSignalConnector);
                return _Communication ?? (_Communication = new CommunicationSignalAdapter(_ChannelId, this));
            }
        }

        /// <see cref="ICommunicationChannel.Scanning"/>
        public IScanning Scanning
        {
            get
            {
                // Check for property existence
                if (!FdtSignal.Dtm.ICommunicationChannel.ChildChannel.Scanning.Execute(_ChannelId, Logger, IncomingSignalConnector))
                {
                    // The check runs on every read, so an already cached adapter is also withheld
                    // whenever the signal returns false.
                    return null;
                }

                return _Scanning ?? (_Scanning = new ScanningSignalAdapter(_ChannelId, this));
            }
        }

        /// <see cref="ICommunicationChannel.SubTopology"/>
        public ISubTopology SubTopology
        {
            get
            {
                FdtSignal.Dtm.ICommunicationChannel.ChildChannel.SubTopology.Execute(_ChannelId, Logger, IncomingSignalConnector);
                return _SubTopology ?? (_SubTopology = new SubTopologySignalAdapter(_ChannelId, this));
            }
        }

        /// <see cref="ICommunicationChannel.Subscription"/>
        public ISubscription Subscription
        {
            get
            {
                // Check for property existence
                if (!FdtSignal.Dtm.ICommunicationChannel.ChildChannel.Subscription.Execute(_ChannelId, Logger, IncomingSignalConnector))
                {
                    return null;
                }

                return _Subscription ?? (_Subscription = new SubscriptionSignalAdapter(_ChannelId, this));
            }
        }

        /// <see cref="ICommunicationChannel.SupportedProtocols"/>
        public FdtList<BusCategory> SupportedProtocols
        {
            get
            {
                // Not cached: each read runs the signal again and returns its list directly.
                return FdtSignal.Dtm.ICommunicationChannel
                           .ChildChannel
                           .SupportedProtocols
                           .Execute(_ChannelId, Logger, IncomingSignalConnector);
            }
        }

        #endregion
    }
}
