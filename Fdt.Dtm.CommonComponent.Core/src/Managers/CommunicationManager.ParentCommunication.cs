/*
 * Handles the signals that reach this DTM's virtual parent communication channel, together with a
 * few online-operation signals, as one part of the communication manager. Each handler casts the
 * incoming ISignal to its typed form. It then forwards the work either to the device model through
 * custom-code signals or to the original parent channel proxies through FDT signals, and stores
 * the result on the incoming signal. Handlers branch on the device type category read from the
 * configuration manager. Communication DTMs get their own connect and disconnect paths and are
 * refused for communication, scan and subscription requests, while other categories go through the
 * ...ForDeviceDtm wrappers. Those wrappers pass instance fields into static helpers. Asynchronous
 * work runs through the signal processor's StartNestedAsyncSignal, which is given an optional
 * pre-step, a begin call, an end call and handler lambdas. Shared state touched here includes
 * _OnlineOperationActive and _ParentConnection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.ParentCommunicationChannel;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel;
using static Fdt.Dtm.CommonComponent.Core.Signals.InternalSignal.CommonComponent.CommunicationManager;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Exceptions;

using FdtSignal = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    internal sealed partial class CommunicationManager: ISignalConnector
    {
        /// <summary>
        /// Forwards a read-device-status request to the device model as a nested asynchronous
        /// signal, so the incoming Begin signal completes only when the device model's End call has
        /// produced a status.
        /// </summary>
        private void ProcessBeginReadDeviceStatus(ISignal processingSignal)
        {
            var deviceStatusSignal = FdtSignal.Dtm.IOnlineOperation.BeginReadDeviceStatus.Cast(processingSignal);

            // The flag is raised before the nested call starts, so it is already true while the
            // device model works. The lambda passed near the end of the argument list sets it back
            // to false.
            _OnlineOperationActive = true;
            _SignalProcessor.StartNestedAsyncSignal(
                CustomCodeSignal.DeviceModel.IOnlineOperation.BeginReadDeviceStatus,
                deviceStatusSignal,
                _Logger,
                _InteractionController,
                null,
                (progressCallback, asyncCallback) => _LifetimeManager.DeviceModel.OnlineOperations.BeginReadDeviceStatus(progressCallback, asyncCallback, null),
                asyncResult =>
                {
                    // A null status from the device model becomes an operation-failed exception,
                    // so the incoming signal only ever receives a non-null DeviceStatus as its
                    // result.
                    DeviceStatus deviceStatus = _LifetimeManager.DeviceModel.OnlineOperations.EndReadDeviceStatus(asyncResult);
                    if (deviceStatus == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The device status which was returned by the device model is null.");
                    }

                    deviceStatusSignal.SetExecutionResult(deviceStatus);
                },
                null,
                () => _OnlineOperationActive = false,
                false);
        }

        /// <summary>
        /// Runs synchronously: the device model's SupportedTransfers property is read inside the
        /// custom-code signal wrapper, which uses the interaction controller's outgoing connector,
        /// and the value is stored as the result.
        /// </summary>
        private void ProcessGetSupportedTransfers(ISignal processingSignal)
        {
            var supportedTransferSignal = FdtSignal.Dtm.IOnlineOperation.SupportedTransfers.Get.Cast(processingSignal);

            SupportedTransfer supportedTransfers =
                CustomCodeSignal.DeviceModel.IOnlineOperation.SupportedTransfers.Get.Execute(() => _LifetimeManager.DeviceModel.OnlineOperations.SupportedTransfers, _Logger, _InteractionController.OutgoingSignalConnector);

            supportedTransferSignal.SetExecutionResult(supportedTransfers);
        }

        /// <summary>
        /// Relays a device-status change reported by the device model outward as the FDT
        /// DeviceStatusChanged event, passing the DTM system tag and new status through unchanged.
        /// </summary>
        private void ProcessDeviceStatusChangedEvent(ISignal processingSignal)
        {
            var deviceStatusChangedSignal = CustomCodeSignal.CommonComponent.IOnlineOperation.DeviceStatusChanged.Cast(processingSignal);

            // Both parameters are read into locals, which the event-raising lambda below captures.
            Guid tag = deviceStatusChangedSignal.Parameters.DtmSystemTag;
            DeviceStatus newDeviceStatus = deviceStatusChangedSignal.Parameters.NewDeviceStatus;

            FdtSignal.Dtm.IOnlineOperation.DeviceStatusChanged.Execute(
                () => this.OutgoingEventInvoker.OnlineOperation.RaiseDeviceStatusChangedEvent(tag, newDeviceStatus),
                _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector);
            // The void result is set only after Execute returns, so an exception from raising the
            // event leaves this signal without a result here.
            deviceStatusChangedSignal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Chooses the connect path from the device type category. Communication gets its own path
        /// and the five listed categories share the device path. Any other value throws
        /// NotImplementedException instead of connecting.
        /// </summary>
        private void ProcessParentBeginConnect(ISignal processingSignal)
        {
            switch (_ConfigurationManager.GetDeviceTypeCategory())
            {
                case DtmCategory.Communication:
                    this.ProcessParentBeginConnectForCommunicationDtm(processingSignal);
                    break;

                case DtmCategory.Device:
                case DtmCategory.Gateway:
                case DtmCategory.PrimaryToSecondaryLink:
                case DtmCategory.PrimaryToNetworkLink:
                case DtmCategory.Generic:
                    this.ProcessParentBeginConnectForDeviceDtm(processingSignal);
                    break;

                default:
                    throw new NotImplementedException("Unknown device type category");
            }
        }

        /// <summary>
        /// Cancels the nested connect started by CancellingSignal. The signal processor supplies
        /// that operation's async result, which is forwarded to CancelConnect on the original
        /// parent communication proxy.
        /// </summary>
        private void ProcessParentCancelConnect(ISignal processingSignal)
        {
            var cancelConnectSignal = IParentCommunication.CancelConnect.Cast(processingSignal);
            _SignalProcessor.CancelNestedOperation(
                cancelConnectSignal.Parameters.CancellingSignal,
                asyncResult => FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ICommunication.CancelConnect.Execute(
                    () => _OriginalParentChannelCommunicationProxy.CancelConnect(asyncResult),
                    _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector));

            // The void result is set once CancelNestedOperation has returned; it says nothing
            // about whether the pending connect actually stopped.
            cancelConnectSignal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Completes the incoming End connect with a void result first. For Communication DTMs it
        /// then queues a SetDeviceTypeCheckResult signal.
        /// </summary>
        private void ProcessParentEndConnect(ISignal processingSignal)
        {
            var beginConnectSignal = IParentCommunication.Connect.End.Cast(processingSignal);

            beginConnectSignal.SetExecutionResult(VoidSignalResult.Value);

            if (_ConfigurationManager.GetDeviceTypeCategory() == DtmCategory.Communication)
            {
                // Perform the ParentCommDtm-specific operations which need to be performed
                // after an outgoing connection has been established. Since this is not
                // 'mandatory handling', it should be performed after the incoming
                // 'End' signal has been processed.
                var setDeviceTypeCheckResultParameters = new IParentCommunication.SetCommDtmDeviceTypeCheckResultParameters();
                // The default-constructed SetCommDtmDeviceTypeCheckResultParameters is the exact
                // type ProcessSetDeviceTypeCheckResult requires from Communication DTMs. It is
                // handed to the incoming signal connector through AsyncExecute rather than
                // processed inline here.
                SignalExecutionExtension.AsyncExecute(
                    IParentCommunication.SetDeviceTypeCheckResult,
                    setDeviceTypeCheckResultParameters,
                    _Logger, _InteractionController.IncomingSignalConnector);
            }
        }

        /// <summary>
        /// Raises the outgoing OnlineStateChanged event, bracketed by Begin/EndProcessSignal on the
        /// signal's identifier. Failures of the event are logged and swallowed, so EndProcessSignal
        /// is still reached after them.
        /// </summary>
        private void ProcessRaiseOnlineStateChangedEvent(ISignal processingSignal)
        {
            var onlineStateChangedSignal = InternalSignal.CommonComponent.CommunicationManager.RaiseOnlineStateChangedEvent.Cast(processingSignal);
            // The result is set before processing is marked as begun, so the incoming signal
            // completes even if raising the event fails.
            onlineStateChangedSignal.SetExecutionResult(VoidSignalResult.Value);
            _SignalProcessor.BeginProcessSignal(onlineStateChangedSignal.Identifier);

            // The filter uses DtmOnlineState while the event carries OnlineState. In the
            // CommunicationNotAllowed state no event is raised at all.
            if (onlineStateChangedSignal.Parameters.DtmOnlineState != DtmOnlineState.CommunicationNotAllowed)
            {
                try
                {
                    // The event carries the DTM system tag from the configuration manager plus the
                    // online state and communication error from the signal's parameters.
                    FdtSignal.Dtm.IDtm.OnlineStateChanged.Execute(
                        () => OutgoingEventInvoker.Dtm.RaiseOnlineStateChangedEvent(
                            _ConfigurationManager.DtmSystemTag,
                            onlineStateChangedSignal.Parameters.OnlineState,
                            onlineStateChangedSignal.Parameters.CommunicationError),
                        _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector);
                }
                catch (Exception exception)
                {
                    // Only logged: an error from the event does not reach the caller of this
                    // signal.
                    this._Logger.LogError(this, exception, "CommunicationManager.ProcessRaiseOnlineStateChangedEvent failed to execute the FdtSignal.Dtm.IDtm.OnlineStateChanged signal.");
                }
            }

            _SignalProcessor.EndProcessSignal(onlineStateChangedSignal.Identifier);
        }

        /// <summary>
        /// Validates, then records the device type check result on the parent connection and raises
        /// DeviceTypeCheckFinished. Each guard throws before any state is changed.
        /// </summary>
        private void ProcessSetDeviceTypeCheckResult(ISignal processingSignal)
        {
            var setDeviceTypeCheckResultSignal = IParentCommunication.SetDeviceTypeCheckResult.Cast(processingSignal);

            DeviceTypeCheckResult deviceTypeCheckResult = setDeviceTypeCheckResultSignal.Parameters.DeviceTypeCheckResult;

            // For Communication DTMs only the SetCommDtmDeviceTypeCheckResultParameters type,
            // which ProcessParentEndConnect creates, is accepted. Other categories may pass any
            // parameter type.
            if (_ConfigurationManager.GetDeviceTypeCategory() == DtmCategory.Communication
                && !(setDeviceTypeCheckResultSignal.Parameters is IParentCommunication.SetCommDtmDeviceTypeCheckResultParameters))
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "Setting of device type check result is not supported for Communication DTMs.");
            }

            // Only the first parent connection is checked; if it has been aborted the call fails
            // with a connection-aborted exception and nothing is stored.
            if (_ParentConnection.GetFirstParentConnection().IsAborted)
            {
                throw ExceptionFactory.FdtConnectionAbortedException(this, _Logger, "The connection was aborted.");
            }

            // The result is stored on the parent connection before the outgoing
            // DeviceTypeCheckFinished signal runs.
            _ParentConnection.SetDeviceTypeCheckResult(deviceTypeCheckResult);

            // The try/finally guarantees EndProcessSignal is called even when the outgoing signal
            // throws. In that case the void result is never set and the exception propagates.
            _SignalProcessor.BeginProcessSignal(setDeviceTypeCheckResultSignal.Identifier);
            try
            {
                FdtSignal.Dtm.IDtm.DeviceTypeCheckFinished.Execute(
                    () => this.UpdateDeviceTypeCheckState(deviceTypeCheckResult),
                    _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector);
                // Reached only after UpdateDeviceTypeCheckState has run inside the outgoing signal
                // without throwing.
                setDeviceTypeCheckResultSignal.SetExecutionResult(VoidSignalResult.Value);
            }
            finally
            {
                _SignalProcessor.EndProcessSignal(setDeviceTypeCheckResultSignal.Identifier);
            }
        }

        /// <summary>
        /// Unlike connect, this dispatch has no unknown-category case: every category other than
        /// Communication takes the device path.
        /// </summary>
        private void ProcessParentBeginDisconnect(ISignal processingSignal)
        {
            if (_ConfigurationManager.GetDeviceTypeCategory() == DtmCategory.Communication)
            {
                this.ProcessParentBeginDisconnectForCommunicationDtm(processingSignal);
            }
            else
            {
                this.ProcessParentBeginDisconnectForDeviceDtm(processingSignal);
            }
        }

        /// <summary>
        /// Completing the End disconnect only needs a void result; the disconnect work itself is
        /// driven from the Begin path.
        /// </summary>
        private void ProcessParentEndDisconnect(ISignal processingSignal)
        {
            var beginDisconnectSignal = IParentCommunication.Disconnect.End.Cast(processingSignal);

            beginDisconnectSignal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Communication DTMs are rejected with InvalidOperationException before any signal
        /// processing starts. Every other category is delegated to the device path.
        /// </summary>
        private void ProcessParentBeginCommunicationRequest(ISignal processingSignal)
        {
            // We have to distinguish Communication DTMs from other kind of Dtms
            if (_ConfigurationManager.GetDeviceTypeCategory() == DtmCategory.Communication)
            {
                // If this is executed it is a failure because a Communication DTM must not use
                // the functionality defined in its virtual ICommunication/IScanning/ISubscription channel.
                const string message = "Communication DTMs must not call BeginCommunicationRequest on their virtual ParentCommunicationChannel.";
                throw ExceptionFactory.InvalidOperationException(message);
            }

            // Reached only for non-Communication categories.
            this.ProcessParentBeginCommunicationRequestForDeviceDtm(processingSignal);
        }

        /// <summary>
        /// Same category guard as BeginCommunicationRequest, applied to its cancellation.
        /// </summary>
        private void ProcessParentCancelCommunicationRequest(ISignal processingSignal)
        {
            // We have to distinguish Communication DTMs from other kind of Dtms
            if (_ConfigurationManager.GetDeviceTypeCategory() == DtmCategory.Communication)
            {
                // If this is executed it is a failure because a Communication DTM must not use
                // the functionality defined in its virtual ICommunication/IScanning/ISubscription channel.
                const string message = "Communication DTMs must not call CancelCommunicationRequest on their virtual ParentCommunicationChannel.";
                throw ExceptionFactory.InvalidOperationException(message);
            }

            this.ProcessParentCancelCommunicationRequestForDeviceDtm(processingSignal);
        }

        /// <summary>
        /// Scan requests follow the same split: Communication DTMs throw, others delegate.
        /// </summary>
        private void ProcessParentBeginScanRequest(ISignal processingSignal)
        {
            // We have to distinguish Communication DTMs from other kind of Dtms
            if (_ConfigurationManager.GetDeviceTypeCategory() == DtmCategory.Communication)
            {
                // If this is executed it is a failure because a Communication DTM must not use
                // the functionality defined in its virtual ICommunication/IScanning/ISubscription channel.
                const string message = "Communication DTMs must not call BeginScanRequest on their virtual ParentCommunicationChannel.";
                throw ExceptionFactory.InvalidOperationException(message);
            }

            this.ProcessParentBeginScanRequestForDeviceDtm(processingSignal);
        }

        /// <summary>
        /// Guards the scan cancellation in the same way as the scan request.
        /// </summary>
        private void ProcessParentCancelScanRequest(ISignal processingSignal)
        {
            // We have to distinguish Communication DTMs from other kind of Dtms
            if (_ConfigurationManager.GetDeviceTypeCategory() == DtmCategory.Communication)
            {
                // If this is executed it is a failure because a Communication DTM must not use
                // the functionality defined in its virtual ICommunication/IScanning/ISubscription channel.
                const string message = "Communication DTMs must not call CancelScanRequest on their virtual ParentCommunicationChannel.";
                throw ExceptionFactory.InvalidOperationException(message);
            }

            this.ProcessParentCancelScanRequestForDeviceDtm(processingSignal);
        }

        /// <summary>
        /// Subscription initialization is refused for Communication DTMs and delegated otherwise.
        /// </summary>
        private void ProcessParentBeginSubscriptionInitialization(ISignal processingSignal)
        {
            // We have to distinguish Communication DTMs from other kind of Dtms
            if (_ConfigurationManager.GetDeviceTypeCategory() == DtmCategory.Communication)
            {
                // If this is executed it is a failure because a Communication DTM must not use
                // the functionality defined in its virtual ICommunication/IScanning/ISubscription channel.
                const string message = "Communication DTMs must not call BeginSubscriptionInitialization on their virtual ParentCommunicationChannel.";
                throw ExceptionFactory.InvalidOperationException(message);
            }

            this.ProcessParentBeginSubscriptionInitializationForDeviceDtm(processingSignal);
        }

        /// <summary>
        /// Subscription termination uses the same guard as subscription initialization.
        /// </summary>
        private void ProcessParentBeginSubscriptionTermination(ISignal processingSignal)
        {
            // We have to distinguish Communication DTMs from other kind of Dtms
            if (_ConfigurationManager.GetDeviceTypeCategory() == DtmCategory.Communication)
            {
                // If this is executed it is a failure because a Communication DTM must not use
                // the functionality defined in its virtual ICommunication/IScanning/ISubscription channel.
                const string message = "Communication DTMs must not call BeginSubscriptionTermination on their virtual ParentCommunicationChannel.";
                throw ExceptionFactory.InvalidOperationException(message);
            }

            this.ProcessParentBeginSubscriptionTerminationForDeviceDtm(processingSignal);
        }

        #region Processing of IParentCommunication signals for DeviceDtms

        /// <summary>
        /// Binds this instance's fields and callbacks to the static overload of the same name,
        /// which does the work. AddNewParentConnection and AbortCallbackFromParentCommunicationDtm
        /// are passed as delegates.
        /// </summary>
        private void ProcessParentBeginConnectForDeviceDtm(ISignal processingSignal)
        {
            ProcessParentBeginConnectForDeviceDtm(
                processingSignal,
                _SignalProcessor, this, _Logger,
                _LifetimeManager.ExecutionEngine,
                _ParentChannelSupportedProtocols,
                _ParentConnection,
                _ConfigurationManager.DtmSystemTag,
                AddNewParentConnection,
                AbortCallbackFromParentCommunicationDtm,
                _OriginalParentChannelCommunicationProxy);
        }

        /// <summary>
        /// Also passes ChildConnectionSyncObject and _ChildConnections, so the disconnect helper
        /// can reach the child connections under that lock object.
        /// </summary>
        private void ProcessParentBeginDisconnectForDeviceDtm(ISignal processingSignal)
        {
            ProcessParentBeginDisconnectForDeviceDtm(
                processingSignal,
                _SignalProcessor, this, _Logger,
                _LifetimeManager.ExecutionEngine,
                _ParentConnection,
                _OriginalParentChannelCommunicationProxy,
                ChildConnectionSyncObject, _ChildConnections);
        }

        /// <summary>
        /// The category is passed again even though the caller has already excluded Communication
        /// DTMs.
        /// </summary>
        private void ProcessParentBeginCommunicationRequestForDeviceDtm(ISignal processingSignal)
        {
            ProcessParentBeginCommunicationRequestForDeviceDtm(
                processingSignal,
                _ConfigurationManager.GetDeviceTypeCategory(),
                _SignalProcessor, _LifetimeManager.ExecutionEngine, this, _Logger,
                _ParentConnection,
                _OriginalParentChannelCommunicationProxy);
        }

        private void ProcessParentCancelCommunicationRequestForDeviceDtm(ISignal processingSignal)
        {
            ProcessParentCancelCommunicationRequestForDeviceDtm(
                processingSignal,
                _SignalProcessor,
                _Logger, _LifetimeManager.ExecutionEngine,
                _OriginalParentChannelCommunicationProxy);
        }

        /// <summary>
        /// Passes RegisterScanRequest and UnregisterScanRequest as delegates, so the static helper
        /// can track scan requests through this instance.
        /// </summary>
        private void ProcessParentBeginScanRequestForDeviceDtm(ISignal processingSignal)
        {
            ProcessParentBeginScanRequestForDeviceDtm(
                processingSignal,
                _SignalProcessor, this, _Logger, _LifetimeManager.ExecutionEngine,
                _OriginalParentChannelScanningProxy,
                this.RegisterScanRequest, this.UnregisterScanRequest);
        }

        private void ProcessParentCancelScanRequestForDeviceDtm(ISignal processingSignal)
        {
            ProcessParentCancelScanRequestForDeviceDtm(
                processingSignal,
                _SignalProcessor, _Logger, _LifetimeManager.ExecutionEngine,
                _OriginalParentChannelScanningProxy);
        }

        /// <summary>
        /// SubscriptionCallbackFromParentCommunicationDtm is handed to the helper as the callback
        /// for subscription data coming from the parent.
        /// </summary>
        private void ProcessParentBeginSubscriptionInitializationForDeviceDtm(ISignal processingSignal)
        {
            ProcessParentBeginSubscriptionInitializationForDeviceDtm(
                processingSignal,
                _SignalProcessor, _ParentConnection, this, _Logger, _LifetimeManager.ExecutionEngine,
                _OriginalParentChannelSubscriptionProxy,
                SubscriptionCallbackFromParentCommunicationDtm);
        }

        private void ProcessParentBeginSubscriptionTerminationForDeviceDtm(ISignal processingSignal)
        {
            ProcessParentBeginSubscriptionTerminationForDeviceDtm(
                processingSignal,
                _SignalProcessor, _ParentConnection, this, _Logger, _LifetimeManager.ExecutionEngine,
                _OriginalParentChannelSubscriptionProxy);
        }

        /// <summary>
        /// Connects a non-Communication DTM through its parent channel. The pre-step validates the
        /// request and creates a new parent connection, and the begin call forwards the request to
        /// the original parent proxy. The end call checks the response and marks the connection as
        /// connected. The exception handler marks the connection failed and cleans up.
        /// </summary>
        internal static void ProcessParentBeginConnectForDeviceDtm(
            ISignal processingSignal,
            SignalProcessor signalProcessor,
            object logContext,
            DtmLogger logger,
            IInteractionController executionEngine,
            IEnumerable<BusCategory> supportedPrototocols,
            ParentDtmConnection parentConnection,
            Guid dtmSystemTag,
            Func<AbortCallback, DtmConnection> addNewParentConnectionFunc,
            AbortCallback AbortCallbackFromParentCommunicationDtmAction,
            ICommunication originalParentChannelCommunicationProxy)
        {
            var beginConnectSignal = IParentCommunication.Connect.Begin.Cast(processingSignal);
            // Declared outside the lambdas so the pre-step, the end call and the exception handler
            // share one connection. It stays null if validation throws before the connection is
            // created.
            DtmConnection connection = null;

            signalProcessor.StartNestedAsyncSignal(
                FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ICommunication.BeginConnect,
                beginConnectSignal,
                logger,
                executionEngine,
                () =>
                {
                    // Checks run in this order: a null request refuses the connect, a null abort
                    // callback fails the operation, and an unsupported protocol is a configuration
                    // error.
                    if (beginConnectSignal.Parameters.Request == null)
                    {
                        throw ExceptionFactory.FdtConnectRefusedException(logContext, logger, "The connectRequest parameter cannot be null for this DTM type.");
                    }
                    if (beginConnectSignal.Parameters.AbortCallback == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "The parameter AbortCallback cannot be null.");
                    }
                    // The request's ProtocolId must match at least one supported protocol. With an
                    // empty supported list, every request fails here.
                    if (!supportedPrototocols.Any(protocol => protocol.ProtocolId == beginConnectSignal.Parameters.Request.ProtocolId))
                    {
                        throw ExceptionFactory.FdtConfigurationErrorException(logContext, logger, "Invalid protocol Id was used for connectRequest parameter.");
                    }

                    // The existing parent connection is cleaned up before a new one is added, so a
                    // repeated connect does not build on stale state.
                    CleanupParentConnection(parentConnection);

                    // The caller's AbortCallback is stored with the new connection, while the
                    // proxy below receives AbortCallbackFromParentCommunicationDtmAction, so
                    // aborts from the parent arrive at this component first.
                    connection = addNewParentConnectionFunc(beginConnectSignal.Parameters.AbortCallback);
                    connection.BeginConnect();
                },
                (progressCallback, asyncCallback) => originalParentChannelCommunicationProxy.BeginConnect(
                    beginConnectSignal.Parameters.Request, AbortCallbackFromParentCommunicationDtmAction,
                    progressCallback, asyncCallback, null),
                asyncResult =>
                {
                    // The response must be non-null and carry a non-empty communication reference.
                    // For example, a response whose reference is Guid.Empty fails here and goes to
                    // the exception handler.
                    ConnectResponse nestedResponse = originalParentChannelCommunicationProxy.EndConnect(asyncResult);
                    if (nestedResponse == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "Invalid connect response was received from parent channel.");
                    }

                    if (nestedResponse.CommunicationReference == Guid.Empty)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "Invalid communication reference was found.");
                    }

                    // The connection is marked successful with the parent's reference before
                    // aborted state is cleared and before the response becomes the incoming
                    // signal's result.
                    connection.EndConnectSuccess(nestedResponse.CommunicationReference);
                    CleanupAbortedState(parentConnection);

                    beginConnectSignal.SetExecutionResult(nestedResponse);
                },
                (unhandledException) =>
                {
                    // Acts only on a non-null exception. If a connection exists, it is marked
                    // failed and the parent connection is cleaned up. The exception becomes the
                    // result in either case. For example, an unsupported protocol throws in the
                    // pre-step while connection is still null, so only the result is set.
                    if (unhandledException != null)
                    {
                        if (connection != null)
                        {
                            connection.EndConnectFailure();
                            CleanupParentConnection(parentConnection);
                        }

                        beginConnectSignal.SetExecutionResult(unhandledException);
                    }
                },
                null,
                false);
        }
        #endregion
    }
}
