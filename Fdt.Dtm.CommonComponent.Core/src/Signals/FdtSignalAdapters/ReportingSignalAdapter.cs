/*
 * Forwards report generation for one device role to signals, carrying the device role container in
 * every call. BeginGenerateReport starts generating one report into a directory and returns an
 * IAsyncResult. CancelGenerateReport and EndGenerateReport use that IAsyncResult to address the
 * same generation.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.Reporting;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    /// <summary>
    /// Implementation of <see cref="Fdt.Dtm.IReporting"/> interface.
    /// </summary>
    internal sealed class ReportingSignalAdapter : DeviceRoleSignalAdapter, IReporting
    {
        /// <summary>
        /// Initializes new instance of <see cref="ReportingSignalAdapter"/> class.
        /// </summary>
        /// <param name="parent">Parent signal adapter in DTM hierarchy.</param>
        public ReportingSignalAdapter(IDeviceRoleSignalAdapter parent)
            :
            base(parent)
        {
        }

        /// <see cref="Fdt.Dtm.IReporting.BeginGenerateReport"/>
        public IAsyncResult BeginGenerateReport(int reportId, Uri directoryPath, ProgressCallback progress, AsyncCallback callback,
                                                object asyncState)
        {
            // The report identifier and directory path go into the parameters exactly as given;
            // nothing here checks them.
            var callParameters = new FdtSignal.Dtm.IReporting.BeginGenerateReportParameters(DeviceRoleContainer, reportId, directoryPath);

            return FdtSignal.Dtm.IReporting
                           .BeginGenerateReport.StartExecution(callParameters, Logger, IncomingSignalConnector, progress, callback, asyncState);
        }

        /// <see cref="Fdt.Dtm.IReporting.CancelGenerateReport"/>
        public void CancelGenerateReport(IAsyncResult asyncResult)
        {
            FdtSignal.Dtm.IReporting
                .CancelGenerateReport.Execute(DeviceRoleContainer, asyncResult, Logger, IncomingSignalConnector);
        }

        /// <see cref="Fdt.Dtm.IReporting.EndGenerateReport"/>
        public string EndGenerateReport(IAsyncResult asyncResult)
        {
            // The generated report comes back as a string from the end step of the
            // BeginGenerateReport signal, matched by the IAsyncResult.
            return FdtSignal.Dtm.IReporting
                .BeginGenerateReport.EndExecution(Logger, asyncResult);
        }

        /// <see cref="Fdt.Dtm.IReporting.Reports"/>
        public ReportInfo Reports
        {
            get
            {
                // Not cached: each read asks the signal for the current report info.
                return FdtSignal.Dtm.IReporting
                           .Reports.Get.Execute(DeviceRoleContainer, Logger, IncomingSignalConnector);
            }
        }
    }
}
