using System;
using System.Collections.Generic;
using System.Threading;

namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
      /// <summary>
      /// Runs the operations given to it one after another, in the order they were given: the next
      /// one starts when the previous one is completed.
      /// </summary>
      public class DtmOperationSequentialScheduler : IDtmOperationScheduler
      {
            private readonly object _SyncObject = new object();
            private readonly Queue<DtmOperation> _PendingOperations = new Queue<DtmOperation>();
            private readonly Action<DtmOperation> _Finished;
            private DtmOperation _ActiveOperation;
            private UserInterfaceThreadDispatcher _UserInterfaceThreadDispatcher;
            private bool _Released;

            /// <summary>
            /// Initializes a new instance of the <see cref="DtmOperationSequentialScheduler"/> class.
            /// </summary>
            /// <param name="finished">Called with each operation when it is completed. Can be null.</param>
            public DtmOperationSequentialScheduler(Action<DtmOperation> finished)
            {
                  _Finished = finished;
            }

            /// <summary>
            /// Gets or sets a value indicating whether operations of the user interface thread type are run on the user interface thread.
            /// </summary>
            public bool IsUserInterfcaceThreadSupported { get; set; }

            /// <summary>
            /// Sets the dispatcher that runs operations on the user interface thread.
            /// </summary>
            /// <param name="dispatcher">The dispatcher.</param>
            public void SetUserInterfcaceThreadDispather(UserInterfaceThreadDispatcher dispatcher)
            {
                  lock (_SyncObject)
                  {
                        _UserInterfaceThreadDispatcher = dispatcher;
                  }
            }

            /// <summary>
            /// Starts the operations and queues them behind the operations already given.
            /// </summary>
            /// <param name="operations">The operations, not yet started.</param>
            public void EnqueueOperations(IEnumerable<DtmOperation> operations)
            {
                  if (operations == null)
                  {
                        throw new ArgumentNullException("operations");
                  }

                  var startedOperations = new List<DtmOperation>();
                  foreach (DtmOperation operation in operations)
                  {
                        operation.MarkStarted();
                        startedOperations.Add(operation);
                  }

                  Enqueue(startedOperations);
            }

            /// <summary>
            /// Queues an operation that <see cref="DtmOperation.Start"/> has started.
            /// </summary>
            /// <param name="operation">The started operation.</param>
            public void Schedule(DtmOperation operation)
            {
                  if (operation == null)
                  {
                        throw new ArgumentNullException("operation");
                  }

                  Enqueue(new[] { operation });
            }

            /// <summary>
            /// Blocks until all operations given to the scheduler are completed.
            /// </summary>
            public void WaitAll()
            {
                  lock (_SyncObject)
                  {
                        while (_ActiveOperation != null || _PendingOperations.Count > 0)
                        {
                              Monitor.Wait(_SyncObject);
                        }
                  }
            }

            /// <summary>
            /// Releases the scheduler; no operation can be given to it afterwards.
            /// </summary>
            /// <exception cref="InvalidOperationException">Operations are still running or queued.</exception>
            public void Release()
            {
                  lock (_SyncObject)
                  {
                        if (_ActiveOperation != null || _PendingOperations.Count > 0)
                        {
                              throw new InvalidOperationException(string.Format("The scheduler cannot be released: {0} operation(s) still running or queued.", _PendingOperations.Count + (_ActiveOperation != null ? 1 : 0)));
                        }

                        _Released = true;
                  }
            }

            private void Enqueue(IEnumerable<DtmOperation> operations)
            {
                  lock (_SyncObject)
                  {
                        if (_Released)
                        {
                              throw new InvalidOperationException("The scheduler is released.");
                        }

                        foreach (DtmOperation operation in operations)
                        {
                              _PendingOperations.Enqueue(operation);
                        }
                  }

                  StartNextOperation();
            }

            private void StartNextOperation()
            {
                  DtmOperation nextOperation;
                  UserInterfaceThreadDispatcher dispatcher;
                  lock (_SyncObject)
                  {
                        if (_ActiveOperation != null || _PendingOperations.Count == 0)
                        {
                              return;
                        }

                        nextOperation = _PendingOperations.Dequeue();
                        _ActiveOperation = nextOperation;
                        dispatcher = IsUserInterfcaceThreadSupported ? _UserInterfaceThreadDispatcher : null;
                  }

                  nextOperation.AddCompletionAction(OperationCompleted);
                  nextOperation.Dispatch(dispatcher);
            }

            private void OperationCompleted(DtmOperation operation)
            {
                  if (_Finished != null)
                  {
                        _Finished(operation);
                  }

                  lock (_SyncObject)
                  {
                        _ActiveOperation = null;
                        Monitor.PulseAll(_SyncObject);
                  }

                  StartNextOperation();
            }
      }
}
