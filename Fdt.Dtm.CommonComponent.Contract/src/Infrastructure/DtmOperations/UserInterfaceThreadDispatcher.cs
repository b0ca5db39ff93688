using System;

namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
      /// <summary>
      /// Runs <see cref="DtmOperation"/>s of the user interface thread type on the user interface thread.
      /// </summary>
      public abstract class UserInterfaceThreadDispatcher
      {
            /// <summary>
            /// Gets a value indicating whether the calling thread is the user interface thread.
            /// </summary>
            /// <returns>True if called on the user interface thread.</returns>
            public abstract bool CheckAccess();

            /// <summary>
            /// Invokes the action with the operation on the user interface thread, without waiting for it.
            /// </summary>
            /// <param name="action">The action that runs the operation.</param>
            /// <param name="operation">The operation.</param>
            public abstract void Dispatch(Action<DtmOperation> action, DtmOperation operation);
      }
}
