using Fdt.Communication;
using System;

namespace Fdt.Dtm.CommonComponent.Contract.Topology
{
      /// <summary>
      /// Provides operations related to modify the topology
      /// </summary>
      public interface IChildSubTopology
      {
            /// <summary>
            /// Check, if a specific child device can be added to the topology
            /// </summary>
            /// <param name="typeInfo">Child device type information</param>
            /// <param name="dtmSystemTag">Id of added child</param>
            /// <param name="dtmSystemTagOfPredecessor">Id of child predecessor in child array</param>
            IAsyncResult BeginValidateAddChild(string channelId, TypeInfo typeInfo, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState);

            /// <summary>
            /// Ends the ValidateAddChild operation.
            /// </summary>
            bool EndValidateAddChild(IAsyncResult asyncResult);

            /// <summary>
            /// Forces the DTM to execute a detailed type check and to include a new child device implementation into a gateway.
            /// This member is executed by the FrameApplication
            /// </summary>
            /// <param name="typeInfo">Child device type information</param>
            /// <param name="dtmSystemTag">Tag of gateway's child device</param>
            /// <param name="dtmSystemTagOfPredecessor">Id of child predecessor in child array</param>
            IAsyncResult BeginChildAdded(string channelId, TypeInfo typeInfo, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor,
                  AsyncCallback callback, object asyncState);

            /// <summary>
            /// Ends the ChildAdded operation.
            /// </summary>
            void EndChildAdded(IAsyncResult asyncResult);

            /// <summary>
            /// Check if gateways child device can be removed from topology
            /// </summary>
            /// <param name="dtmSystemTag">Tag of Child identified to be removed.</param>
            IAsyncResult BeginValidateRemoveChild(string channelId, Guid dtmSystemTag,
            AsyncCallback callback, object asyncState);

            /// <summary>
            /// Ends the ValidateRemoveChild operation.
            /// </summary>
            bool EndValidateRemoveChild(IAsyncResult asyncResult);

            /// <summary>
            /// Forces the DTM to deactivate a child device.
            /// This member is executed by the FrameApplication to indicate that the topology change can be performed.
            /// </summary>
            /// <param name="dtmSystemTag">Tag of Child identified to be deactivated.</param>
            IAsyncResult BeginChildRemoved(string channelId, Guid dtmSystemTag,
            AsyncCallback callback, object asyncState);

            /// <summary>
            /// Ends the ChildRemoved operation.
            /// </summary>
            /// <param name="asyncResult">Result of the async operation.</param>
            void EndChildRemoved(IAsyncResult asyncResult);

            /// <summary>
            /// Check, if child device position (predecessor) in child array can be changed.
            /// </summary>
            /// <param name="dtmSystemTag">Child identified to be moved in child array.</param>
            /// <param name="dtmSystemTagOfPredecessor">Id defining new predecessor in child array</param>
            IAsyncResult BeginValidateRepositionChild(string channelId, Guid dtmSystemTag,
            Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState);

            /// <summary>
            /// Ends the ValidateRepositionChild dtm method.
            /// </summary>
            bool EndValidateRepositionChild(IAsyncResult asyncResult);

            /// <summary>
            /// Forces the DTM to change position (predecessor) of child device in child array.
            /// This member is executed by the FrameApplication to indicate that the topology change can be performed.
            /// </summary>
            /// <param name="dtmSystemTag">Child identified to be moved in child array.</param>
            /// <param name="dtmSystemTagOfPredecessor">Id defining new predecessor in child array</param>
            IAsyncResult BeginChildRepositioned(string channelId, Guid dtmSystemTag,
            Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState);

            /// <summary>
            /// Ends the ChildRepositioned operation.
            /// </summary>
            void EndChildRepositioned(IAsyncResult asyncResult);


            /// <summary>
            /// Set device addresses of all children
            /// </summary>
            /// <param name="addressList">List of device addreses for certain children</param>
            /// <param name="setAddressMode">Address setting mode</param>
            IAsyncResult BeginSetChildrenAddresses(string channelId, FdtList<DeviceAddressInfo> addressList,
            SetDeviceAddressMethod setAddressMode, ProgressCallback progress, AsyncCallback callback, object asyncState);

            FdtList<DeviceAddressInfo> EndSetChildrenAddresses(IAsyncResult asyncResult);
      }
}
