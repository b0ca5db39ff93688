using Fdt.Dtm.Functions;

namespace Fdt.Dtm.CommonComponent.Contract.UserInterface
{
      /// <summary>
      /// Is implemented by a user interface function of the DTM that also executes command functions
      /// (a frame opens it as a command function).
      /// </summary>
      public interface IUserInterfaceCommandFunction
      {
            /// <summary>
            /// Executes a command function.
            /// </summary>
            /// <param name="functionId">Id of the function.</param>
            /// <param name="parameters">A list of parameters for the function.</param>
            /// <param name="progress">The progress callback.</param>
            /// <param name="callback">The async callback.</param>
            /// <param name="asyncState">User state.</param>
            System.IAsyncResult BeginExecute(int functionId, FdtList<FunctionArgument> parameters, ProgressCallback progress, System.AsyncCallback callback, object asyncState);

            /// <summary>
            /// Cancels the command function execution.
            /// </summary>
            /// <param name="asyncResult">The asynchronous result identifying the execution.</param>
            void CancelExecute(System.IAsyncResult asyncResult);

            /// <summary>
            /// Waits for the command function execution and returns its result.
            /// </summary>
            /// <param name="asyncResult">The asynchronous result identifying the execution.</param>
            FunctionResult EndExecute(System.IAsyncResult asyncResult);
      }
}
