/*
 * Implements IComparison through two begin/cancel/end triples carried over signals. One compares
 * against a given dataset and the other compares device data. Each Begin method builds its
 * parameters from the device role container, starts its signal with the inherited Logger and
 * IncomingSignalConnector, and passes progress, callback and state on. It returns the
 * IAsyncResult. The matching End method finishes that same signal to obtain a ComparisonResult,
 * and each Cancel method executes a separate signal with the container and the result.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.Comparison;
using Fdt.Frame.Storage;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    internal sealed class ComparisonSignalAdapter : DeviceRoleSignalAdapter, IComparison
    {
        public ComparisonSignalAdapter(IDeviceRoleSignalAdapter parent)
            : base(parent)
        {
        }

        public IAsyncResult BeginInstanceDataCompare(IDataset datasetToCompare, Fdt.ProgressCallback progress, AsyncCallback callback, Object asyncState)
        {
            // The dataset to compare is carried in the parameters alongside the device role
            // container.
            FdtSignal.Dtm.IComparison.BeginInstanceDataCompareParameters parametersInstance = new FdtSignal.Dtm.IComparison.BeginInstanceDataCompareParameters(DeviceRoleContainer, datasetToCompare);
            return FdtSignal.Dtm.IComparison.BeginInstanceDataCompare.StartExecution<FdtSignal.Dtm.IComparison, FdtSignal.Dtm.IComparison.BeginInstanceDataCompareParameters, ComparisonResult>(parametersInstance, Logger, IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelInstanceDataCompare(System.IAsyncResult asyncResult)
        {
            // Cancelling uses its own signal and does not end BeginInstanceDataCompare; the result
            // is still obtained through EndInstanceDataCompare.
            FdtSignal.Dtm.IComparison.CancelInstanceDataCompare.Execute<FdtSignal.Dtm.IComparison, VoidSignalResult>(DeviceRoleContainer, asyncResult, Logger, IncomingSignalConnector);
        }

        public ComparisonResult EndInstanceDataCompare(System.IAsyncResult asyncResult)
        {
            // The generic arguments must match those used in BeginInstanceDataCompare, or the
            // result would not match the started execution.
            return FdtSignal.Dtm.IComparison.BeginInstanceDataCompare.EndExecution<FdtSignal.Dtm.IComparison, FdtSignal.Dtm.IComparison.BeginInstanceDataCompareParameters, ComparisonResult>(Logger, asyncResult, true);
        }

        public IAsyncResult BeginDeviceDataCompare(Fdt.ProgressCallback progress, AsyncCallback callback, Object asyncState)
        {
            // Device comparison needs no extra input, so it uses the generic device role access
            // parameters instead of a comparison-specific type.
            FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters parametersInstance = new FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters(DeviceRoleContainer);
            return FdtSignal.Dtm.IComparison.BeginDeviceDataCompare.StartExecution<FdtSignal.Dtm.IComparison, FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters, ComparisonResult>(parametersInstance, Logger, IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelDeviceDataCompare(System.IAsyncResult asyncResult)
        {
            // This is the device-data counterpart of CancelInstanceDataCompare, with its own
            // signal.
            FdtSignal.Dtm.IComparison.CancelDeviceDataCompare.Execute<FdtSignal.Dtm.IComparison, VoidSignalResult>(DeviceRoleContainer, asyncResult, Logger, IncomingSignalConnector);
        }

        public ComparisonResult EndDeviceDataCompare(System.IAsyncResult asyncResult)
        {
            // This finishes BeginDeviceDataCompare with DeviceRoleAccessParameters, matching the
            // types given when it was started.
            return FdtSignal.Dtm.IComparison.BeginDeviceDataCompare.EndExecution<FdtSignal.Dtm.IComparison, FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters, ComparisonResult>(Logger, asyncResult, true);
        }
    }
}
