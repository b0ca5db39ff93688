/*
 * Adds a settable runtime identifier to a DTM operation. Log records written when an asynchronous
 * operation begins, completes and ends can then share one identifier, while construction simply
 * forwards to the base operation.
 */
namespace Fdt.Dtm.CommonComponent.InfoBuilder
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;

    class DtmOperationWithId<T> : DtmOperation<T>
    {
        public DtmOperationWithId(string name, Func<DtmOperationContext, T> function, AsyncCallback callback, object asyncState)
            : base(name, function, callback, asyncState)
        {
        }

        public RuntimeIdentifier RuntimeIdentifier { get; set; }
    }
}
