namespace Fdt.Dtm.CommonComponent.Contract
{
      /// <summary>
      /// Interface of the communication settings controller on device model.
      /// </summary>
      public interface ICommunicationController
      {
            /// <summary>
            /// Starts the communication controller.
            /// </summary>
            /// <param name="onlineConnectMode">Gets the connect mode when starting online (read and write).</param>
            /// <param name="deviceTypeCheckMode">Gets the DeviceType check mode.</param>
            void StartCommunication(ConnectMode onlineConnectMode, DeviceTypeCheckMode deviceTypeCheckMode);

            /// <summary>
            /// Asynchronously disconnects the communication controller.
            /// </summary>
            /// <param name="progress">The progress to monitor the status of the async operation.</param>
            /// <param name="callback">The callback.</param>
            /// <remarks>The communication controller is automatically started after initializing.
            /// By calling this opertation the communication controller is stopped.
            /// StartCommuncation will restore online access and start the communication controller again.</remarks>
            System.IAsyncResult BeginStopCommunication(global::Fdt.ProgressCallback progress, System.AsyncCallback callback, object asyncState);

            /// <summary>
            /// Ends the stop communcation operation.
            /// </summary>
            /// <param name="asyncResult">The async result returned from an invocation of the DisconnectCommunication operation.</param>
            void EndStopCommunication(System.IAsyncResult asyncResult);
      }
}
