/*
 * Exposes the DTM messaging interface of a proxy as signals. Sending messages follows the
 * Begin/Cancel/End pattern: the request list is packed alongside the original proxy, Cancel
 * identifies the operation by its IAsyncResult, and End completes the Begin signal. The private
 * message types are fetched by a synchronous signal. Each member checks disposal before building
 * parameters.
 */
namespace Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement
{
    using System;

    using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
    using Fdt.Dtm.CommonComponent.Core.Signals;
    using Fdt.Frame;

    using DtmProxySignals = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy;

    internal class DtmProxyDtmMessagingSignalAdapter : DtmProxySubInterfaceSignalAdapter, IDtmMessaging
    {
        #region Constructors

        public DtmProxyDtmMessagingSignalAdapter(DtmProxySignalAdapter dtmProxySignalAdapter)
            : base(dtmProxySignalAdapter)
        {
        }
        #endregion


        #region Members

        #region Public methods

        public IAsyncResult BeginSendMessages(FdtList<DtmRequestMessage> requests, ProgressCallback<FdtList<DtmResponseMessage>> progress, AsyncCallback callback, object asyncState)
        {
            this.CheckDisposed();
            var beginSendMessagesParameters = new Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmMessaging.BeginSendMessagesParameters(this.OriginalDtmProxy, requests);
            // The response list type appears both as the signal's result and in the progress
            // callback. Intermediate progress and the final result therefore share the
            // FdtList<DtmResponseMessage> shape.
            return DtmProxySignals.IDtmMessaging.BeginSendMessages.StartExecution<DtmProxySignals.IDtmMessaging, DtmProxySignals.IDtmMessaging.BeginSendMessagesParameters, FdtList<DtmResponseMessage>>(beginSendMessagesParameters, this.Logger, this.IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelSendMessages(IAsyncResult asyncResult)
        {
            this.CheckDisposed();
            var parameters = new DtmProxySignals.DtmProxyCancelSignalParameters(this.OriginalDtmProxy);
            // Cancel parameters hold only the proxy, and the asyncResult argument selects the send
            // operation to stop.
            DtmProxySignals.IDtmMessaging.CancelSendMessages.Execute<DtmProxySignals.IDtmMessaging, DtmProxySignals.DtmProxyCancelSignalParameters, VoidSignalResult>(parameters, asyncResult, this.Logger, this.IncomingSignalConnector);
        }

        public FdtList<DtmResponseMessage> EndSendMessages(IAsyncResult asyncResult)
        {
            this.CheckDisposed();
            // Must receive the IAsyncResult from BeginSendMessages, whose signal and type
            // arguments it repeats.
            return DtmProxySignals.IDtmMessaging.BeginSendMessages.EndExecution<DtmProxySignals.IDtmMessaging, DtmProxySignals.IDtmMessaging.BeginSendMessagesParameters, FdtList<DtmResponseMessage>>(this.Logger, asyncResult);
        }
        public DtmMessageTypes PrivateMessageTypes
        {
            get
            {
                this.CheckDisposed();
                // Every read of this property runs a synchronous signal, and the value is not
                // stored on the adapter. Unlike ModifiedInDevice in the device data adapter, the
                // proxy is wrapped in a parameter object here.
                var parameters = new Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmMessaging.GetPrivateMessageTypesParameters(this.OriginalDtmProxy);
                return DtmProxySignals.IDtmMessaging.GetPrivateMessageTypes.Execute<DtmProxySignals.IDtmMessaging, DtmProxySignals.IDtmMessaging.GetPrivateMessageTypesParameters, DtmMessageTypes>(parameters, this.Logger, this.IncomingSignalConnector);
            }
        }
        #endregion
        #endregion
    }
}
