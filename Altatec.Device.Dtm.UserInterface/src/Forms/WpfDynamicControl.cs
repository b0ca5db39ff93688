/*
 * Shows six measured values that arrive as driver event messages and, when the view gains focus,
 * asks the driver to start an observer. The host must call SetFunction before focus arrives,
 * because the focus handler sends its request through the messaging of that function, cast to
 * GuiFunction. Incoming event messages only overwrite the text boxes, so the view keeps showing
 * the last values it received.
 */
namespace Altatec.Device.Dtm.UserInterface.Forms {
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Fdt.Datatypes;
    
    
    /// <summary>
    /// WpfDynamicControl
    /// </summary>
    public partial class WpfDynamicControl : System.Windows.Controls.UserControl, Altatec.Comm.Dtm.UserInterface.IDtmFunctionControl {
        /// <summary>
        /// Set only by SetFunction; the focus handler casts it to GuiFunction each time it sends a
        /// request.
        /// </summary>
        private Fdt.Dtm.CommonComponent.Contract.UserInterface.IUserInterfaceFunction _Function;

        public WpfDynamicControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs the action on this control's dispatcher thread. If synchronously is true it waits
        /// for the action to finish; otherwise it queues the action and returns at once.
        /// </summary>
        public void DispatchCall(Action action, bool synchronously = false)
        {
            if (action == null)
                throw new ArgumentNullException(nameof (action));
            Action wrapper = (Action) (() =>
            {
                try
                {
                    action();
                }
                catch (Exception)
                {
                }
            });
            if (synchronously)
                this.Dispatcher.Invoke(wrapper);
            else
                this.Dispatcher.BeginInvoke(wrapper);
        }

        public void InvokeCustomAction(int actionId)
        {
        }

        public void InvokeStandardAction(Fdt.Dtm.Functions.StandardActionId action)
        {
        }

        public void OnDtmFunctionClose(Fdt.ProgressCallback progress, object asyncState)
        {
        }

        public void OnDtmFunctionInit()
        {
        }

        public void OnDtmSpecificEventOccurred(Fdt.Dtm.DtmEventMessage eventMessage)
        {
            // Event messages of any other type leave the boxes unchanged.
            if (eventMessage is Altatec.Device.Dtm.UserInterface.Messages.DynamicEventMessage)
            {
                var m = (Altatec.Device.Dtm.UserInterface.Messages.DynamicEventMessage)eventMessage;
                // The custom format "0.000" always shows three decimals, so 4.5 appears as "4.500"
                // and 12.3456 as "12.346".
                this.PVbox.Text = m.PV.ToString("0.000");
                this.SVbox.Text = m.SV.ToString("0.000");
                this.TVbox.Text = m.TV.ToString("0.000");
                this.QVbox.Text = m.QV.ToString("0.000");
                this.Loopbox.Text = m.LoopCurrent.ToString("0.000");
                this.Percentbox.Text = m.PercentOfRange.ToString("0.000");
            }
        }

        public void OnDtmSystemGuiLabelChanged()
        {
        }

        public void OnUseOfOnlineFunctionAllowedChanged(bool allowed, string errorMessage)
        {
        }

        public void SetFunction(Fdt.Dtm.CommonComponent.Contract.UserInterface.IUserInterfaceFunction function)
        {
            this._Function = function;
        }

        /// <summary>
        /// GotFocus is a routed event, so focus moving into any of the text boxes also raises it
        /// here, and each time it sends a new request.
        /// </summary>
        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            var req = new Fdt.FdtList<Fdt.Dtm.DtmRequestMessage>() {
                new Altatec.Device.Dtm.UserInterface.Messages.StartObserverRequestMessage((int)Functions.DynamicObserver)
            };
            Altatec.Device.Dtm.UserInterface.Messages.StartObserverResponseMessage msg = null;
            // BeginSendMessages returns at once; the callback runs later with the result handle
            // that EndSendMessages needs.
            try {
                ((Altatec.Device.Dtm.UserInterface.GuiFunction)(_Function)).DtmUiMessaging.BeginSendMessages(req, null, (res) =>
                {
                    try
                    {
                        var response = ((Altatec.Device.Dtm.UserInterface.GuiFunction)(_Function)).DtmUiMessaging.EndSendMessages(res);
                        // Only the first response message is read, and it is cast to
                        // StartObserverResponseMessage.
                        msg = (Altatec.Device.Dtm.UserInterface.Messages.StartObserverResponseMessage)response.First();

                        this.Dispatcher.Invoke((Action)(() =>
                        {
                        }));

                    }
                    catch (Exception)
                    {
                    }
                }, null);
            } catch {
            }
        }
    }
}
