namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
      /// <summary>
      /// Runs the <see cref="DtmOperation"/>s started on it.
      /// </summary>
      public interface IDtmOperationScheduler
      {
            /// <summary>
            /// Takes over an operation that <see cref="DtmOperation.Start"/> has started and runs it.
            /// </summary>
            /// <param name="operation">The started operation.</param>
            void Schedule(DtmOperation operation);
      }
}
