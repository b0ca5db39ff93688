namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
      /// <summary>
      /// The status of a <see cref="DtmOperation"/>.
      /// </summary>
      public enum DtmOperationStatus
      {
            /// <summary>
            /// The operation is created and not yet started.
            /// </summary>
            Created = 0,

            /// <summary>
            /// The operation is started on a scheduler and not yet completed.
            /// </summary>
            Running = 1,

            /// <summary>
            /// The operation is completed.
            /// </summary>
            Completed = 2,
      }
}
