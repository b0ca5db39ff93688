/*
 * Maps the DTM user-interface function calls (modal, non-modal and control) onto signals. Each
 * call, property access or action becomes a signal run with this adapter's Logger and
 * IncomingSignalConnector. Init and Close follow a Begin/End pattern: the IAsyncResult from a
 * Begin call must be passed to the matching End call. That End call finishes the Begin signal and
 * then runs the paired End signal. Change events arrive from the GUI container through the
 * explicit IGuiContainerOutgoingEventInvoker members. They are raised here or passed on to the
 * custom and standard action sub-adapters, which are created once in the constructor.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.UserInterface.Container
{
    /// <summary>
    /// One instance serves all the UI function interfaces it implements, so every interface view of
    /// a function shares the same sub-adapters and event subscribers.
    /// </summary>
    internal sealed class DtmUiFunctionSignalAdapter : Core.Signals.FdtSignalAdapters.SignalAdapter, Ui.IDtmUiFunctionModal, Ui.IDtmUiControlFunction, Ui.IDtmUiFunction, Ui.IDtmUiFunctionNonModal, IGuiContainerOutgoingEventInvoker
    {
        /// <summary>
        /// Created once with this adapter as parent and returned by every read of CustomActions, so
        /// subscribers attached there persist across reads.
        /// </summary>
        private readonly CustomActionSignalAdapter _CustomActionSignalAdapter;
        private readonly StandardActionSignalAdapter _StandardActionSignalAdapter;
        /// <summary>
        /// EndClose passes the Close.End signal execution to this delegate instead of running it
        /// directly.
        /// </summary>
        private readonly Action<Action> _GuiFunctionManagerRelease;

        /// <summary>
        /// Wraps a factory that builds the command-function adapter over a
        /// GuiDefaultDeviceRoleSignalAdapter; CommandFunction reads it through Value.
        /// </summary>
        private readonly Infrastructure.Runtime.LazyReference<Core.Signals.FdtSignalAdapters.CommandFunctionSignalAdapter> _CommandFunctionSignalAdapter;

        public DtmUiFunctionSignalAdapter(Core.Signals.FdtSignalAdapters.ISignalAdapter parent, Action<Action> guiFunctionManagerRelease)
            : base(parent)
        {
            // Checked up front because EndClose calls this delegate without a null check.
            if (guiFunctionManagerRelease == null)
                throw new ArgumentNullException(nameof(guiFunctionManagerRelease));
            _GuiFunctionManagerRelease = guiFunctionManagerRelease;
            // Both sub-adapters get this adapter as parent, so their signals go through the same
            // parent chain.
            _CustomActionSignalAdapter = new CustomActionSignalAdapter(this);
            _StandardActionSignalAdapter = new StandardActionSignalAdapter(this);

            _CommandFunctionSignalAdapter = new Infrastructure.Runtime.LazyReference<Core.Signals.FdtSignalAdapters.CommandFunctionSignalAdapter>(
                () => new Core.Signals.FdtSignalAdapters.CommandFunctionSignalAdapter(new GuiDefaultDeviceRoleSignalAdapter(this)));
        }

        /// <summary>
        /// All arguments are packed into one InitParameters object for the Init.Begin signal; the
        /// returned IAsyncResult must go to EndInit.
        /// </summary>
        public IAsyncResult BeginInit(string dtmRootPath, int functionId, string initData, TypeInfo dtmTypeInfo, IDtmUiMessaging dtmUiMessaging, UserInfo userInfo, Frame.IFrame frame, Ui.CloseMeRequestHandler closeMeRequestCallback, Guid invokeId, bool showIdentificationArea, ProgressCallback progress, System.AsyncCallback callback, object asyncState)
        {
            var signalParameters = new Core.Signals.FdtSignal.Dtm.Ui.IDtmUiFunction.InitParameters(dtmRootPath, functionId, initData, dtmTypeInfo, dtmUiMessaging, userInfo, frame, closeMeRequestCallback, invokeId, showIdentificationArea);
            return Core.Signals.FdtSignal.Dtm.Ui.IDtmUiFunction.Init.Begin.StartExecution(
                signalParameters, Logger, IncomingSignalConnector, progress, callback, asyncState);
        }

        public void EndInit(IAsyncResult asyncResult)
        {
            // Only a SignalOperation carries the Signal that the Init.End step needs, so any other
            // IAsyncResult is rejected before either step runs.
            var signalOperation = asyncResult as Core.SignalExecution.SignalOperation;
            if (signalOperation == null)
            {
                throw Infrastructure.Logging.ExceptionFactory.FdtInvalidReferenceException(this, Logger,
                    "Invalid type of asyncResult found.");
            }

            // The finally block makes Init.End run even when finishing Init.Begin throws; in that
            // case the Begin exception still reaches the caller.
            try
            {
                Core.Signals.FdtSignal.Dtm.Ui.IDtmUiFunction.Init.Begin.EndExecution(
                    Logger, asyncResult);
            }
            finally
            {
                // A failure in Init.End is logged and swallowed, because an exception thrown
                // inside finally would replace any exception still propagating from EndExecution.
                try
                {
                    Core.Signals.FdtSignal.Dtm.Ui.IDtmUiFunction.Init.End.Execute(signalOperation.Signal,
                        Logger,
                        IncomingSignalConnector);
                }
                catch (Exception e)
                {
                    Logger.LogError(this, e, "Cannot execute FdtSignal.Dtm.Ui.IDtmUiFunction.Init.End signal.");
                }
            }
        }

        public IAsyncResult BeginClose(ProgressCallback progress, System.AsyncCallback callback, object asyncState)
        {
            return Core.Signals.FdtSignal.Dtm.Ui.IDtmUiFunction.Close.Begin.StartExecution(
                Logger, IncomingSignalConnector, progress, callback, asyncState);
        }

        public Functions.FunctionResult EndClose(IAsyncResult asyncResult)
        {
            var operation = asyncResult as Core.SignalExecution.SignalOperation;
            if (operation == null)
            {
                throw Infrastructure.Logging.ExceptionFactory.FdtInvalidReferenceException(this, Logger,
                    "Invalid type of asyncResult found.");
            }

            // Used as the method name in the asynchronous call log that brackets EndClose, keyed
            // by the signal's identifier.
            const string methodName = "Fdt.Dtm.Ui.IDtmUiFunction.EndClose";

            var logger =
                ((CallLogger)Logger.LogFdtCall).Asynchronous(CallDirection.IN, operation.Signal.Identifier, methodName, null);
            // The entry is recorded before any work, and ExitEnd in the finally block records the
            // exit on both success and failure.
            logger.EntryEnd();
            Exception exception = null;
            // Becomes true only when FdtCannotCloseUiException is thrown, so ExitEnd can tell that
            // case apart from other failures.
            bool methodIgnoredExceptionOnEntry = false;

            Functions.FunctionResult result;
            try
            {
                // Close.End is handed to the release delegate only if this call returns normally;
                // if it throws, nothing is handed over, unlike EndInit, which still runs its End
                // signal.
                result = Core.Signals.FdtSignal.Dtm.Ui.IDtmUiFunction.Close.Begin.EndExecution(Logger, asyncResult, false);
                _GuiFunctionManagerRelease(
                    () => Core.Signals.FdtSignal.Dtm.Ui.IDtmUiFunction.Close.End.Execute(operation.Signal, Logger
                        , IncomingSignalConnector, false));
            }
            catch (FdtCannotCloseUiException e)
            {
                // Both catch blocks only record the exception for the log and rethrow it with
                // "throw;", which keeps the original stack trace.
                methodIgnoredExceptionOnEntry = true;
                exception = e;
                throw;
            }
            catch (Exception e)
            {
                exception = e;
                throw;
            }
            finally
            {
                logger.ExitEnd(exception, false, methodIgnoredExceptionOnEntry);
            }

            return result;
        }

        /// <summary>
        /// Each get or set runs a signal; the label is not cached here, so every read goes through
        /// the signal connector.
        /// </summary>
        public string DtmSystemGuiLabel
        {
            get 
			{
                return Core.Signals.FdtSignal.Dtm.Ui.IDtmUiFunction.DtmSystemGuiLabel.Get.Execute(Logger,
                    IncomingSignalConnector);
            }
            set
            {
                Core.Signals.FdtSignal.Dtm.Ui.IDtmUiFunction.DtmSystemGuiLabel.Set.Execute(value, Logger,
                    IncomingSignalConnector);
            }
        }

        public Frame.TraceEventType TraceLevel 
        { 
            get
            {
                return Core.Signals.FdtSignal.Dtm.Ui.IDtmUiFunction.TraceLevel.Get.Execute(Logger,
                    IncomingSignalConnector);
            } 
            set
            {
                Core.Signals.FdtSignal.Dtm.Ui.IDtmUiFunction.TraceLevel.Set.Execute(value, Logger, IncomingSignalConnector);
            }
        }

        /// <summary>
        /// Runs CreateControl through ExecuteWithWaitContext, unlike ControlLoaded below, which
        /// uses plain Execute.
        /// </summary>
        public object CreateControl()
        {
            return Core.Signals.FdtSignal.Dtm.Ui.IDtmUiControlFunction.CreateControl
                .ExecuteWithWaitContext(Logger, IncomingSignalConnector);
        }

        public void ControlLoaded()
        {
            Core.Signals.FdtSignal.Dtm.Ui.IDtmUiControlFunction.ControlLoaded.Execute(Logger, IncomingSignalConnector);
        }

        /// <summary>
        /// These three events are raised only from the explicit IGuiContainerOutgoingEventInvoker
        /// methods below.
        /// </summary>
        public event Ui.DataSourceChangedHandler DataSourceChanged;
        public event Ui.ParametersSummaryStateChangedHandler ParametersSummaryStateChanged;
        public event Ui.ServiceModeActiveChangedHandler ServiceModeActiveChanged;

        public Ui.UiOperationMode OperationMode
        {
            get { return Core.Signals.FdtSignal.Dtm.Ui.IDtmUiFunctionNonModal.OperationMode.Get.Execute(Logger, IncomingSignalConnector); }
        }

        public Ui.ParametersSummaryState CurrentParameterSummaryState
        {
            get { return Core.Signals.FdtSignal.Dtm.Ui.IDtmUiFunctionNonModal.CurrentParameterSummaryState.Get.Execute(Logger, IncomingSignalConnector); }
        }

        public Ui.DataSource CurrentDataSource
        {
            get { return Core.Signals.FdtSignal.Dtm.Ui.IDtmUiFunctionNonModal.CurrentDataSource.Get.Execute(Logger, IncomingSignalConnector); }
        }

        public Ui.IApplicationSpecificActions CustomActions
        {
            // The CustomActions.Get signal is run and its result discarded, so each read still
            // goes through the signal path while the same cached sub-adapter is returned.
            get
            {
                Core.Signals.FdtSignal.Dtm.Ui.IDtmUiFunctionNonModal.CustomActions.Get.Execute(Logger, IncomingSignalConnector);
                return _CustomActionSignalAdapter;
            }
        }

        public Ui.IStandardActions StandardActions
        {
            // Works the same way as CustomActions: the signal runs on each read, and the instance
            // built in the constructor is returned.
            get
            {
                Core.Signals.FdtSignal.Dtm.Ui.IDtmUiFunctionNonModal.StandardActions.Get.Execute(Logger, IncomingSignalConnector);
                return _StandardActionSignalAdapter;
            }
        }

        internal Core.Signals.FdtSignalAdapters.CommandFunctionSignalAdapter CommandFunction
        {
            // The first read builds the adapter through the factory set up in the constructor;
            // later reads use the same LazyReference.
            get { return _CommandFunctionSignalAdapter.Value; }
	    }

        void IGuiContainerOutgoingEventInvoker.RaiseDataSourceChangedEvent(Ui.DataSource newDataSource)
        {
            // The handler is copied to a local first, so a subscriber leaving between the null
            // check and the call cannot cause a NullReferenceException.
            var dataSourceChanged = DataSourceChanged;
            if (dataSourceChanged != null)
                dataSourceChanged(newDataSource);
        }

        void IGuiContainerOutgoingEventInvoker.RaiseParametersSummaryStateChangedEvent(
            Ui.ParametersSummaryState newSummaryState)
        {
            var parametersSummaryStateChanged = ParametersSummaryStateChanged;
            if (parametersSummaryStateChanged != null)
                parametersSummaryStateChanged(newSummaryState);
        }

        void IGuiContainerOutgoingEventInvoker.RaiseServiceModeActiveChangedEvent(bool serviceModeIsActive, string descriptor)
        {
            var serviceModeActiveChanged = ServiceModeActiveChanged;
            if (serviceModeActiveChanged != null)
                serviceModeActiveChanged(serviceModeIsActive, descriptor);
        }

        void IGuiContainerOutgoingEventInvoker.RaiseApplicationSpecificActionItemSetChangedEvent(
            FdtList<Functions.ApplicationSpecificActionItem> newActionItemSet)
        {
            // Action-item set changes are raised on the sub-adapter, so subscribers must attach
            // through the object returned by CustomActions, not to this class.
            _CustomActionSignalAdapter.RaiseApplicationSpecificActionItemSetChangedEvent(newActionItemSet);
        }

        void IGuiContainerOutgoingEventInvoker.RaiseStandardActionItemSetChangedEvent(
            FdtList<Functions.StandardActionItem> newActionItemSet)
        {
            // Forwarded to the StandardActions sub-adapter for the same reason as the custom
            // action set.
            _StandardActionSignalAdapter.RaiseStandardActionItemSetChangedEvent(newActionItemSet);
        }

        /// <summary>
        /// Device-role adapter for the command function; its DeviceRoleContainer is null, so no
        /// device-role container is offered from the GUI side.
        /// </summary>
        private class GuiDefaultDeviceRoleSignalAdapter : Core.Signals.FdtSignalAdapters.SignalAdapter, Core.Signals.FdtSignalAdapters.IDeviceRoleSignalAdapter
        {
            public GuiDefaultDeviceRoleSignalAdapter(Core.Signals.FdtSignalAdapters.ISignalAdapter parent)
                : base(parent)
            {
            }

            public Core.Managers.LifetimeManagement.IDeviceRoleContainer DeviceRoleContainer { get { return null; } }
        }
    }

    /// <summary>
    /// Signal-backed view of the application-specific actions; every member except the event runs a
    /// signal through the parent chain set in the constructor.
    /// </summary>
    internal sealed class CustomActionSignalAdapter : Core.Signals.FdtSignalAdapters.SignalAdapter, Ui.IApplicationSpecificActions
    {
        public CustomActionSignalAdapter(Core.Signals.FdtSignalAdapters.ISignalAdapter parent)
            : base(parent)
        {
        }

        public FdtList<Functions.ApplicationSpecificActionItem> ApplicationSpecificActionItemSet
        {
            get
            {
                return Core.Signals.FdtSignal.Dtm.Ui.IApplicationSpecificActions.ApplicationSpecificActionItemSet.Get.Execute(
                    Logger, IncomingSignalConnector);
            }
        }

        public void InvokeApplicationSpecificAction(int actionId)
        {
            // The action id is wrapped unchanged, so InvokeApplicationSpecificAction(3) runs the
            // invoke signal with parameters holding 3.
            var signalParameters =
                new Core.Signals.FdtSignal.Dtm.Ui.IApplicationSpecificActions.InvokeApplicationSpecificActionParameters(
                    actionId);

            Core.Signals.FdtSignal.Dtm.Ui.IApplicationSpecificActions.InvokeApplicationSpecificAction.Execute(
                signalParameters,
                Logger, IncomingSignalConnector);
        }

        public event Ui.ApplicationSpecificActionHandler ApplicationSpecificActionItemSetChanged;

        /// <summary>
        /// Called only by DtmUiFunctionSignalAdapter when the container reports a new action item
        /// set.
        /// </summary>
        internal void RaiseApplicationSpecificActionItemSetChangedEvent(
            FdtList<Functions.ApplicationSpecificActionItem> newActionItemSet)
        {
            // Copied to a local before the null check, so an unsubscribe between the check and the
            // call cannot cause a NullReferenceException.
            var stateChangedEvent = ApplicationSpecificActionItemSetChanged;
            if (stateChangedEvent != null)
                stateChangedEvent(newActionItemSet);
        }
    }

    /// <summary>
    /// Signal-backed view of the standard actions; it mirrors CustomActionSignalAdapter, with a
    /// StandardActionId in place of an integer action id.
    /// </summary>
    internal sealed class StandardActionSignalAdapter : Core.Signals.FdtSignalAdapters.SignalAdapter, Ui.IStandardActions
    {
        public StandardActionSignalAdapter(Core.Signals.FdtSignalAdapters.ISignalAdapter parent)
            : base(parent)
        {
        }

        public void InvokeStandardAction(Functions.StandardActionId action)
        {
            // The StandardActionId is passed unchanged into the parameter object for the
            // InvokeStandardAction signal.
            var signalParameters = new Core.Signals.FdtSignal.Dtm.Ui.IStandardActions.InvokeStandardActionParameters(action);

            Core.Signals.FdtSignal.Dtm.Ui.IStandardActions.InvokeStandardAction.Execute(signalParameters,
                Logger,
                IncomingSignalConnector);
        }

        public FdtList<Functions.StandardActionItem> ActionItemSet
        {
            get
            {
                // Nothing is cached; every read of ActionItemSet runs the Get signal again.
                return Core.Signals.FdtSignal.Dtm.Ui.IStandardActions.ActionItemSet.Get.Execute(Logger,
                    IncomingSignalConnector);
            }
        }

        public event Ui.StandardActionItemSetChangedHandler StandardActionItemSetChanged;

        /// <summary>
        /// Raised from the parent's IGuiContainerOutgoingEventInvoker implementation when the
        /// container reports a new standard action set.
        /// </summary>
        internal void RaiseStandardActionItemSetChangedEvent(
            FdtList<Functions.StandardActionItem> newActionItemSet)
        {
            // Same local-copy pattern as the other raise methods, so a concurrent unsubscribe
            // cannot leave a null handler at call time.
            var stateChangedEvent = StandardActionItemSetChanged;
            if (stateChangedEvent != null)
                stateChangedEvent(newActionItemSet);
        }
    }
}
