// Stand-in for the FDT standard types of the namespace Fdt.Dtm.Network, written from their callers in this repository.
using System;

namespace Fdt.Dtm.Network
{
    public interface INetworkData
    {
        AddressInfo GetAddressInfo(Guid protocolId);

        void SetAddressInfo(AddressInfo deviceAddresses);

        NetworkDataInfo GetNetworkDataInfo(Guid protocolId);

        void SetNetworkData(NetworkData networkData);

        FdtList<BusCategory> ActiveProtocols { get; set; }

        event AddressInfoChangedEventHandler AddressInfoChanged;

        event NetworkDataInfoChangedEventHandler NetworkDataInfoChanged;
    }

    public interface IPorts
    {
        IAsyncResult BeginGetPortInfo(AsyncCallback callback, object asyncState);

        PortInfo EndGetPortInfo(IAsyncResult asyncResult);
    }

    public class AddressInfo
    {
        public Guid ProtocolId { get; set; }

        public FdtList<DeviceAddress> DeviceAddresses { get; set; }

        /// <summary>
        /// Checks nothing and never throws, unlike the FDT Verify, which rejects invalid content.
        /// </summary>
        public void Verify()
        {
        }
    }

    public class DeviceAddress
    {
        public int Id { get; set; }
    }

    public class NetworkDataItem
    {
    }

    public class NetworkData : NetworkDataItem
    {
        public int Id { get; set; }

        public FdtList<object> DeviceInformationDocuments { get; set; }

        public void Verify()
        {
        }
    }

    public class NetworkDataInfo
    {
        public FdtList<NetworkDataItem> NetworkDataItems { get; set; }

        public void Verify()
        {
        }
    }

    public class PortInfo
    {
    }

    public delegate void AddressInfoChangedEventHandler(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedDeviceAddresses);

    public delegate void NetworkDataInfoChangedEventHandler(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedNetworkDataItems);
}
