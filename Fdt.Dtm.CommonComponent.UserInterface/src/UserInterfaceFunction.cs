using System;
using System.Windows;
using Fdt.Frame;
using Fdt.Dtm.Ui;
using Fdt.Dtm.Functions;
using Fdt.Dtm.CommonComponent.UserInterface.Container;

namespace Fdt.Dtm.CommonComponent.UserInterface
{
    /// <summary>
    /// UserInterfaceFunction class body for non modal FDT functions
    /// </summary>
    public class UserInterfaceFunction : IDtmUiFunctionNonModal
    {
        /// <summary>
        /// The GUI container manages the thread context for all windows
        /// </summary>
        internal readonly GuiContainer _GuiContainer;

        /// <summary>
        /// Constructor of UserInterfaceFunction class.
        /// </summary>
        public UserInterfaceFunction()
        {
            _GuiContainer = new GuiContainer(false);
        }

        /// <summary>
        /// Delegates to the signal adapter
        /// </summary>
        /// <param name="dtmRootPath">Root path to DTM.</param>
        /// <param name="functionId">Identifies the DTM function.</param>
        /// <param name="initData">Initialization data for the function.</param>
        /// <param name="dtmTypeInfo">Information about the device type this DTM supports.</param>
        /// <param name="dtmUiMessaging">Client proxy to send messages.</param>
        /// <param name="userInfo">Information about the interactive user.</param>
        /// <param name="frame">Frame to be used via API.</param>
        /// <param name="closeMeRequestCallback">Callback to receive a 'close me' request from DTM.</param>
        /// <param name="invokeId">Identifies the initiating user request.</param>
        /// <param name="showIdentificationArea">Show or Hide the identification area.</param>
        /// <param name="progress">Call back for progress indication.</param>
        /// <param name="callback">Callback for asynchronous operation termination.</param>
        /// <param name="asyncState">User state.</param>
        /// <returns>Async call result.</returns>
        public IAsyncResult BeginInit(string dtmRootPath,
            int functionId,
            string initData,
            TypeInfo dtmTypeInfo,
            IDtmUiMessaging dtmUiMessaging,
            UserInfo userInfo,
            IFrame frame,
            CloseMeRequestHandler closeMeRequestCallback,
            Guid invokeId,
            bool showIdentificationArea,
            ProgressCallback progress,
            AsyncCallback callback,
            object asyncState)
        {
            return _GuiContainer.SignalAdapter.BeginInit(dtmRootPath, functionId, initData, dtmTypeInfo, dtmUiMessaging, userInfo, frame, closeMeRequestCallback, invokeId, showIdentificationArea, progress, callback, asyncState);
        }

        /// <summary>
        /// Delegates to the signal adapter
        /// </summary>
        /// <param name="asyncResult">Async call result.</param>
        public void EndInit(IAsyncResult asyncResult)
        {
            _GuiContainer.SignalAdapter.EndInit(asyncResult);
        }

        /// <summary>
        /// Delegates to the signal adapter
        /// </summary>
        /// <param name="progress">Call back for progress indication.</param>
        /// <param name="callback">Callback for asynchronous operation termination.</param>
        /// <param name="asyncState">User state.</param>
        /// <returns>Async call result.</returns>
        public IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return _GuiContainer.SignalAdapter.BeginClose(progress, callback, asyncState);
        }

        /// <summary>
        /// Delegates to the signal adapter
        /// </summary>
        /// <param name="asyncResult">Async call result.</param>
        /// <returns>Execution result.</returns>
        public FunctionResult EndClose(IAsyncResult asyncResult)
        {
            return _GuiContainer.SignalAdapter.EndClose(asyncResult);
        }

        /// <summary>
        /// Gets and sets the label of the DTM GUI identification area.
        /// </summary>
        public string DtmSystemGuiLabel
        {
            get
            {
                return _GuiContainer.SignalAdapter.DtmSystemGuiLabel;
            }
            set
            {
                _GuiContainer.SignalAdapter.DtmSystemGuiLabel = value;
            }
        }

        /// <summary>
        /// Gets and sets Log level respectively. Delegates to the signal adapter.
        /// </summary>
        public TraceEventType TraceLevel
        {
            get
            {
                return _GuiContainer.SignalAdapter.TraceLevel;
            }
            set
            {
                _GuiContainer.SignalAdapter.TraceLevel = value;
            }
        }

        /// <summary>
        /// Creates the control that than is rendered on the Frames content area. Delegates to signal adapter.
        /// </summary>
        /// <returns>Required control.</returns>
        public object CreateControl()
        {
            return _GuiContainer.SignalAdapter.CreateControl();
        }

        /// <summary>
        /// Confirms the successful rendering of the Frame. Delegates to signal adapter.
        /// </summary>
        public void ControlLoaded()
        {
            _GuiContainer.SignalAdapter.ControlLoaded();
        }

        /// <summary>
        /// Gets the current operation mode of the parameter manager. Delegates to signal adapter.
        /// </summary>
        public UiOperationMode OperationMode
        {
            get
            {
                return _GuiContainer.SignalAdapter.OperationMode;
            }
        }

        /// <summary>
        /// Gets the current parameter summary state. Delegates to signal adapter.
        /// </summary>
        public ParametersSummaryState CurrentParameterSummaryState
        {
            get
            {
                return _GuiContainer.SignalAdapter.CurrentParameterSummaryState;
            }
        }

        /// <summary>
        /// Gets the current data source. Delegates to signal adapter.
        /// </summary>
        public DataSource CurrentDataSource
        {
            get
            {
                return _GuiContainer.SignalAdapter.CurrentDataSource;
            }
        }

        /// <summary>
        /// Gets the read only collection of custom actions. Delegates to signal adapter.
        /// </summary>
        public IApplicationSpecificActions CustomActions
        {
            get
            {
                return _GuiContainer.SignalAdapter.CustomActions;
            }
        }

        /// <summary>
        /// Gets the standard actions. Delegates to signal adapter.
        /// </summary>
        public IStandardActions StandardActions
        {
            get
            {
                return _GuiContainer.SignalAdapter.StandardActions;
            }
        }

        /// <summary>
        /// Register for user interface events where DTM notifies changes on the datasource.
        /// </summary>
        public event DataSourceChangedHandler DataSourceChanged
        {
            add
            {
                _GuiContainer.SignalAdapter.DataSourceChanged += value;
            }
            remove
            {
                _GuiContainer.SignalAdapter.DataSourceChanged -= value;
            }
        }

        /// <summary>
        /// Register for user interface events where DTM notifies changes on the param summary state.
        /// </summary>
        public event ParametersSummaryStateChangedHandler ParametersSummaryStateChanged
        {
            add
            {
                _GuiContainer.SignalAdapter.ParametersSummaryStateChanged += value;
            }
            remove
            {
                _GuiContainer.SignalAdapter.ParametersSummaryStateChanged -= value;
            }
        }

        /// <summary>
        /// Register for user interface events where DTM notifies changes on the service mode.
        /// </summary>
        public event ServiceModeActiveChangedHandler ServiceModeActiveChanged
        {
            add
            {
                _GuiContainer.SignalAdapter.ServiceModeActiveChanged += value;
            }
            remove
            {
                _GuiContainer.SignalAdapter.ServiceModeActiveChanged -= value;
            }
        }
    }
}
