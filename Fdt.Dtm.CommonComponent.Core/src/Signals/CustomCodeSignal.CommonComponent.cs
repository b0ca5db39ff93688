/*
 * Defines a fixed catalogue of signal descriptors, each a static readonly field that is built once
 * when its class is initialised and then shared by every reader. Each nested class groups
 * descriptors under an owner type, and that owner is also the first generic argument, so signals
 * with the same name string under different owners are still different generic types. SignalType
 * fields carry an optional parameter type and a result type, while ReadonlyPropertySignalGroup
 * fields carry one value type. Parameter classes are built only inside this assembly through
 * internal constructors, and their getters have private setters, so outside code can read the
 * values but not reassign them.
 */
#pragma warning disable 1591

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    using System.Collections.Generic;


    internal static partial class CustomCodeSignal
    {
        internal static partial class CommonComponent
        {
            internal partial class IDtmLifetimeInformation
            {
                /// <summary>
                /// The value type is Guid, and the name string repeats the field name.
                /// SignalFeatures.CustomCode is passed here, as it is for every
                /// ReadonlyPropertySignalGroup in this file.
                /// </summary>
                public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, global::System.Guid> ActiveDeviceType = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, global::System.Guid>("ActiveDeviceType", SignalFeatures.CustomCode);

                /// <summary>
                /// This signal and the two device-type lookups below are built from the name alone,
                /// without SignalFeatures.CustomCode, unlike every other SignalType in this file.
                /// The parameter type wraps the Guid of the device type to make active.
                /// </summary>
                public readonly static SignalType<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, SetActiveDeviceTypeParameters, VoidSignalResult> SetActiveDeviceType = new SignalType<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, SetActiveDeviceTypeParameters, VoidSignalResult>("SetActiveDeviceType");

                /// <summary>
                /// Uses the two-argument SignalType form, which has no parameter type: the caller
                /// passes nothing and receives an IEnumerable of ITypeConfiguration.
                /// </summary>
                public readonly static SignalType<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, global::System.Collections.Generic.IEnumerable<Fdt.Dtm.CommonComponent.Contract.Configuration.ITypeConfiguration>> GetDeviceTypes = new SignalType<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, global::System.Collections.Generic.IEnumerable<Fdt.Dtm.CommonComponent.Contract.Configuration.ITypeConfiguration>>("GetDeviceTypes");

                /// <summary>
                /// Returns one ITypeConfiguration. The Guid to look up travels in
                /// GetDeviceTypeParameters.Identifier, a separate class from
                /// SetActiveDeviceTypeParameters even though both wrap a single Guid.
                /// </summary>
                public readonly static SignalType<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, GetDeviceTypeParameters, global::Fdt.Dtm.CommonComponent.Contract.Configuration.ITypeConfiguration> GetDeviceType = new SignalType<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, GetDeviceTypeParameters, global::Fdt.Dtm.CommonComponent.Contract.Configuration.ITypeConfiguration>("GetDeviceType");

                /// <summary>
                /// Exposes a sequence of CompatibleDatasetFormat values as a read-only property,
                /// not as a request signal.
                /// </summary>
                public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, global::System.Collections.Generic.IEnumerable<Fdt.Dtm.CommonComponent.Contract.Configuration.CompatibleDatasetFormat>> CompatibleDatasetFormats = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, global::System.Collections.Generic.IEnumerable<Fdt.Dtm.CommonComponent.Contract.Configuration.CompatibleDatasetFormat>>("CompatibleDatasetFormats", SignalFeatures.CustomCode);

                /// <summary>
                /// A property group with this same name string is also declared under
                /// UserInterface.IUserInterfaceComponent. Because the owner type arguments differ,
                /// the two fields have different generic types.
                /// </summary>
                public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, string> DtmRootPath = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, string>("DtmRootPath", SignalFeatures.CustomCode);

                /// <summary>
                /// This Guid is a property of the lifetime group. Each change-notification
                /// parameter class below carries its own DtmSystemTag, which is set when that
                /// object is constructed.
                /// </summary>
                public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, global::System.Guid> DtmSystemTag = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, global::System.Guid>("DtmSystemTag", SignalFeatures.CustomCode);

                /// <summary>
                /// Typed to the IDtmCustomSettings contract, so readers get the interface rather
                /// than a concrete settings class.
                /// </summary>
                public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, global::Fdt.Dtm.CommonComponent.Contract.IDtmCustomSettings> CustomSettings = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, global::Fdt.Dtm.CommonComponent.Contract.IDtmCustomSettings>("CustomSettings", SignalFeatures.CustomCode);

                /// <summary>
                /// Here UserInfo is read as a property. The user-interface group further down
                /// obtains the same type through the GetUserInfo request signal instead.
                /// </summary>
                public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, global::Fdt.UserInfo> UserInfo = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, global::Fdt.UserInfo>("UserInfo", SignalFeatures.CustomCode);

                public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, string> DtmSystemGuiLabel = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, string>("DtmSystemGuiLabel", SignalFeatures.CustomCode);

                /// <summary>
                /// Carries an IdentityInfo value from the contract's Configuration namespace, the
                /// same namespace that supplies the device-type configurations above.
                /// </summary>
                public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, global::Fdt.Dtm.CommonComponent.Contract.Configuration.IdentityInfo> DtmIdentity = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, global::Fdt.Dtm.CommonComponent.Contract.Configuration.IdentityInfo>("DtmIdentity", SignalFeatures.CustomCode);

                /// <summary>
                /// DtmState is both the field name and the simple name of its value type. The type
                /// is written fully qualified so it resolves to the contract enum or class, not to
                /// this field.
                /// </summary>
                public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, Fdt.Dtm.CommonComponent.Contract.DtmState> DtmState = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, Fdt.Dtm.CommonComponent.Contract.DtmState>("DtmState", SignalFeatures.CustomCode);

                /// <summary>
                /// OnlineState is written without a namespace, so it must resolve through the
                /// enclosing namespaces or the using directives of this file.
                /// </summary>
                public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, OnlineState> DtmOnlineState = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, OnlineState>("DtmOnlineState", SignalFeatures.CustomCode);

                /// <summary>
                /// Carries the argument of SetActiveDeviceType. The internal constructor is the
                /// only member shown that sets DeviceTypeId, and the setter is private, so the
                /// value is fixed once the object exists.
                /// </summary>
                public class SetActiveDeviceTypeParameters
                {

                    public global::System.Guid DeviceTypeId { get; private set; }

                    /// <summary>
                    /// Stores the argument as given, with no check on its value.
                    /// </summary>
                    internal SetActiveDeviceTypeParameters(global::System.Guid deviceTypeId)
                    {
                        DeviceTypeId = deviceTypeId;
                    }
                }

                /// <summary>
                /// Carries the argument of GetDeviceType. As with the other parameter classes,
                /// construction is limited to this assembly.
                /// </summary>
                public class GetDeviceTypeParameters
                {

                    public global::System.Guid Identifier { get; private set; }

                    /// <summary>
                    /// Stores the identifier unchanged. Any validation of whether it names a known
                    /// device type is left to whatever handles the signal.
                    /// </summary>
                    internal GetDeviceTypeParameters(global::System.Guid identifier)
                    {
                        Identifier = identifier;
                    }
                }
            }

            /// <summary>
            /// Groups the function-related signals. Unlike the lifetime group's request signals,
            /// both signals here pass SignalFeatures.CustomCode.
            /// </summary>
            internal class IFunctionController
            {
                /// <summary>
                /// Pairs a FunctionInfo with a role Guid in one parameter object, so a single
                /// signal definition serves every role.
                /// </summary>
                public readonly static SignalType<CustomCodeSignal.CommonComponent.IFunctionController, SetFunctionsParameters, VoidSignalResult> SetFunctions = new SignalType<CustomCodeSignal.CommonComponent.IFunctionController, SetFunctionsParameters, VoidSignalResult>("SetFunctions", SignalFeatures.CustomCode);

                /// <summary>
                /// Forwards one DtmEventMessage wrapped in SendUiFunctionEventParameters. Like
                /// SetFunctions, it returns VoidSignalResult.
                /// </summary>
                public readonly static SignalType<CustomCodeSignal.CommonComponent.IFunctionController, SendUiFunctionEventParameters, VoidSignalResult> SendUiFunctionEvent = new SignalType<CustomCodeSignal.CommonComponent.IFunctionController, SendUiFunctionEventParameters, VoidSignalResult>("SendUiFunctionEvent", SignalFeatures.CustomCode);

                /// <summary>
                /// Does not derive from DeviceRoleAccessParameters, so no device role container
                /// travels with it, unlike the data-change classes further down.
                /// </summary>
                public class SetFunctionsParameters
                {

                    public global::Fdt.Dtm.Functions.FunctionInfo FunctionInfo { get; private set; }

                    public global::System.Guid RoleId { get; private set; }

                    /// <summary>
                    /// Both values are assigned with no null or empty check, so a null FunctionInfo
                    /// is stored as it is.
                    /// </summary>
                    internal SetFunctionsParameters(global::Fdt.Dtm.Functions.FunctionInfo functionInfo, global::System.Guid roleId)
                    {
                        FunctionInfo = functionInfo;
                        RoleId = roleId;
                    }
                }

                public class SendUiFunctionEventParameters
                {

                    public DtmEventMessage EventMessage { get; private set; }

                    /// <summary>
                    /// Stores the message reference directly. No copy is made in this constructor.
                    /// </summary>
                    internal SendUiFunctionEventParameters(DtmEventMessage eventMessage)
                    {
                        EventMessage = eventMessage;
                    }
                }
            }

            /// <summary>
            /// Groups the network-related change notifications. Both signals return
            /// VoidSignalResult and pass SignalFeatures.CustomCode.
            /// </summary>
            internal class INetworkData
            {
                /// <summary>
                /// AddressInfoChanged and NetworkDataInfoChanged share the same member layout (tag,
                /// protocol, list of IdReference). They differ only in which list they report and
                /// in the parameter class that carries it.
                /// </summary>
                public readonly static SignalType<CustomCodeSignal.CommonComponent.INetworkData, AddressInfoChangedParameters, VoidSignalResult> AddressInfoChanged = new SignalType<CustomCodeSignal.CommonComponent.INetworkData, AddressInfoChangedParameters, VoidSignalResult>("AddressInfoChanged", SignalFeatures.CustomCode);

                public readonly static SignalType<CustomCodeSignal.CommonComponent.INetworkData, NetworkDataInfoChangedParameters, VoidSignalResult> NetworkDataInfoChanged = new SignalType<CustomCodeSignal.CommonComponent.INetworkData, NetworkDataInfoChangedParameters, VoidSignalResult>("NetworkDataInfoChanged", SignalFeatures.CustomCode);

                /// <summary>
                /// Derives from DeviceRoleAccessParameters and hands the device role container to
                /// the base constructor. C# runs that base constructor before the assignments in
                /// this body.
                /// </summary>
                public class AddressInfoChangedParameters : FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters
                {

                    public global::System.Guid DtmSystemTag { get; private set; }

                    /// <summary>
                    /// The protocol Guid qualifies the change, so one DTM can report address
                    /// changes separately for each protocol it supports.
                    /// </summary>
                    public global::System.Guid ProtocolId { get; private set; }

                    /// <summary>
                    /// A list of IdReference values naming the changed device addresses; the
                    /// addresses themselves are not carried here.
                    /// </summary>
                    public global::Fdt.FdtList<global::Fdt.IdReference> ChangedDeviceAddresses { get; private set; }

                    /// <summary>
                    /// Takes the container first, then the three values that are stored in the
                    /// properties. The container is not kept in a property of this class, only
                    /// passed to the base.
                    /// </summary>
                    internal AddressInfoChangedParameters(Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement.IDeviceRoleContainer deviceRoleContainer, global::System.Guid dtmSystemTag, global::System.Guid protocolId, global::Fdt.FdtList<global::Fdt.IdReference> changedDeviceAddresses)
                        : base(deviceRoleContainer)
                    {
                        DtmSystemTag = dtmSystemTag;
                        ProtocolId = protocolId;
                        ChangedDeviceAddresses = changedDeviceAddresses;
                    }
                }

                /// <summary>
                /// Same shape and construction order as AddressInfoChangedParameters. The only
                /// difference is that the list is named ChangedNetworkDataItems.
                /// </summary>
                public class NetworkDataInfoChangedParameters : FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters
                {

                    public global::System.Guid DtmSystemTag { get; private set; }

                    public global::System.Guid ProtocolId { get; private set; }

                    public global::Fdt.FdtList<global::Fdt.IdReference> ChangedNetworkDataItems { get; private set; }

                    /// <summary>
                    /// The container goes to the base constructor, and the other three arguments
                    /// are stored unchanged.
                    /// </summary>
                    internal NetworkDataInfoChangedParameters(Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement.IDeviceRoleContainer deviceRoleContainer, global::System.Guid dtmSystemTag, global::System.Guid protocolId, global::Fdt.FdtList<global::Fdt.IdReference> changedNetworkDataItems)
                        : base(deviceRoleContainer)
                    {
                        DtmSystemTag = dtmSystemTag;
                        ProtocolId = protocolId;
                        ChangedNetworkDataItems = changedNetworkDataItems;
                    }
                }
            }

            /// <summary>
            /// Holds a single notification for device status changes.
            /// </summary>
            internal class IOnlineOperation
            {
                public readonly static SignalType<CustomCodeSignal.CommonComponent.IOnlineOperation, DeviceStatusChangedParameters, VoidSignalResult> DeviceStatusChanged = new SignalType<CustomCodeSignal.CommonComponent.IOnlineOperation, DeviceStatusChangedParameters, VoidSignalResult>("DeviceStatusChanged", SignalFeatures.CustomCode);

                /// <summary>
                /// Does not derive from DeviceRoleAccessParameters, so a status change carries only
                /// the DTM tag and the new status, with no device role container.
                /// </summary>
                public class DeviceStatusChangedParameters
                {

                    public global::System.Guid DtmSystemTag { get; private set; }

                    public DeviceStatus NewDeviceStatus { get; private set; }

                    /// <summary>
                    /// Assigns both values in argument order without checks. NewDeviceStatus holds
                    /// whatever DeviceStatus value the caller passed.
                    /// </summary>
                    internal DeviceStatusChangedParameters(global::System.Guid dtmSystemTag, DeviceStatus newDeviceStatus)
                    {
                        DtmSystemTag = dtmSystemTag;
                        NewDeviceStatus = newDeviceStatus;
                    }
                }
            }

            /// <summary>
            /// Groups notifications about instance data. Each of its three parameter classes
            /// derives from DeviceRoleAccessParameters and includes a DtmSystemTag.
            /// </summary>
            internal class IInstanceData
            {
                /// <summary>
                /// DataInfoChanged and DataValueChanged use two separate parameter classes that
                /// have identical members. Each signal's generic type therefore names its own
                /// class, even though they hold the same kind of data.
                /// </summary>
                public readonly static SignalType<CustomCodeSignal.CommonComponent.IInstanceData, DataInfoChangedParameters, VoidSignalResult> DataInfoChanged = new SignalType<CustomCodeSignal.CommonComponent.IInstanceData, DataInfoChangedParameters, VoidSignalResult>("DataInfoChanged", SignalFeatures.CustomCode);

                public readonly static SignalType<CustomCodeSignal.CommonComponent.IInstanceData, DataValueChangedParameters, VoidSignalResult> DataValueChanged = new SignalType<CustomCodeSignal.CommonComponent.IInstanceData, DataValueChangedParameters, VoidSignalResult>("DataValueChanged", SignalFeatures.CustomCode);

                /// <summary>
                /// Reports a boolean flag instead of a list of references.
                /// </summary>
                public readonly static SignalType<CustomCodeSignal.CommonComponent.IInstanceData, ModifiedInDtmChangedParameters, VoidSignalResult> ModifiedInDtmChanged = new SignalType<CustomCodeSignal.CommonComponent.IInstanceData, ModifiedInDtmChangedParameters, VoidSignalResult>("ModifiedInDtmChanged", SignalFeatures.CustomCode);

                /// <summary>
                /// Stores the tag and the list of changed IdReference entries after the base
                /// constructor has taken the container.
                /// </summary>
                public class DataInfoChangedParameters : FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters
                {

                    public global::System.Guid DtmSystemTag { get; private set; }

                    public global::Fdt.FdtList<global::Fdt.IdReference> ChangedAccessibleData { get; private set; }

                    internal DataInfoChangedParameters(Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement.IDeviceRoleContainer deviceRoleContainer, global::System.Guid dtmSystemTag, global::Fdt.FdtList<global::Fdt.IdReference> changedAccessibleData)
                        : base(deviceRoleContainer)
                    {
                        DtmSystemTag = dtmSystemTag;
                        ChangedAccessibleData = changedAccessibleData;
                    }
                }

                /// <summary>
                /// Member-for-member the same as DataInfoChangedParameters above. It is kept as a
                /// distinct type so that DataValueChanged has its own parameter type.
                /// </summary>
                public class DataValueChangedParameters : FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters
                {

                    public global::System.Guid DtmSystemTag { get; private set; }

                    public global::Fdt.FdtList<global::Fdt.IdReference> ChangedAccessibleData { get; private set; }

                    internal DataValueChangedParameters(Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement.IDeviceRoleContainer deviceRoleContainer, global::System.Guid dtmSystemTag, global::Fdt.FdtList<global::Fdt.IdReference> changedAccessibleData)
                        : base(deviceRoleContainer)
                    {
                        DtmSystemTag = dtmSystemTag;
                        ChangedAccessibleData = changedAccessibleData;
                    }
                }

                /// <summary>
                /// ModifiedInDtm is the new value of the flag being reported.
                /// </summary>
                public class ModifiedInDtmChangedParameters : FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters
                {

                    public global::System.Guid DtmSystemTag { get; private set; }

                    public bool ModifiedInDtm { get; private set; }

                    /// <summary>
                    /// The container goes to the base, and the tag and flag are stored as passed.
                    /// </summary>
                    internal ModifiedInDtmChangedParameters(Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement.IDeviceRoleContainer deviceRoleContainer, global::System.Guid dtmSystemTag, bool modifiedInDtm)
                        : base(deviceRoleContainer)
                    {
                        DtmSystemTag = dtmSystemTag;
                        ModifiedInDtm = modifiedInDtm;
                    }
                }
            }

            /// <summary>
            /// Also declares a DataInfoChanged signal and a nested DataInfoChangedParameters class,
            /// both with the same names as in IInstanceData. Code must qualify through the owner,
            /// for example IDeviceData.DataInfoChangedParameters, to pick the right class.
            /// </summary>
            internal class IDeviceData
            {
                /// <summary>
                /// Shares the name string "DataInfoChanged" with IInstanceData.DataInfoChanged. The
                /// owner type argument and the parameter type are what make the two generic types
                /// different.
                /// </summary>
                public readonly static SignalType<CustomCodeSignal.CommonComponent.IDeviceData, DataInfoChangedParameters, VoidSignalResult> DataInfoChanged = new SignalType<CustomCodeSignal.CommonComponent.IDeviceData, DataInfoChangedParameters, VoidSignalResult>("DataInfoChanged", SignalFeatures.CustomCode);

                /// <summary>
                /// The boolean carried with this signal sits in a property named ModifiedOnline,
                /// not in one named after the signal.
                /// </summary>
                public readonly static SignalType<CustomCodeSignal.CommonComponent.IDeviceData, ModifiedInDeviceChangedParameters, VoidSignalResult> ModifiedInDeviceChanged = new SignalType<CustomCodeSignal.CommonComponent.IDeviceData, ModifiedInDeviceChangedParameters, VoidSignalResult>("ModifiedInDeviceChanged", SignalFeatures.CustomCode);

                /// <summary>
                /// Same members as IInstanceData.DataInfoChangedParameters, but a separate type
                /// because it is nested under a different class.
                /// </summary>
                public class DataInfoChangedParameters : FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters
                {

                    public global::System.Guid DtmSystemTag { get; private set; }

                    public global::Fdt.FdtList<global::Fdt.IdReference> ChangedAccessibleData { get; private set; }

                    internal DataInfoChangedParameters(Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement.IDeviceRoleContainer deviceRoleContainer, global::System.Guid dtmSystemTag, global::Fdt.FdtList<global::Fdt.IdReference> changedAccessibleData)
                        : base(deviceRoleContainer)
                    {
                        DtmSystemTag = dtmSystemTag;
                        ChangedAccessibleData = changedAccessibleData;
                    }
                }

                /// <summary>
                /// Like the other data-change classes, it passes the container to
                /// DeviceRoleAccessParameters before storing its own values.
                /// </summary>
                public class ModifiedInDeviceChangedParameters : FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters
                {

                    public global::System.Guid DtmSystemTag { get; private set; }

                    /// <summary>
                    /// Holds the flag reported by ModifiedInDeviceChanged. The property name does
                    /// not match the signal name.
                    /// </summary>
                    public bool ModifiedOnline { get; private set; }

                    internal ModifiedInDeviceChangedParameters(Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement.IDeviceRoleContainer deviceRoleContainer, global::System.Guid dtmSystemTag, bool modifiedOnline)
                        : base(deviceRoleContainer)
                    {
                        DtmSystemTag = dtmSystemTag;
                        ModifiedOnline = modifiedOnline;
                    }
                }
            }

            /// <summary>
            /// Holds one notification about changed process data, scoped by protocol.
            /// </summary>
            internal class IProcessData
            {
                public readonly static SignalType<CustomCodeSignal.CommonComponent.IProcessData, ProcessDataChangedParameters, VoidSignalResult> ProcessDataChanged = new SignalType<CustomCodeSignal.CommonComponent.IProcessData, ProcessDataChangedParameters, VoidSignalResult>("ProcessDataChanged", SignalFeatures.CustomCode);

                /// <summary>
                /// Has the same layout as the network-data classes: container to the base, then
                /// tag, protocol Guid and a list of changed references.
                /// </summary>
                public class ProcessDataChangedParameters : FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters
                {

                    public global::System.Guid DtmSystemTag { get; private set; }

                    public global::System.Guid ProtocolId { get; private set; }

                    /// <summary>
                    /// A list of IdReference values naming the IO signal infos that changed.
                    /// </summary>
                    public global::Fdt.FdtList<global::Fdt.IdReference> ChangedIoSignalInfos { get; private set; }

                    internal ProcessDataChangedParameters(Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement.IDeviceRoleContainer deviceRoleContainer, global::System.Guid dtmSystemTag, global::System.Guid protocolId, global::Fdt.FdtList<global::Fdt.IdReference> changedIoSignalInfos)
                        : base(deviceRoleContainer)
                    {
                        DtmSystemTag = dtmSystemTag;
                        ProtocolId = protocolId;
                        ChangedIoSignalInfos = changedIoSignalInfos;
                    }
                }
            }

            /// <summary>
            /// Holds one notification about a changed process image.
            /// </summary>
            internal class IProcessImage
            {
                public readonly static SignalType<CustomCodeSignal.CommonComponent.IProcessImage, ProcessImageChangedParameters, VoidSignalResult> ProcessImageChanged = new SignalType<CustomCodeSignal.CommonComponent.IProcessImage, ProcessImageChangedParameters, VoidSignalResult>("ProcessImageChanged", SignalFeatures.CustomCode);

                /// <summary>
                /// Unlike the other protocol-scoped classes, this one identifies its context with a
                /// string MasterId instead of a protocol Guid.
                /// </summary>
                public class ProcessImageChangedParameters : FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters
                {

                    public global::System.Guid DtmSystemTag { get; private set; }

                    /// <summary>
                    /// Stored exactly as given, so null or empty strings pass through unchanged.
                    /// </summary>
                    public string MasterId { get; private set; }

                    /// <summary>
                    /// A list of IdReference values naming the changed process image items.
                    /// </summary>
                    public global::Fdt.FdtList<global::Fdt.IdReference> ChangedProcessImageItems { get; private set; }

                    internal ProcessImageChangedParameters(Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement.IDeviceRoleContainer deviceRoleContainer, global::System.Guid dtmSystemTag, string masterId, global::Fdt.FdtList<global::Fdt.IdReference> changedProcessImageItems)
                        : base(deviceRoleContainer)
                    {
                        DtmSystemTag = dtmSystemTag;
                        MasterId = masterId;
                        ChangedProcessImageItems = changedProcessImageItems;
                    }
                }
            }

            internal class IDtmMessageConnector
            {

                /// <summary>
                /// Wraps a list of DtmEventMessage values, not the single message that
                /// SendUiFunctionEventParameters carries.
                /// </summary>
                public class DtmSpecificEventOccurredParameters
                {

                    /// <summary>
                    /// Messages is a public field, not a property with a private setter. Any code
                    /// that holds the object can therefore replace the list after construction.
                    /// </summary>
                    public FdtList<DtmEventMessage> Messages;

                    /// <summary>
                    /// Assigns the list reference as passed, with no check.
                    /// </summary>
                    internal DtmSpecificEventOccurredParameters(FdtList<DtmEventMessage> messages)
                    {
                        Messages = messages;
                    }
                }
            }

            internal static partial class UserInterface
            {
                /// <summary>
                /// Signal group for the DTM CommonComponent user interface component.
                /// </summary>
                internal class IUserInterfaceComponent
                {
                    /// <summary>
                    /// Supplies the IDtmLogger contract to user-interface code as a read-only
                    /// property.
                    /// </summary>
                    public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent, global::Fdt.Dtm.CommonComponent.Contract.IDtmLogger> Logger = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent, global::Fdt.Dtm.CommonComponent.Contract.IDtmLogger>("Logger", SignalFeatures.CustomCode);

                    /// <summary>
                    /// Returns an IUserInterfaceFunctionController instance. The class of the same
                    /// name further down is a separate descriptor group that has its own owner
                    /// type.
                    /// </summary>
                    public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent, global::Fdt.Dtm.CommonComponent.Contract.UserInterface.IUserInterfaceFunctionController> Function = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent, global::Fdt.Dtm.CommonComponent.Contract.UserInterface.IUserInterfaceFunctionController>("Function", SignalFeatures.CustomCode);

                    /// <summary>
                    /// Gives user-interface code an IDtmOperationController taken from the
                    /// contract's DtmOperations namespace.
                    /// </summary>
                    public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent, global::Fdt.Dtm.CommonComponent.Contract.DtmOperations.IDtmOperationController> DtmOperation = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent, global::Fdt.Dtm.CommonComponent.Contract.DtmOperations.IDtmOperationController>("DtmOperation", SignalFeatures.CustomCode);

                    /// <summary>
                    /// IDtmUiMessaging is written without a namespace, so it resolves through the
                    /// enclosing namespaces or the using directives.
                    /// </summary>
                    public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent, IDtmUiMessaging> DtmUiMessaging = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent, IDtmUiMessaging>("DtmUiMessaging", SignalFeatures.CustomCode);

                    /// <summary>
                    /// Exposes the frame's IFrameUi so the component can reach the host
                    /// application's user interface.
                    /// </summary>
                    public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent, global::Fdt.Frame.Ui.IFrameUi> FrameUi = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent, global::Fdt.Frame.Ui.IFrameUi>("FrameUi", SignalFeatures.CustomCode);

                    /// <summary>
                    /// Has the same name string and value type as
                    /// IDtmLifetimeInformation.DtmRootPath. Only the owner type argument separates
                    /// the two.
                    /// </summary>
                    public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent, string> DtmRootPath = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent, string>("DtmRootPath", SignalFeatures.CustomCode);

                    /// <summary>
                    /// A no-parameter SignalType that returns UserInfo. The lifetime group reads
                    /// the same type through a property group instead of a request.
                    /// </summary>
                    public readonly static SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent, global::Fdt.UserInfo> GetUserInfo = new SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent, global::Fdt.UserInfo>("GetUserInfo", SignalFeatures.CustomCode);

                    /// <summary>
                    /// Also uses the two-argument form: no parameters in, a TypeInfo result out.
                    /// </summary>
                    public readonly static SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent, TypeInfo> GetDtmTypeInfo = new SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent, TypeInfo>("GetDtmTypeInfo", SignalFeatures.CustomCode);
                }

                /// <summary>
                /// Signal group for the DTM UserInterface communication mechanism.
                /// </summary>
                internal partial class IUserInterfaceFunctionController
                {
                    /// <summary>
                    /// The function identifier is an int here, while InvokeId below is a Guid.
                    /// </summary>
                    public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, int> FunctionId = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, int>("FunctionId", SignalFeatures.CustomCode);

                    public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, global::System.Guid> InvokeId = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, global::System.Guid>("InvokeId", SignalFeatures.CustomCode);

                    /// <summary>
                    /// The initialisation data is a plain string. Its format is not fixed by this
                    /// declaration.
                    /// </summary>
                    public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, string> InitData = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, string>("InitData", SignalFeatures.CustomCode);

                    /// <summary>
                    /// A bool property telling the user interface whether to show the
                    /// identification area.
                    /// </summary>
                    public readonly static ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, bool> ShowIdentificationArea = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, bool>("ShowIdentificationArea", SignalFeatures.CustomCode);

                    /// <summary>
                    /// Uses the two-argument form, so a close request carries no parameters and
                    /// returns VoidSignalResult.
                    /// </summary>
                    public readonly static SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, VoidSignalResult> SendCloseRequest = new SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, VoidSignalResult>("SendCloseRequest", SignalFeatures.CustomCode);

                    /// <summary>
                    /// Wraps one FunctionResult in SetModalResultParameters.
                    /// </summary>
                    public readonly static SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, SetModalResultParameters, VoidSignalResult> SetModalResult = new SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, SetModalResultParameters, VoidSignalResult>("SetModalResult", SignalFeatures.CustomCode);

                    /// <summary>
                    /// Standard and custom actions are set by separate signals with separate item
                    /// types: StandardActionItem versus ApplicationSpecificActionItem.
                    /// </summary>
                    public readonly static SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, SetStandardActionsParameters, VoidSignalResult> SetStandardActions = new SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, SetStandardActionsParameters, VoidSignalResult>("SetStandardActions", SignalFeatures.CustomCode);

                    public readonly static SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, SetCustomActionsParameters, VoidSignalResult> SetCustomActions = new SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, SetCustomActionsParameters, VoidSignalResult>("SetCustomActions", SignalFeatures.CustomCode);

                    /// <summary>
                    /// Passes the current DataSource, and the next signal passes the current
                    /// ParametersSummaryState. Each is wrapped in its own parameter class.
                    /// </summary>
                    public readonly static SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, SetDataSourceParameters, VoidSignalResult> SetDataSource = new SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, SetDataSourceParameters, VoidSignalResult>("SetDataSource", SignalFeatures.CustomCode);

                    public readonly static SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, SetParametersSummaryStateParameters, VoidSignalResult> SetParametersSummaryState = new SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, SetParametersSummaryStateParameters, VoidSignalResult>("SetParametersSummaryState", SignalFeatures.CustomCode);

                    /// <summary>
                    /// Carries a single bool in SetServiceModeActiveParameters.
                    /// </summary>
                    public readonly static SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, SetServiceModeActiveParameters, VoidSignalResult> SetServiceModeActive = new SignalType<CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController, SetServiceModeActiveParameters, VoidSignalResult>("SetServiceModeActive", SignalFeatures.CustomCode);

                    /// <summary>
                    /// Holds the FunctionResult passed to SetModalResult. The result is assigned
                    /// once in the internal constructor.
                    /// </summary>
                    public class SetModalResultParameters
                    {

                        public global::Fdt.Dtm.Functions.FunctionResult FunctionResult { get; private set; }

                        internal SetModalResultParameters(global::Fdt.Dtm.Functions.FunctionResult functionResult)
                        {
                            FunctionResult = functionResult;
                        }
                    }

                    /// <summary>
                    /// Holds the list of standard action items. The list reference is stored
                    /// unchanged, so an empty or null list passes through.
                    /// </summary>
                    public class SetStandardActionsParameters
                    {

                        public global::Fdt.FdtList<global::Fdt.Dtm.Functions.StandardActionItem> StandardActionItems { get; private set; }

                        internal SetStandardActionsParameters(global::Fdt.FdtList<global::Fdt.Dtm.Functions.StandardActionItem> standardActionItems)
                        {
                            StandardActionItems = standardActionItems;
                        }
                    }

                    /// <summary>
                    /// Holds the application-specific action items under the property name
                    /// CustomActionItems.
                    /// </summary>
                    public class SetCustomActionsParameters
                    {

                        public global::Fdt.FdtList<global::Fdt.Dtm.Functions.ApplicationSpecificActionItem> CustomActionItems { get; private set; }

                        internal SetCustomActionsParameters(global::Fdt.FdtList<global::Fdt.Dtm.Functions.ApplicationSpecificActionItem> customActionItems)
                        {
                            CustomActionItems = customActionItems;
                        }
                    }

                    /// <summary>
                    /// Holds the data source that SetDataSource reports as current.
                    /// </summary>
                    public class SetDataSourceParameters
                    {

                        public global::Fdt.Dtm.Ui.DataSource CurrentDataSource { get; private set; }

                        internal SetDataSourceParameters(global::Fdt.Dtm.Ui.DataSource currentDataSource)
                        {
                            CurrentDataSource = currentDataSource;
                        }
                    }

                    public class SetParametersSummaryStateParameters
                    {

                        public global::Fdt.Dtm.Ui.ParametersSummaryState CurrentParametersSummaryState { get; private set; }

                        /// <summary>
                        /// The constructor parameter is named currentParameterSummaryState, without
                        /// the plural, but it is assigned to CurrentParametersSummaryState.
                        /// </summary>
                        internal SetParametersSummaryStateParameters(global::Fdt.Dtm.Ui.ParametersSummaryState currentParameterSummaryState)
                        {
                            CurrentParametersSummaryState = currentParameterSummaryState;
                        }
                    }

                    public partial class SetServiceModeActiveParameters
                    {

                        /// <summary>
                        /// The setter is private, so only members of this class can assign the
                        /// flag. Outside code can only read it.
                        /// </summary>
                        public bool ServiceModeIsActive { get; private set; }
                    }
                }
            }
        }
    }
}
