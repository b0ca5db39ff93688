/*
 * Declares the contract a device role container offers to lifetime management: identifiers for the
 * role and its signal adapter, access to the role in the device model, its function information,
 * and operations for releasing a signal adapter and obtaining the role's outgoing event invokers.
 */
using System;
using System.Collections.Generic;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Dtm.Functions;
using Fdt.Exceptions;
using Fdt.Interfaces;
using Fdt.DeviceType.Interfaces;

namespace Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement
{
    #region Common side

    internal interface IDeviceRoleContainer
    {
        #region Properties

        System.Guid RoleId { get; }
        RuntimeIdentifier SignalAdapterInstanceId { get; }
        IDeviceModelRoleAccess DeviceModelRoleAccess { get; }
        FunctionInfo FunctionInfo { get; }

        #endregion

        #region Methods

        void ReleaseSignalAdapter(DtmRoleAccessSignalAdapter signalAdapter);
        IEnumerable<OutgoingEventInvoker> GetOutgoingEventInvokers();

        #endregion
    }

    #endregion
}
