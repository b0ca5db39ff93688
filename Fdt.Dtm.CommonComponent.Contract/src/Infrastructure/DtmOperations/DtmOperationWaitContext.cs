using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
      /// <summary>
      /// Lets an operation run actions on the thread that waits for it. The thread that creates the
      /// context starts the operation, links it with <see cref="SetDtmOperation"/> and waits for it;
      /// while it waits, it runs the actions that the operation hands over with <see cref="Run"/>
      /// (e.g. creating a control on the thread that asked for it).
      /// </summary>
      public sealed class DtmOperationWaitContext
      {
            private readonly Thread _WaitingThread;
            private readonly Queue<Action> _Actions = new Queue<Action>();
            private readonly AutoResetEvent _ActionQueued = new AutoResetEvent(false);

            /// <summary>
            /// Initializes a new instance of the <see cref="DtmOperationWaitContext"/> class for the calling thread.
            /// </summary>
            public DtmOperationWaitContext()
            {
                  _WaitingThread = Thread.CurrentThread;
            }

            /// <summary>
            /// Links the operation whose waiting thread runs the actions of this context.
            /// </summary>
            /// <param name="operation">The operation.</param>
            public void SetDtmOperation(DtmOperation operation)
            {
                  if (operation == null)
                  {
                        throw new ArgumentNullException("operation");
                  }

                  operation.WaitContext = this;
            }

            /// <summary>
            /// Runs the action on the waiting thread and blocks until it has run; rethrows its failure.
            /// Called on the waiting thread itself, it runs the action at once.
            /// </summary>
            /// <param name="action">The action.</param>
            public void Run(Action action)
            {
                  if (action == null)
                  {
                        throw new ArgumentNullException("action");
                  }

                  if (Thread.CurrentThread == _WaitingThread)
                  {
                        action();
                        return;
                  }

                  Exception failure = null;
                  var done = new CompletedEvent(false);
                  lock (_Actions)
                  {
                        _Actions.Enqueue(() =>
                        {
                              try
                              {
                                    action();
                              }
                              catch (Exception e)
                              {
                                    failure = e;
                              }
                              finally
                              {
                                    done.SetCompleted();
                              }
                        });
                  }

                  _ActionQueued.Set();
                  done.Wait();
                  if (failure != null)
                  {
                        ExceptionDispatchInfo.Capture(failure).Throw();
                  }
            }

            /// <summary>
            /// Blocks until the operation is completed, running the actions handed over meanwhile.
            /// </summary>
            /// <param name="operation">The operation waited for.</param>
            internal void Wait(DtmOperation operation)
            {
                  var waitHandles = new WaitHandle[] { operation.AsyncWaitHandle, _ActionQueued };
                  while (true)
                  {
                        RunQueuedActions();
                        if (operation.IsCompleted)
                        {
                              return;
                        }

                        WaitHandle.WaitAny(waitHandles);
                  }
            }

            private void RunQueuedActions()
            {
                  while (true)
                  {
                        Action action;
                        lock (_Actions)
                        {
                              if (_Actions.Count == 0)
                              {
                                    return;
                              }

                              action = _Actions.Dequeue();
                        }

                        action();
                  }
            }
      }
}
