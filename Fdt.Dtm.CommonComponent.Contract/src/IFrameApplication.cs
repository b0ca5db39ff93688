using Fdt.BusOffered;
using Fdt.Frame;
using Fdt.Frame.Topology;
using Fdt.Frame.Ui;

namespace Fdt.Dtm.CommonComponent.Contract
{
      /// <summary>
      /// A frameApplication in the Frame provides an interface to receive frame events.
      /// </summary>
      public interface IFrameApplication
      {
            /// <summary>
            /// Gets the frame UserInterface interface.
            /// </summary>
            IFrameUi FrameUi { get; }

            /// <summary>
            /// Gets the topology interface.
            /// </summary>
            ITopology Topology { get; }

            /// <summary>
            /// Gets the audit trail
            /// </summary>
            IAuditTrail AuditTrail { get; }

            /// <summary>
            /// Gets the frame ProcessImageValidation
            /// </summary>
            IProcessImageValidation ProcessImageValidation { get; }

            /// <summary>
            /// Gets the physical topology.
            /// </summary>
            IPhysicalTopology PhysicalTopology { get; }
      }
}
