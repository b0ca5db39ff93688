using System;

namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
      /// <summary>
      /// A named operation of a DTM whose action returns a result, which <see cref="End"/> and
      /// <see cref="GetResult"/> deliver.
      /// </summary>
      /// <typeparam name="T">The type of the result.</typeparam>
      public class DtmOperation<T> : DtmOperation
      {
            private readonly Func<DtmOperationContext, DtmOperationCancellationToken, T> _Action;
            private T _Result;

            /// <summary>
            /// Initializes a new instance of the <see cref="DtmOperation{T}"/> class.
            /// </summary>
            /// <param name="name">The name of the operation.</param>
            /// <param name="action">The action the operation runs; it returns the result.</param>
            /// <param name="callback">The callback invoked when the operation is completed. Can be null.</param>
            /// <param name="userState">The user-defined object passed to the callback as AsyncState.</param>
            public DtmOperation(string name, Func<DtmOperationContext, T> action, AsyncCallback callback, object userState)
                  : base(name, false, callback, userState)
            {
                  if (action == null)
                  {
                        throw new ArgumentNullException("action");
                  }

                  _Action = (context, cancellationToken) => action(context);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="DtmOperation{T}"/> class for a cancelable operation.
            /// </summary>
            /// <param name="name">The name of the operation.</param>
            /// <param name="action">The action the operation runs; it gets the token that Cancel cancels and returns the result.</param>
            /// <param name="callback">The callback invoked when the operation is completed. Can be null.</param>
            /// <param name="userState">The user-defined object passed to the callback as AsyncState.</param>
            public DtmOperation(string name, Func<DtmOperationContext, DtmOperationCancellationToken, T> action, AsyncCallback callback, object userState)
                  : base(name, true, callback, userState)
            {
                  if (action == null)
                  {
                        throw new ArgumentNullException("action");
                  }

                  _Action = action;
            }

            /// <summary>
            /// Waits for the end of the specified operation and returns its result, or rethrows the failure of its action.
            /// </summary>
            /// <param name="asyncResult">The operation, as returned by the asynchronous call that started it.</param>
            /// <returns>The result of the operation.</returns>
            public static new T End(IAsyncResult asyncResult)
            {
                  DtmOperation<T> operation = asyncResult as DtmOperation<T>;
                  if (operation == null)
                  {
                        throw new ArgumentException("The asyncResult is not a DtmOperation of the expected result type.", "asyncResult");
                  }

                  try
                  {
                        return operation.GetResult();
                  }
                  finally
                  {
                        operation.Dispose();
                  }
            }

            /// <summary>
            /// Waits for the end of the operation and returns its result, or rethrows the failure of its action.
            /// </summary>
            /// <returns>The result of the operation.</returns>
            public T GetResult()
            {
                  Wait();
                  return _Result;
            }

            /// <summary>
            /// Runs the action of the operation and keeps its result.
            /// </summary>
            private protected override void ExecuteAction(DtmOperationContext context, DtmOperationCancellationToken cancellationToken)
            {
                  _Result = _Action(context, cancellationToken);
            }
      }
}
