/*
 * Routes the signals of a DTM's function-related interfaces to the device model: UI message
 * batches, command function execution and cancellation, function info queries, and function
 * configuration updates. The constructor registers one handler per signal with the inherited
 * SignalProcessor. Each handler casts the incoming signal and validates its parameters, then sets
 * a result, starts a nested asynchronous call on the device model's user interface connector or
 * command function, or cancels such a call. UI functions register and unregister through standard
 * request messages inside a SendMessages batch, and those are tracked in a running-function
 * collection; every change to it happens while holding a lock on that collection. Initialize must
 * run after DeviceModel is assigned, because it fills the set of known message types that custom
 * requests and events are later checked against.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Contract.UserInterface.Messages;
using Fdt.Dtm.CommonComponent.Core.Managers.FunctionManagement;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Dtm.Functions;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    /// <summary>
    /// This type represents the function manager. The function manager owns the FunctionControllerSignalAdapter
    /// and is responsible for controlling of the IDtmUiMessaging functionality and the ICommandFunction functionality.
    /// </summary>
    internal sealed class FunctionManager : FrameUiManager
    {
        #region Fields

        /// <summary>
        /// Reference to the lifecycle manager.
        /// </summary>
        private readonly LifetimeManager _LifetimeManager;


        /// <summary>
        /// Reference to the configuration manager.
        /// </summary>
        private readonly ConfigurationManager _ConfigurationManager;


        /// <summary>
        /// The adapter instance for sending signals to device model related to FunctionController interface.
        /// It is owned by this class.
        /// </summary>
        private readonly FunctionControllerSignalAdapter _FunctionControllerSignalAdapter;


        /// <summary>
        /// The collection of running functions.
        /// </summary>
        private readonly RunningFunctionCollection _RunningFunctions;


        /// <summary>
        /// The collection of known UI message types.
        /// </summary>
        private readonly HashSet<Type> _KnownUiMessageTypes;


        /// <summary>
        /// The value indicating whether any UI function is registered.
        /// </summary>
        private bool _HasRunningFunctions;

        #endregion


        #region Construction and Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="logger">Reference to the object that is responsible for logging.</param>
        /// <param name="interactionController">The interaction controller.</param>
        /// <param name="lifetimeManager">Reference to the lifecycle manager.</param>
        /// <param name="configurationManager">Reference to the configuration manager.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="logger"/> is null.</exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="interactionController"/> is null.</exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="lifetimeManager"/> is null.</exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="configurationManager"/> is null.</exception>
        public FunctionManager(DtmLogger logger, InteractionController<InteractionControllerState> interactionController,
                               LifetimeManager lifetimeManager, ConfigurationManager configurationManager) :
            base(logger, interactionController)
        {
            // Only the two references this class stores itself are checked here; logger and
            // interactionController are passed straight to the base constructor.
            if (lifetimeManager == null) { throw new ArgumentNullException("lifetimeManager"); }
            if (configurationManager == null) { throw new ArgumentNullException("configurationManager"); }


            // Both managers are kept for the whole lifetime of this object: the lifetime manager
            // answers role container lookups, and the configuration manager supplies the system
            // tag used when functions change.
            _LifetimeManager = lifetimeManager;
            _ConfigurationManager = configurationManager;


            // The adapter is created with the inherited Logger property rather than the logger
            // parameter, so it logs through whatever the base constructor stored.
            _FunctionControllerSignalAdapter = new FunctionControllerSignalAdapter(Logger, interactionController);
            _RunningFunctions = new RunningFunctionCollection();
            // The set stays empty until Initialize calls StoreKnownMessageTypes; before that,
            // every CheckKnownMessageType call throws and CreateDtmMessageTypes assigns no lists.
            _KnownUiMessageTypes = new HashSet<Type>();


            // Registration is the last setup step, so all fields the handlers use are already
            // assigned when the handlers are connected.
            ConfigureSignalProcessing();


            Logger.LogVerbose(this, "FunctionManager created.");
        }


        /// <summary>
        /// Gets or sets the device model.
        /// </summary>
        public DeviceModelInterfaces DeviceModel { get; set; }


        /// <summary>
        /// Gets the function controller signal adapter.
        /// </summary>
        public FunctionControllerSignalAdapter FunctionControllerSignalAdapter { get { return _FunctionControllerSignalAdapter; } }


        /// <summary>
        /// Initializes the function manager.
        /// </summary>
        /// <exception cref="FdtInvalidStateException">The function manager is in the invalid state.</exception>
        internal void Initialize()
        {
            // DeviceModel is a plain settable property with no check in its setter, so it has to
            // be assigned between construction and this call; StoreKnownMessageTypes and most
            // handlers dereference it without their own null check.
            if (DeviceModel == null) { throw ExceptionFactory.InvalidOperationException(this, Logger, "DeviceModel is null."); }

            // Loads the types declared by the device model's connector, then adds the six standard
            // GUI function message types.
            StoreKnownMessageTypes();
        }


        /// <summary>
        /// Releases the function manager.
        /// </summary>
        public void Release()
        {
            // Only delegates to the base release and logs; the running-function and known-type
            // collections are left as they are.
            base.Release();


            Logger.LogVerbose(this, "FunctionManager released.");
        }

        #endregion


        #region Running functions

        /// <summary>
        /// Gets the value indicating whether the <see cref="FdtInvoke.Open"/> is called, but
        /// the related <see cref="FdtInvoke.Close"/> is not called.
        /// </summary>
        public bool HasRunningFunctions
        {
            get
            {
                RunningFunctionCollection sync = _RunningFunctions;
                // Locks the same collection object that the registration and unregistration paths
                // hold while they write the flag, so this read sees the value written by the last
                // completed change.
                lock (sync)
                {
                    return _HasRunningFunctions;
                }
            }
        }

        #endregion


        #region SignalProcessor management

        /// <summary>
        /// Determines whether the specified signal is asynchronous.
        /// </summary>
        /// <param name="signalType">Processing signal.</param>
        /// <returns>
        ///   <c>true</c> if the specified signal is asynchronous; otherwise, <c>false</c>.
        /// </returns>
        protected override bool IsAsynchronousSignal(ISignalType signalType)
        {
            // Extends the base class's set of asynchronous signals with the two Begin signals
            // handled here. Their handlers may hand the work to a nested device-model call, so the
            // result is then set in that call's end action instead of before the handler returns.
            return base.IsAsynchronousSignal(signalType) ||
                (signalType == FdtSignal.Dtm.IDtmUiMessaging.BeginSendMessages) ||
                (signalType == FdtSignal.Dtm.ICommandFunction.BeginExecute);
        }



        /// <summary>
        /// Checks the UI function.
        /// </summary>
        /// <param name="function">Checking function.</param>
        protected override void CheckUiFunction(UiFunction function)
        {
            // A null function is reported as an operation failure rather than an argument
            // exception, matching the other checks in this class.
            if (function == null) { throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The function parameter is null."); }


            // Checks if the UiFunction is configured to be used
            if (!_LifetimeManager.IsUiFunctionAvailableOnAnyDeviceRoleContainer(function.FunctionId))
            {
                // The function id must be available on at least one device role container known to
                // the lifetime manager. For example, a UiFunction with FunctionId 7 is rejected
                // when no role container lists function 7.
                throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The UiFunction with " +
                                                                   "FunctionId={0} not configured.", function.FunctionId);
            }
        }


        /// <summary>
        /// Checks the running function.
        /// </summary>
        /// <param name="invokeId">Related to checking function.</param>
        protected override void CheckRunningFunction(InvokeId invokeId)
        {
            // A null invokeId is rejected before the lock is taken.
            if (invokeId == null) { throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The invokeId parameter is null."); }


            RunningFunctionCollection sync = _RunningFunctions;
            lock (sync)
            {
                // The lookup uses invokeId.Id under the collection lock. A close for an InvokeId
                // that was never registered through a GuiFunctionRegistrationRequestMessage, or
                // that was already unregistered, fails here.
                if (!_RunningFunctions.Contains(invokeId.Id))
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The function to close isn't opened.");
                }
            }
        }



        /// <summary>
        /// Configures the signal processing for the function manager.
        /// Shortly it configures which method to call when the given event is raised.
        /// The method should have signature "void MethodName(ISignal)".
        /// </summary>
        private void ConfigureSignalProcessing()
        {
            // Dtm
            SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IFunction.FunctionInfo.Get, ProcessGetFunctionInfo);


            // DtmUiMessaging
            SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtmUiMessaging.BeginSendMessages, ProcessBeginSendMessages);
            SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtmUiMessaging.CancelSendMessages, ProcessCancelSendMessages);
            // The two Begin handlers registered in this method are exactly the signals that
            // IsAsynchronousSignal adds to the base set.
            SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtmUiMessaging.UiMessageTypes.Get, ProcessGetKnownMessageTypes);


            // CommandFunction
            SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.ICommandFunction.BeginExecute, ProcessBeginExecute);
            SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.ICommandFunction.CancelExecute, ProcessCancelExecute);


            // FunctionManager
            SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IFunctionController.SetFunctions, ProcessSetFunctionsCall);
            // These two signals are cast with CustomCodeSignal descriptors instead of FdtSignal
            // ones; each handler still sets a void result when it succeeds.
            SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IFunctionController.SendUiFunctionEvent, ProcessSendUiFunctionEventCall);
        }

        #endregion


        #region UI Functions Registration Logic

        /// <summary>
        /// Processes the registration of the UI function.
        /// </summary>
        /// <param name="request">Request message with UI function info.</param>
        private GuiFunctionRegistrationResponseMessage ProcessRegisterFunctionRequest(GuiFunctionRegistrationRequestMessage request)
        {
            GuiFunctionRegistrationResponseMessage response;


            // The duplicate check, the insertion and the flag update happen in one locked block,
            // so two concurrent registrations with the same InvokeId cannot both pass the Contains
            // check.
            RunningFunctionCollection sync = _RunningFunctions;
            lock (sync)
            {
                // Check the function. UI function can be registered only once.
                if (_RunningFunctions.Contains(request.InvokeId))
                {
                    // This throw happens before any state change, so a duplicate registration
                    // leaves the collection and the flag untouched.
                    throw ExceptionFactory.FdtOperationFailedException("The user interface function with specified " +
                                                                       "InvokeId = '{0}' is already registered.", request.InvokeId);
                }


                // Add the function to the collection.
                _RunningFunctions.Add(new RunningFunction(request.FunctionId, request.InvokeId));


                response = new GuiFunctionRegistrationResponseMessage();


                // Set to true unconditionally, because at least the function just added is now
                // present.
                _HasRunningFunctions = true;


                // The success is logged before the device model is told; a later device-model
                // failure does not undo this log entry or the insertion.
                Logger.LogInfo(this, "The UI function is successfully registered. FunctionId={0}, InvokeId={1}",
                               request.FunctionId, request.InvokeId);
            }


            // Try to registration function in device model.
            try
            {
                // The device-model call runs after the lock is released. If it fails, the entry
                // added above remains, so a later unregistration request for the same InvokeId
                // still finds it.
                SignalExecutionExtension.Execute(CustomCodeSignal.DeviceModel.IUserInterfaceConnector.RegisterUserInterface, () =>
                {
                    if (DeviceModel.UserInterfaceConnector != null)
                    {
                        DeviceModel.UserInterfaceConnector.RegisterUserInterface(request.FunctionId, request.InvokeId);
                    }
                    else
                    {
                        // A missing connector is raised inside the executed action, so it reaches
                        // the catch below and is rewrapped in the same way as a failure from the
                        // connector itself.
                        throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The device model doesn't provide " +
                                                                           "user interface connector. The registration for the user interface "+
                                                                           "for device model was skipped. FunctionId={0}, InvokeId={1}",
                                                                           request.FunctionId, request.InvokeId);
                    }
                }, Logger, InteractionController.OutgoingSignalConnector);
            }
            catch (Exception ex)
            {
                // Overrides the exception: if the function was registered to RunningFunctions, it causes excessive errors while user cancels UI.
                throw ExceptionFactory.FdtOperationFailedException(ex, "Error registering the user interface by device model.");
            }


            // The response was created with the default constructor inside the lock, before the
            // device model was involved.
            return response;
        }


        /// <summary>
        /// Processes the unregistration of the UI function.
        /// </summary>
        /// <param name="request">Request message with UI function info.</param>
        private GuiFunctionUnregistrationResponseMessage ProcessUnregisterFunctionRequest(GuiFunctionUnregistrationRequestMessage request)
        {
            GuiFunctionUnregistrationResponseMessage response;


            RunningFunctionCollection sync = _RunningFunctions;
            // The existence check, the lookup and the removal share one lock, so the entry read
            // for logging is the same one that is removed.
            lock (sync)
            {
                // Check the function. UI function can be registered only once.
                if (!_RunningFunctions.Contains(request.InvokeId))
                {
                    // Unlike registration, an unknown InvokeId raises a plain
                    // InvalidOperationException whose message is formatted with the invariant
                    // culture.
                    string message = string.Format(CultureInfo.InvariantCulture, "The function with specified InvokeId = " +
                                                   "'{0}' was not registered.", request.InvokeId);
                    throw new InvalidOperationException(message);
                }


                // Remove the function from the collection.
                RunningFunction function = _RunningFunctions[request.InvokeId];


                // The function was read before removal only so that its FunctionId and InvokeId
                // can be logged afterwards.
                _RunningFunctions.Remove(request.InvokeId);


                response = new GuiFunctionUnregistrationResponseMessage();


                // Recomputed from what is left. For example, with two registered functions,
                // removing one leaves the flag true, and removing the last one sets it to false.
                _HasRunningFunctions = _RunningFunctions.Any();


                Logger.LogInfo(this, "The UI function is successful unregistered. FunctionId={0}, InvokeId={1}",
                               function.FunctionId, function.InvokeId);
            }


            // Try to unregistration function in device model.
            try
            {
                // Runs outside the lock. Once the local removal has succeeded, any device-model
                // problem is only logged, so the caller always gets the response.
                SignalExecutionExtension.Execute(CustomCodeSignal.DeviceModel.IUserInterfaceConnector.UnregisterUserInterface, () =>
                {
                    if (DeviceModel.UserInterfaceConnector != null)
                    {
                        DeviceModel.UserInterfaceConnector.UnregisterUserInterface(request.InvokeId);
                    }
                    else
                    {
                        // The message is logged in an error state just because we return a success status code anyway with respect to the FDT specification.
                        Logger.LogError(this, "The device model doesn't provide " +
                                                                           "user interface connector. The unregistration for the user interface " +
                                                                           "for device model was skipped. InvokeId={0}",
                                                                           request.InvokeId);
                    }
                }, Logger, InteractionController.OutgoingSignalConnector);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; the unregistration is still reported as
                // successful.
                Logger.LogError(this, ex, "Error unregistering the user interface by device model.");
            }


            return response;
        }

        #endregion


        #region Message Processing Logic

        /// <summary>
        /// Gets the collection of known message types from the device model.
        /// </summary>
        private void StoreKnownMessageTypes()
        {
            // A null connector and a null KnownMessageTypes value both skip the custom types,
            // which leaves only the six standard types in the set.
            IEnumerable<Type> knownMessageTypes = null;
            if (DeviceModel.UserInterfaceConnector != null)
            {
                knownMessageTypes = DeviceModel.UserInterfaceConnector.KnownMessageTypes;
            }


            if (knownMessageTypes != null)
            {
                HashSet<Type> sync = _KnownUiMessageTypes;
                lock (sync)
                {
                    // The declared collection is enumerated once, and each entry is validated and
                    // added in turn.
                    foreach (Type knownMessageType in knownMessageTypes)
                    {
                        // A null entry aborts Initialize with an exception; any types added from
                        // earlier entries stay in the set.
                        if (knownMessageType == null)
                        {
                            throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The collection " +
                                                                               "IUserInterfaceConnector.KnownMessageTypes contains null elements.");
                        }


                        // IsSubclassOf is strict, so the three base classes themselves are
                        // rejected and only types derived from them qualify; duplicates are
                        // ignored by the HashSet.
                        if ((knownMessageType.IsSubclassOf(typeof(DtmRequestMessage))) ||
                            (knownMessageType.IsSubclassOf(typeof(DtmResponseMessage))) ||
                            (knownMessageType.IsSubclassOf(typeof(DtmEventMessage))))
                        {
                            _KnownUiMessageTypes.Add(knownMessageType);
                        }
                        else
                        {
                            // An unrelated type, for example a plain string type, aborts
                            // Initialize in the same way as a null entry, keeping the entries
                            // added before it.
                            throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The collection " +
                                                                               "IUserInterfaceConnector.KnownMessageTypes shall contains only types that " +
                                                                               "are inherited from DtmRequestMessage, DtmResponseMessage or DtmEventMessage.");
                        }
                    }
                }
            }


            // Add the standard functions
            _KnownUiMessageTypes.Add(typeof(GuiFunctionIdentificationRequestMessage));
            // The standard types are added whether or not the device model declared anything, so
            // they always appear in the lists that CreateDtmMessageTypes reports.
            _KnownUiMessageTypes.Add(typeof(GuiFunctionIdentificationResponseMessage));
            _KnownUiMessageTypes.Add(typeof(GuiFunctionRegistrationRequestMessage));
            _KnownUiMessageTypes.Add(typeof(GuiFunctionRegistrationResponseMessage));
            _KnownUiMessageTypes.Add(typeof(GuiFunctionUnregistrationRequestMessage));
            _KnownUiMessageTypes.Add(typeof(GuiFunctionUnregistrationResponseMessage));
        }


        /// <summary>
        /// Checks that type of the message was registered by UI through the IUserInterfaceConnector.KnownMessageTypes.
        /// </summary>
        /// <param name="messageType">Checking message type.</param>
        private void CheckKnownMessageType(Type messageType)
        {
            // Uses an exact-type lookup. A subclass of a declared type is rejected unless that
            // subclass was itself declared through KnownMessageTypes.
            if (!_KnownUiMessageTypes.Contains(messageType))
            {
                throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The message type was not found in the collection " +
                                                                   "of known message types (obtained from IUserInterfaceConnector.KnownMessageTypes).");
            }
        }


        /// <summary>
        /// Creates the <see cref="DtmMessageTypes"/> instance using "known" collection.
        /// </summary>
        /// <returns>The <see cref="DtmMessageTypes"/> instance.</returns>
        private DtmMessageTypes CreateDtmMessageTypes()
        {
            // Builds the reply to the UiMessageTypes query by sorting every known type into
            // request, response or event lists.
            DtmMessageTypes messageTypesInfo = new DtmMessageTypes();
            FdtList<MessageType> eventMessageTypes = new FdtList<MessageType>();
            FdtList<MessageType> requestMessageTypes = new FdtList<MessageType>();
            FdtList<MessageType> responseMessageTypes = new FdtList<MessageType>();


            HashSet<Type> sync = _KnownUiMessageTypes;
            // The set is enumerated under its lock, the same lock StoreKnownMessageTypes holds
            // while adding the declared types.
            lock (sync)
            {
                foreach (Type messageType in _KnownUiMessageTypes)
                {
                    // Request is tested first, then response; the else branch takes every
                    // remaining type, which for declared types admitted by StoreKnownMessageTypes
                    // means the DtmEventMessage subclasses.
                    if (messageType.IsSubclassOf(typeof(DtmRequestMessage)))
                    {
                        // Each type is reported by its assembly-qualified name, not by the Type
                        // object itself.
                        requestMessageTypes.Add(new MessageType(messageType.AssemblyQualifiedName));
                    }
                    else if (messageType.IsSubclassOf(typeof(DtmResponseMessage)))
                    {
                        responseMessageTypes.Add(new MessageType(messageType.AssemblyQualifiedName));
                    }
                    else
                    {
                        eventMessageTypes.Add(new MessageType(messageType.AssemblyQualifiedName));
                    }
                }
            }


            // An empty list is never assigned, so that property keeps whatever the DtmMessageTypes
            // constructor set. For example, with no declared event types, EventMessageTypes is
            // left untouched.
            if (requestMessageTypes.Count > 0)
            {
                messageTypesInfo.RequestMessageTypes = requestMessageTypes;
            }
            if (responseMessageTypes.Count > 0)
            {
                messageTypesInfo.ResponseMessageTypes = responseMessageTypes;
            }
            if (eventMessageTypes.Count > 0)
            {
                messageTypesInfo.EventMessageTypes = eventMessageTypes;
            }


            return messageTypesInfo;
        }

        #endregion


        #region Processing of Methods of Signal Adapters

        /// <summary>
        /// Processes the GetFunctionInfo call.
        /// </summary>
        /// <param name="processingSignal">Processing signal.</param>
        private void ProcessGetFunctionInfo(ISignal processingSignal)
        {
            // Handles the FunctionInfo getter; the signal is typed by role container and function
            // info.
            Signal<IDeviceRoleContainer, FunctionInfo> signal = FdtSignal.Dtm.IFunction.FunctionInfo.Get.Cast(processingSignal);


            FunctionInfo functionInfoClone = signal.Parameters.FunctionInfo;
            // The function info carried in the signal parameters is returned as the result as it
            // is; no lookup in the role containers happens here.
            signal.SetExecutionResult(functionInfoClone);
        }


        /// <summary>
        /// Processes the SendMessages call.
        /// </summary>
        /// <param name="processingSignal">Processing signal.</param>
        private void ProcessBeginSendMessages(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IDtmUiMessaging.BeginSendMessagesParameters, FdtList<DtmResponseMessage>> signal =
                FdtSignal.Dtm.IDtmUiMessaging.BeginSendMessages.Cast(processingSignal);


            // The progress object is captured for the nested call below, and its ProgressCallback
            // is what reaches the connector, rather than the callback argument the nested-signal
            // helper supplies.
            OperationProgress<FdtList<DtmResponseMessage>> operationProgress =
                FdtSignal.Dtm.IDtmUiMessaging.BeginSendMessages.CastProgress(signal);


            FdtList<DtmRequestMessage> requestMessages = signal.Parameters.Requests;
            // A null list raises an invalid-reference exception, while an empty list raises an
            // operation failure; both checks happen before the signal is marked as being
            // processed.
            if (requestMessages == null)
            {
                throw ExceptionFactory.FdtInvalidReferenceException(this, Logger, "The 'requests' argument is null.");
            }
            if (!requestMessages.Any())
            {
                throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The 'requests' is an empty list.");
            }


            // From here on, every path that does not throw either ends the processing at the
            // bottom of this method or hands the signal to StartNestedAsyncSignal.
            SignalProcessor.BeginProcessSignal(signal.Identifier);

            
            // Init output collection.
            FdtList<DtmResponseMessage> responses = new FdtList<DtmResponseMessage>();


            // Split the each request message type.
            GuiFunctionIdentificationRequestMessage identificationRequest = null;
            GuiFunctionRegistrationRequestMessage registrationRequest = null;
            GuiFunctionUnregistrationRequestMessage unregistrationRequest = null;
            int standardRequestCount = 0;
            List<DtmRequestMessage> filteredReuests = new List<DtmRequestMessage>();
            // Each request is classified. The three standard kinds may each appear at most once
            // and are counted; every other request must be a known type and is collected for the
            // device model.
            foreach (DtmRequestMessage request in requestMessages)
            {
                // A null entry fails the whole batch, even when other entries are valid.
                if (request == null)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, Logger, "Request message cannot be null.");
                }


                if (request is GuiFunctionRegistrationRequestMessage)
                {
                    // A second registration request in the same batch is rejected instead of being
                    // processed twice.
                    if (registrationRequest != null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The 'requests' list contains "+
                                                                           "more than one GuiFunctionRegistrationRequestMessage instance.");
                    }


                    registrationRequest = (GuiFunctionRegistrationRequestMessage)request;
                    standardRequestCount++;
                    // An empty Guid cannot identify a function, so a registration with Guid.Empty
                    // is rejected before anything is stored.
                    if (registrationRequest.InvokeId == Guid.Empty)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The 'requests' list contains " +
                                                                           "GuiFunctionRegistrationRequestMessage instance where InvokeId is an empty Guid.");
                    }
                }
                else if (request is GuiFunctionUnregistrationRequestMessage)
                {
                    // Same rule for unregistration: only one such request per batch.
                    if (unregistrationRequest != null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The 'requests' list contains " +
                                                                           "more than one GuiFunctionUnregistrationRequestMessage instance.");
                    }


                    unregistrationRequest = (GuiFunctionUnregistrationRequestMessage)request;
                    standardRequestCount++;
                    // An unregistration with Guid.Empty is rejected before the collection is
                    // searched.
                    if (unregistrationRequest.InvokeId == Guid.Empty)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The 'requests' list contains " +
                                                                           "GuiFunctionUnregistrationRequestMessage instance where InvokeId is an empty Guid.");
                    }
                }
                else if (request is GuiFunctionIdentificationRequestMessage)
                {
                    // At most one identification request per batch.
                    if (identificationRequest != null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The 'requests' list contains " +
                                                                           "more than one GuiFunctionIdentificationRequestMessage instance.");
                    }


                    identificationRequest = (GuiFunctionIdentificationRequestMessage)request;
                    standardRequestCount++;
                    // An identification with Guid.Empty is rejected, so the registration lookup
                    // further down always receives a real InvokeId.
                    if (identificationRequest.InvokeId == Guid.Empty)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The 'requests' list contains " +
                                                                           "GuiFunctionIdentificationRequestMessage instance where InvokeId is an empty Guid.");
                    }
                }
                else
                {
                    // Checks that custom message type was registered by UI through the IUserInterfaceConnector.KnownMessageTypes.
                    CheckKnownMessageType(request.GetType());


                    // Copy custom request message to filtered collection.
                    filteredReuests.Add(request);
                }
            }


            // Call standard logic of SendMessage
            if (standardRequestCount != 1)
            {
                // The count includes all three kinds, so exactly one standard request is required.
                // For example, identification plus registration gives 2 and is rejected, and a
                // batch with only custom messages gives 0 and is rejected.
                if (standardRequestCount == 0)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The 'requests' list shall contain the " +
                                                                       "GuiFunctionIdentificationRequestMessage request.");
                }
                else
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The 'requests' list shall contain " +
                                                                       "one of the GuiFunctionIdentificationRequestMessage, GuiFunctionRegistrationRequestMessage " +
                                                                       "or GuiFunctionUnregistrationRequestMessage requests.");
                }
            }
            // With the count equal to 1, exactly one of the three standard variables is non-null
            // at this point.
            if (registrationRequest != null)
            {
                // Custom requests in the same batch are still forwarded below; the registration
                // response is placed first in the result list.
                GuiFunctionRegistrationResponseMessage functionResponse = ProcessRegisterFunctionRequest(registrationRequest);
                responses.Add(functionResponse);
            }
            else if (unregistrationRequest != null)
            {
                GuiFunctionUnregistrationResponseMessage functionResponse = ProcessUnregisterFunctionRequest(unregistrationRequest);
                // The unregistration response is added first, in the same way as the registration
                // response.
                responses.Add(functionResponse);
            }
            else
            {
                // An identification request alone is not a valid batch; it has to be accompanied
                // by at least one custom request.
                if (!filteredReuests.Any())
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The 'requests' list contains " +
                                                                       "only the GuiFunctionIdentificationRequestMessage request.");
                }


                // The function shall be registered before calls of other methods.
                RunningFunctionCollection sync = _RunningFunctions;
                lock (sync)
                {
                    // identificationRequest is non-null here, because the count is 1 and the other
                    // two standard requests are null. The InvokeId must still be present in the
                    // running-function collection.
                    if (!_RunningFunctions.Contains(identificationRequest.InvokeId))
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, Logger, "Request messages from function with " +
                                                                           "InvokeId '{0}' cannot be processed. The function was not registered before.",
                                                                           identificationRequest.InvokeId);
                    }
                }


                // The identification response comes before the device model's responses in the
                // final list.
                responses.Add(new GuiFunctionIdentificationResponseMessage());
            }


            // Call custom logic of SendMessage.
            if (filteredReuests.Any())
            {
                // The connector is read once now; its null check runs in the init action of the
                // nested signal, so a missing connector fails there rather than in this handler.
                IUserInterfaceConnector userInterfaceConnector = DeviceModel.UserInterfaceConnector;


                // The three actions passed to the helper are init, begin and end. The end action
                // completes the outer signal by setting the combined response list.
                SignalProcessor.StartNestedAsyncSignal(CustomCodeSignal.DeviceModel.IUserInterfaceConnector.BeginProcessMessages,
                    signal, Logger, InteractionController,
                    () =>
                    {
                        // Init execution.
                        if (userInterfaceConnector == null)
                        {
                            throw ExceptionFactory.FdtOperationFailedException(this, Logger, "The device model doesn't " +
                                                                               "provide a user interface connector. Processing of UI messages is not possible.");
                        }
                    },
                    (ProgressCallback<FdtList<DtmResponseMessage>> progressCallback, AsyncCallback asyncCallback) =>
                    {
                        // Begin execution.
                        return userInterfaceConnector.BeginProcessMessages(filteredReuests, operationProgress.ProgressCallback, asyncCallback, null);
                    },
                    (IAsyncResult asyncResult) =>
                    {
                        // End execution.
                        CheckParameters(asyncResult);


                        // The end action reads the connector again from DeviceModel rather than
                        // using the captured reference.
                        IEnumerable<DtmResponseMessage> functionResponses = DeviceModel.UserInterfaceConnector.EndProcessMessages(asyncResult);
                        // A null response collection is reported as an invalid operation instead
                        // of an operation failure.
                        if (functionResponses == null)
                        {
                            throw ExceptionFactory.InvalidOperationException(this, Logger, "Failed to process IDtmUiMessaging.<SendMessages> " +
                                                                             "call. No response messages are received.");
                        }
                        // Only the custom part is compared. For example, 3 forwarded requests must
                        // yield exactly 3 responses, while the final list then holds 4 entries
                        // including the standard response.
                        if (functionResponses.Count() != filteredReuests.Count())
                        {
                            throw ExceptionFactory.FdtOperationFailedException(this, Logger, "Failed to process IDtmUiMessaging.<SendMessages> " +
                                                                               "call. The response messages count don't match the request messages count.");
                        }


                        // The device-model responses are appended in the order the connector
                        // returned them, after the standard response.
                        responses.AddRange(functionResponses);
                        signal.SetExecutionResult(responses);
                    });
            }
            else
            {
                // Return result.
                signal.SetExecutionResult(responses);

                // Only this synchronous branch ends the processing here; the nested-call branch
                // does not call EndProcessSignal in this method.
                SignalProcessor.EndProcessSignal(signal.Identifier);
            }
        }


        /// <summary>
        /// Processes the CancelSendMessage call.
        /// </summary>
        /// <param name="processingSignal">Processing signal.</param>
        private void ProcessCancelSendMessages(ISignal processingSignal)
        {
            Signal<CancelSignalParameters, VoidSignalResult> signal = FdtSignal.Dtm.IDtmUiMessaging.CancelSendMessages.Cast(processingSignal);


            // The connector is checked before anything is cancelled, and a missing connector
            // raises a cancel-failed exception.
            if (DeviceModel.UserInterfaceConnector == null)
            {
                throw ExceptionFactory.FdtCancelFailedException(this, Logger, "Device model doesn't provide a user interface " +
                                                                "connector. Cancellation of messages processing is not possible.");
            }


            // The callback receives an IAsyncResult and passes it to the connector's
            // CancelProcessMessages, wrapped as an outgoing device-model signal.
            SignalProcessor.CancelNestedOperation(signal.Parameters.CancellingSignal, (IAsyncResult asyncResult) =>
            {
                SignalExecutionExtension.Execute(CustomCodeSignal.DeviceModel.IUserInterfaceConnector.CancelProcessMessages, () =>
                {
                    DeviceModel.UserInterfaceConnector.CancelProcessMessages(asyncResult);
                }, Logger, InteractionController.OutgoingSignalConnector);
            });


            // The cancel signal is completed with a void result right after the cancellation has
            // been requested.
            signal.SetExecutionResult(VoidSignalResult.Value);
        }


        /// <summary>
        /// Processes the GetKnownMessageTypes call.
        /// </summary>
        /// <param name="processingSignal">Processing signal.</param>
        private void ProcessGetKnownMessageTypes(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, DtmMessageTypes> signal = FdtSignal.Dtm.IDtmUiMessaging.UiMessageTypes.Get.Cast(processingSignal);


            // The type lists are rebuilt from the known-type set on every call; nothing is cached.
            DtmMessageTypes messageTypesInfo = CreateDtmMessageTypes();


            signal.SetExecutionResult(messageTypesInfo);
        }



        /// <summary>
        /// Processes the SetFunctions call.
        /// </summary>
        /// <param name="processingSignal">Processing signal.</param>
        private void ProcessSetFunctionsCall(ISignal processingSignal)
        {
            Signal<CustomCodeSignal.CommonComponent.IFunctionController.SetFunctionsParameters, VoidSignalResult> signal =
                CustomCodeSignal.CommonComponent.IFunctionController.SetFunctions.Cast(processingSignal);


            FunctionInfo functionInfo = signal.Parameters.FunctionInfo;
            // The role id selects the role container that receives the new function info.
            Guid roleId = signal.Parameters.RoleId;


            // Validation, storing and the FunctionsChanged broadcast all happen inside
            // SetFunctions; any exception leaves the signal without a result.
            SetFunctions(functionInfo, roleId);


            signal.SetExecutionResult(VoidSignalResult.Value);
        }


        /// <summary>
        /// Processes the CommandFunction call.
        /// </summary>
        /// <param name="processingSignal">Processing signal.</param>
        private void ProcessBeginExecute(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.ICommandFunction.BeginExecuteParameters, FunctionResult> signal =
                FdtSignal.Dtm.ICommandFunction.BeginExecute.Cast(processingSignal);


            // All three parameters are read before the nested call starts, and the begin and end
            // actions use these captured values.
            int functionId = signal.Parameters.FunctionId;
            FdtList<FunctionArgument> functionArguments = signal.Parameters.Parameters;
            IDeviceRoleContainer roleContainer = signal.Parameters.RoleContainer;


            // roleContainer is dereferenced directly; a null commandFunction is caught only later,
            // in the init action.
            ICommandFunction commandFunction = roleContainer.DeviceModelRoleAccess.CommandFunction;


            // Unlike SendMessages, the begin action passes the helper-supplied progressCallback
            // straight to the command function.
            SignalProcessor.StartNestedAsyncSignal(CustomCodeSignal.DeviceModel.ICommandFunction.BeginExecute,
                signal, Logger, InteractionController,
                () =>
                {
                    // Init execution.
                    if (functionArguments != null)
                    {
                        // A null argument list is allowed and forwarded as null, but an empty list
                        // is rejected before the device model is called.
                        if (!functionArguments.Any())
                        {
                            throw ExceptionFactory.FdtOperationFailedException(this, Logger, "Function parameters is an empty list.");
                        }
                    }


                    if (commandFunction == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, Logger, "Device model doesn't provide " +
                                                                           "a command function interface. Executing command functions is not possible.");
                    }
                },
                (ProgressCallback progressCallback, AsyncCallback asyncCallback) =>
                {
                    // Begin execution.
                    return commandFunction.BeginExecute(functionId, functionArguments,
                                                        progressCallback, asyncCallback, null);
                },
                (IAsyncResult asyncResult) =>
                {
                    // End execution.
                    CheckParameters(asyncResult);
                    FunctionResult result = commandFunction.EndExecute(asyncResult);


                    // A missing result fails the signal; the device model must return a
                    // FunctionResult object.
                    if (result == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, Logger, "Failed to process ICommandFunction.<Execute> " +
                                                                           "call. Function result is missing.");
                    }


                    // The result follows the same rule as the arguments: ResultParameters may be
                    // null but not an empty list.
                    if (result.ResultParameters != null)
                    {
                        if (!result.ResultParameters.Any())
                        {
                            throw ExceptionFactory.FdtOperationFailedException(this, Logger, "Failed to process ICommandFunction.<Execute> " +
                                                                               "call. Result parameters is an empty list.");
                        }
                    }


                    // Setting the result here completes the outer BeginExecute signal with the
                    // device model's own FunctionResult object.
                    signal.SetExecutionResult(result);
                });
        }


        /// <summary>
        /// Processes the CancelExecute call.
        /// </summary>
        /// <param name="processingSignal">Processing signal.</param>
        private void ProcessCancelExecute(ISignal processingSignal)
        {
            Signal<CancelWithRoleSignalParameters, VoidSignalResult> signal =
                FdtSignal.Dtm.ICommandFunction.CancelExecute.Cast(processingSignal);


            IDeviceRoleContainer roleContainer = signal.Parameters.RoleContainer;

            // The command function is taken from the role container named in the cancel
            // parameters, not from the operation being cancelled.
            ICommandFunction commandFunction = roleContainer.DeviceModelRoleAccess.CommandFunction;


            // A missing interface raises a cancel-failed exception before CancelNestedOperation is
            // called.
            if (commandFunction == null)
            {
                throw ExceptionFactory.FdtCancelFailedException(this, Logger, "Device model doesn't provide a command function interface. " +
                                                                "Cancellation of command functions is not possible.");
            }

            // The callback forwards the IAsyncResult it receives to the command function's
            // CancelExecute, wrapped as an outgoing device-model signal.
            SignalProcessor.CancelNestedOperation(signal.Parameters.CancellingSignal, (IAsyncResult asyncResult) =>
            {
                SignalExecutionExtension.Execute(CustomCodeSignal.DeviceModel.ICommandFunction.CancelExecute, () =>
                {
                    commandFunction.CancelExecute(asyncResult);
                }, Logger, InteractionController.OutgoingSignalConnector);
            });


            // The cancel signal completes with a void result once the cancellation has been
            // requested.
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        #endregion


        #region IFunctionManager Methods

        /// <summary>
        /// Sets the functions.
        /// </summary>
        /// <param name="functionInfo">Function info.</param>
        /// <param name="roleId">Related role id.</param>
        private void SetFunctions(FunctionInfo functionInfo, Guid roleId)
        {
            // A null function info is rejected before the role container is looked up.
            if (functionInfo == null) { throw ExceptionFactory.ArgumentNullException(this, Logger, "functionInfo"); }


            // The role container is looked up before the function info is copied or validated.
            DeviceRoleContainer roleContainer = _LifetimeManager.GetDeviceRoleContainer(roleId, true);


            FunctionInfo functionInfoCopy;
            try
            {
                // From here on, only the copy is validated, stored and broadcast.
                functionInfoCopy = functionInfo.Clone();
            }
            catch (Exception ex)
            {
                // A failing Clone is reported as an argument exception on functionInfo that wraps
                // the original exception.
                throw ExceptionFactory.ArgumentException(this, Logger, ex, "functionInfo", "Failed to clone provided function info.");
            }


            // Validate function info: IDtmUiMessaging / ICommandFunction interface should be implemented.
            bool hasUiFunctions;
            bool hasCommandFunctions;
            // Reports whether the copy contains UI functions and command functions; each kind
            // requires the matching interface on the device model.
            FunctionInfoValidator.CollectFunctionTypes(functionInfoCopy, out hasUiFunctions, out hasCommandFunctions);
            if (hasUiFunctions && !DeviceModel.HasIDtmUiMessaging)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, Logger, "Some user interface functions were found, but the " +
                                                                   "interface IUserInterfaceConnector is not implemented (property IDeviceModel.UserInterfaceConnector returns null).");
            }
            // For example, function info that lists command functions is rejected when
            // DeviceModel.HasICommandFunction is false, even if it has no UI functions.
            if (hasCommandFunctions && !DeviceModel.HasICommandFunction)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, Logger, "Some command functions were found, but the " +
                                                                   "interface ICommandFunction is not implemented (property IDeviceModel.CommandFunction returns null).");
            }


            // Set the function info.
            roleContainer.SetFunctionInfo(functionInfoCopy);


            // Dtm.FunctionsChanged
            SignalExecutionExtension.AsyncExecute(FdtSignal.Dtm.IFunction.FunctionsChanged, (ISignal signal) =>
            {
                // The new info is already stored on the role container before this runs, so a
                // failure while raising the event leaves it in place. FdtInvalidStateException
                // passes through unchanged, while any other failure is wrapped as an operation
                // failure.
                try
                {
                    foreach (OutgoingEventInvoker outgoingEventInvoker in roleContainer.GetOutgoingEventInvokers())
                    {
                        // Every outgoing event invoker of the role container receives the same
                        // copy together with the DTM system tag.
                        outgoingEventInvoker.Functions.RaiseFunctionsChangedEvent(_ConfigurationManager.DtmSystemTag, functionInfoCopy);
                    }
                }
                catch (FdtInvalidStateException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Outgoing event invocation failure.
                    throw ExceptionFactory.FdtOperationFailedException(this, Logger, ex, "Cannot change functions configuration.");
                }
            }, Logger, ExecutionEngine.OutgoingSignalConnector, roleContainer);
        }


        /// <summary>
        /// Processes the SendUiFunctionEvent call.
        /// </summary>
        /// <param name="processingSignal">Processing signal.</param>
        private void ProcessSendUiFunctionEventCall(ISignal processingSignal)
        {
            Signal<CustomCodeSignal.CommonComponent.IFunctionController.SendUiFunctionEventParameters, VoidSignalResult> signal =
                CustomCodeSignal.CommonComponent.IFunctionController.SendUiFunctionEvent.Cast(processingSignal);


            DtmEventMessage eventMessage = signal.Parameters.EventMessage;
            // A null event is rejected first, then the event's exact type has to be in the
            // known-type set.
            if (eventMessage == null) { throw ExceptionFactory.ArgumentNullException(this, Logger, "The eventMessage parameter is null."); }


            // Checks that type of the event message was registered by UI through the
            // IUserInterfaceConnector.KnownMessageTypes.
            CheckKnownMessageType(eventMessage.GetType());


            // Executed async as defined by the AbstractDtmUiMessaging/AbstractDtmUiMessagingExtension.FireDtmSpecificEvent
            SignalExecutionExtension.AsyncExecute(FdtSignal.Dtm.IDtmUiMessaging.DtmSpecificEventOccurred, (ISignal sig) =>
            {
                // The single event is wrapped in a one-element list, because the outgoing event
                // takes a list of event messages.
                OutgoingEventInvoker.DtmUiMessaging.RaiseDtmSpecificEventOccurredEvent(new FdtList<DtmEventMessage>(eventMessage));
            }, Logger, ExecutionEngine.OutgoingSignalConnector);


            // The void result is set after AsyncExecute has been called for the event.
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        #endregion
    }
}
