// Stand-in for the FDT standard types of the namespace Fdt.Dtm.DataAccess, written from their callers in this repository.
using System;

namespace Fdt.Dtm.DataAccess
{
    public interface IData
    {
        IAsyncResult BeginGetDataInfo(ProgressCallback progress, AsyncCallback callback, object asyncState);

        void CancelGetDataInfo(IAsyncResult asyncResult);

        DataInfo EndGetDataInfo(IAsyncResult asyncResult);
    }

    public interface IDeviceData : IData
    {
        IAsyncResult BeginRead(FdtList<ReadRequest> readRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState);

        void CancelRead(IAsyncResult asyncResult);

        FdtList<ResponseInfo> EndRead(IAsyncResult asyncResult);

        IAsyncResult BeginWrite(FdtList<WriteRequest> writeRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState);

        void CancelWrite(IAsyncResult asyncResult);

        FdtList<ResponseInfo> EndWrite(IAsyncResult asyncResult);

        ModificationInDevice ModifiedInDevice { get; }

        event DataInfoChangedEventHandler DataInfoChanged;

        event ModifiedInDeviceChangedEventHandler ModifiedInDeviceChanged;
    }

    public interface IInstanceData : IData
    {
        IAsyncResult BeginRead(FdtList<ReadRequest> readRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState);

        void CancelRead(IAsyncResult asyncResult);

        FdtList<ResponseInfo> EndRead(IAsyncResult asyncResult);

        IAsyncResult BeginWrite(FdtList<WriteRequest> writeRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState);

        void CancelWrite(IAsyncResult asyncResult);

        FdtList<ResponseInfo> EndWrite(IAsyncResult asyncResult);

        ModificationInDtm ModifiedInDtm { get; }

        event DataInfoChangedEventHandler DataInfoChanged;

        event DataInfoChangedEventHandler DataValueChanged;

        event ModifiedInDtmChangedEventHandler ModifiedInDtmChanged;
    }

    public class DataInfo
    {
        public FdtList<object> DeviceDataItems { get; set; }
    }

    public class ReadRequest
    {
    }

    public class WriteRequest
    {
    }

    public class ResponseInfo
    {
    }

    /// <summary>
    /// Declares no members here, unlike the FDT enum, so the only value it can hold is the default
    /// 0.
    /// </summary>
    public enum ModificationInDtm
    {
    }

    /// <summary>
    /// Declares no members here, unlike the FDT enum, so only the default 0 exists.
    /// </summary>
    public enum ModificationInDevice
    {
    }

    public delegate void DataInfoChangedEventHandler(Guid dtmSystemTag, FdtList<IdReference> items);

    public delegate void ModifiedInDtmChangedEventHandler(Guid dtmSystemTag, bool modified);

    public delegate void ModifiedInDeviceChangedEventHandler(Guid dtmSystemTag, bool modified);
}
