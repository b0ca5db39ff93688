using System;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace Altatec.Comm.Dtm.Infrastructure
{
    /// <summary>
    /// Online and offline of the communication DTM itself. The DTM has no device of its own to connect to:
    /// the COM port is opened by the settings screen and the device on it is identified by the connect of the
    /// device DTM below, so starting and stopping have nothing to do.
    /// </summary>
    internal class CommunicationController : ICommunicationController
    {
        private readonly IDtmComponent _DtmComponent;

        public CommunicationController(IDtmComponent dtmComponent)
        {
            _DtmComponent = dtmComponent;
        }

        public void StartCommunication(ConnectMode onlineConnectMode, DeviceTypeCheckMode deviceTypeCheckMode)
        {
        }

        public IAsyncResult BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            DtmOperation dtmOperation = new DtmOperation("CommunicationController.StopCommunication", (context) => { }, callback, asyncState);
            _DtmComponent.DtmOperation.Start(dtmOperation, DtmOperationExecutionType.Parallel);
            return dtmOperation;
        }

        public void EndStopCommunication(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }
    }
}
