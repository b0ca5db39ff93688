/*
 * Implements the begin/cancel/end pattern of ICommandFunction over signals. BeginExecute bundles
 * the device role container, the function id and the argument list, then starts the BeginExecute
 * signal. It passes progress, callback and state through and returns the IAsyncResult. EndExecute
 * must get that same IAsyncResult to finish the BeginExecute signal and obtain the FunctionResult.
 * CancelExecute runs its own signal keyed by that result.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.Functions;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    internal sealed class CommandFunctionSignalAdapter : DeviceRoleSignalAdapter, ICommandFunction
    {
        public CommandFunctionSignalAdapter(IDeviceRoleSignalAdapter parent)
            : base(parent)
        {
        }

        public System.IAsyncResult BeginExecute(Int32 functionId, Fdt.FdtList<FunctionArgument> parameters, Fdt.ProgressCallback progress, AsyncCallback callback, Object asyncState)
        {
            FdtSignal.Dtm.ICommandFunction.BeginExecuteParameters parametersInstance = new FdtSignal.Dtm.ICommandFunction.BeginExecuteParameters(DeviceRoleContainer, functionId, parameters);
            return FdtSignal.Dtm.ICommandFunction.BeginExecute.StartExecution<FdtSignal.Dtm.ICommandFunction, FdtSignal.Dtm.ICommandFunction.BeginExecuteParameters, FunctionResult>(parametersInstance, Logger, IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelExecute(System.IAsyncResult asyncResult)
        {
            // Cancelling is a separate signal that receives the device role container and the
            // pending IAsyncResult. It does not finish the BeginExecute signal itself.
            FdtSignal.Dtm.ICommandFunction.CancelExecute.Execute<FdtSignal.Dtm.ICommandFunction, VoidSignalResult>(DeviceRoleContainer, asyncResult, Logger, IncomingSignalConnector);
        }

        public FunctionResult EndExecute(System.IAsyncResult asyncResult)
        {
            // The operation is finished through the BeginExecute signal itself, with the same
            // generic arguments used to start it, so the FunctionResult type matches.
            return FdtSignal.Dtm.ICommandFunction.BeginExecute.EndExecution<FdtSignal.Dtm.ICommandFunction, FdtSignal.Dtm.ICommandFunction.BeginExecuteParameters, FunctionResult>(Logger, asyncResult, true);
        }
    }
}
