/*
 * Exposes the same data, command function, comparison and reporting accessors as the device model,
 * scoped to one role id through CreateDeviceModelRoleAccess.
 */
using Fdt.Dtm.Network;

namespace Fdt.Dtm.CommonComponent.Contract
{
    public interface IDeviceModelRoleAccess
    {
        Fdt.Dtm.DataAccess.IDeviceData DeviceData { get; }
        Fdt.Dtm.DataAccess.IInstanceData InstanceData { get; }
        Fdt.Dtm.Functions.ICommandFunction CommandFunction { get; }
        Fdt.Dtm.Network.INetworkData NetworkData { get; }
        Fdt.Dtm.IO.IProcessData ProcessData { get; }

        Fdt.Dtm.IComparison Comparison { get; }
        Fdt.Dtm.IReporting Reporting { get; }
    }
}
