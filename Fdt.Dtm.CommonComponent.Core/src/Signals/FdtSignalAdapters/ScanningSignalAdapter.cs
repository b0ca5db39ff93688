/*
 * Runs device scans on one channel as signal executions. BeginScanRequest packs the channel id and
 * the request and starts the scan signal with the caller's progress and completion callbacks.
 * CancelScanRequest and EndScanRequest take the IAsyncResult from that start.
 */
using System;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Exceptions;
using IScanning = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.ICommunicationChannel.ChildChannel.IScanning;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    internal sealed class ScanningSignalAdapter : SignalAdapter, Fdt.Communication.IScanning
    {
        // Construction ---------------------------------------------------------
        public ScanningSignalAdapter(String channelId, ISignalAdapter parent) : base(parent)
        {
            // Null and empty ids are rejected; whitespace-only ids pass.
            if (String.IsNullOrEmpty(channelId))
            {
                throw new ArgumentException("Channel identifier cannot be empty or null.", "channelId");
            }
            _ChannelId = channelId;
        }

        public IAsyncResult BeginScanRequest(ScanRequest request, ProgressCallback<FdtList<DeviceScanInfo>> progress, AsyncCallback callback, Object asyncState)
        {
            var lParameters = new IScanning.BeginScanRequestParameters(_ChannelId, request);
            // Progress reports carry lists of device scan info, using the generic
            // ProgressCallback.
            return IScanning.BeginScanRequest.StartExecution(lParameters, Logger, IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelScanRequest(IAsyncResult asyncResult)
        {
            IScanning.CancelScanRequest.Execute(asyncResult, Logger, IncomingSignalConnector);
        }

        public FdtList<DeviceScanInfo> EndScanRequest(IAsyncResult asyncResult)
        {
     
            // The result is read from the BeginScanRequest execution, so the IAsyncResult must be
            // one that BeginScanRequest returned.
            return IScanning.BeginScanRequest.EndExecution(Logger, asyncResult, true);
            
        }

        // Fields ---------------------------------------------------------------
        private readonly String _ChannelId;
    }
}
