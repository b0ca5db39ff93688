using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
      /// <summary>
      /// A named operation of a DTM. It runs its action on the scheduler it is started on and
      /// serves as the <see cref="IAsyncResult"/> of the asynchronous call that started it.
      /// </summary>
      public class DtmOperation : IAsyncResult, IDisposable
      {
            private static int _LastId;

            private readonly object _SyncObject = new object();
            private readonly Action<DtmOperationContext, DtmOperationCancellationToken> _Action;
            private readonly AsyncCallback _Callback;
            private readonly DtmOperationCancellationToken _CancellationToken = new DtmOperationCancellationToken();
            private readonly List<Action<DtmOperation>> _CompletionActions = new List<Action<DtmOperation>>();
            private DtmOperationStatus _Status;
            private DtmOperationThreadType _ThreadType;
            private Exception _Failure;
            private ManualResetEvent _WaitHandle;
            private bool _CompletionActionsDone;

            /// <summary>
            /// Initializes a new instance of the <see cref="DtmOperation"/> class.
            /// </summary>
            /// <param name="name">The name of the operation.</param>
            /// <param name="action">The action the operation runs.</param>
            public DtmOperation(string name, Action<DtmOperationContext> action)
                  : this(name, action, null, null)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="DtmOperation"/> class.
            /// </summary>
            /// <param name="name">The name of the operation.</param>
            /// <param name="action">The action the operation runs.</param>
            /// <param name="callback">The callback invoked when the operation is completed. Can be null.</param>
            /// <param name="userState">The user-defined object passed to the callback as <see cref="AsyncState"/>.</param>
            public DtmOperation(string name, Action<DtmOperationContext> action, AsyncCallback callback, object userState)
                  : this(name, false, callback, userState)
            {
                  if (action == null)
                  {
                        throw new ArgumentNullException("action");
                  }

                  _Action = (context, cancellationToken) => action(context);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="DtmOperation"/> class for a cancelable operation.
            /// </summary>
            /// <param name="name">The name of the operation.</param>
            /// <param name="action">The action the operation runs; it gets the token that <see cref="Cancel()"/> cancels.</param>
            public DtmOperation(string name, Action<DtmOperationContext, DtmOperationCancellationToken> action)
                  : this(name, true, null, null)
            {
                  if (action == null)
                  {
                        throw new ArgumentNullException("action");
                  }

                  _Action = action;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="DtmOperation"/> class without an action;
            /// the derived class runs its own in <see cref="ExecuteAction"/>.
            /// </summary>
            private protected DtmOperation(string name, bool isCancellationEnabled, AsyncCallback callback, object userState)
            {
                  if (string.IsNullOrEmpty(name))
                  {
                        throw new ArgumentNullException("name");
                  }

                  Name = name;
                  Id = Interlocked.Increment(ref _LastId);
                  IsCancellationEnabled = isCancellationEnabled;
                  _Callback = callback;
                  AsyncState = userState;
                  _Status = DtmOperationStatus.Created;
                  _ThreadType = DtmOperationThreadType.ThreadPool;
            }

            /// <summary>
            /// Gets the name of the operation.
            /// </summary>
            public string Name { get; private set; }

            /// <summary>
            /// Gets the identifier of the operation, unique in the process.
            /// </summary>
            public int Id { get; private set; }

            /// <summary>
            /// Gets the name of the execution group the operation runs in.
            /// </summary>
            public string ExecutionGroupName { get; internal set; }

            /// <summary>
            /// Gets the status of the operation.
            /// </summary>
            public DtmOperationStatus Status
            {
                  get
                  {
                        lock (_SyncObject)
                        {
                              return _Status;
                        }
                  }
            }

            /// <summary>
            /// Gets a value indicating whether the operation can be cancelled, i.e. its action gets a cancellation token.
            /// </summary>
            public bool IsCancellationEnabled { get; private set; }

            /// <summary>
            /// Gets a value indicating whether the operation is a continuation of another one.
            /// Operations of this runtime are never continuations.
            /// </summary>
            public bool IsContinuation
            {
                  get { return false; }
            }

            /// <summary>
            /// Gets a value indicating whether the operation runs on the user interface thread.
            /// </summary>
            public bool IsUserInterfaceOperation
            {
                  get { return _ThreadType == DtmOperationThreadType.UserInterfaceThread; }
            }

            /// <summary>
            /// Gets a value indicating whether the operation is disposed.
            /// </summary>
            public bool IsDisposed { get; private set; }

            /// <summary>
            /// Gets the user-defined object given when the operation was created.
            /// </summary>
            public object AsyncState { get; private set; }

            /// <summary>
            /// Gets a value indicating whether the operation is completed.
            /// </summary>
            public bool IsCompleted
            {
                  get { return Status == DtmOperationStatus.Completed; }
            }

            /// <summary>
            /// Gets false: an operation never completes within the call that starts it.
            /// </summary>
            public bool CompletedSynchronously
            {
                  get { return false; }
            }

            /// <summary>
            /// Gets a wait handle that is signaled when the operation is completed.
            /// </summary>
            public WaitHandle AsyncWaitHandle
            {
                  get
                  {
                        lock (_SyncObject)
                        {
                              if (IsDisposed)
                              {
                                    throw new ObjectDisposedException(Name);
                              }

                              if (_WaitHandle == null)
                              {
                                    _WaitHandle = new ManualResetEvent(_Status == DtmOperationStatus.Completed);
                              }

                              return _WaitHandle;
                        }
                  }
            }

            /// <summary>
            /// Gets or sets the wait context whose actions the thread waiting for this operation runs.
            /// </summary>
            internal DtmOperationWaitContext WaitContext { get; set; }

            /// <summary>
            /// Waits for the end of the specified operation and rethrows the failure of its action.
            /// </summary>
            /// <param name="asyncResult">The operation, as returned by the asynchronous call that started it.</param>
            public static void End(IAsyncResult asyncResult)
            {
                  DtmOperation operation = FromAsyncResult(asyncResult);
                  try
                  {
                        operation.Wait();
                  }
                  finally
                  {
                        operation.Dispose();
                  }
            }

            /// <summary>
            /// Cancels the specified operation.
            /// </summary>
            /// <param name="asyncResult">The operation, as returned by the asynchronous call that started it.</param>
            public static void Cancel(IAsyncResult asyncResult)
            {
                  FromAsyncResult(asyncResult).Cancel();
            }

            /// <summary>
            /// Starts the operation on the specified scheduler.
            /// </summary>
            /// <param name="scheduler">The scheduler that runs the operation.</param>
            public void Start(IDtmOperationScheduler scheduler)
            {
                  if (scheduler == null)
                  {
                        throw new ArgumentNullException("scheduler");
                  }

                  MarkStarted();
                  scheduler.Schedule(this);
            }

            /// <summary>
            /// Blocks until the operation is completed and rethrows the failure of its action.
            /// </summary>
            public void Wait()
            {
                  DtmOperationWaitContext waitContext = WaitContext;
                  if (waitContext != null)
                  {
                        waitContext.Wait(this);
                  }
                  else
                  {
                        lock (_SyncObject)
                        {
                              while (_Status != DtmOperationStatus.Completed)
                              {
                                    Monitor.Wait(_SyncObject);
                              }
                        }
                  }

                  if (_Failure != null)
                  {
                        ExceptionDispatchInfo.Capture(_Failure).Throw();
                  }
            }

            /// <summary>
            /// Requests the cancellation of the operation: the cancellation token its action gets is cancelled.
            /// </summary>
            /// <exception cref="FdtCancelFailedException">The operation cannot be cancelled.</exception>
            public void Cancel()
            {
                  if (!IsCancellationEnabled)
                  {
                        throw new FdtCancelFailedException(string.Format("The operation '{0}' cannot be cancelled.", Name));
                  }

                  _CancellationToken.RequestCancellation();
            }

            /// <summary>
            /// Sets the thread type the operation is executed on.
            /// </summary>
            /// <param name="threadType">The thread type.</param>
            public void SetThreadType(DtmOperationThreadType threadType)
            {
                  _ThreadType = threadType;
            }

            /// <summary>
            /// Gets a value indicating whether continuations of the operation run on the user interface thread.
            /// Operations of this runtime have no continuations.
            /// </summary>
            public bool HasUserInterfaceContinuations()
            {
                  return false;
            }

            /// <summary>
            /// Adds an action that runs when the operation is completed, after its callback.
            /// It runs at once if the operation is already completed and its completion actions have run.
            /// </summary>
            /// <param name="completionAction">The action; it gets the operation.</param>
            public void AddCompletionAction(Action<DtmOperation> completionAction)
            {
                  if (completionAction == null)
                  {
                        throw new ArgumentNullException("completionAction");
                  }

                  lock (_SyncObject)
                  {
                        if (!_CompletionActionsDone)
                        {
                              _CompletionActions.Add(completionAction);
                              return;
                        }
                  }

                  completionAction(this);
            }

            /// <summary>
            /// Releases the wait handle of the operation.
            /// </summary>
            public void Dispose()
            {
                  lock (_SyncObject)
                  {
                        IsDisposed = true;
                        if (_WaitHandle != null)
                        {
                              _WaitHandle.Close();
                              _WaitHandle = null;
                        }
                  }
            }

            /// <summary>
            /// Returns the name of the operation.
            /// </summary>
            public override string ToString()
            {
                  return Name;
            }

            /// <summary>
            /// Sets the operation from created to running; an operation is started once only.
            /// </summary>
            internal void MarkStarted()
            {
                  lock (_SyncObject)
                  {
                        if (_Status != DtmOperationStatus.Created)
                        {
                              throw new InvalidOperationException(string.Format("The operation '{0}' was already started.", Name));
                        }

                        _Status = DtmOperationStatus.Running;
                  }
            }

            /// <summary>
            /// Runs the operation on a thread pool thread, or on the user interface thread through the
            /// dispatcher if it is a user interface operation and a dispatcher is given.
            /// </summary>
            /// <param name="userInterfaceThreadDispatcher">The dispatcher of the user interface thread, or null.</param>
            internal void Dispatch(UserInterfaceThreadDispatcher userInterfaceThreadDispatcher)
            {
                  if (IsUserInterfaceOperation && userInterfaceThreadDispatcher != null)
                  {
                        userInterfaceThreadDispatcher.Dispatch(operation => operation.Execute(), this);
                  }
                  else
                  {
                        ThreadPool.QueueUserWorkItem(state => Execute());
                  }
            }

            /// <summary>
            /// Runs the action of the operation.
            /// </summary>
            private protected virtual void ExecuteAction(DtmOperationContext context, DtmOperationCancellationToken cancellationToken)
            {
                  _Action(context, cancellationToken);
            }

            /// <summary>
            /// Called when the action has returned or failed; completes the operation.
            /// </summary>
            /// <param name="failure">The exception the action threw, or null.</param>
            private protected virtual void OnActionFinished(Exception failure)
            {
                  Complete(failure, false);
            }

            /// <summary>
            /// Completes the operation: step one marks it completed and wakes its waiters, step two
            /// runs the completion actions and then invokes the callback.
            /// </summary>
            /// <param name="failure">The failure that <see cref="Wait"/> and <see cref="End"/> rethrow, or null.</param>
            /// <param name="stepTwoAsynchronously">Whether step two runs on a thread pool thread instead of the calling thread.</param>
            private protected void Complete(Exception failure, bool stepTwoAsynchronously)
            {
                  lock (_SyncObject)
                  {
                        if (_Status == DtmOperationStatus.Completed)
                        {
                              return;
                        }

                        _Failure = failure;
                        _Status = DtmOperationStatus.Completed;
                        if (_WaitHandle != null)
                        {
                              _WaitHandle.Set();
                        }

                        Monitor.PulseAll(_SyncObject);
                  }

                  if (stepTwoAsynchronously)
                  {
                        ThreadPool.QueueUserWorkItem(state => FinishStepTwo());
                  }
                  else
                  {
                        FinishStepTwo();
                  }
            }

            private static DtmOperation FromAsyncResult(IAsyncResult asyncResult)
            {
                  DtmOperation operation = asyncResult as DtmOperation;
                  if (operation == null)
                  {
                        throw new ArgumentException("The asyncResult is not a DtmOperation.", "asyncResult");
                  }

                  return operation;
            }

            private void Execute()
            {
                  Exception failure = null;
                  try
                  {
                        ExecuteAction(new DtmOperationContext(), _CancellationToken);
                  }
                  catch (Exception e)
                  {
                        failure = e;
                  }

                  OnActionFinished(failure);
            }

            private void FinishStepTwo()
            {
                  try
                  {
                        while (true)
                        {
                              Action<DtmOperation> completionAction;
                              lock (_SyncObject)
                              {
                                    if (_CompletionActions.Count == 0)
                                    {
                                          _CompletionActionsDone = true;
                                          break;
                                    }

                                    completionAction = _CompletionActions[0];
                                    _CompletionActions.RemoveAt(0);
                              }

                              completionAction(this);
                        }
                  }
                  finally
                  {
                        if (_Callback != null)
                        {
                              _Callback(this);
                        }
                  }
            }
      }
}
