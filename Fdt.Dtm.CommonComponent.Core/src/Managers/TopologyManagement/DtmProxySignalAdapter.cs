/*
 * Wraps an existing IDtmProxy so that every property or method call is sent as a signal through
 * SignalExecutionExtension.Execute, using the interaction controller's incoming signal connector
 * and the logger. Sub-interface getters first ask the wrapped proxy, by signal, whether that
 * sub-interface exists, and then hand out one lazily created local adapter per sub-interface. The
 * device, instance, network and process data adapters also subscribe to the wrapped proxy's change
 * events. Disposal is tracked only by the wrapped-proxy field becoming null. Dispose detaches
 * those events, sends a Dispose signal, undoes everything if that signal throws, and otherwise
 * reports the stored system tag through OnDisposed.
 */
using System;
using System.Threading;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.Network;
using Fdt.Frame;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.IO;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using DtmProxySignals = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy;
using SignalExecutionExtension = Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension;
namespace Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement
{
    /// <summary>
    /// Every IDtmProxy member here starts with CheckDisposed, so after a successful Dispose all of
    /// them throw instead of reaching the wrapped proxy.
    /// </summary>
    internal class DtmProxySignalAdapter : ISignalAdapter, IDtmProxy, IDisposable
	{
        /// <summary>
        /// Passed to every signal execution and to ExceptionFactory when a disposed instance is
        /// used.
        /// </summary>
        private readonly DtmLogger _Logger;
        /// <summary>
        /// Supplies the incoming and outgoing signal connectors; only the incoming one is used by
        /// the calls in this class.
        /// </summary>
        private readonly IInteractionController _InteractionController;
        /// <summary>
        /// Held only to be handed out through the ExecutionEngine property; no call in this class
        /// uses it directly.
        /// </summary>
        private readonly IInteractionController _ExecutionEngine;

        /// <summary>
        /// Captured once at construction and kept after disposal, so OnDisposed and
        /// GetDtmProxyRoleAccess can use it without touching the wrapped proxy.
        /// </summary>
        readonly Guid _OriginalDtmSystemTag;
        /// <summary>
        /// Not readonly because Dispose swaps it to null and puts it back if disposal fails; null
        /// is the only marker of the disposed state.
        /// </summary>
        IDtmProxy _OriginalDtmProxy;

        /// <summary>
        /// Each adapter field starts null, is filled at most once by its getter and is never
        /// replaced afterwards. The four with events are the ones Dispose must unsubscribe.
        /// </summary>
        DtmProxyComparisonSignalAdapter _ComparisonSignalAdapter;
        DtmProxyDeviceDataSignalAdapter _DeviceDataSignalAdapter;
        DtmProxyDtmMessagingSignalAdapter _DtmMessagingSignalAdapter;
        DtmProxyHardwareInformationSignalAdapter _HardwareInformationSignalAdapter;
        DtmProxyInstanceDataSignalAdapter _InstanceDataSignalAdapter;
        DtmProxyNetworkDataSignalAdapter _NetworkDataSignalAdapter;
        DtmProxyPortsSignalAdapter _PortsSignalAdapter;
        DtmProxyProcessDataSignalAdapter _ProcessDataSignalAdapter;
        DtmProxyReportingSignalAdapter _ReportingSignalAdapter;

        #region Construction 
        /// <param name="logger">Logger</param>
        /// <param name="originalDtmSystemTag">Original DtmSystemTag</param>
        /// <param name="originalDtmProxy">Original DtmProxy</param>
        /// <param name="interactionController">Interaction Controller</param>
        /// <param name="executionEngine">Execution Engine</param>
        internal DtmProxySignalAdapter(DtmLogger logger, Guid originalDtmSystemTag, IDtmProxy originalDtmProxy, IInteractionController interactionController, IInteractionController executionEngine)
        {
            // All five arguments are required; an empty Guid counts as missing because the tag is
            // later passed to OnDisposed and into role-access requests.
            if (logger == null)
                throw new ArgumentNullException("logger");
            if (originalDtmSystemTag == Guid.Empty)
                throw new ArgumentException("The Guid is empty.", "originalDtmSystemTag");
            if (originalDtmProxy == null)
                throw new ArgumentNullException("originalDtmProxy");
            if( interactionController == null )
                throw new ArgumentNullException("interactionController");
            if (executionEngine == null)
                throw new ArgumentNullException("executionEngine");

            _Logger = logger;
            _OriginalDtmSystemTag = originalDtmSystemTag;
            _OriginalDtmProxy = originalDtmProxy;
            _InteractionController = interactionController;
            _ExecutionEngine = executionEngine;

            // No disposal callback exists until the owner assigns one after construction.
            OnDisposed = null;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Derived from the wrapped-proxy field rather than kept as a separate flag. While a
        /// Dispose call is between its swap and a failed-signal restore, this already reads true.
        /// </summary>
        internal bool IsDisposed
        {
            get
            {
                return null == _OriginalDtmProxy;
            }
        }

        /// <summary>
        /// Checks the is disposed.
        /// </summary>
        internal void CheckDisposed()
        {
            // Guards each public member so that a disposed instance fails fast with an
            // ObjectDisposedException instead of sending a signal with a null target.
            if (IsDisposed)
                throw ExceptionFactory.ObjectDisposedException(this, Logger, "DtmProxy is disposed and cannot be used anymore.");
        }

        /// <summary>
        /// Receives the original system tag once, after a Dispose whose signal succeeded; it is
        /// cleared before it is invoked.
        /// </summary>
        internal Action<Guid> OnDisposed { get; set; }

        /// <summary>
        /// Returns null after disposal; the sub-interface adapters reach the wrapped proxy through
        /// this property.
        /// </summary>
        internal IDtmProxy OriginalDtmProxy
        {
            get
            {
                return _OriginalDtmProxy;
            }
        }

        /// <summary>
        /// Exposed so adapters created with this instance can reach the execution engine.
        /// </summary>
        internal IInteractionController ExecutionEngine
        {
            get
            {
                return _ExecutionEngine;
            }
        }
        #endregion

        /// <summary>
        /// Every signal sent by this class goes through this connector.
        /// </summary>
        public IInteractionControllerSignalConnector IncomingSignalConnector
        {
            get
            {
                return _InteractionController.IncomingSignalConnector;
            }
        }

        public IInteractionControllerSignalConnector OutgoingSignalConnector
        {
            get
            {
                return _InteractionController.OutgoingSignalConnector;
            }
        }

        /// <summary>
        /// Shared with the sub-interface adapters and with the exception factory.
        /// </summary>
        public DtmLogger Logger
        {
            get
            {
                return _Logger;
            }
        }

        #region IDisposable Implementation
        /// <see cref="IDisposable.Dispose"/>
        public void Dispose()
        {
            // Takes a snapshot and swaps the field to null only if it still holds that snapshot,
            // so exactly one caller goes on. Example: two threads both read proxy P; the first
            // swap stores null and returns P, so that caller continues; the second swap finds
            // null, returns null, which is not P, so it returns.
            var originalDtmProxy = _OriginalDtmProxy;
            if (!ReferenceEquals(Interlocked.CompareExchange(ref _OriginalDtmProxy, null, originalDtmProxy), originalDtmProxy))
                return;
            // On an already disposed instance the snapshot is null and the swap returns null,
            // which passes the check above, so this check is what stops a second Dispose.
            if (null == originalDtmProxy)
                return;

            // Unregister the events of the sub interfaces
            if (null != _DeviceDataSignalAdapter)
            {
                originalDtmProxy.DeviceData.DataInfoChanged -= _DeviceDataSignalAdapter.OnDataInfoChanged;
                originalDtmProxy.DeviceData.ModifiedInDeviceChanged -= _DeviceDataSignalAdapter.OnModifiedInDeviceChanged;
            }
            if (null != _InstanceDataSignalAdapter)
            {
                originalDtmProxy.InstanceData.DataInfoChanged -= _InstanceDataSignalAdapter.OnDataInfoChanged;
                originalDtmProxy.InstanceData.DataValueChanged -= _InstanceDataSignalAdapter.OnDataValueChanged;
                originalDtmProxy.InstanceData.ModifiedInDtmChanged -= _InstanceDataSignalAdapter.OnModifiedInDtmChanged;
            }
            if (null != _NetworkDataSignalAdapter)
            {
                originalDtmProxy.NetworkData.AddressInfoChanged -= _NetworkDataSignalAdapter.OnNetworkDataAddressInfoChanged;
                originalDtmProxy.NetworkData.NetworkDataInfoChanged -= _NetworkDataSignalAdapter.OnNetworkDataInfoChanged;
            }
            if (null != _ProcessDataSignalAdapter)
            {
                originalDtmProxy.ProcessData.ProcessDataChanged -= _ProcessDataSignalAdapter.OnProcessDataChangedEvent;
            }

            // The signal targets the snapshot, because the field is already null at this point.
            try
            {
                SignalExecutionExtension.Execute<DtmProxySignals, IDtmProxy, Signals.VoidSignalResult>(
                       DtmProxySignals.Dispose, originalDtmProxy, Logger, IncomingSignalConnector, true);
            }
            catch (Exception)
            {
                // Restore the events and the original DtmProxy if it could not be disposed
                if (null != _DeviceDataSignalAdapter)
                {
                    // The restore block mirrors the unsubscribe block above. Any event added to a
                    // getter must be added to both blocks.
                    originalDtmProxy.DeviceData.DataInfoChanged += _DeviceDataSignalAdapter.OnDataInfoChanged;
                    originalDtmProxy.DeviceData.ModifiedInDeviceChanged += _DeviceDataSignalAdapter.OnModifiedInDeviceChanged;
                }
                if (null != _InstanceDataSignalAdapter)
                {
                    originalDtmProxy.InstanceData.DataInfoChanged += _InstanceDataSignalAdapter.OnDataInfoChanged;
                    originalDtmProxy.InstanceData.DataValueChanged += _InstanceDataSignalAdapter.OnDataValueChanged;
                    originalDtmProxy.InstanceData.ModifiedInDtmChanged += _InstanceDataSignalAdapter.OnModifiedInDtmChanged;
                }
                if (null != _NetworkDataSignalAdapter)
                {
                    originalDtmProxy.NetworkData.AddressInfoChanged += _NetworkDataSignalAdapter.OnNetworkDataAddressInfoChanged;
                    originalDtmProxy.NetworkData.NetworkDataInfoChanged += _NetworkDataSignalAdapter.OnNetworkDataInfoChanged;
                }
                if (null != _ProcessDataSignalAdapter)
                {
                    originalDtmProxy.ProcessData.ProcessDataChanged += _ProcessDataSignalAdapter.OnProcessDataChangedEvent;
                }

                // Putting the proxy back makes the instance usable again and lets Dispose be
                // called again; the exception is rethrown unchanged and OnDisposed is not raised.
                _OriginalDtmProxy = originalDtmProxy;
                throw;
            }

            // The callback is copied and cleared before it is invoked, so it runs at most once. It
            // runs only after the Dispose signal has returned without an exception.
            var onDisposed = OnDisposed;
            OnDisposed = null;
            if (null != onDisposed)
                onDisposed(_OriginalDtmSystemTag);
        }
        #endregion

        #region IDtmProxy Implementation
        /// <see cref="IDtmProxy.DtmSystemTag"/>
        public Guid DtmSystemTag
        {
            get
            {
                // The tag is fetched by signal from the wrapped proxy each time rather than
                // returned from the stored field.
                CheckDisposed();

                return SignalExecutionExtension.Execute<DtmProxySignals, IDtmProxy, Guid>(
                       DtmProxySignals.GetDtmSystemTag, OriginalDtmProxy, Logger, IncomingSignalConnector, true );
            }
        }

        /// <see cref="IDtmProxy.DtmSystemGuiLabel"/>
        public string DtmSystemGuiLabel
        {
            get 
            {
                CheckDisposed();

                return SignalExecutionExtension.Execute<DtmProxySignals, IDtmProxy, string>(
                       DtmProxySignals.GetDtmSystemGuiLabel, OriginalDtmProxy, Logger, IncomingSignalConnector, true );
            }
        }

        /// <see cref="IDtmProxy.DtmType"/>
        public TypeInfo DtmType
        {
            get 
            {
                CheckDisposed();

                return SignalExecutionExtension.Execute<DtmProxySignals, IDtmProxy, TypeInfo>(
                       DtmProxySignals.GetDtmType, OriginalDtmProxy, Logger, IncomingSignalConnector, true );
            }
        }

        /// <see cref="IDtmProxy.InstanceData"/>
        public IInstanceData InstanceData
        {
            get 
            {
                // The signal's result is only checked for null and then discarded; callers get the
                // local adapter, which routes its own calls back through signals. The availability
                // check repeats on every access, so a later null result returns null even though
                // an adapter already exists and stays subscribed.
                CheckDisposed();

                // Is InstanceData impemented in the remote object?
                if (null == SignalExecutionExtension.Execute<DtmProxySignals, IDtmProxy, IInstanceData>(
                            DtmProxySignals.GetInstanceData, OriginalDtmProxy, Logger, IncomingSignalConnector, true ))
                    return null;

                // If local InstanceData does not exist, create signal adapter for InstanceData
                if (null == _InstanceDataSignalAdapter &&
                    null == Interlocked.CompareExchange(ref _InstanceDataSignalAdapter, new DtmProxyInstanceDataSignalAdapter(this), null))
                {
                    // If the new InstanceData was used, register events too
                    _OriginalDtmProxy.InstanceData.DataInfoChanged += _InstanceDataSignalAdapter.OnDataInfoChanged;
                    // Events are attached only by the caller whose CompareExchange stored its new
                    // adapter (it returned null). A losing caller drops its own instance, so the
                    // handlers are never attached twice.
                    _OriginalDtmProxy.InstanceData.DataValueChanged += _InstanceDataSignalAdapter.OnDataValueChanged;
                    _OriginalDtmProxy.InstanceData.ModifiedInDtmChanged += _InstanceDataSignalAdapter.OnModifiedInDtmChanged;
                }

                // The adapter in the field may have been created by another thread; all callers
                // share that one instance.
                return _InstanceDataSignalAdapter;
            }
        }

        /// <see cref="IDtmProxy.DeviceData"/>
        public IDeviceData DeviceData
        {
            get 
            {
                // Same pattern as InstanceData: a signal checks whether the sub-interface exists,
                // then one adapter is created and subscribed, with events only for the caller that
                // stored it.
                CheckDisposed();

                // Is DeviceData impemented in the remote object?
                if (null == SignalExecutionExtension.Execute<DtmProxySignals, IDtmProxy, IDeviceData>(
                            DtmProxySignals.GetDeviceData, OriginalDtmProxy, Logger, IncomingSignalConnector, true ))
                    return null;

                // If local DeviceData does not exist, create signal adapter for DeviceData
                if (null == _DeviceDataSignalAdapter &&
                    null == Interlocked.CompareExchange(ref _DeviceDataSignalAdapter, new DtmProxyDeviceDataSignalAdapter(this), null))
                {
                    // If the new DeviceData was used, register events too
                    _OriginalDtmProxy.DeviceData.DataInfoChanged += _DeviceDataSignalAdapter.OnDataInfoChanged;
                    // These two subscriptions must stay in step with the DeviceData blocks in
                    // Dispose.
                    _OriginalDtmProxy.DeviceData.ModifiedInDeviceChanged += _DeviceDataSignalAdapter.OnModifiedInDeviceChanged;                    
                }

                return _DeviceDataSignalAdapter;
            }
        }

        /// <see cref="IDtmProxy.NetworkData"/>
        public INetworkData NetworkData
        {
            get 
            {
                // Same existence check and single lazy adapter as the other data sub-interfaces.
                CheckDisposed();

                // Is NetworkData impemented in the remote object?
                if (null == SignalExecutionExtension.Execute<DtmProxySignals, IDtmProxy, INetworkData>(
                            DtmProxySignals.GetNetworkData, OriginalDtmProxy, Logger, IncomingSignalConnector, true ))
                    return null;

                // If local NetworkData does not exist, create signal adapter for NetworkData
                if (null == _NetworkDataSignalAdapter &&
                    null == Interlocked.CompareExchange(ref _NetworkDataSignalAdapter, new DtmProxyNetworkDataSignalAdapter(this), null))
                {
                    // If the new NetworkData was used, register events too
                    _OriginalDtmProxy.NetworkData.NetworkDataInfoChanged += _NetworkDataSignalAdapter.OnNetworkDataInfoChanged;
                    // Both network events are attached here and detached or restored as a pair in
                    // Dispose.
                    _OriginalDtmProxy.NetworkData.AddressInfoChanged += _NetworkDataSignalAdapter.OnNetworkDataAddressInfoChanged;
                }
                
                return _NetworkDataSignalAdapter; 
            }
        }
        
        /// <see cref="IDtmProxy.ProcessData"/>
        public IProcessData ProcessData
        {
            get 
            {
                // The process data adapter is created once and listens to the single
                // ProcessDataChanged event.
                CheckDisposed();

                // Is ProcessData impemented in the remote object?
                if (null == SignalExecutionExtension.Execute<DtmProxySignals, IDtmProxy, IProcessData>(
                            DtmProxySignals.GetProcessData, OriginalDtmProxy, Logger, IncomingSignalConnector, true))
                    return null;

                // If local ProcessData does not exist, create signal adapter for ProcessData
                if (null == _ProcessDataSignalAdapter &&
                    null == Interlocked.CompareExchange(ref _ProcessDataSignalAdapter, new DtmProxyProcessDataSignalAdapter(this), null))
                {
                    // If the new ProcessData was used, register events too
                    _OriginalDtmProxy.ProcessData.ProcessDataChanged += _ProcessDataSignalAdapter.OnProcessDataChangedEvent;
                }

                // The shared adapter is returned, not the wrapped proxy's own process data object.
                return _ProcessDataSignalAdapter;
            }
        }

        /// <see cref="IDtmProxy.HardwareInformation "/>
        public IHardwareInformation HardwareInformation 
        { 
            get
            {
                // This sub-interface has no events, so the result of CompareExchange is ignored:
                // whichever adapter was stored first is kept and returned.
                CheckDisposed();

                // Is HardwareInformation impemented in the remote object?
                if (null == SignalExecutionExtension.Execute<DtmProxySignals, IDtmProxy, IHardwareInformation>(
                            DtmProxySignals.GetHardwareInformation, OriginalDtmProxy, Logger, IncomingSignalConnector, true))
                    return null;

                // If local HardwareInformation does not exist, create signal adapter for HardwareInformation
                if (null == _HardwareInformationSignalAdapter)
                    Interlocked.CompareExchange(ref _HardwareInformationSignalAdapter, new DtmProxyHardwareInformationSignalAdapter(this), null);

                return _HardwareInformationSignalAdapter;
            }
        }
        
        /// <see cref="IDtmProxy.Comparison "/>
        public IComparison Comparison 
        {
            get
            {
                // The existence check and lazy creation follow HardwareInformation, with no event
                // wiring.
                CheckDisposed();

                // Is Comparison impemented in the remote object?
                if (null == SignalExecutionExtension.Execute<DtmProxySignals, IDtmProxy, IComparison>(
                            DtmProxySignals.GetComparison, OriginalDtmProxy, Logger, IncomingSignalConnector, true))
                    return null;

                // If local Comparison does not exist, create signal adapter for Comparison
                if (null == _ComparisonSignalAdapter)
                    Interlocked.CompareExchange(ref _ComparisonSignalAdapter, new DtmProxyComparisonSignalAdapter(this), null);

                return _ComparisonSignalAdapter;
            }
        }

        /// <see cref="IDtmProxy.Reporting"/>
        public IReporting Reporting 
        {
            get 
            {
                // Reporting uses the same check-then-create-once pattern with no subscriptions, so
                // Dispose does not touch this adapter.
                CheckDisposed();

                // Is Reporting impemented in the remote object?
                if (null == SignalExecutionExtension.Execute<DtmProxySignals, IDtmProxy, IReporting>(
                            DtmProxySignals.GetReporting, OriginalDtmProxy, Logger, IncomingSignalConnector, true))
                    return null;

                // If local Reporting does not exist, create signal adapter for Reporting
                if (null == _ReportingSignalAdapter)
                    Interlocked.CompareExchange(ref _ReportingSignalAdapter, new DtmProxyReportingSignalAdapter(this), null);

                return _ReportingSignalAdapter;
            }
        }
        
        /// <see cref="IDtmProxy.Ports "/>
        public IPorts Ports 
        {
            get 
            {
                // Ports follows the same pattern; Dispose has nothing to detach for it.
                CheckDisposed();

                // Is Ports impemented in the remote object?
                if (null == SignalExecutionExtension.Execute<DtmProxySignals, IDtmProxy, IPorts>(
                            DtmProxySignals.GetPorts, OriginalDtmProxy, Logger, IncomingSignalConnector, true))
                    return null;

                // If local Ports does not exist, create signal adapter for Ports
                if (null == _PortsSignalAdapter)
                    Interlocked.CompareExchange(ref _PortsSignalAdapter, new DtmProxyPortsSignalAdapter(this), null);

                return _PortsSignalAdapter;
            }
        }
        
        /// <see cref="IDtmProxy.DtmMessaging "/>
        public IDtmMessaging DtmMessaging 
        {
            get 
            {
                // DtmMessaging is lazily created like the other event-free adapters.
                CheckDisposed();

                // Is DtmMessaging impemented in the remote object?
                if (null == SignalExecutionExtension.Execute<DtmProxySignals, IDtmProxy, IDtmMessaging>(
                            DtmProxySignals.GetDtmMessaging, OriginalDtmProxy, Logger, IncomingSignalConnector, true))
                    return null;

                // If local DtmMessaging does not exist, create signal adapter for DtmMessaging
                if (null == _DtmMessagingSignalAdapter)
                    Interlocked.CompareExchange(ref _DtmMessagingSignalAdapter, new DtmProxyDtmMessagingSignalAdapter(this), null);

                return _DtmMessagingSignalAdapter;
            }
        }
        
        /// <see cref="IDtmProxy.GetDtmProxyRoleAccess"/>
        public IDtmProxyRoleAccess GetDtmProxyRoleAccess(Guid roleId)
        {
            CheckDisposed();

            // The wrapped proxy, the stored system tag and the role id are bundled into one
            // parameters object because the signal execution takes a single input. The stored tag
            // is used instead of a DtmSystemTag signal.
            var p = new DtmProxySignals.GetDtmProxyRoleAccessParameters(OriginalDtmProxy, _OriginalDtmSystemTag, roleId);
            // Unlike the sub-interface getters, the role access comes straight from the signal
            // result and is not cached.
            return SignalExecutionExtension.Execute<DtmProxySignals, DtmProxySignals.GetDtmProxyRoleAccessParameters, IDtmProxyRoleAccess>(
                   DtmProxySignals.GetDtmProxyRoleAccess, p, Logger, IncomingSignalConnector, true);
        }
        #endregion
	}
}
