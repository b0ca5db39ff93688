/*
 * Handles the parent-channel signals of a device DTM in static methods. Everything they work on
 * comes in as arguments: the signal processor, logger and log context, interaction controller,
 * parent connection, and the proxies to the parent channel's communication and scanning
 * interfaces. A disconnect is validated and begun on the connection, then either executed at once
 * or stored on the connection. It finishes in a callback that checks the response and any child
 * connections before cleaning up the parent connection. Communication requests are queued on the
 * parent connection, and each executed request's after action obtains the next signal from the
 * connection and runs it. Cancel and scan calls go through to the proxies inside nested signals.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.ParentCommunicationChannel;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.ICommunicationChannel.ParentChannel;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt;
using Fdt.Communication;
using ICommunication = Fdt.Communication.ICommunication;
using IScanning = Fdt.Communication.IScanning;
using ParentChannelSignal = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.ICommunicationChannel.ParentChannel;
using ParentChannelCustomSignal = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.ParentCommunicationChannel;

#endregion

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    internal sealed partial class CommunicationManager : ISignalConnector
    {
        #region Custom code Signal execution logic

        #region IParentCommunication

        /// <summary>
        /// Entry point for a parent disconnect. The request must be non-null with a non-empty
        /// communication reference, and the connection found by that reference must not be aborted.
        /// Then BeginDisconnect is called on the connection with the AbortPendingTransactions flag.
        /// </summary>
        internal static void ProcessParentBeginDisconnectForDeviceDtm(ISignal processingSignal, SignalProcessor signalProcessor, object logContext, DtmLogger logger, IInteractionController executionEngine, ParentDtmConnection parentConnection, ICommunication originalParentChannelCommunicationProxy, object syncObjectForChildConnections, DtmConnectionCollection childConnections)
        {
            var signal = IParentCommunication.Disconnect.Begin.Cast(processingSignal);

            if (signal.Parameters.Request == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "The disconnectRequest parameter cannot be null for this DTM type.");
            }

            if (signal.Parameters.Request.CommunicationReference == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "Invalid communication reference was found.");
            }

            DtmConnection connectionWithParent = GetParentConnection(parentConnection, logContext, logger, signal.Parameters.Request.CommunicationReference);

            if (connectionWithParent.IsAborted)
            {
                throw ExceptionFactory.FdtConnectionAbortedException(logContext, logger, "The connection was aborted.");
            }

            // Called before the branch below, so the connection has been told of the disconnect
            // whether it runs now or later.
            connectionWithParent.BeginDisconnect(signal.Parameters.Request.AbortPendingTransactions);

            // With AbortPendingTransactions the disconnect is executed at once. Otherwise it is
            // stored on the connection with SetPendingDisconnect as a delegate that runs
            // ExecuteParentBeginDisconnectForDeviceDtm with the same arguments, and the signal is
            // offered to TryBeginProcessSignal.
            if (signal.Parameters.Request.AbortPendingTransactions)
            {
                ExecuteParentBeginDisconnectForDeviceDtm(connectionWithParent, signal, signalProcessor, logContext, logger, executionEngine, parentConnection, originalParentChannelCommunicationProxy, syncObjectForChildConnections, childConnections);
            }
            else
            {
                connectionWithParent.SetPendingDisconnect(signal,
                    (connection, sig) => ExecuteParentBeginDisconnectForDeviceDtm(connection, sig, signalProcessor, logContext, logger, executionEngine, parentConnection, originalParentChannelCommunicationProxy, syncObjectForChildConnections, childConnections)
                    );
                signalProcessor.TryBeginProcessSignal(signal.Identifier);
            }
        }

        /// <summary>
        /// Calls BeginDisconnect on the parent channel proxy as a nested asynchronous signal. The
        /// arguments are given by position: an abort check, the begin call, a callback that hands
        /// the completion handle to SetPendingDisconnectCallback together with
        /// ExecuteParentBeginDisconnectCallbackForDeviceDtm, a finish action for failures, no after
        /// action, and true. No result is set here on success; the callback method sets it.
        /// </summary>
        private static void ExecuteParentBeginDisconnectForDeviceDtm(DtmConnection connection, ISignal processingSignal, SignalProcessor signalProcessor, object logContext, DtmLogger logger, IInteractionController executionEngine, ParentDtmConnection parentConnection, ICommunication originalParentChannelCommunicationProxy, object syncObjectForChildConnections, DtmConnectionCollection childConnections)
        {
            var signal = IParentCommunication.Disconnect.Begin.Cast(processingSignal);

            // Calling the BeginDisconnect method of IParentCommunicationChannel nested in the DTM's generic code DLL
            signalProcessor.StartNestedAsyncSignal<ParentChannelSignal.ICommunication>(
                ParentChannelSignal.ICommunication.BeginDisconnect, signal, logger, executionEngine,
                () =>
                    {
                        // An aborted connection is rejected with an aborted exception in this
                        // first action.
                        if (connection.IsAborted)
                        {
                            throw ExceptionFactory.FdtConnectionAbortedException(logContext, logger, "The connection was aborted.");
                        }
                        return;
                    },
                (progressCallback, asyncCallback) => originalParentChannelCommunicationProxy.BeginDisconnect(signal.Parameters.Request, progressCallback, asyncCallback, null),
                asyncResult => connection.SetPendingDisconnectCallback(asyncResult, signal,
                    (conn, sig, handle) => ExecuteParentBeginDisconnectCallbackForDeviceDtm(conn, sig, handle, signalProcessor, logContext, logger, parentConnection, originalParentChannelCommunicationProxy, syncObjectForChildConnections, childConnections)),
                finishException =>
                    {
                        // A non-null exception marks the disconnect failed; if the connection was
                        // aborted meanwhile, other errors are replaced by an aborted exception
                        // built with the original.
                        if (finishException != null)
                        {
                            if (connection.IsAborted && !(finishException is FdtConnectionAbortedException))
                            {
                                finishException = ExceptionFactory.FdtConnectionAbortedException(logContext, logger, finishException, "The connection was aborted.");
                            }

                            // The connection leaves its disconnect state before the error becomes
                            // the signal's result.
                            connection.EndDisconnectFailure();
                            signal.SetExecutionResult(finishException);
                        }
                        return;
                    }, null, true);
        }

        /// <summary>
        /// Finishes a parent disconnect from the handle of the proxy's async call. It reads the
        /// response with EndDisconnect, then requires no pending communication requests, a non-null
        /// response, and a response reference equal to the connection's. For connection types with
        /// child management it also checks the active child connections. On success the response
        /// becomes the result, the disconnect ends successfully and the parent connection is
        /// cleaned up. On failure the error becomes the result and the disconnect is marked failed.
        /// </summary>
        private static void ExecuteParentBeginDisconnectCallbackForDeviceDtm(DtmConnection connection, ISignal processingSignal, IAsyncResult processingSignalHandle, SignalProcessor signalProcessor, object logContext, DtmLogger logger, ParentDtmConnection parentConnection, ICommunication originalParentChannelCommunicationProxy, object syncObjectForChildConnections, DtmConnectionCollection childConnections)
        {
            var signal = IParentCommunication.Disconnect.Begin.Cast(processingSignal);

            try
            {
                var response = originalParentChannelCommunicationProxy.EndDisconnect(processingSignalHandle);
    
                // The pending-request check runs before the response is examined, so a connection
                // with pending requests fails even when the response is valid.
                if (connection.HasPendingCommunicationRequests)
                {
                    throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "Some communication requests are still not responded.");
                }
    
                if (response == null)
                {
                    throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "Invalid disconnect response was received from parent channel.");
                }
    
                // Compared with the connection's own reference rather than the reference in the
                // request.
                if (response.CommunicationReference != connection.CommunicationReference)
                {
                    throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "Invalid communication reference inside of disconnect response was received from parent channel.");
                }
    
                // For such connection types, both the child sync object and the child connection
                // collection must be supplied; CheckActiveChildConnections then works on them.
                if (DtmConnection.IsChildManagementSupported(connection.ConnectionType))
                {
                    if ((syncObjectForChildConnections == null) || (childConnections == null))
                    {
                        throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "Cannot use connection with child management support.");
                    }
    
                    CheckActiveChildConnections(syncObjectForChildConnections, childConnections, logContext, logger);
                }
    
                // Finishing the Signal Processor signal process
                signal.SetExecutionResult(response);
    
                // The result is already set at this point. If EndDisconnectSuccess or
                // CleanupParentConnection throws, the catch sets the error as the result a second
                // time and marks the disconnect failed.
                connection.EndDisconnectSuccess();
    
                CleanupParentConnection(parentConnection);
            }
            catch (Exception error)
            {
                // This is the same wrapping as in the finish action: once the connection is
                // aborted, other errors become an aborted exception built with the original.
                if (connection.IsAborted && !(error is FdtConnectionAbortedException))
                {
                    error = ExceptionFactory.FdtConnectionAbortedException(logContext, logger, error, "The connection was aborted.");
                }
    
                connection.EndDisconnectFailure();
    
                signal.SetExecutionResult(error);
            }
            finally
            {
                // Signal processing ends here whether the disconnect succeeded or failed.
                signalProcessor.EndProcessSignal(signal.Identifier);
            }
        }

        #endregion

        #region ICommunication

        /// <summary>
        /// Entry point for a parent communication request. The connection is found by the signal's
        /// communication reference, the signal is queued on it without a check delegate, and the
        /// parent connection is told that communication changed for the given DTM category.
        /// StartNextCommunicationRequest returns the queued signal to run now, if any, which is
        /// executed through the proxy.
        /// </summary>
        internal static void ProcessParentBeginCommunicationRequestForDeviceDtm(ISignal processingSignal, DtmCategory dtmCategory, SignalProcessor signalProcessor, IInteractionController executionEngine, object logContext, DtmLogger logger, ParentDtmConnection parentConnection, ICommunication originalParentChannelCommunicationProxy)
        {
            // Checking the Signal and its parameter
            var signal = IParentCommunication.BeginCommunicationRequest.Cast(processingSignal);
            var communicationReference = signal.Parameters.CommunicationReference;

            var connectionWithParent = GetParentConnection(parentConnection, logContext, logger, communicationReference);

            connectionWithParent.EnqueueCommunicationRequest(signal, null);
            parentConnection.CommunicationChanged(connectionWithParent, dtmCategory);
            var nextSignal = connectionWithParent.StartNextCommunicationRequest();
            if (nextSignal != null)
            {
                ExecuteParentCommunicationRequestFromCustomCode(nextSignal, connectionWithParent, dtmCategory, signalProcessor, executionEngine, logContext, logger, parentConnection, originalParentChannelCommunicationProxy);
            }
            // If StartNextCommunicationRequest returned this very signal, it is not offered to
            // TryBeginProcessSignal. If it returned another queued signal or null, this signal is
            // offered.
            if ((nextSignal == null) || (nextSignal.Identifier != processingSignal.Identifier))
            {
                signalProcessor.TryBeginProcessSignal(processingSignal.Identifier);
            }
        }

        /// <summary>
        /// Validates a parent communication request and throws on the first problem: an aborted or
        /// abort-disconnecting connection, a null request list, an empty communication reference, a
        /// reference different from the connection's, an empty list, null elements, or a failed
        /// Verify. The abort test runs first, so an aborted connection reports the abort even for
        /// invalid parameters.
        /// </summary>
        private static void CheckParentCommunicationRequest(ISignal processingSignal, DtmConnection connection, object logContext, DtmLogger logger)
        {
            // Checking the Signal and its parameter
            var signal = IParentCommunication.BeginCommunicationRequest.Cast(processingSignal);

            if (connection.IsAborted || connection.IsDisconnectingWithAbortPendingTransactions)
            {
                throw ExceptionFactory.FdtConnectionAbortedException(logContext, logger, "The connection was aborted.");
            }

            var requestList = signal.Parameters.Request;

            if (requestList == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "The collection with transaction requests cannot be null.");
            }

            if (signal.Parameters.CommunicationReference == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "Invalid communication reference was found.");
            }

            // The signal's reference must be the reference of the connection it was queued on;
            // this and the empty check report the same message.
            if (connection.CommunicationReference != signal.Parameters.CommunicationReference)
            {
                throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "Invalid communication reference was found.");
            }

            if (requestList.Count == 0)
            {
                throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "List with transaction requests cannot be null.");
            }
            else
            {
                if (requestList.Any(req => req == null))
                {
                    throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "List with transaction requests cannot contain null elements.");
                }
            }

            // Verify is reached only for a non-empty list without null elements.
            requestList.Verify();
        }

        /// <summary>
        /// Runs one queued parent communication request as a nested asynchronous signal.
        /// CheckParentCommunicationRequest is the first action, and the begin action sends the
        /// request list with the connection's communication reference to the proxy. The callback
        /// validates the responses before storing them. There is no finish action; the after action
        /// closes this request on the connection and chains the next one.
        /// </summary>
        private static void ExecuteParentCommunicationRequestFromCustomCode(ISignal processingSignal, DtmConnection connection, DtmCategory dtmCategory, SignalProcessor signalProcessor, IInteractionController executionEngine, object logContext, DtmLogger logger, ParentDtmConnection parentConnection, ICommunication originalParentChannelCommunicationProxy)
        {
            var signal = IParentCommunication.BeginCommunicationRequest.Cast(processingSignal);
            var requestList = signal.Parameters.Request;

            // Calling the BeginCommunicationRequest method of IParentCommunicationChannel nested in the DTM's generic code DLL
            signalProcessor.StartNestedAsyncSignal<ParentChannelSignal.ICommunication, FdtList<TransactionResponse>>(
                ParentChannelSignal.ICommunication.BeginCommunicationRequest, signal, logger, executionEngine,
                () => CheckParentCommunicationRequest(signal, connection, logContext, logger),
                (progressCallback, asyncCallback) => originalParentChannelCommunicationProxy.BeginCommunicationRequest(requestList, connection.CommunicationReference, progressCallback, asyncCallback, null),
                asyncResult =>
                    {
                        try
                        {
                            // Responses must be non-null, as many as the requests, non-empty and
                            // free of null elements; then Verify runs and each response is matched
                            // to its request by position.
                            var transactionResponse = originalParentChannelCommunicationProxy.EndCommunicationRequest(asyncResult);

                            if (transactionResponse == null)
                            {
                                throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "EndCommunicationRequest returned an invalid disconnect response from parent channel.");
                            }

                            // For example, two requests answered by three responses fail here.
                            if (transactionResponse.Count != requestList.Count)
                            {
                                throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "EndCommunicationRequest returned a list with wrong amount of transaction responses.");
                            }

                            if (transactionResponse.Count == 0)
                            {
                                throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "EndCommunicationRequest returned an empty list of transaction responses.");
                            }
                            else if (transactionResponse.Any(resp => resp == null))
                            {
                                throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "EndCommunicationRequest returned a transaction response list with null elements.");
                            }
                            else
                            {
                                transactionResponse.Verify();

                                var reqEnum = requestList.GetEnumerator();
                                var respEnum = transactionResponse.GetEnumerator();

                                // The lists are walked in step, and equal counts mean both end
                                // together. Each response must carry the signal's communication
                                // reference and the Id of the request at the same position, so Ids
                                // 1 and 2 answered as 2 and 1 fail.
                                while (reqEnum.MoveNext() && respEnum.MoveNext())
                                {
                                    if (respEnum.Current.CommunicationReference != signal.Parameters.CommunicationReference)
                                    {
                                        throw ExceptionFactory.FdtOperationFailedException("List with transaction responses contains wrong communication reference.");
                                    }

                                    if (respEnum.Current.Id != reqEnum.Current.Id)
                                    {
                                        throw ExceptionFactory.FdtOperationFailedException("EndCommunicationRequest returned TransactionResponse Ids that didn't match with the corresponding TransactionRequest Ids.");
                                    }
                                }
                            }

                            // Finishing the Signal Processor signal process
                            signal.SetExecutionResult(transactionResponse);
                        }
                        catch (Exception error)
                        {
                            // While the connection is aborted or disconnecting with abort of
                            // pending transactions, other errors are rethrown as an aborted
                            // exception built with the original; otherwise the error is rethrown
                            // unchanged.
                            if (connection.IsAborted || connection.IsDisconnectingWithAbortPendingTransactions)
                            {
                                if (!(error is FdtConnectionAbortedException))
                                {
                                    throw ExceptionFactory.FdtConnectionAbortedException(logContext, logger, error, "The connection was aborted.");
                                }
                            }
                            throw;
                        }
                        return;
                    },
                null, () =>
                    {
                        // FinishAndStartNextCommunicationRequest gets this signal's identifier and
                        // returns the next signal to run, if any. The parent connection is
                        // notified afterwards, so it sees the connection as it now stands. The
                        // next signal is run by calling this method again, which chains requests
                        // one after another.
                        var nextSignal = connection.FinishAndStartNextCommunicationRequest(signal.Identifier);
                        parentConnection.CommunicationChanged(connection, dtmCategory);
                        
                        if (nextSignal != null)
                        {
                            ExecuteParentCommunicationRequestFromCustomCode(nextSignal, connection, dtmCategory, signalProcessor, executionEngine, logContext, logger, parentConnection, originalParentChannelCommunicationProxy);
                        }
                        return;
                    }, false);
        }

        /// <summary>
        /// Cancels a parent communication request. CancelNestedOperation receives the cancelled
        /// signal and a delegate that calls the proxy's CancelCommunicationRequest with the async
        /// handle, executed through the interaction controller's outgoing signal connector. The
        /// cancel signal gets a void result as soon as CancelNestedOperation returns.
        /// </summary>
        internal static void ProcessParentCancelCommunicationRequestForDeviceDtm(ISignal processingSignal, SignalProcessor signalProcessor, DtmLogger logger, IInteractionController executionEngine, ICommunication originalParentChannelCommunicationProxy)
        {
            // Checking the Signal and its parameter
            var signal = IParentCommunication.CancelCommunicationRequest.Cast(processingSignal);

            signalProcessor.CancelNestedOperation(signal.Parameters.CancellingSignal, asyncResult =>
                        SignalExecutionExtension.Execute<ParentChannelSignal.ICommunication>(ParentChannelSignal.ICommunication.CancelCommunicationRequest, () => originalParentChannelCommunicationProxy.CancelCommunicationRequest(asyncResult), logger, executionEngine.OutgoingSignalConnector, null, true));
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        #endregion

        #region IScanning

        /// <summary>
        /// Handles a parent scan request as a nested asynchronous signal on the parent channel's
        /// scanning proxy. Registration and unregistration come in as delegates:
        /// registerScanRequest runs at the end of the first action, after validation, and
        /// unregisterScanRequest is the after action. No channel id is involved here; the proxy
        /// gets only the request.
        /// </summary>
        internal static void ProcessParentBeginScanRequestForDeviceDtm(ISignal processingSignal, SignalProcessor signalProcessor, object logContext, DtmLogger logger, IInteractionController executionEngine, IScanning originalParentChannelScanningProxy, Action registerScanRequest, Action unregisterScanRequest)
        {
            // Checking the Signal and its parameter
            var signal = ParentChannelCustomSignal.IScanning.BeginScanRequest.Cast(processingSignal);
            var request = signal.Parameters.Request;

            // Calling the BeginScannRequest method of IParentCommunicationChannel nested in the DTM's generic code DLL
            signalProcessor.StartNestedAsyncSignal<ParentChannelSignal.IScanning, FdtList<DeviceScanInfo>>(
                ParentChannelSignal.IScanning.BeginScanRequest, signal, logger, executionEngine,
                () =>
                    {
                        if (request == null)
                        {
                            throw ExceptionFactory.FdtOperationFailedException(logContext, logger, "ScanRequest is null.");
                        }
                        // Null Ranges pass through; only a non-null list with no entries is
                        // rejected.
                        if ((request.Ranges != null) && (!request.Ranges.Any()))
                        {
                            throw ExceptionFactory.FdtInvalidValueException(logContext, logger, "Range list of request is an empty list.");
                        }
                        
                        // This is called last, so a request that fails validation is never
                        // registered.
                        registerScanRequest();

                        return;
                    },
                (progressCallback, asyncCallback) => originalParentChannelScanningProxy.BeginScanRequest(request, progressCallback, asyncCallback, null),
                asyncResult =>
                    {
                        var devices = originalParentChannelScanningProxy.EndScanRequest(asyncResult);
                        // A null device list passes through as the result; only a non-null empty
                        // list fails.
                        if ((devices != null) && (!devices.Any()))
                        {
                            throw ExceptionFactory.FdtOperationFailedException("The parent communication channel call to EndScanRequest returned an empty FdtList.");
                        }
                        signal.SetExecutionResult(devices);
                        return;
                    }, null, () => unregisterScanRequest(), false);
        }

        #endregion
        #endregion
    }
}
