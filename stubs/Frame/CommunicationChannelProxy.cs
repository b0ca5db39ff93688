// Stand-in for the frame's proxy of a parent DTM's communication channel (Fdt.Frame.ICommunicationChannelProxy),
// which the frame hands to a child DTM with EnableCommunication: it passes the child's calls to the channel that
// the parent DTM offers (IDtm.Channels), so they run through the parent's framework into its device model.

using Fdt;
using Fdt.Communication;
using Fdt.Frame;

namespace Frame
{
    public sealed class CommunicationChannelProxy : ICommunicationChannelProxy
    {
        private readonly ICommunicationChannel _Channel;

        public CommunicationChannelProxy(ICommunicationChannel channel)
        {
            _Channel = channel;
        }

        public ICommunication Communication { get { return _Channel.Communication; } }
        public IScanning Scanning { get { return _Channel.Scanning; } }
        public ISubscription Subscription { get { return _Channel.Subscription; } }
        public FdtList<BusCategory> SupportedProtocols { get { return _Channel.SupportedProtocols; } }
    }
}
