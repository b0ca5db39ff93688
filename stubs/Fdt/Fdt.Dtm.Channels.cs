// Stand-in for the FDT standard types of the namespace Fdt.Dtm.Channels, written from their callers in this repository.
using System;
using System.Collections.Generic;
using Fdt.Communication;

namespace Fdt.Dtm.Channels
{
    public interface IChannels
    {
        CommunicationChannelInfo CommunicationChannelInfos { get; }

        IEnumerable<KeyValuePair<string, ICommunicationChannel>> CommunicationChannels { get; }

        event ChannelsChangedEventHandler ChannelsChanged;
    }

    public class CommunicationChannelInfo
    {
        public FdtList<ChannelItem> ChannelItems { get; set; }

        public CommunicationChannelInfo Clone()
        {
            var copy = (CommunicationChannelInfo)MemberwiseClone();
            if (ChannelItems != null)
            {
                copy.ChannelItems = ChannelItems.Clone();
            }
            return copy;
        }

        public void Verify()
        {
        }
    }

    // The framework persists the channel items of a DTM (Core PersistentData, DataContractSerializer).
    [System.Runtime.Serialization.KnownType(typeof(CommunicationChannelItem))]
    public class ChannelItem
    {
    }

    public class CommunicationChannelItem : ChannelItem
    {
        public string Id { get; set; }

        public string Label { get; set; }

        public string Descriptor { get; set; }
    }

    public delegate void ChannelsChangedEventHandler(Guid dtmSystemTag, CommunicationChannelInfo communicationChannelInfo);
}
