/*
 * Routes hardware scanning to signals without any device role or channel context.
 * BeginHardwareScan starts a scan for one protocol and returns an IAsyncResult, which
 * CancelHardwareScan and EndHardwareScan both take to address that scan.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    /// <summary>
    /// Implementation of <see cref="Fdt.Dtm.IHardwareInformation"/> interface.
    /// </summary>
    internal sealed class HardwareInformationSignalAdapter : SignalAdapter, IHardwareInformation
    {
        /// <summary>
        /// Initializes new instance of <see cref="HardwareInformationSignalAdapter"/> class.
        /// </summary>
        /// <param name="parent">Parent signal adapter in DTM hierarchy.</param>
        public HardwareInformationSignalAdapter(ISignalAdapter parent)
            :
            base(parent)
        {
        }

        /// <see cref="Fdt.Dtm.IHardwareInformation.BeginHardwareScan"/>
        public IAsyncResult BeginHardwareScan(Guid protocolId, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // Only the protocol identifier is sent; nothing else from this adapter goes into the
            // parameters.
            var callParameters = new FdtSignal.Dtm.IHardwareInformation.BeginHardwareScanParameters(protocolId);

            return FdtSignal.Dtm.IHardwareInformation
                            .BeginHardwareScan.StartExecution(callParameters, Logger, IncomingSignalConnector, progress, callback,
                                                              asyncState);
        }

        /// <see cref="Fdt.Dtm.IHardwareInformation.CancelHardwareScan"/>
        public void CancelHardwareScan(IAsyncResult asyncResult)
        {
            FdtSignal.Dtm.IHardwareInformation.CancelHardwareScan.Execute(asyncResult, Logger, IncomingSignalConnector);
        }

        /// <see cref="Fdt.Dtm.IHardwareInformation.EndHardwareScan"/>
        public DeviceScanInfo EndHardwareScan(IAsyncResult asyncResult)
        {
            // The scan result is read back through the BeginHardwareScan signal's end step using
            // the IAsyncResult, not through a separate end signal.
            return FdtSignal.Dtm.IHardwareInformation.BeginHardwareScan.EndExecution(Logger, asyncResult);
        }
    }
}
