/*
 * Shows device diagnostics as a text box and a page of coloured lamps. When a
 * DiagnosticsEventMessage arrives, OnDtmSpecificEventOccurred writes its error count into the text
 * box and tests each status bit of its Diag value. It paints that bit's ellipse red, orange or
 * green using three brushes made in the constructor. It also counts the red and orange hits to
 * colour one summary lamp. DispatchCall lets callers run work on the control's dispatcher thread,
 * and any exception that work throws is swallowed.
 */
using Altatec.Comm.Dtm.UserInterface;
using System;
using Fdt.Dtm;
using System.Windows.Controls;
using Altatec.Device.Dtm.UserInterface.Messages;
using Fdt.Dtm.Functions;
using System.Windows.Media;
using System.Windows;
using Altatec.Device.Dtm.Other;

namespace Altatec.Device.Dtm.UserInterface.Forms
{
    /// <summary>
    /// Implements the user control that is rendered in the GUI.
    /// </summary>
    public partial class WpfDiagnosticsControl : System.Windows.Controls.UserControl, IDtmFunctionControl
    {
        /// <summary>
        /// The three brushes are made once and shared by every lamp, so each Fill refers to one of
        /// these instances rather than to a new brush per update.
        /// </summary>
        SolidColorBrush BrushRed;
        SolidColorBrush BrushOrange;
        SolidColorBrush BrushGreen;
        public WpfDiagnosticsControl()
        {

            InitializeComponent();
            BrushRed = new SolidColorBrush(Colors.Red);
            BrushOrange = new SolidColorBrush(Colors.Orange);
            BrushGreen = new SolidColorBrush(Colors.LightGreen);
        }

        /// <summary>
        /// Holds the function passed to SetFunction, and is null until SetFunction is called.
        /// </summary>
        private Fdt.Dtm.CommonComponent.Contract.UserInterface.IUserInterfaceFunction _Function;

        /// <summary>
        /// Runs action through the control's Dispatcher at Normal priority. When synchronously is
        /// true, Dispatcher.Invoke blocks the caller until the action has finished; otherwise
        /// BeginInvoke queues it and returns at once.
        /// </summary>
        public void DispatchCall(Action action, bool synchronously = false)
        {
            // A null action is rejected here, on the caller's thread, before anything is queued.
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // The wrapper swallows every exception, so a failing action never reaches the caller
            // of Invoke or the dispatcher loop, and the failure leaves no trace.
            Action actionWrapper = () =>
            {
                try
                {
                    action();
                }
                catch (Exception)
                {
                    // Exceptions must not be propagated.
                }
            };

            if (synchronously)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, actionWrapper);
            }
            else
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, actionWrapper);
            }

        }
        #region IDtmFunctionControl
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
        /// Only a DiagnosticsEventMessage is handled; any other message leaves the text and lamps
        /// as they were. The method sets Text and Fill directly, so under WPF threading rules it
        /// has to run on the control's dispatcher thread, for example by way of DispatchCall.
        /// </summary>
        public void OnDtmSpecificEventOccurred(DtmEventMessage eventMessage)
        {
            if (eventMessage is DiagnosticsEventMessage)
            {
                DiagnosticsEventMessage message = (DiagnosticsEventMessage)eventMessage;

                InterErrorsBox.Text = message.Errors.ToString();
                // mask starts at ConfigMask.None, then Diag is written into i, and every lamp
                // below is decided from mask alone.
                BitsConfig DiagBits = new BitsConfig { mask = ConfigMask.None };
                DiagBits.i = message.Diag;
                // red counts the set fault bits (0, 2, 3, 4, 5, 8 and 9) and orange counts the set
                // warning bits (1, 6, 7, 10 to 14, and 16 to 18). At the end, only whether each
                // count is above zero matters.
                int red = 0;
                int orange = 0;
                // Every lamp gets a colour on every message, so a bit that has cleared since the
                // last update turns back to green.
                if ((DiagBits.mask & ConfigMask.Bit0) == ConfigMask.Bit0)
                {
                    red++;
                    this.Bit0.Fill = this.BrushRed;
                }
                else
                {
                    this.Bit0.Fill = this.BrushGreen;
                }
                if ((DiagBits.mask & ConfigMask.Bit1) == ConfigMask.Bit1)
                {
                    orange++;
                    this.Bit1.Fill = this.BrushOrange;
                }
                else
                {
                    this.Bit1.Fill = this.BrushGreen;
                }
                if ((DiagBits.mask & ConfigMask.Bit2) == ConfigMask.Bit2)
                {
                    red++;
                    this.Bit2.Fill = this.BrushRed;
                }
                else
                {
                    this.Bit2.Fill = this.BrushGreen;
                }
                if ((DiagBits.mask & ConfigMask.Bit3) == ConfigMask.Bit3)
                {
                    red++;
                    this.Bit3.Fill = this.BrushRed;
                }
                else
                {
                    this.Bit3.Fill = this.BrushGreen;
                }
                if ((DiagBits.mask & ConfigMask.Bit4) == ConfigMask.Bit4)
                {
                    red++;
                    this.Bit4.Fill = this.BrushRed;

                }
                else
                {
                    this.Bit4.Fill = this.BrushGreen;
                }

                if ((DiagBits.mask & ConfigMask.Bit5) == ConfigMask.Bit5)
                {
                    red++;
                    this.Bit5.Fill = this.BrushRed;
                }
                else
                {
                    this.Bit5.Fill = this.BrushGreen;
                }
                if ((DiagBits.mask & ConfigMask.Bit6) == ConfigMask.Bit6)
                {
                    orange++;
                    this.Bit6.Fill = this.BrushOrange;
                }
                else
                {
                    this.Bit6.Fill = this.BrushGreen;
                }
                if ((DiagBits.mask & ConfigMask.Bit7) == ConfigMask.Bit7)
                {
                    orange++;
                    this.Bit7.Fill = this.BrushOrange;
                }
                else
                {
                    this.Bit7.Fill = this.BrushGreen;
                }
                if ((DiagBits.mask & ConfigMask.Bit8) == ConfigMask.Bit8)
                {
                    red++;
                    this.Bit8.Fill = this.BrushRed;
                }
                else
                {
                    this.Bit8.Fill = this.BrushGreen;
                }

                if ((DiagBits.mask & ConfigMask.Bit9) == ConfigMask.Bit9)
                {
                    red++;
                    this.Bit9.Fill = this.BrushRed;
                }
                else
                {
                    this.Bit9.Fill = this.BrushGreen;
                }
                if ((DiagBits.mask & ConfigMask.Bit10) == ConfigMask.Bit10)
                {
                    orange++;
                    this.Bit10.Fill = this.BrushOrange;
                }
                else
                {
                    this.Bit10.Fill = this.BrushGreen;
                }
                if ((DiagBits.mask & ConfigMask.Bit11) == ConfigMask.Bit11)
                {
                    orange++;
                    this.Bit11.Fill = this.BrushOrange;
                }
                else
                {
                    this.Bit11.Fill = this.BrushGreen;
                }
                if ((DiagBits.mask & ConfigMask.Bit12) == ConfigMask.Bit12)
                {
                    orange++;
                    this.Bit12.Fill = this.BrushOrange;
                }
                else
                {
                    this.Bit12.Fill = this.BrushGreen;
                }
                if ((DiagBits.mask & ConfigMask.Bit13) == ConfigMask.Bit13)
                {
                    orange++;
                    this.Bit13.Fill = this.BrushOrange;
                }
                else
                {
                    this.Bit13.Fill = this.BrushGreen;
                }

                if ((DiagBits.mask & ConfigMask.Bit14) == ConfigMask.Bit14)
                {
                    orange++;
                    this.Bit14.Fill = this.BrushOrange;
                }
                else
                {
                    this.Bit14.Fill = this.BrushGreen;
                }
                if ((DiagBits.mask & ConfigMask.Bit16) == ConfigMask.Bit16)
                {
                    orange++;
                    this.Bit16.Fill = this.BrushOrange;
                }
                else
                {
                    this.Bit16.Fill = this.BrushGreen;
                }
                if ((DiagBits.mask & ConfigMask.Bit17) == ConfigMask.Bit17)
                {
                    orange++;
                    this.Bit17.Fill = this.BrushOrange;
                }
                else
                {
                    this.Bit17.Fill = this.BrushGreen;
                }
                if ((DiagBits.mask & ConfigMask.Bit18) == ConfigMask.Bit18)
                {
                    orange++;
                    this.Bit18.Fill = this.BrushOrange;
                }
                else
                {
                    this.Bit18.Fill = this.BrushGreen;
                }
                // Red outranks orange. With Bit0 and Bit1 set, red is 1 and the summary lamp is
                // red. With only Bit1 and Bit6 set, red is 0 and orange is 2, so it is orange.
                // With none of the tested bits set, both counts are 0 and it is green.
                if (red > 0)
                {
                    this.Bits.Fill = this.BrushRed;
                }
                else if (orange > 0)
                {
                    this.Bits.Fill = this.BrushOrange;
                }
                else
                {
                    this.Bits.Fill = this.BrushGreen;
                }
            }
        }

        public void OnDtmSystemGuiLabelChanged()
        {

        }

        public void OnUseOfOnlineFunctionAllowedChanged(bool allowed, string errorMessage)
        {

        }

        /// <summary>
        /// Keeps the given function in _Function, replacing any earlier one; a null argument is
        /// stored as given.
        /// </summary>
        public void SetFunction(Fdt.Dtm.CommonComponent.Contract.UserInterface.IUserInterfaceFunction function)
        {
            _Function = function;
        }




        #endregion

    }
}
