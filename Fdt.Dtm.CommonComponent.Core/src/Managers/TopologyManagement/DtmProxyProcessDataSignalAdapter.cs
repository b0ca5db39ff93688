using System;

using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.IO;

using ProcessDataSignal = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IProcessData;
using ProcessDataEventSignal = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.DtmProxy.IProcessData;

namespace Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement
{
/// <summary>
/// Signal wrapper for the processdata interface.
/// </summary>
internal class DtmProxyProcessDataSignalAdapter : DtmProxySubInterfaceSignalAdapter, IProcessData
{
    /// <summary>
    /// Initializes a new instance of the DtmProxyProcessDataSignalAdapter class.
    /// </summary>
    /// <param name="dtmProxySignalAdapter">The signal controller that created this signal adapter.</param>
    public DtmProxyProcessDataSignalAdapter(DtmProxySignalAdapter dtmProxySignalAdapter)
        : base(dtmProxySignalAdapter)
    {
    }

    /// <summary>
    /// Begin operation: getprocessdata.
    /// </summary>
    /// <param name="protocolId">protocol Id.</param>
    /// <param name="callback">callback.</param>
    /// <param name="asyncState">async State.</param>
    /// <returns>IAsyncResult instance of begin.</returns>
    public IAsyncResult BeginGetProcessData(Guid protocolId, AsyncCallback callback, object asyncState)
    {
        this.CheckDisposed();

        var parameters = new ProcessDataSignal.BeginGetProcessDataParameters(this.OriginalDtmProxy, protocolId);
        return SignalExecutionExtension.StartExecution
                   <ProcessDataSignal, ProcessDataSignal.BeginGetProcessDataParameters, ProcessDataInfo>(
                   ProcessDataSignal.BeginGetProcessData, parameters, this.Logger, this.IncomingSignalConnector, (ProgressCallback)null, callback, asyncState);
    }

    /// <summary>
    /// End operation: getprocessdata.
    /// </summary>
    /// <param name="asyncResult">IAsyncResult instance of the executed begin.</param>
    /// <returns>processdata info.</returns>
    public ProcessDataInfo EndGetProcessData(IAsyncResult asyncResult)
    {
        this.CheckDisposed();

        return SignalExecutionExtension.EndExecution
            <ProcessDataSignal, ProcessDataSignal.BeginGetProcessDataParameters, ProcessDataInfo>(
               ProcessDataSignal.BeginGetProcessData, this.Logger, asyncResult, true);
    }

    /// <summary>
    /// Define IO signal info (synchron information).
    /// </summary>
    /// <param name="protocolId">protocolId.</param>
    /// <param name="id">iD.</param>
    /// <param name="frameApplicationTag">frame application tag.</param>
    /// <param name="isLocked">value is true for locked.</param>
    public void SetIOSignalInfo(Guid protocolId, string id, string frameApplicationTag, bool isLocked)
    {
        this.CheckDisposed();

        var parameters = new ProcessDataSignal.SetIOSignalInfoParameters(
            this.OriginalDtmProxy, protocolId, id, frameApplicationTag, isLocked);
        SignalExecutionExtension.Execute
            <ProcessDataSignal, ProcessDataSignal.SetIOSignalInfoParameters, VoidSignalResult>(
            ProcessDataSignal.SetIOSignalInfo, parameters, this.Logger, this.IncomingSignalConnector, true);
    }
    
    /// <summary>
    /// Occurs if one or more IOSignalInfos changed on device.
    /// </summary>
    public event ProcessDataChangedEventHandler ProcessDataChanged;

    /// <summary>
    /// Raises the ProcessDataChanged event.
    /// </summary>
    /// <param name="dtmSystemTag">dtm system tag.</param>
    /// <param name="protocolId">protocol Id. Zero (Guid.empty) for all protocols.</param>
    /// <param name="changedIOSignalInfos">Provides all channel pairs which are
    /// changed since last read or the event before.</param>
    internal void RaiseProcessDataChangedEvent(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedIOSignalInfos)
    {
        ProcessDataChangedEventHandler eh = ProcessDataChanged;
        if (eh != null)
        {
            eh(dtmSystemTag, protocolId, changedIOSignalInfos);
        }
    }

    /// <summary>
    /// Handles the DoProcessDataChanged event on the IDtmProxyObserver.
    /// </summary>
    /// <param name="dtmSystemTag">dtm system tag.</param>
    /// <param name="protocolId">protocol Id. Zero (Guid.empty) for all protocols.</param>
    /// <param name="changedIOSignalInfos">Provides all channel pairs which are
    /// changed since last read or the event before.</param>
    internal void OnProcessDataChangedEvent(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedIOSignalInfos)
    {
        var parameters = new ProcessDataEventSignal.ProcessDataChangedParameters(
            this, dtmSystemTag, protocolId, changedIOSignalInfos);
        SignalExecutionExtension.AsyncExecute
            <ProcessDataEventSignal, ProcessDataEventSignal.ProcessDataChangedParameters, VoidSignalResult>(
            ProcessDataEventSignal.ProcessDataChanged, parameters, this.Logger, this.ExecutionEngine.IncomingSignalConnector);
    }
}
}
