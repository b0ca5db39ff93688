using System;

namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
      /// <summary>
      /// A <see cref="DtmOperation"/> that is not completed when its action returns, but when
      /// <see cref="SetCompleted"/> is called (or when its action fails).
      /// </summary>
      public abstract class ManualDtmOperation : DtmOperation
      {
            private readonly Action<ManualDtmOperation, DtmOperationCancellationToken> _Action;

            /// <summary>
            /// Initializes a new instance of the <see cref="ManualDtmOperation"/> class.
            /// </summary>
            /// <param name="name">The name of the operation.</param>
            /// <param name="action">The action the operation runs; it gets the operation and its cancellation token.</param>
            protected ManualDtmOperation(string name, Action<ManualDtmOperation, DtmOperationCancellationToken> action)
                  : base(name, true, null, null)
            {
                  if (action == null)
                  {
                        throw new ArgumentNullException("action");
                  }

                  _Action = action;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ManualDtmOperation"/> class.
            /// </summary>
            /// <param name="name">The name of the operation.</param>
            /// <param name="action">The action the operation runs; it gets the cancellation token.</param>
            /// <param name="callback">The callback invoked when the operation is completed. Can be null.</param>
            /// <param name="userState">The user-defined object passed to the callback as AsyncState.</param>
            protected ManualDtmOperation(string name, Action<DtmOperationCancellationToken> action, AsyncCallback callback, object userState)
                  : base(name, true, callback, userState)
            {
                  if (action == null)
                  {
                        throw new ArgumentNullException("action");
                  }

                  _Action = (operation, cancellationToken) => action(cancellationToken);
            }

            /// <summary>
            /// Gets a value indicating whether the second step of finishing the operation (callback and
            /// completion actions) is started on a thread pool thread rather than run within <see cref="SetCompleted"/>.
            /// </summary>
            internal virtual bool IsStartFinishOperationStepTwoAsynchronouslyRequired
            {
                  get { return true; }
            }

            /// <summary>
            /// Completes the operation.
            /// </summary>
            public void SetCompleted()
            {
                  Complete(null, IsStartFinishOperationStepTwoAsynchronouslyRequired);
            }

            /// <summary>
            /// Runs the action of the operation.
            /// </summary>
            private protected override void ExecuteAction(DtmOperationContext context, DtmOperationCancellationToken cancellationToken)
            {
                  _Action(this, cancellationToken);
            }

            /// <summary>
            /// Completes the operation only if its action failed; otherwise <see cref="SetCompleted"/> completes it.
            /// </summary>
            /// <param name="failure">The exception the action threw, or null.</param>
            private protected override void OnActionFinished(Exception failure)
            {
                  if (failure != null)
                  {
                        Complete(failure, IsStartFinishOperationStepTwoAsynchronouslyRequired);
                  }
            }
      }
}
