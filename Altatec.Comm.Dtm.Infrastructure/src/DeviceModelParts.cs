/*
 * Gives the five parts listed below in their smallest form. Each asynchronous call starts a
 * parallel DtmOperation through InstanceData.Start and returns that operation as its IAsyncResult.
 * The End method then reads the result from the same object. Results are new, empty objects on
 * every call, except GenerateReport, whose operation always fails. ChildDtmEvents answers every
 * notification with an empty method. No class holds data beyond the component reference used to
 * start operations, so calls can come in any order.
 */
using System;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.Network;

// The parts that the framework requires of every device model (DeviceModelInterfaces' checks: instance data,
// reporting, ports, hardware information of an active device, child DTM events with a child channel) and that
// the two Altatec DTMs have no use for: each in its plainest working form, without data of its own. The device DTM
// (Altatec.Device.Dtm) compiles this file too.
namespace Altatec.Comm.Dtm.Infrastructure
{
    /// <summary>
    /// The DTM keeps no instance data: no items, nothing to read or write.
    /// </summary>
    internal class InstanceData : IInstanceData
    {
        /// <summary>
        /// Kept only to start operations; no data is read from it.
        /// </summary>
        private readonly IDtmComponent _DtmComponent;

        public InstanceData(IDtmComponent dtmComponent)
        {
            _DtmComponent = dtmComponent;
        }

        /// <summary>
        /// This event and the two below are never raised here, because nothing held by this class
        /// can change.
        /// </summary>
        public event DataInfoChangedEventHandler DataInfoChanged;

        public event DataInfoChangedEventHandler DataValueChanged;

        public event ModifiedInDtmChangedEventHandler ModifiedInDtmChanged;

        public ModificationInDtm ModifiedInDtm
        {
            // Always the type's default value, since no data can be modified.
            get { return default(ModificationInDtm); }
        }

        public IAsyncResult BeginGetDataInfo(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // A new DataInfo with an empty item list on each call, so no caller receives another
            // caller's list.
            return Start(_DtmComponent, new DtmOperation<DataInfo>("InstanceData.GetDataInfo",
                (context) => new DataInfo { DeviceDataItems = new FdtList<object>() }, callback, asyncState));
        }

        public void CancelGetDataInfo(IAsyncResult asyncResult)
        {
            DtmOperation.Cancel(asyncResult);
        }

        public DataInfo EndGetDataInfo(IAsyncResult asyncResult)
        {
            return DtmOperation<DataInfo>.End(asyncResult);
        }

        public IAsyncResult BeginRead(FdtList<ReadRequest> readRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState)
        {
            // The requests are not looked at: three read requests still give an empty response
            // list.
            return Start(_DtmComponent, new DtmOperation<FdtList<ResponseInfo>>("InstanceData.Read",
                (context) => new FdtList<ResponseInfo>(), callback, asyncState));
        }

        public void CancelRead(IAsyncResult asyncResult)
        {
            DtmOperation.Cancel(asyncResult);
        }

        public FdtList<ResponseInfo> EndRead(IAsyncResult asyncResult)
        {
            return DtmOperation<FdtList<ResponseInfo>>.End(asyncResult);
        }

        public IAsyncResult BeginWrite(FdtList<WriteRequest> writeRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState)
        {
            // Nothing is stored, and the write requests get an empty response list back.
            return Start(_DtmComponent, new DtmOperation<FdtList<ResponseInfo>>("InstanceData.Write",
                (context) => new FdtList<ResponseInfo>(), callback, asyncState));
        }

        public void CancelWrite(IAsyncResult asyncResult)
        {
            DtmOperation.Cancel(asyncResult);
        }

        public FdtList<ResponseInfo> EndWrite(IAsyncResult asyncResult)
        {
            return DtmOperation<FdtList<ResponseInfo>>.End(asyncResult);
        }

        /// <summary>
        /// Shared by every class in this file: it starts the operation in parallel and returns it
        /// as the handle the End methods read from.
        /// </summary>
        internal static DtmOperation Start(IDtmComponent dtmComponent, DtmOperation dtmOperation)
        {
            dtmComponent.DtmOperation.Start(dtmOperation, DtmOperationExecutionType.Parallel);
            return dtmOperation;
        }
    }

    /// <summary>
    /// The DTM offers no reports.
    /// </summary>
    internal class Reporting : IReporting
    {
        private readonly IDtmComponent _DtmComponent;

        public Reporting(IDtmComponent dtmComponent)
        {
            _DtmComponent = dtmComponent;
        }

        public Fdt.Dtm.Reporting.ReportInfo Reports
        {
            // A new ReportInfo with an empty report list is built on each read.
            get { return new Fdt.Dtm.Reporting.ReportInfo { AvailableReports = new FdtList<object>() }; }
        }

        public IAsyncResult BeginGenerateReport(int reportId, Uri directoryPath, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // Every reportId fails inside the operation body; reportId 3, for example, gives "The
            // DTM has no report 3.". directoryPath is never used.
            return InstanceData.Start(_DtmComponent, new DtmOperation<string>("Reporting.GenerateReport",
                (context) => { throw new FdtInvalidValueException(string.Format("The DTM has no report {0}.", reportId)); }, callback, asyncState));
        }

        public void CancelGenerateReport(IAsyncResult asyncResult)
        {
            DtmOperation.Cancel(asyncResult);
        }

        public string EndGenerateReport(IAsyncResult asyncResult)
        {
            return DtmOperation<string>.End(asyncResult);
        }
    }

    /// <summary>
    /// The DTM describes no ports.
    /// </summary>
    internal class Ports : IPorts
    {
        private readonly IDtmComponent _DtmComponent;

        public Ports(IDtmComponent dtmComponent)
        {
            _DtmComponent = dtmComponent;
        }

        public IAsyncResult BeginGetPortInfo(AsyncCallback callback, object asyncState)
        {
            // The result is a new default PortInfo, the same on every call.
            return InstanceData.Start(_DtmComponent, new DtmOperation<PortInfo>("Ports.GetPortInfo",
                (context) => new PortInfo(), callback, asyncState));
        }

        public PortInfo EndGetPortInfo(IAsyncResult asyncResult)
        {
            return DtmOperation<PortInfo>.End(asyncResult);
        }
    }

    /// <summary>
    /// The DTM scans no hardware: a scan finds nothing.
    /// </summary>
    internal class HardwareInformation : IHardwareInformation
    {
        private readonly IDtmComponent _DtmComponent;

        public HardwareInformation(IDtmComponent dtmComponent)
        {
            _DtmComponent = dtmComponent;
        }

        public IAsyncResult BeginHardwareScan(Guid protocolId, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // The result is a new default DeviceScanInfo whatever the protocolId, so a scan finds
            // no devices.
            return InstanceData.Start(_DtmComponent, new DtmOperation<DeviceScanInfo>("HardwareInformation.HardwareScan",
                (context) => new DeviceScanInfo(), callback, asyncState));
        }

        public void CancelHardwareScan(IAsyncResult asyncResult)
        {
            DtmOperation.Cancel(asyncResult);
        }

        public DeviceScanInfo EndHardwareScan(IAsyncResult asyncResult)
        {
            return DtmOperation<DeviceScanInfo>.End(asyncResult);
        }
    }

    /// <summary>
    /// The DTM keeps nothing about its children, so their changes need no action.
    /// </summary>
    internal class ChildDtmEvents : IChildDtmEvents
    {
        /// <summary>
        /// This and every other notification below has an empty body, so any child change is
        /// accepted without effect.
        /// </summary>
        public void AddressInfoChanged(Guid childDtmSystemTag, Guid protocolId)
        {
        }

        public void NetworkDataInfoChanged(Guid childDtmSystemTag, Guid protocolId, FdtList<IdReference> changedNetworkDataItems)
        {
        }

        public void ProcessDataInfoChanged(Guid childDtmSystemTag, Guid protocolId, FdtList<IdReference> changedIoSignalInfos)
        {
        }

        public void InstanceDataInfoChanged(Guid childDtmSystemTag, FdtList<IdReference> changedAccessbileData)
        {
        }

        public void InstanceDataValueChanged(Guid childDtmSystemTag, FdtList<IdReference> changedAccessbileData)
        {
        }

        public void DeviceDataInfoChanged(Guid childDtmSystemTag, FdtList<IdReference> changedAccessbileData)
        {
        }

        public void GeneralChildDataChanged(Guid childDtmSystemTag)
        {
        }
    }
}
