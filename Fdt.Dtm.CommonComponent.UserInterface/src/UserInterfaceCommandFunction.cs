using System;
using Fdt.Dtm.Functions;

namespace Fdt.Dtm.CommonComponent.UserInterface
{
    /// <summary>
    /// UserInterfaceCommandFunction class body for non modal FDT command functions
    /// </summary>
    public class UserInterfaceCommandFunction : UserInterfaceFunction, ICommandFunction
    {
        /// <summary>
        /// Constructor of UserInterfaceCommandFunction class.
        /// </summary>
        public UserInterfaceCommandFunction()
        { }

        /// <summary>
        /// Delegates to the signal adapter
        /// </summary>
        /// <param name="functionId">Function id.</param>
        /// <param name="parameters">Input parameters.</param>
        /// <param name="progress">Call back for progress indication.</param>
        /// <param name="callback">Callback for asynchronous operation termination.</param>
        /// <param name="asyncState">User state.</param>
        /// <returns>Async call result.</returns>
        public IAsyncResult BeginExecute(int functionId, FdtList<FunctionArgument> parameters, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return _GuiContainer.SignalAdapter.CommandFunction.BeginExecute(functionId, parameters, progress, callback, asyncState);
        }

        /// <summary>
        /// Delegates to the signal adapter
        /// </summary>
        /// <param name="asyncResult">Async call result.</param>
        public void CancelExecute(IAsyncResult asyncResult)
        {
            _GuiContainer.SignalAdapter.CommandFunction.CancelExecute(asyncResult);
        }

        /// <summary>
        /// Delegates to the signal adapter
        /// </summary>
        /// <param name="asyncResult">Async call result.</param>
        /// <returns>Execution result.</returns>
        public FunctionResult EndExecute(IAsyncResult asyncResult)
        {
            return _GuiContainer.SignalAdapter.CommandFunction.EndExecute(asyncResult);
        }
    }
}
