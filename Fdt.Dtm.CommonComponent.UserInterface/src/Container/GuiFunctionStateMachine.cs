/*
 * Defines the allowed signal flow for a GUI function's lifecycle. The constructor stores the
 * logger and runs Configure, which names the machine, sets how signals are shown, declares for
 * each GuiFunctionState which signals move it to another state and which are accepted without a
 * target state, and then starts the machine in Created. The main path is Created, Initializing,
 * Initialized, ControlCreated, ControlLoaded. Close.Begin leads to Closing from the last three
 * states, and Closing either ends in Closed or is cancelled back to one of them.
 */
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.Ui.IDtmUiFunction;

namespace Fdt.Dtm.CommonComponent.UserInterface.Container
{
    internal sealed class GuiFunctionStateMachine : FdtStateMachine<GuiFunctionState, ISignalType>
    {
        /// <summary>
        /// The logger defaults to null, so a machine can be built without one; it is assigned
        /// before Configure runs, so it is already set during configuration and start.
        /// </summary>
        public GuiFunctionStateMachine(DtmLogger logger = null)
        {
            Logger = logger;
            Configure();
        }

        private void Configure()
        {
            Name = "UI Function StateMachine";
            FormatSignal = (signal) => signal.FullName;
            AutoSyncTransactionsEnabled = true;

            // Before initialization only Init.Begin changes state, with the label and trace-level
            // accessors accepted alongside it; Close.Begin is not listed here or in Initializing,
            // so closing is configured only from Initialized onward.
            Configure(GuiFunctionState.Created)
                .Allow(Init.Begin, GuiFunctionState.Initializing)
                .AllowParallel(DtmSystemGuiLabel.Get)
                .AllowParallel(DtmSystemGuiLabel.Set)
                .AllowParallel(TraceLevel.Get)
                .AllowParallel(TraceLevel.Set);

            // Init.End is the only way forward; the parallel list here lacks the data-source,
            // action and operation-mode getters and the action invocations that later states add.
            Configure(GuiFunctionState.Initializing)
                .Allow(Init.End, GuiFunctionState.Initialized)
                .AllowParallelSignalsForInitializingGuiFunction();

            // CreateControl moves to ControlCreated; Close.Begin appears in this state and the
            // next two, and each of those states has a matching cancel signal in Closing that
            // returns to it.
            Configure(GuiFunctionState.Initialized)
                .Allow(Close.Begin, GuiFunctionState.Closing)
                .Allow(FdtSignal.Dtm.Ui.IDtmUiControlFunction.CreateControl, GuiFunctionState.ControlCreated)
                .AllowParallelSignalsForInitializedGuiFunction();

            Configure(GuiFunctionState.ControlCreated)
                .Allow(Close.Begin, GuiFunctionState.Closing)
                .Allow(FdtSignal.Dtm.Ui.IDtmUiControlFunction.ControlLoaded, GuiFunctionState.ControlLoaded)
                .AllowParallelSignalsForInitializedGuiFunction();

            // ControlLoaded is the only state that accepts BeginExecute and CancelExecute, and
            // Close.Begin is its only transition.
            Configure(GuiFunctionState.ControlLoaded)
                .Allow(Close.Begin, GuiFunctionState.Closing)
                .AllowParallel(FdtSignal.Dtm.ICommandFunction.BeginExecute)
                .AllowParallel(FdtSignal.Dtm.ICommandFunction.CancelExecute)
                .AllowParallelSignalsForInitializedGuiFunction();

            // Close.End finishes in Closed, and the three cancel signals restore Initialized,
            // ControlCreated or ControlLoaded; only the core callbacks and the frame messaging, UI
            // and progress signals stay accepted, so label, trace level, close-me requests and
            // change notifications are not listed here.
            Configure(GuiFunctionState.Closing)
                .Allow(FdtSignal.Dtm.Ui.IDtmUiFunction.Close.End, GuiFunctionState.Closed)
                .Allow(InternalSignal.CommonComponent.UserInterface.CancelCloseToInitializedState, GuiFunctionState.Initialized)
                .Allow(InternalSignal.CommonComponent.UserInterface.CancelCloseToControlCreatedState, GuiFunctionState.ControlCreated)
                .Allow(InternalSignal.CommonComponent.UserInterface.CancelCloseToControlLoadedState, GuiFunctionState.ControlLoaded)
                .AllowParallel(InternalSignal.Core.SendProgressCallback)
                .AllowParallel(InternalSignal.Core.AsyncCallbackToCommonComponent)
                .AllowParallel(InternalSignal.Core.AsyncCallbackFromCommonComponent)
                .AllowParallel(FdtSignal.Frame.IDtmUiMessaging.BeginSendMessages)
                .AllowParallel(FdtSignal.Frame.IDtmUiMessaging.CancelSendMessages)
                .AllowParallel(FdtSignal.Frame.IDtmUiMessaging.DtmSpecificEventOccurred)
                .AllowParallel(FdtSignal.Frame.IDtmUiMessaging.TransactionClosed)
                .AllowParallel(FdtSignal.Frame.IDtmUiMessaging.TransactionCommitted)
                .AllowParallel(FdtSignal.Frame.IDtmUiMessaging.TransactionStarted)
                .AllowParallel(FdtSignal.Frame.IDtmUiMessaging.UiMessageTypes.Get)
                .AllowParallel(FdtSignal.Frame.IFrameUi.BeginOpenDtmUi)
                .AllowParallel(FdtSignal.Frame.IFrameUi.BeginOpenDtmUiModal)
                .AllowParallel(FdtSignal.Frame.IFrameUi.BeginCloseDtmUi)
                .AllowParallel(FdtSignal.Frame.IFrameUi.ShowMessageBox)
                .AllowParallel(FdtSignal.Frame.IFrameUi.ShowProgress)
                .AllowParallel(FdtSignal.Frame.IProgressUi.Dispose)
                .AllowParallel(FdtSignal.Frame.IProgressUi.UpdateProgress);

            // Closed is declared with no signals listed, so nothing leads out of it in this
            // configuration.
            Configure(GuiFunctionState.Closed);

            // Start comes last, after every state has been configured, and places the machine in
            // Created.
            Start(GuiFunctionState.Created);
        }
    }

    internal static class GuiFunctionStateMachineConfigurationExtension
    {
        /// <summary>
        /// This list is used directly by Initializing and, through the Initialized list, by
        /// Initialized, ControlCreated and ControlLoaded; the result of the chained calls is
        /// returned so callers can keep chaining.
        /// </summary>
        internal static StateMachine<GuiFunctionState, ISignalType>.IStateConfiguration AllowParallelSignalsForInitializingGuiFunction(
            this StateMachine<GuiFunctionState, ISignalType>.IStateConfiguration stateConfiguration)
        {
            return stateConfiguration
                .AllowParallel(InternalSignal.Core.SendProgressCallback)
                .AllowParallel(InternalSignal.Core.AsyncCallbackToCommonComponent)
                .AllowParallel(InternalSignal.Core.AsyncCallbackFromCommonComponent)
                .AllowParallel(DtmSystemGuiLabel.Get)
                .AllowParallel(DtmSystemGuiLabel.Set)
                .AllowParallel(TraceLevel.Get)
                .AllowParallel(TraceLevel.Set)
                .AllowParallel(CloseMeRequestCallback)
                .AllowParallel(FdtSignal.Dtm.Ui.IDtmUiFunctionNonModal.DataSourceChanged)
                .AllowParallel(FdtSignal.Dtm.Ui.IDtmUiFunctionNonModal.ParametersSummaryStateChanged)
                .AllowParallel(FdtSignal.Dtm.Ui.IDtmUiFunctionNonModal.ServiceModeActiveChanged)
                .AllowParallel(FdtSignal.Dtm.Ui.IStandardActions.StandardActionItemSetChanged)
                .AllowParallel(FdtSignal.Dtm.Ui.IApplicationSpecificActions.ApplicationSpecificActionItemSetChanged)
                .AllowParallel(FdtSignal.Frame.IDtmUiMessaging.BeginSendMessages)
                .AllowParallel(FdtSignal.Frame.IDtmUiMessaging.CancelSendMessages)
                .AllowParallel(FdtSignal.Frame.IDtmUiMessaging.DtmSpecificEventOccurred)
                .AllowParallel(FdtSignal.Frame.IDtmUiMessaging.TransactionClosed)
                .AllowParallel(FdtSignal.Frame.IDtmUiMessaging.TransactionCommitted)
                .AllowParallel(FdtSignal.Frame.IDtmUiMessaging.TransactionStarted)
                .AllowParallel(FdtSignal.Frame.IDtmUiMessaging.UiMessageTypes.Get)
                .AllowParallel(FdtSignal.Frame.IFrameUi.BeginOpenDtmUi)
                .AllowParallel(FdtSignal.Frame.IFrameUi.BeginOpenDtmUiModal)
                .AllowParallel(FdtSignal.Frame.IFrameUi.BeginCloseDtmUi)
                .AllowParallel(FdtSignal.Frame.IFrameUi.ShowMessageBox)
                .AllowParallel(FdtSignal.Frame.IFrameUi.ShowProgress)
                .AllowParallel(FdtSignal.Frame.IProgressUi.Dispose)
                .AllowParallel(FdtSignal.Frame.IProgressUi.UpdateProgress);
        }

        /// <summary>
        /// Starts from the Initializing list and adds the data source, summary state, operation
        /// mode and action getters plus the two action invocations, so a signal added to the
        /// Initializing list is also accepted in all three later states.
        /// </summary>
        internal static StateMachine<GuiFunctionState, ISignalType>.IStateConfiguration  AllowParallelSignalsForInitializedGuiFunction(
            this StateMachine<GuiFunctionState, ISignalType>.IStateConfiguration stateConfiguration)
        {
            return stateConfiguration
                .AllowParallelSignalsForInitializingGuiFunction()
                .AllowParallel(FdtSignal.Dtm.Ui.IDtmUiFunctionNonModal.CurrentDataSource.Get)
                .AllowParallel(FdtSignal.Dtm.Ui.IDtmUiFunctionNonModal.CurrentParameterSummaryState.Get)
                .AllowParallel(FdtSignal.Dtm.Ui.IDtmUiFunctionNonModal.OperationMode.Get)
                .AllowParallel(FdtSignal.Dtm.Ui.IDtmUiFunctionNonModal.StandardActions.Get)
                .AllowParallel(FdtSignal.Dtm.Ui.IDtmUiFunctionNonModal.CustomActions.Get)
                .AllowParallel(FdtSignal.Dtm.Ui.IStandardActions.ActionItemSet.Get)
                .AllowParallel(FdtSignal.Dtm.Ui.IStandardActions.InvokeStandardAction)
                .AllowParallel(FdtSignal.Dtm.Ui.IApplicationSpecificActions.ApplicationSpecificActionItemSet.Get)
                .AllowParallel(FdtSignal.Dtm.Ui.IApplicationSpecificActions.InvokeApplicationSpecificAction);
        }
    }
}
