/*
 * Handles incoming signals for child-channel subscription setup and teardown, parent-channel abort
 * and subscription callbacks, hardware scans, and device read and write operations. Each handler
 * casts the generic ISignal to its typed form and forwards the work to the device model through
 * _LifetimeManager. Asynchronous operations go through _SignalProcessor.StartNestedAsyncSignal,
 * with separate lambdas for up-front checks, the device model's Begin call, handling its End
 * result, and optional cleanup. Cancels go through CancelNestedOperation, which is given the
 * signal being cancelled. The scan, read and write handlers set the shared _OnlineOperationActive
 * flag and clear it in their after actions, and the two parent callback handlers are static so
 * they need no manager instance.
 */
using System;
using System.Linq;
using Fdt;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.ParentCommunicationChannel;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.ChildCommunicationChannel;
using Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    internal sealed partial class CommunicationManager : ISignalConnector
    {
        /// <summary>
        /// Starts a subscription for a child DTM on a child channel. The caller's callback is
        /// stored on the child connection, while the device model is given
        /// SubscriptionCallbackFromChildChannelDtm instead.
        /// </summary>
        private void ProcessChildBeginSubscriptionInitialization(ISignal processingSignal)
        {
            // The parameters are copied into locals so that every lambda handed to the nested
            // signal captures the same values.
            var signal = Signals.FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ISubscription.BeginSubscriptionInitialization.Cast(processingSignal);
            var channelId = signal.Parameters.ChannelId;
            var subscribeRequest = signal.Parameters.Request;
            var subscriptionCallback = signal.Parameters.SubscriptionCallback;

            // Only a null request is rejected before the nested signal is started, because its
            // CommunicationReference is needed for the lookup below. The remaining parameter
            // checks live in the init action.
            if (subscribeRequest == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "SubscriptionRequest is null.");
            }

            // Throws FdtOperationFailedException when no connected child uses this reference, so
            // an unknown reference fails before anything is registered.
            var childConnection = GetChildConnection(subscribeRequest.CommunicationReference);
            // Registration comes before the init checks, so a failure in any later stage leaves a
            // registered callback behind. The finish action removes it again.
            childConnection.RegisterSubscription(subscriptionCallback);

            _SignalProcessor.StartNestedAsyncSignal<IChildSubscribtion>(
                signalType: IChildSubscribtion.BeginSubscriptionInitialization,
                parentSignal: signal,
                logger: _Logger,
                interactionController: _InteractionController,
                initNestedAsyncSignalAction: () =>
                {
                    // An empty channelId is rejected the same way as a null one.
                    if (string.IsNullOrEmpty(channelId))
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "channelId is null or empty.");
                    }

                    if (subscriptionCallback == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "SubscriptionCallback is null.");
                    }

                    // The connection found by reference must sit on the channel named in the
                    // signal. For example, a reference of a connection on channel "A" sent
                    // together with channelId "B" is rejected here.
                    if (childConnection.ChannelId != channelId)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(
                            this, _Logger, "The SubscriptionRequest CommunicationReference doesn't belong to channel {0}.", channelId);
                    }

                    // An aborted connection is reported with the dedicated aborted exception
                    // rather than a generic operation failure.
                    if (childConnection.IsAborted)
                    {
                        throw ExceptionFactory.FdtConnectionAbortedException(this, _Logger, "The connection was aborted.");
                    }
                },
                beginNestedAsyncSignalAction: (progressCallback, asyncCallback) =>
                {
                    // The device model receives the manager's own callback, not the caller's
                    // subscriptionCallback. No async state is passed.
                    return _LifetimeManager.DeviceModel.ChildCommunicationChannel.Subscription.BeginSubscriptionInitialization(
                        channelId,
                        subscribeRequest,
                        progress: progressCallback,
                        subscriptionCallback: SubscriptionCallbackFromChildChannelDtm,
                        callback: asyncCallback,
                        asyncState: null);
                },
                nestedSignalCallbackAction: (asyncResult) =>
                {
                    // The response must exist and must carry the child connection's own reference.
                    // Otherwise the subscription would be confirmed for a different connection.
                    var subscribeResponse = _LifetimeManager.DeviceModel.ChildCommunicationChannel.Subscription.EndSubscriptionInitialization(asyncResult);
                    if (subscribeResponse == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(
                                  "The device model call to EndSubscriptionInitialization returned no SubscribeResponse.");
                    }

                    if (subscribeResponse.CommunicationReference != childConnection.CommunicationReference)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(
                                  "The device model call to EndSubscriptionInitialization returned a SubscribeResponse with an invalid CommunicationReference.");
                    }

                    signal.SetExecutionResult(subscribeResponse);
                },
                finishNestedAsyncSignalAction: (unhandledException) =>
                {
                    // A non-null exception means some stage failed: the callback registered above
                    // is removed, and the exception becomes the signal's result. On success this
                    // action does nothing, and the result set in the callback action stands.
                    if (unhandledException != null)
                    {
                        childConnection.UnregisterSubscription();
                        signal.SetExecutionResult(unhandledException);
                    }
                });
        }

        /// <summary>
        /// Ends a child subscription. Nothing is registered up front, so there is no finish action;
        /// the subscription is unregistered only once the device model's response passes its
        /// checks.
        /// </summary>
        private void ProcessChildBeginSubscriptionTermination(ISignal processingSignal)
        {
            var signal = Signals.FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ISubscription.BeginSubscriptionTermination.Cast(processingSignal);
            var channelId = signal.Parameters.ChannelId;
            var unsubscribeRequest = signal.Parameters.Request;

            if (unsubscribeRequest == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "UnsubscribeRequest is null.");
            }

            // Same lookup as for initialization: it throws for a reference that no connected child
            // uses.
            var childConnection = GetChildConnection(unsubscribeRequest.CommunicationReference);

            _SignalProcessor.StartNestedAsyncSignal<IChildSubscribtion>(
                signalType: IChildSubscribtion.BeginSubscriptionTermination,
                parentSignal: signal,
                logger: _Logger,
                interactionController: _InteractionController,
                initNestedAsyncSignalAction: () =>
                {
                    if (string.IsNullOrEmpty(channelId))
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "channelId is null or empty.");
                    }

                    // The reference must belong to the channel named in the signal, as in the
                    // initialization checks.
                    if (childConnection.ChannelId != channelId)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(
                            this, _Logger, "The UnsubscribeRequest CommunicationReference {0} doesn't belong to channel {1}.", unsubscribeRequest.CommunicationReference, channelId);
                    }

                    if (childConnection.IsAborted)
                    {
                        throw ExceptionFactory.FdtConnectionAbortedException(this, _Logger, "The connection was aborted.");
                    }

                    // Rejects a reference that the connection does not hold as its subscription. A
                    // request therefore cannot end a subscription that was never started on this
                    // connection.
                    if (!childConnection.HasSubscriptionReference(unsubscribeRequest.CommunicationReference))
                    {
                        throw ExceptionFactory.FdtOperationFailedException(
                            this, _Logger, "The UnsubscribeRequest CommunicationReference {0} doesn't match the active subscription.", unsubscribeRequest.CommunicationReference);
                    }
                },
                beginNestedAsyncSignalAction: (progressCallback, asyncCallback) =>
                {
                    // Unlike initialization, termination passes no subscription callback to the
                    // device model.
                    return _LifetimeManager.DeviceModel.ChildCommunicationChannel.Subscription.BeginSubscriptionTermination(
                        channelId,
                        unsubscribeRequest,
                        progress: progressCallback,
                        callback: asyncCallback,
                        asyncState: null);
                },
                nestedSignalCallbackAction: (asyncResult) =>
                {
                    var unsubscribeResponse = _LifetimeManager.DeviceModel.ChildCommunicationChannel.Subscription.EndSubscriptionTermination(asyncResult);
                    if (unsubscribeResponse == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(
                                  "The device model call to EndSubscriptionTermination returned no UnsubscribeResponse.");
                    }

                    // The response must echo the child connection's reference; a mismatch is
                    // reported together with the returned reference.
                    if (unsubscribeResponse.CommunicationReference != childConnection.CommunicationReference)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(
                                  "The device model call to EndSubscriptionTermination returned an invalid UnsubscribeResponse CommunicationReference {0}.",
                                  unsubscribeResponse.CommunicationReference);
                    }

                    // Unregistration follows both response checks. A null or mismatched response
                    // therefore leaves the subscription registered.
                    childConnection.UnregisterSubscription();
                    signal.SetExecutionResult(unsubscribeResponse);
                });
        }

        /// <summary>
        /// This instance wrapper, and the subscription one below, pass the manager's own processor,
        /// controller, parent connection and logger into the static implementation.
        /// </summary>
        private void ProcessParentAbortCallback(ISignal processingSignal)
        {
            ProcessParentAbortCallback(
                processingSignal,
                _SignalProcessor,
                _InteractionController,
                _ParentConnection,
                this,
                _Logger);
        }

        private void ProcessParentSubscriptionCallback(ISignal processingSignal)
        {
            ProcessParentSubscriptionCallback(
                processingSignal,
                _SignalProcessor,
                _InteractionController,
                _ParentConnection,
                this,
                _Logger);
        }

        /// <summary>
        /// Provides static implementation of the processing of ParentChannel.AbortCallback signal.
        /// </summary>
        /// <param name="processingSignal">Signal enabling access to correct overload of IParentCommunication.AbortCallback method.</param>
        /// <param name="parentConnection">Access to actual parent connection.</param>
        /// <param name="signalProcessor">Access to the signal processing controller.</param>
        /// <param name="interactionController">Access to the interaction controller.</param>
        /// <param name="logContext">Information about logging context.</param>
        /// <param name="logger">Logger.</param>
        /// <exception cref="FdtInvalidValueException">If the AbortMessage is null or its CommunicationReference is Guid.Empty.</exception>
        internal static void ProcessParentAbortCallback(
            ISignal processingSignal,
            SignalProcessor signalProcessor,
            InteractionController<DtmOnlineState> interactionController,
            ParentDtmConnection parentConnection,
            object logContext,
            DtmLogger logger)
        {
            // The checks below run in a fixed order: null message, empty reference, connection
            // lookup, then Verify. Any exception from them propagates to the caller, because
            // BeginProcessSignal has not been called yet.
            var signal = Signals.FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ICommunication.AbortCallback.Cast(processingSignal);
            var abortMessage = signal.Parameters.AbortMessage;

            if (abortMessage == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(logContext, logger, "The parameter AbortMessage cannot be null.");
            }

            // Guid.Empty counts as no reference and is rejected as an invalid value before any
            // lookup.
            if (abortMessage.CommunicationReference == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidValueException(logContext, logger, "The parameter AbortMessage contains invalid CommunicationReference.");
            }

            // Throws FdtOperationFailedException when the parent connection holds no connection
            // with this reference.
            var parentConnectionU = GetParentConnection(parentConnection, logContext, logger, abortMessage.CommunicationReference);

            // signal verification may throw
            signal.Parameters.AbortMessage.Verify();

            // The connection is aborted before the callback runs. A later failure of the callback
            // does not undo this.
            parentConnection.AbortParentConnection(parentConnectionU);

            // start callback execution
            signalProcessor.BeginProcessSignal(signal.Identifier);
            // From here on, every exception, including a wrapped callback failure, is stored as
            // the signal result instead of being thrown. EndProcessSignal below is therefore
            // reached in both outcomes.
            try
            {
                Signals.CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.AbortCallback.Execute(
                    () =>
                    {
                        try
                        {
                            parentConnectionU.PerformAbortCallback(signal.Parameters.AbortMessage);
                        }
                        catch (Exception e)
                        {
                            // Any exception from the callback is wrapped, so the stored result is
                            // an FdtOperationFailedException whose inner exception is the
                            // original.
                            throw ExceptionFactory.FdtOperationFailedException(
                                logContext, logger, e, "Unhandled exception during of execution of the ParentChannel.AbortCallback.");
                        }
                    },
                    logger: logger,
                    signalConnector: interactionController.OutgoingSignalConnector,
                    roleContainer: null,
                    logCallScope: true);

                signal.SetExecutionResult(VoidSignalResult.Value);
            }
            catch (Exception e)
            {
                signal.SetExecutionResult(e);
            }
            // Closes the processing opened by BeginProcessSignal for the same signal identifier.
            signalProcessor.EndProcessSignal(signal.Identifier);
        }

        /// <summary>
        /// Provides static implementation of the processing of ParentChannel.SubscriptionCallback signal.
        /// </summary>
        /// <param name="processingSignal">Signal enabling access to correct overload of ISubscription.SubscriptionCallback method.</param>
        /// <param name="parentConnection">Access to actual parent connection.</param>
        /// <param name="signalProcessor">Access to the signal processing controller.</param>
        /// <param name="interactionController">Access to the interaction controller.</param>
        /// <param name="logContext">Information about logging context.</param>
        /// <param name="logger">Logger.</param>
        /// <exception cref="FdtInvalidValueException">If the TranscationInfo is null or its CommunicationReference is Guid.Empty.</exception>
        internal static void ProcessParentSubscriptionCallback(
            ISignal processingSignal,
            SignalProcessor signalProcessor,
            InteractionController<DtmOnlineState> interactionController,
            ParentDtmConnection parentConnection,
            object logContext,
            DtmLogger logger)
        {
            // Follows the same steps as the abort handler: null check, empty-reference check,
            // lookup, Verify, then the guarded callback. It differs in that no connection is
            // aborted before the callback.
            var signal = Signals.FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ISubscription.SubscriptionCallback.Cast(processingSignal);
            var transcationInfo = signal.Parameters.TranscationInfo;

            if (transcationInfo == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(logContext, logger, "The parameter TranscationInfo cannot be null.");
            }

            if (transcationInfo.CommunicationReference == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidValueException(logContext, logger, "The parameter TranscationInfo contains invalid CommunicationReference.");
            }

            // Throws FdtOperationFailedException for a reference that no parent connection holds.
            // Like the checks before it, this happens outside the try block.
            var parentConnectionU = GetParentConnection(parentConnection, logContext, logger, transcationInfo.CommunicationReference);

            // signal verification may throw
            signal.Parameters.TranscationInfo.Verify();

            // start callback execution
            signalProcessor.BeginProcessSignal(signal.Identifier);
            // Exceptions raised from here on are stored as the signal result, so EndProcessSignal
            // always follows.
            try
            {
                Signals.CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.SubscriptionCallback.Execute(
                    () =>
                    {
                        try
                        {
                            parentConnectionU.PerformSubscriptionCallback(transcationInfo);
                        }
                        catch (Exception e)
                        {
                            throw ExceptionFactory.FdtOperationFailedException(
                                logContext, logger, e, "Unhandled exception during of execution of the ParentChannel.SubscriptionCallback.");
                        }
                    },
                    logger: logger,
                    signalConnector: interactionController.OutgoingSignalConnector,
                    roleContainer: null,
                    logCallScope: true);

                signal.SetExecutionResult(VoidSignalResult.Value);
            }
            catch (Exception e)
            {
                signal.SetExecutionResult(e);
            }
            signalProcessor.EndProcessSignal(signal.Identifier);
        }

        /// <summary>
        /// The flag is raised before the nested signal starts, and the after action clears it.
        /// While it is set, CheckActiveOnlineOperations throws.
        /// </summary>
        private void ProcessBeginHardwareScan(ISignal processingSignal)
        {
            var signal = Signals.FdtSignal.Dtm.IHardwareInformation.BeginHardwareScan.Cast(processingSignal);

            var protocolId = signal.Parameters.ProtocolId;
            _OnlineOperationActive = true;

            _SignalProcessor.StartNestedAsyncSignal<CustomCodeSignal.DeviceModel.IHardwareInformation>(
                CustomCodeSignal.DeviceModel.IHardwareInformation.BeginHardwareScan,
                signal,
                _Logger,
                _InteractionController,
                initNestedAsyncSignalAction: () =>
                {
                    // The scan is allowed only if the active device type has a Parent bus category
                    // with exactly this protocol id. A Child category with the same id does not
                    // count.
                    var busCategoriesDm = _ConfigurationManager.GetActiveDeviceTypeBusCategories();
                    try
                    {
                        // First throws when nothing matches, and that exception is wrapped as "not
                        // supported". For example, a device type whose only Parent category uses
                        // protocol P1, asked to scan P2, fails here.
                        busCategoriesDm.First(busCategory => busCategory.CommunicationType == BusCategory.CategoryType.Parent
                                                             && busCategory.ProtocolId == protocolId);
                    }
                    catch (Exception e)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, _Logger, e, "Specified protocol Id is not supported.");
                    }
                },
                beginNestedAsyncSignalAction: (progressCallback, asyncCallback) =>
                {
                    // Progress and completion callbacks come from the signal processor; no async
                    // state is passed.
                    return _LifetimeManager.DeviceModel.HardwareInformation.BeginHardwareScan(protocolId, progressCallback, asyncCallback, null);
                },
                nestedSignalCallbackAction: (asyncResult) =>
                {
                    // endoperation
                    var result = _LifetimeManager.DeviceModel.HardwareInformation.EndHardwareScan(asyncResult);

                    // check if info is null
                    if (result == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The returned hardware information cannot be null.");
                    }

                    // verify returned data
                    result.Verify();

                    // The result is stored only after the null check and the Verify call.
                    signal.SetExecutionResult(result);
                },
                afterNestedAsyncSignalAction: () =>
                {
                    // Online operation finished, no other online operations are allowed during this one is running
                    _OnlineOperationActive = false;
                });
        }

        /// <summary>
        /// The cancel signal names the signal it cancels. CancelNestedOperation hands an async
        /// result to the cancel action, which forwards it to the device model inside the
        /// custom-code Execute wrapper with the outgoing connector.
        /// </summary>
        private void ProcessCancelHardwareScan(ISignal processingSignal)
        {
            var signal = Signals.FdtSignal.Dtm.IHardwareInformation.CancelHardwareScan.Cast(processingSignal);

            _SignalProcessor.CancelNestedOperation(
                    signal.Parameters.CancellingSignal,
                    cancelAction: (asyncResult) =>
                    {
                        // BeginCancel
                        Signals.CustomCodeSignal.DeviceModel.IHardwareInformation.CancelHardwareScan.Execute(
                            () => { _LifetimeManager.DeviceModel.HardwareInformation.CancelHardwareScan(asyncResult); },
                            _Logger,
                            _InteractionController.OutgoingSignalConnector,
                            null,
                            true);
                    });

            // The cancel signal completes with a void result as soon as CancelNestedOperation
            // returns.
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// No init action is given, so a read has no pre-checks here; the online flag is handled as
        /// in the hardware scan.
        /// </summary>
        private void ProcessBeginReadDataFromDevice(ISignal processingSignal)
        {
            var signal = Signals.FdtSignal.Dtm.IOnlineOperation.BeginReadDataFromDevice.Cast(processingSignal);

            _OnlineOperationActive = true;

            _SignalProcessor.StartNestedAsyncSignal<CustomCodeSignal.DeviceModel.IOnlineOperation>(
                CustomCodeSignal.DeviceModel.IOnlineOperation.BeginReadDataFromDevice,
                signal,
                _Logger,
                _InteractionController,
                initNestedAsyncSignalAction: null,
                beginNestedAsyncSignalAction: (progressCallback, asyncCallback) =>
                {
                    return _LifetimeManager.DeviceModel.OnlineOperations.BeginReadDataFromDevice(progressCallback, asyncCallback, null);
                },
                nestedSignalCallbackAction: (asyncResult) =>
                {
                    // endoperation
                    _LifetimeManager.DeviceModel.OnlineOperations.EndReadDataFromDevice(asyncResult);

                    // The device model's End call returns nothing, so only a void result is
                    // recorded.
                    signal.SetExecutionResult(VoidSignalResult.Value);
                },
                afterNestedAsyncSignalAction: () =>
                {
                    // Online operation finished, no other online operations are allowed during this one is running
                    _OnlineOperationActive = false;
                });
        }

        /// <summary>
        /// Uses the same cancel pattern as the hardware scan, aimed at the device model's read
        /// cancel.
        /// </summary>
        private void ProcessCancelReadDataFromDevice(ISignal processingSignal)
        {
            var signal = Signals.FdtSignal.Dtm.IOnlineOperation.CancelReadDataFromDevice.Cast(processingSignal);

            _SignalProcessor.CancelNestedOperation(
                    signal.Parameters.CancellingSignal,
                    cancelAction: (asyncResult) =>
                    {
                        // BeginCancel
                        Signals.CustomCodeSignal.DeviceModel.IOnlineOperation.CancelReadDataFromDevice.Execute(
                            () => { _LifetimeManager.DeviceModel.OnlineOperations.CancelReadDataFromDevice(asyncResult); },
                            _Logger,
                            _InteractionController.OutgoingSignalConnector,
                            null,
                            true);
                    });

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Mirrors the read handler: no init action, a void result, and the same online flag
        /// handling.
        /// </summary>
        private void ProcessBeginWriteDataToDevice(ISignal processingSignal)
        {
            var signal = Signals.FdtSignal.Dtm.IOnlineOperation.BeginWriteDataToDevice.Cast(processingSignal);
            _OnlineOperationActive = true;

            _SignalProcessor.StartNestedAsyncSignal<CustomCodeSignal.DeviceModel.IOnlineOperation>(
                CustomCodeSignal.DeviceModel.IOnlineOperation.BeginWriteDataToDevice,
                signal,
                _Logger,
                _InteractionController,
                initNestedAsyncSignalAction: null,
                beginNestedAsyncSignalAction: (progressCallback, asyncCallback) =>
                {
                    return _LifetimeManager.DeviceModel.OnlineOperations.BeginWriteDataToDevice(progressCallback, asyncCallback, null);
                },
                nestedSignalCallbackAction: (asyncResult) =>
                {
                    // endoperation
                    _LifetimeManager.DeviceModel.OnlineOperations.EndWriteDataToDevice(asyncResult);

                    signal.SetExecutionResult(VoidSignalResult.Value);
                },
                afterNestedAsyncSignalAction: () =>
                {
                    // Online operation finished, no other online operations are allowed during this one is running
                    _OnlineOperationActive = false;
                });
        }

        /// <summary>
        /// Uses the same cancel pattern, aimed at the device model's write cancel.
        /// </summary>
        private void ProcessCancelWriteDataToDevice(ISignal processingSignal)
        {
            var signal = Signals.FdtSignal.Dtm.IOnlineOperation.CancelWriteDataToDevice.Cast(processingSignal);

            _SignalProcessor.CancelNestedOperation(
                    signal.Parameters.CancellingSignal,
                    cancelAction: (asyncResult) =>
                    {
                        // BeginCancel
                        Signals.CustomCodeSignal.DeviceModel.IOnlineOperation.CancelWriteDataToDevice.Execute(
                            () => { _LifetimeManager.DeviceModel.OnlineOperations.CancelWriteDataToDevice(asyncResult); },
                            _Logger,
                            _InteractionController.OutgoingSignalConnector,
                            null,
                            true);
                    });

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
    }
}
