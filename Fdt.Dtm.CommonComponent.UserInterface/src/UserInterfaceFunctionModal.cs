using System;
using Fdt.Frame;
using Fdt.Dtm.Ui;
using Fdt.Dtm.Functions;
using Fdt.Dtm.CommonComponent.UserInterface.Container;

namespace Fdt.Dtm.CommonComponent.UserInterface
{
    /// <summary>
    /// UserInterfaceFunctionModal class body for modal FDT functions
    /// </summary>
    public class UserInterfaceFunctionModal : IDtmUiFunctionModal
    {
        /// <summary>
        /// The GUI container manages the thread context for all windows
        /// </summary>
        internal readonly GuiContainer _GuiContainer;

        /// <summary>
        /// Constructor of UserInterfaceFunctionModal class.
        /// </summary>
        public UserInterfaceFunctionModal()
        {
            _GuiContainer = new GuiContainer(true);
        }

        /// <summary>
        /// Delegates to the signal adapter
        /// </summary>
        /// <param name="dtmRootPath">Root path to DTM</param>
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
    }
}
