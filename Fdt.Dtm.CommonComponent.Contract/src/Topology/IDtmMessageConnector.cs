using Fdt.BusOffered;
using Fdt.Frame.Topology;
using System;
using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Contract.Topology
{
      /// <summary>
      /// Provides access to message service of Gateway DTM over gateway channel.
      /// </summary>
      public interface IDtmMessageConnector
      {
            /// <summary>
            /// Processes the requested messages
            /// </summary>
            /// <param name="requestMessages">list of request messages.</param>
            /// <param name="progressCallback">the callback to progress.</param>
            /// <param name="callback">the asynchronous state</param>
            /// <remarks>Called by the frame application to forward messages queued by the communication 
            /// system or addressed to it.</remarks>
            /// <exception cref="OnlineOperationFailedException">In case of a communication error</exception>
            IAsyncResult BeginProcessMessages(IEnumerable<DtmRequestMessage> requestMessages,
                  ProgressCallback<FdtList<DtmResponseMessage>> progressCallback, AsyncCallback callback, object asyncState);

            /// <summary>
            /// Cancels the process message operation.
            /// </summary>
            /// <param name="asyncResult">the asynchronous state</param>
            void CancelProcessMessages(IAsyncResult asyncResult);

            /// <summary>
            /// Ends the message process operation
            /// </summary>
            /// <param name="asyncResult">the asynchronous state</param>
            IEnumerable<DtmResponseMessage> EndProcessMessages(IAsyncResult asyncResult);

            /// <summary>
            /// Gets the known message types.
            /// </summary>
            IEnumerable<Type> KnownMessageTypes { get; }
      }
}
