using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Frame.Storage;

namespace Fdt.Dtm.CommonComponent.Contract
{
      /// <summary>
      /// The interface represents the DTM component which is provided by a DTM.
      /// Via this interface the Frame allows the access to DTM management operations.
      /// </summary>
      public interface IDtmComponent
      {
            /// <summary>
            /// Gets the public DTM logger.
            /// </summary>
            IDtmLogger Logger { get; }

            /// <summary>
            /// Gets the DTM and DeviceInformation.
            /// </summary>
            IDtmRuntimeInformation RuntimeInformation { get; }

            /// <summary>
            /// Gets teh frame application.
            /// </summary>
            IFrameApplication FrameApplication { get; }

            /// <summary>
            /// Gets the data set.
            /// </summary>
            IDataset Dataset { get; }

            /// <summary>
            /// Gets the function controller.
            /// </summary>
            IFunctionController Functions { get; }

            /// <summary>
            /// Gets the DtmOperation controller.
            /// </summary>
            IDtmOperationController DtmOperation { get; }

            /// <summary>
            /// Gets the channel controller.
            /// </summary>
            IChannelController Channels { get; }

            /// <summary>
            /// Gets the parent communication channel.
            /// </summary>
            IParentCommunicationChannel ParentCommunicationChannel { get; }
      }
}
