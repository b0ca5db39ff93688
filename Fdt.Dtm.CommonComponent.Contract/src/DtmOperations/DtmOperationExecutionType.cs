namespace Fdt.Dtm.CommonComponent.Contract.DtmOperations
{
      /// <summary>
      /// Defines how multiple operations started with one call are executed.
      /// </summary>
      public enum DtmOperationExecutionType
      {
            /// <summary>
            /// The operations are executed one after another.
            /// </summary>
            Sequentially = 0,

            /// <summary>
            /// The operations are executed in parallel.
            /// </summary>
            Parallel = 1,
      }
}
