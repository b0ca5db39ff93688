using Fdt.BusOffered;
using Fdt.Frame.Topology;
using System;
using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Contract.UserInterface
{
      /// <summary>
      /// This interface allows to forward request and provides methods to cancel and wait for pending requests. The communication happens asynchronously.
      /// This interface will be part of the device model and can be leveraged by user interface functions to connect an online DTM. 
      /// </summary>
      /// <remarks>available in FDT 2.0.2.</remarks>
      public interface IUserInterfaceConnector
      {
            /// <summary>
            /// Processes the requested meesages
            /// </summary>
            /// <param name="requestMessages">list of request messages.</param>
            /// <param name="progressCallback">the callback to progress.</param>
            /// <param name="callback">the asynchronous state</param>
            /// <remarks>Called by the DTM process to forward messages queued by the communication 
            /// system or addressed to it.</remarks>
            /// <exception cref="OnlineOperationFailedException">In case of an communication error</exception>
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

            void RegisterUserInterface(int functionId, Guid invokeId);
            void UnregisterUserInterface(Guid invokeId);

            /// <summary>
            /// Gets the known message types.
            /// </summary>
            IEnumerable<Type> KnownMessageTypes { get; }
      }
}
