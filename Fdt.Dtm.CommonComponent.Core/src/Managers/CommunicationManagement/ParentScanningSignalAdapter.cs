/*
 * Implements the scanning interface by sending each call as a signal through the interaction
 * controller's incoming signal connector instead of scanning directly. BeginScanRequest wraps the
 * request in a parameters object and starts an asynchronous execution that carries the caller's
 * progress callback, completion callback and state. EndScanRequest then reads the device list back
 * from the returned IAsyncResult. CancelScanRequest sends its own signal carrying that same
 * IAsyncResult. The logger and controller are fixed at construction and shared by the calls.
 */
using System;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using ChannelSignals = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.ParentCommunicationChannel;
using SignalExecutionExtension = Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension;

namespace Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement
{
    internal sealed class ParentScanningSignalAdapter : Fdt.Communication.IScanning
    {
        private readonly DtmLogger _Logger;
        private readonly InteractionController<DtmOnlineState> _InteractionController;

        /// <summary>
        /// Both dependencies are required, and a null for either one throws ArgumentNullException
        /// before any field is set.
        /// </summary>
        public ParentScanningSignalAdapter(DtmLogger logger, InteractionController<DtmOnlineState> interactionController)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (interactionController == null)
            {
                throw new ArgumentNullException("interactionController");
            }

            _Logger = logger;
            _InteractionController = interactionController;
        }

        public IAsyncResult BeginScanRequest(ScanRequest request, ProgressCallback<FdtList<DeviceScanInfo>> progress,
                                             AsyncCallback callback, object asyncState)
        {
            var parameter = new ChannelSignals.IScanning.BeginScanRequestParameters(request);

            // The progress callback is typed to the device list, so partial scan results can be
            // reported before EndScanRequest returns.
            return SignalExecutionExtension.StartExecution(ChannelSignals.IScanning.BeginScanRequest, parameter,
                _Logger, _InteractionController.IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelScanRequest(IAsyncResult asyncResult)
        {
            SignalExecutionExtension.Execute(ChannelSignals.IScanning.CancelScanRequest, asyncResult, _Logger, _InteractionController.IncomingSignalConnector);
        }

        public FdtList<DeviceScanInfo> EndScanRequest(IAsyncResult asyncResult)
        {
            // The result is looked up with the BeginScanRequest signal, not a separate end signal,
            // so the IAsyncResult passed in must come from BeginScanRequest.
            return SignalExecutionExtension.EndExecution(ChannelSignals.IScanning.BeginScanRequest, _Logger, asyncResult, true);
        }
    }
}
