/*
 * Runs operations on the UI thread that owns a given WinForms control or WPF dispatcher object.
 * The constructor accepts either kind. Dispatch queues an operation onto that thread without
 * waiting for it, and CheckAccess reports whether the caller is already on it. The WinForms path
 * is checked first in both methods.
 */
using System;
using System.Windows.Forms;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace Fdt.Dtm.CommonComponent.UserInterface.Container
{
    public sealed class GuiThreadDispather : UserInterfaceThreadDispatcher
    {
        private readonly Control _WfcControl;

        private readonly System.Windows.Threading.DispatcherObject _WpfControl;

        public GuiThreadDispather(object control)
        {
            if (control == null) 
                throw new ArgumentNullException(nameof(control));

            _WfcControl = control as Control;

            _WpfControl = control as System.Windows.Threading.DispatcherObject;

            // The object must be one of the two kinds; otherwise both casts yield null and nothing
            // could dispatch.
            if ((_WfcControl == null) && (_WpfControl == null)) 
                throw new ArgumentException("The control argument shall be a WinForms or WPF control instance.", nameof(control));
        }

        public override void Dispatch(Action<DtmOperation> action, DtmOperation operation)
        {
            try
            {
                if (_WfcControl != null)
                {
                    // Invoked if the functionality is started with a custom WinForms-UI.
                    _WfcControl.BeginInvoke(new MethodInvoker(() => action(operation)));
                    return;
                }

                // ElementsControl dispatch
                var thread = _WpfControl.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new MethodInvoker(() => action(operation)));
                // An Aborted status means the dispatcher no longer accepts work, so the queued
                // action will never run.
                if (thread.Status == System.Windows.Threading.DispatcherOperationStatus.Aborted)
                {
                    throw new NotSupportedException("The user interface thread is not available anymore.");
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the Aborted case above, is rethrown as a
                // NotSupportedException that keeps the original as its inner exception.
                throw new NotSupportedException($"{nameof(GuiThreadDispather)} failed to invoke an operation.", ex);
            }
        }

        public override bool CheckAccess()
        {
            if (_WfcControl != null)
            {
                // InvokeRequired is true when called from another thread, so its negation means
                // the caller may touch the control directly.
                return !_WfcControl.InvokeRequired;
            }

            return _WpfControl.CheckAccess();
        }
    }
}
