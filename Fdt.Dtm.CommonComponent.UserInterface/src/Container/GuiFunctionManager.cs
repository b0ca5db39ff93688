using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Contract.UserInterface.Messages;
using Fdt.Dtm.CommonComponent.Core.Managers;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.Ui;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using ApplicationSpecificActionItem = Fdt.Dtm.Functions.ApplicationSpecificActionItem;
using DataSource = Fdt.Dtm.Ui.DataSource;
using DataSubsetInfo = Fdt.Frame.Storage.DataSubsetInfo;
using FunctionArgument = Fdt.Dtm.Functions.FunctionArgument;
using FunctionResult = Fdt.Dtm.Functions.FunctionResult;
using ParametersSummaryState = Fdt.Dtm.Ui.ParametersSummaryState;
using StandardActionItem = Fdt.Dtm.Functions.StandardActionItem;

namespace Fdt.Dtm.CommonComponent.UserInterface.Container
{
    /// <summary>
    /// Implements handling of DtmFunctionUserInterface component.
    /// </summary>
    /// SAFETY: Safe as long as class is called only on its own execution queue. Class must be able to handle its own exceptions to prevent execution thread from exiting before being killed.
    internal sealed partial class GuiFunctionManager : ISignalConnector
    {
        /// <summary>
        /// The message history size for the high volume signals/events
        /// </summary>
        private const int MaxHistorySize = 50;

        /// <summary>
        /// Informal bit fields indicating state of CustomCodeFunction
        /// </summary>
        private static readonly int CustomCodeFunctionInitialized = BitVector32.CreateMask();
        /// <summary>
        /// Informal bit field indicating state of CustomCodeFunction.
        /// </summary>
        private static readonly int CustomCodeFunctionClosed = BitVector32.CreateMask(CustomCodeFunctionInitialized);

        /// <summary>
        /// Flag indicating if a test function instance is used for component test purpose.
        /// </summary>
        private readonly bool m_IsComponentTestActivated;

        /// <summary>
        /// Holds the original logger instance instantiates by this class.
        /// </summary>
        private readonly DtmLogger m_Logger;

        /// <summary>
        /// Handles threads which are stuck in a signal processing
        /// </summary>
        private DeadlockDetector m_DeadlockDetector;

        /// <summary>
        /// Processor for Signals provided by the user interface function component.
        /// </summary>
        private readonly SignalProcessor m_SignalProcessor;

        /// <summary>
        /// Executor for Signals provided by the user interface controller.
        /// </summary>
        private readonly InteractionController<InteractionControllerState> m_InteractionController;

        /// <summary>
        /// <see cref="InteractionControllerState"/>
        /// </summary>
        private readonly InteractionControllerStateMachine m_InteractionControllerStateMachine;

        /// <summary>
        /// Executor for Signals provided by the frame container.
        /// </summary>
        private readonly InteractionController<InteractionControllerState> m_FrameInteractionController;

        /// <summary>
        /// <see cref="InteractionControllerState"/>
        /// </summary>
        private readonly InteractionControllerStateMachine m_FrameInteractionControllerStateMachine;

        /// <summary>
        /// Router for signals handled by the container for incoming and outgoing signals
        /// </summary>
        private readonly GuiFunctionExecutionRouter m_ExecutionRouter;

        /// <summary>
        /// Executor for IDtmFunctionUserInterface signals.
        /// </summary>
        private readonly GuiFunctionExecutionEngine m_ExecutionEngine;

        /// <summary>
        /// <see cref="ConcurrentSignalController"/>
        /// </summary>
        private readonly ConcurrentSignalController m_ConcurrentSignalController;

        /// <summary>
        /// Signal invoker for outgoing events.
        /// </summary>
        private readonly IGuiContainerOutgoingEventInvoker m_OutgoingEventInvoker;

        /// <summary>
        /// Lazy initialization of custom code function control instance.
        /// </summary>
        private LazyReference<IUserInterfaceFunction> m_CustomCodeFunction;

        /// <summary>
        /// A set of state flags to sync the progress of the IDtmFunctionUserInterface interface.
        /// </summary>
        private BitVector32 m_StateFlags;

        /// <summary>
        /// Callback function to be invoked by the DeadlockDetector if a deadlock was detected.
        /// </summary>
        private Action<DtmDiagnosticInformation> m_DeadlockDetectedAction;

        /// <summary>
        /// The last executions.
        /// </summary>
        private readonly List<CommonComponentState> m_ExecutionHistory;

        /// <summary>
        /// Manages and executes DTMOperation signals.
        /// </summary>
        private readonly DtmOperationManager m_DtmOperationManager;

        /// <summary>
        /// Handling of SynchronReference to ensure waiting operations are not dead locked.
        /// </summary>
        private GuiThreadDispather m_GuiThreadDispather;

        /// <summary>
        /// Encapsulation of the frame interface.
        /// </summary>
        private readonly FrameUiManager m_FrameUiManager;

        /// <summary>
        /// Glue interface for the FDT frame. Will be instantiated at initialization of this container instance.
        /// </summary>
        private FrameApplicationSignalAdapter m_FrameUiSignalAdapter;

        /// <summary>
        /// Glue interface for the FDT frame. Will be instantiated at initialization of this container instance.
        /// </summary>
        private DtmUiMessagingSignalAdapter m_DtmUiMessagingSignalAdapter;

        /// <summary>
        /// The initialization parameters of this instance.
        /// </summary>
        private IDtmUiFunction.InitParameters m_FunctionInitParameters;

        /// <summary>
        /// Glue interface for the custom code function component. Will be instantiated at initialization of this container instance.
        /// </summary>
        private readonly UserInterfaceFunctionComponentSignalAdapter m_UserInterfaceFunctionComponentSignalAdapter;

        /// <summary>
        /// Glue interface for the custom code function component. Will be instantiated at initialization of this container instance.
        /// </summary>
        private readonly UserInterfaceFunctionControllerSignalAdapter m_UserInterfaceFunctionControllerSignalAdapter;

        /// <summary>
        /// Queue for DTM events that cannot forwarded to custom code previously.
        /// </summary>
        private readonly Queue<FdtList<DtmEventMessage>> m_DtmSpecificEventQueue;

        /// <summary>
        /// Indicates if initializing of custom code already finished, so pending events can be flushed and forwarded to custom code.
        /// </summary>
        private volatile bool m_IsDtmSpecificEventQueueNeeded;

        /// <summary>
        /// Label of the user interface.
        /// </summary>
        private string m_DtmSystemGuiLabel;

        /// <summary>
        /// FunctionResult of the function UserInterface to be processed in the close sequence.
        /// </summary>
        private FunctionResult m_ModalFunctionResult;

        /// <summary>
        /// Point to the data set which is used to present the user interface.
        /// </summary>
        private DataSource m_CurrentDataSource;

        /// <summary>
        /// Current state of the user interface summary (including, but not limited to procedure, device, frame state etc.).
        /// </summary>
        private ParametersSummaryState m_CurrentParametersSummaryState;

        /// <summary>
        /// List of standard actions to be drawn via non-modal menu bar.
        /// </summary>
        private FdtList<StandardActionItem> m_StandardActionItemSet;

        /// <summary>
        /// List of application specific actions to be drawn via non-modal custom menu.
        /// </summary>
        private FdtList<ApplicationSpecificActionItem> m_CustomActionItemSet;

        #region Constructor
        /// <summary>
        /// Constructor for the DtmFunctionUserInterfaceContainer.
        /// </summary>
        /// <param name="isModal">Flag indicating if user interface is modal or not.</param>
        /// <param name="outgoingEventInvoker">Event invoker instance for outgoing Signals made by this instance.</param>
        public GuiFunctionManager(bool isModal, IGuiContainerOutgoingEventInvoker outgoingEventInvoker)
            : this(isModal, outgoingEventInvoker, null, null, null) { }

        /// <summary>
        /// Constructor for the DtmFunctionUserInterfaceContainer.
        /// </summary>
        /// <param name="isModal">Flag indicating if user interface is modal or not.</param>
        /// <param name="outgoingEventInvoker">Event invoker instance for outgoing Signals made by this instance.</param>
        /// <param name="testManifestFileName">Supported for component test purpose only.</param>
        /// <param name="testFunction">Supported for component test purpose only.</param>
        /// <param name="testLogMessageWriter">Supported for component test purpose only.</param>
        internal GuiFunctionManager(bool isModal, IGuiContainerOutgoingEventInvoker outgoingEventInvoker, string testManifestFileName, IUserInterfaceFunction testFunction, ILogMessageWriter testLogMessageWriter)
        {
            if (outgoingEventInvoker == null)
            { throw new ArgumentNullException("outgoingEventInvoker"); }

            TestManifestFileName = testManifestFileName; //Supported for component test purpose only.
            TestFunction = testFunction; //Supported for component test purpose only.
            TestLogMessageWriter = testLogMessageWriter; //Supported for component test purpose only.
            m_IsComponentTestActivated = (testFunction != null);

            IsModal = isModal;
            m_OutgoingEventInvoker = outgoingEventInvoker;
            ManifestFileName = testManifestFileName ?? "DtmConfiguration.manifest";

            var internalThreadPoolScheduler = new DtmOperationThreadPoolScheduler(); // Nomral DtmOperation are started on common pool but the execution threads are no used.
            m_ConcurrentSignalController = new ConcurrentSignalController();


            m_Logger = (TestLogMessageWriter != null) ? new DtmLogger(TestLogMessageWriter) : new DtmLogger(); // (TestLogMessageWriter) for component test purpose only
            m_ExecutionHistory = new List<CommonComponentState>();
            m_DeadlockDetector = new DeadlockDetector(m_Logger, DeadlockDetected, UpdateExecutionHistory);

            m_ExecutionRouter = new GuiFunctionExecutionRouter(m_Logger) { GuiFunctionManager = this };


            m_InteractionControllerStateMachine = new InteractionControllerStateMachine(m_Logger);
            m_InteractionController = new InteractionController<InteractionControllerState>(
                    m_Logger,
                    "GuiFunctionManagerInteractionController",
                    m_ConcurrentSignalController,
                    DeadlockDetector,
                    new DtmOperationThreadPoolScheduler(),
                    new DtmOperationThreadPoolScheduler(),
                    m_ExecutionRouter,
                    m_InteractionControllerStateMachine);

            m_FrameInteractionControllerStateMachine = new InteractionControllerStateMachine(m_Logger);
            m_FrameInteractionController = new InteractionController<InteractionControllerState>(
                m_Logger,
                "GuiFunctionManagerFrameInteractionController",
                m_ConcurrentSignalController,
                DeadlockDetector,
                new DtmOperationThreadPoolScheduler(),
                new DtmOperationThreadPoolScheduler(),
                m_ExecutionRouter,
                m_FrameInteractionControllerStateMachine);

            m_DtmOperationManager = new DtmOperationManager(m_Logger, DeadlockDetector, true);
            m_GuiThreadDispather = null;

            m_FrameUiManager = new FrameUiManager(m_Logger, m_InteractionController);
            m_ExecutionRouter.FrameUiManager = m_FrameUiManager;

            m_ExecutionEngine = new GuiFunctionExecutionEngine(
                m_Logger,
                m_ConcurrentSignalController, DeadlockDetector,
                internalThreadPoolScheduler,
                new GuiFunctionStateMachine(m_Logger),
                m_ExecutionRouter);
            m_FrameUiManager.ExecutionEngine = m_ExecutionEngine;

            m_SignalProcessor = new SignalProcessor(m_Logger, "GuiFunctionManager");
            ConfigureSignalProcessing();

            m_CustomCodeFunction = new LazyReference<IUserInterfaceFunction>(LazyFunctionControlInitializer);

            m_StateFlags = new BitVector32();

            m_UserInterfaceFunctionComponentSignalAdapter = new UserInterfaceFunctionComponentSignalAdapter(m_Logger, m_InteractionController);
            m_UserInterfaceFunctionControllerSignalAdapter = new UserInterfaceFunctionControllerSignalAdapter(m_Logger, m_InteractionController);
            m_FrameUiSignalAdapter = null;
            m_DtmUiMessagingSignalAdapter = null;

            m_DtmSpecificEventQueue = new Queue<FdtList<DtmEventMessage>>();
            m_IsDtmSpecificEventQueueNeeded = true;

            m_DtmSystemGuiLabel = null;
            m_ModalFunctionResult = null;
            m_CurrentDataSource = default(DataSource);
            m_CurrentParametersSummaryState = default(ParametersSummaryState);
            m_StandardActionItemSet = null;
            m_CustomActionItemSet = null;

            m_Logger.LogVerbose(this, "GuiFunctionManager created.");
        }
        #endregion
        #region Properties
        /// <summary>
        /// <see cref="DeadlockDetector"/>
        /// </summary>
        public DeadlockDetector DeadlockDetector
        {
            get { return m_DeadlockDetector; }
        }
        /// <summary>
        /// The name of the dtm configuration manifest.
        /// </summary>
        public string ManifestFileName { get; set; }
        /// <summary>
        /// The original logger.
        /// </summary>
        public DtmLogger DtmLogger
        {
            get { return m_Logger; }
        }
        /// <summary>
        /// <see cref="GuiFunctionExecutionEngine"/>
        /// </summary>
        public GuiFunctionExecutionEngine ExecutionEngine
        {
            get { return m_ExecutionEngine; }
        }
        /// <summary>
        /// Gets or sets the <see cref="ConcurrentSignalController"/>.
        /// </summary>
        public ConcurrentSignalController ConcurrentSignalController
        {
            get { return m_ConcurrentSignalController; }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Signal to release the logic container instance.
        /// </summary>
        /// <param name="swithExecutionEngineToReleasedState">Callback to a method of DtmFunctionUserInterfaceExecutionEngine to set state releasing.</param>
        public void Release(Action swithExecutionEngineToReleasedState)
        {
            if (swithExecutionEngineToReleasedState == null)
            { throw new ArgumentNullException("swithExecutionEngineToReleasedState"); }

            // Wait for current operations (changing the state of the signal queue to stopping within the stopping engine method)
            m_ExecutionEngine.WaitForIdle();
            m_ExecutionEngine.CheckRunningOperations(this, "The IUserInterfaceFunction.<Close> is executed, but some running operations are still available. FunctionId={0}, InvokeId={1}", m_FunctionInitParameters.FunctionId, m_FunctionInitParameters.InvokeId);

            // Start signal queue for the last signals to release
            m_FrameInteractionControllerStateMachine.DoTransition(InternalSignal.Core.ReleaseInteractionController);
            m_InteractionControllerStateMachine.DoTransition(InternalSignal.Core.ReleaseInteractionController);

            //Stop executing any DTMOperations forwarded by the CC
            m_DtmOperationManager.Release();

            //Stop handling signals related to the frame
            m_FrameUiManager.Release();

            m_FrameInteractionController.Release(); //needed for FrameUi interface.
            m_InteractionController.Release(); //needed for Dtm interface.

            // Put the container in released state
            swithExecutionEngineToReleasedState();

            m_ExecutionEngine.Release();

            // Release own resources...
            m_DeadlockDetector.Dispose();
            m_DeadlockDetector = null; // avoid resource leakage
            m_Logger.Close();
            m_CustomCodeFunction = null;
            m_FunctionInitParameters = null;
            m_DtmUiMessagingSignalAdapter.ThrowIfCalledOnGuiThread = null;
            m_FrameUiSignalAdapter.ThrowIfCalledOnGuiThread = null;
            m_FrameUiManager.ThrowIfCalledOnGuiThread = null;
            ThrowIfCalledOnGuiThread = null;
        }
        /// <summary>
        /// Method to start execution of a signal.
        /// </summary>
        /// <param name="signalExecutionContainer">A container instance holding the signal, callback function and correlation identifier.</param>
        public void Execute(SignalExecutionContainer signalExecutionContainer)
        {
            if (signalExecutionContainer == null)
            { throw new ArgumentNullException("signalExecutionContainer"); }

            //Some signals must start their own execution context instead to join an already existing one.
            if ((signalExecutionContainer.Signal.Type == IDtmUiFunction.Init.Begin)
             || (signalExecutionContainer.Signal.Type == IDtmUiFunction.Close.Begin)
             || (signalExecutionContainer.Signal.Type == FdtSignal.Dtm.ICommandFunction.BeginExecute)
             || (signalExecutionContainer.Signal.Type == CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging.BeginSendMessages)
             )
            {
                m_SignalProcessor.StartAsynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer, false);
            }
            else
            {
                m_SignalProcessor.StartSynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer);
            }
        }
        /// <summary>
        /// Register callback delegates for implemented Signals.
        /// </summary>
        private void ConfigureSignalProcessing()
        {
            //Device
            m_SignalProcessor.RegisterProcessingAction(IDtmUiControlFunction.CreateControl, ProcessCreateControl);
            m_SignalProcessor.RegisterProcessingAction(IDtmUiControlFunction.ControlLoaded, ProcessControlLoaded);

            m_SignalProcessor.RegisterProcessingAction(IDtmUiFunction.Init.Begin, ProcessBeginInit);
            m_SignalProcessor.RegisterProcessingAction(IDtmUiFunction.Init.End, ProcessEndInit);
            m_SignalProcessor.RegisterProcessingAction(IDtmUiFunction.DtmSystemGuiLabel.Get, ProcessGetDtmSystemGuiLabel);
            m_SignalProcessor.RegisterProcessingAction(IDtmUiFunction.DtmSystemGuiLabel.Set, ProcessSetDtmSystemGuiLabel);

            m_SignalProcessor.RegisterProcessingAction(IDtmUiFunction.TraceLevel.Get, ProcessGetTraceLevel);
            m_SignalProcessor.RegisterProcessingAction(IDtmUiFunction.TraceLevel.Set, ProcessSetTraceLevel);

            m_SignalProcessor.RegisterProcessingAction(IDtmUiFunction.Close.Begin, ProcessBeginClose);
            m_SignalProcessor.RegisterProcessingAction(IDtmUiFunction.Close.End, ProcessEndClose);

            m_SignalProcessor.RegisterProcessingAction(IDtmUiFunctionNonModal.CurrentDataSource.Get, ProcessGetCurrentDataSource);
            m_SignalProcessor.RegisterProcessingAction(IDtmUiFunctionNonModal.CurrentParameterSummaryState.Get, ProcessGetCurrentParameterSummaryState);
            m_SignalProcessor.RegisterProcessingAction(IDtmUiFunctionNonModal.OperationMode.Get, ProcessGetOperationMode);
            m_SignalProcessor.RegisterProcessingAction(IDtmUiFunctionNonModal.StandardActions.Get, ProcessGetStandardActions);
            m_SignalProcessor.RegisterProcessingAction(IDtmUiFunctionNonModal.CustomActions.Get, ProcessGetCustomActions);
            m_SignalProcessor.RegisterProcessingAction(IStandardActions.ActionItemSet.Get, ProcessGetStandardActionItemSet);
            m_SignalProcessor.RegisterProcessingAction(IStandardActions.InvokeStandardAction, ProcessInvokeStandardAction);
            m_SignalProcessor.RegisterProcessingAction(IApplicationSpecificActions.ApplicationSpecificActionItemSet.Get, ProcessGetApplicationSpecificActionItemSet);
            m_SignalProcessor.RegisterProcessingAction(IApplicationSpecificActions.InvokeApplicationSpecificAction, ProcessInvokeApplicationSpecificAction);

            m_SignalProcessor.RegisterProcessingAction(FdtSignal.Frame.IDtmUiMessaging.DtmSpecificEventOccurred, ProcessDtmSpecificEventOccurred);
            m_SignalProcessor.RegisterProcessingAction(FdtSignal.Frame.IDtmUiMessaging.TransactionClosed, ProcessTransactionClosed);
            m_SignalProcessor.RegisterProcessingAction(FdtSignal.Frame.IDtmUiMessaging.TransactionCommitted, ProcessTransactionCommitted);
            m_SignalProcessor.RegisterProcessingAction(FdtSignal.Frame.IDtmUiMessaging.TransactionStarted, ProcessTransactionStarted);

            //Services
            m_SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.ICommandFunction.BeginExecute, ProcessBeginExecute);
            m_SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.ICommandFunction.CancelExecute, ProcessCancelExecute);

            //Services for IUserInterfaceFunction
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging.BeginSendMessages, ProcessBeginSendMessages);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging.CancelSendMessages, ProcessCancelSendMessages);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging.UiMessageTypes.Get, ProcessGetUiMessageTypes);

            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent.Logger.Get, ProcessGetLogger);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent.Function.Get, ProcessGetFunction);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent.DtmOperation.Get, ProcessGetDtmOperation);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent.DtmUiMessaging.Get, ProcessGetDtmUiMessaging);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent.FrameUi.Get, ProcessGetFrameUi);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent.DtmRootPath.Get, ProcessGetDtmRootPath);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent.GetUserInfo, ProcessGetUserInfo);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent.GetDtmTypeInfo, ProcessGetDtmTypeInfo);

            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.FunctionId.Get, ProcessGetFunctionId);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.InvokeId.Get, ProcessGetInvokeId);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.InitData.Get, ProcessGetInitData);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.ShowIdentificationArea.Get, ProcessGetShowIdentificationArea);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.SendCloseRequest, ProcessSendCloseRequest);

            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.SetModalResult, ProcessSetModalResult);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.SetStandardActions, ProcessSetStandardActions);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.SetCustomActions, ProcessSetCustomActions);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.SetDataSource, ProcessSetDataSource);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.SetParametersSummaryState, ProcessSetParametersSummaryState);
            m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.SetServiceModeActive, ProcessSetServiceModeActive);

            m_SignalProcessor.RegisterProcessingAction(InternalSignal.CommonComponent.UserInterface.CancelCloseToInitializedState, ProcessCancelCloseToPreviousState);
            m_SignalProcessor.RegisterProcessingAction(InternalSignal.CommonComponent.UserInterface.CancelCloseToControlCreatedState, ProcessCancelCloseToPreviousState);
            m_SignalProcessor.RegisterProcessingAction(InternalSignal.CommonComponent.UserInterface.CancelCloseToControlLoadedState, ProcessCancelCloseToPreviousState);
        }
        #endregion
        #region Modal or NonModal Function
        #region Control creation
        /// <summary>
        /// Signal to create the control of the user interface by the custom code.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessCreateControl(ISignal processingSignal)
        {
            var signal = IDtmUiControlFunction.CreateControl.Cast(processingSignal);

            var waitContext = signal.Parameters;
            if (waitContext == null)
            { throw new FdtOperationFailedException("Missing DtmOperationWaitContext"); }

            object control = null;
            SignalExecutionExtension.Execute(CustomCodeSignal.UserInterface.IUserInterfaceFunction.CreateControl, delegate
            {
                waitContext.Run(delegate
                {
                    control = CustomCodeFunction.CreateControl();
                });
            },
                m_Logger, m_InteractionController.OutgoingSignalConnector, null, true);

            if (control == null)
            { throw new FdtOperationFailedException("IUserInterfaceFunction.CreateControl() returned no control."); }

            var wfcControl = control as System.Windows.Forms.Control;
            var wpfControl = control as System.Windows.Threading.DispatcherObject;
            if (wfcControl != null)
            {
                ThrowIfCalledOnGuiThread = delegate
                {
                    if (!wfcControl.InvokeRequired)
                    { throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, "It is not allowed to call blocking methods on GUI thread."); }
                };
            }
            else if (wpfControl != null)
            {
                ThrowIfCalledOnGuiThread = delegate
                {
                    if (wpfControl.CheckAccess())
                    { throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, "It is not allowed to call blocking methods on GUI thread."); }
                };
            }
            else
            {
                throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, "IUserInterfaceFunction.CreateControl() returned an unknown type of control.");
            }

            m_GuiThreadDispather = new GuiThreadDispather(control);
            signal.SetExecutionResult(control);
        }
        /// <summary>
        /// Signal to indicate that the control of the user interface has been loaded.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessControlLoaded(ISignal processingSignal)
        {
            var signal = IDtmUiControlFunction.ControlLoaded.Cast(processingSignal);

            m_DtmUiMessagingSignalAdapter.ThrowIfCalledOnGuiThread = ThrowIfCalledOnGuiThread;
            m_FrameUiSignalAdapter.ThrowIfCalledOnGuiThread = ThrowIfCalledOnGuiThread;
            m_FrameUiManager.ThrowIfCalledOnGuiThread = ThrowIfCalledOnGuiThread;
            m_DtmOperationManager.SetUserInterfaceThreadDispather(m_GuiThreadDispather);

            SignalExecutionExtension.Execute(CustomCodeSignal.UserInterface.IUserInterfaceFunction.ControlLoaded, delegate
            {
                CustomCodeFunction.ControlLoaded();
            },
                m_Logger, m_InteractionController.OutgoingSignalConnector, null, true);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        #endregion
        #region Initialize and Close
        /// <summary>
        /// Signal to do initialization.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessBeginInit(ISignal processingSignal)
        {
            var signal = IDtmUiFunction.Init.Begin.Cast(processingSignal);

            #region Check given parameters for correctness.
            if (signal.Parameters.Frame == null)
            { throw ExceptionFactory.FdtInvalidReferenceException(this, m_Logger, "The Frame parameter cannot be null."); }
            if (signal.Parameters.Frame.Trace == null)
            { throw ExceptionFactory.FdtInvalidReferenceException(this, m_Logger, "The Frame.Trace member cannot be null."); } //Trace is mandatory methode

            if (signal.Parameters.InvokeId == Guid.Empty)
            { throw ExceptionFactory.FdtInvalidValueException(this, m_Logger, "The InvokeId parameter is empty Guid."); }
            if (String.IsNullOrEmpty(signal.Parameters.DtmRootPath))
            { throw ExceptionFactory.FdtInvalidValueException(this, m_Logger, "The DTM RootPath parameter cannot be empty string."); }
            if (!Directory.Exists(signal.Parameters.DtmRootPath))
            { throw ExceptionFactory.FdtInvalidValueException(this, m_Logger, String.Format(CultureInfo.InvariantCulture, "The DTM RootPath doesn't exist: {0}.", signal.Parameters.DtmRootPath)); }

            if (signal.Parameters.UserInfo == null)
            { throw ExceptionFactory.FdtInvalidReferenceException(this, m_Logger, "The UserInfo parameter cannot be null."); }
            if (signal.Parameters.DtmTypeInfo == null)
            { throw ExceptionFactory.FdtInvalidReferenceException(this, m_Logger, "The TypeInfo parameter cannot be null."); }
            if (signal.Parameters.DtmUiMessaging == null)
            { throw ExceptionFactory.FdtInvalidReferenceException(this, m_Logger, "The DtmUiMessaging parameter cannot be null."); }
            if (signal.Parameters.CloseMeRequestCallback == null)
            { throw ExceptionFactory.FdtInvalidReferenceException(this, m_Logger, "The CloseMeRequestCallback parameter cannot be null."); }
            #endregion

            m_SignalProcessor.BeginProcessSignal(signal.Identifier);
            m_FunctionInitParameters = signal.Parameters;
            m_Logger.Properties.UsetInterfaceFunctionId = m_FunctionInitParameters.FunctionId;
            m_Logger.Initialize(DtmLoggerInstanceType.FunctionUiComponent, m_FunctionInitParameters.InvokeId, m_FunctionInitParameters.DtmRootPath, m_FunctionInitParameters.Frame.Trace); //The trace level filter (not FDT frame trace level) is initialized here the first time.
            m_Logger.Properties.DeviceTypeName = m_FunctionInitParameters.DtmTypeInfo.ProductName;

            m_FrameUiManager.SetFrameInterface(m_FunctionInitParameters.Frame);
            m_FrameUiSignalAdapter = new FrameApplicationSignalAdapter(m_Logger, m_FrameInteractionController);

            m_DtmUiMessagingSignalAdapter = new DtmUiMessagingSignalAdapter(m_Logger, m_ExecutionEngine, m_InteractionController);
            DtmUiMessaging.DtmSpecificEventOccured += m_DtmUiMessagingSignalAdapter.OnDtmSpecificEventOccurred;
            DtmUiMessaging.TransactionClosed += m_DtmUiMessagingSignalAdapter.OnTransactionClosed;
            DtmUiMessaging.TransactionCommitted += m_DtmUiMessagingSignalAdapter.OnTransactionCommitted;
            DtmUiMessaging.TransactionStarted += m_DtmUiMessagingSignalAdapter.OnTransactionStarted;
            Action initializeCustomCodeFunction = () =>
            {
                //Initialization of UiCustomCodeFunction with function control
                m_SignalProcessor.StartNestedAsyncSignal(
                    CustomCodeSignal.UserInterface.IUserInterfaceFunction.BeginInitialize,
                    signal, m_Logger, m_InteractionController,
                    null,
                    BeginInitializeCustomCode,
                    delegate(IAsyncResult asyncResult)
                    {
                        CheckParameters(asyncResult);

                        Exception catchedException = null;
                        try
                        {
                            CustomCodeFunction.EndInitialize(asyncResult);
                        }
                        catch (Exception exception)
                        {
                            //swallow exceptions until after the clean up...
                            catchedException = exception;
                        }

                        if (catchedException == null)
                        {
                            m_StateFlags[CustomCodeFunctionInitialized] = true;
                            //send pending DtmSpecificEvents
                            SendDtmSpecificEventToCustomCode();

                            signal.SetExecutionResult(VoidSignalResult.Value);
                            m_SignalProcessor.EndProcessSignal(signal.Identifier);
                        }
                        else
                        {
                            //unregister
                            SignalExecutionExtension.AsyncExecute(FdtSignal.Frame.IDtmUiMessaging.BeginSendMessages, delegate(ISignal sig)
                            {
                                var requestMessage = new GuiFunctionUnregistrationRequestMessage(m_FunctionInitParameters.FunctionId, m_FunctionInitParameters.InvokeId);
                                DtmUiMessaging.BeginSendMessages(new FdtList<DtmRequestMessage>(requestMessage), null, delegate(IAsyncResult asyncRes)
                                {
                                    //No exception should be thrown here.
                                    FdtList<DtmResponseMessage> responseMessages = null;
                                    try
                                    {
                                        responseMessages = DtmUiMessaging.EndSendMessages(asyncRes);
                                    }
                                    catch (Exception ex)
                                    {
                                        m_Logger.LogError(this, "Failed to unregister UI function on DeviceModel. EndSendMessages raised an exception:FunctionId={0}, InvokeId={1}, Exception: {2}", m_FunctionInitParameters.FunctionId, m_FunctionInitParameters.InvokeId, ex.ToString());
                                    }

                                    #region Evaluate response messages from container.
                                    if (responseMessages == null || !responseMessages.OfType<GuiFunctionUnregistrationResponseMessage>().Any())
                                    {
                                        m_Logger.LogError(this, "Failed to unregister UI function on DeviceModel. No response messages are received. FunctionId={0}, InvokeId={1}", m_FunctionInitParameters.FunctionId, m_FunctionInitParameters.InvokeId);
                                    }
                                    #endregion

                                    DetachDtmUiMessagingHandlers();

                                    signal.SetExecutionResult(catchedException); //signal the assigned exception => see logmessage above
                                    m_DeadlockDetectedAction = null;
                                    m_SignalProcessor.EndProcessSignal(signal.Identifier);
                                }, null);

                            }, m_Logger, ExecutionEngine.OutgoingSignalConnector);

                        }
                    },
                    null, null, true); //Using cancellingSignal in cancel direct (cancelControlFunction) would lead to a TimoutException because it is blocking the original thread. Would forwarded by the SignalProcessor and so use the GUI thread which is not allowed.
            };
            //Signal DTM of new localized IUserInterface instance available for client.
            m_SignalProcessor.StartNestedIndependentAsyncSignal(FdtSignal.Frame.IDtmUiMessaging.BeginSendMessages, signal, m_Logger, m_ExecutionEngine,
                null,
                (progressCallback, asyncCallback) =>
                {
                    var requestMessage = new GuiFunctionRegistrationRequestMessage(m_FunctionInitParameters.FunctionId, m_FunctionInitParameters.InvokeId);
                    return DtmUiMessaging.BeginSendMessages(new FdtList<DtmRequestMessage>(requestMessage), null/*there are no interim communication between DM and CC*/, asyncCallback, null);
                },
                asyncResult =>
                {
                    CheckParameters(asyncResult);

                    #region Evaluate response messages from container.
                    FdtList<DtmResponseMessage> responseMessages = DtmUiMessaging.EndSendMessages(asyncResult);
                    if (responseMessages == null || !responseMessages.OfType<GuiFunctionRegistrationResponseMessage>().Any())
                    {
                        DetachDtmUiMessagingHandlers();
                        throw ExceptionFactory.InvalidOperationException(this, m_Logger, "Failed to register UI function on DeviceModel. No response messages are received. FunctionId={0}, InvokeId={1}", m_FunctionInitParameters.FunctionId, m_FunctionInitParameters.InvokeId);
                    }
                    #endregion


                    initializeCustomCodeFunction();
                },
                null, null, true);
        }
        /// <summary>
        /// Signal to perform last initialization after frame finished work on logic container.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessEndInit(ISignal processingSignal)
        {
            var signal = IDtmUiFunction.Init.End.Cast(processingSignal);

            /* NO activities until custom code starts to use our provided interfaces!
             */

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Signal to read the current label for the DTM system GUI.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetDtmSystemGuiLabel(ISignal processingSignal)
        {
            var signal = IDtmUiFunction.DtmSystemGuiLabel.Get.Cast(processingSignal);

            if (m_DtmSystemGuiLabel == null)
            { throw new FdtOperationFailedException("The DtmSystemGuiLabel wasn't set."); }

            signal.SetExecutionResult(m_DtmSystemGuiLabel);
        }
        /// <summary>
        /// Forwards the current label for the DTM system GUI to the custom code.
        /// </summary>
        private void SetCustomCodeDtmSystemGuiLabel()
        {
            m_CustomCodeFunction.Value.DtmSystemGuiLabel = m_DtmSystemGuiLabel;
        }
        /// <summary>
        /// Signal to set a new label for the DTM system GUI.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessSetDtmSystemGuiLabel(ISignal processingSignal)
        {
            var signal = IDtmUiFunction.DtmSystemGuiLabel.Set.Cast(processingSignal);

            var dtmSystemGuiLabel = signal.Parameters;
            if (string.IsNullOrEmpty(dtmSystemGuiLabel))
            { throw new FdtInvalidValueException("The DtmSystemGuiLabel is null or empty string."); }
            m_DtmSystemGuiLabel = dtmSystemGuiLabel;
            m_Logger.Properties.DtmSystemGuiLabel = dtmSystemGuiLabel;

            if (m_StateFlags[CustomCodeFunctionInitialized]) //CustomCode could raise exception in such a case, so only forward if the function was initialized.
            {
                SignalExecutionExtension.Execute(CustomCodeSignal.UserInterface.IUserInterfaceFunction.DtmSystemGuiLabel.Set, delegate
                                                                                                                              {
                                                                                                                                  CustomCodeFunction.DtmSystemGuiLabel = dtmSystemGuiLabel;
                                                                                                                              },
                    m_Logger, m_InteractionController.OutgoingSignalConnector, null, true);
            }

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Signal to get the trace level filter of this instance.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetTraceLevel(ISignal processingSignal)
        {
            var signal = IDtmUiFunction.TraceLevel.Get.Cast(processingSignal);
            signal.SetExecutionResult(m_Logger.FrameTraceLevel);
        }
        /// <summary>
        /// Signal to set the trace level of this Iinstance.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessSetTraceLevel(ISignal processingSignal)
        {
            var signal = IDtmUiFunction.TraceLevel.Set.Cast(processingSignal);
            var level = signal.Parameters;
            m_Logger.FrameTraceLevel = level;
            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Signal to finalize logic execution after user has clicked close button of the user interface window.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        /// SAFETY: The close might lead to a application exit, so ensure resources are released here to avoid memory leaks.
        private void ProcessBeginClose(ISignal processingSignal)
        {
            var signal = IDtmUiFunction.Close.Begin.Cast(processingSignal);


            // Local function stopping the event processing
            Action stopEventProcessingAndUnregisterFunctionOnDeviceModel = () =>
            {
                //CC close finished, DtmAppication is informed via messaging system.
                m_SignalProcessor.StartNestedIndependentAsyncSignal(FdtSignal.Frame.IDtmUiMessaging.BeginSendMessages, signal, m_Logger, m_ExecutionEngine,
                    null,
                        (progressCallback, asyncCallback) =>
                        {
                            var requestMessage = new GuiFunctionUnregistrationRequestMessage(m_FunctionInitParameters.FunctionId, m_FunctionInitParameters.InvokeId);
                            return DtmUiMessaging.BeginSendMessages(new FdtList<DtmRequestMessage>(requestMessage), null/*there are no interim communication between DM and CC*/, asyncCallback, null);
                        },
                        asyncResult =>
                        {
                            CheckParameters(asyncResult);

                            #region Evaluate response messages from container.
                            FdtList<DtmResponseMessage> responseMessages = null;
                            try
                            {
                                responseMessages = DtmUiMessaging.EndSendMessages(asyncResult);
                            }
                            catch (Exception exception)
                            {
                                /* handels also the ProcessCancel if DM not active */
                                m_Logger.LogError(this, exception, @"Failed to unregister UI function on DeviceModel. No response messages are received. FunctionId={0}, InvokeId={1}", m_FunctionInitParameters.FunctionId, m_FunctionInitParameters.InvokeId);
                            }
                            if (responseMessages == null || !responseMessages.OfType<GuiFunctionUnregistrationResponseMessage>().Any())
                            {
                                /* handels also the ProcessCancel if DM not active */
                                m_Logger.LogError(this, "Failed to unregister UI function on DeviceModel. No response messages are received. FunctionId={0}, InvokeId={1}", m_FunctionInitParameters.FunctionId, m_FunctionInitParameters.InvokeId);
                            }
                            #endregion
                            
                            DetachDtmUiMessagingHandlers();

                            signal.SetExecutionResult(m_ModalFunctionResult); // Returmn m_ModalFunctionResult to frame, to inform about planed next step 
                        },
                    null, null, false);
            };

            var previousGuiFunctionState = ExecutionEngine.StateMachine.CurrentState;
            Action<Exception> cancelCloseToPreviousState = causingException =>
            {
            switch (previousGuiFunctionState)
	        {
                case GuiFunctionState.Initialized:
                    SignalExecutionExtension.Execute(InternalSignal.CommonComponent.UserInterface.CancelCloseToInitializedState, m_Logger, ExecutionEngine.IncomingSignalConnector, true);
                    break;
                case GuiFunctionState.ControlCreated:
                    SignalExecutionExtension.Execute(InternalSignal.CommonComponent.UserInterface.CancelCloseToControlCreatedState, m_Logger, ExecutionEngine.IncomingSignalConnector, true);
                    break;
                case GuiFunctionState.ControlLoaded:
                    SignalExecutionExtension.Execute(InternalSignal.CommonComponent.UserInterface.CancelCloseToControlLoadedState, m_Logger, ExecutionEngine.IncomingSignalConnector, true);
                    break;
                default:
                    throw ExceptionFactory.FdtInvalidStateException(this, m_Logger, causingException, "Failed to leave GuiFunctionState.Closing because of invalid previous state {0}.", previousGuiFunctionState);
	        }
            };

            if (m_StateFlags[CustomCodeFunctionInitialized] && (!m_StateFlags[CustomCodeFunctionClosed]))
            {
                //Inform CC about planed close operation.
                m_SignalProcessor.StartNestedAsyncSignal(
                    CustomCodeSignal.UserInterface.IUserInterfaceFunction.BeginClose,
                    signal, m_Logger, m_InteractionController, //Must be processed by logic containers signal processor even in case of a Cancel.
                    null,
                    (progressCallback, asyncCallback) => CustomCodeFunction.BeginClose(progressCallback, asyncCallback, null),
                    delegate(IAsyncResult asyncResult)
                    {
                        CheckParameters(asyncResult);
                            try
                            {
                                CustomCodeFunction.EndClose(asyncResult);
                            }
                            catch(FdtCannotCloseUiException exception)
                            {
                                cancelCloseToPreviousState(exception);
                                throw; 
                            }
                            catch (Exception exception)
                            {
                                cancelCloseToPreviousState(exception);
                                throw;
                            }
                        m_StateFlags[CustomCodeFunctionClosed] = true;
                        stopEventProcessingAndUnregisterFunctionOnDeviceModel();
                    },
                    null, null, true);
            }
            else
            {
                stopEventProcessingAndUnregisterFunctionOnDeviceModel(); //should only be reached, if the ui was already closed by the control application (e.g. after previous failed closing attempt)
            }
        }
        /// <summary>
        /// Signal to return from the closing state to the state before the close attempt.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessCancelCloseToPreviousState(ISignal processingSignal)
        {
            ((SignalType<InternalSignal.CommonComponent.UserInterface, VoidSignalResult>)processingSignal.Type).Cast(processingSignal).SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Signal to end the close sequence.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessEndClose(ISignal processingSignal)
        {
            var signal = IDtmUiFunction.Close.End.Cast(processingSignal);

            /* NO activities until custom code starts to use our provided interfaces!
             */
            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        #endregion
        #region Common service for Modal or NonModal Function
        /// <summary>
        /// Signal to get the data source of the data set currently presented by the user interface.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetCurrentDataSource(ISignal processingSignal)
        {
            var signal = IDtmUiFunctionNonModal.CurrentDataSource.Get.Cast(processingSignal);

            signal.SetExecutionResult(m_CurrentDataSource);
        }
        /// <summary>
        /// Signal to get current state of parameters.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetCurrentParameterSummaryState(ISignal processingSignal)
        {
            var signal = IDtmUiFunctionNonModal.CurrentParameterSummaryState.Get.Cast(processingSignal);

            signal.SetExecutionResult(m_CurrentParametersSummaryState);
        }
        /// <summary>
        /// Signal to get the operation mode of the user interface. There is only one instance of the user interface allowed:
        /// If not modal and operation mode is Monitor only, independent user interface allowed which are interacting with the same device (without any synchronization).
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetOperationMode(ISignal processingSignal)
        {
            var signal = IDtmUiFunctionNonModal.OperationMode.Get.Cast(processingSignal);

            signal.SetExecutionResult(m_CustomCodeFunction.Value.OperationMode);
        }
        /// <summary>
        /// Signal to get the list of standard actions supported by the user interface.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetStandardActions(ISignal processingSignal)
        {
            var signal = IDtmUiFunctionNonModal.StandardActions.Get.Cast(processingSignal);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Signal to get the list of custom actions supported by the user interface.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetCustomActions(ISignal processingSignal)
        {
            var signal = IDtmUiFunctionNonModal.CustomActions.Get.Cast(processingSignal);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Signal to get the list of standard actions supported by the user interface.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetStandardActionItemSet(ISignal processingSignal)
        {
            var signal = IStandardActions.ActionItemSet.Get.Cast(processingSignal);

            signal.SetExecutionResult(m_StandardActionItemSet);
        }
        /// <summary>
        /// Signal to invoke an action previously provided by the user interface.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessInvokeStandardAction(ISignal processingSignal)
        {
            var signal = IStandardActions.InvokeStandardAction.Cast(processingSignal);
            var actionId = signal.Parameters.ActionId;
            var standardActionItem = (m_StandardActionItemSet != null) ? m_StandardActionItemSet.FirstOrDefault(e => e.ActionId == actionId) : null;
            if (standardActionItem == null)
            { throw new FdtOperationFailedException("Failed to invoke missing standard action " + actionId + "."); }
            if (!standardActionItem.Enabled) //An existing StandardActionItem has been (temporary) disabled.
            { m_Logger.LogInfo(this, "The attempt to invoke disabled standard action " + actionId + " is found. The Custom Code should ignore this call or raise exception itself."); }

            SignalExecutionExtension.Execute(CustomCodeSignal.UserInterface.IUserInterfaceFunction.InvokeStandardAction, delegate
            {
                try
                {
                    CustomCodeFunction.InvokeStandardAction(actionId);
                }
                catch (FdtOperationFailedException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, exception, "Failed to invoke standard action at custom code.");
                }
            },
                m_Logger, m_InteractionController.OutgoingSignalConnector, null, true);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Signal to get the list of custom actions supported by the user interface.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetApplicationSpecificActionItemSet(ISignal processingSignal)
        {
            var signal = IApplicationSpecificActions.ApplicationSpecificActionItemSet.Get.Cast(processingSignal);

            signal.SetExecutionResult(m_CustomActionItemSet);
        }
        /// <summary>
        /// Signal to invoke an application specific action previously provided by the user interface.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessInvokeApplicationSpecificAction(ISignal processingSignal)
        {
            var signal = IApplicationSpecificActions.InvokeApplicationSpecificAction.Cast(processingSignal);
            var actionId = signal.Parameters.ActionId;
            var customActionItem = (m_CustomActionItemSet != null) ? m_CustomActionItemSet.FirstOrDefault(e => e.ActionId == actionId) : null;
            if (customActionItem == null)
            { throw new FdtOperationFailedException("Failed to invoke missing application specific action " + actionId + "."); }
            if (!customActionItem.Enabled) //An existing CustomActionItem has been (temporary) disabled.
            { m_Logger.LogInfo(this, "The attempt to invoke disabled application specific action " + actionId + " is found. The Custom Code should ignore this call or raise exception itself."); }

            SignalExecutionExtension.Execute(CustomCodeSignal.UserInterface.IUserInterfaceFunction.InvokeCustomAction, delegate
            {
                try
                {
                    CustomCodeFunction.InvokeCustomAction(actionId);
                }
                catch (FdtOperationFailedException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, exception, "Failed to invoke application specific action at custom code.");
                }
            },
                m_Logger, m_InteractionController.OutgoingSignalConnector, null, true);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Signal to Indicating DTM Specific Event occurred on device.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessDtmSpecificEventOccurred(ISignal processingSignal)
        {
            var signal = FdtSignal.Frame.IDtmUiMessaging.DtmSpecificEventOccurred.Cast(processingSignal);

            FdtList<DtmEventMessage> events = signal.Parameters.EventMessages;
            if (events == null)
            { throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, "The eventMessages parameter is null."); }

            SendDtmSpecificEventToCustomCode(events);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Checks the indicator in a thread safe manner whether the custom code function has been initialized. If so the
        /// pending Device specific events will be forwarded to the signaler, otherwise these events will be queued.
        /// </summary>
        /// <param name="events">New incoming events, or null to flush the queued events.</param>
        private void SendDtmSpecificEventToCustomCode(FdtList<DtmEventMessage> events = null)
        {
            if (events != null) //new incoming events
            {
                //if init phase is already finished, remaining events can be forwarded...
                bool forwarded = true;
                if (m_IsDtmSpecificEventQueueNeeded)
                {
                    // ..otherwise queue them until init finished
                    lock (m_DtmSpecificEventQueue)
                    {
                        if (m_IsDtmSpecificEventQueueNeeded)
                        {
                            m_DtmSpecificEventQueue.Enqueue(events);
                            forwarded = false;
                        }
                    }
                }
                if (forwarded)
                {
                    SignalExecutionExtension.Execute(CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging.DtmSpecificEventOccurred, delegate
                                                                                                                        {
                                                                                                                            m_DtmUiMessagingSignalAdapter.RaiseDtmSpecificEventOccurredEvent(events);
                                                                                                                        },
                        m_Logger, m_InteractionController.OutgoingSignalConnector, null, true);
                }
            }
            else //init finished and all events in queue must be flushed and forwarding...
            {
                while (true) //the finving event could be blocking temporary new incoming events...
                {
                    FdtList<DtmEventMessage> dequeuedEvents = null;

                    lock (m_DtmSpecificEventQueue)
                    {
                        if (m_DtmSpecificEventQueue.Count > 0)
                        {
                            dequeuedEvents = m_DtmSpecificEventQueue.Dequeue();
                        }
                        else
                        {
                            m_IsDtmSpecificEventQueueNeeded = false; //now any new incoming events could be directly forwarded.
                        }
                    }
                    if (dequeuedEvents != null) //normal catching up queue...
                    {
                        SignalExecutionExtension.Execute(CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging.DtmSpecificEventOccurred, delegate
                                                                                                            {
                                                                                                                m_DtmUiMessagingSignalAdapter.RaiseDtmSpecificEventOccurredEvent(dequeuedEvents);
                                                                                                            },
                            m_Logger, m_InteractionController.OutgoingSignalConnector, null, true);
                    }
                    else //queue is empty and new incoming events are directly forwarded
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Signal to the transaction containing changes is completed.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessTransactionCommitted(ISignal processingSignal)
        {
            var signal = FdtSignal.Frame.IDtmUiMessaging.TransactionCommitted.Cast(processingSignal);

            FdtList<DataSubsetInfo> subsetsChanged = signal.Parameters.SubsetsChanged;
            if (subsetsChanged == null)
            { throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, "The subsetsChanged parameter is null."); }

            SignalExecutionExtension.Execute(CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging.TransactionCommitted, delegate
                                                                                                 {
                                                                                                     m_DtmUiMessagingSignalAdapter.RaiseTransactionCommittedEvent(subsetsChanged);
                                                                                                 },
                m_Logger, m_InteractionController.OutgoingSignalConnector, null, true);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Signal to indicating that a transaction has started.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessTransactionStarted(ISignal processingSignal)
        {
            var signal = FdtSignal.Frame.IDtmUiMessaging.TransactionStarted.Cast(processingSignal);

            SignalExecutionExtension.Execute(CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging.TransactionStarted, delegate
                                                                                                 {
                                                                                                     m_DtmUiMessagingSignalAdapter.RaiseTransactionStartedEvent();
                                                                                                 },
                m_Logger, m_InteractionController.OutgoingSignalConnector, null, true);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Signal to indicating that the frame application has finished the current transaction.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessTransactionClosed(ISignal processingSignal)
        {
            var signal = FdtSignal.Frame.IDtmUiMessaging.TransactionClosed.Cast(processingSignal);

            SignalExecutionExtension.Execute(CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging.TransactionClosed, delegate
                                                                                                 {
                                                                                                     m_DtmUiMessagingSignalAdapter.RaiseTransactionClosedEvent();
                                                                                                 },
                m_Logger, m_InteractionController.OutgoingSignalConnector, null, true);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        #endregion
        #region Command function specific services for Modal or NonModal Function
        /// <summary>
        /// Signal to begin execution of a Command Function. This signal is exclusively defined for a user interface function.
        /// Within the device model this function is handled internally and forwarded to the custom code by using the appropriate functions of
        /// the distribution components according to F5.2.2.4.2. Table 6 – Device model and frame application responsibilities.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessBeginExecute(ISignal processingSignal)
        {
            var signal = FdtSignal.Dtm.ICommandFunction.BeginExecute.Cast(processingSignal);

            var functionId = signal.Parameters.FunctionId;
            FdtList<FunctionArgument> functionArguments = signal.Parameters.Parameters;
            var commandFunction = m_CustomCodeFunction.Value as IUserInterfaceCommandFunction;

            m_SignalProcessor.StartNestedAsyncSignal(
                CustomCodeSignal.DeviceModel.ICommandFunction.BeginExecute,
                signal, m_Logger, m_InteractionController,
                delegate
                {
                    //None function arguments allowed, but empty function arguments not...
                    if (functionArguments != null && (!functionArguments.Any())) //(Count==0)
                    { throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, "Function parameters is an empty list."); }

                    if (commandFunction == null) //In release builds the signal IUserInterfaceFunction.InitParameters.CommandFunction.Get returns always null!
                    { throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, "The UiCommandFunction instance doesn't implements the IUserInterfaceCommandFunction interface. Executing of command function is not possible. FunctionId={0}, InvokeId={1}", m_FunctionInitParameters.FunctionId, m_FunctionInitParameters.InvokeId); }

                },
                (progressCallback, asyncCallback) => commandFunction.BeginExecute(functionId, functionArguments, progressCallback, asyncCallback, null),
                
                asyncResult =>
                {
                    CheckParameters(asyncResult);

                    #region Evaluate response messages from container.
                    var resultParameters = commandFunction.EndExecute(asyncResult);
                    if (resultParameters == null)
                    { throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, "Failed to process IUserInterfaceCommandFunction.<Execute> call. Function result is missing."); }

                    if (resultParameters.ResultParameters != null && !resultParameters.ResultParameters.Any())
                    { throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, "Failed to process IUserInterfaceCommandFunction.<Execute> call. Result parameters is an empty list."); }
                    #endregion

                    signal.SetExecutionResult(resultParameters);
                },
                null, null, false);

        }
        /// <summary>
        /// Signal to request cancellation of a command function. This signal is exclusively defined for a user interface function.
        /// Within the device model this function is handled internally and forwarded to the custom code by using the appropriate functions of
        /// the distribution components according to F5.2.2.4.2.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessCancelExecute(ISignal processingSignal)
        {
            var signal = FdtSignal.Dtm.ICommandFunction.CancelExecute.Cast(processingSignal);

            var commandFunction = m_CustomCodeFunction.Value as IUserInterfaceCommandFunction;
            if (commandFunction == null) //In release builds the signal IUserInterfaceFunction.InitParameters.CommandFunction.Get returns always null!
            { throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, "The UiCommandFunction instance doesn't implements the IUserInterfaceCommandFunction interface. Cancellation of command function is not possible. FunctionId={0}, InvokeId={1}", m_FunctionInitParameters.FunctionId, m_FunctionInitParameters.InvokeId); }

            m_SignalProcessor.CancelNestedOperation(signal.Parameters.CancellingSignal,
            asyncResult =>
            {
                SignalExecutionExtension.Execute(CustomCodeSignal.DeviceModel.ICommandFunction.CancelExecute, delegate
                {
                    commandFunction.CancelExecute(asyncResult);
                },
                m_Logger, m_InteractionController.OutgoingSignalConnector, null, true);
            });

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        #endregion
        #region Service specific for IUserInterfaceFunction
        /// <summary>
        /// Signal is used by the Device Description Component to send a request message to the Custom Code.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessBeginSendMessages(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging.BeginSendMessages.Cast(processingSignal);
            FdtList<DtmRequestMessage> requestMessages = signal.Parameters.Requests;

            m_SignalProcessor.StartNestedAsyncSignal(
                FdtSignal.Frame.IDtmUiMessaging.BeginSendMessages,
                signal, m_Logger, m_ExecutionEngine,
                delegate
                {
                    if (requestMessages == null)
                    { throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, "The requestMessages parameter is null."); }
                },
                (progressCallback, asyncCallback) =>
                {
                    var requestMessage = new GuiFunctionIdentificationRequestMessage(m_FunctionInitParameters.FunctionId, m_FunctionInitParameters.InvokeId);
                    var requestMessages2 = new FdtList<DtmRequestMessage> { requestMessage };
                    requestMessages2.AddRange(requestMessages);

                    return DtmUiMessaging.BeginSendMessages(requestMessages2, progressCallback, asyncCallback, null);
                },
                asyncResult =>
                {
                    CheckParameters(asyncResult);

                    #region Evaluate response messages from container.
                    FdtList<DtmResponseMessage> responseMessages = DtmUiMessaging.EndSendMessages(asyncResult);
                    if (responseMessages == null)
                    { throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, "Failed to process IDtmUiMessaging.<SendMessages> call. No response messages are received."); }

                    if (responseMessages.Count() != requestMessages.Count() + 1)
                    { throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, "Failed to process IDtmUiMessaging.<SendMessages> call. The response messages count don't match the request messages count."); }

                    var returnedResponseMessages = new FdtList<DtmResponseMessage>();
                    bool isIdentificationResponseIncluded = false;
                    foreach (var responseMessage in responseMessages)
                    {
                        if ((!isIdentificationResponseIncluded) && (responseMessage.GetType() == typeof(GuiFunctionIdentificationResponseMessage)))
                        {
                            isIdentificationResponseIncluded = true;
                            // skip identification response message
                        }
                        else
                        {
                            returnedResponseMessages.Add(responseMessage);
                        }
                    }
                    if (!isIdentificationResponseIncluded)
                    { throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, "Failed to process IDtmUiMessaging.<SendMessages> call. Invalid response messages are received."); }
                    #endregion

                    signal.SetExecutionResult(returnedResponseMessages);
                },
                null, null, false);
        }
        /// <summary>
        /// Signal to cancel an ongoing operation caused by calling IUserInterfaceMessaging.BeginUiSendMessages method.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessCancelSendMessages(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging.CancelSendMessages.Cast(processingSignal);

            m_SignalProcessor.CancelNestedOperation(signal.Parameters.CancellingSignal,
            asyncResult =>
            {
                SignalExecutionExtension.Execute(FdtSignal.Frame.IDtmUiMessaging.CancelSendMessages, delegate
                {
                    DtmUiMessaging.CancelSendMessages(asyncResult);
                },
                m_Logger, m_ExecutionEngine.OutgoingSignalConnector, null, true);
            });

           signal.SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Signal to get a list of message types the Custom Code can send to the frame application.
        /// Request messages starting with code 1-65535 are custom message, so no further message types are expected
        /// associated to this function interface.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetUiMessageTypes(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging.UiMessageTypes.Get.Cast(processingSignal);

            var result = SignalExecutionExtension.Execute(FdtSignal.Frame.IDtmUiMessaging.UiMessageTypes.Get, delegate
                                    { return DtmUiMessaging.UiMessageTypes; },
                    m_Logger, m_ExecutionEngine.OutgoingSignalConnector, null, true);

            signal.SetExecutionResult(result);
        }
        #endregion
        #region Service specific for IUserInterfaceComponent
        /// <summary>
        /// Signal to get an instance of ILogMessageWriter. This interface could be used to create instances for IDtmLogger interface.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetLogger(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent.Logger.Get.Cast(processingSignal);

            signal.SetExecutionResult(m_Logger.CustomCodeLogger);
        }
        /// <summary>
        /// Signal to get an instance of IUserInterfaceFunctionController for the current function control.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetFunction(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent.Function.Get.Cast(processingSignal);

            signal.SetExecutionResult(m_UserInterfaceFunctionControllerSignalAdapter); //Init of CC are completed so far...
        }
        /// <summary>
        /// Signal to get an instance of the IDtmOperationController interface.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetDtmOperation(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent.DtmOperation.Get.Cast(processingSignal);

            signal.SetExecutionResult(m_DtmOperationManager);
        }
        /// <summary>
        /// Signal to get an instance of the IDtmUiMessaging interface.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetDtmUiMessaging(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent.DtmUiMessaging.Get.Cast(processingSignal);

            signal.SetExecutionResult(m_DtmUiMessagingSignalAdapter);
        }
        /// <summary>
        /// Signal to get an instance of the IFrameUi providing access to the FDT frame functionality.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetFrameUi(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent.FrameUi.Get.Cast(processingSignal);

            signal.SetExecutionResult(m_FrameUiSignalAdapter);
        }
        /// <summary>
        /// Signal to get the absolute path to the DTM root directory.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetDtmRootPath(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent.DtmRootPath.Get.Cast(processingSignal);

            signal.SetExecutionResult(m_FunctionInitParameters.DtmRootPath);
        }
        /// <summary>
        /// Signal to get the user info previously called at IDtmUiFunction.Init.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetUserInfo(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent.GetUserInfo.Cast(processingSignal);

            signal.SetExecutionResult(m_FunctionInitParameters.UserInfo.Clone());
        }
        /// <summary>
        /// Signal to get the DTM type info previously passed at IDtmUiFunction.Init.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetDtmTypeInfo(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceComponent.GetDtmTypeInfo.Cast(processingSignal);

            signal.SetExecutionResult(m_FunctionInitParameters.DtmTypeInfo.Clone());
        }
        #endregion
        #region Service specific for IUserInterfaceFunctionController
        /// <summary>
        /// Signal to get the function id type as it is used in the signal.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetFunctionId(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.FunctionId.Get.Cast(processingSignal);

            signal.SetExecutionResult(m_FunctionInitParameters.FunctionId);
        }
        /// <summary>
        /// Signal to get the correlation identifier used when executing the GUI instance.
        /// If the comComponent provides this identifier directly via parameter.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetInvokeId(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.InvokeId.Get.Cast(processingSignal);

            signal.SetExecutionResult(m_FunctionInitParameters.InvokeId);
        }
        /// <summary>
        /// Signal to get init parameters and short forms.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetInitData(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.InitData.Get.Cast(processingSignal);

            signal.SetExecutionResult(m_FunctionInitParameters.InitData);
        }
        /// <summary>
        /// Signal to get option setting what to show in the identification area.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessGetShowIdentificationArea(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.ShowIdentificationArea.Get.Cast(processingSignal);

            signal.SetExecutionResult(m_FunctionInitParameters.ShowIdentificationArea);
        }
        /// <summary>
        /// Signal to indicate that current user interface is requested to be closed.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessSendCloseRequest(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.SendCloseRequest.Cast(processingSignal);

            SignalExecutionExtension.AsyncExecute(IDtmUiFunction.CloseMeRequestCallback, delegate(ISignal sig)
            {
                try
                {
                    m_FunctionInitParameters.CloseMeRequestCallback();
                }
                catch (FdtOperationFailedException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, exception, "Failed to call CloseMeRequestCallback of user interface.");
                }
            },
                m_Logger, ExecutionEngine.OutgoingSignalConnector);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Signal to set the return value of the user interface modal dialog. Requires to be called in CC close sequence!
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessSetModalResult(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.SetModalResult.Cast(processingSignal);

            var functionResult = signal.Parameters.FunctionResult;
            if (!IsModal)
            { throw new FdtOperationFailedException("FunctionResult can only be set in modal user interfaces."); }

            if (functionResult == null)
            { throw new FdtOperationFailedException("FunctionResult must not be null."); }

            m_ModalFunctionResult = functionResult;

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Signal to set standard actions to be drawn by FDT frame application.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessSetStandardActions(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.SetStandardActions.Cast(processingSignal);

            var standardActionItems = signal.Parameters.StandardActionItems;
            if (IsModal)
            { throw new FdtOperationFailedException("StandardActions can only be set in non modal user interfaces."); }

            if (standardActionItems == null)
            { m_StandardActionItemSet = null; } // release collection
            else
            {
                if (standardActionItems.Count == 0)
                { throw new FdtOperationFailedException("StandardActions cannot be an empty list; use null instead."); }

                if (standardActionItems.Any(actionItem => !(standardActionItems.FindAll(act => act.ActionId == actionItem.ActionId).Count == 1)))
                { throw new FdtOperationFailedException("Duplicate entry in list of StandardActions: "); }

                m_StandardActionItemSet = standardActionItems.Clone();
            }

            //Inform DTM.
            SignalExecutionExtension.AsyncExecute(IStandardActions.StandardActionItemSetChanged, delegate(ISignal s)
            {
                try
                {
                    m_OutgoingEventInvoker.RaiseStandardActionItemSetChangedEvent(m_StandardActionItemSet);
                }
                catch (FdtInvalidStateException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, exception, "Failed to change StandardActionItems of user interface.");
                }
            },
                m_Logger, ExecutionEngine.OutgoingSignalConnector);
            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Signal to set custom actions to be drawn by FDT frame application.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessSetCustomActions(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.SetCustomActions.Cast(processingSignal);

            var customActionItems = signal.Parameters.CustomActionItems;
            if (IsModal)
            { throw new FdtOperationFailedException("CustomActions can only be set in non modal user interfaces."); }

            if (customActionItems == null)
            { m_CustomActionItemSet = null; } // release collection
            else
            {
                if (customActionItems.Count == 0)
                { throw new FdtOperationFailedException("CustomActions cannot be an empty list; use null instead."); }

                if (customActionItems.Any(actionItem => !(customActionItems.FindAll(act => act.ActionId == actionItem.ActionId).Count == 1)))
                { throw new FdtOperationFailedException("Duplicate entry in list of CustomActions: "); }

                m_CustomActionItemSet = customActionItems.Clone();
            }

            //Inform DTM.
            SignalExecutionExtension.AsyncExecute(IApplicationSpecificActions.ApplicationSpecificActionItemSetChanged, delegate(ISignal s)
            {
                try
                {
                    m_OutgoingEventInvoker.RaiseApplicationSpecificActionItemSetChangedEvent(m_CustomActionItemSet);
                }
                catch (FdtInvalidStateException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, exception, "Failed to change ApplicationSpecificActionItems of user interface.");
                }
            },
                m_Logger, ExecutionEngine.OutgoingSignalConnector);
            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Signal to configure the data source of current data set to be shown to the user.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessSetDataSource(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.SetDataSource.Cast(processingSignal);

            var dataSource = signal.Parameters.CurrentDataSource;
            if (IsModal)
            { throw new FdtOperationFailedException("DataSource can only be set in non modal user interfaces."); }
            m_CurrentDataSource = dataSource;

            // Inform DTM.
            SignalExecutionExtension.AsyncExecute(IDtmUiFunctionNonModal.DataSourceChanged, delegate(ISignal s)
            {
                try
                {
                    m_OutgoingEventInvoker.RaiseDataSourceChangedEvent(m_CurrentDataSource);
                }
                catch (FdtInvalidStateException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, exception, "Failed to change DataSource of user interface.");
                }
            },
                m_Logger, ExecutionEngine.OutgoingSignalConnector);
            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Signal to configure the parameter state of a non-modal user interface. This signal is implemented to inform CC about
        /// of changes in this parameter. Also to inform DTM UI Application about CC specific internal changes.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessSetParametersSummaryState(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.SetParametersSummaryState.Cast(processingSignal);

            var parametersSummaryState = signal.Parameters.CurrentParametersSummaryState;
            if (IsModal)
            { throw new FdtOperationFailedException("ParametersSummaryState can only be set in non modal user interfaces."); }
            m_CurrentParametersSummaryState = parametersSummaryState;

            // Inform DTM.
            SignalExecutionExtension.AsyncExecute(IDtmUiFunctionNonModal.ParametersSummaryStateChanged, delegate(ISignal s)
            {
                try
                {
                    m_OutgoingEventInvoker.RaiseParametersSummaryStateChangedEvent(m_CurrentParametersSummaryState);
                }
                catch (FdtInvalidStateException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, exception, "Failed to change ParametersSummaryState of user interface.");
                }
            },
                m_Logger, ExecutionEngine.OutgoingSignalConnector);
            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        /// <summary>
        /// Signal to set the status of a non-modal user interface's service mode.
        /// </summary>
        /// <param name="processingSignal">A container instance with the processing signal.
        /// It holds also the callback function and correlation identifier to set the results or exited callback functions.</param>
        private void ProcessSetServiceModeActive(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.UserInterface.IUserInterfaceFunctionController.SetServiceModeActive.Cast(processingSignal);

            var serviceModeIsActive = signal.Parameters.ServiceModeIsActive;
            var descriptor = signal.Parameters.Descriptor;
            if (IsModal)
            { throw new FdtOperationFailedException("ServiceMode can only be (de)activated in non modal user interfaces."); }
            if (serviceModeIsActive && String.IsNullOrEmpty(descriptor))
            { throw new FdtOperationFailedException("Cannot set ServiceMode of user interface active without descriptor string."); }

            // Inform DTM.
            SignalExecutionExtension.AsyncExecute(IDtmUiFunctionNonModal.ServiceModeActiveChanged, delegate(ISignal s)
            {
                try
                {
                    m_OutgoingEventInvoker.RaiseServiceModeActiveChangedEvent(serviceModeIsActive, descriptor);
                }
                catch (FdtInvalidStateException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, exception, "Failed to set ServiceMode of user interface active.");
                }
            },
                m_Logger, ExecutionEngine.OutgoingSignalConnector);
            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        #endregion
        #endregion

        #region Private methods and properties
        /// <summary>
        /// Gets the IDtmFunctionUserInterface instance, to process imlementated logic.
        /// </summary>
        private IUserInterfaceFunction CustomCodeFunction
        {
            get { return m_CustomCodeFunction.Value; }
        }

        /// <summary>
        /// Flag indicating if user interface is modal, so has to be closed before block on main sequence call to open.
        /// </summary>
        bool IsModal { get; set; }

        /// <summary>
        /// Glue interface to forward signals/events to frame container or frame application.
        /// </summary>
        private IDtmUiMessaging DtmUiMessaging
        {
            get { return m_FunctionInitParameters.DtmUiMessaging; }
        }

        /// <summary>
        /// Action invoked to prevent GUI thread calling critical blocking methods.
        /// </summary>
        private Action ThrowIfCalledOnGuiThread { get; set; }

        #region Lazy members and methods.
        /// <summary>
        /// Custom code function control instance get created on call.
        /// </summary>
        /// <returns>Returns an initialized control instance.</returns>
        IUserInterfaceFunction LazyFunctionControlInitializer()
        {
            if (m_IsComponentTestActivated)
            {
                m_Logger.LogInfo(this, "Custom code IDtmFunctionUserInterface initialized with a test instance.");
                return TestFunction;
            }
            var dtmRootPath = m_FunctionInitParameters.DtmRootPath;
            var customCodeLoader = new CustomCodeLoader(m_Logger, dtmRootPath, ManifestFileName, null);
            try
            {
                var function = customCodeLoader.CreateGuiFunction(m_FunctionInitParameters.FunctionId);

                m_Logger.LogInfo(this, "Custom code IDtmFunctionUserInterface loaded successfully. FunctionId={0}, DTM root path={1}", m_FunctionInitParameters.FunctionId, dtmRootPath);
                DeadlockDetector.SetCustomCodeDeadlockDetectionInterval(function, customCodeLoader.Manifest.DeadlockDetectionTimeout);
                return function;
            }
            catch (Exception exception)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, exception, "Failed to create instance of custom code UI function component. FunctionId={0}, DTM root path={1}", m_FunctionInitParameters.FunctionId, dtmRootPath);
            }
        }
        #endregion

        /// <summary>
        /// Detaches the handlers that the init attached to the frame's DtmUiMessaging events.
        /// </summary>
        private void DetachDtmUiMessagingHandlers()
        {
            DtmUiMessaging.DtmSpecificEventOccured -= m_DtmUiMessagingSignalAdapter.OnDtmSpecificEventOccurred;
            DtmUiMessaging.TransactionClosed -= m_DtmUiMessagingSignalAdapter.OnTransactionClosed;
            DtmUiMessaging.TransactionCommitted -= m_DtmUiMessagingSignalAdapter.OnTransactionCommitted;
            DtmUiMessaging.TransactionStarted -= m_DtmUiMessagingSignalAdapter.OnTransactionStarted;
        }

        /// <summary>
        /// Utility method to reduce the code for creating asynchronous signals.
        /// </summary>
        /// <param name="checkingAsyncResult"></param>
        private void CheckParameters(IAsyncResult checkingAsyncResult)
        {
            if (checkingAsyncResult == null)
            { throw ExceptionFactory.FdtInvalidReferenceException(this, m_Logger, "IAsyncResult object is invalid."); }
        }
        #endregion
        #region Executing history, deadlock and diagnostics.
        /// <summary>
        /// Reports deadlocks to configured reporters
        /// </summary>
        public void DeadlockDetected()
        {
            DtmDiagnosticInformation diagnosticInformation = GetDtmDiagnosticInformation();

            m_Logger.LogWarning(this, "Possible Deadlock detected!");
            m_Logger.LogWarning(this, diagnosticInformation.ToString());

            try
            {
                if (m_DeadlockDetectedAction != null)
                {
                    // Invoke the synchronous or asynchronous delegate.
                    m_DeadlockDetectedAction(diagnosticInformation);
                }
            }
            catch (Exception)
            {
                //Do nothing here.
            }
        }

        /// <summary>
        /// Gets DTM diagnostic information on current state.
        /// </summary>
        /// <returns>Returns current DTM diagnostic information.</returns>
        public DtmDiagnosticInformation GetDtmDiagnosticInformation()
        {
            DtmDiagnosticInformation diagnosticInformation;
            lock (m_ExecutionHistory)
            {
                InteractionControllerInformation interactionControllerInformation = m_InteractionController.GetCurrentState();
                InteractionControllerInformation deviceInformation = m_ExecutionEngine.GetCurrentState(); //Here we add true information regarding thread situation
                var lifetimeManagementInformation = new LifetimeManagerInformation(new InteractionControllerInformation(), new InteractionControllerInformation()); // Not available in this component
                var remoteSignalController = new InteractionControllerInformation(); // Not available in this component

                DtmOperationInformation dtmOperationInformation = m_DtmOperationManager.GetCurrentStatus();

                var currentState =
                    new CommonComponentState(
                        DateTime.Now,
                        dtmOperationInformation,
                        deviceInformation,
                        lifetimeManagementInformation,
                        remoteSignalController,
                        interactionControllerInformation);
                var initParameters = m_FunctionInitParameters;
                Guid invokeId = Guid.Empty;
                if (initParameters != null)
                {
                    invokeId = initParameters.InvokeId;
                }
                diagnosticInformation = new DtmDiagnosticInformation(invokeId, null, String.Empty, currentState, new List<CommonComponentState>(m_ExecutionHistory));
            }
            return diagnosticInformation;
        }

        /// <summary>
        /// Adds the current state to the execution history.
        /// </summary>
        private void UpdateExecutionHistory()
        {
            lock (m_ExecutionHistory)
            {
                var interactionControllerInformation = m_InteractionController.GetCurrentState();
                InteractionControllerInformation deviceInformation = m_ExecutionEngine.GetCurrentState(); //Here we add true information regarding thread situation
                var lifetimeManagementInformation = new LifetimeManagerInformation(new InteractionControllerInformation(), new InteractionControllerInformation());  // Not available in this component
                var remoteSignalController = new InteractionControllerInformation();  // Not available in this component

                DtmOperationInformation dtmOperationInformation = m_DtmOperationManager.GetCurrentStatus();

                var currentState =
                    new CommonComponentState(
                        DateTime.Now,
                        dtmOperationInformation,
                        deviceInformation,
                        lifetimeManagementInformation,
                        remoteSignalController,
                        interactionControllerInformation);

                if (m_ExecutionHistory.Count == MaxHistorySize)
                {
                    m_ExecutionHistory.RemoveAt(m_ExecutionHistory.Count - 1);//Remove the last entry
                }
                m_ExecutionHistory.Insert(0, currentState);//Add to front
            }
        }
        /// <summary>
        /// The state which is hold by the container.
        /// </summary>
        internal GuiFunctionState CurrentState
        {
            get
            {
                return m_ExecutionEngine.StateMachine.CurrentState;
            }
        }

        #endregion
        #region Implementation of ISignalConnector
        /// <summary>
        /// <see cref="ISignalConnector.DistributeIncomingSignal"/>
        /// </summary>
        public void DistributeIncomingSignal(ISignal signal, Action<IAsyncResult> splitContext, Action directCallback)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// <see cref="ISignalConnector.DistributeOutgoingSignal"/>
        /// </summary>
        public void DistributeOutgoingSignal(ISignal signal, Action directCallback)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// <see cref="ISignalConnector.ProcessIndirectIncomingSignal"/>
        /// </summary>
        public void ProcessIndirectIncomingSignal(ISignal signal)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// <see cref="ISignalConnector.ProcessIndirectOutgoingSignal"/>
        /// </summary>
        public void ProcessIndirectOutgoingSignal(ISignal signal)
        {
            throw new NotSupportedException();
        }

        #endregion
        #region Component tests
        /// <summary>
        /// Gets the manifest to be used for component test purpose only
        /// </summary>
        internal string TestManifestFileName { get; private set; }
        /// <summary>
        /// Gets the custom code function to be used for component test purpose only
        /// </summary>
        internal IUserInterfaceFunction TestFunction { get; private set; }
        /// <summary>
        /// Gets the log message writer to be used for component test purpose only
        /// </summary>
        internal ILogMessageWriter TestLogMessageWriter { get; private set; }
        #endregion
    }
}
