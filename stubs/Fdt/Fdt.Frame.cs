// Stand-in for the FDT standard types of the namespace Fdt.Frame (the interfaces a frame application offers to a
// DTM), written from their callers in this repository (mainly the framework's FrameApplicationSignalAdapter,
// TopologyManager, LifetimeManager and the DtmProxy signal adapters in Core, and DtmLogger in Infrastructure).
// Only the members that the code calls or implements are here; the data classes just hold their values.

using System;
using Fdt.Communication;
using Fdt.Dtm;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;
using Fdt.Dtm.ProcessImage;
using Fdt.Frame.AuditTrail;
using Fdt.Frame.Ui;

namespace Fdt.Frame
{
    public interface IFrame
    {
        IAuditTrail AuditTrail { get; }

        IFrameUi FrameUi { get; }

        IPhysicalTopology PhysicalTopology { get; }

        IProcessImageValidation ProcessImageValidation { get; }

        ITopology Topology { get; }

        ITrace Trace { get; }
    }

    public interface IDtmProxy : IDisposable
    {
        Guid DtmSystemTag { get; }

        string DtmSystemGuiLabel { get; }

        TypeInfo DtmType { get; }

        IDeviceData DeviceData { get; }

        IInstanceData InstanceData { get; }

        INetworkData NetworkData { get; }

        IPorts Ports { get; }

        IProcessData ProcessData { get; }

        IComparison Comparison { get; }

        IReporting Reporting { get; }

        IHardwareInformation HardwareInformation { get; }

        IDtmMessaging DtmMessaging { get; }

        IDtmProxyRoleAccess GetDtmProxyRoleAccess(Guid roleId);
    }

    public interface IDtmProxyRoleAccess : IDisposable
    {
        IComparison Comparison { get; }

        IDeviceData DeviceData { get; }

        IInstanceData InstanceData { get; }

        INetworkData NetworkData { get; }

        IProcessData ProcessData { get; }

        IReporting Reporting { get; }
    }

    public interface ITopology
    {
        ParentTopologyNodes GetParentNodes();

        ChildTopologyNodes GetChildNodes(ChannelReference channelReference);

        SiblingTopologyNodes GetSiblingNodes(SiblingFilter siblingFilter);

        FdtList<DtmInfo> GetDtmInfoList();

        FdtList<DeviceIdentInfo> GetDeviceIdentInfo(Guid typeId, BusCategory busCategory);

        IAsyncResult BeginAddChild(TypeInfo dtmTypeInfo, ChannelReference destinationChannel, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState);

        Guid EndAddChild(IAsyncResult asyncResult);

        IAsyncResult BeginRepositionChild(Guid dtmSystemTagOfChildToReposition, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState);

        void EndRepositionChild(IAsyncResult asyncResult);

        IAsyncResult BeginRemoveChild(Guid dtmSystemTag, ChannelReference sourceChannel, AsyncCallback callback, object asyncState);

        void EndRemoveChild(IAsyncResult asyncResult);

        IAsyncResult BeginMoveChild(Guid dtmSystemTag, ChannelReference sourceChannel, ChannelReference destinationChannel, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState);

        void EndMoveChild(IAsyncResult asyncResult);

        IAsyncResult BeginGetDtm(Guid dtmSystemTag, AsyncCallback callback, object asyncState);

        IDtmProxy EndGetDtm(IAsyncResult asyncResult);

        IAsyncResult BeginGetSupportedTypes(DtmInfo dtmInfo, ProgressCallback progress, AsyncCallback callback, object asyncState);

        FdtList<TypeInfo> EndGetSupportedTypes(IAsyncResult asyncResult);
    }

    public interface IPhysicalTopology
    {
        IAsyncResult BeginAddConnection(Connection newConnection, AsyncCallback callback, object asyncState);

        void EndAddConnection(IAsyncResult asyncResult);

        IAsyncResult BeginMoveConnection(Connection oldConnection, Connection newConnection, AsyncCallback callback, object asyncState);

        void EndMoveConnection(IAsyncResult asyncResult);

        IAsyncResult BeginRemoveConnection(Connection oldConnection, AsyncCallback callback, object asyncState);

        void EndRemoveConnection(IAsyncResult asyncResult);

        IAsyncResult BeginGetConnections(TopologyNode device, AsyncCallback callback, object asyncState);

        FdtList<Connection> EndGetConnections(IAsyncResult asyncResult);
    }

    public interface IProcessImageValidation
    {
        IAsyncResult BeginValidateProcessImage(ProcessImageInfo processImageInfo, ProgressCallback progress, AsyncCallback callback, object asyncState);

        void CancelValidateProcessImage(IAsyncResult asyncResult);

        bool EndValidateProcessImage(IAsyncResult asyncResult);
    }

    public interface IAuditTrail
    {
        void Notify(FdtList<AuditTrailNotification> notifications, string description, bool isOnlineNotification);
    }

    public interface ITrace
    {
        void TraceEvent(TraceEventType level, string classification, string message);
    }

    public interface ICommunicationChannelProxy
    {
        ICommunication Communication { get; }

        IScanning Scanning { get; }

        ISubscription Subscription { get; }

        FdtList<BusCategory> SupportedProtocols { get; }
    }

    // The code compares levels with >=, so they ascend from Error to Verbose.
    public enum TraceEventType
    {
        Error,
        Warning,
        Information,
        Verbose
    }

    public class TopologyNode
    {
        public Guid DtmSystemTag { get; set; }

        public ChannelReference ParentInfo { get; set; }
    }

    public class ChangedTopologyNodes
    {
        public TopologyNode OldTopologyNode { get; set; }

        public TopologyNode NewTopologyNode { get; set; }
    }

    public class ParentTopologyNodes
    {
    }

    public class ChildTopologyNodes
    {
        public FdtList<TopologyNode> TopologyNodes { get; set; }
    }

    public class SiblingTopologyNodes
    {
    }

    /// <summary>
    /// No values are declared in this stub, so only the zero value, default(SiblingFilter), can be
    /// passed to GetSiblingNodes without a cast. The standard enum names the filter values.
    /// </summary>
    public enum SiblingFilter
    {
    }

    public class Connection
    {
    }

    // Only the target of a file alias (Core Managers/TopologyManager.TopologyService.cs:2).
    public class ErrorEventArgs : EventArgs
    {
    }
}
