/*
 * Handles the signals a DTM receives on its child communication channel: disconnect, communication
 * requests and their cancellation, and scanning and its cancellation. Each handler casts the
 * incoming ISignal to its typed form. It then passes lambdas to
 * _SignalProcessor.StartNestedAsyncSignal that validate input, call the device model's child
 * channel through _LifetimeManager, and check the returned data before storing it on the signal
 * with SetExecutionResult. Communication requests are queued per DtmConnection, and a queued
 * request is executed through ExecuteChildCommunciationRequestByCustomCode, whose after action
 * hands the connection to FinishAndStartNextChildCommunicationRequest. A disconnect finishes in
 * ExecuteChildBeginDisconnectCallback, which the connection receives through
 * SetPendingDisconnectCallback, and that is where the connection is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.ChildCommunicationChannel;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.ICommunicationChannel.ChildChannel;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    internal sealed partial class CommunicationManager : ISignalConnector
    {
        #region Methods

        /// <summary>
        /// Starts the device model's child-channel BeginDisconnect as a nested asynchronous
        /// operation of the incoming disconnect signal. On success no result is set here: the
        /// completion handle goes to connection.SetPendingDisconnectCallback together with
        /// ExecuteChildBeginDisconnectCallback, which later reads the response. The finish action
        /// receives an unhandled exception, if there is one, and then marks the disconnect as
        /// failed and stores the exception as the signal's result.
        /// </summary>
        private void ExecuteChildBeginDisconnect(DtmConnection connection, ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.BeginDisconnectParameters, DisconnectResponse> beginDisconnectSignal
                = FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.BeginDisconnect.Cast(processingSignal);

            _SignalProcessor.StartNestedAsyncSignal(
                CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication.BeginDisconnect,
                beginDisconnectSignal,
                _Logger,
                _InteractionController,
                initNestedAsyncSignalAction: () =>
                {
                    // Rejects a disconnect on an aborted connection with an aborted exception
                    // whose message carries the communication reference and channel id.
                    if (connection.IsAborted)
                    {
                        throw ExceptionFactory.FdtConnectionAbortedException(this, _Logger, "The Connection {0} on channel '{1}' is aborted.", connection.CommunicationReference, connection.ChannelId);
                    }
                },
                beginNestedAsyncSignalAction: (ProgressCallback progressCallback, AsyncCallback asyncCallback) => _LifetimeManager.DeviceModel.ChildCommunicationChannel.Communication.BeginDisconnect(connection.ChannelId, beginDisconnectSignal.Parameters.Request, progressCallback, asyncCallback, null),
                nestedSignalCallbackAction: (asyncResult) => connection.SetPendingDisconnectCallback(asyncResult, beginDisconnectSignal, ExecuteChildBeginDisconnectCallback),
                finishNestedAsyncSignalAction: (unhandledException) =>
                {
                    // A null argument means nothing went wrong; the successful result is then set
                    // by the disconnect callback, not here.
                    if (unhandledException != null)
                    {
                        // If the connection has been aborted meanwhile, any other error is
                        // replaced by an aborted exception built with the original one, so callers
                        // see the abort as the reason.
                        if (connection.IsAborted == true && !(unhandledException is FdtConnectionAbortedException))
                        {
                            unhandledException = ExceptionFactory.FdtConnectionAbortedException(this, _Logger, unhandledException, "The Connection {0} on channel '{1}' is aborted.", connection.CommunicationReference, connection.ChannelId);
                        }
                        // The connection leaves its disconnect state as failed before the
                        // exception becomes the signal's result.
                        connection.EndDisconnectFailure();
                        beginDisconnectSignal.SetExecutionResult(unhandledException);
                    }
                },
                afterNestedAsyncSignalAction: null,
                true);
        }

        /// <summary>
        /// Finishes a child disconnect from the handle of the device model's async call. The
        /// response must be non-null and echo the request's communication reference, and the
        /// connection must not be aborted and must have no pending communication requests. Then the
        /// connection ends its disconnect successfully, the child DTM is disconnected, the
        /// connection is released, the response becomes the result and signal processing ends. Any
        /// exception along the way becomes the signal's result instead and marks the disconnect
        /// failed; EndProcessSignal is reached only on the success path.
        /// </summary>
        private void ExecuteChildBeginDisconnectCallback(DtmConnection connection, ISignal processingSignal, IAsyncResult processingSignalHandle)
        {
            Signal<FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.BeginDisconnectParameters, DisconnectResponse> beginDisconnectSignal = FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.BeginDisconnect.Cast(processingSignal);
            try
            {
                DisconnectResponse disconnectResponse = _LifetimeManager.DeviceModel.ChildCommunicationChannel.Communication.EndDisconnect(processingSignalHandle);
                if (disconnectResponse == null)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "Invalid disconnect response was received from child channel.");
                }

                // For example, a request made for reference A that is answered with reference B
                // fails here, even though the device model completed the call.
                if (disconnectResponse.CommunicationReference != beginDisconnectSignal.Parameters.Request.CommunicationReference)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "Invalid communication reference inside of disconnect response was received from child channel.");
                }

                // Checked after the response is read, so an abort that arrived while the device
                // model was disconnecting still turns the outcome into an aborted exception.
                if (connection.IsAborted == true)
                {
                    throw ExceptionFactory.FdtConnectionAbortedException(this, _Logger, "The Connection {0} on channel '{1}' is aborted.", connection.CommunicationReference, connection.ChannelId);
                }

                // A disconnect cannot complete while the connection still reports pending
                // communication requests; the message names the channel and the DTM system tag.
                if (connection.HasPendingCommunicationRequests == true)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "Some communication requests are still not responded. Channel Id: {0}, Dtm System Tag: {1}", connection.ChannelId, connection.DtmSystemTag);
                }

                // The connection's disconnect state is closed before the child DTM is disconnected
                // and the connection is released; the response is set as the result only after all
                // three succeed.
                connection.EndDisconnectSuccess();
                DisconnectChildDtm(connection);

                connection.Release();

                beginDisconnectSignal.SetExecutionResult(disconnectResponse);

                _SignalProcessor.EndProcessSignal(beginDisconnectSignal.Identifier);
            }
            catch (Exception exception)
            {
                // This is the same wrapping as in the finish action: once the connection is
                // aborted, every other error is reported as an aborted exception built with the
                // original.
                if (connection.IsAborted == true && !(exception is FdtConnectionAbortedException))
                {
                    exception = ExceptionFactory.FdtConnectionAbortedException(this, _Logger, exception, "The Connection {0} on channel '{1}' is aborted.", connection.CommunicationReference, connection.ChannelId);
                }

                // Here the result is set before EndDisconnectFailure, the reverse of the order in
                // the finish action of ExecuteChildBeginDisconnect.
                beginDisconnectSignal.SetExecutionResult(exception);
                connection.EndDisconnectFailure();
            }
        }

        /// <summary>
        /// Entry point for a child communication request. The connection is looked up by the
        /// signal's communication reference, the signal is queued on it together with a check
        /// delegate, and the parent connection is told that communication changed.
        /// StartNextChildCommunicationRequest then reports which queued request, if any, should run
        /// now. That request is executed through the device model; otherwise this signal is passed
        /// to TryBeginProcessSignal.
        /// </summary>
        private void ProcessChildBeginCommunicationRequest(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.BeginCommunicationRequestParameters, FdtList<TransactionResponse>> 
                beginCommunicationRequestSignal = FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.BeginCommunicationRequest.Cast(processingSignal);

            DtmConnection connection = GetChildConnection(beginCommunicationRequestSignal.Parameters.CommunicationReference);
            // The delegate throws an aborted exception only when the connection reports no pending
            // requests and is either aborted or disconnecting with abort of pending transactions;
            // in every other case it returns true.
            connection.EnqueueCommunicationRequest(beginCommunicationRequestSignal, () => 
            {  
                if (connection.HasPendingCommunicationRequests == false)
                {
                    if (connection.IsAborted == true || connection.IsDisconnectingWithAbortPendingTransactions == true)
                    {
                        throw ExceptionFactory.FdtConnectionAbortedException(this, _Logger, "The Connection '{0}' on channel '{1}' is aborted.", connection.CommunicationReference, connection.ChannelId);
                    }
                }
                
                return true;
            });

            // The device type category from the configuration manager is sent along with the
            // connection.
            _ParentConnection.CommunicationChanged(connection, _ConfigurationManager.GetDeviceTypeCategory());

            ISignal pendingChildCommunicationRequest;
            DtmConnection channelId;
            // The out variable named channelId receives the DtmConnection of the request to run,
            // which is passed on together with that request.
            StartNextChildCommunicationRequest(connection, out pendingChildCommunicationRequest, out channelId);
            if (pendingChildCommunicationRequest != null)
            {
                ExecuteChildCommunciationRequestByCustomCode(pendingChildCommunicationRequest, channelId);
            }
            else
            {
                // Reached when no queued request was returned to start here.
                _SignalProcessor.TryBeginProcessSignal(beginCommunicationRequestSignal.Identifier);
            }
        }

        /// <summary>
        /// Validates a child communication request and throws on the first problem found: an
        /// aborted or abort-disconnecting connection, a null request list, an empty communication
        /// reference, an empty list, null elements, a failed Verify, or a channel mismatch. The
        /// abort test comes first, so a request on an aborted connection reports the abort even if
        /// its parameters are also invalid.
        /// </summary>
        private void CheckChildCommunicationRequest(ISignal processingSignal, DtmConnection connection)
        {
            Signal<FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.BeginCommunicationRequestParameters, FdtList<TransactionResponse>> beginCommunicationRequestSignal = FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.BeginCommunicationRequest.Cast(processingSignal);

            Guid communicationReference = beginCommunicationRequestSignal.Parameters.CommunicationReference;
            FdtList<TransactionRequest> requestList = beginCommunicationRequestSignal.Parameters.Request;

            if (connection.IsAborted == true || connection.IsDisconnectingWithAbortPendingTransactions == true)
            {
                throw ExceptionFactory.FdtConnectionAbortedException(this, _Logger, "The Connection '{0}' on channel '{1}' is aborted.", communicationReference, connection.ChannelId);
            }
            if (requestList == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The parameter Request cannot be null.");
            }

            // Guid.Empty is not accepted as a communication reference.
            if (communicationReference == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "Invalid communication reference was found.");
            }

            if (requestList.Count == 0)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "List with transaction requests cannot be null.");
            }

            if (requestList.Any(req => req == null))
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "List with transaction requests cannot contain null elements.");
            }
            
            // Verify runs on the list only after null elements have been excluded.
            requestList.Verify();

            // The connection found by the communication reference must belong to the channel named
            // in the signal. For example, a reference opened on channel 'A' used in a request for
            // channel 'B' fails, and the message names both channels.
            if (connection.ChannelId != beginCommunicationRequestSignal.Parameters.ChannelId)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The CommunicationReference of the CommunicationRequest on channel '{0}' belongs to channel '{1}'.", beginCommunicationRequestSignal.Parameters.ChannelId, connection.ChannelId);
            }

            if (requestList.Any(transactionRequest => transactionRequest == null))
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The CommunicationRequest contains null TransactionRequests.");
            }
        }

        /// <summary>
        /// Runs one queued child communication request as a nested asynchronous signal.
        /// CheckChildCommunicationRequest is the init action, and the begin action sends the
        /// request list and reference to the device model on the connection's channel. The callback
        /// reads and validates the responses before storing them as the result. The after action
        /// passes the connection and signal to FinishAndStartNextChildCommunicationRequest.
        /// </summary>
        private void ExecuteChildCommunciationRequestByCustomCode(ISignal processingSignal, DtmConnection connection)
        {
            Signal<FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.BeginCommunicationRequestParameters, FdtList<TransactionResponse>> beginCommunicationRequestSignal = FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.BeginCommunicationRequest.Cast(processingSignal);

            Guid communicationReference = beginCommunicationRequestSignal.Parameters.CommunicationReference;
            FdtList<TransactionRequest> requestList = beginCommunicationRequestSignal.Parameters.Request;

            _SignalProcessor.StartNestedAsyncSignal(
                CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication.BeginCommunicationRequest,
                beginCommunicationRequestSignal,
                _Logger,
                _InteractionController,
                initNestedAsyncSignalAction: () => CheckChildCommunicationRequest(beginCommunicationRequestSignal, connection),
                beginNestedAsyncSignalAction: (ProgressCallback<FdtList<TransactionResponse>> progressCallback, AsyncCallback asyncCallback) => _LifetimeManager.DeviceModel.ChildCommunicationChannel.Communication.BeginCommunicationRequest(connection.ChannelId, requestList, communicationReference, progressCallback, asyncCallback, null),
                nestedSignalCallbackAction: (asyncResult) =>
                {
                    try
                    {
                        // The responses are checked in this order: not null, as many as the
                        // requests, not empty, no null elements, Verify, and then pairwise against
                        // the requests.
                        FdtList<TransactionResponse> responseList = _LifetimeManager.DeviceModel.ChildCommunicationChannel.Communication.EndCommunicationRequest(asyncResult);
                        if (responseList == null)
                        {
                            throw ExceptionFactory.FdtOperationFailedException("The device model call to EndCommunicationRequest returned a null FdtList.");
                        }

                        // For example, three requests answered by two responses fail here, and the
                        // message gives both counts.
                        if (responseList.Count != requestList.Count)
                        {
                            throw ExceptionFactory.FdtOperationFailedException("The device model call to EndCommunicationRequest returned {0} TransactionResponse(s) for {1} TransactionRequest(s).", responseList.Count, requestList.Count);
                        }

                        if (responseList.Count == 0)
                        {
                            throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The device model call to EndCommunicationRequest returned and empty list of TransactionResponses.");
                        }

                        if (responseList.Any(resp => resp == null))
                        {
                            throw ExceptionFactory.FdtOperationFailedException("The device model call to EndCommunicationRequest returned a null TransactionResponse.");
                        }

                        responseList.Verify();

                        IEnumerator<TransactionRequest> reqEnumerator = requestList.GetEnumerator();
                        IEnumerator<TransactionResponse> respEnumerator = responseList.GetEnumerator();
                        // The two lists are walked in step, and since their counts are equal, both
                        // end together. Each response must carry the request's communication
                        // reference and the Id of the request at the same position, so requests
                        // with Ids 1 and 2 answered as 2 and 1 fail.
                        while (reqEnumerator.MoveNext() && respEnumerator.MoveNext())
                        {
                            if (respEnumerator.Current.CommunicationReference != communicationReference)
                            {
                                throw ExceptionFactory.FdtOperationFailedException("The device model call to EndCommunicationRequest returned TransactionResponse(s) with a wrong communication reference.");
                            }
                            if (respEnumerator.Current.Id != reqEnumerator.Current.Id)
                            {
                                throw ExceptionFactory.FdtOperationFailedException("The device model call to EndCommunicationRequest returned TransactionResponse Ids that didn\'t match with the corresponding TransactionRequest Ids.");
                            }
                        }

                        // This is set only once every check has passed, so a partly wrong list
                        // never becomes the result.
                        beginCommunicationRequestSignal.SetExecutionResult(responseList);
                    }
                    catch (Exception e)
                    {
                        // While the connection is aborted or disconnecting with abort of pending
                        // transactions, any other error is rethrown as an aborted exception built
                        // with the original; otherwise the error is rethrown unchanged.
                        if (connection.IsAborted == true || connection.IsDisconnectingWithAbortPendingTransactions == true)
                        {
                            if (!(e is FdtConnectionAbortedException))
                            {
                                throw ExceptionFactory.FdtConnectionAbortedException(this, _Logger, e, "The Connection '{0}' on channel '{1}' is aborted.", communicationReference, connection.ChannelId);
                            }
                        }
                        throw;
                    }
                },
                finishNestedAsyncSignalAction: null,
                afterNestedAsyncSignalAction: () => FinishAndStartNextChildCommunicationRequest(connection, beginCommunicationRequestSignal));
        }

        /// <summary>
        /// Cancels a child communication request. The signal being cancelled and a delegate go to
        /// CancelNestedOperation; the delegate calls the device model's CancelCommunicationRequest
        /// with the async handle it receives, executed as a logged custom-code call. The cancel
        /// signal gets a void result as soon as CancelNestedOperation returns.
        /// </summary>
        private void ProcessChildCancelCommunicationRequest(ISignal processingSignal)
        {
            var cancelCommunicationRequestSignal = FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.CancelCommunicationRequest.Cast(processingSignal);
            _SignalProcessor.CancelNestedOperation(cancelCommunicationRequestSignal.Parameters.CancellingSignal, (asyncResult) => SignalExecutionExtension.Execute(
                CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication.CancelCommunicationRequest,
                () => _LifetimeManager.DeviceModel.ChildCommunicationChannel.Communication.CancelCommunicationRequest(asyncResult),
                _Logger, 
                _InteractionController.OutgoingSignalConnector,
                logCallScope: true));
            cancelCommunicationRequestSignal.SetExecutionResult(VoidSignalResult.Value);
        }


        /// <summary>
        /// Handles a child scan request as a nested asynchronous signal. The init action requires a
        /// non-empty channel id and a request, allows null Ranges but rejects an empty range list,
        /// and only then calls RegisterScanRequest. The begin action calls the device model's
        /// scanning interface with the channel id and request, and the after action calls
        /// UnregisterScanRequest.
        /// </summary>
        private void ProcessChildBeginScanRequest(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.ICommunicationChannel.ChildChannel.IScanning.BeginScanRequestParameters, FdtList<DeviceScanInfo>> 
                beginScanRequestSignal = FdtSignal.Dtm.ICommunicationChannel.ChildChannel.IScanning.BeginScanRequest.Cast(processingSignal);

            string channelId = beginScanRequestSignal.Parameters.ChannelId;
            ScanRequest request = beginScanRequestSignal.Parameters.Request;

            _SignalProcessor.StartNestedAsyncSignal(
                CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildScanning.BeginScanRequest,
                beginScanRequestSignal,
                _Logger,
                _InteractionController,
                initNestedAsyncSignalAction: () => 
                {
                    if (string.IsNullOrEmpty(channelId))
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "channelId is null or empty.");
                    }

                    if (request == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "ScanRequest is null.");
                    }

                    // Null Ranges pass and are handed on unchanged; only a non-null list with no
                    // entries is rejected.
                    if (request.Ranges != null && request.Ranges.Any() == false)
                    {
                        throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "Range list of request is an empty list.");
                    }

                    // This is called last, so a request that fails validation is never registered.
                    RegisterScanRequest();
                },
                beginNestedAsyncSignalAction: (ProgressCallback<FdtList<DeviceScanInfo>> progressCallback, AsyncCallback asyncCallback) => _LifetimeManager.DeviceModel.ChildCommunicationChannel.Scanning.BeginScanRequest(channelId, request, progressCallback, asyncCallback, null),
                nestedSignalCallbackAction: (asyncResult) =>
                {
                    FdtList<DeviceScanInfo> scanInfoList = _LifetimeManager.DeviceModel.ChildCommunicationChannel.Scanning.EndScanRequest(asyncResult);

                    // A null result is passed through as the result; only a non-null empty list is
                    // treated as an error.
                    if (scanInfoList != null && scanInfoList.Any() == false)
                    {
                        throw ExceptionFactory.FdtOperationFailedException("The device model call to EndScanRequest returned an empty FdtList.");
                    }

                    beginScanRequestSignal.SetExecutionResult(scanInfoList);
                },
                finishNestedAsyncSignalAction: null,
                afterNestedAsyncSignalAction: () => UnregisterScanRequest());
        }

        /// <summary>
        /// Follows the same pattern as the communication cancel. CancelNestedOperation receives the
        /// cancelled scan signal and a delegate that calls the device model's CancelScanRequest
        /// with the async handle, and the cancel signal gets a void result as soon as that call
        /// returns.
        /// </summary>
        private void ProcessChildCancelScanRequest(ISignal processingSignal)
        {
            var cancelScanRequestSignal = FdtSignal.Dtm.ICommunicationChannel.ChildChannel.IScanning.CancelScanRequest.Cast(processingSignal);
            _SignalProcessor.CancelNestedOperation(cancelScanRequestSignal.Parameters.CancellingSignal, (asyncResult) => SignalExecutionExtension.Execute(
                CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildScanning.CancelScanRequest,
                () => _LifetimeManager.DeviceModel.ChildCommunicationChannel.Scanning.CancelScanRequest(asyncResult),
                _Logger,
                _InteractionController.OutgoingSignalConnector,
                logCallScope: true));
            cancelScanRequestSignal.SetExecutionResult(VoidSignalResult.Value);
        }


        #endregion Methods
    }
}
