/*
 * Declares the contracts that signal adapters implement. Every adapter exposes an incoming and an
 * outgoing interaction-controller signal connector and a logger. The device-role variant adds the
 * device role container it works on.
 */
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Exceptions;
using Fdt.Dtm.Functions;
using Fdt.Frame;
using Fdt.DeviceType.Interfaces;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    #region Interfaces

    internal interface IDeviceRoleSignalAdapter : ISignalAdapter
    {
        #region Properties

        /// <summary>
        /// The device role container this adapter is bound to. Because the interface extends
        /// ISignalAdapter, a device-role adapter can be used wherever a plain ISignalAdapter is
        /// expected.
        /// </summary>
        IDeviceRoleContainer DeviceRoleContainer { get; }

        #endregion
    }

    internal interface ISignalAdapter
    {
        #region Properties

        SignalExecution.IInteractionControllerSignalConnector IncomingSignalConnector { get; }
        SignalExecution.IInteractionControllerSignalConnector OutgoingSignalConnector { get; }

        DtmLogger Logger { get; }

        #endregion
    }
    #endregion
}
