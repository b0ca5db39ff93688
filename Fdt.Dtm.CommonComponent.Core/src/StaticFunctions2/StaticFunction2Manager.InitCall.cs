/*
 * Handles the Init call of the second static function interface, in the same order as the first
 * one with one extra step. It validates the root path and frame trace and stores the tag and root
 * path. It then initializes the logger and starts the parent communication. Next it loads the
 * custom code component and keeps its deadlock callback, then calls the component's Initialize
 * through the signal execution helper. Initialize receives the stored values, the custom code
 * logger, the operation manager, the parent channel and the device addresses and network data
 * items carried by the signal.
 */
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.Core.StaticFunctions2
{
    internal partial class StaticFunction2Manager
    {
        /// <summary>
        /// Invoked when IStaticFunction2.Init(...) was called: initializes the logger, starts the communication
        /// with the parent channel, loads the custom code StaticFunctionProvider component and initializes it.
        /// </summary>
        private void ProcessInitCall(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IStaticFunction2.Initialize2Parameters, VoidSignalResult> signal
                = FdtSignal.Dtm.IStaticFunction2.Init.Cast(processingSignal);

            // A null or "" root path throws before any field or the logger is touched, so a failed
            // Init leaves them unchanged.
            if (string.IsNullOrEmpty(signal.Parameters.DtmRootPath))
            {
                throw ExceptionFactory.FdtInvalidValueException(this, this._Logger, "The DTM RootPath cannot be empty string.");
            }

            if (signal.Parameters.FrameTrace == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, this._Logger, "The FrameTrace parameter cannot be null.");
            }

            // The tag comes from StaticFunction2Tag and is stored before the logger is
            // initialized, which receives it.
            this._DtmSystemTag = signal.Parameters.StaticFunction2Tag;
            this._DtmRootPath = signal.Parameters.DtmRootPath;

            this._Logger.Initialize(DtmLoggerInstanceType.StaticFunctionProvider, this._DtmSystemTag, this._DtmRootPath, signal.Parameters.FrameTrace);
            this._Logger.FrameTraceLevel = signal.Parameters.TraceLevel;

            // Creates the parent communication channel that is handed to the custom code.
            this._StaticFunction2CommunicationManager.StartCommunication();

            // Reading Value loads the custom code component from the manifest.
            IDtmStaticFunction2 dtmStaticFunction2 = this._DeviceModelStaticFunction2.Value;
            // Captured before Initialize runs, so the deadlock callback is already stored if the
            // custom code's Initialize does not return.
            this._DeadlockDetectedAction = dtmStaticFunction2.PossibleDeadlockDetected;

            SignalExecutionExtension.Execute(
                CustomCodeSignal.DeviceModel.IDtmStaticFunction2.Initialize,
                () =>
                {
                    // ParentCommunicationChannel is read only inside this lambda, after
                    // StartCommunication has run. Moving the custom code call ahead of
                    // StartCommunication would hand the custom code a channel that has not been
                    // created.
                    dtmStaticFunction2.Initialize(
                        this._DtmSystemTag,
                        this._DtmRootPath,
                        this._Logger.CustomCodeLogger,
                        this._DtmOperationManager,
                        this._StaticFunction2CommunicationManager.ParentCommunicationChannel,
                        signal.Parameters.DeviceAddresses,
                        signal.Parameters.NetworkDataItems);
                },
                this._Logger,
                this._InteractionController.OutgoingSignalConnector,
                null,
                true);

            // Set only after the custom code's Initialize has returned through Execute.
            signal.SetExecutionResult(VoidSignalResult.Value);
        }
    }
}
