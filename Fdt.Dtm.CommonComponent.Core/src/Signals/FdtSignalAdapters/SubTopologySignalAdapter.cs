/*
 * Forwards the child-topology operations of one channel as signal executions. The three validate
 * operations end in a bool. Child added, repositioned and removed end with no value. Setting
 * children addresses returns the address list. Each Begin packs the channel id with its arguments,
 * and each End completes the signal started by its Begin. Only setting children addresses passes
 * the caller's progress callback on; every other operation starts without one.
 */
using System;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using ISubTopology = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ISubTopology;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    internal sealed class SubTopologySignalAdapter : SignalAdapter, Fdt.Communication.ISubTopology
    {
        // Construction ---------------------------------------------------------
        public SubTopologySignalAdapter(String channelId, ISignalAdapter parent) : base(parent)
        {
            // Null and empty ids are rejected; whitespace-only ids pass.
            if (String.IsNullOrEmpty(channelId))
            {
                throw new ArgumentException("Channel identifier cannot be empty or null.", "channelId");
            }
            _ChannelId = channelId;
        }

        // ISubTopology ---------------------------------------------------------
        public IAsyncResult BeginValidateAddChild(TypeInfo typeInfo, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, Object asyncState)
        {
            // Both the child's system tag and its predecessor's tag are forwarded, so the
            // validation covers the type and the intended position.
            var lParameters = new ISubTopology.BeginValidateAddChildParameters(_ChannelId, typeInfo, dtmSystemTag, dtmSystemTagOfPredecessor);
            // The cast gives the null a type, so the call resolves to the StartExecution form that
            // takes a plain ProgressCallback; no progress is reported for this operation.
            return ISubTopology.BeginValidateAddChild.StartExecution(lParameters, Logger, IncomingSignalConnector, (ProgressCallback)null, callback, asyncState);
        }

        public bool EndValidateAddChild(IAsyncResult asyncResult)
        {
            // The bool is the result of the BeginValidateAddChild execution that the given
            // IAsyncResult belongs to.
            return ISubTopology.BeginValidateAddChild.EndExecution(Logger, asyncResult, true);
        }

        public IAsyncResult BeginValidateRepositionChild(Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, Object asyncState)
        {
            var lParameters = new ISubTopology.BeginValidateRepositionChildParameters(_ChannelId, dtmSystemTag, dtmSystemTagOfPredecessor);
            return ISubTopology.BeginValidateRepositionChild.StartExecution(lParameters, Logger, IncomingSignalConnector, (ProgressCallback)null, callback, asyncState);
        }

        public bool EndValidateRepositionChild(IAsyncResult asyncResult)
        {
            return ISubTopology.BeginValidateRepositionChild.EndExecution(Logger, asyncResult, true);
        }

        public IAsyncResult BeginChildAdded(TypeInfo typeInfo, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, Object asyncState)
        {
            var lParameters = new ISubTopology.BeginChildAddedParameters(_ChannelId, typeInfo, dtmSystemTag, dtmSystemTagOfPredecessor);
            return ISubTopology.BeginChildAdded.StartExecution(lParameters, Logger, IncomingSignalConnector, (ProgressCallback)null, callback, asyncState);
        }

        public void EndChildAdded(IAsyncResult asyncResult)
        {
            // No value is returned, but EndExecution is still called to complete the execution
            // started by BeginChildAdded.
            ISubTopology.BeginChildAdded.EndExecution(Logger, asyncResult, true);
        }

        public IAsyncResult BeginChildRepositioned(Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, Object asyncState)
        {
            var lParameters = new ISubTopology.BeginChildRepositionedParameters(_ChannelId, dtmSystemTag, dtmSystemTagOfPredecessor);
            // Unlike the add operation, repositioning carries no type info, only the child's and
            // its predecessor's tags.
            return ISubTopology.BeginChildRepositioned.StartExecution(lParameters, Logger, IncomingSignalConnector, (ProgressCallback)null, callback, asyncState);
        }

        public void EndChildRepositioned(IAsyncResult asyncResult)
        {
            ISubTopology.BeginChildRepositioned.EndExecution(Logger, asyncResult, true);          
        }

        public IAsyncResult BeginValidateRemoveChild(Guid dtmSystemTag, AsyncCallback callback, Object asyncState)
        {
            // Removal is identified by the child's system tag alone.
            var lParameters = new ISubTopology.BeginValidateRemoveChildParameters(_ChannelId, dtmSystemTag);
            return ISubTopology.BeginValidateRemoveChild.StartExecution(lParameters, Logger, IncomingSignalConnector, (ProgressCallback)null, callback, asyncState);
        }

        public bool EndValidateRemoveChild(IAsyncResult asyncResult)
        {
            return ISubTopology.BeginValidateRemoveChild.EndExecution(Logger, asyncResult, true);
        }

        public IAsyncResult BeginChildRemoved(Guid dtmSystemTag, AsyncCallback callback, Object asyncState)
        {
            var lParameters = new ISubTopology.BeginChildRemovedParameters(_ChannelId, dtmSystemTag);
            // As with the other notifications, no progress callback is passed.
            return ISubTopology.BeginChildRemoved.StartExecution(lParameters, Logger, IncomingSignalConnector, (ProgressCallback)null, callback, asyncState);
        }

        public void EndChildRemoved(IAsyncResult asyncResult)
        {
            ISubTopology.BeginChildRemoved.EndExecution(Logger, asyncResult, true);
        }

        public IAsyncResult BeginSetChildrenAddresses(FdtList<DeviceAddressInfo> addressList, SetDeviceAddressMethod setAddressMode, ProgressCallback progress, AsyncCallback callback, Object asyncState)
        {
            var lParameters = new ISubTopology.BeginSetChildrenAddressesParameters(_ChannelId, addressList, setAddressMode);
            // The address list and the set-address mode go into the parameters, and the caller's
            // progress callback is passed on.
            return ISubTopology.BeginSetChildrenAddresses.StartExecution(lParameters, Logger, IncomingSignalConnector, progress, callback, asyncState);
        }

        public FdtList<DeviceAddressInfo> EndSetChildrenAddresses(IAsyncResult asyncResult)
        {
            // Returns the address list produced by the BeginSetChildrenAddresses execution.
            return ISubTopology.BeginSetChildrenAddresses.EndExecution(Logger, asyncResult, true);
        }

        // Fields ---------------------------------------------------------------
        private readonly String _ChannelId;
    }
}
