/*
 * Exposes a DTM proxy's instance-data interface by turning each call into a signal. Data-info
 * queries, reads and writes build a parameter object around OriginalDtmProxy. They hand it, with
 * the inherited Logger and IncomingSignalConnector, to a custom-code signal. The asynchronous
 * calls follow a Begin/Cancel/End pattern in which each End finishes the signal its Begin started.
 * Change notifications flow the other way: the On methods post FdtSignal signals asynchronously
 * with this adapter as source, and the Raise methods fire the matching public events. Every public
 * member runs CheckDisposed before doing any work.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.Signals;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.DtmProxy;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.DataAccess;
using Fdt.Exceptions;
using Fdt.Frame;
using CustomCodeInstanceData = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IInstanceData;
using FdtSignalInstanceData = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.DtmProxy.IInstanceData;

namespace Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement
{
    /// <summary>
    /// Gets its proxy, logger and connectors from the base class, which is built from the parent
    /// DtmProxySignalAdapter passed to the constructor; this type only adds the instance-data
    /// members.
    /// </summary>
    internal class DtmProxyInstanceDataSignalAdapter : DtmProxySubInterfaceSignalAdapter, Fdt.Dtm.DataAccess.IInstanceData
    {
        #region constructor

        public DtmProxyInstanceDataSignalAdapter(DtmProxySignalAdapter dtmProxySignalAdapter)
            : base(dtmProxySignalAdapter)
        {
        }

        #endregion constructor

        #region public methods

        /// <summary>
        /// Starts data-info retrieval without waiting for it; the returned IAsyncResult is what
        /// CancelGetDataInfo and EndGetDataInfo take, and progress, callback and asyncState go to
        /// the signal execution unchanged.
        /// </summary>
        public IAsyncResult BeginGetDataInfo(Fdt.ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            CheckDisposed();
            var parameters = new CustomCodeInstanceData.BeginGetDataInfoParameters(OriginalDtmProxy);
            return CustomCodeInstanceData.BeginGetDataInfo.StartExecution(parameters, Logger, IncomingSignalConnector,
                                                                 progress,
                                                                 callback, asyncState);
        }

        public void CancelGetDataInfo(IAsyncResult asyncResult)
        {
            CheckDisposed();
            // Cancel parameters hold only the proxy; the pending call is given by the asyncResult
            // passed next to them.
            var parameters = new DtmProxyCancelSignalParameters(OriginalDtmProxy);
            CustomCodeInstanceData.CancelGetDataInfo.Execute(parameters, asyncResult,
                                                    Logger,
                                                    IncomingSignalConnector);
        }

        public DataInfo EndGetDataInfo(IAsyncResult asyncResult)
        {
            CheckDisposed();
            // Ends through the BeginGetDataInfo signal, not a separate End signal, so asyncResult
            // has to be one returned by BeginGetDataInfo.
            return CustomCodeInstanceData.BeginGetDataInfo.EndExecution(Logger, asyncResult);
        }

        public IAsyncResult BeginRead(FdtList<ReadRequest> readRequests, ProgressCallback<FdtList<ResponseInfo>> progress,
                                      AsyncCallback callback, object asyncState)
        {
            CheckDisposed();
            // The request list goes into the parameters as given; progress is typed on the same
            // FdtList<ResponseInfo> that EndRead returns.
            var parameters = new CustomCodeInstanceData.BeginReadParameters(OriginalDtmProxy, readRequests);
            return CustomCodeInstanceData.BeginRead.StartExecution(parameters, Logger, IncomingSignalConnector,
                                                          progress,
                                                          callback, asyncState);
        }

        public void CancelRead(IAsyncResult asyncResult)
        {
            CheckDisposed();
            var parameters = new DtmProxyCancelSignalParameters(OriginalDtmProxy);
            CustomCodeInstanceData.CancelRead.Execute(parameters, asyncResult, Logger,
                                             IncomingSignalConnector);
        }

        public FdtList<ResponseInfo> EndRead(IAsyncResult asyncResult)
        {
            CheckDisposed();
            // Collects the result from the BeginRead signal, so only an asyncResult from BeginRead
            // fits here.
            return CustomCodeInstanceData.BeginRead.EndExecution(Logger, asyncResult);
        }

        public IAsyncResult BeginWrite(FdtList<WriteRequest> writeRequests, ProgressCallback<FdtList<ResponseInfo>> progress,
                                       AsyncCallback callback, object asyncState)
        {
            CheckDisposed();
            // Mirrors BeginRead with write requests; the paired CancelWrite and EndWrite work on
            // the IAsyncResult returned here.
            var parameters = new CustomCodeInstanceData.BeginWriteParameters(OriginalDtmProxy, writeRequests);
            return CustomCodeInstanceData.BeginWrite.StartExecution(parameters, Logger, IncomingSignalConnector,
                                                          progress,
                                                          callback, asyncState);
        }

        public void CancelWrite(IAsyncResult asyncResult)
        {
            CheckDisposed();
            var parameters = new DtmProxyCancelSignalParameters(OriginalDtmProxy);
            CustomCodeInstanceData.CancelWrite.Execute(parameters, asyncResult, Logger,
                                              IncomingSignalConnector);
        }

        public FdtList<ResponseInfo> EndWrite(IAsyncResult asyncResult)
        {
            CheckDisposed();
            return CustomCodeInstanceData.BeginWrite.EndExecution(Logger, asyncResult);
        }

        #endregion public methods

        #region public properties

        public ModificationInDtm ModifiedInDtm
        {
            get
            {
                CheckDisposed();
                // Runs a synchronous signal on every get, so each read of the property is a fresh
                // query and nothing is cached in the adapter.
                return CustomCodeInstanceData.GetModifiedInDtm.Execute(OriginalDtmProxy, Logger,
                                                              IncomingSignalConnector);
            }
        }

        #endregion public properties

        #region raising events

        public event DataInfoChangedEventHandler DataInfoChanged;
        public event ModifiedInDtmChangedEventHandler ModifiedInDtmChanged;
        /// <summary>
        /// Shares the DataInfoChanged handler type, so value-change subscribers also receive the
        /// system tag and the list of changed data references.
        /// </summary>
        public event DataInfoChangedEventHandler DataValueChanged;

        internal void RaiseDataInfoChangedEvent(Guid dtmSystemTag, FdtList<IdReference> changedAccessibleData)
        {
            // Copying the delegate to a local before the null check stops a handler removed on
            // another thread between check and call from causing a null invocation; with no
            // subscribers nothing happens.
            DataInfoChangedEventHandler dataInfoChangedEvent = DataInfoChanged;
            if (dataInfoChangedEvent != null) dataInfoChangedEvent(dtmSystemTag, changedAccessibleData);
        }

        internal void RaiseModifiedInDtmChangedEvent(Guid dtmSystemTag, bool modifiedInDtm)
        {
            ModifiedInDtmChangedEventHandler modifiedInDtmChangedEvent = ModifiedInDtmChanged;
            if (modifiedInDtmChangedEvent != null) modifiedInDtmChangedEvent(dtmSystemTag, modifiedInDtm);
        }

        internal void RaiseDataValueChangedEvent(Guid dtmSystemTag, FdtList<IdReference> changedAccessibleData)
        {
            DataInfoChangedEventHandler dataValueChangedEvent = DataValueChanged;
            if (dataValueChangedEvent != null) dataValueChangedEvent(dtmSystemTag, changedAccessibleData);
        }

        internal void OnDataInfoChanged(Guid dtmSystemTag, FdtList<IdReference> changedAccessibleData)
        {
            // Does not fire DataInfoChanged itself: it posts the DataInfoChanged FdtSignal
            // asynchronously with this adapter as source, through the execution engine's
            // IncomingSignalConnector.
            var parameters = new FdtSignalInstanceData.DataInfoChangedParameters(this, dtmSystemTag, changedAccessibleData);
            FdtSignalInstanceData.DataInfoChanged.AsyncExecute(parameters, Logger,
                                                       ExecutionEngine.IncomingSignalConnector);
        }

        internal void OnDataValueChanged(Guid dtmSystemTag, FdtList<IdReference> changedAccessibleData)
        {
            var parameters = new FdtSignalInstanceData.DataValueChangedParameters(this, dtmSystemTag, changedAccessibleData);
            FdtSignalInstanceData.DataValueChanged.AsyncExecute(parameters, Logger,
                                                        ExecutionEngine.IncomingSignalConnector);
        }

        internal void OnModifiedInDtmChanged(Guid dtmSystemTag, bool modifiedInDtm)
        {
            var parameters = new FdtSignalInstanceData.ModifiedInDtmChangedParameters(this, dtmSystemTag, modifiedInDtm);
            FdtSignalInstanceData.ModifiedInDtmChanged.AsyncExecute(parameters, Logger,
                                                            ExecutionEngine.IncomingSignalConnector);
        }

        #endregion raising events
    }
}
