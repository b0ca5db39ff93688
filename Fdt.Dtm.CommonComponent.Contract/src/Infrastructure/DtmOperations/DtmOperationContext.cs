namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
      /// <summary>
      /// The context a <see cref="DtmOperation"/> passes to its action each time it runs it.
      /// </summary>
      public sealed class DtmOperationContext
      {
            /// <summary>
            /// Initializes a new instance of the <see cref="DtmOperationContext"/> class.
            /// </summary>
            internal DtmOperationContext()
            {
            }
      }
}
