/*
 * Runs the channel's connect, transaction and disconnect calls as framework operations. Each Begin
 * method wraps its work in a DtmOperation, starts it in parallel and returns it as the
 * IAsyncResult; the matching End method hands back the response that work produced. Connect and
 * CommunicationRequest both go through the parser and COM port owned by the DeviceModel, and both
 * hold its PortSyncObject for the whole exchange, so requests from different children cannot
 * interleave. Disconnect only answers and never touches the port.
 */
using System;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Telralor;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace Altatec.Comm.Dtm.Infrastructure
{
    /// <summary>
    /// The TELRALOR channel that the device DTMs below the communication DTM talk through: connect identifies
    /// the device on the COM port, each transaction is one request and reply on the port, disconnect has
    /// nothing to do on the wire. Only one request is on the port at a time.
    /// </summary>
    internal class ChildCommunication : IChildCommunication
    {
        private readonly IDtmComponent _DtmComponent;
        /// <summary>
        /// Source of the shared parser, COM port and port lock; this class uses them but does not
        /// create or close them.
        /// </summary>
        private readonly DeviceModel _DeviceModel;

        public ChildCommunication(IDtmComponent dtmComponent, DeviceModel deviceModel)
        {
            _DtmComponent = dtmComponent;
            _DeviceModel = deviceModel;
        }

        /// <summary>
        /// The request is cast to TelralorConnectRequest only when the operation runs, so a request
        /// of another type makes the operation fail with an InvalidCastException rather than this
        /// call.
        /// </summary>
        public IAsyncResult BeginConnect(string channelId, ConnectRequest request, ProgressCallback progress, AbortCallback abortCallback, AsyncCallback callback, object asyncState)
        {
            DtmOperation<ConnectResponse> dtmOperation = new DtmOperation<ConnectResponse>("ChildChannel.Connect",
                (context) => Connect((TelralorConnectRequest)request), callback, asyncState);
            // Running in parallel does not put port access in order; the lock in Connect does
            // that.
            _DtmComponent.DtmOperation.Start(dtmOperation, DtmOperationExecutionType.Parallel);
            // The operation object itself is the handle the caller later passes to CancelConnect
            // or EndConnect.
            return dtmOperation;
        }

        public void CancelConnect(IAsyncResult asyncResult)
        {
            DtmOperation.Cancel(asyncResult);
        }

        public ConnectResponse EndConnect(IAsyncResult asyncResult)
        {
            // Gives the TelralorConnectResponse built in Connect, typed as its base
            // ConnectResponse.
            return DtmOperation<ConnectResponse>.End(asyncResult);
        }

        public IAsyncResult BeginCommunicationRequest(string channelId, FdtList<TransactionRequest> request, Guid communicationReference, ProgressCallback<FdtList<TransactionResponse>> progress, AsyncCallback callback, object asyncState)
        {
            // The request list and communication reference are captured here and read only when
            // the operation runs.
            DtmOperation<FdtList<TransactionResponse>> dtmOperation = new DtmOperation<FdtList<TransactionResponse>>("ChildChannel.CommunicationRequest",
                (context) => CommunicationRequest(request, communicationReference), callback, asyncState);
            _DtmComponent.DtmOperation.Start(dtmOperation, DtmOperationExecutionType.Parallel);
            return dtmOperation;
        }

        public void CancelCommunicationRequest(IAsyncResult asyncResult)
        {
            DtmOperation.Cancel(asyncResult);
        }

        public FdtList<TransactionResponse> EndCommunicationRequest(IAsyncResult asyncResult)
        {
            return DtmOperation<FdtList<TransactionResponse>>.End(asyncResult);
        }

        public IAsyncResult BeginDisconnect(string channelId, DisconnectRequest request, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // The reply echoes the request's communication reference. The request is dereferenced
            // only inside the operation, so a null request makes the operation fail, not this
            // call.
            DtmOperation<DisconnectResponse> dtmOperation = new DtmOperation<DisconnectResponse>("ChildChannel.Disconnect",
                (context) => new DisconnectResponse { CommunicationReference = request.CommunicationReference }, callback, asyncState);
            _DtmComponent.DtmOperation.Start(dtmOperation, DtmOperationExecutionType.Parallel);
            return dtmOperation;
        }

        public DisconnectResponse EndDisconnect(IAsyncResult asyncResult)
        {
            return DtmOperation<DisconnectResponse>.End(asyncResult);
        }

        private ConnectResponse Connect(TelralorConnectRequest request)
        {
            // Held from Connect until EndConnect, so a transaction from another child cannot write
            // to the port in between.
            lock (_DeviceModel.PortSyncObject)
            {
                TelralorParser parser = _DeviceModel.Parser;
                parser.Connect(request);
                // On failure the parser has shown the reason to the user already.
                if (!parser.EndConnect())
                {
                    // PortName is null when no port is open, and string.Format then shows the
                    // quotes empty: "on the port ''".
                    throw new FdtCommunicationErrorException(string.Format("No TELRALOR device was identified on the port '{0}'.", _DeviceModel.ComPort.PortName));
                }

                // Address and preamble count are read from the parser after identification; each
                // successful connect gets a new Guid as its communication reference.
                return new TelralorConnectResponse
                {
                    Address = parser.Address,
                    PreambleCount = parser.PreambleCount,
                    CommunicationReference = Guid.NewGuid()
                };
            }
        }

        /// <summary>
        /// Returns one response per request, in request order. The first request without a valid
        /// reply throws, and the responses gathered so far are dropped.
        /// </summary>
        private FdtList<TransactionResponse> CommunicationRequest(FdtList<TransactionRequest> requests, Guid communicationReference)
        {
            FdtList<TransactionResponse> responses = new FdtList<TransactionResponse>();
            // The lock covers the whole batch, so another child's requests wait until every
            // request in this list has its reply.
            lock (_DeviceModel.PortSyncObject)
            {
                TelralorParser parser = _DeviceModel.Parser;
                // An empty list returns an empty response list without touching the port. Each
                // item is cast to TelralorTransactionRequest, so an item of another type ends the
                // batch with an InvalidCastException.
                foreach (TelralorTransactionRequest request in requests)
                {
                    parser.SendRequest(request);
                    // The reply is read right after its request, so each reply belongs to the
                    // request just sent.
                    TelralorTransactionResponse response = parser.GetResponse(communicationReference);
                    // On failure the parser has shown the reason to the user already.
                    if (response == null)
                    {
                        throw new FdtCommunicationErrorException(string.Format("Command {0} got no valid reply from the device.", request.CommandNumber));
                    }

                    // The parser's Status is one object that the next reply overwrites: each response keeps its own.
                    response.Status = new TelralorStatus
                    {
                        CommandStatus = response.Status.CommandStatus,
                        CommunicationStatus = response.Status.CommunicationStatus,
                        DeviceStatus = response.Status.DeviceStatus
                    };
                    // Copying the request Id lets the caller match each response to its request.
                    response.Id = request.Id;
                    responses.Add(response);
                }
            }
            return responses;
        }
    }
}
