using System;
using System.Collections.Generic;

using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

using ChannelControllerSignal = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IChannelController;

namespace Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement
{
    /// <summary>
    /// Class is used to transport IChannelController signals.
    /// </summary>
    internal sealed class ChannelControllerSignalAdapter : IChannelController
    {
        private readonly DtmLogger _Logger;
        private readonly InteractionController<InteractionControllerState> _InteractionController;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelControllerSignalAdapter" /> class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>
        /// <param name="interactionController">Controller for interaction and used for sending signals to the domain of the common component.</param>
        public ChannelControllerSignalAdapter(DtmLogger logger, InteractionController<InteractionControllerState> interactionController)
        {
            if (logger == null)
                throw new ArgumentNullException("logger");

            if (interactionController == null) 
                throw new ArgumentNullException("interactionController");

            _Logger = logger;
            _InteractionController = interactionController;
        }

        #region IChannelController Member

        /// <summary>
        /// Sets the communication channels.
        /// </summary>
        /// <param name="channelConfigurations">The parameters.</param>
        public void SetCommunicationChannels(IEnumerable<CommunicationChannelConfiguration> channelConfigurations)
        {
            var parameters = new ChannelControllerSignal.SetCommunicationChannelsParameters(channelConfigurations);
            SignalExecutionExtension.Execute<ChannelControllerSignal, ChannelControllerSignal.SetCommunicationChannelsParameters, VoidSignalResult>(
                    ChannelControllerSignal.SetCommunicationChannels, parameters, _Logger, _InteractionController.IncomingSignalConnector, true);
        }

        /// <summary>
        /// Sets the supported protocols.
        /// </summary>
        /// <param name="channelId">The parameters.</param>
        /// <param name="supportedProtocols">The supported protocols.</param>
        public void SetSupportedProtocols(string channelId, IEnumerable<BusCategory> supportedProtocols)
        {
            var parameters = new ChannelControllerSignal.SetSupportedProtocolsParameters(channelId, supportedProtocols);
            SignalExecutionExtension.Execute<ChannelControllerSignal, ChannelControllerSignal.SetSupportedProtocolsParameters, VoidSignalResult>(
                    ChannelControllerSignal.SetSupportedProtocols, parameters, _Logger, _InteractionController.IncomingSignalConnector, true);
        }
        #endregion
    }
}
