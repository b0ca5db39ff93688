/*
 * Exposes a proxy's hardware information interface as signals. BeginHardwareScan starts a scan for
 * one protocol, CancelHardwareScan stops it by its IAsyncResult, and EndHardwareScan returns the
 * DeviceScanInfo. Each method checks disposal before anything else.
 */
namespace Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement
{
    using System;

    using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
    using Fdt.Dtm.CommonComponent.Core.Signals;
    using Fdt.Frame;

    using DtmProxySignals = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy;

    internal class DtmProxyHardwareInformationSignalAdapter : DtmProxySubInterfaceSignalAdapter, IHardwareInformation
    {
        #region Constructors

        public DtmProxyHardwareInformationSignalAdapter(DtmProxySignalAdapter dtmProxySignalAdapter)
            : base(dtmProxySignalAdapter)
        {
        }
        #endregion


        #region Members

        #region Public methods

        public IAsyncResult BeginHardwareScan(Guid protocolId, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            this.CheckDisposed();
            // The protocol id goes into the parameters with the original proxy. The result type
            // DeviceScanInfo is fixed here and repeated in EndHardwareScan.
            var beginHardwareScanParameters = new Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IHardwareInformation.BeginHardwareScanParameters(this.OriginalDtmProxy, protocolId);
            return DtmProxySignals.IHardwareInformation.BeginHardwareScan.StartExecution<DtmProxySignals.IHardwareInformation, DtmProxySignals.IHardwareInformation.BeginHardwareScanParameters, DeviceScanInfo>(beginHardwareScanParameters, this.Logger, this.IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelHardwareScan(IAsyncResult asyncResult)
        {
            this.CheckDisposed();
            // Uses the same shared cancel parameters as the other proxy adapters, holding just the
            // proxy. The scan to stop is chosen by asyncResult.
            var parameters = new DtmProxySignals.DtmProxyCancelSignalParameters(this.OriginalDtmProxy);
            DtmProxySignals.IHardwareInformation.CancelHardwareScan.Execute<DtmProxySignals.IHardwareInformation, DtmProxySignals.DtmProxyCancelSignalParameters, VoidSignalResult>(parameters, asyncResult, this.Logger, this.IncomingSignalConnector);
        }

        public DeviceScanInfo EndHardwareScan(IAsyncResult asyncResult)
        {
            this.CheckDisposed();
            // Completes the BeginHardwareScan signal, so asyncResult must be the one that
            // BeginHardwareScan returned.
            return DtmProxySignals.IHardwareInformation.BeginHardwareScan.EndExecution<DtmProxySignals.IHardwareInformation, DtmProxySignals.IHardwareInformation.BeginHardwareScanParameters, DeviceScanInfo>(this.Logger, asyncResult);
        }
        #endregion
        #endregion
    }
}
