/*
 * Connects the host's user interface function component to a control built by a subclass, and
 * forwards device events to that control. BeginInitialize stores the component and, inside a sequential
 * DtmOperation, subscribes DtmUiEventOccuredEventHandler; EndInitialize waits for that operation
 * and disposes it. The host then gets the control through the interface's CreateControl, and
 * ControlLoaded runs the control's init through its DispatchCall before marking it loaded, which
 * lets events through. BeginClose tells the control it is closing, on the control's thread, waits
 * for other operations and unsubscribes, and EndClose unbinds and drops the control.
 */
using Altatec.Comm.Dtm.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.Ui;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Functions;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;

namespace Altatec.Device.Dtm.UserInterface
{
    /// <summary>
    /// Implementation of <code>IUserInterfaceFunction</code> interface.
    /// </summary>
    /// <remarks>Release-specific DTM implements this function to provide Directly User Interface.
    /// Method implementation contains release-specific actions, such as 
    /// creating, communicating with GUI and host, processing of GUI events.</remarks>
    public abstract class GuiFunction : IUserInterfaceFunction
    {
        /// <summary>
        /// Set by BeginInitialize; DtmUiMessaging, GuiComponent and the close path all read it, so
        /// BeginInitialize must run first.
        /// </summary>
        private IUserInterfaceFunctionComponent _UserInterfaceFunctionComponent;
        private string _DtmSystemGuiLabel;
        public IDtmFunctionControl _Control;
        /// <summary>
        /// Written inside the dispatched init and read by the event handler on whatever thread
        /// raises events; volatile makes the handler see the write without taking the lock.
        /// </summary>
        private volatile bool _ControlLoaded;
        /// <summary>
        /// Batches received before the control is loaded are appended here under the lock; the
        /// dispatched init in ControlLoaded takes them out and passes them to the control.
        /// </summary>
        private FdtList<DtmEventMessage> _EventMessages;
        private readonly object _EventMessagesSyncObject;

        /// <summary>
        /// Abstract methods for the creation of GUI control.
        /// </summary>
        /// <returns>GUI control.</returns>
        protected abstract IDtmFunctionControl CreateControl();
        
        /// <summary>
        /// Creates <code>GuiFunction</code> object with default initialization.
        /// </summary>
        protected GuiFunction()
        {
            _Control = null;
            _DtmSystemGuiLabel = null;
            _ControlLoaded = false;
            _EventMessages = new FdtList<DtmEventMessage>();
            _EventMessagesSyncObject = new object();
        }

        /// <summary>
        /// Indicates the start of the initialization process
        /// </summary>
        /// <param name="userInterfaceFunctionComponent">The reference to the user interface functional component.</param>
        /// <param name="progress">The delegate of the <code>DtmOperationProgress</code> type that implement the visualization of the initialization progress.</param>
        /// <param name="callback">This parameter is optional.The delegate method is invoked when the asynchronous operation is finished. Can be null.</param>
        /// <param name="asyncState">The user-defined object that contains information about the current asynchronous operation and is to be passed to callback method.</param>
        /// <returns><code>IAsyncResult</code> object that represents the status of the asynchronous operation.</returns>
        public IAsyncResult BeginInitialize(IUserInterfaceFunctionComponent userInterfaceFunctionComponent, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            _UserInterfaceFunctionComponent = userInterfaceFunctionComponent;

            DtmOperation localOperation = new DtmOperation("GuiFunction.BeginInitialize", op =>
            {
                _UserInterfaceFunctionComponent.DtmUiMessaging.DtmSpecificEventOccured += DtmUiEventOccuredEventHandler;                
            }, callback, asyncState);

            _UserInterfaceFunctionComponent.DtmOperation.Start(localOperation, DtmOperationExecutionType.Sequentially);

            return localOperation;
        }

        /// <summary>
        /// Performs the end of the initialization process.
        /// </summary>
        /// <param name="asyncResult">The reference to DTM operation that has been started by <code>BeginInitialize</code> method.</param>
        public void EndInitialize(IAsyncResult asyncResult)
        {
            DtmOperation operation = asyncResult as DtmOperation;

            // The 'is' test is also false for null, so a null or foreign asyncResult throws
            // FdtInvalidReferenceException before Wait is reached.
            if (asyncResult is DtmOperation == false)
                throw new FdtInvalidReferenceException("The 'asyncResult' argument contains a wrong reference.");

            // Blocks until the subscription made in BeginInitialize has run, and only then
            // disposes the operation.
            operation.Wait();
            operation.Dispose();
        }

        /// <summary>
        /// Create GUI control and sets initial state.
        /// </summary>
        /// <returns>GUI control.</returns>
        object IUserInterfaceFunction.CreateControl()
        {
            // Calls the subclass's protected CreateControl. The host reaches this explicit
            // implementation through IUserInterfaceFunction, and SetFunction(this) gives the
            // control its link back.
            _Control = CreateControl();
            _Control.SetFunction(this);

            if (_DtmSystemGuiLabel != null)
                _Control.OnDtmSystemGuiLabelChanged();

            return _Control;
        }

        public void ControlLoaded()
        {
            // _ControlLoaded is set after the label and init callbacks, so the event handler
            // never forwards to a control that has not yet run OnDtmFunctionInit.
            _Control.DispatchCall(() =>
            {
                _Control.OnDtmSystemGuiLabelChanged();
                _Control.OnDtmFunctionInit();
                FdtList<DtmEventMessage> pending;
                lock (_EventMessagesSyncObject)
                {
                    _ControlLoaded = true;
                    pending = _EventMessages;
                    _EventMessages = new FdtList<DtmEventMessage>();
                }
                foreach (var eventMessage in pending)
                    _Control.OnDtmSpecificEventOccurred(eventMessage);
            }, false);
        }
        /// <summary>
        /// Indicates the start of the closed process.
        /// </summary>
        /// <param name="progress">The delegate of the <code>DtmOperationProgress</code> type that implement the visualization of the closed progress.</param>
        /// <param name="callback">This parameter is optional.The delegate method is invoked when the asynchronous operation is finished. Can be null.</param>
        /// <param name="asyncState">The user-defined object that contains information about the current asynchronous operation and is to be passed to callback method.</param>
        /// <returns><code>IAsyncResult</code> object that represents the status of the asynchronous operation.</returns>
        public IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            DtmOperation localOperation = new DtmOperation("GuiFunction.Close", op =>
            {
                // Copied to a local so the null check and the call use the same reference even if
                // EndClose clears _Control in the meantime. The control reads its own WPF state, so
                // its close runs on its own thread; this operation waits for it there and keeps
                // WaitAll below off that thread.
                var control = _Control;
                if (control != null)
                    control.DispatchCall(() => control.OnDtmFunctionClose(progress, asyncState), true);
				
                // Waits for every operation outside the Release group; this operation itself runs
                // in Release, so including that group would make it wait on itself.
                _UserInterfaceFunctionComponent.DtmOperation.WaitAll(groupName => groupName != "Release");
                _UserInterfaceFunctionComponent.DtmUiMessaging.DtmSpecificEventOccured -= DtmUiEventOccuredEventHandler;
            }, callback, asyncState);

            _UserInterfaceFunctionComponent.DtmOperation.Start("Release", localOperation, DtmOperationExecutionType.Sequentially);

            return localOperation;
        }

        /// <summary>
        /// Performs the end of the close process.
        /// </summary>
        /// <param name="asyncResult">The reference to DTM operation that has been started by <code>BeginClose</code> method.</param>
        public void EndClose(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);

            // Clears the link that CreateControl set with SetFunction(this) and drops the
            // reference.
            if (_Control != null)
                _Control.SetFunction(null);
            _Control = null;
        }

        /// <summary>
        /// Unsupported method.
        /// </summary>
        /// <param name="action">One of the <code>StandardActionId</code> values.</param>
        public void InvokeStandardAction(StandardActionId action)
        {
            // Do nothing because the method is not supported according to the specification.
        }

        /// <summary>
        /// Unsupported method.
        /// </summary>
        /// <param name="actionId">The current action ID.</param>
        public void InvokeCustomAction(int actionId)
        {
        }

        public void PossibleDeadlockDetected(DtmDiagnosticInformation diagnosticInformation)
        {
            // Do nothing because the method is not supported according to the specification.
        }

        /// <summary>
        /// Gets or sets the system GUI label for the device, backed by the _DtmSystemGuiLabel field
        /// checked in CreateControl.
        /// </summary>
        public string DtmSystemGuiLabel
        {
            get { return _DtmSystemGuiLabel; }
            set
            {
                _DtmSystemGuiLabel = value;
                IDtmFunctionControl control = _Control;
                if (control != null)
                {
                    control.DispatchCall(() => control.OnDtmSystemGuiLabelChanged(), false);
                }
            }
        }

        /// <summary>
        /// Gets the mode ​​in which the application is running (for example, as a task bar application or fading out).
        /// Value of <code>UiOperationMode</code>.
        /// </summary>
        public virtual UiOperationMode OperationMode
        {
            // Always reports Standalone unless a subclass overrides it.
            get { return UiOperationMode.Standalone; }
        }

        /// <summary>
        /// Gets the reference to <see cref="IDtmUiMessaging"/> object.
        /// </summary>
        public IDtmUiMessaging DtmUiMessaging
        {
            get { return _UserInterfaceFunctionComponent.DtmUiMessaging; }
        }

        /// <summary>
        /// Gets the user interface function component that implements GUI Access interfaces.
        /// </summary>
        public IUserInterfaceFunctionComponent GuiComponent
        {
            get
            {
                return _UserInterfaceFunctionComponent;
            }
        }

        /// <summary>
        /// Occurs when a new device-specific event comes from the device. For example device status change.
        /// </summary>
        /// <param name="eventMessages">A list of device-specific events.</param>
        public void DtmUiEventOccuredEventHandler(FdtList<DtmEventMessage> eventMessages)
        {
            // A null batch throws ArgumentNullException. An empty batch passes this check and
            // forwards nothing.
            if (eventMessages == null)
                throw new ArgumentNullException("eventMessages");

            // To prevent loss of device notifies maintains a buffer available without GUI control.
            lock (_EventMessagesSyncObject)
            {
                if (!_ControlLoaded)
                {
                    _EventMessages.AddRange(eventMessages);
                    return;
                }
            }

            // Every message of each batch reaches the control. Batches that arrive before
            // ControlLoaded stay in the buffer until the dispatched init passes them on.
            _Control.DispatchCall(() => { foreach (var eventMessage in eventMessages) _Control.OnDtmSpecificEventOccurred(eventMessage); }, false);
        }

        public void TransactionStarted()
        {            
        }
    }
}
