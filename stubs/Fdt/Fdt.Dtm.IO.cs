// Stand-in for the FDT standard types of the namespace Fdt.Dtm.IO, written from their callers in this repository.
using System;

namespace Fdt.Dtm.IO
{
    public interface IProcessData
    {
        IAsyncResult BeginGetProcessData(Guid protocolId, AsyncCallback callback, object asyncState);

        ProcessDataInfo EndGetProcessData(IAsyncResult asyncResult);

        void SetIOSignalInfo(Guid protocolId, string id, string frameApplicationTag, bool isLocked);

        event ProcessDataChangedEventHandler ProcessDataChanged;
    }

    public class ProcessDataInfo
    {
        public FdtList<object> ProcessDataItems { get; set; }
    }

    public delegate void ProcessDataChangedEventHandler(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedProcessDataItems);
}
