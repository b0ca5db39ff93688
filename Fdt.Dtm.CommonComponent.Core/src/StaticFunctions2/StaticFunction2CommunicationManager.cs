/*
 * Routes the parent-channel communication signals of a device DTM to their handlers. Execute sends
 * each signal to a SignalProcessor, either synchronously or asynchronously, and
 * ConfigureSignalProcessing fills that processor's table of handlers. Most handlers pass the
 * shared state to static CommunicationManager helpers: the cached parent proxies, the
 * ParentDtmConnection and callbacks. StartCommunication must run before the connect, scan,
 * communication and subscription handlers, because it fills the proxy fields and supported
 * protocols, which are null until then. Abort and subscription callbacks from the parent channel
 * are posted back as signals, and two locks guard the parent connection list and the active scan
 * count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Core.Managers;
using Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Frame;
using System.ComponentModel;

namespace Fdt.Dtm.CommonComponent.Core.StaticFunctions2
{
    /// <summary>
    /// Represents a manager for communication. There should only be one such manager per DTM instance.
    /// The communication manager is responsible for the processing of all communication-specific signals received and sent by the device DCT, e.g. EnterCommunication, UpdateCommunication or CreateConnection.
    /// </summary>
    internal sealed class StaticFunction2CommunicationManager : ISignalConnector
    {
        #region Fields

        private readonly DtmLogger _Logger;
        /// <summary>
        /// Its OutgoingSignalConnector carries the calls made to the parent proxies. Its
        /// IncomingSignalConnector receives the abort and subscription callbacks that are posted
        /// back as signals.
        /// </summary>
        private readonly StaticFunction2ExecutionEngine _ExecutionEngine;
        private readonly ConcurrentSignalController _ConcurrentSignalController;
        private readonly DeadlockDetector _DeadlockDetector;
        /// <summary>
        /// Table from signal type to handler. ConfigureSignalProcessing fills it once in the
        /// constructor, and Execute dispatches through it, keyed by each signal's identifier.
        /// </summary>
        private readonly SignalProcessor _SignalProcessor;
        /// <summary>
        /// Built over _ParentConnection with category Undefined. FdtOnlineState reads its current
        /// state, and its change callback is the empty OnOnlineStateChanged.
        /// </summary>
        private readonly OnlineStateMachine _OnlineStateMachine;
        private readonly InteractionController<DtmOnlineState> _InteractionController;

        /// <summary>
        /// Holds the parent connections and the device type check result. The begin-connect,
        /// disconnect, communication-request and subscription helpers all receive it.
        /// </summary>
        private ParentDtmConnection _ParentConnection;
        /// <summary>
        /// Lock taken in AddNewParentConnection, so that building a connection and adding it happen
        /// as one step.
        /// </summary>
        private readonly object _ParentConnectionSyncObject;
        /// <summary>
        /// Set by StartCommunication and passed to the begin-connect helper and
        /// CreateParentCommunicationChannel. It stays null until StartCommunication has run.
        /// </summary>
        private IEnumerable<BusCategory> _ParentChannelSupportedProtocols;
        /// <summary>
        /// Each of these three sub-proxies is copied from _OriginalCommunicationChannelProxy in
        /// StartCommunication. Handlers that run earlier receive null.
        /// </summary>
        private Fdt.Communication.ICommunication _OriginalParentChannelCommunicationProxy;
        private Fdt.Communication.IScanning _OriginalParentChannelScanningProxy;
        private Fdt.Communication.ISubscription _OriginalParentChannelSubscriptionProxy;

        /// <summary>
        /// Passed into every DtmConnection created by AddNewParentConnection. It is set to false in
        /// the constructor and assigned nowhere else in this class.
        /// </summary>
        private bool _UseParentSequentialCommunication;

        /// <summary>
        /// Stamped on each new parent DtmConnection and handed to the begin-connect helper.
        /// </summary>
        private Guid _DtmSystemTag;
        /// <summary>
        /// Count of scan requests in progress. It changes only through RegisterScanRequest and
        /// UnregisterScanRequest, under _ActiveScanRequestCountSyncObject.
        /// </summary>
        private int _ActiveScanRequestCount;
        private readonly object _ActiveScanRequestCountSyncObject;
        /// <summary>
        /// Created at the end of StartCommunication; null before that.
        /// </summary>
        private ParentCommunicationChannel _ParentCommunicationChannel;

        /// <summary>
        /// Channel proxy supplied at construction. StartCommunication reads the supported protocols
        /// and the three sub-proxies from it.
        /// </summary>
        private ICommunicationChannelProxy _OriginalCommunicationChannelProxy;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the StaticFunction2CommunicationManager class.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="executionRouter">Execution router.</param>
        /// <param name="dtmSystemTag">DTM system tag.</param>
        /// <param name="communicationChannelProxy">Communication channel proxy.</param>
        /// <param name="concurrentSignalController">Signal controller that manages concurrent signal processing.</param>
        /// <param name="deadlockDetector">Detector for possible deadlocks.</param>
        /// <param name="executionEngine">Execution engine.</param>
        public StaticFunction2CommunicationManager(DtmLogger logger, ISignalConnector executionRouter, Guid dtmSystemTag, ICommunicationChannelProxy communicationChannelProxy, ConcurrentSignalController concurrentSignalController, DeadlockDetector deadlockDetector, StaticFunction2ExecutionEngine executionEngine)
        {
            // Only the logger and the channel proxy are checked. The other dependencies are stored
            // as given, so a null one fails later, where it is first used.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (communicationChannelProxy == null)
            {
                throw new ArgumentNullException("communicationChannelProxy");
            }

            this._OriginalCommunicationChannelProxy = communicationChannelProxy;
            _Logger = logger;
            // The processor gets the class name as its name for logging.
            _SignalProcessor = new SignalProcessor(_Logger, this.GetType().Name);
            _ConcurrentSignalController = concurrentSignalController;
            _DeadlockDetector = deadlockDetector;
            _ExecutionEngine = executionEngine;

            // ParentDtmConnection calls back into UnregisterChildConnection and
            // OnCommunicationInProgress, so both must stay valid for the lifetime of this manager.
            _ParentConnection = new ParentDtmConnection(UnregisterChildConnection, OnCommunicationInProgress, _Logger);

            _DtmSystemTag = dtmSystemTag;

            // The state machine is created after _ParentConnection because it takes that
            // connection as input.
            _OnlineStateMachine = new OnlineStateMachine(_Logger, _ParentConnection, DtmCategory.Undefined)
            {
                CurrentStateChanged = OnOnlineStateChanged
            };

            // Two separate thread-pool schedulers are passed in. The incoming connector of this
            // controller later receives UnregisterChildConnection signals, and its outgoing
            // connector carries StartCommunication.
            _InteractionController = new InteractionController<DtmOnlineState>(_Logger, this.GetType().Name, _ConcurrentSignalController, _DeadlockDetector, new DtmOperationThreadPoolScheduler(), new DtmOperationThreadPoolScheduler(), executionRouter, _OnlineStateMachine);

            _UseParentSequentialCommunication = false;
            _ParentConnectionSyncObject = new object();

            _ActiveScanRequestCount = 0;
            _ActiveScanRequestCountSyncObject = new object();

            // A fresh invoker is created here, but the property has a public setter, so callers
            // can replace it.
            OutgoingEventInvoker = new OutgoingEventInvoker();

            // Must run after _SignalProcessor exists and before any Execute call, or dispatched
            // signals would find no handler.
            ConfigureSignalProcessing();

            _Logger.LogVerbose(this, "StaticFunction2CommunicationManager created.");
        }
        #endregion

        #region Methods
        /// <summary>
        /// Receives online state changes from the state machine; this class takes no action on
        /// them.
        /// </summary>
        private void OnOnlineStateChanged(DtmOnlineState state)
        {
        }

        /// <summary>
        /// Executes the specified signal by assigning it to a suitable task of the DTM's internal thread.
        /// </summary>
        /// <param name="signalExecutionContainer">Container of the signal that should be executed.</param>
        public void Execute(SignalExecutionContainer signalExecutionContainer)
        {
            // A null container is rejected before its Signal is dereferenced.
            if (signalExecutionContainer == null)
            {
                throw new ArgumentNullException("signalExecutionContainer");
            }

            // A signal runs synchronously if its type reports IsSynchronousExecutionRequired or it
            // is one of the listed types: enable/disable communication, the cancel signals,
            // DeviceStatusChanged or SupportedTransfers.Get. For example, CancelConnect always
            // goes synchronous, while Connect.Begin goes asynchronous unless its type reports
            // synchronous execution.
            if (signalExecutionContainer.Signal.Type.IsSynchronousExecutionRequired()
                || signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IDtm.EnableCommunication
                || signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IDtm.DisableCommunication
                || signalExecutionContainer.Signal.Type == CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.CancelConnect
                || signalExecutionContainer.Signal.Type == CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildScanning.CancelScanRequest
                || signalExecutionContainer.Signal.Type == CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IScanning.CancelScanRequest
                || signalExecutionContainer.Signal.Type == CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.CancelCommunicationRequest
                || signalExecutionContainer.Signal.Type == CustomCodeSignal.CommonComponent.IOnlineOperation.DeviceStatusChanged
                || signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IOnlineOperation.CancelReadDataFromDevice
                || signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IOnlineOperation.CancelWriteDataToDevice
                || signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IOnlineOperation.SupportedTransfers.Get
                || signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IHardwareInformation.CancelHardwareScan
                )
            {
                // The signal identifier is the key under which the processor tracks this signal
                // while it runs.
                this._SignalProcessor.StartSynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer);
            }
            else
            {
                this._SignalProcessor.StartAsynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer);
            }
        }

        /// <summary>
        /// Registers 14 handlers, each for one parent-channel signal type: connect, disconnect,
        /// device type check, communication request, scan, subscription, the subscription callback
        /// and the abort callback.
        /// </summary>
        private void ConfigureSignalProcessing()
        {
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Connect.Begin, ProcessParentBeginConnect);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.CancelConnect, ProcessParentCancelConnect);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Connect.End, ProcessParentEndConnect);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Disconnect.Begin, ProcessParentBeginDisconnect);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Disconnect.End, ProcessParentEndDisconnect);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.SetDeviceTypeCheckResult, ProcessSetDeviceTypeCheckResult);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.BeginCommunicationRequest, ProcessParentBeginCommunicationRequest);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.CancelCommunicationRequest, ProcessParentCancelCommunicationRequest);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IScanning.BeginScanRequest, ProcessParentBeginScanRequest);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IScanning.CancelScanRequest, ProcessParentCancelScanRequest);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionInitialization, ProcessParentBeginSubscriptionInitialization);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionTermination, ProcessParentBeginSubscriptionTermination);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ISubscription.SubscriptionCallback, ProcessParentSubscriptionCallback);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ICommunication.AbortCallback, ProcessParentAbortCallback);
        }
        /// <summary>
        /// Receives communication-in-progress notices from ParentDtmConnection; nothing is done
        /// with them here.
        /// </summary>
        private void OnCommunicationInProgress(bool isCommunicating)
        {

        } 
        #endregion

        /// <summary>
        /// Creates a new parent connection and adds it to the parent connections.
        /// </summary>
        /// <param name="abortCallback">Callback that is called when the connection is aborted.</param>
        /// <returns>The new parent connection.</returns>
        private DtmConnection AddNewParentConnection(Fdt.Communication.AbortCallback abortCallback = null)
        {
            // Locked so that concurrent connect requests cannot interleave between creating a
            // connection and adding it.
            lock (_ParentConnectionSyncObject)
            {
                // Each connection is named "ParentChannel" and has type ParentRealDeviceDtm and no
                // disconnect action. Whether it may disconnect is decided by
                // _ParentConnection.CanDisconnectParentConnection.
                var parentConnection = new DtmConnection("ParentChannel", _DtmSystemTag, abortCallback, _UseParentSequentialCommunication, ConnectionType.ParentRealDeviceDtm, (Action<DtmConnection>)null, _ParentConnection.CanDisconnectParentConnection);
                // The connection is both registered in _ParentConnection and returned to the
                // caller, the begin-connect helper, which receives this method as a lambda.
                _ParentConnection.AddNewParentConnection(parentConnection);
                return parentConnection;
            }
        }

        /// <summary>
        /// This method is called upon receiving a communication abort callback from a CC.
        /// </summary>
        /// <param name="abortMessage"></param>
        private void AbortCallbackFromParentCommunicationDtm(Fdt.Communication.AbortMessage abortMessage)
        {
            // The abort message is wrapped in signal parameters instead of being handled on the
            // calling thread.
            var abortCallbackParameters = new FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ICommunication.AbortCallbackParameters(abortMessage);
            // Posted asynchronously to the execution engine's incoming connector. The handler
            // registered for this signal type is ProcessParentAbortCallback.
            FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ICommunication.AbortCallback.AsyncExecute(abortCallbackParameters, _Logger, _ExecutionEngine.IncomingSignalConnector);
        }

        /// <summary>
        /// This method is called upon receiving a subscription callback from a CC.
        /// </summary>
        /// <param name="transactionInfo"></param>
        private void SubscriptionCallbackFromParentCommunicationDtm(Fdt.Communication.TransactionResponse transactionInfo)        
        {
            // The transaction response becomes the parameters of a SubscriptionCallback signal.
            var subscriptionCallbackParameters = new FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ISubscription.SubscriptionCallbackParameters(transactionInfo);
            // Posted asynchronously to the engine's incoming connector.
            // ProcessParentSubscriptionCallback is the handler registered for it.
            FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ISubscription.SubscriptionCallback.AsyncExecute(subscriptionCallbackParameters, _Logger, _ExecutionEngine.IncomingSignalConnector);
        }
        /// <summary>
        /// Handed to the begin-scan helper as its register callback; each call adds one under the
        /// lock.
        /// </summary>
        private void RegisterScanRequest()
        {
            lock (_ActiveScanRequestCountSyncObject)
            {
                _ActiveScanRequestCount++;
            }
        }
        /// <summary>
        /// Handed to the begin-scan helper as its unregister callback, paired with
        /// RegisterScanRequest.
        /// </summary>
        private void UnregisterScanRequest()
        {
            lock (_ActiveScanRequestCountSyncObject)
            {
                // An unregister without a matching register throws instead of letting the count go
                // below zero. For example, a count of 1 allows one call, and a second call throws.
                if (_ActiveScanRequestCount == 0)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "UnregisterScanRequest was called but no registered scan request was detected.");
                }
                _ActiveScanRequestCount--;
            }
        }

        #region Properties

        /// <summary>
        /// Gets the current online state of the DTM.
        /// </summary>
        public OnlineState FdtOnlineState
        {
            // Combines the state machine's state with a flag that is true only when the stored
            // device type check result is DeviceTypeCheckRejected. The static converter maps this
            // pair to the public OnlineState.
            get{return CommunicationManager.ConvertOnlineState(_OnlineStateMachine.CurrentState, _ParentConnection.GetDeviceTypeCheckResult() == DeviceTypeCheckResult.DeviceTypeCheckRejected);}
        }
        
        /// <summary>
        /// Interaction controller.
        /// </summary>
        public InteractionController<DtmOnlineState> InteractionController
        {
            // The same controller that carries StartCommunication and receives
            // UnregisterChildConnection signals.
            get { return _InteractionController; }
        }
        
        /// <summary>
        /// Returns the communication channel of the DCT's parent.
        /// </summary>
        public ParentCommunicationChannel ParentCommunicationChannel
        {
            // Null until StartCommunication has finished without an exception.
            get { return _ParentCommunicationChannel; }
        }

        /// <summary>
        ///Invoker for outgoing static frame events.
        /// </summary>
        public OutgoingEventInvoker OutgoingEventInvoker { get; set; }
        #endregion
/// <summary>
        /// Cosmetic wrapper.
        /// </summary>
        /// <param name="childConnection"></param>
        private void UnregisterChildConnection(DtmConnection childConnection)
        {
            // Unregistering runs as an internal signal on the interaction controller's incoming
            // connector. The lambda captures childConnection and calls _ParentConnection only when
            // that signal is processed.
            InternalSignal.CommonComponent.CommunicationManager.UnregisterChildConnection.AsyncExecute(signal => _ParentConnection.UnregisterChildConnection(childConnection), _Logger, _InteractionController.IncomingSignalConnector, null);
        }
        #region Overrides

        /// <summary>
        /// Releases resources used by the current instance of the class.
        /// </summary>
        public void Release()
        {
            // Only the interaction controller is released; the other fields are left as they are.
            this._InteractionController.Release();
        }

        /// <summary>
        /// Runs the whole setup as a StartCommunication signal on the interaction controller's
        /// outgoing connector. The call waits for it to finish.
        /// </summary>
        public void StartCommunication()
        {
            CustomCodeSignal.DeviceModel.ICommunicationController.StartCommunication.Execute(delegate
            {
                try
                {
                    // Supported protocols are read through a signal on the engine's outgoing
                    // connector, before any sub-proxy is copied. If that read throws, no proxy
                    // fields are set.
                    var supportedProtocols = FdtSignal.Dtm.ICommunicationChannel.ParentChannel.SupportedProtocols.Get.Execute(() => _OriginalCommunicationChannelProxy.SupportedProtocols, _Logger, _ExecutionEngine.OutgoingSignalConnector, null, true);
                    this._ParentChannelSupportedProtocols = supportedProtocols;
                    this._OriginalParentChannelCommunicationProxy = _OriginalCommunicationChannelProxy.Communication;
                    this._OriginalParentChannelScanningProxy = _OriginalCommunicationChannelProxy.Scanning;
                    this._OriginalParentChannelSubscriptionProxy = _OriginalCommunicationChannelProxy.Subscription;
                }
                catch (FdtOperationFailedException)
                {
                    // FdtOperationFailedException and FdtInvalidCommunicationChannelException pass
                    // through unchanged. Any other exception is wrapped below, so callers see one
                    // of these two types.
                    throw;
                }
                catch (FdtInvalidCommunicationChannelException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    // The original exception is kept as the inner cause of the new
                    // FdtInvalidCommunicationChannelException.
                    throw ExceptionFactory.FdtInvalidCommunicationChannelException(this, _Logger, exception, "Cannot read supported protocols from the parent communication channel.");
                }

                // Reached only when the protocols and proxies were read without error. The
                // scanning and subscription proxies are passed, but the communication proxy is
                // not.
                _ParentCommunicationChannel = CommunicationManager.CreateParentCommunicationChannel(_OriginalParentChannelScanningProxy, _OriginalParentChannelSubscriptionProxy, _ParentChannelSupportedProtocols, _Logger, _InteractionController);
            }, _Logger, InteractionController.OutgoingSignalConnector, null, true);

        }


        #endregion
        #region AbortCallback


        /// <summary>
        /// Processes a parent communication abort callback.
        /// </summary>
        /// <param name="processingSignal"></param>
        private void ProcessParentAbortCallback(ISignal processingSignal)
        {
            // Delegates to the static helper with this manager, the shared parent connection and
            // the interaction controller.
            CommunicationManager.ProcessParentAbortCallback(processingSignal, _SignalProcessor, _InteractionController, _ParentConnection, this, _Logger);
        }
        #endregion

        #region SubscriptionCallback

        /// <summary>
        /// Processes a parent communication subscription callback.
        /// </summary>
        /// <param name="processingSignal"></param>
        private void ProcessParentSubscriptionCallback(ISignal processingSignal)
        {
            // Same pattern as the abort callback, for subscription data posted by
            // SubscriptionCallbackFromParentCommunicationDtm.
            CommunicationManager.ProcessParentSubscriptionCallback(processingSignal, _SignalProcessor, _InteractionController, _ParentConnection, this, _Logger);
        }
        #endregion

        #region ParentConnection

        /// <summary>
        /// Processes the begin connect extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentBeginConnect(ISignal processingSignal)
        {
            // Forwards to the device DTM variant, which does the actual connect work.
            ProcessParentBeginConnectForDeviceDtm(processingSignal);
        }

        /// <summary>
        /// Processes the cancel connect extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentCancelConnect(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.CancelConnect.Cast(processingSignal);

            // Finds the running operation started by CancellingSignal. The delegate receives that
            // operation's IAsyncResult and cancels it on the parent proxy through the engine's
            // outgoing connector.
            _SignalProcessor.CancelNestedOperation(signal.Parameters.CancellingSignal, delegate(IAsyncResult asyncResult)
            {
                FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ICommunication.CancelConnect.Execute(() => _OriginalParentChannelCommunicationProxy.CancelConnect(asyncResult), _Logger, _ExecutionEngine.OutgoingSignalConnector, null, true);
            });
            // Completes the cancel signal with an empty result once the nested cancel has been
            // issued.
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Processes the end connect extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentEndConnect(ISignal processingSignal)
        {
            // End connect does no work of its own; it only completes the signal with an empty
            // result.
            var signal = CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Connect.End.Cast(processingSignal);
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Processes the set device type check result extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessSetDeviceTypeCheckResult(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.SetDeviceTypeCheckResult.Cast(processingSignal);
            var deviceTypeCheckResult = signal.Parameters.DeviceTypeCheckResult;

            // Only the first parent connection is checked. If it was aborted, the result is not
            // stored and the signal fails.
            if (_ParentConnection.GetFirstParentConnection().IsAborted)
            {
                throw ExceptionFactory.FdtConnectionAbortedException(this, _Logger, "The connection was aborted.");
            }

            // The stored result is later read by FdtOnlineState, where DeviceTypeCheckRejected
            // changes the reported state.
            this._ParentConnection.SetDeviceTypeCheckResult(deviceTypeCheckResult);

            // Begin and end are called back to back with the signal identifier, which marks the
            // signal as processed right away.
            this._SignalProcessor.BeginProcessSignal((object)signal.Identifier);
            this._SignalProcessor.EndProcessSignal((object)signal.Identifier);
        }

        /// <summary>
        /// Processes the begin disconnect extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentBeginDisconnect(ISignal processingSignal)
        {
            // Forwards to the device DTM variant, which does the actual disconnect work.
            ProcessParentBeginDisconnectForDeviceDtm(processingSignal);
        }

        /// <summary>
        /// Processes the end disconnect extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentEndDisconnect(ISignal processingSignal)
        {
            // Like end connect, this only completes the signal with an empty result.
            var signal = CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Disconnect.End.Cast(processingSignal);
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        #endregion

        #region Parent Communication

        /// <summary>
        /// Processes the begin communication request extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentBeginCommunicationRequest(ISignal processingSignal)
        {
            // Forwards unchanged; the request is sent to the parent through the cached
            // communication proxy.
            ProcessParentBeginCommunicationRequestForDeviceDtm(processingSignal);
        }

        /// <summary>
        /// Processes the cancel communication request extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentCancelCommunicationRequest(ISignal processingSignal)
        {
            // Forwards unchanged, like the begin request.
            ProcessParentCancelCommunicationRequestForDeviceDtm(processingSignal);
        }
        #endregion

        #region Parent Scan

        /// <summary>
        /// Processes the begin scan request extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentBeginScanRequest(ISignal processingSignal)
        {
            // Forwards unchanged; scan bookkeeping happens through the callbacks passed in the
            // device DTM variant.
            ProcessParentBeginScanRequestForDeviceDtm(processingSignal);
        }

        /// <summary>
        /// Processes the cancel scan request extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentCancelScanRequest(ISignal processingSignal)
        {
            // Forwards unchanged, like the begin scan request.
            ProcessParentCancelScanRequestForDeviceDtm(processingSignal);
        }
        #endregion

        #region Parent subscription

        /// <summary>
        /// Processes the begin subscription initialization extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentBeginSubscriptionInitialization(ISignal processingSignal)
        {
            // Forwards unchanged to the device DTM variant.
            ProcessParentBeginSubscriptionInitializationForDeviceDtm(processingSignal);
        }

        /// <summary>
        /// Processes the begin subscription termination extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentBeginSubscriptionTermination(ISignal processingSignal)
        {
            // Forwards unchanged to the device DTM variant.
            ProcessParentBeginSubscriptionTerminationForDeviceDtm(processingSignal);
        }
        #endregion

        #region Parent connection for Device Dtm
        /// <summary>
        /// Processes the begin connect extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentBeginConnectForDeviceDtm(ISignal processingSignal)
        {
            // The helper gets a lambda around AddNewParentConnection, so new connections go
            // through the lock and the shared list. It also gets
            // AbortCallbackFromParentCommunicationDtm as the abort callback and the proxy cached
            // by StartCommunication.
            CommunicationManager.ProcessParentBeginConnectForDeviceDtm(processingSignal, _SignalProcessor, this, _Logger, _ExecutionEngine, _ParentChannelSupportedProtocols, _ParentConnection, _DtmSystemTag, _ => AddNewParentConnection(_), AbortCallbackFromParentCommunicationDtm, _OriginalParentChannelCommunicationProxy);
        }
        /// <summary>
        /// Processes the begin disconnect extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentBeginDisconnectForDeviceDtm(ISignal processingSignal)
        {
            // The last two arguments are passed as null for this device DTM case.
            CommunicationManager.ProcessParentBeginDisconnectForDeviceDtm(processingSignal, _SignalProcessor, this, _Logger, _ExecutionEngine, _ParentConnection, _OriginalParentChannelCommunicationProxy, null, null);
        }

        /// <summary>
        /// Processes the begin communication request extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentBeginCommunicationRequestForDeviceDtm(ISignal processingSignal)
        {
            // DtmCategory.Undefined matches the category used for the online state machine.
            CommunicationManager.ProcessParentBeginCommunicationRequestForDeviceDtm(processingSignal, DtmCategory.Undefined, _SignalProcessor, _ExecutionEngine, this, _Logger, _ParentConnection, _OriginalParentChannelCommunicationProxy);
        }

        /// <summary>
        /// Processes the cancel communication request extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentCancelCommunicationRequestForDeviceDtm(ISignal processingSignal)
        {
            // Passes the cached communication proxy on which the cancel request is made.
            CommunicationManager.ProcessParentCancelCommunicationRequestForDeviceDtm(processingSignal, _SignalProcessor, _Logger, _ExecutionEngine, _OriginalParentChannelCommunicationProxy);
        }

        /// <summary>
        /// Processes the begin scan request extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentBeginScanRequestForDeviceDtm(ISignal processingSignal)
        {
            // RegisterScanRequest and UnregisterScanRequest are passed, so the helper keeps
            // _ActiveScanRequestCount balanced.
            CommunicationManager.ProcessParentBeginScanRequestForDeviceDtm(processingSignal, _SignalProcessor, this, _Logger, _ExecutionEngine, _OriginalParentChannelScanningProxy, RegisterScanRequest, UnregisterScanRequest);
        }

        /// <summary>
        /// Processes the cancel scan request extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentCancelScanRequestForDeviceDtm(ISignal processingSignal)
        {
            // Passes the cached scanning proxy on which the cancel request is made.
            CommunicationManager.ProcessParentCancelScanRequestForDeviceDtm(processingSignal, _SignalProcessor, _Logger, _ExecutionEngine, _OriginalParentChannelScanningProxy);
        }
        /// <summary>
        /// Processes the begin subscription initialization extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentBeginSubscriptionInitializationForDeviceDtm(ISignal processingSignal)
        {
            // SubscriptionCallbackFromParentCommunicationDtm is passed, so incoming subscription
            // data comes back as a SubscriptionCallback signal.
            CommunicationManager.ProcessParentBeginSubscriptionInitializationForDeviceDtm(processingSignal, _SignalProcessor, _ParentConnection, this, _Logger, _ExecutionEngine, _OriginalParentChannelSubscriptionProxy, SubscriptionCallbackFromParentCommunicationDtm);
        }

        /// <summary>
        /// Processes the begin subscription termination extension signal.
        /// </summary>
        /// <param name="processingSignal">Signal to process.</param>
        private void ProcessParentBeginSubscriptionTerminationForDeviceDtm(ISignal processingSignal)
        {
            // Termination gets the same subscription proxy and parent connection as
            // initialization, but no callback.
            CommunicationManager.ProcessParentBeginSubscriptionTerminationForDeviceDtm(processingSignal, _SignalProcessor, _ParentConnection, this, _Logger, _ExecutionEngine, _OriginalParentChannelSubscriptionProxy);
        }
        #endregion
    }
}
