/*
 * Routes subscription, scan-cancel, connect, disconnect, abort and subscription-callback signals
 * between a DTM and its parent and child communication channels. The static device-DTM handlers
 * receive all their state as arguments and forward work to the original parent channel proxy as
 * nested async signals, whose result is set later from the callback or finish actions. The
 * instance handlers for a communication DTM act on the shared _ParentConnection, _ChildConnections
 * and _SignalProcessor. Each handler first casts the incoming ISignal to its typed form, and most
 * validate parameters by throwing before any connection state changes. The instance handlers
 * bracket their work between BeginProcessSignal and EndProcessSignal on the signal identifier.
 */
using System;
using System.Linq;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.ParentCommunicationChannel;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.ChildCommunicationChannel;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.ICommunicationChannel.ChildChannel;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.ICommunicationChannel.ParentChannel;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Exceptions;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    internal sealed partial class CommunicationManager : ISignalConnector
    {
        /// <summary>
        /// The cancel signal gets its VoidSignalResult as soon as CancelNestedOperation returns, so
        /// its completion does not depend on when the parent proxy's CancelScanRequest is invoked.
        /// </summary>
        internal static void ProcessParentCancelScanRequestForDeviceDtm(ISignal processingSignal, SignalProcessor signalProcessor, DtmLogger logger, IInteractionController executionEngine, Fdt.Communication.IScanning originalParentChannelScanningProxy)
        {
            Signal<CancelSignalParameters, VoidSignalResult> signal = CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IScanning.CancelScanRequest.Cast(processingSignal);
            signalProcessor.CancelNestedOperation(signal.Parameters.CancellingSignal,
                                                  delegate(IAsyncResult asyncResult)
                                                      {
                                                          // The delegate receives the IAsyncResult of the
                                                          // operation being cancelled and hands it to the
                                                          // original parent scanning proxy, run as an outgoing
                                                          // FDT signal with the logger and the execution
                                                          // engine's outgoing connector.
                                                          FdtSignal.Dtm.ICommunicationChannel.ParentChannel.IScanning.CancelScanRequest.Execute(delegate
                                                                                                                                                    {
                                                                                                                                                        originalParentChannelScanningProxy.CancelScanRequest(asyncResult);
                                                                                                                                                    },
                                                                                                                                                logger, executionEngine.OutgoingSignalConnector);
                                                      });
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// The connection registers the caller's SubscriptionCallback, but the parent proxy is
        /// given subscriptionCallbackFromParentCommunicationDtm instead, so the two callbacks must
        /// not be mixed up when changing this method.
        /// </summary>
        internal static void ProcessParentBeginSubscriptionInitializationForDeviceDtm(ISignal processingSignal, SignalProcessor signalProcessor, ParentDtmConnection parentConnection, object logContext, DtmLogger logger, IInteractionController executionEngine, Fdt.Communication.ISubscription originalParentChannelSubscriptionProxy,
            SubscriptionCallback subscriptionCallbackFromParentCommunicationDtm)
        {
            // Contract and prerequisities check

            Signal<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionInitializationParameters, SubscribeResponse> signal =
                CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionInitialization.Cast(processingSignal);

            SubscribeRequest subscribeRequest = signal.Parameters.Request;
            SubscriptionCallback subscriptionCallback = signal.Parameters.SubscriptionCallback;

            // A null request is rejected before the connection lookup, because the lookup needs
            // the request's CommunicationReference.
            if (subscribeRequest == null)
                throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "SubscribeRequest is null.");
            DtmConnection connection = GetParentConnection(parentConnection, logContext, logger, subscribeRequest.CommunicationReference);
            // The callback is checked only after GetParentConnection, so an unknown
            // CommunicationReference is reported before a missing callback.
            if (subscriptionCallback == null)
                throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "SubscriptionCallback is null.");

            // Registration happens before the nested signal starts; if the nested signal finishes
            // with an exception, the finish action removes it again with UnregisterSubscription.
            connection.RegisterSubscription(subscriptionCallback);

            signalProcessor.StartNestedAsyncSignal<FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ISubscription, SubscribeResponse>(FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ISubscription.BeginSubscriptionInitialization,
                                                                                                                                        signal, logger, executionEngine,
                delegate // InitNestedAsyncSignalAction
                {
                    // This abort check runs in the init action of the nested signal, not during
                    // the validation above, so it sees the connection state at the time the nested
                    // signal starts.
                    if (connection.IsAborted)
                        throw ExceptionFactory.FdtConnectionAbortedException(logContext, logger, "The connection was aborted.");
                },
                 delegate(ProgressCallback<SubscribeResponse> progressCallback, AsyncCallback asyncCallback) // BeginNestedAsyncSignalAction
                 {
                     // Adapts the untyped progress callback that the proxy expects to the typed
                     // callback of the nested signal, copying PercentComplete and Message; for
                     // example, progress of 40 with message "Reading" is passed on as
                     // ProgressInfo<SubscribeResponse>(40) with the same message.
                     ProgressCallback newProgressCallback = delegate(ProgressInfo progressInfo, object progressState)
                     {
                         progressCallback(new ProgressInfo<SubscribeResponse>(progressInfo.PercentComplete) { Message = progressInfo.Message }, progressState);
                     };

                     // The trailing null is the async state object; the nested signal machinery
                     // supplies asyncCallback so that completion reaches the callback action
                     // below.
                     return originalParentChannelSubscriptionProxy.BeginSubscriptionInitialization(subscribeRequest, newProgressCallback,
                                                                                                   subscriptionCallbackFromParentCommunicationDtm, asyncCallback, null);
                 },
                 delegate(IAsyncResult asyncResult) // NestedSignalCallbackAction
                {
                    SubscribeResponse response = originalParentChannelSubscriptionProxy.EndSubscriptionInitialization(asyncResult);

                    // A null response or one for another connection throws here instead of setting
                    // a result.
                    if (response == null)
                        throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "The parent communication channel call to EndSubscriptionInitialization returned no SubscribeResponse.");
                    if (response.CommunicationReference != connection.CommunicationReference)
                        throw ExceptionFactory.FdtOperationFailedException("The parent communication channel call to EndSubscriptionInitialization returned a SubscribeResponse with an invalid CommunicationReference {0}.", response.CommunicationReference);

                    // A successful result is set here, which is why the finish action below only
                    // handles the failure case.
                    signal.SetExecutionResult(response);
                },
                 delegate(Exception unhandledException) // FinishNestedAsyncSignalAction
                 {
                     // A null exception means success; the subscription then stays registered on
                     // the connection.
                     if (unhandledException != null)
                     {
                         connection.UnregisterSubscription();

                         // The exception becomes the signal's result, so the caller sees the
                         // failure rather than a missing response.
                         signal.SetExecutionResult(unhandledException);
                     }
                 }
            );
        }

        /// <summary>
        /// Unlike initialization, this method takes no callbacks and registers nothing; it only
        /// removes the subscription once the parent confirms the termination.
        /// </summary>
        internal static void ProcessParentBeginSubscriptionTerminationForDeviceDtm(ISignal processingSignal, SignalProcessor signalProcessor, ParentDtmConnection parentConnection, object logContext, DtmLogger logger, IInteractionController executionEngine, Fdt.Communication.ISubscription originalParentChannelSubscriptionProxy)
        {
            // Contract and prerequisities check
            Signal<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionTerminationParameters, UnsubscribeResponse> signal =
                CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionTermination.Cast(processingSignal);

            UnsubscribeRequest unsubscribeRequest = signal.Parameters.Request;
           
            // A null request is rejected before the connection lookup, because the lookup needs
            // its CommunicationReference.
            if (unsubscribeRequest == null)
                throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "UnsubscribeRequest is null.");
            DtmConnection connection = GetParentConnection(parentConnection, logContext, logger, unsubscribeRequest.CommunicationReference);

            signalProcessor.StartNestedAsyncSignal<FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ISubscription, UnsubscribeResponse>(FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ISubscription.BeginSubscriptionTermination,
                                                                                                                                          signal, logger, executionEngine,
                delegate // InitNestedAsyncSignalAction
                {
                    // Both checks run when the nested signal starts, so an abort or a changed
                    // subscription between validation and start is still caught.
                    if (connection.IsAborted)
                        throw ExceptionFactory.FdtConnectionAbortedException(logContext, logger, "The connection was aborted.");

                    // The request's reference must match the subscription currently held by the
                    // connection; a stale or foreign reference fails before the parent proxy is
                    // called.
                    if (!connection.HasSubscriptionReference(unsubscribeRequest.CommunicationReference))
                        throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "The UnsubscribeRequest CommunicationReference {0} doesn't match the active subscription.", unsubscribeRequest.CommunicationReference);
                },
                 delegate(ProgressCallback<UnsubscribeResponse> progressCallback, AsyncCallback asyncCallback) // BeginNestedAsyncSignalAction
                 {
                     // Wraps the proxy's untyped progress into ProgressInfo<UnsubscribeResponse>,
                     // copying percent and message, in the same way as for subscription
                     // initialization.
                     ProgressCallback newProgressCallback = delegate(ProgressInfo progressInfo, object progressState)
                     {
                         progressCallback(new ProgressInfo<UnsubscribeResponse>(progressInfo.PercentComplete) { Message = progressInfo.Message }, progressState);
                     };

                     return originalParentChannelSubscriptionProxy.BeginSubscriptionTermination(unsubscribeRequest, newProgressCallback,
                                                                                                asyncCallback, null);
                 },
                delegate(IAsyncResult asyncResult) // NestedSignalCallbackAction
                {
                    // Ending the proxy call here can throw; in that case the code below does not
                    // run and the subscription stays registered.
                    UnsubscribeResponse response = originalParentChannelSubscriptionProxy.EndSubscriptionTermination(asyncResult);

                    if (response == null)
                        throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "The parent communication channel call to EndSubscriptionTermination returned no UnsubscribeResponse.");

                    if (response.CommunicationReference != connection.CommunicationReference)
                        throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "The parent communication channel call to EndSubscriptionTermination returned an invalid UnsubscribeResponse CommunicationReference {0}.", response.CommunicationReference);

                    // The subscription is removed only after a non-null response with the matching
                    // CommunicationReference, so a rejected response leaves it in place.
                    connection.UnregisterSubscription();

                    signal.SetExecutionResult(response);
                }
            );
        }

        /// <summary>
        /// For a communication DTM, connect completes synchronously inside this handler: the
        /// request must be null and at most one parent connection may exist at a time.
        /// </summary>
        private void ProcessParentBeginConnectForCommunicationDtm(ISignal processingSignal)
        {
            // Contract and prerequisities check
            Signal<IParentCommunication.BeginConnectParameters, ConnectResponse> signal = IParentCommunication.Connect.Begin.Cast(processingSignal);

            if (signal.Parameters.Request != null)
                throw ExceptionFactory.FdtConnectRefusedException(this, _Logger, "The connectRequest parameter shall be null for communication DTM.");

            // An established connection and a connect or disconnect still in progress are refused
            // with separate messages, so that the caller can tell the two cases apart.
            if (_ParentConnection.IsConnectionEstablished())
                throw ExceptionFactory.FdtConnectRefusedException(this, _Logger, "The parent channel is already connected. Multiple connections are not possible for Communication DTMs.");
            if(_ParentConnection.HasActiveParentConnections())
                throw ExceptionFactory.FdtConnectRefusedException(this, _Logger, "The parent channel is connecting or disconnecting. Multiple connections are not possible for Communication DTMs.");

            // Leftover parent connection state is cleared before the new connection is added, so
            // that the new connection is not added next to a stale one.
            CleanupParentConnection(_ParentConnection);

            // Null is passed because a communication DTM connects without a connect request.
            DtmConnection connection = AddNewParentConnection(null);

            // The order is fixed: begin the connect, open signal processing, set the null
            // ConnectResponse, finish the connect with a freshly generated Guid, clear the aborted
            // state, and only then end processing.
            connection.BeginConnect();

            _SignalProcessor.BeginProcessSignal(signal.Identifier);

            signal.SetExecutionResult((ConnectResponse)null);
            connection.EndConnectSuccess(Guid.NewGuid());

            CleanupAbortedState(_ParentConnection);

            _SignalProcessor.EndProcessSignal(signal.Identifier);
        }

        /// <summary>
        /// Disconnect is deferred: the connection stores the signal together with
        /// ExecuteParentBeginDisconnectForCommunicationDtm, and EndProcessSignal is called only
        /// when that method later runs.
        /// </summary>
        private void ProcessParentBeginDisconnectForCommunicationDtm(ISignal processingSignal)
        {
            // Contract and prerequisities check
            Signal<IParentCommunication.BeginDisconnectParameters, DisconnectResponse> signal = IParentCommunication.Disconnect.Begin.Cast(processingSignal);

            // As with connect, a communication DTM expects no request object; a non-null one fails
            // the disconnect.
            if (signal.Parameters.Request != null)
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The disconnetRequest parameter shall be null for communication DTM.");

            // GetFirstParentConnection is used because a communication DTM holds a single parent
            // connection.
            DtmConnection connection = GetFirstParentConnection(_ParentConnection);

            connection.BeginDisconnect(false);

            _SignalProcessor.BeginProcessSignal(signal.Identifier);

            // Processing for this signal is already open at this point, so the stored execute
            // method is responsible for closing it.
            connection.SetPendingDisconnect(signal, ExecuteParentBeginDisconnectForCommunicationDtm);
        }

        /// <summary>
        /// Runs the stored disconnect when the connection triggers it. Every outcome sets a result
        /// on the signal and ends the processing that was opened by the disconnect handler.
        /// </summary>
        private void ExecuteParentBeginDisconnectForCommunicationDtm(DtmConnection connection, ISignal processingSignal)
        {
            // Contract and prerequisities check
            Signal<IParentCommunication.BeginDisconnectParameters, DisconnectResponse> signal = IParentCommunication.Disconnect.Begin.Cast(processingSignal);

            try
            {
                // Throws while child connections are still active; the catch then reports that
                // exception and keeps the parent connection through EndDisconnectFailure.
                CheckActiveChildConnections(ChildConnectionSyncObject, _ChildConnections, this, _Logger);

                signal.SetExecutionResult((DisconnectResponse)null);
                connection.EndDisconnectSuccess();

                // Parent connection state is cleared only after a successful disconnect, which
                // lets a later connect pass its checks.
                CleanupParentConnection(_ParentConnection);
            }
            catch (Exception exception)
            {
                signal.SetExecutionResult(exception);
                connection.EndDisconnectFailure();
            }

            // This call sits outside the try block, so processing ends on both success and
            // failure.
            _SignalProcessor.EndProcessSignal(signal.Identifier);
        }

        /// <summary>
        /// Handles an abort coming from a child: the connection is marked aborted first, then the
        /// child's abort callback runs, then the child DTM is aborted and the parent connection is
        /// told about the change.
        /// </summary>
        private void ProcessChildAbortCallback(ISignal processingSignal)
        {
            // Contract and prerequisities check
            Signal<IChildCommunication.AbortCallbackParameters, VoidSignalResult> signal = IChildCommunication.AbortCallback.Cast(processingSignal);

            AbortMessage abortMessage = signal.Parameters.AbortMessage;
            if (abortMessage == null)
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The parameter AbortMessage cannot be null.");

            // Guid.Empty is not accepted as a reference, so the lookup below is never attempted
            // with it.
            if (abortMessage.CommunicationReference == Guid.Empty)
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The parameter AbortMessage contains invalid CommunicationReference.");

            abortMessage.Verify();

            // The connection is aborted before BeginProcessSignal and before the callback, so
            // other operations on it see the abort while the callback is still running.
            DtmConnection connection = GetChildConnection(abortMessage.CommunicationReference);
            connection.AbortConnection();

            _SignalProcessor.BeginProcessSignal(signal.Identifier);

            try
            {
                FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.AbortCallback.Execute(delegate
                {
                    // Any exception from the child's callback is wrapped as FdtOperationFailed
                    // with the original exception attached, so the outer catch always receives the
                    // same exception type.
                    try
                    {
                        connection.PerformAbortCallback(abortMessage);
                    }
                    catch (Exception ex)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, _Logger, ex, "Unhandled exception during calling of the Abort callback to child DTM.");
                    }
                },
                _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector, null);

                signal.SetExecutionResult(VoidSignalResult.Value);
            }
            catch (Exception exception)
            {
                // The failure is stored as the result and not rethrown, so AbortChildDtm and
                // ConnectionChanged still run even when the callback fails.
                signal.SetExecutionResult(exception);
            }

            // Cleanup happens after the result is set and before processing ends, so the abort
            // result is available before the connection change is published.
            AbortChildDtm(connection);
            _ParentConnection.ConnectionChanged(connection);

            _SignalProcessor.EndProcessSignal(signal.Identifier);
        }

        /// <summary>
        /// Relays a parent's transaction data to the child that owns the referenced connection;
        /// unlike the abort handler, it leaves the connection state unchanged.
        /// </summary>
        private void ProcessChildSubscriptionCallback(ISignal processingSignal)
        {
            // Contract and prerequisities check
            Signal<IChildSubscribtion.SubscriptionCallbackParameters, VoidSignalResult> signal = IChildSubscribtion.SubscriptionCallback.Cast(processingSignal);

            TransactionResponse transactionResponse = signal.Parameters.TranscationInfo;
            if (transactionResponse == null)
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The parameter TranscationInfo cannot be null.");

            // Guid.Empty is rejected before Verify and before the connection lookup.
            if (transactionResponse.CommunicationReference == Guid.Empty)
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The parameter TranscationInfo contains invalid CommunicationReference.");

            transactionResponse.Verify();

            // The connection is looked up before BeginProcessSignal, so an unknown reference
            // throws before processing is opened.
            DtmConnection connection = GetChildConnection(transactionResponse.CommunicationReference);

            _SignalProcessor.BeginProcessSignal(signal.Identifier);

            try
            {
                FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ISubscription.SubscriptionCallback.Execute(delegate
                {
                    try
                    {
                        // Exceptions from the child's callback are wrapped as FdtOperationFailed
                        // and then stored as the signal's result by the outer catch.
                        connection.PerformSubscriptionCallback(transactionResponse);
                    }
                    catch (Exception ex)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, _Logger, ex, "Unhandled exception during calling of the SubscriptionCallback to child DTM.");
                    }
                },
                _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector, null);
                signal.SetExecutionResult(VoidSignalResult.Value);
            }
            catch (Exception exception)
            {
                signal.SetExecutionResult(exception);
            }

            // Processing ends after the try block, so it ends whether the callback succeeded or
            // failed.
            _SignalProcessor.EndProcessSignal(signal.Identifier);
        }
    }
}
