/*
 * Declares four connection signals of the IPhysicalTopology interface: add, get, move and remove.
 * Each is an ActionSignalType bound to this class through its generic argument, identified by a
 * name string and flagged ProcessAsynchronously.
 */
using Fdt.Dtm.DataAccess;
using Fdt.Frame;
using Fdt.Frame.Storage;
using Fdt.Frame.TopologyManagement;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    /// <summary> 
    /// Signals for the IPhysicalTopology interface.
    /// </summary>
    internal static partial class FdtSignal
    {

        internal static partial class Frame
        {
            /// <summary>
            /// The class has only static signal descriptors. Its type is used as the generic
            /// argument that ties each signal to this interface.
            /// </summary>
            internal class IPhysicalTopology
            {
                /// <summary>
                /// The string is the signal's name. ProcessAsynchronously is the only flag given,
                /// and the same holds for the other three signals.
                /// </summary>
                public static readonly ActionSignalType<FdtSignal.Frame.IPhysicalTopology> BeginAddConnection =
                    new ActionSignalType<FdtSignal.Frame.IPhysicalTopology>("BeginAddConnection", SignalFeatures.ProcessAsynchronously);
                public static readonly ActionSignalType<FdtSignal.Frame.IPhysicalTopology> BeginGetConnections =
                    new ActionSignalType<FdtSignal.Frame.IPhysicalTopology>("BeginGetConnections", SignalFeatures.ProcessAsynchronously);
                public static readonly ActionSignalType<FdtSignal.Frame.IPhysicalTopology> BeginMoveConnection =
                    new ActionSignalType<FdtSignal.Frame.IPhysicalTopology>("BeginMoveConnection", SignalFeatures.ProcessAsynchronously);
                /// <summary>
                /// Remove follows the same pattern as add, get and move, with no extra flags.
                /// </summary>
                public static readonly ActionSignalType<FdtSignal.Frame.IPhysicalTopology> BeginRemoveConnection =
                    new ActionSignalType<FdtSignal.Frame.IPhysicalTopology>("BeginRemoveConnection", SignalFeatures.ProcessAsynchronously);
            }
        }
    }
}
