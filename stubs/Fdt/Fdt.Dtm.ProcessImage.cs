// Stand-in for the FDT standard types of the namespace Fdt.Dtm.ProcessImage, written from their callers in this repository.
using System;

namespace Fdt.Dtm.ProcessImage
{
    public interface IProcessImage
    {
        IAsyncResult BeginGetProcessImageInfo(string masterId, ProgressCallback progress, AsyncCallback callback, object asyncState);

        void CancelGetProcessImageInfo(IAsyncResult asyncResult);

        ProcessImageInfo EndGetProcessImageInfo(IAsyncResult asyncResult);

        IAsyncResult BeginSetProcessImageInfo(string masterId, ProcessImageInfo processImageDescription, ProgressCallback progress, AsyncCallback callback, object asyncState);

        void EndSetProcessImageInfo(IAsyncResult asyncResult);

        void SetIOSignalInfo(string id, string frameApplicationTag, bool isLocked);

        FdtList<BusMasterInfo> BusMasterInfo { get; set; }

        event ProcessImageChangedEventHandler ProcessImageChanged;
    }

    public class ProcessImageInfo
    {
        public string BusMasterId { get; set; }

        public FdtList<ProcessImageItem> ProcessImageItems { get; set; }
    }

    public class ProcessImageItem
    {
    }

    public class BusMasterInfo
    {
        public string Id { get; set; }
    }

    public delegate void ProcessImageChangedEventHandler(Guid dtmSystemTag, string masterId, FdtList<IdReference> changedProcessImageItems);
}
