/*
 * Holds the state of one device role: its id, the single role-access wrapper, the function
 * information and the signal adapters created for it. SetDeviceModelRoleAccess must run before
 * CreateSignalAdapter for any role other than DefaultRoleId, and it links the wrapper back to this
 * container so the wrapper's signals carry it. Each adapter is added to a list on creation and
 * removed by ReleaseSignalAdapter; all list access is locked on the list itself. Release only
 * releases the wrapper and leaves the adapter list as it is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Managers.FunctionManagement;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Dtm.Functions;

namespace Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement
{
    internal class DeviceRoleContainer : IDeviceRoleContainer
    {
        /// <summary>
        /// The default role is exempt from the access requirement in CreateSignalAdapter and never
        /// reports adapters in HasSignalAdapters.
        /// </summary>
        internal static readonly Guid DefaultRoleId = new Guid("050A3452-C604-45fd-9276-5CDE33FBBA5C");

        private readonly Guid _RoleId;

        private DeviceModelRoleAccessInterfaces _DeviceModelRoleAccess;

        private readonly List<DtmRoleAccessSignalAdapter> _SignalAdapters;

        private FunctionInfo _FunctionInfo;
        
        public DeviceRoleContainer(Guid roleId)
        {
            _RoleId = roleId;

            _SignalAdapters = new List<DtmRoleAccessSignalAdapter>();

            _DeviceModelRoleAccess = null;
            _FunctionInfo = new FunctionInfo();
        }

        #region IDeviceRoleContainer Members

        public Guid RoleId
        {
            get
            {
                return _RoleId;
            }
        }

        /// <summary>
        /// Always empty here; DeviceRoleContainerInstanceDecorator supplies a distinct id per
        /// decorator instead.
        /// </summary>
        public RuntimeIdentifier SignalAdapterInstanceId
        {
            get
            {
                return RuntimeIdentifier.Empty;
            }
        }

        public IDeviceModelRoleAccess DeviceModelRoleAccess
        {
            get
            {
                return _DeviceModelRoleAccess;
            }
        }

        public FunctionInfo FunctionInfo
        {
            get
            {
                return _FunctionInfo;
            }
        }

        public IEnumerable<OutgoingEventInvoker> GetOutgoingEventInvokers()
        {
            IEnumerable<OutgoingEventInvoker> result;

            lock (_SignalAdapters)
            {
                // ToList runs inside the lock, so the caller gets a copy; a deferred Select would
                // enumerate the list after the lock is released.
                result = _SignalAdapters.Select(signalAdapter => signalAdapter.OutgoingEventInvoker).ToList();
            }

            return result;
        }

        public void ReleaseSignalAdapter(DtmRoleAccessSignalAdapter signalAdapter)
        {
            if (signalAdapter == null)
            {
                throw new ArgumentNullException("signalAdapter");
            }

            lock (_SignalAdapters)
            {
                // An adapter that was not created by this container or was already removed makes
                // Remove return false, which is turned into an exception.
                if (!_SignalAdapters.Remove(signalAdapter))
                {
                    throw new InvalidOperationException("Failed to remove a signal adapter.");
                }
            }
        }

        #endregion

        public void SetDeviceModelRoleAccess(DeviceModelRoleAccessInterfaces deviceModelRoleAccess)
        {
            // One-shot setter: a second call throws even with the same instance.
            if (_DeviceModelRoleAccess != null)
            {
                throw new InvalidOperationException("DeviceModelRoleAccess is already set.");
            }

            _DeviceModelRoleAccess = deviceModelRoleAccess;

            // This back link is what the wrapper's event handlers put into their signal
            // parameters.
            _DeviceModelRoleAccess.RoleContainer = this;
        }

        public void SetFunctionInfo(FunctionInfo functionInfo)
        {
            if (functionInfo == null)
            {
                throw new ArgumentNullException("functionInfo");
            }

            _FunctionInfo = functionInfo;
        }

        public bool IsUiFunctionAvailable(int functionId)
        {
            // Reads the non-readonly field once into a local so the check and the use see the same
            // object.
            FunctionInfo functionInfo = _FunctionInfo;
            if (functionInfo == null)
            {
                return false;
            }

            return FunctionInfoValidator.IsUiFunctionAvailable(functionId, functionInfo);
        }

        public bool HasSignalAdapters()
        {
            lock (_SignalAdapters)
            {
                // For DefaultRoleId this is false even with adapters in the list.
                return _RoleId != DefaultRoleId && _SignalAdapters.Count > 0;
            }
        }

        public void Release()
        {
            if (_DeviceModelRoleAccess != null)
            {
                _DeviceModelRoleAccess.Release();
            }
        }

        public DtmRoleAccessSignalAdapter CreateSignalAdapter(DtmLogger logger, IInteractionController executionEngine, OutgoingEventInvoker outgoingEventInvoker = null)
        {
            // A DefaultRoleId container may create adapters with no access set; any other role
            // throws until SetDeviceModelRoleAccess has run.
            if (_DeviceModelRoleAccess == null && RoleId != DefaultRoleId)
            {
                throw new InvalidOperationException("DeviceModelRoleAccess shall be set before to CreateSignalAdapter call.");
            }

            // A null outgoingEventInvoker is replaced by a new instance, so every adapter has its
            // own invoker unless one is shared by the caller.
            DtmRoleAccessSignalAdapter signalAdapter = new DtmRoleAccessSignalAdapter(logger, executionEngine.IncomingSignalConnector, this, outgoingEventInvoker ?? new OutgoingEventInvoker());

            lock (_SignalAdapters)
            {
                _SignalAdapters.Add(signalAdapter);
            }

            return signalAdapter;
        }
    }
}
