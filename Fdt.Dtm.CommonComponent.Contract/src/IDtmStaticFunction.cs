using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.Functions;
using System;

namespace Fdt.Dtm.CommonComponent.Contract
{
      /// <summary>
      /// A static function is implemented by the DTM and executed on the device.
      /// </summary>
      [Obsolete("IDtmStaticFunction is deprecated. Use IDtmStaticFunction2 instead.")]
      public interface IDtmStaticFunction
      {
            /// <summary>
            /// Initializes the dtm static function.
            /// </summary>
            /// <param name="staticFunctionTag">Tage of the static function provided by the backend.</param>
            /// <param name="dtmRootPath">Root path of the Dtm.</param>
            /// <param name="dtmLogger">DTM logger component.</param>
            /// <param name="dtmOperationController">DTM operation controller component.</param>
            void Initialize(Guid staticFunctionTag, string dtmRootPath, IDtmLogger dtmLogger, IDtmOperationController dtmOperationController);

            /// <summary>
            /// Exceutes a static function
            /// </summary>
            /// <param name="functionId">Id of the function.</param>
            /// <param name="parameters">A list of parameters for the function.</param>
            /// <returns>The result of the operation.</returns>
            IAsyncResult BeginExecute(int functionId, FdtList<FunctionArgument> parameters, ProgressCallback progress, AsyncCallback callback, object asyncState);

            /// <summary>
            /// Cancels the operation execution.
            /// </summary>
            /// <param name="asyncResult">The asynchronous result identifying the operation execution.</param>
            void CancelExecute(IAsyncResult asyncResult);

            /// <summary>
            /// Waits for the pending asynchronous functions.
            /// </summary>
            /// <param name="asyncResult">The asynchronous result identifying the operation execution.</param>
            FunctionResult EndExecute(IAsyncResult asyncResult);

            /// <summary>
            /// Releases the data associated with the static function.
            /// </summary>
            IAsyncResult BeginRelease(ProgressCallback progress, AsyncCallback callback, object asyncState);

            /// <summary>
            /// Waits for the pending asynchronous functions.
            /// </summary>
            /// <param name="asyncResult">The asynchronous result executing the release operation.</param>
            void EndRelease(IAsyncResult asyncResult);

            /// <summary>
            /// Method to receive possible deadlock events.
            /// </summary>
            /// <param name="diagnosticInformation">The diagnostic information.</param>
            /// <remarks>The members are executed in an arbitrary runtime call context.
            /// The event is typically raised when the DTM invokes a nested Frame member. Frames can therefore require the DTM to commit all changes 
            /// and free all resources that could cause a deadlock.
            /// </remarks>
            void PossibleDeadlockDetected(DtmDiagnosticInformation diagnosticInformation);
      }
}
