using System;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace Altatec.Comm.Dtm.Infrastructure
{
    /// <summary>
    /// Online and offline of the communication DTM itself. The DTM has no device of its own to connect to:
    /// the COM port is opened by the settings screen and the device on it is identified by the connect of the
    /// device DTM below. Starting connects the framework's virtual parent channel of a communication DTM (no
    /// request), which takes the DTM online; stopping disconnects it.
    /// </summary>
    internal class CommunicationController : ICommunicationController
    {
        private readonly IDtmComponent _DtmComponent;
        private DtmOperation _Connect;
        private bool _Connected;

        public CommunicationController(IDtmComponent dtmComponent)
        {
            _DtmComponent = dtmComponent;
        }

        public void StartCommunication(ConnectMode onlineConnectMode, DeviceTypeCheckMode deviceTypeCheckMode)
        {
            IParentCommunication communication = _DtmComponent.ParentCommunicationChannel.Communication;
            _Connect = new DtmOperation("CommunicationController.Connect",
                (context) =>
                {
                    communication.EndConnect(communication.BeginConnect(null, abortMessage => { }, null, null, null));
                    _Connected = true;
                });
            _DtmComponent.DtmOperation.Start(_Connect, DtmOperationExecutionType.Parallel);
        }

        public IAsyncResult BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            IParentCommunication communication = _DtmComponent.ParentCommunicationChannel.Communication;
            DtmOperation connect = _Connect;
            DtmOperation dtmOperation = new DtmOperation("CommunicationController.StopCommunication", (context) =>
            {
                // A stop right after the start waits for the connect.
                if (connect != null)
                {
                    connect.Wait();
                }
                if (_Connected)
                {
                    _Connected = false;
                    communication.EndDisconnect(communication.BeginDisconnect(null, null, null, null));
                }
            }, callback, asyncState);
            _DtmComponent.DtmOperation.Start(dtmOperation, DtmOperationExecutionType.Parallel);
            return dtmOperation;
        }

        public void EndStopCommunication(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }
    }
}
