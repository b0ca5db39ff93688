namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
      /// <summary>
      /// Tells the action of a cancelable <see cref="DtmOperation"/> whether its cancellation was requested.
      /// </summary>
      public sealed class DtmOperationCancellationToken
      {
            private volatile bool _IsCancellationRequested;

            /// <summary>
            /// Initializes a new instance of the <see cref="DtmOperationCancellationToken"/> class.
            /// </summary>
            internal DtmOperationCancellationToken()
            {
            }

            /// <summary>
            /// Gets a value indicating whether the cancellation of the operation was requested.
            /// </summary>
            public bool IsCancellationRequested
            {
                  get { return _IsCancellationRequested; }
            }

            /// <summary>
            /// Requests the cancellation; called by <see cref="DtmOperation.Cancel()"/>.
            /// </summary>
            internal void RequestCancellation()
            {
                  _IsCancellationRequested = true;
            }
      }
}
