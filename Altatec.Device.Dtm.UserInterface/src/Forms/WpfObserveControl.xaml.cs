/*
 * Shows live readings that arrive as events; the control sends no request of its own.
 * OnDtmSpecificEventOccurred ignores every event except GetVariablesEventMessage and copies its
 * values into text boxes on the Flow, Counters, Additional and Submersible tabs. It writes
 * TextBox.Text directly, so it must run on the control's UI thread, which DispatchCall can
 * provide.
 */
using Altatec.Comm.Dtm.UserInterface;
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Fdt;
using Fdt.Dtm;
using Fdt.Datatypes;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Interfaces;
using Fdt.Dtm.Functions;
using Altatec.Device.Dtm.UserInterface.Messages;
using Altatec.Device.Dtm.UserInterface.Forms;

namespace Altatec.Device.Dtm.UserInterface.Forms
{
    /// <summary>
    /// Interaction logic for WpfObserveControl.xaml
    /// </summary>
    public partial class WpfObserveControl : System.Windows.Controls.UserControl, IDtmFunctionControl
    {
        private IUserInterfaceFunction _Function;

        public WpfObserveControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marshals action to this control's dispatcher, either blocking or queued, and swallows
        /// any exception it throws. Only a null action throws, before anything is dispatched.
        /// </summary>
        public void DispatchCall(Action action, bool synchronously = false)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            Action actionCallback = delegate
            {
                try
                {
                    action();
                }
                catch (Exception)
                {

                }

            };

            if (synchronously)
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, actionCallback);
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, actionCallback);
            }
        }

        public void InvokeCustomAction(int actionId)
        {
        }

        public void InvokeStandardAction(StandardActionId action)
        {

        }

        public void OnDtmFunctionClose(Fdt.ProgressCallback progress, object asyncState)
        {
        }

        public void OnDtmFunctionInit()
        {
        }

        /// <summary>
        /// Every value is printed with three decimals in the current culture, e.g. 12.3456 becomes
        /// 12.346, and each new message overwrites all boxes.
        /// </summary>
        public void OnDtmSpecificEventOccurred(DtmEventMessage eventMessage)
        {
            if (eventMessage is GetVariablesEventMessage)
            {
                GetVariablesEventMessage msg = (GetVariablesEventMessage)eventMessage;

                // Loop current goes to the Additional tab; the other four lines here fill the Flow
                // tab.
                LoopCurrentBox.Text = msg.Current.ToString("0.000");
                VolumeFlowPercentBox.Text = msg.Percent.ToString("0.000");
                VolumeFlowBox.Text = msg.Flow.ToString("0.000");
                VolumeFlowNoCorrTBox.Text = msg.FlowNoCorrT.ToString("0.000");
                VolumeFlowNoCorrBox.Text = msg.FlowNoCorr.ToString("0.000");

                // Counters tab: corrected and uncorrected zero and full volumes.
                ZeroVolumeBox.Text = msg.ZeroVolume.ToString("0.000");
                FullVolumeBox.Text = msg.FullVolume.ToString("0.000");
                ZeroVolumeNoCorrBox.Text = msg.ZeroVolumeNoCorr.ToString("0.000");
                FullVolumeNoCorrBox.Text = msg.FullVolumeNoCorr.ToString("0.000");

                // Additional tab, apart from loop current set above.
                FrequencyBox.Text = msg.Frequency.ToString("0.000");
                FreqOutBox.Text = msg.FreqOut.ToString("0.000");
                AmplifyBox.Text = msg.Amplify.ToString("0.000");
                TemperatureBox.Text = msg.Temperature.ToString("0.000");
                DispersionBox.Text = msg.Dispersion.ToString("0.000");

                // Submersible tab, each box fed from a separate Down field of the message.
                VolumeFlowDownBox.Text = msg.VolumeFlowDown.ToString("0.000");
                FullVolumeDownBox.Text = msg.FullVolumeDown.ToString("0.000");
                ZeroVolumeDownBox.Text = msg.ZeroVolumeDown.ToString("0.000");
                MaxFreqOutDownBox.Text = msg.MaxFreqOutDown.ToString("0.000");
                PulseWeightDownBox.Text = msg.PulseWeightDown.ToString("0.000");

            }

        }

        public void OnDtmSystemGuiLabelChanged()
        {
        }

        public void OnUseOfOnlineFunctionAllowedChanged(bool allowed, string errorMessage)
        {
        }

        public void SetFunction(IUserInterfaceFunction function)
        {
            _Function = function;
        }
		
		/// <summary>
		/// Wired to GotFocus of every TabItem in the XAML and passes only the sender on. GotFocus
		/// bubbles, so it also fires when a text box inside the tab takes focus, with the TabItem
		/// as sender.
		/// </summary>
		private void Tab_GotFocus(object sender, RoutedEventArgs e)
        {
            Got_Focus(sender);
        }

        private void Got_Focus(object sender)
        {

        }
    }

}
