using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Contract.DtmOperations
{
      /// <summary>
      /// Controls the execution of DTM operations.
      /// </summary>
      public interface IDtmOperationController
      {
            /// <summary>
            /// The name of the execution group that is used if no execution group specified.
            /// </summary>
            string DefaultExecutionGroupName { get; }

            /// <summary>
            /// Starts the specified operation in the default execution group.
            /// </summary>
            /// <param name="operation">The operation to start.</param>
            /// <param name="schedulerType">The execution type defining the behavior if multiple operations are started with one call.</param>
            void Start(DtmOperation operation, DtmOperationExecutionType schedulerType);

            /// <summary>
            /// Starts the specified operations in the default execution group.
            /// </summary>
            /// <param name="operations">The operations to start.</param>
            /// <param name="schedulerType">The execution type defining the behavior of multiple operations </param>
            void Start(IEnumerable<DtmOperation> operations, DtmOperationExecutionType schedulerType);

            /// <summary>
            /// Starts the specified operation in the default execution group using an dedicated thread if possible.
            /// </summary>
            /// <param name="operation">The operation to start.</param>
            /// <param name="schedulerType">The execution type defining the behavior of multiple operations </param>
            /// <param name="threadType">The execution thread type of the TaskScheduler.</param>
            void Start(DtmOperation operation, DtmOperationExecutionType schedulerType, DtmOperationThreadType threadType);

            /// <summary>
            /// Starts the specified operation.
            /// </summary>
            /// <param name="executionGroupName">The name of the execution group.</param>
            /// <param name="operation">The operation to start.</param>
            /// <param name="schedulerType">The execution type defining the behavior of multiple operations </param>
            void Start(string executionGroupName, DtmOperation operation, DtmOperationExecutionType schedulerType);

            /// <summary>
            /// Starts the specified operations.
            /// </summary>
            /// <param name="executionGroupName">The name of the execution group.</param>
            /// <param name="operations">The operations to start.</param>
            /// <param name="schedulerType">The execution type defining the behavior of multiple operations </param>
            void Start(string executionGroupName, IEnumerable<DtmOperation> operations, DtmOperationExecutionType schedulerType);

            /// <summary>
            /// Starts the specified operation using an dedicated thread if possible.
            /// </summary>
            /// <param name="executionGroupName">The name of the execution group.</param>
            /// <param name="operation">The operation to start.</param>
            /// <param name="schedulerType">The execution type defining the behavior of multiple operations </param>
            /// <param name="threadType">The execution thread type of the TaskScheduler.</param>
            void Start(string executionGroupName, DtmOperation operation, DtmOperationExecutionType schedulerType, DtmOperationThreadType threadType);

            /// <summary>
            /// Waits for all operations of the specified execution group to finish.
            /// </summary>
            void WaitAll();

            /// <summary>
            /// Waits for all operations of the specified execution group to finish.
            /// </summary>
            /// <param name="executionGroupName">The name of the execution group.</param>
            void WaitAll(string executionGroupName);

            /// <summary>
            /// Waits for all operations of the launched execution group filter to finish.
            /// </summary>
            /// <param name="executionGroupFilter">A function defining the filter for the execution groups.</param>
            void WaitAll(System.Func<string, bool> executionGroupFilter);

            /// <summary>
            /// Cancels all pending operations.
            /// </summary>
            void CancelAll();

            /// <summary>
            /// Cancels the pending operations of the specified tag.
            /// </summary>
            /// <param name="executionGroupName">The name of the execution group.</param>
            void CancelAll(string executionGroupName);

            /// <summary>
            /// Cancels the pending operations of the specified tag.
            /// </summary>
            /// <param name="executionGroupFilter">A function defining the filter for the execution groups.</param>
            void CancelAll(System.Func<string, bool> executionGroupFilter);
      }
}
