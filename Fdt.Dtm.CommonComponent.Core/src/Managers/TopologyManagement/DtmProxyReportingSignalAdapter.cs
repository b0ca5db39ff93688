using System;

using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Reporting;
using Fdt.Frame;

using DtmProxyCancelSignalParameters = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.DtmProxyCancelSignalParameters;
using ReportingSignal = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IReporting;

namespace Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement
{
/// <summary>
/// Signal wrapper for the reporting interface.
/// </summary>
internal class DtmProxyReportingSignalAdapter : DtmProxySubInterfaceSignalAdapter, IReporting
{
    /// <summary>
    /// Initializes a new instance of the DtmProxyReportingSignalAdapter class.
    /// </summary>
    /// <param name="dtmProxySignalAdapter">The signal controller that created this signal adapter.</param>
    public DtmProxyReportingSignalAdapter(DtmProxySignalAdapter dtmProxySignalAdapter)
        : base(dtmProxySignalAdapter)
    {
    }

    /// <summary>
    /// Begin operation: generatereport.
    /// </summary>
    /// <param name="reportId">report Id.</param>
    /// <param name="directoryPath">Directory Path.</param>
    /// <param name="progress">Progress callback.</param>
    /// <param name="callback">callback.</param>
    /// <param name="asyncState">async State.</param>
    /// <returns>IAsyncResult instance of begin.</returns>
    public IAsyncResult BeginGenerateReport(
        int reportId, Uri directoryPath, ProgressCallback progress, AsyncCallback callback, object asyncState)
    {
        this.CheckDisposed();

        ReportingSignal.BeginGenerateReportParameters parameters =
            new ReportingSignal.BeginGenerateReportParameters(this.OriginalDtmProxy, reportId, directoryPath);
        return SignalExecutionExtension.StartExecution
            <ReportingSignal, ReportingSignal.BeginGenerateReportParameters, string>(
            ReportingSignal.BeginGenerateReport, parameters, this.Logger, this.IncomingSignalConnector, progress, callback, asyncState);
    }

    /// <summary>
    /// End operation: generatereport.
    /// </summary>
    /// <param name="asyncResult">IAsyncResult instance of the executed begin.</param>
    /// <returns>generated report, returns the path to the primary file, i.e. the file to be displayed.</returns>
    public string EndGenerateReport(IAsyncResult asyncResult)
    {
        this.CheckDisposed();

        return SignalExecutionExtension.EndExecution
            <ReportingSignal, ReportingSignal.BeginGenerateReportParameters, string>(
               ReportingSignal.BeginGenerateReport, this.Logger, asyncResult, true);
    }

    /// <summary>
    /// Cancel operation: generatereport.
    /// </summary>
    /// <param name="asyncResult">IAsyncResult instance of the executing begin (generatereport).</param>
    public void CancelGenerateReport(IAsyncResult asyncResult)
    {
        this.CheckDisposed();

        DtmProxyCancelSignalParameters parameters =
            new DtmProxyCancelSignalParameters(this.OriginalDtmProxy);
        SignalExecutionExtension.Execute
            <ReportingSignal, DtmProxyCancelSignalParameters, VoidSignalResult>(
                ReportingSignal.CancelGenerateReport, parameters, asyncResult, this.Logger, this.IncomingSignalConnector);
    }

    /// <summary>
    /// Gets the report info.
    /// </summary>
    public ReportInfo Reports
    {
        get
        {
            this.CheckDisposed();
            return SignalExecutionExtension.Execute
                   <ReportingSignal, IDtmProxy, ReportInfo>(
                   ReportingSignal.GetReports, this.OriginalDtmProxy, this.Logger, this.IncomingSignalConnector, true);
        }
    }
}
}
