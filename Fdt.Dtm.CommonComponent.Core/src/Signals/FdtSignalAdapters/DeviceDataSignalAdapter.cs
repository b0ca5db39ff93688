/*
 * Forwards device data access for one device role to signals. Each asynchronous operation is a
 * Begin, Cancel and End triple. Begin starts a signal with parameters built around the inherited
 * DeviceRoleContainer, Cancel passes the same container with the IAsyncResult, and End collects
 * the result from the Begin signal. The alias IDeviceData names the signal definitions, not the
 * implemented interface, which is why the interface is written with its full namespace. The
 * signals do not raise the two events here; the internal Raise methods fire them when called from
 * elsewhere.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using IDeviceData = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.IDeviceData;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    /// <summary>
    /// Implementation of <see cref="Fdt.Dtm.DataAccess.IData"/> interface.
    /// </summary>
    internal sealed class DeviceDataSignalAdapter : DeviceRoleSignalAdapter, Fdt.Dtm.DataAccess.IDeviceData
    {
        /// <summary>
        /// Initializes new instance of <see cref="DeviceDataSignalAdapter"/> class.
        /// </summary>
        /// <param name="parent">Parent signal adapter in DTM hierarchy.</param>
        public DeviceDataSignalAdapter(IDeviceRoleSignalAdapter parent)
            :
            base(parent)
        {
        }

        #region Implementation of IDeviceData

        /// <see cref="DataAccess.IDeviceData.BeginGetDataInfo"/>
        public IAsyncResult BeginGetDataInfo(ProgressCallback progress, AsyncCallback callback,
                                             object asyncState)
        {
            // Getting data info needs no input beyond the device role, so the shared device-role
            // access parameters are used instead of an operation-specific type.
            var callParameters = new FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters(DeviceRoleContainer);

            // The returned IAsyncResult is what the caller must later hand to EndGetDataInfo or
            // CancelGetDataInfo to address this operation.
            return IDeviceData
                .BeginGetDataInfo.StartExecution(callParameters, Logger, IncomingSignalConnector, progress, callback,
                                                 asyncState);
        }

        /// <see cref="DataAccess.IDeviceData.CancelGetDataInfo"/>
        public void CancelGetDataInfo(IAsyncResult asyncResult)
        {
            IDeviceData
                .CancelGetDataInfo.Execute(DeviceRoleContainer, asyncResult, Logger, IncomingSignalConnector);
        }

        /// <see cref="DataAccess.IDeviceData.EndGetDataInfo"/>
        public Fdt.Dtm.DataAccess.DataInfo EndGetDataInfo(IAsyncResult asyncResult)
        {
            // The result comes from the BeginGetDataInfo signal's own end step, matched by the
            // IAsyncResult, rather than from a separate end signal.
            return IDeviceData
                .BeginGetDataInfo.EndExecution(Logger, asyncResult);
        }

        /// <see cref="DataAccess.IDeviceData.BeginRead"/>
        public IAsyncResult BeginRead(Fdt.FdtList<Fdt.Dtm.DataAccess.ReadRequest> readRequests,
                                      ProgressCallback<Fdt.FdtList<Fdt.Dtm.DataAccess.ResponseInfo>>
                                          progress,
                                      AsyncCallback callback, object asyncState)
        {
            // The read request list is carried into the signal unchanged, alongside the device
            // role container.
            var callParameters = new IDeviceData.BeginReadParameters(DeviceRoleContainer, readRequests);

            return IDeviceData
                .BeginRead.StartExecution(callParameters, Logger, IncomingSignalConnector, progress, callback,
                                          asyncState);
        }

        /// <see cref="DataAccess.IDeviceData.CancelRead"/>
        public void CancelRead(IAsyncResult asyncResult)
        {
            IDeviceData
                .CancelRead.Execute(DeviceRoleContainer, asyncResult, Logger, IncomingSignalConnector);
        }

        /// <see cref="DataAccess.IDeviceData.EndRead"/>
        public Fdt.FdtList<Fdt.Dtm.DataAccess.ResponseInfo> EndRead(IAsyncResult asyncResult)
        {
            // Collects the responses of the read started by BeginRead with this IAsyncResult;
            // writes below are paired the same way.
            return IDeviceData
                .BeginRead.EndExecution(Logger, asyncResult);
        }


        /// <see cref="DataAccess.IDeviceData.BeginWrite"/>
        public IAsyncResult BeginWrite(Fdt.FdtList<Fdt.Dtm.DataAccess.WriteRequest> writeRequests,
                                       ProgressCallback<Fdt.FdtList<Fdt.Dtm.DataAccess.ResponseInfo>>
                                           progress,
                                       AsyncCallback callback, object asyncState)
        {
            // Write requests travel with the container in the same way read requests do in
            // BeginRead.
            var callParameters = new IDeviceData.BeginWriteParameters(DeviceRoleContainer, writeRequests);

            return IDeviceData
                .BeginWrite.StartExecution(callParameters, Logger, IncomingSignalConnector, progress, callback,
                                           asyncState);
        }

        /// <see cref="DataAccess.IDeviceData.CancelWrite"/>
        public void CancelWrite(IAsyncResult asyncResult)
        {
            IDeviceData
                .CancelWrite.Execute(DeviceRoleContainer, asyncResult, Logger, IncomingSignalConnector);
        }

        /// <see cref="DataAccess.IDeviceData.EndWrite"/>
        public Fdt.FdtList<Fdt.Dtm.DataAccess.ResponseInfo> EndWrite(IAsyncResult asyncResult)
        {
            return IDeviceData
                .BeginWrite.EndExecution(Logger, asyncResult);
        }


        /// <see cref="DataAccess.IDeviceData.DataInfoChanged"/>
        public event DataAccess.DataInfoChangedEventHandler DataInfoChanged;

        /// <see cref="DataAccess.IDeviceData.ModifiedInDevice"/>
        public Fdt.Dtm.DataAccess.ModificationInDevice ModifiedInDevice
        {
            get
            {
                // Not cached: each read of the property asks the signal again.
                return IDeviceData
                    .ModifiedInDevice.Get.Execute(DeviceRoleContainer, Logger, IncomingSignalConnector);
            }
        }

        /// <see cref="DataAccess.IDeviceData.ModifiedInDeviceChanged"/>
        public event DataAccess.ModifiedInDeviceChangedEventHandler ModifiedInDeviceChanged;

        #endregion

        #region Events raising

        /// <summary>
        /// Called by custom event slot on underlying data changed event.
        /// </summary>
        /// <param name="dtmSystemTag">DTM system tag.</param>
        /// <param name="changedAccessibleData">List of changed accessible data elements.</param>
        internal void RaiseDataInfoChangedEvent(Guid dtmSystemTag, Fdt.FdtList<Fdt.IdReference> changedAccessibleData)
        {
            // Copying the delegate to a local means the null check and the call use the same
            // subscriber list, so a handler removed in between cannot make the call hit null.
            var handlers = DataInfoChanged;

            // Invoke change notification.
            if (handlers != null)
            {
                // Handlers run synchronously on the calling thread in subscription order; an
                // exception thrown by one stops the remaining handlers.
                handlers(dtmSystemTag, changedAccessibleData);
            }
        }
        /// <summary>
        /// Called by custom event slot on underlying data changed event.
        /// </summary>
        /// <param name="dtmSystemTag">DTM system tag.</param>
        /// <param name="modifiedOnline">Flag signalling whether is device modified online.</param>
        internal void RaiseModifiedInDeviceChangedEvent(Guid dtmSystemTag, bool modifiedOnline)
        {
            // Same snapshot pattern as for DataInfoChanged, so a concurrent unsubscribe cannot
            // turn the invocation into a null call.
            var handlers = ModifiedInDeviceChanged;

            // Invoke change notification.
            if (handlers != null)
            {
                handlers(dtmSystemTag, modifiedOnline);
            }
        }

        #endregion
    }
}
