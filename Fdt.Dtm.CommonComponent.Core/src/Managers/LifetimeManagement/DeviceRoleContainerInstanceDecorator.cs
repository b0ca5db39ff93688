/*
 * Wraps a DeviceRoleContainer and gives each wrapper its own SignalAdapterInstanceId, forwarding
 * every other member to the wrapped container. Several decorators can share one container; each
 * carries its own released flag. After Release, reading DeviceModelRoleAccess throws an FDT
 * operation-failed exception, while the other members keep forwarding. Releasing a decorator does
 * not release the container or its adapters.
 */
using System;
using System.Collections.Generic;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Dtm.Functions;

namespace Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement
{
    //note This is decorator for DeviceRoleContainer class to be used by DtmRole access implementation.
    //     Using this decorator DtmRole can do the calls related to signal adapters and FDT interface implementation. 
    //     Release method shall be called by instance deoorator client in such case can manipulate with the reference to DtmRoleAccess instance validitity
    //     is determined by it's IsReleased property.
    internal class DeviceRoleContainerInstanceDecorator : IDeviceRoleContainer
    {
        private readonly DtmLogger _Logger;

        private readonly DeviceRoleContainer _OriginalInstance;

        /// <summary>
        /// Created once per decorator, so two decorators over the same container share RoleId but
        /// report different instance ids.
        /// </summary>
        private readonly RuntimeIdentifier _SignalAdapterInstanceId;

        /// <summary>
        /// Volatile so that a Release on one thread is seen by the DeviceModelRoleAccess check and
        /// IsReleased on other threads.
        /// </summary>
        private volatile bool _IsReleased;
        
        public DeviceRoleContainerInstanceDecorator(DtmLogger logger, DeviceRoleContainer originalInstance)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (originalInstance == null)
            {
                throw new ArgumentNullException("originalInstance");
            }

            _Logger = logger;
            _OriginalInstance = originalInstance;
            _SignalAdapterInstanceId = RuntimeIdentifierFactory.CreateIdentifier();
            _IsReleased = false;
        }

        #region IDeviceRoleContainer Members

        public Guid RoleId
        {
            get
            {
                return _OriginalInstance.RoleId;
            }
        }

        public RuntimeIdentifier SignalAdapterInstanceId
        {
            get
            {
                return _SignalAdapterInstanceId;
            }
        }

        public IDeviceModelRoleAccess DeviceModelRoleAccess
        {
            get
            {
                if (this._IsReleased)
                {
                    // The message includes RoleId and the instance id so the failing decorator can
                    // be identified in the log.
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The IDtmRoleAccess instance is disposed. RoleId={0}, InstanceId={1}", RoleId, SignalAdapterInstanceId);
                }

                return _OriginalInstance.DeviceModelRoleAccess;
            }
        }

        public FunctionInfo FunctionInfo
        {
            get
            {
                // Not guarded by the released flag, and neither are ReleaseSignalAdapter and
                // GetOutgoingEventInvokers.
                return _OriginalInstance.FunctionInfo;
            }
        }

        public void ReleaseSignalAdapter(DtmRoleAccessSignalAdapter signalAdapter)
        {
            _OriginalInstance.ReleaseSignalAdapter(signalAdapter);
        }

        public IEnumerable<OutgoingEventInvoker> GetOutgoingEventInvokers()
        {
            return _OriginalInstance.GetOutgoingEventInvokers();
        }

        #endregion

        public void Release()
        {
            // One-way: nothing resets the flag, and the wrapped container is not touched.
            _IsReleased = true;
        }

        public bool IsReleased
        {
            get
            {
                return _IsReleased;
            }
        }
    }
}
