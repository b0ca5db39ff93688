/*
 * Handles the Init call of the static function interface. It casts the signal to its typed form
 * and rejects an empty root path or a missing frame trace with an FDT invalid-value exception. It
 * then stores the tag and root path and initializes the logger with them. Only after that is the
 * custom code component loaded, its deadlock callback captured and its Initialize run through the
 * signal execution helper. The signal gets its void result last.
 */
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using DeviceModel = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel;

namespace Fdt.Dtm.CommonComponent.Core.StaticFunctions
{
    internal partial class StaticFunctionManager
    {
        /// <summary>
        /// Invoked when IStaticFunction.Init(...) was called: initializes the logger, loads the custom code
        /// StaticFunctionProvider component and initializes it.
        /// </summary>
        private void ProcessInitCall(ISignal processingSignal)
        {
            var fdtStaticFunctionInit = FdtSignal.Dtm.IStaticFunction.Init.Cast(processingSignal);

            // IsNullOrEmpty rejects both null and ""; a path made only of whitespace still passes
            // this check.
            if (string.IsNullOrEmpty(fdtStaticFunctionInit.Parameters.DtmRootPath))
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The DTM RootPath cannot be empty string.");
            }

            if (fdtStaticFunctionInit.Parameters.FrameTrace == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The FrameTrace parameter cannot be null.");
            }

            // Both fields are set before the logger is initialized, since the logger receives
            // both.
            _DtmSystemTag = fdtStaticFunctionInit.Parameters.StaticFunctionTag;
            _DtmRootPath = fdtStaticFunctionInit.Parameters.DtmRootPath;

            _Logger.Initialize(DtmLoggerInstanceType.StaticFunctionProvider, _DtmSystemTag, _DtmRootPath, fdtStaticFunctionInit.Parameters.FrameTrace);
            _Logger.FrameTraceLevel = fdtStaticFunctionInit.Parameters.TraceLevel;

            // Reading Value loads the custom code component from the manifest.
            IDtmStaticFunction deviceModelStaticFunction = _DeviceModelStaticFunction.Value;
            // The custom code's deadlock handler is kept as a delegate in a field, so the manager
            // can call it without going back through the component.
            _DeadlockDetectedAction = deviceModelStaticFunction.PossibleDeadlockDetected;

            // Runs only after the component has loaded and its callback is stored; the logger and
            // outgoing connector go to the execution helper together with
            // InitializeDeviceModelStaticFunction.
            DeviceModel.IDtmStaticFunction.Initialize.Execute(InitializeDeviceModelStaticFunction, _Logger, _InteractionController.OutgoingSignalConnector, null, true);

            // Reached only if no earlier step threw, so the result marks a completed
            // initialization.
            fdtStaticFunctionInit.SetExecutionResult(VoidSignalResult.Value);
        }
    }
}
