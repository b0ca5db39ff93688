using System;
using System.Threading;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace Fdt.Dtm.CommonComponent.Core.SignalExecution
{
    /// <summary>
    /// Ermöglicht threadübergreifende Synchronisation von Beginn des 
    /// Aufrufens einer ASynchronen Methode vor der Behandlung eines 
    /// Callbacks, um Callback auszuweichen der durch einen anderen 
    /// Thread bei vollendung ihrer Bearbeitung ausgelöst wird.
    /// </summary>
    internal class AsyncCallbackSynchronizer
    {
        private CompletedEvent _BeginCallCompleted;

        private bool _CallbackProcessed;
        private object _CallbackProcessedSyncObject;

        private IAsyncResult _CallHandle;

        public AsyncCallbackSynchronizer()
        {
            _BeginCallCompleted = new CompletedEvent(false);
            _CallbackProcessedSyncObject = new object();
        }

        public void SetBeginCallCompleted(IAsyncResult callHandle)
        {
            _CallHandle = callHandle;
            _BeginCallCompleted.SetCompleted();
        }

        public bool TrySetCallbackProcessed(IAsyncResult callbackHandle)
        {
            bool setSuccess = false;
            _BeginCallCompleted.Wait();
            lock (_CallbackProcessedSyncObject)
            {
                if ((_CallbackProcessed == false) && (Object.ReferenceEquals(_CallHandle, callbackHandle)) && (callbackHandle != null))
                {
                    _CallbackProcessed = true;
                    setSuccess = true;
                }
            }
            return setSuccess;
        }
    }
}
