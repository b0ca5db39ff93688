using System;
using System.Collections.Generic;
using System.Threading;

namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
      /// <summary>
      /// Runs the operations started on it in parallel, each on a thread pool thread (operations of
      /// the user interface thread type on the user interface thread, if supported and a dispatcher is set).
      /// </summary>
      public class DtmOperationThreadPoolScheduler : IDtmOperationScheduler
      {
            private readonly object _SyncObject = new object();
            private readonly HashSet<DtmOperation> _Operations = new HashSet<DtmOperation>();
            private readonly Action<DtmOperation> _Finished;
            private UserInterfaceThreadDispatcher _UserInterfaceThreadDispatcher;
            private bool _Released;

            /// <summary>
            /// Initializes a new instance of the <see cref="DtmOperationThreadPoolScheduler"/> class.
            /// </summary>
            public DtmOperationThreadPoolScheduler()
                  : this(null)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="DtmOperationThreadPoolScheduler"/> class.
            /// </summary>
            /// <param name="finished">Called with each operation when it is completed. Can be null.</param>
            public DtmOperationThreadPoolScheduler(Action<DtmOperation> finished)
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
            /// Runs an operation that <see cref="DtmOperation.Start"/> has started.
            /// </summary>
            /// <param name="operation">The started operation.</param>
            public void Schedule(DtmOperation operation)
            {
                  if (operation == null)
                  {
                        throw new ArgumentNullException("operation");
                  }

                  UserInterfaceThreadDispatcher dispatcher;
                  lock (_SyncObject)
                  {
                        if (_Released)
                        {
                              throw new InvalidOperationException("The scheduler is released.");
                        }

                        _Operations.Add(operation);
                        dispatcher = IsUserInterfcaceThreadSupported ? _UserInterfaceThreadDispatcher : null;
                  }

                  operation.AddCompletionAction(OperationCompleted);
                  operation.Dispatch(dispatcher);
            }

            /// <summary>
            /// Blocks until all operations started on the scheduler are completed.
            /// </summary>
            public void WaitAll()
            {
                  lock (_SyncObject)
                  {
                        while (_Operations.Count > 0)
                        {
                              Monitor.Wait(_SyncObject);
                        }
                  }
            }

            /// <summary>
            /// Releases the scheduler; no operation can be started on it afterwards.
            /// </summary>
            /// <exception cref="InvalidOperationException">Operations are still running.</exception>
            public void Release()
            {
                  lock (_SyncObject)
                  {
                        if (_Operations.Count > 0)
                        {
                              throw new InvalidOperationException(string.Format("The scheduler cannot be released: {0} operation(s) still running.", _Operations.Count));
                        }

                        _Released = true;
                  }
            }

            private void OperationCompleted(DtmOperation operation)
            {
                  if (_Finished != null)
                  {
                        _Finished(operation);
                  }

                  lock (_SyncObject)
                  {
                        _Operations.Remove(operation);
                        Monitor.PulseAll(_SyncObject);
                  }
            }
      }
}
