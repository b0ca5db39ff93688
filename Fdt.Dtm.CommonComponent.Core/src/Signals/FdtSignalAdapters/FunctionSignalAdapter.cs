/*
 * Reads function information through the FdtSignal.Dtm.IFunction descriptor, passing along the
 * device role container this adapter inherits. It also offers a FunctionsChanged event that other
 * code fires through RaiseFunctionsChangedEvent.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.Functions;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    internal sealed class FunctionSignalAdapter : DeviceRoleSignalAdapter, IFunction
    {
        public FunctionSignalAdapter(IDeviceRoleSignalAdapter parent)
			: base(parent)
        {
		}

        public FunctionInfo FunctionInfo
        {
            get 
            { 
                // Unlike the plain signal adapters, this getter passes the DeviceRoleContainer
                // inherited from DeviceRoleSignalAdapter along with the logger and incoming
                // connector.
                return FdtSignal.Dtm.IFunction.FunctionInfo.Get.Execute<FdtSignal.Dtm.IFunction, IDeviceRoleContainer, FunctionInfo>( DeviceRoleContainer, Logger, IncomingSignalConnector, true);
            }
        }

        public event FunctionsChangedEventHandler FunctionsChanged;
        internal void RaiseFunctionsChangedEvent( Guid dtmSystemTag, FunctionInfo functions )
        {
            var wrapper = FunctionsChanged;
            if (wrapper != null)
                wrapper(dtmSystemTag, functions); 
        }
    }
}
