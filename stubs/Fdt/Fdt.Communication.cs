// Stand-in for the FDT standard types of the namespace Fdt.Communication, written from their callers in this
// repository (the framework's channel adapters in Contract/Core and the device DTM's CommunicationController in Altatec.Device.Dtm).
// Only the members that the code calls or implements are here; the data classes just hold their values.

using System;
using System.Collections.Generic;
using Fdt.Dtm;
using Fdt.Dtm.Network;

namespace Fdt.Communication
{
    /// <summary>
    /// Declares the channel interfaces with their operations as Begin/End pairs of the asynchronous
    /// pattern (connect, transaction requests and scans also have a Cancel method), the callback
    /// delegates those operations take, and the request, response and address classes they
    /// exchange, which only carry values set through properties or a constructor;
    /// ICommunicationChannel groups the communication, scanning, sub-topology and subscription
    /// interfaces together with the list of supported protocols.
    /// </summary>
    public delegate void AbortCallback(AbortMessage message);

    public delegate void SubscriptionCallback(TransactionResponse response);

    public interface ICommunication
    {
        IAsyncResult BeginConnect(ConnectRequest request, AbortCallback abortCallback, ProgressCallback progress, AsyncCallback callback, object asyncState);

        void CancelConnect(IAsyncResult asyncResult);

        ConnectResponse EndConnect(IAsyncResult asyncResult);

        IAsyncResult BeginCommunicationRequest(FdtList<TransactionRequest> request, Guid communicationReference, ProgressCallback<FdtList<TransactionResponse>> progress, AsyncCallback callback, object asyncState);

        void CancelCommunicationRequest(IAsyncResult asyncResult);

        FdtList<TransactionResponse> EndCommunicationRequest(IAsyncResult asyncResult);

        IAsyncResult BeginDisconnect(DisconnectRequest request, ProgressCallback progress, AsyncCallback callback, object asyncState);

        DisconnectResponse EndDisconnect(IAsyncResult asyncResult);
    }

    public interface IScanning
    {
        IAsyncResult BeginScanRequest(ScanRequest request, ProgressCallback<FdtList<DeviceScanInfo>> progress, AsyncCallback callback, object asyncState);

        void CancelScanRequest(IAsyncResult asyncResult);

        FdtList<DeviceScanInfo> EndScanRequest(IAsyncResult asyncResult);
    }

    public interface ISubscription
    {
        IAsyncResult BeginSubscriptionInitialization(SubscribeRequest request, ProgressCallback progress, SubscriptionCallback subscriptionCallback, AsyncCallback callback, object asyncState);

        SubscribeResponse EndSubscriptionInitialization(IAsyncResult asyncResult);

        IAsyncResult BeginSubscriptionTermination(UnsubscribeRequest request, ProgressCallback progress, AsyncCallback callback, object asyncState);

        UnsubscribeResponse EndSubscriptionTermination(IAsyncResult asyncResult);
    }

    public interface ISubTopology
    {
        IAsyncResult BeginValidateAddChild(TypeInfo typeInfo, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState);

        bool EndValidateAddChild(IAsyncResult asyncResult);

        IAsyncResult BeginValidateRepositionChild(Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState);

        bool EndValidateRepositionChild(IAsyncResult asyncResult);

        IAsyncResult BeginChildAdded(TypeInfo typeInfo, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState);

        void EndChildAdded(IAsyncResult asyncResult);

        IAsyncResult BeginChildRepositioned(Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState);

        void EndChildRepositioned(IAsyncResult asyncResult);

        IAsyncResult BeginValidateRemoveChild(Guid dtmSystemTag, AsyncCallback callback, object asyncState);

        bool EndValidateRemoveChild(IAsyncResult asyncResult);

        IAsyncResult BeginChildRemoved(Guid dtmSystemTag, AsyncCallback callback, object asyncState);

        void EndChildRemoved(IAsyncResult asyncResult);

        IAsyncResult BeginSetChildrenAddresses(FdtList<DeviceAddressInfo> addressList, SetDeviceAddressMethod setAddressMode, ProgressCallback progress, AsyncCallback callback, object asyncState);

        FdtList<DeviceAddressInfo> EndSetChildrenAddresses(IAsyncResult asyncResult);
    }

    public interface ICommunicationChannel
    {
        ICommunication Communication { get; }

        IScanning Scanning { get; }

        ISubTopology SubTopology { get; }

        ISubscription Subscription { get; }

        FdtList<BusCategory> SupportedProtocols { get; }
    }

    public class ConnectRequest
    {
        public Guid DtmSystemTag { get; set; }

        public Guid ProtocolId { get; set; }
    }

    public class ConnectResponse
    {
        public Guid CommunicationReference { get; set; }
    }

    public class DisconnectRequest
    {
        public Guid CommunicationReference { get; set; }

        public bool AbortPendingTransactions { get; set; }
    }

    public class DisconnectResponse
    {
        public Guid CommunicationReference { get; set; }
    }

    public class SubscribeRequest
    {
        public Guid CommunicationReference { get; set; }
    }

    public class SubscribeResponse
    {
        public Guid CommunicationReference { get; set; }
    }

    public class UnsubscribeRequest
    {
        public Guid CommunicationReference { get; set; }
    }

    public class UnsubscribeResponse
    {
        public Guid CommunicationReference { get; set; }
    }

    public class AbortMessage
    {
        public Guid CommunicationReference { get; set; }

        public void Verify()
        {
        }
    }

    public class TransactionRequest
    {
        public Guid Id { get; set; }
    }

    public class TransactionResponse
    {
        public Guid CommunicationReference { get; set; }

        public Guid Id { get; set; }

        public void Verify()
        {
        }
    }

    public class ScanRequest
    {
        public IEnumerable<object> Ranges { get; set; }
    }

    public class ChannelReference
    {
        public ChannelReference(Guid dtmSystemTag, string channelId)
        {
            DtmSystemTag = dtmSystemTag;
            ChannelId = channelId;
        }

        public Guid DtmSystemTag { get; private set; }

        public string ChannelId { get; private set; }
    }

    public class DeviceAddressInfo
    {
        public Guid DtmSystemTag { get; set; }

        public DeviceAddress Address { get; set; }
    }

    public class CommunicationError
    {
    }

    public enum SetDeviceAddressMethod
    {
    }
}
