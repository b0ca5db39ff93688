/*
 * Declares the topology signals. Six asynchronous action signals add, get, move, remove and
 * reposition nodes and fetch supported types. Five function signals, created without flags, return
 * child, parent and sibling node sets, device identification info and DTM info. Each is bound to
 * ITopology through its generic argument and identified by its name string.
 */
using Fdt.Dtm.DataAccess;
using Fdt.Frame;
using Fdt.Frame.Storage;
using Fdt.Frame.TopologyManagement;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    /// <summary> 
    /// Signals for the ITopology interface.
    /// </summary>
    internal static partial class FdtSignal
    {

        internal static partial class Frame
        {
            /// <summary>
            /// Groups the actions, which are all flagged ProcessAsynchronously, ahead of the
            /// function signals, which all have no flags.
            /// </summary>
            internal class ITopology
            {
                /// <summary>
                /// BeginAddChild and the other Begin signals pass a single flag,
                /// ProcessAsynchronously.
                /// </summary>
                public static readonly ActionSignalType<FdtSignal.Frame.ITopology> BeginAddChild = 
                    new ActionSignalType<FdtSignal.Frame.ITopology>("BeginAddChild", SignalFeatures.ProcessAsynchronously);
                public static readonly ActionSignalType<FdtSignal.Frame.ITopology> BeginGetDtm =
                    new ActionSignalType<FdtSignal.Frame.ITopology>("BeginGetDtm", SignalFeatures.ProcessAsynchronously);
                /// <summary>
                /// BeginMoveChild and BeginRemoveChild also use ProcessAsynchronously as their only
                /// flag.
                /// </summary>
                public static readonly ActionSignalType<FdtSignal.Frame.ITopology> BeginMoveChild =
                    new ActionSignalType<FdtSignal.Frame.ITopology>("BeginMoveChild",SignalFeatures.ProcessAsynchronously);
                public static readonly ActionSignalType<FdtSignal.Frame.ITopology> BeginRemoveChild =
                    new ActionSignalType<FdtSignal.Frame.ITopology>("BeginRemoveChild",SignalFeatures.ProcessAsynchronously);
                /// <summary>
                /// Reposition is a separate signal from move, with its own name string.
                /// </summary>
                public static readonly ActionSignalType<FdtSignal.Frame.ITopology> BeginRepositionChild =
                    new ActionSignalType<FdtSignal.Frame.ITopology>("BeginRepositionChild", SignalFeatures.ProcessAsynchronously);
                /// <summary>
                /// Fetching the supported types is an action signal, not a function signal, so it
                /// declares no result type.
                /// </summary>
                public static readonly ActionSignalType<FdtSignal.Frame.ITopology> BeginGetSupportedTypes =
                    new ActionSignalType<FdtSignal.Frame.ITopology>("BeginGetSupportedTypes", SignalFeatures.ProcessAsynchronously);
                /// <summary>
                /// The result type is ChildTopologyNodes. GetParentNodes and GetSiblingNodes use
                /// their own node-set types.
                /// </summary>
                public static readonly FunctionSignalType<FdtSignal.Frame.ITopology, ChildTopologyNodes> GetChildNodes =
                    new FunctionSignalType<FdtSignal.Frame.ITopology, ChildTopologyNodes>("GetChildNodes");
                /// <summary>
                /// Returns a list of DeviceIdentInfo.
                /// </summary>
                public static readonly FunctionSignalType<FdtSignal.Frame.ITopology, FdtList<DeviceIdentInfo>> GetDeviceIdentInfo =
                    new FunctionSignalType<FdtSignal.Frame.ITopology, FdtList<DeviceIdentInfo>>("GetDeviceIdentInfo");
                /// <summary>
                /// Returns a list of DtmInfo.
                /// </summary>
                public static readonly FunctionSignalType<FdtSignal.Frame.ITopology, FdtList<DtmInfo>> GetDtmInfoList =
                    new FunctionSignalType<FdtSignal.Frame.ITopology, FdtList<DtmInfo>>("GetDtmInfoList");
                public static readonly FunctionSignalType<FdtSignal.Frame.ITopology, ParentTopologyNodes> GetParentNodes =
                    new FunctionSignalType<FdtSignal.Frame.ITopology, ParentTopologyNodes>("GetParentNodes");
                /// <summary>
                /// The sibling node set, like the parent and child sets, has its own result type
                /// rather than a list.
                /// </summary>
                public static readonly FunctionSignalType<FdtSignal.Frame.ITopology, SiblingTopologyNodes> GetSiblingNodes =
                    new FunctionSignalType<FdtSignal.Frame.ITopology, SiblingTopologyNodes>("GetSiblingNodes");
            }
        }
    }
}
