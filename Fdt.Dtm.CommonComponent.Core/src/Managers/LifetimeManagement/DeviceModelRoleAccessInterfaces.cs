/*
 * Wraps an existing IDeviceModelRoleAccess so that change events from its data interfaces reach
 * the common component as signals. The public constructor copies the wrapped instance's seven
 * interface references into fields and attaches handlers to the events of the instance-data,
 * device-data, network-data and process-data interfaces. Each handler packs the event arguments
 * together with RoleContainer into a signal parameter object and starts the signal asynchronously
 * through the interaction controller's incoming signal connector. Every interface getter first
 * calls the UpdateInterfaces hook, so a derived type can refresh the cached references before they
 * are returned. Release detaches the handlers again.
 */
using System;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.Functions;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;

namespace Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement
{
    using CommonComponentSignals = Signals.CustomCodeSignal.CommonComponent;
    using SignalExecution.SignalExtensions;
    internal class DeviceModelRoleAccessInterfaces :
        IDeviceModelRoleAccess
    {
        /// <summary>
        /// Null when the object is built through the protected constructor; only the public
        /// constructor reads it, to take the initial interface references.
        /// </summary>
        private readonly IDeviceModelRoleAccess _OriginalInstance;
        private readonly DtmLogger _Logger;
        private readonly IInteractionController _InteractionController;
        /// <summary>
        /// Not readonly, so a derived type can replace the references through the protected
        /// setters.
        /// </summary>
        private IDeviceData _DeviceData;
        private IInstanceData _InstanceData;
        private ICommandFunction _CommandFunction;
        private INetworkData _NetworkData;
        private IProcessData _ProcessData;
        private IComparison _Comparison;
        private IReporting _Reporting;

        /// <summary>
        /// Chains to the protected constructor first, so logger and interactionController are
        /// checked before originalInstance; with all three null, the exception names "logger".
        /// </summary>
        public DeviceModelRoleAccessInterfaces(IDeviceModelRoleAccess originalInstance, DtmLogger logger, IInteractionController interactionController)
            : this(logger, interactionController)
        {
            if (originalInstance == null)
                throw new ArgumentNullException("originalInstance");

            _OriginalInstance = originalInstance;

            // Copies are taken once here, so later changes to the wrapped instance's properties
            // are not seen unless an UpdateInterfaces override fetches them again.
            _DeviceData = _OriginalInstance.DeviceData;
            _InstanceData = _OriginalInstance.InstanceData;
            _CommandFunction = _OriginalInstance.CommandFunction;
            _NetworkData = _OriginalInstance.NetworkData;
            _ProcessData = _OriginalInstance.ProcessData;
            _Comparison = _OriginalInstance.Comparison;
            _Reporting = _OriginalInstance.Reporting;

            //Subscribe events
            SubscribeEvents();
        }

        /// <summary>
        /// Leaves every interface null and subscribes to nothing; a derived type must set the
        /// interfaces through the protected setters and call SubscribeEvents itself.
        /// </summary>
        protected DeviceModelRoleAccessInterfaces(DtmLogger logger, IInteractionController interactionController)
        {
            if (logger == null)
                throw new ArgumentNullException("logger");

            if (interactionController == null)
                throw new ArgumentNullException("interactionController");

            _OriginalInstance = null;
            _InteractionController = interactionController;
            _Logger = logger;

            _DeviceData = null;
            _InstanceData = null;
            _CommandFunction = null;
            _NetworkData = null;
            _ProcessData = null;
            _Comparison = null;
            _Reporting = null;
        }

        public IDeviceData DeviceData
        {
            // Same pattern in every interface getter: run the hook, then return whatever the field
            // holds, which may be null.
            get
            {
                UpdateInterfaces();
                return _DeviceData;
            }
            protected set
            {
                _DeviceData = value;
            }
        }

        public IInstanceData InstanceData
        {
            get
            {
                UpdateInterfaces();
                return _InstanceData;
            }
            protected set
            {
                _InstanceData = value;
            }
        }

        public ICommandFunction CommandFunction 
        {
            get
            {
                UpdateInterfaces();
                return _CommandFunction;
            }
            protected set 
            {
                _CommandFunction = value;
            }
        }

        public INetworkData NetworkData
        {
            get
            {
                UpdateInterfaces();
                return _NetworkData;
            }
            protected set
            {
                _NetworkData = value;
            }
        }

        public IProcessData ProcessData
        {
            get
            {
                UpdateInterfaces();
                return _ProcessData;
            }
            protected set
            {
                _ProcessData = value;
            }
        }

        public IComparison Comparison 
        {
            get
            {
                UpdateInterfaces();
                return _Comparison;
            }
            protected set 
            {
                _Comparison = value;
            }
        }

        public IReporting Reporting
        {
            get
            {
                UpdateInterfaces();
                return _Reporting;
            }
            protected set
            {
                _Reporting = value;
            }
        }

        //can be null
        public DeviceRoleContainer RoleContainer
        {
            // Assigned by DeviceRoleContainer.SetDeviceModelRoleAccess and read by every event
            // handler when it builds signal parameters.
            get; 
            set;
        }

        #region Helper methods

        /// <summary>
        /// These checks go through the public getters, so each one also runs UpdateInterfaces.
        /// </summary>
        public bool HasICommandFunction
        {
            get
            {
                return CommandFunction != null;
            }
        }

        public bool HasIComparison
        {
            get
            {
                return Comparison != null;
            }
        }

        public bool HasIDeviceData
        {
            get
            {
                return DeviceData != null;
            }
        }

        public bool HasIProcessData
        {
            get
            {
                return ProcessData != null;
            }
        }

        #endregion

        /// <summary>
        /// Release this instance
        /// </summary>
        public void Release()
        {
            // Only detaches event handlers; the cached interface references stay and the getters
            // still return them.
            UnsubscribeEvents();
        }

        protected DtmLogger Logger
        {
            get { return _Logger; }
        }

        protected IInteractionController InteractionController
        {
            get { return _InteractionController; }
        }

        /// <summary>
        /// No-op here; a derived type overrides it to fill or refresh the interface fields on each
        /// property read.
        /// </summary>
        protected virtual void UpdateInterfaces()
        {   
        }

        #region Events

        /// <summary>
        /// Null interfaces are skipped, and CommandFunction, Comparison and Reporting have no
        /// events watched. Calling this twice attaches each handler twice, so each event would then
        /// be forwarded twice.
        /// </summary>
        protected void SubscribeEvents()
        {
            if (_InstanceData != null)
            {
                _InstanceData.DataInfoChanged += OnInstanceDataInfoChanged;
                _InstanceData.DataValueChanged += OnInstanceDataValueChanged;
                _InstanceData.ModifiedInDtmChanged += OnInstanceDataModifiedInDtmChanged;
            }

            if (_DeviceData != null)
            {
                _DeviceData.DataInfoChanged += OnDeviceDataInfoChanged;
                _DeviceData.ModifiedInDeviceChanged += OnDeviceDataModifiedInDeviceChanged;
            }

            if (_NetworkData != null)
            {
                _NetworkData.AddressInfoChanged += OnAddressInfoChanged;
                _NetworkData.NetworkDataInfoChanged += OnNetworkDataInfoChanged;
            }

            if (_ProcessData != null)
            {
                _ProcessData.ProcessDataChanged += OnProcessDataChanged;
            }
        }

        /// <summary>
        /// Works on the current field values, so it detaches from whichever interface objects the
        /// fields hold when it runs.
        /// </summary>
        protected virtual void UnsubscribeEvents()
        {
            if (_InstanceData != null)
            {
                _InstanceData.DataInfoChanged -= OnInstanceDataInfoChanged;
                _InstanceData.DataValueChanged -= OnInstanceDataValueChanged;
                _InstanceData.ModifiedInDtmChanged -= OnInstanceDataModifiedInDtmChanged;
            }

            if (_DeviceData != null)
            {
                _DeviceData.DataInfoChanged -= OnDeviceDataInfoChanged;
                _DeviceData.ModifiedInDeviceChanged -= OnDeviceDataModifiedInDeviceChanged;
            }

            if (_NetworkData != null)
            {
                _NetworkData.AddressInfoChanged -= OnAddressInfoChanged;
                _NetworkData.NetworkDataInfoChanged -= OnNetworkDataInfoChanged;
            }

            if (_ProcessData != null)
            {
                _ProcessData.ProcessDataChanged -= OnProcessDataChanged;
            }
        }

        /// <summary>
        /// Every handler follows this shape: build the parameters from RoleContainer plus the event
        /// arguments, then AsyncExecute with the logger and the incoming connector, returning
        /// without waiting for the signal to finish.
        /// </summary>
        private void OnInstanceDataInfoChanged(Guid dtmSystemTag, FdtList<IdReference> changedAccessibleData)
        {
            CommonComponentSignals.IInstanceData.DataInfoChangedParameters parameters = new CommonComponentSignals.IInstanceData.DataInfoChangedParameters(RoleContainer, dtmSystemTag, changedAccessibleData);

            CommonComponentSignals.IInstanceData.DataInfoChanged.AsyncExecute(parameters, Logger, InteractionController.IncomingSignalConnector);
        }

        private void OnInstanceDataValueChanged(Guid dtmSystemTag, FdtList<IdReference> changedAccessibleData)
        {
            CommonComponentSignals.IInstanceData.DataValueChangedParameters parameters = new CommonComponentSignals.IInstanceData.DataValueChangedParameters(RoleContainer, dtmSystemTag, changedAccessibleData);

            CommonComponentSignals.IInstanceData.DataValueChanged.AsyncExecute(parameters, Logger, InteractionController.IncomingSignalConnector);
        }

        private void OnInstanceDataModifiedInDtmChanged(Guid dtmSystemTag, bool modifiedInDtm)
        {
            CommonComponentSignals.IInstanceData.ModifiedInDtmChangedParameters parameters = new CommonComponentSignals.IInstanceData.ModifiedInDtmChangedParameters(RoleContainer, dtmSystemTag, modifiedInDtm);

            CommonComponentSignals.IInstanceData.ModifiedInDtmChanged.AsyncExecute(parameters, Logger, InteractionController.IncomingSignalConnector);
        }

        private void OnDeviceDataInfoChanged(Guid dtmSystemTag, FdtList<IdReference> changedAccessibleData)
        {
            CommonComponentSignals.IDeviceData.DataInfoChangedParameters parameters = new CommonComponentSignals.IDeviceData.DataInfoChangedParameters(RoleContainer, dtmSystemTag, changedAccessibleData);

            CommonComponentSignals.IDeviceData.DataInfoChanged.AsyncExecute(parameters, Logger, InteractionController.IncomingSignalConnector);            
        }

        /// <summary>
        /// The modifiedOnline flag is passed through unchanged as the ModifiedInDevice value.
        /// </summary>
        private void OnDeviceDataModifiedInDeviceChanged(Guid dtmSystemTag, bool modifiedOnline)
        {
            CommonComponentSignals.IDeviceData.ModifiedInDeviceChangedParameters parameters = new CommonComponentSignals.IDeviceData.ModifiedInDeviceChangedParameters(RoleContainer, dtmSystemTag, modifiedOnline);

            CommonComponentSignals.IDeviceData.ModifiedInDeviceChanged.AsyncExecute(parameters, Logger, InteractionController.IncomingSignalConnector);            
        }

        /// <summary>
        /// Unlike the data handlers, the process and network handlers also carry the protocolId
        /// from the event into the parameters.
        /// </summary>
        private void OnProcessDataChanged(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedIoSignalInfos)
        {
            CommonComponentSignals.IProcessData.ProcessDataChangedParameters parameters = new CommonComponentSignals.IProcessData.ProcessDataChangedParameters(RoleContainer, dtmSystemTag, protocolId, changedIoSignalInfos);

            CommonComponentSignals.IProcessData.ProcessDataChanged.AsyncExecute(parameters, Logger, InteractionController.IncomingSignalConnector);            
        }

        private void OnAddressInfoChanged(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedDeviceAddresses)
        {
            CommonComponentSignals.INetworkData.AddressInfoChangedParameters parameters = new CommonComponentSignals.INetworkData.AddressInfoChangedParameters(RoleContainer, dtmSystemTag, protocolId, changedDeviceAddresses);

            CommonComponentSignals.INetworkData.AddressInfoChanged.AsyncExecute(parameters, Logger, InteractionController.IncomingSignalConnector);            
        }

        private void OnNetworkDataInfoChanged(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedNetworkDataItems)
        {
            CommonComponentSignals.INetworkData.NetworkDataInfoChangedParameters parameters = new CommonComponentSignals.INetworkData.NetworkDataInfoChangedParameters(RoleContainer, dtmSystemTag, protocolId, changedNetworkDataItems);

            CommonComponentSignals.INetworkData.NetworkDataInfoChanged.AsyncExecute(parameters, Logger, InteractionController.IncomingSignalConnector);        
        }

        #endregion
    }
}
