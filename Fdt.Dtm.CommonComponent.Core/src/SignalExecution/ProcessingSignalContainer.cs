/*
 * Tracks the progress of one signal being processed: whether its begin and end steps have run, and
 * which nested asynchronous operation is active. Three completion events let other threads wait
 * for begin and for a nested operation to be registered. The active nested operation is read and
 * written under a private lock. Ending clears it and also signals the assignment event, so
 * WaitForActiveNestedOperation returns even when no nested operation was ever registered.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.Core.SignalExecution
{
    internal class ProcessingSignalContainer
    {
        private readonly CompletedEvent _BeginExecuted;
        private readonly CompletedEvent _EndExecuted;
        private readonly CompletedEvent _ActiveNestedOperationAssigned;
        /// <summary>
        /// Null until a nested operation is registered, and null again after SetEndExecuted.
        /// </summary>
        private IAsyncResult _ActiveNestedOperation;
        private readonly Object _ActiveNestedOperationSyncObject;


        public ProcessingSignalContainer(
            Boolean synchronous, SignalExecutionContainer signalExecutionContainer)
        {
            if (signalExecutionContainer == null)
            { throw new ArgumentNullException("signalExecutionContainer"); }

            Synchronous = synchronous;
            SignalExecutionContainer = signalExecutionContainer;
            _BeginExecuted = new CompletedEvent(false);
            _EndExecuted = new CompletedEvent(false);
            _ActiveNestedOperationAssigned = new CompletedEvent(false);
            _ActiveNestedOperation = null;
            _ActiveNestedOperationSyncObject = new Object();
        }

        public Boolean Synchronous
        { get; private set; }

        public SignalExecutionContainer SignalExecutionContainer
        { get; private set; }

        public IAsyncResult ActiveNestedOperation
        {
            get
            {
                lock (_ActiveNestedOperationSyncObject)
                {
                    return _ActiveNestedOperation;
                }
            }
        }
        public Boolean BeginExecuted
        { get { return _BeginExecuted.IsCompleted; } }

        public void SetBeginExecuted()
        {
            _BeginExecuted.SetCompleted();
        }

        public Boolean EndExecuted
        { get{ return _EndExecuted.IsCompleted; } }

        public void SetEndExecuted()
        {
            // Signalling the assignment event here releases any thread blocked in
            // WaitForActiveNestedOperation even though no operation was registered; such a waiter
            // then reads ActiveNestedOperation as null.
            lock (_ActiveNestedOperationSyncObject)
            {
                _ActiveNestedOperation = null;
                _ActiveNestedOperationAssigned.SetCompleted();
            }
            _EndExecuted.SetCompleted();
        }
        public void WaitForBegin()
        {
            _BeginExecuted.Wait();
        }
        public void WaitForActiveNestedOperation()
        {
            _ActiveNestedOperationAssigned.Wait();
        }

        public void RegisterActiveNestedOperation(IAsyncResult activeNestedOperation)
        {
            if (activeNestedOperation == null)
            { throw ExceptionFactory.ArgumentNullException("activeNestedOperation"); }
            // The operation is assigned and signalled inside the same lock, so a woken waiter
            // reads this operation unless SetEndExecuted has since cleared it.
            lock (_ActiveNestedOperationSyncObject)
            {
                _ActiveNestedOperation = activeNestedOperation;
                _ActiveNestedOperationAssigned.SetCompleted();
            }
        }
    }
}
