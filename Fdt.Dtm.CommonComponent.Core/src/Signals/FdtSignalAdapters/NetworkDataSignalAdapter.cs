using System;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    /// <summary>
    /// Implementation of <see cref="Network.INetworkData"/> interface.
    /// </summary>
    internal sealed class NetworkDataSignalAdapter : DeviceRoleSignalAdapter, Fdt.Dtm.Network.INetworkData
    {
        /// <summary>
        /// Initializes new instance of <see cref="NetworkDataSignalAdapter"/> class.
        /// </summary>
        /// <param name="parent">Parent signal adapter in DTM hierarchy.</param>
        public NetworkDataSignalAdapter(IDeviceRoleSignalAdapter parent)
            :
            base(parent)
        {
        }

        #region Implementation of INetworkData

        /// <see cref="Network.INetworkData.GetAddressInfo"/>
        public Fdt.Dtm.Network.AddressInfo GetAddressInfo(Guid protocolId)
        {
            var inputParameters = new INetworkData.GetAddressInfoParameters(DeviceRoleContainer, protocolId);

            return INetworkData.GetAddressInfo.Execute(inputParameters, Logger, IncomingSignalConnector);
        }

        /// <see cref="Network.INetworkData.SetAddressInfo"/>
        public void SetAddressInfo(Fdt.Dtm.Network.AddressInfo deviceAddresses)
        {
            var inputParameters = new INetworkData.SetAddressInfoParameters(DeviceRoleContainer, deviceAddresses);

            INetworkData.SetAddressInfo.Execute(inputParameters, Logger, IncomingSignalConnector);
        }

        /// <see cref="Network.INetworkData.GetNetworkDataInfo"/>
        public Fdt.Dtm.Network.NetworkDataInfo GetNetworkDataInfo(Guid protocolId)
        {
            var inputParameters = new INetworkData.GetNetworkDataInfoParameters(DeviceRoleContainer, protocolId);

            return INetworkData.GetNetworkDataInfo.Execute(inputParameters, Logger, IncomingSignalConnector);
        }

        /// <see cref="Network.INetworkData.SetNetworkData"/>
        public void SetNetworkData(Fdt.Dtm.Network.NetworkData networkData)
        {
            var inputParameters = new INetworkData.SetNetworkDataParameters(DeviceRoleContainer, networkData);

            INetworkData.SetNetworkData.Execute(inputParameters, Logger, IncomingSignalConnector);
        }

        /// <see cref="Fdt.Dtm.Network.INetworkData.ActiveProtocols"/>
        public FdtList<BusCategory> ActiveProtocols
        {
            get
            {
                return INetworkData
                           .ActiveProtocols.Get.Execute(DeviceRoleContainer, Logger, IncomingSignalConnector);
            }

            set
            {
                var callParameters =
                    new FdtSignal.Dtm.IDtm.DeviceRolePropertySetterParameters<FdtList<BusCategory>>(DeviceRoleContainer, value);

                INetworkData
                    .ActiveProtocols.Set.Execute(callParameters, Logger, IncomingSignalConnector);
            }
        }

        /// <see cref="Network.INetworkData.AddressInfoChanged"/>
        public event Network.AddressInfoChangedEventHandler AddressInfoChanged;

        /// <see cref="Fdt.Dtm.Network.INetworkData.NetworkDataInfoChanged"/>
        public event Network.NetworkDataInfoChangedEventHandler NetworkDataInfoChanged;

        #endregion

        #region Events raising

        /// <summary>
        /// Called by custom event slot on underlying data changed event.
        /// </summary>
        /// <param name="dtmSystemTag">DTM system tag.</param>
        /// <param name="protocolId">Protocol here the change occured.</param>
        /// <param name="changedDeviceAddresses">List of changed address information.</param>
        internal void RaiseAddressInfoChangedEvent(Guid dtmSystemTag, Guid protocolId,
                                                   Fdt.FdtList<Fdt.IdReference> changedDeviceAddresses)
        {
            var handlers = AddressInfoChanged;

            // Invoke change notification.
            if (handlers != null)
            {
                handlers(dtmSystemTag, protocolId, changedDeviceAddresses);
            }
        }

        /// <summary>
        /// Called by custom event slot on underlying data changed event.
        /// </summary>
        /// <param name="dtmSystemTag">DTMs system tag.</param>
        /// <param name="protocolId">Protocol here the change occurred.</param>
        /// <param name="changedNetworkDataItems">List of changed objects</param>
        internal void RaiseNetworkDataInfoChangedEvent(Guid dtmSystemTag, Guid protocolId,
                                                       Fdt.FdtList<Fdt.IdReference> changedNetworkDataItems)
        {
            var handlers = NetworkDataInfoChanged;

            // Invoke change notifiction.
            if(handlers != null)
            {
                handlers(dtmSystemTag, protocolId, changedNetworkDataItems);
            }
        }

        #endregion
    }
}
