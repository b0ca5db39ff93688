using Fdt.Communication;
using System;
namespace Fdt.Dtm.CommonComponent.Contract.Topology
{
      /// <summary>
      /// Child device scanning
      /// </summary>
      public interface IChildScanning
      {
            /// <summary>
            /// Start scanning of connected child devices.
            /// </summary>
            /// <param name="channelId">the id of the child communication channel which should be used to execute this operation.
            /// </param>
            /// <param name="request">a scanning request (e.g. containing communication parameters)</param>
            /// <remarks>If a child cannot return address information, an empty list is returned. 
            /// When this method returns, the DTM is in substate FDT_DEVICE_SUBSTATE_IDLE again.
            /// Updating of child information shall only be limited to addresses and DeviceType member. 
            /// DTM is busy until the ProgressChanged event is raised with FDT_OPERATION_FINISHED as 
            /// progress value.
            /// This member is used by a gateway DTM.</remarks>
            IAsyncResult BeginScanRequest(string channelId, ScanRequest request,
            ProgressCallback<FdtList<DeviceScanInfo>> progress, AsyncCallback callback, object asyncState);

            /// <summary>
            /// Cancels the BeginScanRequest operation. <paramref name="asyncResult"/> is required
            /// </summary>
            /// <param name="asyncResult">To identify the asynchronous operation,
            /// use the IasyncResult provided as parameter of the ScanCompleted event if raised.</param>
            void CancelScanRequest(IAsyncResult asyncResult);

            /// <summary>
            /// Ends the scanning and returns the scan response containing the resulting scan information.
            /// </summary>
            /// <param name="asyncResult">the response along with the result of the asynchronous task</param>
            FdtList<DeviceScanInfo> EndScanRequest(IAsyncResult asyncResult);
      }
}
