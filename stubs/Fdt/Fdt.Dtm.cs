// Stand-in for the FDT standard types of namespace Fdt.Dtm (the DTM interfaces a frame calls, UI messages,
// DTM information classes, enums and event delegates), written from their callers in this repository.

using System;
using System.Drawing;
using System.Runtime.Serialization;
using Fdt.Datatypes;

namespace Fdt.Dtm
{
    // ---- Messages ----

    [DataContract]
    public class DtmRequestMessage
    {
    }

    [DataContract]
    public class DtmResponseMessage
    {
    }

    [DataContract]
    public class DtmEventMessage
    {
    }

    public class DtmMessageTypes
    {
        public FdtList<MessageType> RequestMessageTypes { get; set; }

        public FdtList<MessageType> ResponseMessageTypes { get; set; }

        public FdtList<MessageType> EventMessageTypes { get; set; }
    }

    public class MessageType
    {
        public MessageType(string assemblyQualifiedName)
        {
            AssemblyQualifiedName = assemblyQualifiedName;
        }

        public string AssemblyQualifiedName { get; private set; }
    }

    // ---- Interfaces ----

    public interface IDtm
    {
        TypeInfo ActiveType { get; }
        Functions.ICommandFunction CommandFunction { get; }
        IComparison Comparison { get; }
        DataAccess.IDeviceData DeviceData { get; }
        Channels.IChannels Channels { get; }
        IChildDtmEvents ChildDtmEvents { get; }
        IDtmInformation DtmInformation { get; }
        Guid DtmSystemTag { get; }
        string DtmSystemGuiLabel { get; set; }
        IDtmUiMessaging DtmUiMessaging { get; }
        IDtmMessaging DtmMessaging { get; }
        Version FdtVersion { get; }
        Functions.IFunction Functions { get; }
        IHardwareInformation HardwareInformation { get; }
        DataAccess.IInstanceData InstanceData { get; }
        Network.INetworkData NetworkData { get; }
        INetworkInfoValidation NetworkInfoValidation { get; }
        Network.IPorts Ports { get; }
        IOnlineOperation OnlineOperations { get; }
        IO.IProcessData ProcessData { get; }
        ProcessImage.IProcessImage ProcessImage { get; }
        IReporting Reporting { get; }
        Fdt.Frame.TraceEventType TraceLevel { get; set; }
        AccessControl.IInstanceCustomConfiguration InstanceCustomConfiguration { get; }
        AccessControl.IDeviceCustomConfiguration DeviceCustomConfiguration { get; }

        void Init(string dtmRootPath, string dtmInitData, Guid dtmSystemTag, UserInfo userInfo, Fdt.Frame.IFrame frame);
        void InitData(Guid typeId, Fdt.Frame.Storage.IDataset dataset);
        IAsyncResult BeginConfiguration(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndConfiguration(IAsyncResult asyncResult);
        void Run();
        void LoadData(Guid newTypeId, Fdt.Frame.Storage.IDataset dataset);
        void LoadData(Fdt.Frame.Storage.IDataset dataset, bool isCloned, FdtList<Fdt.Frame.ChangedTopologyNodes> newChildTopology);
        IAsyncResult BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndRelease(IAsyncResult asyncResult);
        IAsyncResult BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndStopCommunication(IAsyncResult asyncResult);
        void DisableCommunication();
        void EnableCommunication(Fdt.Frame.ICommunicationChannelProxy parentCommunicationChannel, ConnectMode onlineConnectMode);
        IDtmRoleAccess GetDtmRoleAccess(Guid roleId);
    }

    public interface IDtm2 : IDtm
    {
        event ActiveTypeChangedEventHandler ActiveTypeChanged;
        event OnlineStateChangedEventHandler OnlineStateChanged;
        event DeviceTypeCheckFinishedEventHandler DeviceTypeCheckFinished;
        event CommunicationInProgressChangedEventHandler CommunicationInProgressChanged;

        void EnableCommunication2(Fdt.Frame.ICommunicationChannelProxy parentCommunicationChannel, ConnectMode onlineConnectMode, DeviceTypeCheckMode deviceTypeCheckMode);
    }

    public interface IDtmInformation
    {
        DtmInfo GetDtmInfo();
        IAsyncResult BeginGetSupportedTypes(ProgressCallback progress, AsyncCallback callback, object asyncState);
        FdtList<TypeInfo> EndGetSupportedTypes(IAsyncResult asyncResult);
        FdtList<DeviceIdentInfo> GetDeviceIdentInfo(Guid typeId, BusCategory busCategory);
        Icon GetFdtIcon(string id);
        Bitmap GetFdtBitmap(string id);
    }

    public interface IDtmInfoBuilder : IDisposable
    {
        void Init(string dtmRootPath, string dtmInitData, Fdt.Frame.ITrace trace);
        Functions.IStaticFunctionInformation StaticFunctions { get; }
    }

    public interface IDtmInfoBuilder2
    {
        IDtmAssemblyInfo DtmAssemblyInfo { get; }
    }

    public interface IDtmAssemblyInfo
    {
        FdtList<Fdt.Deployment.AssemblyInfo> GetCoreAssemblies();
        FdtList<Fdt.Deployment.AssemblyInfo> GetStaticFunctionAssemblies();
        FdtList<Fdt.Deployment.AssemblyInfo> GetUserInterfaceAssemblies();
    }

    public interface IDtmMessaging
    {
        IAsyncResult BeginSendMessages(FdtList<DtmRequestMessage> requests, ProgressCallback<FdtList<DtmResponseMessage>> progress, AsyncCallback callback, object asyncState);
        void CancelSendMessages(IAsyncResult asyncResult);
        FdtList<DtmResponseMessage> EndSendMessages(IAsyncResult asyncResult);
        DtmMessageTypes PrivateMessageTypes { get; }
    }

    public interface IDtmUiMessaging
    {
        IAsyncResult BeginSendMessages(FdtList<DtmRequestMessage> requests, ProgressCallback<FdtList<DtmResponseMessage>> progress, AsyncCallback callback, object asyncState);
        void CancelSendMessages(IAsyncResult asyncResult);
        FdtList<DtmResponseMessage> EndSendMessages(IAsyncResult asyncResult);
        DtmMessageTypes UiMessageTypes { get; }

        event TransactionStartedEventHandler TransactionStarted;
        event TransactionCommittedEventHandler TransactionCommitted;
        event TransactionClosedEventHandler TransactionClosed;
        event DtmUiEventOccuredEventHandler DtmSpecificEventOccured;
    }

    public interface IDtmRoleAccess : IDisposable
    {
        DataAccess.IDeviceData DeviceData { get; }
        DataAccess.IInstanceData InstanceData { get; }
        Functions.IFunction Functions { get; }
        Functions.ICommandFunction CommandFunction { get; }
        Network.INetworkData NetworkData { get; }
        IO.IProcessData ProcessData { get; }
        IComparison Comparison { get; }
        IReporting Reporting { get; }
    }

    public interface IHardwareInformation
    {
        IAsyncResult BeginHardwareScan(Guid protocolId, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelHardwareScan(IAsyncResult asyncResult);
        DeviceScanInfo EndHardwareScan(IAsyncResult asyncResult);
    }

    public interface IOnlineOperation
    {
        IAsyncResult BeginReadDataFromDevice(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelReadDataFromDevice(IAsyncResult asyncResult);
        void EndReadDataFromDevice(IAsyncResult asyncResult);
        IAsyncResult BeginWriteDataToDevice(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelWriteDataToDevice(IAsyncResult asyncResult);
        void EndWriteDataToDevice(IAsyncResult asyncResult);
        IAsyncResult BeginReadDeviceStatus(ProgressCallback progress, AsyncCallback callback, object asyncState);
        DeviceStatus EndReadDeviceStatus(IAsyncResult asyncResult);
        SupportedTransfer SupportedTransfers { get; }

        event DeviceStatusChangedEventHandler DeviceStatusChanged;
    }

    public interface IReporting
    {
        IAsyncResult BeginGenerateReport(int reportId, Uri directoryPath, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelGenerateReport(IAsyncResult asyncResult);
        string EndGenerateReport(IAsyncResult asyncResult);
        Reporting.ReportInfo Reports { get; }
    }

    public interface IComparison
    {
        IAsyncResult BeginInstanceDataCompare(Fdt.Frame.Storage.IDataset datasetToCompare, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelInstanceDataCompare(IAsyncResult asyncResult);
        Comparison.ComparisonResult EndInstanceDataCompare(IAsyncResult asyncResult);
        IAsyncResult BeginDeviceDataCompare(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelDeviceDataCompare(IAsyncResult asyncResult);
        Comparison.ComparisonResult EndDeviceDataCompare(IAsyncResult asyncResult);
    }

    public interface INetworkInfoValidation
    {
        IAsyncResult BeginValidateNetworkInfo(Network.NetworkDataInfo networkInfo, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelValidateNetworkInfo(IAsyncResult asyncResult);
        bool EndValidateNetworkInfo(IAsyncResult asyncResult);
    }

    public interface IChildDtmEvents
    {
        void AddressInfoChanged(Guid childDtmSystemTag, Guid protocolId);
        void NetworkDataInfoChanged(Guid childDtmSystemTag, Guid protocolId, FdtList<IdReference> changedNetworkDataItems);
        void ProcessDataInfoChanged(Guid childDtmSystemTag, Guid protocolId, FdtList<IdReference> changedIoSignalInfos);
        void InstanceDataInfoChanged(Guid childDtmSystemTag, FdtList<IdReference> changedAccessbileData);
        void InstanceDataValueChanged(Guid childDtmSystemTag, FdtList<IdReference> changedAccessbileData);
        void DeviceDataInfoChanged(Guid childDtmSystemTag, FdtList<IdReference> changedAccessbileData);
        void GeneralChildDataChanged(Guid childDtmSystemTag);
    }

    public interface IStaticFunction
    {
        void Init(Guid staticFunctionTag, string dtmRootPath, Fdt.Frame.ITrace trace, Fdt.Frame.TraceEventType traceLevel);
        IAsyncResult BeginExecute(int functionId, FdtList<Functions.FunctionArgument> parameters, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelExecute(IAsyncResult asyncResult);
        Functions.FunctionResult EndExecute(IAsyncResult asyncResult);
        IAsyncResult BeginRelease(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndRelease(IAsyncResult asyncResult);
    }

    public interface IStaticFunction2
    {
        void Init(Guid staticFunction2Tag, string dtmRootPath, Fdt.Frame.ITrace trace, Fdt.Frame.TraceEventType traceLevel,
            Fdt.Frame.ICommunicationChannelProxy parentCommunicationChannel, Network.AddressInfo deviceAddresses,
            FdtList<Network.NetworkDataItem> networkDataItems);
        IAsyncResult BeginExecute(int functionId, FdtList<Functions.FunctionArgument> parameters, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelExecute(IAsyncResult asyncResult);
        Functions.FunctionResult EndExecute(IAsyncResult asyncResult);
        IAsyncResult BeginRelease(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndRelease(IAsyncResult asyncResult);
    }

    // ---- Enums ----

    public enum DtmCategory
    {
        Undefined,
        Generic,
        Device,
        DeviceAndShadowCompositeDTM,
        Communication,
        Gateway,
        StandaloneGateway,
        StandaloneGatewayChild,
        StandaloneGatewayParent,
        RemoteIOGateway,
        Remote,
        ModuleDevice,
        BlockDevice,
        Host,
        HostComponent,
        Display,
        TechnologyDtm,
        PrimaryToNetworkLink,
        PrimaryToSecondaryLink
    }

    public enum OnlineState
    {
        Undefined,
        Offline,
        Connecting,
        Connected,
        Online,
        Disconnecting,
        Disturbed
    }

    public enum DeviceTypeCheckResult
    {
        OkWithCurrentCommunication,
        DeviceTypeCheckRejected
    }

    public enum DeviceTypeCheckMode
    {
        PerformCheck,
        NoCheck,
        Off
    }

    public enum ConnectMode
    {
        Online
    }

    public enum CommunicationCapability
    {
        ActiveDevice,
        PassiveDevice
    }

    /// <summary>
    /// Declares no members here, unlike the FDT enum, so only the default 0 exists.
    /// </summary>
    public enum BlockTypeCategory
    {
    }

    /// <summary>
    /// Declares no members here, unlike the FDT enum, so SupportedTransfers can only report the
    /// default 0.
    /// </summary>
    public enum SupportedTransfer
    {
    }

    // ---- Classes ----

    public class DeviceStatus
    {
    }

    public class DeviceClassification
    {
        public enum ClassificationId
        {
            PLC,
            Sensor
        }

        public DeviceClassification(ClassificationId id)
        {
            Id = id;
        }

        public ClassificationId Id { get; private set; }
    }

    public class DeviceIdentInfo
    {
    }

    public class DeviceScanInfo
    {
        /// <summary>
        /// Checks nothing and never throws, unlike the FDT Verify, which rejects invalid scan
        /// content.
        /// </summary>
        public void Verify()
        {
        }
    }

    public class DtmInfo
    {
        public DtmInfo(DynamicClassReference classReference, string name, string vendor, Guid id, Version version, Version fdtVersion)
        {
            ClassReference = classReference;
            Name = name;
            Vendor = vendor;
            Id = id;
            Version = version;
            FdtVersion = fdtVersion;
        }

        public DynamicClassReference ClassReference { get; private set; }

        public string Name { get; private set; }

        public string Vendor { get; private set; }

        public Guid Id { get; private set; }

        public Version Version { get; private set; }

        public Version FdtVersion { get; private set; }

        public FdtList<ProgId> ProgIdsOfSupportedFdt1Dtms { get; set; }
    }

    public class FdtIconInfo
    {
        public FdtIconInfo(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }

        public SemanticInfo SemanticInfo { get; set; }
    }

    public class FdtBitmapInfo
    {
        public FdtBitmapInfo(string id, SemanticInfo semanticInfo)
        {
            Id = id;
            SemanticInfo = semanticInfo;
        }

        public string Id { get; private set; }

        public SemanticInfo SemanticInfo { get; private set; }
    }

    public class InvokeId
    {
        public Guid Id { get; set; }
    }

    public class DeviceTypeInfo : TypeInfo
    {
        public FdtList<DeviceClassification> DeviceClassifications { get; set; }
    }

    public class ModuleTypeInfo : TypeInfo
    {
        public FdtList<DeviceClassification> ModuleClassifications { get; set; }
    }

    public class BlockTypeInfo : TypeInfo
    {
        public BlockTypeCategory Category { get; set; }

        public int Profile { get; set; }

        public int ProfileRevision { get; set; }
    }

    // ---- Delegates ----

    public delegate void OnlineStateChangedEventHandler(Guid dtmSystemTag, OnlineState onlineState, Fdt.Communication.CommunicationError error);

    public delegate void ActiveTypeChangedEventHandler(Guid dtmSystemTag, TypeInfo typeInfo);

    public delegate void DeviceTypeCheckFinishedEventHandler(Guid dtmSystemTag, DeviceTypeCheckResult result);

    public delegate void CommunicationInProgressChangedEventHandler(Guid dtmSystemTag, bool isCommunicating);

    public delegate void DeviceStatusChangedEventHandler(Guid dtmSystemTag, DeviceStatus status);

    public delegate void TransactionStartedEventHandler();

    public delegate void TransactionCommittedEventHandler(FdtList<Fdt.Frame.Storage.DataSubsetInfo> subsets);

    public delegate void TransactionClosedEventHandler();

    public delegate void DtmUiEventOccuredEventHandler(FdtList<DtmEventMessage> events);
}
