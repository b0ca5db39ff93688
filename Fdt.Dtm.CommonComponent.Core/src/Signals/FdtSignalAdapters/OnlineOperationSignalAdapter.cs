/*
 * Forwards online device operations to signals without call parameters, since, unlike the device
 * role adapters, this class holds no role or channel context. Reading from and writing to the
 * device each follow a Begin, Cancel and End pattern keyed by the IAsyncResult. Reading the device
 * status has Begin and End only. Each End method finishes its operation through the end step of
 * the signal that started it, and DeviceStatusChanged fires only through the internal Raise
 * method.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    /// <summary>
    /// Implementation of <see cref="Fdt.Dtm.IOnlineOperation"/> interface.
    /// </summary>
    internal sealed class OnlineOperationSignalAdapter : SignalAdapter, IOnlineOperation
    {
        /// <summary>
        /// Initializes new instance of <see cref="OnlineOperationSignalAdapter"/> class.
        /// </summary>
        /// <param name="parent">Parent signal adapter in DTM hierarchy.</param>
        public OnlineOperationSignalAdapter(ISignalAdapter parent)
            :
            base(parent)
        {
        }

        #region Implemnetation of IOnlineOperation

        /// <see cref="Fdt.Dtm.IOnlineOperation.BeginReadDataFromDevice"/>
        public IAsyncResult BeginReadDataFromDevice(ProgressCallback progress, AsyncCallback callback,
                                                    object asyncState)
        {
            // StartExecution is called without a parameter object, so only the logger, connector,
            // progress callback, completion callback and state are passed on.
            return FdtSignal.Dtm.IOnlineOperation
                   .BeginReadDataFromDevice.StartExecution(Logger, IncomingSignalConnector, progress, callback,
                                                           asyncState);
        }

        /// <see cref="Fdt.Dtm.IOnlineOperation.CancelReadDataFromDevice"/>
        public void CancelReadDataFromDevice(IAsyncResult asyncResult)
        {
            FdtSignal.Dtm.IOnlineOperation.CancelReadDataFromDevice.Execute(asyncResult, Logger, IncomingSignalConnector);
        }

        /// <see cref="IOnlineOperation.EndReadDataFromDevice"/>
        public void EndReadDataFromDevice(IAsyncResult asyncResult)
        {
            // No value comes back, but the end step is still called to conclude the read started
            // by BeginReadDataFromDevice with this IAsyncResult.
            FdtSignal.Dtm.IOnlineOperation.BeginReadDataFromDevice.EndExecution(Logger, asyncResult);
        }

        /// <see cref="Fdt.Dtm.IOnlineOperation.BeginWriteDataToDevice"/>
        public IAsyncResult BeginWriteDataToDevice(ProgressCallback progress, AsyncCallback callback,
                                                   object asyncState)
        {
            return FdtSignal.Dtm.IOnlineOperation
                .BeginWriteDataToDevice.StartExecution(Logger, IncomingSignalConnector, progress, callback, asyncState);
        }

        /// <see cref="IOnlineOperation.CancelWriteDataToDevice"/>
        public void CancelWriteDataToDevice(IAsyncResult asyncResult)
        {
            FdtSignal.Dtm.IOnlineOperation.CancelWriteDataToDevice.Execute(asyncResult, Logger, IncomingSignalConnector);
        }

        /// <see cref="IOnlineOperation.EndWriteDataToDevice"/>
        public void EndWriteDataToDevice(IAsyncResult asyncResult)
        {
            // As with EndReadDataFromDevice, nothing is returned; the call concludes the write
            // that matches the given IAsyncResult.
            FdtSignal.Dtm.IOnlineOperation.BeginWriteDataToDevice.EndExecution(Logger, asyncResult);
        }

        /// <see cref="IOnlineOperation.BeginReadDeviceStatus"/>
        public IAsyncResult BeginReadDeviceStatus(ProgressCallback progress, AsyncCallback callback,
                                                  object asyncState)
        {
            // This class offers no cancel method for the status read, so once started it can only
            // be concluded through EndReadDeviceStatus.
            return FdtSignal.Dtm.IOnlineOperation
                .BeginReadDeviceStatus.StartExecution(Logger, IncomingSignalConnector, progress, callback, asyncState);
        }

        /// <see cref="IOnlineOperation.EndReadDeviceStatus"/>
        public DeviceStatus EndReadDeviceStatus(IAsyncResult asyncResult)
        {
            return FdtSignal.Dtm.IOnlineOperation.BeginReadDeviceStatus.EndExecution(Logger, asyncResult);
        }

        /// <see cref="Fdt.Dtm.IOnlineOperation.SupportedTransfers"/>
        public SupportedTransfer SupportedTransfers
        {
            get
            {
                // Not cached: every read runs the getter signal again.
                return FdtSignal.Dtm.IOnlineOperation.SupportedTransfers.Get.Execute(Logger, IncomingSignalConnector);
            }
        }

        /// <see cref="Fdt.Dtm.IOnlineOperation.DeviceStatusChanged"/>
        public event DeviceStatusChangedEventHandler DeviceStatusChanged;

        #endregion

        #region Events raising
        /// <summary>
        /// Called by custom event slot on underlying status changed event.
        /// </summary>
        /// <param name="dtmSystemTag">DTM system tag.</param>
        /// <param name="newDeviceStatus">Newly set status code.</param>
        internal void RaiseDeviceStatusChangedEvent(Guid dtmSystemTag, DeviceStatus newDeviceStatus)
        {
            // Snapshotting the delegate keeps the null check and the invocation on the same
            // subscriber list, even if handlers are removed in between.
            var handlers = DeviceStatusChanged;

            // Invoke change notification.
            if (handlers != null)
            {
                handlers(dtmSystemTag, newDeviceStatus);
            }
        }
        #endregion
    }
}
