// Stand-in for FDT standard namespaces that the code in this repository only imports (using directives) without
// using any type from them. A namespace exists only if it holds a type, so each gets one internal placeholder type;
// none of them is meant to be used.
//
// Left out on purpose, because creating them would capture partly qualified names of the project's own code
// (C# looks in the enclosing namespaces Fdt.Dtm and Fdt before it looks at the using directives and aliases at the top of a file):
//   Fdt.Dtm.Communication  (using at Core Signals/FdtSignal.Frame.DtmProxy.cs:9)             would capture Communication.X, e.g. Core Managers/CommunicationManager.cs:300
//   Fdt.Dtm.Logging        (using at Core Signals/CustomCodeSignal.DtmProxy.cs:12)     would capture Logging.X in Core Signals/FdtSignal.cs:37
//   Fdt.Logging            (using at Core Managers/TopologyManager.ChildManagement.cs:16)    the same
//   Fdt.Context            (using at Core Managers/TopologyManager.ProxyDeviceData.cs:14)     would capture the alias Context in Infrastructure Logging/LogMessageProperties.cs:13

namespace Fdt.Exceptions
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Interfaces
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Interfaces.Logging
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.BusOffered
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.DeviceType.Interfaces
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.UserManagement
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Utilities
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Attributes
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.ErrorControl
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Managers
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.ProcessData
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.ProtocolAdapter.Base
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.DataTypes
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Contexts
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Datatypes.DateTimeHandling
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Datatypes.DeviceCommunication
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Datatypes.Drawing
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Datatypes.Frame.DtmProxy
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Datatypes.Frame.Managers
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Datatypes.Infrastructure
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Datatypes.Infrastructure.DtmOperations
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Datatypes.Primitives
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Datatypes.UIObjects
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Dtm.Datatypes
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Dtm.DataTypes
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Dtm.Hardware
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Dtm.HardwareInformation
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Dtm.Launcher
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Dtm.Security
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Dtm.Topology
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Dtm.UserInterfaceServices.DtmOperations
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Dtm.CommunicationChannel.ChannelProxy
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Dtm.CommunicationChannel.Config
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Dtm.CommunicationChannel.Config.ControlElementConfig
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Frame.Communication
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Frame.Topology
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Frame.TopologyManagement
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Frame.Ui.Constants
{
    internal static class NamespacePlaceholder
    {
    }
}
