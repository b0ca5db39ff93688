/*
 * Binds each signal key the topology manager handles to the private method that processes it, by
 * calling RegisterProcessingAction on the shared _SignalProcessor once per key.
 * ConfigureSignalProcessing does no processing of its own beyond building this table. Every
 * handler is passed as a method group, so the signal processor, not this method, decides when each
 * one runs. The keys come from two families, FdtSignal keys that follow the FDT interface paths
 * and CustomCodeSignal.CommonComponent keys, and both feed the same processor. A key left out here
 * gets no handler from this method, so a new signal needs a line here as well as its handler
 * method.
 */
using System;

using Fdt.Dtm.CommonComponent.Core.Signals;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    internal sealed partial class TopologyManager : ISignalConnector
    {
        /// <summary>
        /// Needs _SignalProcessor to be assigned before it runs, because every statement
        /// dereferences it. If the field were null, the first registration would throw
        /// NullReferenceException and none of the later keys would be registered. The registrations
        /// run top to bottom with no branching. An exception thrown by RegisterProcessingAction at
        /// any line therefore stops every registration after it, leaving only the earlier keys
        /// bound.
        /// </summary>
        private void ConfigureSignalProcessing()
        {

            // CommunicationChannel:
            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.IChannels.CommunicationChannelInfos.Get,
                ProcessGetCommunicationChannelInfo);

            // Both IChannels keys are property accessor keys ending in Get, and each maps to its
            // own handler. CommunicationChannelInfos.Get goes to the singular
            // ProcessGetCommunicationChannelInfo, so a search by key name alone will not find its
            // handler.
            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.IChannels.CommunicationChannels.Get,
                ProcessGetCommunicationChannels);

            // ChildChannel:
            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.ICommunicationChannel.ChildChannel.Communication,
                ProcessGetCommunication);

            // The ChildChannel keys have no Get or Set member, unlike the IChannels keys above.
            // Each is still routed to a handler named ProcessGet plus the key name; for example,
            // Scanning goes to ProcessGetScanning.
            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.ICommunicationChannel.ChildChannel.Scanning,
                ProcessGetScanning);

            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.ICommunicationChannel.ChildChannel.Subscription,
                ProcessGetSubscription);

            // SubTopology here is the ChildChannel entry key. The ISubTopology operations nested
            // under it are registered separately below, each with its own Begin handler, so
            // registering this key does not route any of them.
            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.ICommunicationChannel.ChildChannel.SubTopology,
                ProcessGetSubTopology);

            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.ICommunicationChannel.ChildChannel.SupportedProtocols,
                ProcessGetSupportedProtocols);

            
            // SubTopology:
            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ISubTopology.BeginValidateAddChild,
                ProcessBeginValidateAddChildCall);

            // Every ISubTopology key starts with Begin and maps to a handler ending in Call. The
            // validate keys (ValidateAddChild, ValidateRemoveChild, ValidateRepositionChild) and
            // the notification keys (ChildAdded, ChildRemoved, ChildRepositioned) are separate
            // entries with separate handlers, so each of the three child operations has two
            // registrations.
            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ISubTopology.BeginChildAdded,
                ProcessBeginChildAddedCall);

            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ISubTopology.BeginValidateRemoveChild,
                ProcessBeginValidateRemoveChildCall);

            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ISubTopology.BeginValidateRepositionChild,
                ProcessBeginValidateRepositionChildCall);

            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ISubTopology.BeginChildRemoved,
                ProcessBeginChildRemovedCall);

            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ISubTopology.BeginChildRepositioned,
                ProcessBeginChildRepositionedCall);

            // BeginSetChildrenAddresses has no validate counterpart in this group; it is the only
            // ISubTopology key registered without one.
            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ISubTopology.BeginSetChildrenAddresses,
                ProcessBeginSetChildrenAddressesCall);
            
            
            // NetworkData:
            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.INetworkData.GetAddressInfo,
                ProcessGetAddressInfoCall);

            // This FdtSignal.Dtm.INetworkData group mixes two key shapes. GetAddressInfo,
            // SetAddressInfo, GetNetworkDataInfo and SetNetworkData are flat method keys, while
            // the ActiveProtocols property is keyed by its accessors, ActiveProtocols.Get and
            // ActiveProtocols.Set.
            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.INetworkData.SetAddressInfo,
                ProcessSetAddressInfoCall);
            
            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.INetworkData.GetNetworkDataInfo,
                ProcessGetNetworkDataInfoCall);

            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.INetworkData.SetNetworkData,
                ProcessSetNetworkDataCall);

            // Three separate NetworkData key sets are registered in this method: these
            // FdtSignal.Dtm keys, the CustomCodeSignal change events further down, and the
            // DtmProxy.INetworkData keys in the proxy region. Each set has its own handlers, so an
            // operation name such as SetAddressInfo reaches ProcessSetAddressInfoCall or
            // ProcessDtmProxyNetworkDataSetAddressInfoCall, depending on which key arrives.
            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.INetworkData.ActiveProtocols.Get,
                ProcessGetActiveProtocolsCall);

            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.INetworkData.ActiveProtocols.Set,
                ProcessSetActiveProtocolsCall);
            
            
            // Ports:
            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.IPorts.BeginGetPortInfo,
                ProcessBeginGetPortInfo);


            // CommunicationChannel's channel controller:
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.IChannelController.SetCommunicationChannels,
                ProcessSetCommunicationChannelsCall);

            // The controller keys come from CustomCodeSignal.CommonComponent rather than
            // FdtSignal. SetCommunicationChannels and SetSupportedProtocols go to ProcessSet…Call
            // handlers, while the matching reads above (CommunicationChannels.Get and
            // ChildChannel.SupportedProtocols) go to ProcessGet handlers. A read and a write of
            // the same data therefore pass through two different registrations.
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.IChannelController.SetSupportedProtocols,
                ProcessSetSupportedProtocolsCall);


            // NetworkData's network data controller:
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.INetworkData.AddressInfoChanged,
                ProcessAddressInfoChangedEvent);

            // These two INetworkData change keys go to handlers ending in Event rather than Call.
            // They are the only CustomCodeSignal keys in this method whose handlers are named that
            // way. They share names with FdtSignal events registered later, but they are distinct
            // keys.
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.INetworkData.NetworkDataInfoChanged,
                ProcessNetworkDataInfoChangedEvent);
            
            // Topology:
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.ITopology.BeginAddChild,
                ProcessTopologyBeginAddChildCall);

            // The Frame.ITopology keys split into Begin operations (AddChild, GetDtm, MoveChild,
            // RemoveChild, RepositionChild, GetSupportedTypes) and plain Get queries (ChildNodes,
            // DeviceIdentInfo, DtmInfoList, ParentNodes, SiblingNodes). Each has its own
            // ProcessTopology handler, and none has a Cancel key registered in this method.
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.ITopology.BeginGetDtm,
                ProcessTopologyBeginGetDtmCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.ITopology.BeginMoveChild,
                ProcessTopologyBeginMoveChildCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.ITopology.BeginRemoveChild,
                ProcessTopologyBeginRemoveChildCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.ITopology.BeginRepositionChild,
                ProcessTopologyBeginRepositionChildCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.ITopology.BeginGetSupportedTypes,
                ProcessTopologyBeginGetSupportedTypesCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.ITopology.GetChildNodes,
                ProcessTopologyGetChildNodesCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.ITopology.GetDeviceIdentInfo,
                ProcessTopologyGetDeviceIdentInfoCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.ITopology.GetDtmInfoList,
                ProcessTopologyGetDtmInfoListCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.ITopology.GetParentNodes,
                ProcessTopologyGetParentNodesCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.ITopology.GetSiblingNodes,
                ProcessTopologyGetSiblingNodesCall);


            // PhysicalTopology:
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.IPhysicalTopology.BeginAddConnection,
                ProcessPhysicalTopologyBeginAddConnectionCall);

            // The four IPhysicalTopology keys all start with Begin and act on connections rather
            // than children. They map one to one onto ProcessPhysicalTopology handlers, and, like
            // the Topology group, none has a Cancel key registered here.
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.IPhysicalTopology.BeginGetConnections,
                ProcessPhysicalTopologyBeginGetConnectionsCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.IPhysicalTopology.BeginMoveConnection,
                ProcessPhysicalTopologyBeginMoveConnectionCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.IPhysicalTopology.BeginRemoveConnection,
                ProcessPhysicalTopologyBeginRemoveConnectionCall);
            
            
            
            #region DtmProxyAccess implementation.
            
            // Frame:
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.Dispose,
                ProcessDtmProxyDisposeCall);

            // Dispose is registered as an ordinary signal alongside the Get keys, so it reaches
            // ProcessDtmProxyDisposeCall through the same processor. The Get keys from
            // GetInstanceData to GetDtmMessaging each name a proxy facet whose own operations are
            // registered as separate keys in the groups below.
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetDtmSystemTag,
                ProcessDtmProxyGetDtmSystemTagCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetDtmSystemGuiLabel,
                ProcessDtmProxyGetDtmSystemGuiLabelCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetDtmType,
                ProcessDtmProxyGetDtmTypeCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetInstanceData,
                ProcessDtmProxyGetInstanceDataCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetDeviceData,
                ProcessDtmProxyGetDeviceDataCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetNetworkData,
                ProcessDtmProxyGetNetworkDataCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetProcessData,
                ProcessDtmProxyGetProcessDataCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetHardwareInformation,
                ProcessDtmProxyGetHardwareInformationCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetComparison,
                ProcessDtmProxyGetComparisonCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetReporting,
                ProcessDtmProxyGetReportingCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetPorts,
                ProcessDtmProxyGetPortsCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetDtmMessaging,
                ProcessDtmProxyGetDtmMessagingCall);

            // Unlike GetInstanceData through GetDtmMessaging, GetDtmProxyRoleAccess has no facet
            // group of its own further down this method.
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetDtmProxyRoleAccess,
                ProcessDtmProxyGetDtmProxyRoleAccessCall);

            
            
            // Comparison:
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IComparison.BeginDeviceDataCompare,
                ProcessDtmProxyComparisonBeginDeviceDataCompareCall);

            // Comparison has Begin and Cancel keys for both device data and instance data, four
            // registrations in all. Each has its own handler, so the device and instance variants
            // never share a key.
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IComparison.BeginInstanceDataCompare,
                ProcessDtmProxyComparisonBeginInstanceDataCompareCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IComparison.CancelDeviceDataCompare,
                ProcessDtmProxyComparisonCancelDeviceDataCompareCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IComparison.CancelInstanceDataCompare,
                ProcessDtmProxyComparisonCancelInstanceDataCompareCall);


            // DeviceData:
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData.BeginGetDataInfo,
                ProcessDtmProxyDeviceDataBeginGetDataInfoCall);

            // DeviceData pairs each Begin key (GetDataInfo, Read, Write) with a Cancel key and
            // adds GetModifiedInDevice. It then ends with two FdtSignal.Frame event keys, so this
            // group mixes CustomCodeSignal request keys and FdtSignal event keys under one
            // interface name.
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData.CancelGetDataInfo,
                ProcessDtmProxyDeviceDataCancelGetDataInfoCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData.BeginRead,
                ProcessDtmProxyDeviceDataBeginReadCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData.CancelRead,
                ProcessDtmProxyDeviceDataCancelReadCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData.BeginWrite,
                ProcessDtmProxyDeviceDataBeginWriteCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData.CancelWrite,
                ProcessDtmProxyDeviceDataCancelWriteCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData.GetModifiedInDevice,
                ProcessDtmProxyDeviceDataGetModifiedInDeviceCall);

            // DataInfoChanged and ModifiedInDeviceChanged come from FdtSignal.Frame, not
            // CustomCodeSignal, and their handlers end in EventCall. Every FdtSignal.Frame key in
            // this method follows that naming, which separates the event registrations from the
            // request ones.
            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Frame.DtmProxy.IDeviceData.DataInfoChanged,
                ProcessDtmProxyDeviceDataDataInfoChangedEventCall);

            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Frame.DtmProxy.IDeviceData.ModifiedInDeviceChanged,
                ProcessDtmProxyDeviceDataModifiedInDeviceChangedEventCall);



            // DtmMessaging:
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmMessaging.BeginSendMessages,
                ProcessDtmProxyDtmMessagingBeginSendMessagesCall);

            // These proxy messaging keys have counterparts in the FdtSignal.Dtm.IDtmMessaging
            // region at the end of the method. Those counterparts map to ProcessBeginSendMessages,
            // ProcessCancelSendMessages and ProcessGetPrivateMessageTypes, so the two sets are
            // distinct keys with distinct handlers.
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmMessaging.CancelSendMessages,
                ProcessDtmProxyDtmMessagingCancelSendMessagesCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmMessaging.GetPrivateMessageTypes,
                ProcessDtmProxyDtmMessagingGetPrivateMessageTypesCall);



            // HardwareInformation:
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IHardwareInformation.BeginHardwareScan,
                ProcessDtmProxyHardwareInformationBeginHardwareScanCall);

            // HardwareInformation registers only a Begin and Cancel pair for the hardware scan,
            // with no change event key.
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IHardwareInformation.CancelHardwareScan,
                ProcessDtmProxyHardwareInformationCancelHardwareScanCall);


            // InstanceData:
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IInstanceData.BeginGetDataInfo,
                ProcessDtmProxyInstanceDataBeginGetDataInfoCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IInstanceData.CancelGetDataInfo,
                ProcessDtmProxyInstanceDataCancelGetDataInfoCall);

            // InstanceData mirrors DeviceData, with Begin and Cancel pairs for GetDataInfo, Read
            // and Write. Its modified-flag key is GetModifiedInDtm rather than
            // GetModifiedInDevice, and it has three event keys instead of two.
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IInstanceData.BeginRead,
                ProcessDtmProxyInstanceDataBeginReadCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IInstanceData.CancelRead,
                ProcessDtmProxyInstanceDataCancelReadCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IInstanceData.BeginWrite,
                ProcessDtmProxyInstanceDataBeginWriteCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IInstanceData.CancelWrite,
                ProcessDtmProxyInstanceDataCancelWriteCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IInstanceData.GetModifiedInDtm,
                ProcessDtmProxyInstanceDataGetModifiedInDtmCall);

            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Frame.DtmProxy.IInstanceData.DataInfoChanged,
                ProcessDtmProxyInstanceDataDataInfoChangedEventCall);

            // DataValueChanged appears only in the InstanceData group; DeviceData has no matching
            // event key in this method.
            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Frame.DtmProxy.IInstanceData.DataValueChanged,
                ProcessDtmProxyInstanceDataDataValueChangedEventCall);

            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Frame.DtmProxy.IInstanceData.ModifiedInDtmChanged,
                ProcessDtmProxyInstanceDataModifiedInDtmChangedEventCall);



            // NetworkData:
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData.GetAddressInfo,
                ProcessDtmProxyNetworkDataGetAddressInfoCall);

            // Proxy NetworkData uses the flat keys GetActiveProtocols and SetActiveProtocols,
            // whereas the FdtSignal.Dtm.INetworkData group registers ActiveProtocols.Get and
            // ActiveProtocols.Set. Both shapes lead to separate handlers.
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData.GetNetworkDataInfo,
                ProcessDtmProxyNetworkDataGetNetworkDataInfoCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData.SetAddressInfo,
                ProcessDtmProxyNetworkDataSetAddressInfoCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData.SetNetworkData,
                ProcessDtmProxyNetworkDataSetNetworkDataCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData.GetActiveProtocols,
                ProcessDtmProxyNetworkDataGetActiveProtocolsCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData.SetActiveProtocols,
                ProcessDtmProxyNetworkDataSetActiveProtocolsCall);

            // These two FdtSignal.Frame change events share their names with the
            // CustomCodeSignal.CommonComponent.INetworkData events registered earlier, but they
            // are different keys. They go to ProcessDtmProxyNetworkData…EventCall handlers instead
            // of ProcessAddressInfoChangedEvent and ProcessNetworkDataInfoChangedEvent.
            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Frame.DtmProxy.INetworkData.AddressInfoChanged,
                ProcessDtmProxyNetworkDataAddressInfoChangedEventCall);

            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Frame.DtmProxy.INetworkData.NetworkDataInfoChanged,
                ProcessDtmProxyNetworkDataNetworkDataInfoChangedEventCall);
            
            
            // Ports:
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IPorts.BeginGetPortInfo,
                ProcessDtmProxyPortsBeginGetPortInfoCall);


            // ProcessData:
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IProcessData.BeginGetProcessData,
                ProcessDtmProxyProcessDataBeginGetProcessDataCall);

            // Ports appear twice in this method. FdtSignal.Dtm.IPorts.BeginGetPortInfo goes to
            // ProcessBeginGetPortInfo, and the proxy's BeginGetPortInfo goes to
            // ProcessDtmProxyPortsBeginGetPortInfoCall. ProcessData has no Cancel key, and the
            // handler name here spells the key's IO as Io, which matters when searching.
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IProcessData.SetIOSignalInfo,
                ProcessDtmProxyProcessDataSetIoSignalInfoCall);

            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Frame.DtmProxy.IProcessData.ProcessDataChanged,
                ProcessDtmProxyProcessDataProcessDataChangedEventCall);


            // Reporting:
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IReporting.BeginGenerateReport,
                ProcessDtmProxyReportingBeginGenerateReportCall);

            // Reporting pairs BeginGenerateReport with CancelGenerateReport and adds GetReports,
            // which closes the DtmProxyAccess region.
            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IReporting.CancelGenerateReport,
                ProcessDtmProxyReportingCancelGenerateReportCall);

            _SignalProcessor.RegisterProcessingAction(
                CustomCodeSignal.CommonComponent.Frame.DtmProxy.IReporting.GetReports,
                ProcessDtmProxyReportingGetReportsCall);
            
            #endregion


            #region ProcessSignals of the DtmMessaging Part

            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.IDtmMessaging.BeginSendMessages,
                ProcessBeginSendMessages);

            // These last three keys come from FdtSignal.Dtm rather than the proxy namespace, and
            // their handlers have neither the DtmProxy prefix nor the Call suffix.
            // PrivateMessageTypes is keyed as a property accessor, PrivateMessageTypes.Get, while
            // the proxy side uses the flat GetPrivateMessageTypes.
            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.IDtmMessaging.CancelSendMessages,
                ProcessCancelSendMessages);

            _SignalProcessor.RegisterProcessingAction(
                FdtSignal.Dtm.IDtmMessaging.PrivateMessageTypes.Get,
                ProcessGetPrivateMessageTypes);
            #endregion

        }
    }
}
