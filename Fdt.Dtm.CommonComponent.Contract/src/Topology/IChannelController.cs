using Fdt.BusOffered;
using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Contract.Topology
{
      /// <summary>
      /// This interface allows the set the communication channels of a gateway DTM.
      /// </summary>
      public interface IChannelController
      {
            /// <summary>
            /// Sets the bus channel configuration.
            /// </summary>
            /// <param name="channelConfigurations">Existing list shall replace the channel configuration current.</param>
            void SetCommunicationChannels(IEnumerable<CommunicationChannelConfiguration> channelConfigurations);

            /// <summary>
            /// Specifies supported bus protocols dynamically. 
            /// </summary>
            /// <param name="supportedProtocols">Specifies which bus protocols are supported by a gateway DTM on his communication channel.</param>
            void SetSupportedProtocols(string channelId, IEnumerable<BusCategory> supportedProtocols);
      }
}
