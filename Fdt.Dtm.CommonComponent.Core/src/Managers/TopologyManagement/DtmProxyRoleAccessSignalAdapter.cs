/*
 * Exposes one device role of a frame DTM proxy as a signal adapter. The constructor hands the base
 * adapter a nested container. That container reports the role id and a fresh runtime identifier,
 * forwards the data facets to the wrapped role-access proxy, and throws NotSupportedException for
 * every other member. When the base adapter invokes OnDisposed with a DTM system tag, the adapter
 * passes that tag and its role id on to OnRoleDisposed, if one is set.
 */
using System;
using System.Collections.Generic;

using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.Functions;

namespace Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement
{
    class DtmProxyRoleAccessSignalAdapter : DtmProxySignalAdapter, Frame.IDtmProxyRoleAccess
    {
        #region Internal methods

        /// <summary>
        /// The container is built while the base constructor's arguments are evaluated. Its checks
        /// therefore throw before the base constructor runs when originalProxy is null or roleId is
        /// empty or the default role id.
        /// </summary>
        internal DtmProxyRoleAccessSignalAdapter(DtmLogger logger, Guid roleId, Frame.IDtmProxyRoleAccess originalProxy,
            Guid originalDtmSystemTag, IInteractionController interactionController, IInteractionController executionEngine)
            : base(logger, originalDtmSystemTag, new DtmProxyRoleAccessContainer(roleId, originalProxy), interactionController, executionEngine)
        {
            // The lambda captures roleId and reads OnRoleDisposed only when invoked, so a handler
            // assigned after construction is still called. Copying the handler to a local first
            // keeps a concurrent reset to null from failing between the check and the call.
            OnDisposed = (Guid dtmSystemTag) =>
            {
                Action<Guid, Guid> onRoleDisposed = OnRoleDisposed;
                if (onRoleDisposed != null)
                    onRoleDisposed(dtmSystemTag, roleId);
            };
        }

        /// <summary>
        /// Invoked with the DTM system tag first and the role id second.
        /// </summary>
        internal Action<Guid, Guid> OnRoleDisposed { get; set; }

        #endregion

        #region Implementation of the nested class DtmProxyRoleAccessContainer

        private class DtmProxyRoleAccessContainer : Frame.IDtmProxy, IDeviceRoleContainer
        {
            #region Private Fields

            readonly Frame.IDtmProxyRoleAccess _OriginalProxy;
            readonly Infrastructure.Runtime.RuntimeIdentifier _InstanceId;
            readonly Guid _RoleId;

            #endregion

            #region Constructors

            public DtmProxyRoleAccessContainer(Guid roleId, Frame.IDtmProxyRoleAccess originalProxy)
            {
                if (originalProxy == null)
                    throw new ArgumentNullException("originalProxy");
                // The container accepts only a specific role: both Guid.Empty and the default role
                // id are rejected.
                if (roleId == Guid.Empty)
                    throw new ArgumentException("Empty Guid value.", "roleId");
                if (roleId == DeviceRoleContainer.DefaultRoleId)
                    throw new ArgumentException("Invalid value.", "roleId");
                _RoleId = roleId;
                _OriginalProxy = originalProxy;
                
                // A new identifier is created per container and returned as
                // SignalAdapterInstanceId, so each adapter instance reports a distinct one.
                _InstanceId = Infrastructure.Runtime.RuntimeIdentifierFactory.CreateIdentifier();
            }

            #endregion

            /// <summary>
            /// Disposing the container disposes the wrapped role-access proxy, which it treats as
            /// owned.
            /// </summary>
            void IDisposable.Dispose()
            {
                _OriginalProxy.Dispose();
            }

            /// <summary>
            /// Nested role access and the identity members (system tag, GUI label, DTM type) are
            /// not served by this container and throw NotSupportedException.
            /// </summary>
            Frame.IDtmProxyRoleAccess Frame.IDtmProxy.GetDtmProxyRoleAccess(Guid roleId)
            {
                throw new NotSupportedException();
            }

            Guid Frame.IDtmProxy.DtmSystemTag
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            string Frame.IDtmProxy.DtmSystemGuiLabel
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            TypeInfo Frame.IDtmProxy.DtmType
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            /// <summary>
            /// Instance, device, network and process data, comparison and reporting are forwarded
            /// unchanged to the wrapped proxy.
            /// </summary>
            Fdt.Dtm.DataAccess.IInstanceData Frame.IDtmProxy.InstanceData
            {
                get
                {
                    return _OriginalProxy.InstanceData;
                }
            }

            Fdt.Dtm.DataAccess.IDeviceData Frame.IDtmProxy.DeviceData
            {
                get
                {
                    return _OriginalProxy.DeviceData;
                }
            }

            Fdt.Dtm.Network.INetworkData Frame.IDtmProxy.NetworkData
            {
                get
                {
                    return _OriginalProxy.NetworkData;
                }
            }

            Fdt.Dtm.IO.IProcessData Frame.IDtmProxy.ProcessData
            {
                get
                {
                    return _OriginalProxy.ProcessData;
                }
            }

            /// <summary>
            /// Hardware information, ports and messaging throw NotSupportedException, like the
            /// identity members.
            /// </summary>
            IHardwareInformation Frame.IDtmProxy.HardwareInformation
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            IComparison Frame.IDtmProxy.Comparison
            {
                get
                {
                    return _OriginalProxy.Comparison;
                }
            }

            IReporting Frame.IDtmProxy.Reporting
            {
                get
                {
                    return _OriginalProxy.Reporting;
                }
            }

            Fdt.Dtm.Network.IPorts Frame.IDtmProxy.Ports
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            IDtmMessaging Frame.IDtmProxy.DtmMessaging
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            Guid IDeviceRoleContainer.RoleId
            {
                get { return _RoleId; }
            }

            Infrastructure.Runtime.RuntimeIdentifier IDeviceRoleContainer.SignalAdapterInstanceId
            {
                get { return _InstanceId; }
            }

            /// <summary>
            /// Of the role-container members, only RoleId and SignalAdapterInstanceId return
            /// values. The device model role access, function info, adapter release and outgoing
            /// event invokers all throw NotSupportedException.
            /// </summary>
            Contract.IDeviceModelRoleAccess IDeviceRoleContainer.DeviceModelRoleAccess
            {
                get { throw new NotSupportedException(); }
            }

            FunctionInfo IDeviceRoleContainer.FunctionInfo
            {
                get { throw new NotSupportedException(); }
            }

            void IDeviceRoleContainer.ReleaseSignalAdapter(DtmRoleAccessSignalAdapter signalAdapter)
            {
                throw new NotSupportedException();
            }

            IEnumerable<OutgoingEventInvoker> IDeviceRoleContainer.GetOutgoingEventInvokers()
            {
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
