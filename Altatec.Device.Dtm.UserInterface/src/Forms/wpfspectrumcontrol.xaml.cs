/*
 * Shows a device's spectrum readings in eight text boxes and lets other threads run work on the
 * control's dispatcher thread. The host hands over its function object through SetFunction and
 * delivers device events through OnDtmSpecificEventOccurred, which fills the boxes only for
 * spectrum messages. DispatchCall wraps the given action so any exception it throws is caught and
 * dropped, then queues it on the Dispatcher. The remaining interface callbacks do nothing.
 */
using Altatec.Comm.Dtm.UserInterface;
using System;
using System.Windows;
using System.Windows.Controls;
using Altatec.Device.Dtm.UserInterface.Messages;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.Functions;
using Fdt.Interfaces;
using System.Windows.Threading;
using Fdt;
using Fdt.Dtm;
using Fdt.Datatypes;
using Fdt.Exceptions;

namespace Altatec.Device.Dtm.UserInterface.Forms
{
    /// <summary>
    /// Interaction logic for wpfspectrum.xaml
    /// </summary>
    public partial class WpfSpectrumControl : UserControl    , IDtmFunctionControl
    {
        private IUserInterfaceFunction _Function;

        public WpfSpectrumControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dispatch an Action to the UI-Thread executing this UI-Control, independently of
        /// this being invoked on a Worker-Thread or any other thread than the thread, which has instantiated
        /// this UI-Control.
        /// </summary>
        public void DispatchCall(Action action, bool synchronously = false)
        {
            // A null action is rejected on the calling thread before anything is queued, so the
            // error never reaches the dispatcher.
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            Action safeInvoke =
                () =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception)
                    {
                    }
                };

            // Invoke blocks the caller until the action has run on the dispatcher thread, while
            // BeginInvoke queues it and returns at once.
            if (synchronously)
                Dispatcher.Invoke(DispatcherPriority.Normal, safeInvoke);
            else
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, safeInvoke);
        }

        public void InvokeCustomAction(int actionId)
        {
        }

        public void InvokeStandardAction(StandardActionId action)
        {
            // Do nothing because interactions are handle by CustomActions
        }

        public void OnDtmFunctionClose(ProgressCallback progress, object asyncState)
        {
        }

        public void OnDtmFunctionInit()
        {
        }

        public void OnDtmSpecificEventOccurred(DtmEventMessage eventMessage)
        {
            // Events of any other type leave all eight boxes unchanged.
            if (eventMessage is SpectrumEventMessage)
            {
                var msg = (SpectrumEventMessage)eventMessage;
                // Each value is rounded to three decimals with the current culture's separator, so
                // 12.3456 shows as 12.346 and 2 as 2.000.
                Frequency1.Text = msg.Frequency1.ToString("0.000");
                Frequency2.Text = msg.Frequency2.ToString("0.000");
                Frequency3.Text = msg.Frequency3.ToString("0.000");
                Frequency4.Text = msg.Frequency4.ToString("0.000");
                Amplify1.Text = msg.Amplify1.ToString("0.000");
                Amplify2.Text = msg.Amplify2.ToString("0.000");
                Amplify3.Text = msg.Amplify3.ToString("0.000");
                Amplify4.Text = msg.Amplify4.ToString("0.000");
            }
        }

        public void OnDtmSystemGuiLabelChanged()
        {
            // Do nothing because GUI is not changed
        }

        public void OnUseOfOnlineFunctionAllowedChanged(bool allowed, string errorMessage)
        {
            // Do nothing
        }

        public void SetFunction(IUserInterfaceFunction function)
        {
            // A later call replaces the stored function, and null is kept as given.
            this._Function = function;
        }
    }
}
