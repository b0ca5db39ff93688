/*
 * Declares the signals of the DTM proxy and of each service it exposes. IDtmProxy has a Dispose
 * action, one read-only property signal group per proxy property and a function signal for role
 * access. Nested classes follow for comparison, device data, messaging, hardware information and
 * instance data. In them, every Begin action is flagged ProcessAsynchronously and each Cancel
 * counterpart has no flags. Notification signals use SignalType with a parameter class and
 * VoidSignalResult. The parameter classes that derive from DeviceRoleAccessParameters pass their
 * adapter's DeviceRoleContainer to the base constructor.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;
using Fdt.Frame;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{

    internal static partial class FdtSignal
    {

        internal static partial class Frame
        {

            internal static partial class DtmProxy
            {

                /// <summary>
                /// Groups the signals for the proxy object itself. The property groups reach the
                /// proxy's service objects, whose operations use the nested classes below.
                /// </summary>
                internal class IDtmProxy
                {
                    /// <summary>
                    /// Dispose is created with the name alone, so it carries no SignalFeatures
                    /// flags.
                    /// </summary>
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IDtmProxy> Dispose =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IDtmProxy>("Dispose");
                    /// <summary>
                    /// In each ReadonlyPropertyActionSignalGroup, the second generic argument is
                    /// the type of the property value. Here the system tag is a Guid.
                    /// </summary>
                    public static readonly ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, Guid> DtmSystemTag =
                        new ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, Guid>("DtmSystemTag");
                    public static readonly ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, string> DtmSystemGuiLabel =
                        new ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, string>("DtmSystemGuiLabel");
                    /// <summary>
                    /// TypeInfo is the value type of the DtmType property group.
                    /// </summary>
                    public static readonly ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, TypeInfo> DtmType =
                        new ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, TypeInfo>("DtmType");
                    /// <summary>
                    /// The DataAccess prefix stops the name from binding to the IInstanceData
                    /// signal class nested in this DtmProxy class, which a bare name would resolve
                    /// to here. DeviceData below is qualified for the same reason.
                    /// </summary>
                    public static readonly ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, DataAccess.IInstanceData> InstanceData =
                        new ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, DataAccess.IInstanceData>("InstanceData");
                    public static readonly ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, DataAccess.IDeviceData> DeviceData =
                        new ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, DataAccess.IDeviceData>("DeviceData");
                    /// <summary>
                    /// The Network and IO names are fully qualified, so the value types are the
                    /// interfaces from those namespaces.
                    /// </summary>
                    public static readonly ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, Fdt.Dtm.Network.INetworkData> NetworkData =
                        new ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, Fdt.Dtm.Network.INetworkData>("NetworkData");
                    public static readonly ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, Fdt.Dtm.IO.IProcessData> ProcessData =
                        new ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, Fdt.Dtm.IO.IProcessData>("ProcessData");
                    /// <summary>
                    /// The Fdt.Dtm prefix matters for IHardwareInformation, IComparison and
                    /// IDtmMessaging because classes with those names are nested in this DtmProxy
                    /// class. Without it, these property groups would be typed with the signal
                    /// classes.
                    /// </summary>
                    public static readonly ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, Fdt.Dtm.IHardwareInformation> HardwareInformation =
                        new ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, Fdt.Dtm.IHardwareInformation>("HardwareInformation");
                    public static readonly ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, Fdt.Dtm.IComparison> Comparison =
                        new ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, Fdt.Dtm.IComparison>("Comparison");
                    public static readonly ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, Fdt.Dtm.IReporting> Reporting =
                        new ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, Fdt.Dtm.IReporting>("Reporting");
                    /// <summary>
                    /// Ports uses the IPorts interface from the Fdt.Dtm.Network namespace.
                    /// </summary>
                    public static readonly ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, Fdt.Dtm.Network.IPorts> Ports =
                        new ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, Fdt.Dtm.Network.IPorts>("Ports");
                    public static readonly ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, Fdt.Dtm.IDtmMessaging> DtmMessaging =
                        new ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmProxy, Fdt.Dtm.IDtmMessaging>("DtmMessaging");
                    /// <summary>
                    /// A FunctionSignalType, unlike the action signals, declares a result type.
                    /// Here the result is the IDtmProxyRoleAccess object.
                    /// </summary>
                    public static readonly FunctionSignalType<FdtSignal.Frame.DtmProxy.IDtmProxy, IDtmProxyRoleAccess> GetDtmProxyRoleAccess =
                        new FunctionSignalType<FdtSignal.Frame.DtmProxy.IDtmProxy, IDtmProxyRoleAccess>("GetDtmProxyRoleAccess");
                }
                #region IComparison
                /// <summary>
                /// Holds compare signals for device data and for instance data, each a Begin/Cancel
                /// pair.
                /// </summary>
                internal class IComparison
                {
                    /// <summary>
                    /// The Begin form is processed asynchronously.
                    /// </summary>
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IComparison> BeginDeviceDataCompare =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IComparison>("BeginDeviceDataCompare",
                                                                                     SignalFeatures.ProcessAsynchronously);
                    /// <summary>
                    /// The Cancel form is created without flags.
                    /// </summary>
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IComparison> CancelDeviceDataCompare =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IComparison>("CancelDeviceDataCompare");
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IComparison> BeginInstanceDataCompare =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IComparison>("BeginInstanceDataCompare",
                                                                                     SignalFeatures.ProcessAsynchronously);
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IComparison> CancelInstanceDataCompare =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IComparison>("CancelInstanceDataCompare");
                }
                #endregion
                #region IDeviceData
                /// <summary>
                /// Holds the device-data signals: get data info, read and write, each with a Cancel
                /// counterpart. It also has the internal ModifiedInDevice property group and two
                /// change notifications.
                /// </summary>
                internal class IDeviceData
                {
                    /// <summary>
                    /// The payload of DataInfoChanged. The base constructor reads
                    /// deviceDataSignalAdapter.DeviceRoleContainer before anything else runs, so a
                    /// null adapter throws a NullReferenceException and no property is assigned.
                    /// </summary>
                    public class DataInfoChangedParameters : Dtm.IDtm.DeviceRoleAccessParameters
                    {
                        /// <summary>
                        /// All three properties have public setters, so a handler can replace them
                        /// after construction.
                        /// </summary>
                        public DtmProxyDeviceDataSignalAdapter DeviceDataSignalAdapter { get; set; }
                        public Guid DtmSystemTag { get; set; }
                        /// <summary>
                        /// The ids whose data info changed. The list is stored as passed, without a
                        /// copy or a null check.
                        /// </summary>
                        public FdtList<IdReference> ChangedAccessibleData { get; set; }
                        internal DataInfoChangedParameters(DtmProxyDeviceDataSignalAdapter deviceDataSignalAdapter, Guid dtmSystemTag,
                                                           FdtList<IdReference> changedAccessibleData)
                            : base(deviceDataSignalAdapter.DeviceRoleContainer)
                        {
                            DeviceDataSignalAdapter = deviceDataSignalAdapter;
                            DtmSystemTag = dtmSystemTag;
                            ChangedAccessibleData = changedAccessibleData;
                        }
                    }
                    /// <summary>
                    /// The payload of ModifiedInDeviceChanged. It follows the same constructor
                    /// pattern as DataInfoChangedParameters, so it also fails on a null adapter
                    /// before anything is set.
                    /// </summary>
                    public class ModifiedInDeviceChangedParameters : Dtm.IDtm.DeviceRoleAccessParameters
                    {
                        public DtmProxyDeviceDataSignalAdapter DeviceDataSignalAdapter { get; set; }
                        public Guid DtmSystemTag { get; set; }
                        /// <summary>
                        /// The flag is stored unchanged from the constructor argument.
                        /// </summary>
                        public bool ModifiedOnline { get; set; }
                        internal ModifiedInDeviceChangedParameters(DtmProxyDeviceDataSignalAdapter deviceDataSignalAdapter, Guid dtmSystemTag, bool modifiedOnline)
                            : base(deviceDataSignalAdapter.DeviceRoleContainer)
                        {
                            DeviceDataSignalAdapter = deviceDataSignalAdapter;
                            DtmSystemTag = dtmSystemTag;
                            ModifiedOnline = modifiedOnline;
                        }
                    }
                    /// <summary>
                    /// Get data info declares no result type, unlike BeginRead and BeginWrite
                    /// below.
                    /// </summary>
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IDeviceData> BeginGetDataInfo =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IDeviceData>("BeginGetDataInfo",
                                                                                     SignalFeatures.ProcessAsynchronously);
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IDeviceData> CancelGetDataInfo =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IDeviceData>("CancelGetDataInfo");
                    /// <summary>
                    /// The second generic argument gives this action a result type,
                    /// FdtList&lt;ResponseInfo&gt;. BeginWrite declares the same type.
                    /// </summary>
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IDeviceData, FdtList<ResponseInfo>> BeginRead =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IDeviceData, FdtList<ResponseInfo>>("BeginRead",
                                                                                                             SignalFeatures.ProcessAsynchronously);
                    /// <summary>
                    /// The cancel signal for BeginRead has no flags and no result type.
                    /// </summary>
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IDeviceData> CancelRead =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IDeviceData>("CancelRead");
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IDeviceData, FdtList<ResponseInfo>> BeginWrite =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IDeviceData, FdtList<ResponseInfo>>("BeginWrite",
                                                                                                             SignalFeatures.ProcessAsynchronously);
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IDeviceData> CancelWrite =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IDeviceData>("CancelWrite");
                    /// <summary>
                    /// This is the only signal in this file flagged SignalFeatures.Internal.
                    /// ModifiedInDtm in IInstanceData has no flags.
                    /// </summary>
                    public static readonly ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDeviceData, ModificationInDevice> ModifiedInDevice =
                        new ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDeviceData, ModificationInDevice>("ModifiedInDevice",
                                                                                            SignalFeatures.Internal);
                    /// <summary>
                    /// A notification signal. Its payload type is DataInfoChangedParameters, and
                    /// VoidSignalResult means no result value comes back.
                    /// </summary>
                    public static readonly SignalType<FdtSignal.Frame.DtmProxy.IDeviceData, DataInfoChangedParameters, VoidSignalResult> DataInfoChanged =
                      new SignalType<FdtSignal.Frame.DtmProxy.IDeviceData, DataInfoChangedParameters, VoidSignalResult>("DataInfoChanged");
                    /// <summary>
                    /// Raised with a ModifiedInDeviceChangedParameters payload and also returns no
                    /// value.
                    /// </summary>
                    public static readonly SignalType<FdtSignal.Frame.DtmProxy.IDeviceData, ModifiedInDeviceChangedParameters, VoidSignalResult> ModifiedInDeviceChanged =
                      new SignalType<FdtSignal.Frame.DtmProxy.IDeviceData, ModifiedInDeviceChangedParameters, VoidSignalResult>("ModifiedInDeviceChanged");
                }
                #endregion
                #region IDtmMessaging
                /// <summary>
                /// Holds the messaging signals of the proxy: send messages with cancel, the private
                /// message types property and the parameters for a DTM-specific event.
                /// </summary>
                internal class IDtmMessaging
                {
                    /// <summary>
                    /// Unlike the data-change parameter classes, this one does not derive from
                    /// DeviceRoleAccessParameters. It reads nothing from the adapter, so a null
                    /// adapter is accepted and stored.
                    /// </summary>
                    public class DtmSpecificEventOccurredParameters
                    {
                        public DtmProxyDtmMessagingSignalAdapter DtmMessagesSignalAdapter { get; set; }
                        /// <summary>
                        /// The event messages are stored as given, with public setters.
                        /// </summary>
                        public FdtList<DtmEventMessage> EventMessages { get; set; }
                        internal DtmSpecificEventOccurredParameters(DtmProxyDtmMessagingSignalAdapter dtmMessagesSignalAdapter, FdtList<DtmEventMessage> eventMessages)
                        {
                            DtmMessagesSignalAdapter = dtmMessagesSignalAdapter;
                            EventMessages = eventMessages;
                        }
                    }
                    /// <summary>
                    /// The result of this action is a list of DtmResponseMessage.
                    /// </summary>
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IDtmMessaging, FdtList<DtmResponseMessage>> BeginSendMessages =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IDtmMessaging, FdtList<DtmResponseMessage>>("BeginSendMessages",
                                                                                                                     SignalFeatures.ProcessAsynchronously);
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IDtmMessaging> CancelSendMessages =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IDtmMessaging>("CancelSendMessages");
                    /// <summary>
                    /// Exposes the DtmMessageTypes value as a read-only property signal group with
                    /// no flags.
                    /// </summary>
                    public static readonly ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmMessaging, DtmMessageTypes> PrivateMessageTypes =
                        new ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IDtmMessaging, DtmMessageTypes>("PrivateMessageTypes");
                }
                #endregion
                #region IHardwareInformation
                /// <summary>
                /// Holds only a hardware scan pair: an asynchronous Begin and an unflagged Cancel.
                /// </summary>
                internal class IHardwareInformation
                {
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IHardwareInformation> BeginHardwareScan =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IHardwareInformation>("BeginHardwareScan",
                                                                                              SignalFeatures.ProcessAsynchronously);
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IHardwareInformation> CancelHardwareScan =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IHardwareInformation>("CancelHardwareScan");
                }
                #endregion
                #region IInstanceData
                internal partial class IInstanceData
                {
                    /// <summary>
                    /// Mirrors the device-data DataInfoChangedParameters, but holds an
                    /// instance-data adapter. The base constructor again reads the adapter's
                    /// DeviceRoleContainer first, so a null adapter throws.
                    /// </summary>
                    public class DataInfoChangedParameters : Dtm.IDtm.DeviceRoleAccessParameters
                    {
                        public DtmProxyInstanceDataSignalAdapter InstanceDataSignalAdapter { get; set; }
                        public Guid DtmSystemTag { get; set; }
                        public FdtList<IdReference> ChangedAccessibleData { get; set; }
                        internal DataInfoChangedParameters(DtmProxyInstanceDataSignalAdapter instanceDataSignalAdapter, Guid dtmSystemTag,
                                                           FdtList<IdReference> changedAccessibleData)
                            : base(instanceDataSignalAdapter.DeviceRoleContainer)
                        {
                            InstanceDataSignalAdapter = instanceDataSignalAdapter;
                            DtmSystemTag = dtmSystemTag;
                            // The changed ids are kept as the same list reference that was passed
                            // in.
                            ChangedAccessibleData = changedAccessibleData;
                        }
                    }

                    public partial class DataValueChangedParameters : Dtm.IDtm.DeviceRoleAccessParameters
                    {
                        /// <summary>
                        /// The adapter and the system tag have public setters and no initial values
                        /// in this part of the class.
                        /// </summary>
                        public DtmProxyInstanceDataSignalAdapter InstanceDataSignalAdapter { get; set; }
                        public Guid DtmSystemTag { get; set; }
                    }
                    /// <summary>
                    /// The instance-data Begin signals match the device-data ones in names, flags
                    /// and ResponseInfo result types.
                    /// </summary>
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IInstanceData> BeginGetDataInfo =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IInstanceData>("BeginGetDataInfo",
                                                                                     SignalFeatures.ProcessAsynchronously);
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IInstanceData> CancelGetDataInfo =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IInstanceData>("CancelGetDataInfo");
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IInstanceData, FdtList<ResponseInfo>> BeginRead =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IInstanceData, FdtList<ResponseInfo>>("BeginRead",
                                                                                                             SignalFeatures.ProcessAsynchronously);
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IInstanceData> CancelRead =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IInstanceData>("CancelRead");
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IInstanceData, FdtList<ResponseInfo>> BeginWrite =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IInstanceData, FdtList<ResponseInfo>>("BeginWrite",
                                                                                                             SignalFeatures.ProcessAsynchronously);
                    public static readonly ActionSignalType<FdtSignal.Frame.DtmProxy.IInstanceData> CancelWrite =
                        new ActionSignalType<FdtSignal.Frame.DtmProxy.IInstanceData>("CancelWrite");
                    /// <summary>
                    /// Unlike ModifiedInDevice, this property group has no Internal flag.
                    /// </summary>
                    public static readonly ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IInstanceData, ModificationInDtm> ModifiedInDtm =
                        new ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.DtmProxy.IInstanceData, ModificationInDtm>("ModifiedInDtm");
                    public static readonly SignalType<FdtSignal.Frame.DtmProxy.IDtmMessaging, DtmMessageTypes> DtmSpecificEventOccurred =
                        new SignalType<FdtSignal.Frame.DtmProxy.IDtmMessaging, DtmMessageTypes>("DtmSpecificEventOccurred");
                    /// <summary>
                    /// Raised with the instance-data DataInfoChangedParameters declared above and
                    /// returns no value.
                    /// </summary>
                    public static readonly SignalType<FdtSignal.Frame.DtmProxy.IInstanceData, DataInfoChangedParameters, VoidSignalResult> DataInfoChanged =
                      new SignalType<FdtSignal.Frame.DtmProxy.IInstanceData, DataInfoChangedParameters, VoidSignalResult>("DataInfoChanged");
                    /// <summary>
                    /// Raised with a DataValueChangedParameters payload and returns no value.
                    /// </summary>
                    public static readonly SignalType<FdtSignal.Frame.DtmProxy.IInstanceData, DataValueChangedParameters, VoidSignalResult> DataValueChanged =
                      new SignalType<FdtSignal.Frame.DtmProxy.IInstanceData, DataValueChangedParameters, VoidSignalResult>("DataValueChanged");
                    /// <summary>
                    /// Uses a ModifiedInDtmChangedParameters payload and returns no value.
                    /// </summary>
                    public static readonly SignalType<FdtSignal.Frame.DtmProxy.IInstanceData, ModifiedInDtmChangedParameters, VoidSignalResult> ModifiedInDtmChanged =
                      new SignalType<FdtSignal.Frame.DtmProxy.IInstanceData, ModifiedInDtmChangedParameters, VoidSignalResult>("ModifiedInDtmChanged");
                }
                #endregion
            }
        }
    }
}
