/*
 * Exposes the comparison operations of a DTM proxy as signals. Each public call checks disposal,
 * wraps the original proxy and its arguments in a parameter object, and passes it to the signal
 * execution extensions with this adapter's logger and incoming signal connector. Instance data
 * comparison and device data comparison each follow the asynchronous Begin/Cancel/End pattern.
 * Begin starts a signal and returns the IAsyncResult that Cancel and End must later receive.
 */
namespace Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement
{
    using System;

    using Fdt.Exceptions;
    using Fdt.Dtm.Comparison;
    using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
    using Fdt.Dtm.CommonComponent.Core.Signals;

    using Fdt.Frame.Storage;

    using DtmProxySignals = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy;

    internal class DtmProxyComparisonSignalAdapter : DtmProxySubInterfaceSignalAdapter, IComparison
    {
        #region Constructors

        public DtmProxyComparisonSignalAdapter(DtmProxySignalAdapter dtmProxySignalAdapter)
            : base(dtmProxySignalAdapter)
        {
        }

        #endregion


        #region Members

        #region Public methods

        /// <summary>
        /// Starts the comparison against the given dataset as a signal whose result type is
        /// ComparisonResult. Progress, callback and asyncState are passed through to the execution,
        /// so the caller is notified as with any IAsyncResult-based call.
        /// </summary>
        public IAsyncResult BeginInstanceDataCompare(IDataset datasetToCompare, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            this.CheckDisposed();
            var beginInstanceDataCompareParameters = new Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IComparison.BeginInstanceDataCompareParameters(this.OriginalDtmProxy, datasetToCompare);
            return DtmProxySignals.IComparison.BeginInstanceDataCompare.StartExecution<DtmProxySignals.IComparison, DtmProxySignals.IComparison.BeginInstanceDataCompareParameters, ComparisonResult>(beginInstanceDataCompareParameters, this.Logger, this.IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelInstanceDataCompare(IAsyncResult asyncResult)
        {
            this.CheckDisposed();
            // Cancel parameters carry only the proxy. The operation to stop is identified by the
            // asyncResult that is handed to Execute alongside them.
            var parameters = new DtmProxySignals.DtmProxyCancelSignalParameters(this.OriginalDtmProxy);
            DtmProxySignals.IComparison.CancelInstanceDataCompare.Execute<DtmProxySignals.IComparison, DtmProxySignals.DtmProxyCancelSignalParameters, VoidSignalResult>(parameters, asyncResult, this.Logger, this.IncomingSignalConnector);
        }

        public ComparisonResult EndInstanceDataCompare(IAsyncResult asyncResult)
        {
            this.CheckDisposed();
            // End must name the same signal, parameter type and result type that Begin used in
            // StartExecution. That is how the IAsyncResult from BeginInstanceDataCompare resolves
            // to its ComparisonResult.
            return DtmProxySignals.IComparison.BeginInstanceDataCompare.EndExecution<DtmProxySignals.IComparison, DtmProxySignals.IComparison.BeginInstanceDataCompareParameters, ComparisonResult>(this.Logger, asyncResult);
        }

        public IAsyncResult BeginDeviceDataCompare(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            this.CheckDisposed();
            // Unlike the instance comparison, no dataset is passed, so the parameters hold only
            // the original proxy.
            var beginDeviceDataCompareParameters = new Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IComparison.BeginDeviceDataCompareParameters(this.OriginalDtmProxy);
            return DtmProxySignals.IComparison.BeginDeviceDataCompare.StartExecution<DtmProxySignals.IComparison, DtmProxySignals.IComparison.BeginDeviceDataCompareParameters, ComparisonResult>(beginDeviceDataCompareParameters, this.Logger, this.IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelDeviceDataCompare(IAsyncResult asyncResult)
        {
            this.CheckDisposed();
            var parameters = new DtmProxySignals.DtmProxyCancelSignalParameters(this.OriginalDtmProxy);
            DtmProxySignals.IComparison.CancelDeviceDataCompare.Execute<DtmProxySignals.IComparison, DtmProxySignals.DtmProxyCancelSignalParameters, VoidSignalResult>(parameters, asyncResult, this.Logger, this.IncomingSignalConnector);
        }

        public ComparisonResult EndDeviceDataCompare(IAsyncResult asyncResult)
        {
            this.CheckDisposed();
            // Ends the BeginDeviceDataCompare signal rather than a signal of its own, so the type
            // arguments here must match those in BeginDeviceDataCompare.
            return DtmProxySignals.IComparison.BeginDeviceDataCompare.EndExecution<DtmProxySignals.IComparison, DtmProxySignals.IComparison.BeginDeviceDataCompareParameters, ComparisonResult>(this.Logger, asyncResult);
        }

        #endregion
        #endregion
    }
}
