// Stand-in for the FDT standard types of the namespace Fdt.Dtm.AccessControl, written from their callers in this repository.
using System;
using Fdt.Dtm.DataAccess;

namespace Fdt.Dtm.AccessControl
{
    public interface IDeviceCustomConfiguration
    {
        IAsyncResult BeginGetAllDataInfo(AsyncCallback callback, object asyncState);

        DataInfo EndGetAllDataInfo(IAsyncResult asyncResult);

        IAsyncResult BeginEnableParameters(FdtList<IdReference> accessibleDataItemIds, AsyncCallback callback, object asyncState);

        void EndEnableParameters(IAsyncResult asyncResult);
    }

    public interface IInstanceCustomConfiguration
    {
        IAsyncResult BeginGetAllDataInfo(AsyncCallback callback, object asyncState);

        DataInfo EndGetAllDataInfo(IAsyncResult asyncResult);

        IAsyncResult BeginEnableParameters(FdtList<IdReference> accessibleDataItemIds, AsyncCallback callback, object asyncState);

        void EndEnableParameters(IAsyncResult asyncResult);
    }
}
