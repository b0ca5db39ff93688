/*
 * Exposes a DTM proxy's network-data interface by turning each call into a synchronous custom-code
 * signal. The signal carries OriginalDtmProxy and the call's arguments and runs with the inherited
 * Logger and IncomingSignalConnector. Results come straight back from the signal's Execute; there
 * are no Begin/End pairs here. In the other direction, the On methods post FdtSignal change
 * notifications asynchronously with this adapter as source, and the Raise methods invoke the
 * AddressInfoChanged and NetworkDataInfoChanged events. Every public member calls CheckDisposed
 * first.
 */
using System;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.DtmProxy;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.Network;
using Fdt.Exceptions;
using CustomCodeNetworkData = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData;
using FdtSignalNetworkData = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.DtmProxy.INetworkData;

namespace Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement
{
    internal class DtmProxyNetworkDataSignalAdapter : DtmProxySubInterfaceSignalAdapter, Fdt.Dtm.Network.INetworkData
    {
        #region constructor

        public DtmProxyNetworkDataSignalAdapter(DtmProxySignalAdapter dtmProxySignalAdapter)
            : base(dtmProxySignalAdapter)
        {
        }

        #endregion constructor

        #region public methods

        public AddressInfo GetAddressInfo(Guid protocolId)
        {
            CheckDisposed();
            // The protocol id is passed to the signal with the proxy as given; this method applies
            // no check to it.
            var parameters = new CustomCodeNetworkData.GetAddressInfoParameters(OriginalDtmProxy, protocolId);
            return CustomCodeNetworkData.GetAddressInfo.Execute(parameters, Logger, IncomingSignalConnector);
        }

        public void SetAddressInfo(AddressInfo deviceAddresses)
        {
            CheckDisposed();
            // The address info is handed on in one signal and nothing is returned, so any outcome
            // reaches the caller only through that signal's execution.
            var parameters = new CustomCodeNetworkData.SetAddressInfoParameters(OriginalDtmProxy, deviceAddresses);
            CustomCodeNetworkData.SetAddressInfo.Execute(parameters, Logger, IncomingSignalConnector);
        }

        public NetworkDataInfo GetNetworkDataInfo(Guid protocolId)
        {
            CheckDisposed();
            var parameters = new CustomCodeNetworkData.GetNetworkDataInfoParameters(OriginalDtmProxy, protocolId);
            return CustomCodeNetworkData.GetNetworkDataInfo.Execute(parameters, Logger, IncomingSignalConnector);
        }

        public void SetNetworkData(NetworkData networkData)
        {
            CheckDisposed();
            var parameters = new CustomCodeNetworkData.SetNetworkDataParameters(OriginalDtmProxy, networkData);
            CustomCodeNetworkData.SetNetworkData.Execute(parameters, Logger, IncomingSignalConnector);
        }

        #endregion public methods

        #region public properties

        /// <summary>
        /// Each accessor goes through its own signal, GetActiveProtocols or SetActiveProtocols, so
        /// a get always queries afresh and a set keeps no local copy.
        /// </summary>
        public FdtList<BusCategory> ActiveProtocols
        {
            get
            {
                CheckDisposed();
                var parameters = new CustomCodeNetworkData.GetActiveProtocolsParameters(OriginalDtmProxy);
                return CustomCodeNetworkData.GetActiveProtocols.Execute(parameters, Logger, IncomingSignalConnector);
            }
            set
            {
                CheckDisposed();
                var parameters = new CustomCodeNetworkData.SetActiveProtocolsParameters(OriginalDtmProxy, value);
                CustomCodeNetworkData.SetActiveProtocols.Execute(parameters, Logger, IncomingSignalConnector);
            }
        }

        #endregion public properties

        #region raising events

        public event AddressInfoChangedEventHandler AddressInfoChanged;
        public event NetworkDataInfoChangedEventHandler NetworkDataInfoChanged;

        internal void RaiseAddressInfoChangedEvent(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedDeviceAddresses)
        {
            // Local copy before the null check avoids invoking a handler list emptied on another
            // thread; with no subscribers the call does nothing.
            AddressInfoChangedEventHandler addressInfoChangedEvent = AddressInfoChanged;
            if (addressInfoChangedEvent != null)
                addressInfoChangedEvent(dtmSystemTag, protocolId, changedDeviceAddresses);
        }

        internal void RaiseNetworkDataInfoChangedEvent(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedNetworkDataItems)
        {
            NetworkDataInfoChangedEventHandler networkDataInfoChangedEvent = NetworkDataInfoChanged;
            if (networkDataInfoChangedEvent != null)
                networkDataInfoChangedEvent(dtmSystemTag, protocolId, changedNetworkDataItems);
        }

        internal void OnNetworkDataAddressInfoChanged(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedDeviceAddresses)
        {
            // Posts the AddressInfoChanged FdtSignal asynchronously with this adapter as source
            // and the protocol id included, using the execution engine's connector rather than
            // raising the event directly.
            var parameters = new FdtSignalNetworkData.AddressInfoChangedParameters(this, dtmSystemTag, protocolId, changedDeviceAddresses);
            FdtSignalNetworkData.AddressInfoChanged.AsyncExecute(parameters, Logger,
                                                         ExecutionEngine.IncomingSignalConnector);
        }

        internal void OnNetworkDataInfoChanged(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedNetworkDataItems)
        {
            // Same route as address changes, but for changed network-data items under the given
            // protocol.
            var parameters = new FdtSignalNetworkData.NetworkDataInfoChangedParameters(this, dtmSystemTag, protocolId, changedNetworkDataItems);
            FdtSignalNetworkData.NetworkDataInfoChanged.AsyncExecute(parameters, Logger,
                                                             ExecutionEngine.IncomingSignalConnector);
        }

        #endregion raising events
    }
}
