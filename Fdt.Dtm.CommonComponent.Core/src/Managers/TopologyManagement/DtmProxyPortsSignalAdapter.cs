/*
 * Exposes a DTM proxy's port interface as one asynchronous pair. BeginGetPortInfo starts a
 * custom-code signal for the proxy, and EndGetPortInfo collects its PortInfo result from that same
 * signal. Both call CheckDisposed first.
 */
using System;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.DtmProxy;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.Network;
using Fdt.Exceptions;
using Fdt.Frame;
using CustomCodePorts = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IPorts;

namespace Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement
{
    internal class DtmProxyPortsSignalAdapter : DtmProxySubInterfaceSignalAdapter, Fdt.Dtm.Network.IPorts
    {
        #region constructor

        public DtmProxyPortsSignalAdapter(DtmProxySignalAdapter dtmProxySignalAdapter)
            : base(dtmProxySignalAdapter)
        {

        }

        #endregion constructor

        #region public methods

        public IAsyncResult BeginGetPortInfo(System.AsyncCallback callback, object asyncState)
        {
            CheckDisposed();
            var parameters = new CustomCodePorts.BeginGetPortInfoParameters(OriginalDtmProxy);
            // No progress reporting is offered, so null is passed; the cast gives that null the
            // ProgressCallback type for the StartExecution call.
            return CustomCodePorts.BeginGetPortInfo.StartExecution(parameters, Logger, IncomingSignalConnector, (ProgressCallback)null,
                                                          callback, asyncState);
        }

        public PortInfo EndGetPortInfo(IAsyncResult asyncResult)
        {
            CheckDisposed();
            // The asyncResult must be one returned by BeginGetPortInfo, since the result is taken
            // from that signal's execution.
            return CustomCodePorts.BeginGetPortInfo.EndExecution(Logger, asyncResult);
        }

        #endregion public methods
    }
}
