/*
 * Runs UI request messages as one queued DtmOperation: BeginProcessMessages wraps ProcessMessages
 * in an operation in the "Messaging" group, and EndProcessMessages returns that operation's
 * result. The port switch takes the device model's PortSyncObject, so it waits for other holders
 * of that lock. Request messages of any other type are skipped, so the result can be shorter than
 * the request list, or empty.
 */
using System;
using System.Collections.Generic;
using Altatec.Comm.Dtm.UserInterface.Messages;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace Altatec.Comm.Dtm.Infrastructure
{
    /// <summary>
    /// Handles the messages of the COM-port settings screen: SetComPortRequestMessage reopens the COM port
    /// under the chosen name and is answered by one SetComPortResponseMessage.
    /// </summary>
    public class UserInterfaceConnector : IUserInterfaceConnector
    {
        private readonly IDtmComponent _DtmComponent;
        private readonly DeviceModel _DeviceModel;
        /// <summary>
        /// Holds both the request and the response type, and KnownMessageTypes returns it.
        /// </summary>
        private readonly List<Type> _KnownUiMessageTypes;

        public UserInterfaceConnector(IDtmComponent dtmComponent, DeviceModel deviceModel)
        {
            _DtmComponent = dtmComponent;
            _DeviceModel = deviceModel;

            _KnownUiMessageTypes = new List<Type>();
            _KnownUiMessageTypes.Add(typeof(SetComPortRequestMessage));
            _KnownUiMessageTypes.Add(typeof(SetComPortResponseMessage));
        }

        public IEnumerable<Type> KnownMessageTypes
        {
            get { return _KnownUiMessageTypes; }
        }

        public IAsyncResult BeginProcessMessages(IEnumerable<DtmRequestMessage> requestMessages, ProgressCallback<FdtList<DtmResponseMessage>> progressCallback, AsyncCallback callback, object asyncState)
        {
            DtmOperation<IEnumerable<DtmResponseMessage>> dtmOperation = new DtmOperation<IEnumerable<DtmResponseMessage>>(
                "DeviceModel.ProcessUiMessages", (context) => ProcessMessages(requestMessages), callback, asyncState);
            _DtmComponent.DtmOperation.Start("Messaging", dtmOperation, DtmOperationExecutionType.Sequentially);
            // The same operation object is the IAsyncResult that CancelProcessMessages and
            // EndProcessMessages later receive.
            return dtmOperation;
        }

        public void CancelProcessMessages(IAsyncResult asyncResult)
        {
            DtmOperation.Cancel(asyncResult);
        }

        public IEnumerable<DtmResponseMessage> EndProcessMessages(IAsyncResult asyncResult)
        {
            return DtmOperation<IEnumerable<DtmResponseMessage>>.End(asyncResult);
        }

        /// <summary>
        /// The settings screen keeps no state in the DTM.
        /// </summary>
        public void RegisterUserInterface(int functionId, Guid invokeId)
        {
        }

        public void UnregisterUserInterface(Guid invokeId)
        {
        }

        private List<DtmResponseMessage> ProcessMessages(IEnumerable<DtmRequestMessage> requestMessages)
        {
            List<DtmResponseMessage> responses = new List<DtmResponseMessage>();
            foreach (DtmRequestMessage requestMessage in requestMessages)
            {
                // The as cast yields null for any other type and for a null entry, so such entries
                // add no response.
                SetComPortRequestMessage setComPortRequest = requestMessage as SetComPortRequestMessage;
                if (setComPortRequest != null)
                {
                    // Waits for a request that is on the old port to finish.
                    lock (_DeviceModel.PortSyncObject)
                    {
                        // If Open throws, no response is added for this request or any later one,
                        // and the exception leaves ProcessMessages.
                        _DeviceModel.ComPort.Open(setComPortRequest.NewPort);
                    }
                    // Responses follow request order; two port requests and one other message give
                    // two responses.
                    responses.Add(new SetComPortResponseMessage());
                }
            }
            return responses;
        }
    }
}
