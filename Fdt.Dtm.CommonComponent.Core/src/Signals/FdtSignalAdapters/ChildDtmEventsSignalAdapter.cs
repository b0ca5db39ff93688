/*
 * Implements IChildDtmEvents by turning each incoming child event into a signal. Every method
 * packs its arguments into the matching parameters object and executes the signal of the same name
 * under FdtSignal.Dtm.IChildDtmEvents. It hands over the inherited Logger and
 * IncomingSignalConnector and passes true as the last argument. Each signal yields
 * VoidSignalResult and each method returns nothing, so callers get no result back. The child is
 * always identified by its system tag; some events also carry a protocol id and a list of changed
 * item references.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    internal sealed class ChildDtmEventsSignalAdapter : SignalAdapter, IChildDtmEvents
    {
        /// <summary>
        /// The parent adapter is handed to the SignalAdapter base, from which Logger and
        /// IncomingSignalConnector are inherited.
        /// </summary>
        public ChildDtmEventsSignalAdapter(ISignalAdapter parent)
            : base(parent)
        {
        }

        public void AddressInfoChanged(Guid childDtmSystemTag, Guid protocolId)
        {
            // Only the child tag and the protocol id travel with this event; no list of changed
            // items is included.
            FdtSignal.Dtm.IChildDtmEvents.AddressInfoChangedParameters parametersInstance = new FdtSignal.Dtm.IChildDtmEvents.AddressInfoChangedParameters(childDtmSystemTag, protocolId);
            FdtSignal.Dtm.IChildDtmEvents.AddressInfoChanged.Execute<FdtSignal.Dtm.IChildDtmEvents, FdtSignal.Dtm.IChildDtmEvents.AddressInfoChangedParameters, VoidSignalResult>(parametersInstance, Logger, IncomingSignalConnector, true);
        }

        public void NetworkDataInfoChanged(Guid childDtmSystemTag, Guid protocolId, Fdt.FdtList<Fdt.IdReference> changedNetworkDataItems)
        {
            // The changed network data list is placed in the parameters as given; nothing here
            // checks it for null or emptiness.
            FdtSignal.Dtm.IChildDtmEvents.NetworkDataInfoChangedParameters parametersInstance = new FdtSignal.Dtm.IChildDtmEvents.NetworkDataInfoChangedParameters(childDtmSystemTag, protocolId, changedNetworkDataItems);
            FdtSignal.Dtm.IChildDtmEvents.NetworkDataInfoChanged.Execute<FdtSignal.Dtm.IChildDtmEvents, FdtSignal.Dtm.IChildDtmEvents.NetworkDataInfoChangedParameters, VoidSignalResult>(parametersInstance, Logger, IncomingSignalConnector, true);
        }

        public void ProcessDataInfoChanged(Guid childDtmSystemTag, Guid protocolId, Fdt.FdtList<Fdt.IdReference> changedIoSignalInfos)
        {
            // This has the same shape as NetworkDataInfoChanged, but the list refers to changed IO
            // signal infos.
            FdtSignal.Dtm.IChildDtmEvents.ProcessDataInfoChangedParameters parametersInstance = new FdtSignal.Dtm.IChildDtmEvents.ProcessDataInfoChangedParameters(childDtmSystemTag, protocolId, changedIoSignalInfos);
            FdtSignal.Dtm.IChildDtmEvents.ProcessDataInfoChanged.Execute<FdtSignal.Dtm.IChildDtmEvents, FdtSignal.Dtm.IChildDtmEvents.ProcessDataInfoChangedParameters, VoidSignalResult>(parametersInstance, Logger, IncomingSignalConnector, true);
        }

        public void InstanceDataInfoChanged(Guid childDtmSystemTag, Fdt.FdtList<Fdt.IdReference> changedAccessbileData)
        {
            // No protocol id is carried; only the child tag and the changed data references are
            // sent.
            FdtSignal.Dtm.IChildDtmEvents.InstanceDataInfoChangedParameters parametersInstance = new FdtSignal.Dtm.IChildDtmEvents.InstanceDataInfoChangedParameters(childDtmSystemTag, changedAccessbileData);
            FdtSignal.Dtm.IChildDtmEvents.InstanceDataInfoChanged.Execute<FdtSignal.Dtm.IChildDtmEvents, FdtSignal.Dtm.IChildDtmEvents.InstanceDataInfoChangedParameters, VoidSignalResult>(parametersInstance, Logger, IncomingSignalConnector, true);
        }

        public void InstanceDataValueChanged(Guid childDtmSystemTag, Fdt.FdtList<Fdt.IdReference> changedAccessbileData)
        {
            // The parameters match InstanceDataInfoChanged in shape, so the two events differ only
            // in which signal is executed.
            FdtSignal.Dtm.IChildDtmEvents.InstanceDataValueChangedParameters parametersInstance = new FdtSignal.Dtm.IChildDtmEvents.InstanceDataValueChangedParameters(childDtmSystemTag, changedAccessbileData);
            FdtSignal.Dtm.IChildDtmEvents.InstanceDataValueChanged.Execute<FdtSignal.Dtm.IChildDtmEvents, FdtSignal.Dtm.IChildDtmEvents.InstanceDataValueChangedParameters, VoidSignalResult>(parametersInstance, Logger, IncomingSignalConnector, true);
        }

        public void DeviceDataInfoChanged(Guid childDtmSystemTag, Fdt.FdtList<Fdt.IdReference> changedAccessbileData)
        {
            // The same tag-plus-list shape is used again, here for device data.
            FdtSignal.Dtm.IChildDtmEvents.DeviceDataInfoChangedParameters parametersInstance = new FdtSignal.Dtm.IChildDtmEvents.DeviceDataInfoChangedParameters(childDtmSystemTag, changedAccessbileData);
            FdtSignal.Dtm.IChildDtmEvents.DeviceDataInfoChanged.Execute<FdtSignal.Dtm.IChildDtmEvents, FdtSignal.Dtm.IChildDtmEvents.DeviceDataInfoChangedParameters, VoidSignalResult>(parametersInstance, Logger, IncomingSignalConnector, true);
        }

        public void GeneralChildDataChanged(Guid childDtmSystemTag)
        {
            // This is the smallest payload of the group: the child tag alone.
            FdtSignal.Dtm.IChildDtmEvents.GeneralChildDataChangedParameters parametersInstance = new FdtSignal.Dtm.IChildDtmEvents.GeneralChildDataChangedParameters(childDtmSystemTag);
            FdtSignal.Dtm.IChildDtmEvents.GeneralChildDataChanged.Execute<FdtSignal.Dtm.IChildDtmEvents, FdtSignal.Dtm.IChildDtmEvents.GeneralChildDataChangedParameters, VoidSignalResult>(parametersInstance, Logger, IncomingSignalConnector, true);
        }
    }
}
