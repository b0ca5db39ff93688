/*
 * Carries the lifecycle steps of the topology manager: Initialize sets up message types,
 * SetFrameInterface accepts a frame interface only once, IsProtocolSupported checks a registered
 * channel's protocols under the shared lock, and Release runs the two proxy-release checks before
 * logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Frame;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    internal sealed partial class TopologyManager : ISignalConnector
    {
        public bool IsProtocolSupported(string channelId, Guid protocolId)
        {
            var result = false;
            // The lock covers both the key check and the indexer read, so the entry checked is the
            // one scanned.
            lock (_SyncObject)
            {
                if (!_CommunicationChannelInstances.ContainsKey(channelId))
                {
                    throw ExceptionFactory.FdtConfigurationErrorException(this, _Logger, "Specified communication channel is not found. Channel Id: {0}", channelId);
                }

                // Matches on ProtocolId only; a channel with two bus categories returns true if
                // either one carries protocolId.
                if ((_CommunicationChannelInstances[channelId].SupportedProtocols as IEnumerable<BusCategory>).Any(busCategory => busCategory.ProtocolId == protocolId))
                {
                    result = true;
                }
            }

            return result;
        }

        public void Release()
        {
            CheckAllDtmRoleProxiesReleased();
            CheckAllDtmProxiesReleased();

            _Logger.LogVerbose(this, "TopologyManager released.");
        }

        public void SetFrameInterface(IFrame frameInterface)
        {
            if (frameInterface == null)
            {
                throw ExceptionFactory.ArgumentNullException(this,_Logger, "frameInterface");
            }

            // A second call throws even when given the same instance, so the first interface stays
            // in place.
            if (_FrameInterface != null)
            {
                throw ExceptionFactory.InvalidOperationException(this,_Logger, "FrameInterface is already set.");
            }

            _FrameInterface = frameInterface;
        }

        internal void Initialize()
        {
            InitializeMessageTypes();
        }
    }
}
