using Fdt.Communication;
using System;

namespace Fdt.Dtm.CommonComponent.Contract.Topology
{
      /// <summary>
      /// Represents child specific communication operations of a gateway DTM. This interface is used by DTM component in case of a gateway DTM.
      /// </summary>
      public interface IChildCommunication
      {
            /// <summary>
            /// Reset previous connect, start to apply configured DTM settings and initiates address resolution if DTM is configured accordingly.
            /// This member is used by a gateway DTM.
            /// </summary>
            /// <param name="channelId">the id of the child communication channel which should be used to execute this operation.
            /// </param>
            /// <param name="request">containing communication parameters.</param>
            /// <remarks>Called once after the Frame detected an insertion of this DTM into the topology. Before this operation is called for Gateway the <param name="ValidateAddChild">ValidateAddChild</param>.
            /// If this method fails, for example because the communication parameters are erroneous, the Frame will call EndConfigChildDevice with FDT_PARAMETER_ERROR.</remarks>
            IAsyncResult BeginConnect(string channelId, ConnectRequest request,
                  Fdt.ProgressCallback progress, AbortCallback abortCallback, AsyncCallback callback, object asyncState);

            /// <summary>
            /// Cancels the BeginConnect operation. <paramref name="asyncResult"/> is required
            /// </summary>
            /// <param name="asyncResult">To identify the asynchronous operation, use the IasyncResult 
            /// provided as the first parameter of ConnectCompleted event if raised.</param>
            void CancelConnect(IAsyncResult asyncResult);

            /// <summary>
            /// Finalize connect.
            /// </summary>
            /// <param name="asyncResult">the response along with the result of the asynchronous task</param>
            ConnectResponse EndConnect(IAsyncResult asyncResult);

            IAsyncResult BeginCommunicationRequest(string channelId,
                  FdtList<TransactionRequest> request, Guid communicationReference,
                  ProgressCallback<FdtList<TransactionResponse>> progress,
                  AsyncCallback callback, object asyncState);

            /// <summary>
            /// Cancels the BegingTransactionRequest operation. <paramref name="asyncResult"/> is required
            /// </summary>
            /// <param name="asyncResult">To identify the asynchronous operation, use the IasyncResult 
            /// provided as the first parameter of ExecutionCompleted event if raised.</param>
            void CancelCommunicationRequest(IAsyncResult asyncResult);

            FdtList<TransactionResponse> EndCommunicationRequest(IAsyncResult asyncResult);

            /// <summary>
            /// Reset all previous activities.
            /// DTM has the possibility to rollback already performed actions by calling BeginDisconnect
            /// for already connected child devices.
            /// If the DTM does not implement the child device communication (only the FDT_CS_Communication property), the DTM component returns FDT_MEMBER_NOT_AVAILABLE
            /// as error code.
            /// </summary>
            /// <param name="channelId">Identifies the channel the disconnect operation is executed on.</param>
            /// <param name="request">DisconnectRequest</param>
            IAsyncResult BeginDisconnect(string channelId, DisconnectRequest request, ProgressCallback progress,
                  AsyncCallback callback, object asyncState);

            /// <summary>
            /// Ends the disconnect operation
            /// </summary>
            /// <param name="asyncResult">the response along with the result of the asynchronous task</param>
            DisconnectResponse EndDisconnect(IAsyncResult asyncResult);
      }
}
