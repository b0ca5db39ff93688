/*
 * WPF settings control that lists the machine's serial ports in a combo box and sends the chosen
 * one as a SetComPortRequestMessage through the owning function's DtmUiMessaging. SetFunction must
 * run before the button is clicked, because the click handler casts the stored function to
 * WpfSettingsFunction to reach the messaging. While the request is pending, the combo box and
 * button are disabled, and they are re-enabled on the UI thread once the send ends. The other
 * interface members are empty.
 */
using Altatec.Comm.Dtm.UserInterface.Messages;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.Functions;
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;


namespace Altatec.Comm.Dtm.UserInterface.Forms
{
    public partial class WpfSettings : UserControl, IDtmFunctionControl
    {
        /// <summary>
        /// Set by SetFunction, which GuiFunction calls right after creating this control; the click
        /// handler casts it to WpfSettingsFunction.
        /// </summary>
        private IUserInterfaceFunction _Function;

        public WpfSettings()
        {
            InitializeComponent();
            // Fills the list at construction so a port is already shown when the control first
            // appears.
            ShowPorts();
        }

        public void DispatchCall(Action action, bool synchronously = false)
        {
        }

        public void InvokeCustomAction(int actionId)
        {
        }

        public void InvokeStandardAction(StandardActionId action)
        {
        }

        public void OnDtmFunctionClose(ProgressCallback progress, object asyncState)
        {
        }

        public void OnDtmFunctionInit()
        {
        }

        public void OnDtmSpecificEventOccurred(DtmEventMessage eventMessage)
        {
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
        /// Rebuilds the list on every drop-down so ports that appeared after loading are offered,
        /// and resets the text to the first port.
        /// </summary>
        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            ShowPorts();
        }

        private void ShowPorts()
        {
            comboBoxPort.Items.Clear();

            foreach (string port in SerialPort.GetPortNames())
                comboBoxPort.Items.Add(port);
            
            // With ports COM3 and COM5 the text becomes COM3; with none, a single empty item is
            // added and the text is empty, so the box still has one selectable entry.
            if (comboBoxPort.Items.Count > 0)
                comboBoxPort.Text = comboBoxPort.Items[0].ToString();
            else
            {
                comboBoxPort.Items.Add("");
                comboBoxPort.Text = "";
            }
        }

        private void buttonPort_Click(object sender, RoutedEventArgs e)
        {
            // One request carrying whatever text the combo box holds, which may be empty when no
            // port exists.
            FdtList<DtmRequestMessage> requests = new FdtList<DtmRequestMessage>() { 
                new SetComPortRequestMessage(comboBoxPort.Text)
            };

            // Blocks a second request while this one is in flight; both controls are re-enabled in
            // the callback whether the send succeeded or failed.
            comboBoxPort.IsEnabled = false;
            buttonPort.IsEnabled = false;

            ((WpfSettingsFunction)_Function).DtmUiMessaging.BeginSendMessages(
                requests, null, asyncResult =>
                {
                    try
                    {
                        ((WpfSettingsFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                    }
                    catch (Exception ex)
                    {
                        // Shows the exception nested two levels deep when both inner levels exist,
                        // otherwise the outer one; with only one inner exception, the outer
                        // exception's message is shown.
                        Exception error = ex.InnerException != null && ex.InnerException.InnerException != null
                            ? ex.InnerException.InnerException
                            : ex;
                        MessageBox.Show("Ошибка выбора порта: " + error.Message);
                    }

                    // The completion callback can run off the UI thread, so the controls are
                    // re-enabled through the control's Dispatcher.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        comboBoxPort.IsEnabled = true;
                        buttonPort.IsEnabled = true;
                    }));
                }, null);
        }
    }
}
