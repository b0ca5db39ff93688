using Fdt.Communication;
using System;

namespace Fdt.Dtm.CommonComponent.Contract.Topology
{
      /// <summary>
      /// Holds child specific subscription methods
      /// </summary>
      public interface IChildSubscription
      {
            /// <summary>
            /// Start subscription.
            /// </summary>
            /// <param name="channelId">the id of the child communication channel which should be used to execute this operation.
            /// </param>
            /// <param name="request">containing channel parameter (expecting each DTM is aware about the channel set of the parent).</param>
            /// <param name="progress">progress information</param>
            /// <param name="callback">The async callback</param>
            /// <returns>the result of the asynchronous task</returns>
            /// <remarks>This member is used by a gateway DTM.</remarks>
            /// <exception cref="OnlineOperationFailedException">In case of operation error.</exception>
            IAsyncResult BeginSubscriptionInitialization(string channelId,
            SubscribeRequest request, Fdt.ProgressCallback progress, SubscriptionCallback subscriptionCallback,
            AsyncCallback callback, object asyncState);


            /// <summary>
            /// Ends the SubscriptionInitialization operation.
            /// </summary>
            /// <param name="asyncResult">the response along with the result of the asynchronous task</param>
            SubscribeResponse EndSubscriptionInitialization(IAsyncResult asyncResult);


            /// <summary>
            /// End subscription.
            /// </summary>
            /// <param name="channelId">the id of the child communication channel which should be used to execute this operation.
            /// </param>
            /// <param name="request">containing channel parameter (expecting each DTM is aware about the channel set of the parent).</param>
            /// <param name="progress">progress information</param>
            /// <param name="callback">The async callback</param>
            /// <returns>the result of the asynchronous task</returns>
            /// <remarks>This member is used by a gateway DTM.</remarks>
            /// <exception cref="OnlineOperationFailedException">In case of operation error.</exception>
            IAsyncResult BeginSubscriptionTermination(string channelId,
            UnsubscribeRequest request, Fdt.ProgressCallback progress,
            AsyncCallback callback, object asyncState);

            /// <summary>
            /// Ends the SubscriptionTermination operation.
            /// </summary>
            /// <param name="asyncResult">the response along with the result of the asynchronous task</param>
            UnsubscribeResponse EndSubscriptionTermination(IAsyncResult asyncResult);
      }
}
