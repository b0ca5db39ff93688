/*
 * Exposes the channel set of a DTM through signal calls. The channel info property runs its signal
 * anew on every read. The channels property fetches the current channel id sequence and rebuilds a
 * cached list of per-id channel adapters only when that sequence differs from the last one seen,
 * reusing adapters for ids that are still present. The id list and the cached adapters are swapped
 * together under one lock. Exceptions thrown by ChannelsChanged handlers are rethrown wrapped.
 */
using Fdt.Dtm.Channels;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Communication;
using System;
using System.Collections.Generic;
using System.Linq;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    internal sealed class ChannelsSignalAdapter : SignalAdapter, IChannels
    {
        public ChannelsSignalAdapter(ISignalAdapter parent)
            : base(parent)
        {
            // Starting with an empty id list means a first read that returns no ids skips the
            // rebuild, so the channels stay null.
            _CommunicationChannelIds = new List<string>();
            _CommunicationChannels = null;
        }

        public CommunicationChannelInfo CommunicationChannelInfos
        {
            // Nothing is cached here; each read executes the signal again.
            get { return FdtSignal.Dtm.IChannels.CommunicationChannelInfos.Get.Execute(Logger, IncomingSignalConnector, true); }
        }

        public IEnumerable<KeyValuePair<string, ICommunicationChannel>> CommunicationChannels
        {
            get
            {
                var lNewChannelIds = FdtSignal.Dtm.IChannels.CommunicationChannels.Get.Execute(Logger, IncomingSignalConnector, true);
                lock(_CommunicationChannelsLock)
                {
                    // SequenceEqual also compares order, so the same ids in a new order still
                    // rebuild the list, though every adapter is reused.
                    if (!_CommunicationChannelIds.SequenceEqual(lNewChannelIds))
                    {
                        var lNewCommunicationChannels = new List<KeyValuePair<string, ICommunicationChannel>>(lNewChannelIds.Count());
                        // The old list is indexed by id so that surviving ids keep their adapter
                        // instance; for example, old ids [A, B] and new ids [B, C] keep B's
                        // adapter, create one for C and drop A's.
                        var lOldCommunicationChannels = _CommunicationChannels != null ? _CommunicationChannels.ToDictionary(c => c.Key, c => c.Value) : null;
                        foreach (var lId in lNewChannelIds)
                        {
                            ICommunicationChannel lCommunicationChannel;
                            if (lOldCommunicationChannels == null || !lOldCommunicationChannels.TryGetValue(lId, out lCommunicationChannel))
                            {
                                lCommunicationChannel = new CommunicationChannelSignalAdapter(lId, this);
                            }
                            lNewCommunicationChannels.Add(new KeyValuePair<string, ICommunicationChannel>(lId, lCommunicationChannel));
                        }
                        // The ids and the adapters are replaced together under the lock, so the
                        // next comparison matches the list just built.
                        _CommunicationChannelIds = lNewChannelIds;
                        // An empty id sequence leaves the property returning null rather than an
                        // empty sequence, and callers must handle that.
                        _CommunicationChannels = lNewCommunicationChannels.Count > 0 ? lNewCommunicationChannels : null;
                    }
                }
                // The same list instance is returned on every read until the id sequence changes.
                return _CommunicationChannels;
            }
        }

        // Events ---------------------------------------------------------------
        public event ChannelsChangedEventHandler ChannelsChanged;

        internal void RaiseChannelsChangedEvent(Guid dtmSystemTag, CommunicationChannelInfo communicationChannelInfo)
        {
            // Copying the delegate first means a handler removed after the null check is not
            // called through a null reference.
            var lChannelsChangedEvent = ChannelsChanged;
            if (lChannelsChangedEvent != null)
            {
                try
                {
                    lChannelsChangedEvent(dtmSystemTag, communicationChannelInfo);
                }
                catch (Exception ex)
                {
                    // Any exception from a handler is not passed on as is; it is wrapped in an
                    // operation-failed exception from the factory, which is also given the logger.
                    throw ExceptionFactory.FdtOperationFailedException(this, Logger, ex, "The frame application raised unexpected exception");
                }
            }
        }
        
        // Fields ------------------------------------------------------------
        private IEnumerable<string> _CommunicationChannelIds; 
        private IEnumerable<KeyValuePair<string, ICommunicationChannel>> _CommunicationChannels;
        private readonly object _CommunicationChannelsLock = new object();
    }
}
