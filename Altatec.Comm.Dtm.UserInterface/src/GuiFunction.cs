/*
 * Abstract base for the DTM's user interface functions: a subclass supplies the control, and this
 * class wires it up and runs the lifecycle operations. BeginInitialize must come first, because it
 * stores the component that BeginClose and DtmUiMessaging read. Initialize and close each start a
 * DtmOperation with sequential execution, and their End methods finish that operation. The GUI
 * label is kept here and forwarded to the current control, including one set before the control
 * existed.
 */
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Ui;
using System;
using System.Diagnostics;

namespace Altatec.Comm.Dtm.UserInterface
{
    public abstract class GuiFunction : IUserInterfaceFunction
    {
        private string _DtmSystemGuiLabel;
        private IDtmFunctionControl _Control;
        private volatile bool _ControlLoaded;
        private FdtList<DtmEventMessage> _EventMessages;
        private readonly object _EventMessagesSyncObject;
        private bool _IsCommunicationAllowed;
        private bool _UseOfOnlineFunctionAllowed;
        private string _UseOfOnlineFunctionAllowedErrorMessage;

        protected abstract IDtmFunctionControl CreateControl();

        protected GuiFunction()
        {
            _Control = null;
            _DtmSystemGuiLabel = null;
            _IsCommunicationAllowed = false;
            _UseOfOnlineFunctionAllowed = false;
            _UseOfOnlineFunctionAllowedErrorMessage = null;
            _ControlLoaded = false;
            _EventMessages = new FdtList<DtmEventMessage>();
            _EventMessagesSyncObject = new object();
        }

        /// <summary>
        /// Stores the component and starts an operation with an empty body; completion is reported
        /// through the callback, and EndInitialize must be passed the returned result.
        /// </summary>
        public IAsyncResult BeginInitialize(IUserInterfaceFunctionComponent userInterfaceFunctionComponent, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // Assigned before anything else because the Start call below, BeginClose and
            // DtmUiMessaging all go through this component.
            GuiComponent = userInterfaceFunctionComponent;

            DtmOperation dtmOperation = new DtmOperation("SimpleUserInterfaceFunction.BeginInitialize", delegate (DtmOperationContext op)
            { }, callback, asyncState);
            GuiComponent.DtmOperation.Start(dtmOperation, Fdt.Dtm.CommonComponent.Contract.DtmOperations.DtmOperationExecutionType.Sequentially);

            return dtmOperation;
        }

        public void EndInitialize(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        /// <summary>
        /// Explicit implementation, separate from the protected abstract of the same name; each
        /// call creates a fresh control and replaces the stored reference.
        /// </summary>
        object IUserInterfaceFunction.CreateControl()
        {
            _Control = CreateControl();
            // Links the control back to this function before it is returned, so its handlers can
            // reach the messaging.
            _Control.SetFunction(this);

            // Notifies the new control of a label that was set before it was created.
            if (_DtmSystemGuiLabel != null)
            {
                _Control.OnDtmSystemGuiLabelChanged();
            }

            return _Control;
        }

        public void ControlLoaded()
        {
        }

        public IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            DtmOperation dtmOperation = new DtmOperation(
                "SimpleUserInterfaceFunction.Close",
                delegate (DtmOperationContext op)
                {
                    // After close, label changes are no longer forwarded, and the next
                    // CreateControl call makes a new control.
                    _Control = null;
                },
                callback,
                asyncState);
            GuiComponent.DtmOperation.Start(dtmOperation, Fdt.Dtm.CommonComponent.Contract.DtmOperations.DtmOperationExecutionType.Sequentially);

            return dtmOperation;
        }

        public void EndClose(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        public void InvokeStandardAction(StandardActionId action)
        {
        }

        public void InvokeCustomAction(int actionId)
        {
        }

        public void PossibleDeadlockDetected(DtmDiagnosticInformation diagnosticInformation)
        {
            // Debug.Fail is conditional on DEBUG, so in release builds this method does nothing.
            Debug.Fail("Possible Deadlock detected!");
        }

        /// <summary>
        /// Backed by the _DtmSystemGuiLabel field checked in CreateControl.
        /// </summary>
        public string DtmSystemGuiLabel
        {
            get { return _DtmSystemGuiLabel; }
            set
            {
                _DtmSystemGuiLabel = value;
                // Reads the field once into a local, so a close that clears _Control between the
                // check and the call cannot leave a null reference.
                IDtmFunctionControl control = _Control;
                if (control != null)
                {
                    control.OnDtmSystemGuiLabelChanged();
                }
            }
        }

        /// <summary>
        /// Subclasses may override; the default allows free editing.
        /// </summary>
        public virtual UiOperationMode OperationMode { get { return UiOperationMode.FreeEditable; } }

        /// <summary>
        /// Null until BeginInitialize sets it.
        /// </summary>
        public IUserInterfaceFunctionComponent GuiComponent { get; private set; }

        public IDtmUiMessaging DtmUiMessaging
        {
            // Depends on GuiComponent, so this property is usable only after BeginInitialize.
            get { return GuiComponent.DtmUiMessaging; }
        }

        protected virtual void Initialize()
        {
        }
    }
}
