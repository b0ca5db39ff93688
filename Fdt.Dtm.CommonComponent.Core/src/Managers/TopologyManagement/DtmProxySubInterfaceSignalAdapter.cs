using System;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Frame;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
namespace Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement
{
    /// <summary>
    /// Base class for signal adapter instances that are returned by 
    /// methods or properties of the <see cref="DtmProxySignalAdapter"/> class.
    /// </summary>
    internal class DtmProxySubInterfaceSignalAdapter : SignalAdapter
    {
        private readonly DtmProxySignalAdapter _DtmProxySignalAdapter;

        /// <summary>
        /// Initializes a new instance of the <see cref="DtmProxySubInterfaceSignalAdapter"/> class.
        /// </summary>
        /// <param name="dtmProxySignalAdapter">The DTM proxy signal adapter.</param>
        public DtmProxySubInterfaceSignalAdapter(DtmProxySignalAdapter dtmProxySignalAdapter)
            : base(dtmProxySignalAdapter)
        {
            _DtmProxySignalAdapter = dtmProxySignalAdapter;
        }

        /// <summary>
        /// Gets the device role container.
        /// </summary>
        /// <value>The device role container.</value>
        public IDeviceRoleContainer DeviceRoleContainer
        {
            get 
            {
                return OriginalDtmProxy as IDeviceRoleContainer;
            }
        }

        protected Frame.IDtmProxy OriginalDtmProxy
        {
            get
            {
                return _DtmProxySignalAdapter.OriginalDtmProxy;
            }
        }

        protected IInteractionController ExecutionEngine
        {
            get
            {
                return _DtmProxySignalAdapter.ExecutionEngine;
            }
        }

        internal void CheckDisposed()
        {
            if (_DtmProxySignalAdapter.IsDisposed)
                throw ExceptionFactory.ObjectDisposedException(this, Logger, "DtmProxy is disposed and cannot be used anymore.");
        }
    }
}
