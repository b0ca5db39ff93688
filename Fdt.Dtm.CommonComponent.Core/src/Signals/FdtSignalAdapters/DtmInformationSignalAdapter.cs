/*
 * Exposes the DTM information interface by forwarding each call to a static signal descriptor
 * under FdtSignal.Dtm.IDtmInformation. Each call passes along the Logger and
 * IncomingSignalConnector inherited from SignalAdapter, which reads both from the parent adapter.
 * Synchronous members use Execute. GetSupportedTypes is split into a begin and an end call, and
 * both use the same BeginGetSupportedTypes descriptor, so the IAsyncResult returned by
 * BeginGetSupportedTypes is the handle EndGetSupportedTypes must be given. Members that take
 * arguments first wrap them in a parameters object.
 */
using System;
using System.Drawing;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    internal sealed class DtmInformationSignalAdapter : SignalAdapter, IDtmInformation
    {
        public DtmInformationSignalAdapter(ISignalAdapter parent)
            : base(parent)
        {
        }

        public DtmInfo GetDtmInfo()
        {
            return FdtSignal.Dtm.IDtmInformation.GetDtmInfo.Execute<FdtSignal.Dtm.IDtmInformation, DtmInfo>(Logger, IncomingSignalConnector, true);
        }

        public IAsyncResult BeginGetSupportedTypes(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return FdtSignal.Dtm.IDtmInformation.BeginGetSupportedTypes.StartExecution(
                Logger, 
                IncomingSignalConnector, 
                progress, 
                callback, 
                asyncState);
        }

        public FdtList<TypeInfo> EndGetSupportedTypes(IAsyncResult asyncResult)
        {
            // The end call is looked up on the BeginGetSupportedTypes descriptor, since no
            // separate end descriptor is used. It takes only the logger and the handle, with no
            // connector, and its generic arguments name the interface and the FdtList<TypeInfo>
            // result.
            return FdtSignal.Dtm.IDtmInformation.BeginGetSupportedTypes.EndExecution<FdtSignal.Dtm.IDtmInformation, FdtList<TypeInfo>>(
                Logger, 
                asyncResult, 
                true);
        }

        public FdtList<DeviceIdentInfo> GetDeviceIdentInfo(Guid typeId, BusCategory busCategory)
        {
            // The type id and bus category are bundled into one parameters object because that is
            // the form the generic Execute overload takes. The second generic argument names that
            // parameter type, and the third names the result.
            var parameter = new FdtSignal.Dtm.IDtmInformation.GetDeviceIdentInfoParameters( typeId, busCategory );
            return FdtSignal.Dtm.IDtmInformation.GetDeviceIdentInfo
                .Execute<FdtSignal.Dtm.IDtmInformation, FdtSignal.Dtm.IDtmInformation.GetDeviceIdentInfoParameters, FdtList<DeviceIdentInfo>>( parameter, Logger, IncomingSignalConnector, true );
        }

        public Icon GetFdtIcon( string id )
        {
            var parameter = new FdtSignal.Dtm.IDtmInformation.GetFdtIconParameters( id );
            return FdtSignal.Dtm.IDtmInformation.GetFdtIcon.Execute<FdtSignal.Dtm.IDtmInformation, FdtSignal.Dtm.IDtmInformation.GetFdtIconParameters, Icon>( parameter, Logger, IncomingSignalConnector, true);
        }

        public Bitmap GetFdtBitmap( string id )
        {
            var parameter = new FdtSignal.Dtm.IDtmInformation.GetFdtBitmapParameters( id );
            return FdtSignal.Dtm.IDtmInformation.GetFdtBitmap.Execute<FdtSignal.Dtm.IDtmInformation, FdtSignal.Dtm.IDtmInformation.GetFdtBitmapParameters, Bitmap>( parameter, Logger, IncomingSignalConnector, true);
        }

    }
}
