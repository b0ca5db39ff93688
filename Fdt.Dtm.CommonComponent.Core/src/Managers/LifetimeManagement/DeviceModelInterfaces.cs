/*
 * Caches the interfaces that a device model exposes and checks them against the role the device
 * plays. The constructor only stores the model. UpdateInterfaces copies every interface reference
 * from it, using a double-checked lock on _SyncObject and the volatile _Initialized flag. Until
 * Initialize sets that flag, every property getter copies the references again, so callers see the
 * model's current values; after it, the cached references are fixed. Initialize also subscribes to
 * process image changes and then checks which interfaces are mandatory or forbidden for the given
 * category and communication capability. Each process image change is forwarded as a
 * ProcessImageChanged signal through the interaction controller's incoming signal connector.
 */
using System;
using Fdt.Dtm.AccessControl;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.Datatypes;
using Fdt.Dtm.Launcher;
using Fdt.Dtm.Network;
using Fdt.Dtm.ProcessImage;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Exceptions;
using ProcessImageSignal = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IProcessImage;

namespace Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement
{
    /// <summary>
    /// This class manages connections to the interfaces that are provided by the application.
    /// </summary>
    internal sealed class DeviceModelInterfaces : DeviceModelRoleAccessInterfaces
    {
        /// <summary>
        /// Source of every cached interface; the constructor rejects null, so this is never null
        /// afterwards.
        /// </summary>
        private readonly IDeviceModel _DeviceModel;
        /// <summary>
        /// Volatile so that the lock-free check at the top of UpdateInterfaces sees the value
        /// written inside the lock in Initialize.
        /// </summary>
        private volatile bool _Initialized;
        /// <summary>
        /// Locked by both Initialize and UpdateInterfaces. Because Monitor locks are reentrant,
        /// UpdateInterfaces can take it again while Initialize already holds it.
        /// </summary>
        private readonly object _SyncObject;

        /// <summary>
        /// Cached copies of the model's interfaces. Each one stays null if the model does not
        /// provide that interface, and the Has* properties and CheckMandatoryInterfaces test for
        /// exactly that.
        /// </summary>
        private IUserInterfaceConnector _UserInterfaceConnector;
        private IOnlineOperation _OnlineOperations;
        private ChildCommunicationChannel _ChildCommunicationChannel;
        private ICommunicationController _CommunicationController;
        private IProcessImage _ProcessImage;
        private INetworkInfoValidation _NetworkInfoValidation;
        private IDeviceCustomConfiguration _DeviceCustomConfiguration;
        private IInstanceCustomConfiguration _InstanceCustomConfiguration;
        private IPorts _Ports;
        private IHardwareInformation _HardwareInformation;
        private IChildDtmEvents _ChildDtmEvents;
        private IDtmMessageConnector _DtmMessageConnector;


        public DeviceModelInterfaces(IDeviceModel deviceModel, DtmLogger logger, IInteractionController interactionController)
            : base(logger, interactionController)
        {
            if (deviceModel == null)
            {
                throw new ArgumentNullException(nameof(deviceModel));
            }
            _DeviceModel = deviceModel;
            _SyncObject = new object();
            _Initialized = false;

            // References start empty and are filled only by UpdateInterfaces.
            _UserInterfaceConnector = null;
            _OnlineOperations = null;
            _ChildCommunicationChannel = null;
            _CommunicationController = null;
            _ProcessImage = null;
            _NetworkInfoValidation = null;
            _DeviceCustomConfiguration = null;
            _InstanceCustomConfiguration = null;
            _Ports = null;
            _HardwareInformation = null;
            _ChildDtmEvents = null;
            _DtmMessageConnector = null;
        }

        /// <summary>
        /// Copies all interface references from the device model unless Initialize has already
        /// completed.
        /// </summary>
        protected override void UpdateInterfaces()
        {
            // Fast path with no lock, taken after initialization.
            if (_Initialized)
            {
                return;
            }

            lock (_SyncObject)
            {
                // Checked again under the lock, because Initialize may have finished while this
                // thread was waiting.
                if (_Initialized)
                {
                    return;
                }

                // The first seven assignments fill members inherited from the base class; the
                // remaining ones fill this class's private fields.
                CommandFunction = _DeviceModel.CommandFunction;
                InstanceData = _DeviceModel.InstanceData;
                DeviceData = _DeviceModel.DeviceData;
                Comparison = _DeviceModel.Comparison;
                NetworkData = _DeviceModel.NetworkData;
                ProcessData = _DeviceModel.ProcessData;
                Reporting = _DeviceModel.Reporting;
                _UserInterfaceConnector = _DeviceModel.UserInterfaceConnector;
                _OnlineOperations = _DeviceModel.OnlineOperations;
                _ChildCommunicationChannel = _DeviceModel.ChildCommunicationChannel;
                _CommunicationController = _DeviceModel.CommunicationController;
                _ProcessImage = _DeviceModel.ProcessImage;
                _NetworkInfoValidation = _DeviceModel.NetworkInfoValidation;
                _DeviceCustomConfiguration = _DeviceModel.DeviceCustomConfiguration;
                _InstanceCustomConfiguration = _DeviceModel.InstanceCustomConfiguration;
                _Ports = _DeviceModel.Ports;
                _HardwareInformation = _DeviceModel.HardwareInformation;
                _ChildDtmEvents = _DeviceModel.ChildDtmEvents;
                _DtmMessageConnector = _DeviceModel.DtmMessageConnector;
            }
        }

        /// <summary>
        /// Hides the base method rather than overriding it and is private, so it runs only from
        /// Initialize. It first subscribes the base events, then adds the process image handler.
        /// </summary>
        private new void SubscribeEvents()
        {
            base.SubscribeEvents();

            // A model without a process image gets no handler, and UnsubscribeEvents makes the
            // same check.
            if (_ProcessImage != null)
            {
                _ProcessImage.ProcessImageChanged += OnProcessImageChanged;
            }
        }

        /// <summary>
        /// Mirrors SubscribeEvents: it removes the base subscriptions and then the process image
        /// handler, if there is one.
        /// </summary>
        protected override void UnsubscribeEvents()
        {
            base.UnsubscribeEvents();

            if (_ProcessImage != null)
            {
                _ProcessImage.ProcessImageChanged -= OnProcessImageChanged;
            }
        }

        #region Initialize

        public void Initialize(DtmCategory dtmCategory, CommunicationCapability communicationCapability)
        {
            lock (_SyncObject)
            {
                // Must come before SubscribeEvents; otherwise _ProcessImage could still be null
                // and the handler would not be attached.
                UpdateInterfaces();
                SubscribeEvents();
                // From here on, UpdateInterfaces returns at once and the cached references no
                // longer follow the model.
                _Initialized = true;
            }
            // Runs outside the lock and after the flag is set. If a check throws, the object stays
            // initialized and subscribed.
            CheckMandatoryInterfaces(dtmCategory, communicationCapability);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each getter refreshes the cache through UpdateInterfaces before it returns the field, so
        /// access before Initialize still yields the model's current interface.
        /// </summary>
        public IUserInterfaceConnector UserInterfaceConnector
        {
            get
            {
                UpdateInterfaces();
                return _UserInterfaceConnector;
            }
        }

        public IOnlineOperation OnlineOperations
        {
            get
            {
                UpdateInterfaces();
                return _OnlineOperations;
            }
        }

        public IDtmMessageConnector DtmMessageConnector
        {
            get
            {
                UpdateInterfaces();
                return _DtmMessageConnector;
            }
        }

        public IHardwareInformation HardwareInformation
        {
            get
            {
                UpdateInterfaces();
                return _HardwareInformation;
            }
        }

        public ChildCommunicationChannel ChildCommunicationChannel
        {
            get
            {
                UpdateInterfaces();
                return _ChildCommunicationChannel;
            }
        }

        public IChildDtmEvents ChildDtmEvents
        {
            get
            {
                UpdateInterfaces();
                return _ChildDtmEvents;
            }
        }

        public ICommunicationController CommunicationController
        {
            get
            {
                UpdateInterfaces();
                return _CommunicationController;
            }
        }

        public IProcessImage ProcessImage
        {
            get
            {
                UpdateInterfaces();
                return _ProcessImage;
            }
        }

        public INetworkInfoValidation NetworkInfoValidation
        {
            get
            {
                UpdateInterfaces();
                return _NetworkInfoValidation;
            }
        }

        public IDeviceCustomConfiguration DeviceCustomConfiguration
        {
            get
            {
                UpdateInterfaces();
                return _DeviceCustomConfiguration;
            }
        }

        public IInstanceCustomConfiguration InstanceCustomConfiguration
        {
            get
            {
                UpdateInterfaces();
                return _InstanceCustomConfiguration;
            }
        }

        public IPorts Ports
        {
            get
            {
                UpdateInterfaces();
                return _Ports;
            }
        }

        /// <summary>
        /// These flags read through the public getters, so they also trigger UpdateInterfaces; each
        /// is true exactly when the model supplies the interface.
        /// </summary>
        public Boolean HasIChannels => ChildCommunicationChannel != null;

        public Boolean HasIDtmUiMessaging => UserInterfaceConnector != null;


        public Boolean HasINetworkInfoValidation => NetworkInfoValidation != null;


        public Boolean HasIDeviceCustomConfiguration => DeviceCustomConfiguration != null;


        public Boolean HasIInstanceCustomConfiguration => InstanceCustomConfiguration != null;


        public Boolean HasIOnlineOperations => OnlineOperations != null;


        public Boolean HasIProcessImage => ProcessImage != null;


        public Boolean HasIChildDtmEvents => ChildDtmEvents != null;


        public Boolean HasIDtmMessageConnector => DtmMessageConnector != null;


        public Boolean HasIPorts => Ports != null;
        #endregion



        /// <summary>
        /// Throws an FdtOperationFailedException, logged through Logger, at the first rule that
        /// fails. InstanceData and Reporting are required for every role; later rules depend on the
        /// communication capability, on child channels and on the DTM category.
        /// </summary>
        private void CheckMandatoryInterfaces(DtmCategory dtmCategory, CommunicationCapability communicationCapability)
        {
            //Checking: must be implemented in all roles
            if (InstanceData == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, Logger,
                                               "The mandatory InstanceData property of the DeviceModel is not implemented properly.");
            }

            if (Reporting == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, Logger,
                                               "The mandatory Reporting property of the DeviceModel is not implemented properly.");
            }

            // Only ActiveDevice and PassiveDevice are accepted.
            switch (communicationCapability)
            {
                // An active device must provide hardware information.
                case CommunicationCapability.ActiveDevice:
                    if (_HardwareInformation == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, Logger,
                                                       "The mandatory HardwareInformation property of the DeviceModel is not implemented properly.");
                    }
                    break;
                // A passive device must provide none of these five: hardware information, process
                // image, online operations, device data or communication controller. The first one
                // found non-null causes the throw.
                case CommunicationCapability.PassiveDevice:
                    if (_HardwareInformation != null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, Logger,
                                                       "The HardwareInformation property must be null for passive devices.");
                    }
                    if (_ProcessImage != null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, Logger,
                                                       "The ProcessImage property must be null for passive devices.");
                    }
                    if (_OnlineOperations != null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, Logger,
                                                       "The OnlineOperations property must be null for passive devices.");
                    }
                    // DeviceData and CommunicationController are read through properties rather
                    // than fields; after Initialize, UpdateInterfaces inside the getter returns
                    // immediately, so the value matches the cache.
                    if (DeviceData != null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, Logger,
                                                       "The DeviceData property must be null for passive devices.");
                    }
                    if (CommunicationController != null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, Logger,
                                                       "The CommunicationController property must be null for passive devices.");
                    }
                    break;
                // Any other capability value is rejected, even if InstanceData and Reporting
                // passed.
                default:
                    throw ExceptionFactory.FdtOperationFailedException(this, Logger,
                                                       "Invalid CommunicationCapability.");
            }

            // A model with child communication channels must also raise child DTM events. Channels
            // without events fail; events without channels are allowed.
            if (_ChildCommunicationChannel != null && _ChildDtmEvents == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, Logger,
                                               "The ChildDtmEvents property of the DeviceModel is not implemented although there are ChildCommunicationChannels.");
            }

            // Ports are required unless the category is Display. For example, a Display DTM with
            // no Ports passes, while any other category with no Ports throws.
            if (_Ports == null && dtmCategory != DtmCategory.Display)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, Logger,
                                               "The Ports property of the DeviceModel is not implemented properly.");
            }
        }

        /// <summary>
        /// Handler attached in SubscribeEvents. It wraps the tag, master id and changed items
        /// together with RoleContainer into signal parameters.
        /// </summary>
        private void OnProcessImageChanged(Guid dtmSystemTag, String masterId, FdtList<IdReference> changedProcessImageItems)
        {
            var parameters = new ProcessImageSignal.ProcessImageChangedParameters(RoleContainer, dtmSystemTag, masterId, changedProcessImageItems);
            // Dispatched through AsyncExecute with VoidSignalResult, so this handler consumes no
            // result. The incoming signal connector must be available on InteractionController
            // when the event fires.
            SignalExecutionExtension.AsyncExecute<ProcessImageSignal, ProcessImageSignal.ProcessImageChangedParameters, VoidSignalResult>(
                ProcessImageSignal.ProcessImageChanged, parameters, Logger, InteractionController.IncomingSignalConnector);
        }
    }
}
