/*
 * Exposes the device data interface of a DTM proxy as signals and relays its two change
 * notifications as events. Reads, writes and data info requests each use the Begin/Cancel/End
 * pattern. Begin checks disposal, packs the original proxy and any request list into parameters,
 * and starts a signal through this adapter's incoming connector. Cancel sends the shared cancel
 * parameters together with the IAsyncResult, and End finishes the work through the Begin signal.
 * The On methods post change notifications as asynchronous signals on the execution engine's
 * connector, while the Raise methods invoke the subscribed handlers directly.
 */
namespace Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement
{
    using System;

    using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
    using Fdt.Dtm.CommonComponent.Core.Signals;
    using Fdt.Frame;
    using Fdt.Dtm.DataAccess;

    using DtmProxySignals = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy;
    using DtmProxyFdtSignals = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.DtmProxy;

    internal class DtmProxyDeviceDataSignalAdapter : DtmProxySubInterfaceSignalAdapter, IDeviceData
    {
        #region Constructors

        public DtmProxyDeviceDataSignalAdapter(DtmProxySignalAdapter dtmProxySignalAdapter)
            : base(dtmProxySignalAdapter)
        {
        }
        #endregion


        #region Members

        #region Public properties

        public ModificationInDevice ModifiedInDevice
        {
            get
            {
                this.CheckDisposed();
                // Nothing is cached: each get sends a signal and returns the ModificationInDevice
                // it yields. The signal takes the original proxy itself as its parameter, not a
                // parameter object.
                return DtmProxySignals.IDeviceData.GetModifiedInDevice.Execute<DtmProxySignals.IDeviceData, IDtmProxy, ModificationInDevice>(this.OriginalDtmProxy, this.Logger, this.IncomingSignalConnector);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised by RaiseDataInfoChangedEvent with the DTM system tag and the list of changed data
        /// references.
        /// </summary>
        public event DataInfoChangedEventHandler DataInfoChanged;

        /// <summary>
        /// Raised by RaiseModifiedInDeviceChangedEvent with the DTM system tag and the
        /// modifiedOnline flag.
        /// </summary>
        public event ModifiedInDeviceChangedEventHandler ModifiedInDeviceChanged;

        #endregion
        #region Public methods

        public IAsyncResult BeginGetDataInfo(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            this.CheckDisposed();
            var beginGetDataInfoParameter = new Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData.BeginGetDataInfoParameters(this.OriginalDtmProxy);
            // The result type is DataInfo, and EndGetDataInfo must use the same signal and type
            // arguments to collect it.
            return DtmProxySignals.IDeviceData.BeginGetDataInfo.StartExecution<DtmProxySignals.IDeviceData, DtmProxySignals.IDeviceData.BeginGetDataInfoParameters, DataInfo>(beginGetDataInfoParameter, this.Logger, this.IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelGetDataInfo(IAsyncResult asyncResult)
        {
            this.CheckDisposed();
            var parameters = new DtmProxySignals.DtmProxyCancelSignalParameters(this.OriginalDtmProxy);
            DtmProxySignals.IDeviceData.CancelGetDataInfo.Execute<DtmProxySignals.IDeviceData, DtmProxySignals.DtmProxyCancelSignalParameters, VoidSignalResult>(parameters, asyncResult, this.Logger, this.IncomingSignalConnector);
        }

        public DataInfo EndGetDataInfo(IAsyncResult asyncResult)
        {
            this.CheckDisposed();
            // Must receive the IAsyncResult returned by BeginGetDataInfo. It ends the
            // BeginGetDataInfo signal, because there is no separate end signal.
            return DtmProxySignals.IDeviceData.BeginGetDataInfo.EndExecution<DtmProxySignals.IDeviceData, DtmProxySignals.IDeviceData.BeginGetDataInfoParameters, DataInfo>(this.Logger, asyncResult);
        }

        public IAsyncResult BeginRead(FdtList<ReadRequest> readRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState)
        {
            this.CheckDisposed();
            // The read requests travel inside the parameters. Both the result and the typed
            // progress callback carry an FdtList of ResponseInfo.
            var beginReadParameter = new Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData.BeginReadParameters(this.OriginalDtmProxy, readRequests);
            return DtmProxySignals.IDeviceData.BeginRead.StartExecution<DtmProxySignals.IDeviceData, DtmProxySignals.IDeviceData.BeginReadParameters, FdtList<ResponseInfo>>(beginReadParameter, this.Logger, this.IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelRead(IAsyncResult asyncResult)
        {
            this.CheckDisposed();
            var parameters = new DtmProxySignals.DtmProxyCancelSignalParameters(this.OriginalDtmProxy);
            DtmProxySignals.IDeviceData.CancelRead.Execute<DtmProxySignals.IDeviceData, DtmProxySignals.DtmProxyCancelSignalParameters, VoidSignalResult>(parameters, asyncResult, this.Logger, this.IncomingSignalConnector);
        }

        public FdtList<ResponseInfo> EndRead(IAsyncResult asyncResult)
        {
            this.CheckDisposed();
            // Ends the BeginRead signal with the same parameter and result types it was started
            // with.
            return DtmProxySignals.IDeviceData.BeginRead.EndExecution<DtmProxySignals.IDeviceData, DtmProxySignals.IDeviceData.BeginReadParameters, FdtList<ResponseInfo>>(this.Logger, asyncResult);
        }

        public IAsyncResult BeginWrite(FdtList<WriteRequest> writeRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState)
        {
            this.CheckDisposed();
            // Mirrors BeginRead but with write requests, and the responses come back as the same
            // ResponseInfo list type.
            var beginWriteParameter = new Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData.BeginWriteParameters(this.OriginalDtmProxy, writeRequests);
            return DtmProxySignals.IDeviceData.BeginWrite.StartExecution<DtmProxySignals.IDeviceData, DtmProxySignals.IDeviceData.BeginWriteParameters, FdtList<ResponseInfo>>(beginWriteParameter, this.Logger, this.IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelWrite(IAsyncResult asyncResult)
        {
            this.CheckDisposed();
            var parameters = new DtmProxySignals.DtmProxyCancelSignalParameters(this.OriginalDtmProxy);
            DtmProxySignals.IDeviceData.CancelWrite.Execute<DtmProxySignals.IDeviceData, DtmProxySignals.DtmProxyCancelSignalParameters, VoidSignalResult>(parameters, asyncResult, this.Logger, this.IncomingSignalConnector);
        }

        public FdtList<ResponseInfo> EndWrite(IAsyncResult asyncResult)
        {
            this.CheckDisposed();
            return DtmProxySignals.IDeviceData.BeginWrite.EndExecution<DtmProxySignals.IDeviceData, DtmProxySignals.IDeviceData.BeginWriteParameters, FdtList<ResponseInfo>>(this.Logger, asyncResult);
        }
        #endregion

        internal void RaiseDataInfoChangedEvent(Guid dtmSystemTag, FdtList<IdReference> changedAccessibleData)
        {
            // Copying the delegate to a local first means that a handler removed on another thread
            // between the null check and the call cannot leave a null delegate to invoke.
            var handler = this.DataInfoChanged;
            if (handler != null)
            {
                // Handlers run synchronously on the calling thread. An exception from one handler
                // propagates to the caller and skips later handlers in the invocation list.
                handler(dtmSystemTag, changedAccessibleData);
            }
        }

        internal void RaiseModifiedInDeviceChangedEvent(Guid dtmSystemTag, bool modifiedOnline)
        {
            // Uses the same local copy as RaiseDataInfoChangedEvent, for the same reason.
            var handler = this.ModifiedInDeviceChanged;
            if (handler != null)
            {
                handler(dtmSystemTag, modifiedOnline);
            }
        }

        internal void OnDataInfoChanged(Guid dtmSystemTag, FdtList<IdReference> changedAccessibleData)
        {
            // The parameters include this adapter together with the tag and the changed
            // references.
            var dataInfoChangedParameters = new DtmProxyFdtSignals.IDeviceData.DataInfoChangedParameters(this, dtmSystemTag, changedAccessibleData);
            // Sent with AsyncExecute through the execution engine's IncomingSignalConnector rather
            // than this adapter's own. The Begin, Cancel and End methods use the adapter's own
            // connector instead.
            DtmProxyFdtSignals.IDeviceData.DataInfoChanged.AsyncExecute<DtmProxyFdtSignals.IDeviceData, DtmProxyFdtSignals.IDeviceData.DataInfoChangedParameters, VoidSignalResult>(dataInfoChangedParameters, this.Logger, this.ExecutionEngine.IncomingSignalConnector);
        }

        internal void OnModifiedInDeviceChanged(Guid dtmSystemTag, bool modifiedOnline)
        {
            var modifiedInDeviceChangedParameters = new DtmProxyFdtSignals.IDeviceData.ModifiedInDeviceChangedParameters(this, dtmSystemTag, modifiedOnline);
            // Follows the same steps as OnDataInfoChanged, but carries the modifiedOnline flag
            // instead of a reference list.
            DtmProxyFdtSignals.IDeviceData.ModifiedInDeviceChanged.AsyncExecute<DtmProxyFdtSignals.IDeviceData, DtmProxyFdtSignals.IDeviceData.ModifiedInDeviceChangedParameters, VoidSignalResult>(modifiedInDeviceChangedParameters, this.Logger, this.ExecutionEngine.IncomingSignalConnector);
        }


        #endregion
    }
}
