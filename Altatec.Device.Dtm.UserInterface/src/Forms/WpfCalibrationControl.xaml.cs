/*
 * Runs a four-step calibration wizard in which one GroupBox at a time is shown by setting the
 * others to Hidden, and each button click sends a request message through the hosting
 * GuiFunction's DtmUiMessaging. Every send is asynchronous: the click handler switches step boxes
 * at once, and the completion callback later returns to the UI thread through the Dispatcher to
 * fill a text box or, when the reported Current is -1, jump to StepBox4 with an abort text.
 * SetFunction must have stored a GuiFunction before sends can reach the device. The visibility of
 * StepBox4 is the shared state that tells OnDtmFunctionClose whether to send a 0 current request.
 */
using Altatec.Comm.Dtm.UserInterface;
namespace Altatec.Device.Dtm.UserInterface.Forms
{
    using Altatec.Device.Dtm.Other;
    using Altatec.Device.Dtm.UserInterface.Messages;
    using Fdt.Dtm;
    using Fdt.Dtm.CommonComponent.Contract.UserInterface;
    using Fdt.Dtm.Functions;
    using Fdt.Dtm.UserInterfaceServices.DtmOperations;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    ///     A <see cref="UserControl"/> for a sub-function of a parameter function.
    /// </summary>
    /// <seealso cref="GuiFunction"/>
    public partial class WpfCalibrationControl : UserControl, IDtmFunctionControl
    {
        /// <summary>
        /// The hosting function, stored by SetFunction and cast to GuiFunction at every send, in
        /// every callback and on completion; while it is null or not a GuiFunction, each send
        /// throws inside its try block and is dropped, yet the wizard still moves between steps
        /// because the visibility changes come after the try.
        /// </summary>
        private IUserInterfaceFunction _Function;

        /// <summary>
        ///     Initializes a new instance of the <see cref="WpfCalibrationControl"/> class.
        /// </summary>
        public WpfCalibrationControl()
        {
            // Builds the step GroupBoxes from XAML with only StepBox1 Visible; ButtonClick changes
            // these visibilities and OnDtmFunctionClose reads StepBox4's.
            InitializeComponent();
        }

        #region IDtmFunctionControl


        /// <summary>
        /// Runs an action on this control's dispatcher thread at Normal priority: with
        /// synchronously set, Dispatcher.Invoke blocks the caller until the action has run,
        /// otherwise BeginInvoke queues it and returns at once.
        /// </summary>
        public void DispatchCall(Action action, bool synchronously = false)
        {
            // A null action is rejected before anything is queued, so the caller gets
            // ArgumentNullException on its own thread rather than a failure on the dispatcher
            // thread.
            if (action == null)
                throw new ArgumentNullException("action");

            // A thread save delegate that expects no parameters.
            Action threadSaveDelegate = () =>
            {
                // Any exception thrown by the action is swallowed here, so neither Invoke's caller
                // nor the dispatcher loop ever sees it.
                try
                {
                    action();
                }
                catch (Exception)
                {
                }
            };
            if (synchronously)
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, threadSaveDelegate);
            else
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, threadSaveDelegate);
        }

        public void InvokeCustomAction(int actionId)
        {
        }

        public void InvokeStandardAction(StandardActionId action)
        {
        }


        /// <summary>
        ///     Called when [DTM function close].
        /// </summary>
        /// <param name="progress">The asynchronous method call progress.                                 
        /// </param>
        /// <param name="asyncState">The state on asynchronous method call to demultiplex asynchronous method calls.
        /// This value will also be provided in the response.           
        /// </param>
        /// <exception cref="DtmException">An error occurred on executing the method.
        /// </exception>
        /// <remarks>
        /// No function call can be return with an exception.
        /// </remarks>
        public void OnDtmFunctionClose(Fdt.ProgressCallback progress, Object asyncState)
        {
            // StepBox4 becomes visible only after step 3, a cancel, or a -1 response, so a hidden
            // StepBox4 means the window is closing mid-wizard and a 0 current request is sent;
            // after any of those endings nothing is sent.
            if(StepBox4.Visibility == Visibility.Hidden)
            {
                // 0 is the same target value the cancel buttons send, while step 1 sends 4.
                var message1 = new SetCurrentRequestMessage(0);
                var requestMessages = new Fdt.FdtList<DtmRequestMessage>() { message1 };

                // A failure to start the send is swallowed, so closing never throws from here.
                try
                {
                    ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(requestMessages
                                                           , null // no callback
                                                           , (asyncResult) =>
                                                           {
                                                               try
                                                               {
                                                                   // EndSendMessages completes the exchange started
                                                                   // above; the first response is cast to
                                                                   // SetCurrentResponseMessage, and a wrong type or an
                                                                   // empty list throws into the empty catch below.
                                                                   var responseMessages = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                                                                   var msg = (SetCurrentResponseMessage)responseMessages.First();
                                                                   // The text box is written only through
                                                                   // Dispatcher.Invoke, which runs the write on the
                                                                   // control's UI thread wherever the callback is
                                                                   // called from; the value gets three decimals, e.g.
                                                                   // 0.0004 is shown as 0.000.
                                                                   this.Dispatcher.Invoke(new Action(() =>
                                                                   {
                                                                       this.Box4mA.Text = msg.Current.ToString("0.000");
                                                                   }));
                                                               }
                                                               catch
                                                               {

                                                               }
                                                           }
                                                               , null);
                }
                catch
                {
                }
            }
        }



        #region Ingnored methods

        /// <summary>
        ///     Called when [DTM function initialize].
        /// </summary>
        /// <exception cref="DtmException">An error occurred on executing the method.
        /// </exception>
        /// <remarks>
        /// No function call can be return with an exception.
        /// </remarks>
        public void OnDtmFunctionInit()
        {
        }

        /// <summary>
        ///     Called when [DTM specific event occurred].
        /// </summary>
        /// <param name="eventMessage">The event message.
        /// </param>
        /// <exception cref="DtmException">An error occurred on executing the method.
        /// </exception>
        /// <remarks>
        /// No function call can be return with an exception.
        /// </remarks>
        public void OnDtmSpecificEventOccurred(DtmEventMessage eventMessage)
        {
        }

        /// <summary>
        ///     Called when [DTM system GUI label changed].
        /// </summary>
        /// <remarks>
        /// No function call can be return with an exception.
        /// </remarks>
        public void OnDtmSystemGuiLabelChanged()
        {
            // This control does not use the gui label.
        }

        /// <summary>
        ///     Called when [use of online function allowed changed].
        /// </summary>
        /// <param name="allowed">if set to <c>true</c> the function should be enabled as before, if <c>false</c>
        /// the function was disabled.</param>
        /// <param name="errorMessage">
        /// The error message preventing the user from using of the function. 
        /// This message is empty if <paramref name="allowed"/> is <c>true</c>.</param>
        public void OnUseOfOnlineFunctionAllowedChanged(bool allowed, String errorMessage)
        {
            // This control does not use this method.
        }

        #endregion

        #endregion

        /// <summary>
        /// Must run before any button can reach the device; the field is read again on each click
        /// and in each callback, so replacing it changes where later sends go.
        /// </summary>
        public void SetFunction(IUserInterfaceFunction function)
        {
            _Function = function;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // All six buttons in the XAML share this handler; ButtonClick tells them apart by
            // comparing references.
            ButtonClick(sender);
        }

        private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Return triggers validation; other keys leave the text as typed until the box
            // loses focus.
            if (e.Key == System.Windows.Input.Key.Return)
                ColorTextBox(sender);
        }

        private void TexBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus also validates and reformats, so leaving the box without pressing
            // Return still normalizes its text.
            ColorTextBox(sender);
        }

        private void ButtonClick(object sender)
        {
            // The cast holds because only Button elements wire this handler; a button matching
            // none of the branches below does nothing.
            Button but = (Button)sender;
            if (but == StartStep1Button)
            {
                // SetCurrentRequestMessage carries the target current, here 4; cancel and close
                // send 0 with the same message type.
                var message1 = new SetCurrentRequestMessage(4);
                var requestMessages = new Fdt.FdtList<DtmRequestMessage>() { message1 };

                try
                {
                    ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(requestMessages
                                                           , null // no callback
                                                            , (asyncResult) =>
                                                            {
                                                                try
                                                                {
                                                                    var responseMessages = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                                                                    var msg = (SetCurrentResponseMessage)responseMessages.First();

                                                                    this.Dispatcher.Invoke(new Action(() =>
                                                                            {
                                                                                // Unless Current is -1, it pre-fills Box4mA with
                                                                                // three decimals, e.g. 4.0127 is shown as 4.013,
                                                                                // giving step 2 a starting value.
                                                                                if (msg.Current != -1)
                                                                                    Box4mA.Text = msg.Current.ToString("0.000");
                                                                                else
                                                                                {
                                                                                    // A Current of -1 ends the wizard: the step boxes
                                                                                    // are hidden and StepBox4 shows the abort text,
                                                                                    // which also stops OnDtmFunctionClose from sending
                                                                                    // its 0 request.
                                                                                    StepBox1.Visibility = Visibility.Hidden;
                                                                                    StepBox2.Visibility = Visibility.Hidden;
                                                                                    StepBox3.Visibility = Visibility.Hidden;
                                                                                    CompleteLabel.Text = "Калибровка прервана, т.к. нет доступа";
                                                                                    StepBox4.Visibility = Visibility.Visible;
                                                                                }
                                                                            }));
                                                                }
                                                                catch
                                                                {

                                                                }
                                                           }
                                                               , null);

                }
                catch
                {

                }



                // The switch to StepBox2 runs right after the send is started, without waiting for
                // the response, so it happens even when the send failed; if the callback's -1
                // branch runs after these lines, it replaces this step with StepBox4.
                StepBox1.Visibility = Visibility.Hidden;
                StepBox2.Visibility = Visibility.Visible;
                StepBox3.Visibility = Visibility.Hidden;
                StepBox4.Visibility = Visibility.Hidden;



            }
            else if (but == StartStep2Button)
            {
                float curr;
                // Box4mA's text is parsed with 4 as the limit value; only the out value is used
                // here, and it becomes the argument of the zero request.
                DeviceVariables.GetParam(Box4mA.Text, 4, out curr);

                var message1 = new SetZeroRequestMessage(curr);
                var requestMessages = new Fdt.FdtList<DtmRequestMessage>() { message1 };

                try
                {
                    ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(requestMessages
                                                           , null // no callback
                                                           , (asyncResult) =>
                                                           {
                                                               try
                                                               {
                                                                   var responseMessages = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                                                                   var msg = (SetZeroResponseMessage)responseMessages.First();

                                                                   this.Dispatcher.Invoke(new Action(() =>
                                                                   {
                                                                       // A value other than -1 pre-fills Box20mA, the box
                                                                       // step 3 parses, with three decimals.
                                                                       if (msg.Current != -1)
                                                                           Box20mA.Text = msg.Current.ToString("0.000");
                                                                       else
                                                                       {
                                                                           StepBox1.Visibility = Visibility.Hidden;
                                                                           StepBox2.Visibility = Visibility.Hidden;
                                                                           StepBox3.Visibility = Visibility.Hidden;
                                                                           CompleteLabel.Text = "Калибровка прервана, т.к. нет доступа";
                                                                           StepBox4.Visibility = Visibility.Visible;
                                                                       }
                                                                   }));
                                                               }
                                                               catch
                                                               {

                                                               }
                                                           }
                                                               , null);
                }
                catch
                {

                }



                // As in step 1, the switch to StepBox3 does not wait for the zero response.
                StepBox1.Visibility = Visibility.Hidden;
                StepBox2.Visibility = Visibility.Hidden;
                StepBox3.Visibility = Visibility.Visible;
                StepBox4.Visibility = Visibility.Hidden;
            }
            else if (but == StartStep3Button)
            {
                float curr;
                // Box20mA's text is parsed with 20 as the limit value, and the out value is sent
                // in the gain request.
                DeviceVariables.GetParam(Box20mA.Text, 20, out curr);

                var message1 = new SetGainRequestMessage(curr);
                var requestMessages = new Fdt.FdtList<DtmRequestMessage>() { message1 };

                try
                {
                    ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(requestMessages
                                                           , null // no callback
                                                           , (asyncResult) =>
                                                           {
                                                               try
                                                               {
                                                                   var responseMessages = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                                                                   var msg = (SetGainResponseMessage)responseMessages.First();

                                                                   this.Dispatcher.Invoke(new Action(() =>
                                                                   {
                                                                       // Only the -1 case changes the UI here; any other
                                                                       // response leaves StepBox4 with the completion text
                                                                       // set in XAML.
                                                                       if (msg.Current == -1)
                                                                       {
                                                                           StepBox1.Visibility = Visibility.Hidden;
                                                                           StepBox2.Visibility = Visibility.Hidden;
                                                                           StepBox3.Visibility = Visibility.Hidden;
                                                                           CompleteLabel.Text = "Калибровка прервана, т.к. нет доступа";
                                                                           StepBox4.Visibility = Visibility.Visible;
                                                                       }
                                                                   }));
                                                               }
                                                               catch
                                                               {

                                                               }
                                                           }
                                                               , null);
                }
                catch
                {

                }

                // StepBox4 is shown at once with its default text, so OnDtmFunctionClose already
                // treats the wizard as finished before the gain response arrives.
                StepBox1.Visibility = Visibility.Hidden;
                StepBox2.Visibility = Visibility.Hidden;
                StepBox3.Visibility = Visibility.Hidden;
                StepBox4.Visibility = Visibility.Visible;
            }
            else if (but == StartStep2CancelButton || but == StartStep3CancelButton)
            {
                // Cancel from step 2 or step 3 sends a 0 current request, the same request
                // OnDtmFunctionClose sends when closing mid-wizard.
                var message1 = new SetCurrentRequestMessage(0);
                var requestMessages = new Fdt.FdtList<DtmRequestMessage>() { message1 };

                try
                {
                    ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(requestMessages
                                                           , null // no callback
                                                           , (asyncResult) =>
                                                           {
                                                               try
                                                               {
                                                                   var responseMessages = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                                                                   var msg = (SetCurrentResponseMessage)responseMessages.First();
                                                                   this.Dispatcher.Invoke(new Action(() =>
                                                                   {
                                                                       if (msg.Current != -1)
                                                                           Box4mA.Text = msg.Current.ToString("0.000");
                                                                       else
                                                                       {
                                                                           StepBox1.Visibility = Visibility.Hidden;
                                                                           StepBox2.Visibility = Visibility.Hidden;
                                                                           StepBox3.Visibility = Visibility.Hidden;
                                                                           CompleteLabel.Text = "Калибровка прервана, т.к. нет доступа";
                                                                           StepBox4.Visibility = Visibility.Visible;
                                                                       }
                                                                   }));
                                                               }
                                                               catch
                                                               {

                                                               }
                                                           }
                                                               , null);
                }
                catch
                {

                }


                // StepBox4 with the cancelled text is shown without waiting for the response;
                // these lines and the callback's -1 branch both write CompleteLabel, so whichever
                // runs last decides the text shown.
                StepBox1.Visibility = Visibility.Hidden;
                StepBox2.Visibility = Visibility.Hidden;
                StepBox3.Visibility = Visibility.Hidden;
                CompleteLabel.Text = "Калибровка отменена";
                StepBox4.Visibility = Visibility.Visible;
            }
            else if (but == CompleteButton)
            {
                // The modal result is set before the close request; if SetModalResult throws,
                // SendCloseRequest is skipped and the failure is swallowed. With StepBox4 visible,
                // the close path sends no further current request.
                try
                {

                    ((GuiFunction)_Function).GuiComponent.Function.SetModalResult(new FunctionResult());
                    ((GuiFunction)_Function).GuiComponent.Function.SendCloseRequest();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Validates and rewrites one value box: the limit passed to GetParam is 4 for Box4mA, 20
        /// for Box20mA and 0 for any other box.
        /// </summary>
        private void ColorTextBox(object sender)
        {
            TextBox txtBox = (TextBox)sender;
            float temp;
            float limit = 0;
            if (txtBox == Box4mA)
                limit = 4;
            else if (txtBox == Box20mA)
                limit = 20;

            // GetParam's result picks the background: true selects BrushSet, false selects
            // BrushBack, both read from the Brushe instance.
            if (DeviceVariables.GetParam(txtBox.Text, limit, out temp))
            {
                txtBox.Background = Brushe.getInstance().BrushSet;
            }
            else
            {
                txtBox.Background = Brushe.getInstance().BrushBack;
            }
            // The text is overwritten with GetParam's out value on both paths, e.g. an out value
            // of 4.01 is written as 4.010, so steps 2 and 3 later parse this rewritten text.
            txtBox.Text = temp.ToString("0.000");
        }
    }
}
