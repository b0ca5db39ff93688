using System;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    /// <summary>
    /// Implementation of <see cref="IProcessData"/> interface.
    /// </summary>
    internal sealed class ProcessDataSignalAdapter : DeviceRoleSignalAdapter, IO.IProcessData
    {
        /// <summary>
        /// Initializes new instance of <see cref="ProcessDataSignalAdapter"/> class.
        /// </summary>
        /// <param name="parent">Parent signal adapter in DTM hierarchy.</param>
        public ProcessDataSignalAdapter(IDeviceRoleSignalAdapter parent)
            :
            base(parent)
        {
        }

        #region Implementation of IProcessData

        /// <see cref="IProcessData.BeginGetProcessData"/>
        public IAsyncResult BeginGetProcessData(Guid protocolId, AsyncCallback callback, object asyncState)
        {
            var callParameters = new IProcessData.BeginGetProcessDataParameters(DeviceRoleContainer, protocolId);

            return IProcessData
                .BeginGetProcessData.StartExecution(callParameters, Logger, IncomingSignalConnector, (ProgressCallback)null,
                                                    callback: callback,
                                                    asyncState: asyncState);
        }

        /// <see cref="IProcessData.EndGetProcessData"/>
        public IO.ProcessDataInfo EndGetProcessData(IAsyncResult asyncResult)
        {
            return IProcessData.BeginGetProcessData.EndExecution(Logger, asyncResult);
        }

        /// <see cref="IProcessData.SetIOSignalInfo"/>
        public void SetIOSignalInfo(Guid protocolId, string id, string frameApplicationTag, bool isLocked)
        {
            var callParameters =
                new IProcessData.SetIOSignalInfoParameters(DeviceRoleContainer, protocolId, id, frameApplicationTag,
                                                           isLocked);

            IProcessData
                .SetIOSignalInfo.Execute(callParameters, Logger, IncomingSignalConnector);
        }

        /// <see cref="IProcessData.ProcessDataChanged"/>
        public event IO.ProcessDataChangedEventHandler ProcessDataChanged;

        /// <summary>
        /// Called by custom event slot on underlying data changed event.
        /// </summary>
        /// <param name="dtmSystemTag">DTM system tag.</param>
        /// <param name="protocolId">Bus here the change occured.</param>
        /// <param name="changedIoSignalInfos">List of changed IO signal information.</param>
        internal void RaiseProcessDataChangedEvent(Guid dtmSystemTag, Guid protocolId, Fdt.FdtList<Fdt.IdReference> changedIoSignalInfos)
        {
            var handlers = ProcessDataChanged;

            // Invoke change notification.
            if (handlers != null)
            {
                handlers(dtmSystemTag, protocolId, changedIoSignalInfos);
            }
        }

        #endregion
    }
}
