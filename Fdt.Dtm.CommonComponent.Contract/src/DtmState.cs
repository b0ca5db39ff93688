namespace Fdt.Dtm.CommonComponent.Contract
{
      /// <summary>
      /// Defines the states of the Device Type Manager (DTM) component.
      /// </summary>
      public enum DtmState
      {
            /// <summary>
            /// This state is the initial state of a DTM component immediately after creating this component.
            /// </summary>
            Created,

            /// <summary>
            /// The state identifies that the DTM component has been initialized.
            /// </summary>
            Initialized,

            /// <summary>
            /// The state identifies that the DTM component is configuring its device.
            /// </summary>
            Configuring,

            /// <summary>
            /// The state identifies that the DTM component is running.
            /// The device is working offline.
            /// </summary>
            Running,

            /// <summary>
            /// The state identifies that the DTM component has established a communication link.
            /// The device is working online.
            /// </summary>
            CommunicationAllowed,

            /// <summary>
            /// This state is the final state of a DTM component before released..
            /// </summary>
            Releasing,

            /// <summary>
            /// This state is the terminal state of a DTM component.
            /// </summary>
            Released
      }
}
