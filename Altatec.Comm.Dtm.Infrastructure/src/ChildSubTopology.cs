/*
 * Answers the framework's topology calls for the channel with fixed results. Every Begin method
 * wraps a constant body in a DtmOperation and starts it through the shared Start helper; the
 * matching End method reads the result back from that same operation. Validations always return
 * true, notifications of added, removed or moved children do nothing, and SetChildrenAddresses
 * returns the list it was given. No call keeps state between calls, so their order does not
 * matter.
 */
using System;
using Fdt;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace Altatec.Comm.Dtm.Infrastructure
{
    /// <summary>
    /// The topology of the TELRALOR channel: any device DTM may be added, moved or removed; the channel keeps
    /// no list of its children and does not set their addresses (the parser identifies the device itself).
    /// </summary>
    internal class ChildSubTopology : IChildSubTopology
    {
        /// <summary>
        /// Used only by Start to run the operations.
        /// </summary>
        private readonly IDtmComponent _DtmComponent;

        public ChildSubTopology(IDtmComponent dtmComponent)
        {
            _DtmComponent = dtmComponent;
        }

        /// <summary>
        /// The answer does not depend on the type or tags, so a second or third child on the
        /// channel is accepted as readily as the first.
        /// </summary>
        public IAsyncResult BeginValidateAddChild(string channelId, TypeInfo typeInfo, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState)
        {
            return Start(new DtmOperation<bool>("ChildChannel.ValidateAddChild", (context) => true, callback, asyncState));
        }

        public bool EndValidateAddChild(IAsyncResult asyncResult)
        {
            return DtmOperation<bool>.End(asyncResult);
        }

        /// <summary>
        /// Nothing is recorded: the child's tag and predecessor are not stored anywhere.
        /// </summary>
        public IAsyncResult BeginChildAdded(string channelId, TypeInfo typeInfo, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState)
        {
            return Start(new DtmOperation("ChildChannel.ChildAdded", (context) => { }, callback, asyncState));
        }

        public void EndChildAdded(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        /// <summary>
        /// Removal is always allowed, since no child is tracked that could block it.
        /// </summary>
        public IAsyncResult BeginValidateRemoveChild(string channelId, Guid dtmSystemTag, AsyncCallback callback, object asyncState)
        {
            return Start(new DtmOperation<bool>("ChildChannel.ValidateRemoveChild", (context) => true, callback, asyncState));
        }

        public bool EndValidateRemoveChild(IAsyncResult asyncResult)
        {
            return DtmOperation<bool>.End(asyncResult);
        }

        public IAsyncResult BeginChildRemoved(string channelId, Guid dtmSystemTag, AsyncCallback callback, object asyncState)
        {
            return Start(new DtmOperation("ChildChannel.ChildRemoved", (context) => { }, callback, asyncState));
        }

        public void EndChildRemoved(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        /// <summary>
        /// Moving a child is always allowed, whatever its new predecessor.
        /// </summary>
        public IAsyncResult BeginValidateRepositionChild(string channelId, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState)
        {
            return Start(new DtmOperation<bool>("ChildChannel.ValidateRepositionChild", (context) => true, callback, asyncState));
        }

        public bool EndValidateRepositionChild(IAsyncResult asyncResult)
        {
            return DtmOperation<bool>.End(asyncResult);
        }

        public IAsyncResult BeginChildRepositioned(string channelId, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState)
        {
            return Start(new DtmOperation("ChildChannel.ChildRepositioned", (context) => { }, callback, asyncState));
        }

        public void EndChildRepositioned(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        public IAsyncResult BeginSetChildrenAddresses(string channelId, FdtList<DeviceAddressInfo> addressList, SetDeviceAddressMethod setAddressMode, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // The same list instance is handed back unchanged, so the caller sees exactly the
            // addresses it asked for. setAddressMode and progress play no part, and a null list
            // comes back as null from EndSetChildrenAddresses.
            return Start(new DtmOperation<FdtList<DeviceAddressInfo>>("ChildChannel.SetChildrenAddresses", (context) => addressList, callback, asyncState));
        }

        public FdtList<DeviceAddressInfo> EndSetChildrenAddresses(IAsyncResult asyncResult)
        {
            return DtmOperation<FdtList<DeviceAddressInfo>>.End(asyncResult);
        }

        /// <summary>
        /// Typed operations such as DtmOperation&lt;bool&gt; pass through here as their base type.
        /// The End methods read the typed result from the same object, so the returned operation
        /// must be the one that was started.
        /// </summary>
        private DtmOperation Start(DtmOperation dtmOperation)
        {
            // Parallel execution is used for every topology call, matching the other parts of the
            // DTM.
            _DtmComponent.DtmOperation.Start(dtmOperation, DtmOperationExecutionType.Parallel);
            return dtmOperation;
        }
    }
}
