/*
 * Registers the handler for each signal the manager processes, and turns outside callbacks into
 * asynchronous signals so that they are handled by signal processing rather than inline.
 * Parent-side abort and subscription callbacks go through the execution engine's incoming
 * connector. Child-side callbacks, device status changes and online state changes go through the
 * interaction controller's incoming connector. In sequential child mode only one child
 * communication request runs at a time. The requests are picked round-robin over the child
 * connections under ChildConnectionSyncObject, and finishing a request starts the next one. The
 * file also keeps a count of active scan requests and releases the connections.
 */
using System;
using System.Linq;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.ParentCommunicationChannel;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.ChildCommunicationChannel;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.ICommunicationChannel.ChildChannel;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.ICommunicationChannel.ParentChannel;
using static Fdt.Dtm.CommonComponent.Core.Signals.InternalSignal.CommonComponent;
using ISubscription = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    sealed partial class CommunicationManager : ISignalConnector
    {
        #region Properties

        /// <summary>
        /// Used by OnCommunicationInProgress. UpdateDeviceTypeCheckState raises its event through
        /// _LifetimeManager.OutgoingEventInvoker instead.
        /// </summary>
        public OutgoingEventInvoker OutgoingEventInvoker
        {
            get;
            set;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each signal identifier is paired with the handler the signal processor runs when it
        /// dispatches that signal. This covers the online state event, the IDtm lifecycle, parent
        /// and child communication, scanning, subscription, online operations and hardware scan.
        /// </summary>
        private void ConfigureSignalProcessing()
        {
            _SignalProcessor.RegisterProcessingAction(InternalSignal.CommonComponent.CommunicationManager.RaiseOnlineStateChangedEvent, ProcessRaiseOnlineStateChangedEvent);

            // IDtm interface related signals.
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.EnableCommunication, ProcessEnableCommunication);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.DisableCommunication, ProcessDisableCommunication);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.StopCommunication.Begin, ProcessBeginStopCommunication);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.StopCommunication.End, ProcessEndStopCommunication);
            // ParentCommunicationChannel.IParentCommunication interface related signals.
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Connect.Begin, ProcessParentBeginConnect);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.CancelConnect, ProcessParentCancelConnect);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Connect.End, ProcessParentEndConnect);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Disconnect.Begin, ProcessParentBeginDisconnect);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Disconnect.End, ProcessParentEndDisconnect);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.SetDeviceTypeCheckResult, ProcessSetDeviceTypeCheckResult);
            // ICommunicationChannel.ChildChannel.ICommunication related signals.
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.BeginConnect, ProcessChildBeginConnect);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.CancelConnect, ProcessChildCancelConnect);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.BeginDisconnect, ProcessChildBeginDisconnect);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.BeginCommunicationRequest, ProcessChildBeginCommunicationRequest);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.CancelCommunicationRequest, ProcessChildCancelCommunicationRequest);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.ICommunicationChannel.ChildChannel.IScanning.BeginScanRequest, ProcessChildBeginScanRequest);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.ICommunicationChannel.ChildChannel.IScanning.CancelScanRequest, ProcessChildCancelScanRequest);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ISubscription.BeginSubscriptionInitialization, ProcessChildBeginSubscriptionInitialization);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ISubscription.BeginSubscriptionTermination, ProcessChildBeginSubscriptionTermination);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildSubscribtion.SubscriptionCallback, ProcessChildSubscriptionCallback);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication.AbortCallback, ProcessChildAbortCallback);
            // CommunicationChannel.ParentCommunicationChannel.IParentCommunication related signals.
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.BeginCommunicationRequest, ProcessParentBeginCommunicationRequest);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.CancelCommunicationRequest, ProcessParentCancelCommunicationRequest);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IScanning.BeginScanRequest, ProcessParentBeginScanRequest);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IScanning.CancelScanRequest, ProcessParentCancelScanRequest);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionInitialization, ProcessParentBeginSubscriptionInitialization);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionTermination, ProcessParentBeginSubscriptionTermination);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ISubscription.SubscriptionCallback, ProcessParentSubscriptionCallback);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ICommunication.AbortCallback, ProcessParentAbortCallback);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IOnlineOperation.BeginReadDataFromDevice, ProcessBeginReadDataFromDevice);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IOnlineOperation.CancelReadDataFromDevice, ProcessCancelReadDataFromDevice);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IOnlineOperation.BeginWriteDataToDevice, ProcessBeginWriteDataToDevice);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IOnlineOperation.CancelWriteDataToDevice, ProcessCancelWriteDataToDevice);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IOnlineOperation.BeginReadDeviceStatus, ProcessBeginReadDeviceStatus);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IOnlineOperation.SupportedTransfers.Get, ProcessGetSupportedTransfers);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IOnlineOperation.DeviceStatusChanged, ProcessDeviceStatusChangedEvent);
            // IHardwareInformation related signals
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IHardwareInformation.BeginHardwareScan, ProcessBeginHardwareScan);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IHardwareInformation.CancelHardwareScan, ProcessCancelHardwareScan);
        }

        #region Outgoing EventSignalData

        /// <summary>
        /// The rejected flag is the same one that FdtOnlineState uses, so the event and the
        /// property report the same mapping. The event is raised as an internal signal and handled
        /// by ProcessRaiseOnlineStateChangedEvent, which is registered above.
        /// </summary>
        private void OnOnlineStateChanged(DtmOnlineState currentState)
        {
            //delegate the event to the outside world
            OnlineState onlineState = ConvertOnlineState(currentState, _ParentConnection.GetDeviceTypeCheckResult() == DeviceTypeCheckResult.DeviceTypeCheckRejected);

            InternalSignal.CommonComponent.CommunicationManager.RaiseOnlineStateChangedEventParameters p = new InternalSignal.CommonComponent.CommunicationManager.RaiseOnlineStateChangedEventParameters(currentState, onlineState, null);

            InternalSignal.CommonComponent.CommunicationManager.RaiseOnlineStateChangedEvent.AsyncExecute(p, _Logger, _InteractionController.IncomingSignalConnector);
        }

        /// <summary>
        /// A failure to dispatch the event is logged and not propagated, so this method never
        /// throws to its caller.
        /// </summary>
        private void OnCommunicationInProgress(bool isCommunicating)
        {
            try
            {
                FdtSignal.Dtm.IDtm.CommunicationInProgressChanged.AsyncExecute<FdtSignal.Dtm.IDtm>(sig => OutgoingEventInvoker.Dtm.RaiseCommunicationInProgressChangedEvent(_ConfigurationManager.DtmSystemTag, isCommunicating), _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector, null);
            }
            catch (Exception ex)
            {
                _Logger.LogError(this, ex, "CommunicationManager.OnCommunicationInProgress failed to execute the FdtSignal.Dtm.IDtm.CommunicationInProgressChanged signal.");
            }
        }

        /// <summary>
        /// In parallel mode this just asks activeConnection for its next request. In sequential
        /// mode, activeConnection is only null-checked. The search runs round-robin over all child
        /// connections, starting at _NextChildDtmConnectionIndex. If a request is already running,
        /// the loop body never runs and both outputs stay null.
        /// </summary>
        private void StartNextChildCommunicationRequest(DtmConnection activeConnection, out ISignal nextSignal, out DtmConnection nextSignalConnection)
        {
            if (activeConnection == null)
            {
                throw new ArgumentNullException("activeConnection");
            }

            nextSignal = null;
            nextSignalConnection = null;

            if (_UseChildSequentialCommunication)
            {
                lock (ChildConnectionSyncObject)
                {
                    if (_ChildConnections.Count == 0)
                    {
                        _Logger.LogInfo(this, "StartNextChildCommunicationRequest method has not found any communication request. Child connections are not available.");
                        return;
                    }

                    // The stored index can be past the end after connections were removed.
                    // Example: with 3 connections, a stored index of 5 restarts at 0.
                    if (_NextChildDtmConnectionIndex >= _ChildConnections.Count)
                    {
                        _NextChildDtmConnectionIndex = 0;
                    }

                    int firstLoopConnectionIndex = _NextChildDtmConnectionIndex;
                    // The loop ends when a request has been started, or returns after one full
                    // pass without finding one.
                    while (_RunningSequentialChildCommunicationRequest == null)
                    {
                        DtmConnection connection = _ChildConnections[_NextChildDtmConnectionIndex];

                        ISignal childCommunicationRequest = connection.StartNextCommunicationRequest();
                        if (childCommunicationRequest != null)
                        {
                            _RunningSequentialChildCommunicationRequest = childCommunicationRequest;

                            nextSignal = childCommunicationRequest;
                            nextSignalConnection = connection;

                            // For an aborted connection, or one disconnecting with abort, the
                            // index is stepped back. After the increment below it points at the
                            // same connection again, so the next call serves that connection
                            // first. Example: at index 1, the decrement gives 0 and the increment
                            // gives 1.
                            if (connection.IsAborted || connection.IsDisconnectingWithAbortPendingTransactions)
                            {
                                _NextChildDtmConnectionIndex--;
                            }
                        }

                        // The index moves to the next connection so that the next search starts
                        // after the one just served. Example: with 3 connections, index 2 becomes
                        // 3 and wraps to 0.
                        _NextChildDtmConnectionIndex++;
                        if (_NextChildDtmConnectionIndex >= _ChildConnections.Count)
                        {
                            _NextChildDtmConnectionIndex = 0;
                        }

                        // Returning after a full pass without a request leaves both outputs null.
                        // This also happens when the step-back above leaves the index at its
                        // starting value.
                        if (_NextChildDtmConnectionIndex == firstLoopConnectionIndex)
                        {
                            return;
                        }
                    }
                }
            }
            else
            {
                nextSignal = activeConnection.StartNextCommunicationRequest();
                nextSignalConnection = activeConnection;
            }
        }

        /// <summary>
        /// Tells the connection the request is done and updates the parent connection. In
        /// sequential mode it then clears the running request and picks the next one while holding
        /// the lock. A finished signal that is not the running one throws, which catches a double
        /// finish or a finish for a request that never started.
        /// </summary>
        private void FinishAndStartNextChildCommunicationRequest(DtmConnection activeConnection, ISignal finishedSignal)
        {
            if (activeConnection == null)
            {
                throw new ArgumentNullException("activeConnection");
            }

            if (finishedSignal == null)
            {
                throw new ArgumentNullException("finishedSignal");
            }

            // -2- inform active connection to progress the communication request
            activeConnection.InternalFinishCommunicationRequest(finishedSignal.Identifier);

            // ConnectionChanged is sent only for registered child connections.
            // CommunicationChanged is sent for every connection, together with the DTM's category.
            if (_ParentConnection.IsRegisteredChildConnection(activeConnection))
            {
                _ParentConnection.ConnectionChanged(activeConnection);
            }

            _ParentConnection.CommunicationChanged(activeConnection, _ConfigurationManager.GetDeviceTypeCategory());

            if (_UseChildSequentialCommunication)
            {
                ISignal nextSignal = null;
                DtmConnection nextSignalConnection = null;

                // -3- clean state of the communication request and check if we are ready to start new communication request
                lock (ChildConnectionSyncObject)
                {
                    if (!object.ReferenceEquals(finishedSignal, _RunningSequentialChildCommunicationRequest))
                    {
                        throw ExceptionFactory.InvalidOperationException(this, _Logger, "Attempt to finish of not started or already finished sequential child communication request.");
                    }

                    _RunningSequentialChildCommunicationRequest = null;
                    // The lock is already held here. StartNextChildCommunicationRequest takes the
                    // same lock again, which works because a C# lock can be re-entered by the
                    // thread that holds it.
                    StartNextChildCommunicationRequest(activeConnection, out nextSignal, out nextSignalConnection);
                }

                if (nextSignal != null)
                {
                    // The next request is handed to custom code after the lock is released.
                    this.ExecuteChildCommunciationRequestByCustomCode(nextSignal, nextSignalConnection);
                }
            }
        }

        /// <summary>
        /// Parent-side callbacks are raised as FDT signals on the execution engine's incoming
        /// connector.
        /// </summary>
        private void AbortCallbackFromParentCommunicationDtm(AbortMessage abortMessage)
        {
            FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ICommunication.AbortCallbackParameters p = new FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ICommunication.AbortCallbackParameters(abortMessage);

            FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ICommunication.AbortCallback.AsyncExecute(p, _Logger, _LifetimeManager.ExecutionEngine.IncomingSignalConnector);
        }

        /// <summary>
        /// Child-side callbacks are raised as custom-code signals on the interaction controller's
        /// incoming connector.
        /// </summary>
        private void AbortCallbackFromChildChannelDtm(AbortMessage abortMessage)
        {
            CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication.AbortCallbackParameters p = new CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication.AbortCallbackParameters(abortMessage);

            CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication.AbortCallback.AsyncExecute(p, _Logger, _InteractionController.IncomingSignalConnector);
        }

        private void SubscriptionCallbackFromParentCommunicationDtm(TransactionResponse transactionInfo)
        {
            FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ISubscription.SubscriptionCallbackParameters p = new FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ISubscription.SubscriptionCallbackParameters(transactionInfo);

            FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ISubscription.SubscriptionCallback.AsyncExecute(p, _Logger, _LifetimeManager.ExecutionEngine.IncomingSignalConnector);
        }

        private void SubscriptionCallbackFromChildChannelDtm(TransactionResponse transactionInfo)
        {
            CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildSubscribtion.SubscriptionCallbackParameters p = new CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildSubscribtion.SubscriptionCallbackParameters(transactionInfo);

            CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildSubscribtion.SubscriptionCallback.AsyncExecute(p, _Logger, _InteractionController.IncomingSignalConnector);
        }

        #endregion

        /// <summary>
        /// FdtOperationFailedException from the event passes through unchanged. Any other exception
        /// is wrapped into one.
        /// </summary>
        private void UpdateDeviceTypeCheckState(DeviceTypeCheckResult result)
        {
            try
            {
                _LifetimeManager.OutgoingEventInvoker.Dtm.RaiseDeviceTypeCheckFinishedEvent(_ConfigurationManager.DtmSystemTag, result);
            }
            catch (FdtOperationFailedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, ex, "Unhandled exception during calling of IDtm.DeviceTypeCheckFinishedEvent call.");
            }
        }

        /// <summary>
        /// This is the handler that enable subscribes and disable unsubscribes. It turns the status
        /// change into a signal handled by ProcessDeviceStatusChangedEvent.
        /// </summary>
        private void OnDeviceStatusChanged(Guid dtmSystemTag, DeviceStatus newDeviceStatus)
        {
            CustomCodeSignal.CommonComponent.IOnlineOperation.DeviceStatusChangedParameters p = new CustomCodeSignal.CommonComponent.IOnlineOperation.DeviceStatusChangedParameters(dtmSystemTag, newDeviceStatus);

            CustomCodeSignal.CommonComponent.IOnlineOperation.DeviceStatusChanged.AsyncExecute(p, _Logger, _InteractionController.IncomingSignalConnector);
        }

        /// <summary>
        /// Register and unregister calls are expected to come in pairs, and the count is guarded by
        /// its own lock.
        /// </summary>
        private void RegisterScanRequest()
        {
            lock (_ActiveScanRequestCountSyncObject)
            {
                _ActiveScanRequestCount++;
            }
        }

        private void UnregisterScanRequest()
        {
            lock (_ActiveScanRequestCountSyncObject)
            {
                // Unregistering when the count is zero throws instead of letting the count go
                // negative.
                if (_ActiveScanRequestCount == 0)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "UnregisterScanRequest was called but no registered scan request was detected.");
                }

                _ActiveScanRequestCount--;
            }
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Releases the child connections first, then the parent connection, then the interaction
        /// controller.
        /// </summary>
        public void Release()
        {
            ReleaseChildConnections();
            _ParentConnection.Release();
            _InteractionController.Release();
        }

        /// <summary>
        /// The value is recomputed from the state machine's current state on each read, using the
        /// same conversion as the online state event.
        /// </summary>
        public OnlineState FdtOnlineState
        {
            get { return ConvertOnlineState(_OnlineStateMachine.CurrentState, _ParentConnection.GetDeviceTypeCheckResult() == DeviceTypeCheckResult.DeviceTypeCheckRejected); }
        }

        #endregion
    }
}
