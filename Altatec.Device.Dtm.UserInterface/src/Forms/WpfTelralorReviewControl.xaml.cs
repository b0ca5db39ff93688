/*
 * Asks the connected device for its identity once, at function init, and shows the answer in
 * read-only labels. SetFunction must run first, because the init step reaches the messaging
 * channel through the stored function cast to GuiFunction. The single TelralorReviewRequestMessage is
 * sent asynchronously. The completion callback takes the first response and formats each field
 * onto the UI thread. Any failure on that path is swallowed and the labels keep their old content.
 */
using Altatec.Comm.Dtm.UserInterface;
using System;
using System.Linq;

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
using Altatec.Device.Dtm.UserInterface.Forms;
using Altatec.Device.Dtm.UserInterface.Messages;

namespace Altatec.Device.Dtm.UserInterface.Forms
{
    /// <summary>
    /// Interaction logic for WpfTelralorReviewControl.xaml
    /// </summary>
    public partial class WpfTelralorReviewControl : System.Windows.Controls.UserControl, IDtmFunctionControl
    {
        /// <summary>
        /// Set by SetFunction and read only by OnDtmFunctionInit; if it is null or not a
        /// GuiFunction, the as-cast gives null, the call throws and the outer catch ends init
        /// silently.
        /// </summary>
        private IUserInterfaceFunction _Function;

        public WpfTelralorReviewControl()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Runs action on this control's dispatcher, blocking with Invoke when synchronously is
        /// true and queueing with BeginInvoke otherwise. Exceptions from action are caught and
        /// dropped, so callers never see them, and a null action throws before anything is
        /// dispatched.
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
            // Запрос переменных
            FdtList<DtmRequestMessage> requestMessages = new FdtList<DtmRequestMessage> 
				{ 
                    new TelralorReviewRequestMessage()
				};

            TelralorReviewResponseMessage msg = null;
            try
            {
                (_Function as GuiFunction).DtmUiMessaging.BeginSendMessages(requestMessages, null, delegate(IAsyncResult asyncResult)
                {
                    try
                    {
                        // Only the first response is used; an empty list or a response of another
                        // type throws here and the inner catch drops it.
                        FdtList<DtmResponseMessage> responseMessages = (_Function as GuiFunction).DtmUiMessaging.EndSendMessages(asyncResult);
                        msg = (TelralorReviewResponseMessage)responseMessages.First();
                        // WPF labels may only be changed on the thread that owns them, so the
                        // formatting runs through the dispatcher rather than on the callback's
                        // thread.
                        Dispatcher.Invoke(delegate()
                        {
                            // Each 16-bit value is split into high and low byte and printed as
                            // four hex digits, e.g. 4660 gives 0x12 and 0x34 and shows as 0x1234.
                            byte temp = (byte)(msg.Manufacturer / 256);
                            byte temp2 = (byte)(msg.Manufacturer % 256);
                            Distributor.Content = "0x" + temp.ToString("X2") + temp2.ToString("X2");
                            temp = (byte)(msg.Type / 256);
                            temp2 = (byte)(msg.Type % 256);
                            Type.Content = "0x" + temp.ToString("X2") + temp2.ToString("X2");
                            // The address is split into three bytes and rebuilt, so the label
                            // shows its low 24 bits in decimal, e.g. 0x123456 shows as 1193046.
                            temp = (byte)(msg.LongAddress / 65536);
                            temp2 = (byte)((msg.LongAddress % 65536) / 256);
                            byte temp3 = (byte)(msg.LongAddress % 256);
                            Serial.Content = (temp * 65536 + temp2 * 256 + temp3).ToString();
                            Hardware.Content = msg.HardwareRev.ToString();
                            Software.Content = msg.SoftwareRev.ToString();
                            NumVars.Content = msg.NumVars.ToString();
                            temp = (byte)(msg.CRC1 / 256);
                            temp2 = (byte)(msg.CRC1 % 256);
                            CRC1.Content = "0x" + temp.ToString("X2") + temp2.ToString("X2");
                            temp = (byte)(msg.CRC2 / 256);
                            temp2 = (byte)(msg.CRC2 % 256);
                            CRC2.Content = "0x" + temp.ToString("X2") + temp2.ToString("X2");
                            // Day and month are zero-padded to two digits, and the stored year is
                            // an offset added to 1900.
                            Date.Content = msg.Day.ToString("00") + "." + msg.Month.ToString("00") + "." + (msg.Year+1900).ToString("0000");
                        });

                    }
                    catch(Exception)
                    {

                    }
                   
                }, null);
            }
            catch
            {
            }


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
    }
}
