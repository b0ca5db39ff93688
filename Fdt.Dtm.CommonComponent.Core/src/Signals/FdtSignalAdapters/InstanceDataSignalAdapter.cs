/*
 * Maps the instance data interface onto the FdtSignal.Dtm.IInstanceData descriptors for one device
 * role. Data info, read and write each run as a begin, cancel and end triple. The class also has a
 * ModifiedInDtm getter and three events fired by internal methods. Every call carries the
 * inherited DeviceRoleContainer: the begin calls carry it inside a parameters object, while the
 * cancel calls and the getter pass it directly. The IAsyncResult from a Begin method is the handle
 * its matching Cancel and End take, and each End looks up the same descriptor its Begin used.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.DataAccess;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    internal sealed class InstanceDataSignalAdapter : DeviceRoleSignalAdapter, IInstanceData
    {
        public InstanceDataSignalAdapter(IDeviceRoleSignalAdapter parent)
			: base(parent)
        {
        }

        public IAsyncResult BeginGetDataInfo(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // BeginGetDataInfo has no caller arguments, so its parameters object holds only the
            // container. It uses the shared IDtm.DeviceRoleAccessParameters type, which
            // EndGetDataInfo must also name as its generic argument.
            var parameter = new FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters( DeviceRoleContainer );
            return FdtSignal.Dtm.IInstanceData.BeginGetDataInfo.StartExecution(parameter, Logger, IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelGetDataInfo(IAsyncResult asyncResult)
        {
            // Cancel calls pass the container and the handle directly rather than through a
            // parameters object, and they return nothing.
            FdtSignal.Dtm.IInstanceData.CancelGetDataInfo.Execute(DeviceRoleContainer, asyncResult, Logger, IncomingSignalConnector);
        }

        public DataInfo EndGetDataInfo(IAsyncResult asyncResult)
        {
            return FdtSignal.Dtm.IInstanceData.BeginGetDataInfo.EndExecution<FdtSignal.Dtm.IInstanceData, FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters, DataInfo>(Logger, asyncResult, true);
        }

        public IAsyncResult BeginRead(FdtList<ReadRequest> readRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState)
        {
            // The read requests travel together with the container in one BeginReadParameters
            // object, and EndRead names that same type.
            var parameter = new FdtSignal.Dtm.IInstanceData.BeginReadParameters(DeviceRoleContainer, readRequests);
            return  FdtSignal.Dtm.IInstanceData.BeginRead.StartExecution( parameter, Logger, IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelRead(IAsyncResult asyncResult)
        {
            FdtSignal.Dtm.IInstanceData.CancelRead.Execute(DeviceRoleContainer, asyncResult, Logger, IncomingSignalConnector);
        }

        public FdtList<ResponseInfo> EndRead(IAsyncResult asyncResult)
        {
            return FdtSignal.Dtm.IInstanceData.BeginRead.EndExecution<FdtSignal.Dtm.IInstanceData, FdtSignal.Dtm.IInstanceData.BeginReadParameters, FdtList<ResponseInfo>>(Logger, asyncResult, true);
        }

        public IAsyncResult BeginWrite(FdtList<WriteRequest> writeRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState)
        {
            var parameter = new FdtSignal.Dtm.IInstanceData.BeginWriteParameters(DeviceRoleContainer, writeRequests);
            return FdtSignal.Dtm.IInstanceData.BeginWrite.StartExecution(
                parameter, 
                Logger, 
                IncomingSignalConnector, 
                progress,
                callback, 
                asyncState);
        }

        public void CancelWrite(IAsyncResult asyncResult)
        {
            FdtSignal.Dtm.IInstanceData.CancelWrite.Execute(DeviceRoleContainer, asyncResult, Logger, IncomingSignalConnector);
        }

        public FdtList<ResponseInfo> EndWrite(IAsyncResult asyncResult)
        {
            return FdtSignal.Dtm.IInstanceData.BeginWrite.EndExecution<FdtSignal.Dtm.IInstanceData, FdtSignal.Dtm.IInstanceData.BeginWriteParameters, FdtList<ResponseInfo>>(Logger, asyncResult, true);
        }

        public event DataInfoChangedEventHandler DataInfoChanged;

        internal void RaiseDataInfoChangedEvent(Guid dtmSystemTag, FdtList<IdReference> changedAccessibleData)
        {
            // The delegate is read into a local once, so an unsubscribe on another thread between
            // the check and the call cannot cause a null invocation. With no subscribers nothing
            // happens, and the other two raise methods below do the same.
            var wrapper = DataInfoChanged;
            if (wrapper != null)
                wrapper(dtmSystemTag, changedAccessibleData);
        }
        
        public ModificationInDtm ModifiedInDtm
        {
            get
            {
                return FdtSignal.Dtm.IInstanceData.ModifiedInDtm.Get.Execute<FdtSignal.Dtm.IInstanceData, IDeviceRoleContainer, ModificationInDtm>(DeviceRoleContainer, Logger, IncomingSignalConnector, true);
            }
        }

        public event ModifiedInDtmChangedEventHandler ModifiedInDtmChanged;
        /// <summary>
        /// DataValueChanged reuses the DataInfoChangedEventHandler delegate type, so its handlers
        /// receive the same system tag and list of changed references as DataInfoChanged handlers.
        /// </summary>
        public event DataInfoChangedEventHandler DataValueChanged;

        internal void RaiseModifiedInDtmChangedEvent( Guid dtmSystemTag, bool modifiedInDtm )
        {
            var wrapper = ModifiedInDtmChanged;
            if( wrapper != null )
                wrapper( dtmSystemTag, modifiedInDtm );
        }

        internal void RaiseDataValueChangedEvent( Guid dtmSystemTag, FdtList<IdReference> changedAccessibleData )
        {
            var wrapper = DataValueChanged;
            if( wrapper != null )
                wrapper( dtmSystemTag, changedAccessibleData );
        }
    }
}
