namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
      /// <summary>
      /// Defines the thread a <see cref="DtmOperation"/> is executed on.
      /// </summary>
      public enum DtmOperationThreadType
      {
            /// <summary>
            /// The operation is executed on a thread pool thread.
            /// </summary>
            ThreadPool = 0,

            /// <summary>
            /// The operation is executed on the user interface thread, through the <see cref="UserInterfaceThreadDispatcher"/> of its scheduler.
            /// </summary>
            UserInterfaceThread = 1,
      }
}
