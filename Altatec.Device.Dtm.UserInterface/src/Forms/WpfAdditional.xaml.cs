/*
 * Drives the panel's three tabs by sending FDT request messages through the GuiFunction's
 * DtmUiMessaging channel and applying each reply on the control's thread. Button clicks all go
 * through PressButton, which picks a message from the sender: set current, write configuration
 * word, send either password, reset, or one coil value. Entering the Test tab reads variable 106,
 * and its reply fills TELRALORCorrConfig and CorrConfig, which the checkboxes and the write button
 * then use. Text and password boxes are checked locally first. The brushes then show what state
 * each value is in: BrushSet marks a value that was entered or changed, and BrushBack marks one
 * the device accepted or that was cleared.
 */
using Altatec.Comm.Dtm.UserInterface;
using Altatec.Device.Dtm.Other;
using Altatec.Device.Dtm.UserInterface.Messages;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.Functions;
using Fdt.ProcessData;
using Fdt.Datatypes;

namespace Altatec.Device.Dtm.UserInterface.Forms
{
    /// <summary>
    /// Логика взаимодействия для WpfAdditional.xaml
    /// </summary>
    public partial class WpfAdditionalControl: UserControl, IDtmFunctionControl
    {
		/// <summary>
		/// Set only by SetFunction and cast to GuiFunction at every send, so before SetFunction
		/// runs each send throws and its surrounding catch drops it, leaving nothing sent.
		/// </summary>
		private IUserInterfaceFunction _Function;
        string password = "";
        string password2 = "";
        string password3 = "";

        /// <summary>
        /// Holds the last variable 106 received from the device and stays null until the first
        /// reply arrives, which keeps ColorCheckBox inert until then.
        /// </summary>
        private DeviceVariables TELRALORCorrConfig;
        private DeviceVariables TELRALORPassword;
        private DeviceVariables TELRALORPassword2;
        /// <summary>
        /// One shared instance is reused for every coil command, and PressButton overwrites its
        /// value with Set before each send.
        /// </summary>
        private DeviceVariables TELRALORCoils;
        private TabItem CurrentTab;
        /// <summary>
        /// The last current value confirmed or reported by the device, shown in FixedCurrentBox
        /// whenever a reply disagrees with the request.
        /// </summary>
        private float FixedCurrent;
        /// <summary>
        /// The value parsed from FixedCurrentBox on LostFocus, which SetFixedCurrentButton sends as
        /// is.
        /// </summary>
        private float FixedCurrentToSet;
        private BitsConfig CorrConfig;

        /// <summary>
        /// These flags keep tab loading from repeating, because GotFocus bubbles up from every
        /// control inside a TabItem; entering one tab clears the other two, so going back to a tab
        /// reloads it.
        /// </summary>
        private bool TabActionsLoaded;
        private bool TabPasswordsLoaded;
        private bool TabSelfTestLoaded;

        public WpfAdditionalControl()
        {
            InitializeComponent();

            CurrentTab = TabActions;

            TabActionsLoaded = false;
            TabPasswordsLoaded = false;
            TabSelfTestLoaded = false;

            FixedCurrent = 0;
            FixedCurrentToSet = 0;
            TELRALORCorrConfig = null;
            TELRALORPassword = null;
            TELRALORPassword2 = null;
            TELRALORCoils = new DeviceVariables(109, 0); // !Коммутация катушки
        }

        public void DispatchCall(Action action, bool synchronously = false)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            // Any exception from the action is caught inside the wrapper, so neither Invoke nor
            // BeginInvoke passes it on to the caller.
            Action actionToCall = delegate()
            {
                try
                {
                    action();
                }
                catch (Exception)
                {
                }
                return;
            };
            if (synchronously)
            {
                // Invoke blocks until the action has run on the control's thread, while
                // BeginInvoke below only queues it and returns at once.
                Dispatcher.Invoke(DispatcherPriority.Normal, actionToCall);
                return;
            }
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, actionToCall);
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
            this._Function = function;
        }

        /// <summary>
        /// Контроль выделения вкладок
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tab_GotFocus(object sender, RoutedEventArgs e)
        {
            Got_Focus(sender);
        }

        /// <summary>
        /// Проверка значений парольных полей
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PassKeyDown(object sender, KeyEventArgs e)
        {
            PasswordBox tb = (PasswordBox)sender;
            // Every key press clears the highlight, so a box shows BrushSet only after Enter has
            // validated its current contents.
            tb.Background = Brushe.getInstance().BrushBack;
            if (e.Key == Key.Return)
            {
                // Moving focus off the box first means that on failure the tb.Focus call below
                // puts the caret back into the now empty box.
                TabPasswords.Focus();
                if (!CheckPwd(tb.Password)) {
                    tb.Password = "";
                    tb.Focus();
                } else {
                    tb.Background = Brushe.getInstance().BrushSet;
                }
            }
        }

        /// <summary>
        /// Сохранить введённое значение при нажатии Enter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            if (e.Key == Key.Return)
            {
                // Taking focus away from the box makes WPF raise LostFocus, so pressing Enter runs
                // ColorTextBox and parses the typed value.
                CurrentTab.Focus();
            }
        }

        /// <summary>
        /// Кнопки вкладок Действия, Пароли и Тест
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetButton_Click(object sender, RoutedEventArgs e)
        {
            PressButton(sender);
        }

        /// <summary>
        /// Обработка битов конфигурации TELRALOR
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Config_Checked(object sender, RoutedEventArgs e)
        {
            ColorCheckBox(sender);
        }

        /// <summary>
        /// Проверка и подсветка значения токовой петли
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TexBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ColorTextBox(sender);
        }

        /// <summary>
        /// Обработка нажатия кнопок
        /// </summary>
        /// <param name="sender"></param>
        private void PressButton(object sender)
        {
            // Each branch below builds its own request, starts it and returns; the coil commands
            // at the end are the fall-through case.
            Button button = (Button)sender;
            List<DeviceVariables> lst = new List<DeviceVariables>();
            int i, j;
            FdtList<DtmRequestMessage> msgList;

            if (button == SetFixedCurrentButton)
            {
                // Clicking the button normally takes focus from FixedCurrentBox, so ColorTextBox
                // has already stored the parsed value before this runs.
                msgList = new FdtList<DtmRequestMessage>() { new SetCurrentRequestMessage(FixedCurrentToSet) };
                try
                {
                    ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(msgList, null, delegate(IAsyncResult asyncResult)
                    {
                        try
                        {
                            // EndSendMessages is called inside the callback, and a failure there,
                            // an empty result or a reply of the wrong type throws, which the catch
                            // discards.
                            FdtList<DtmResponseMessage> result = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                            var msg = (SetCurrentResponseMessage)result.First();
                            // Dispatcher.Invoke runs the UI update on the control's thread,
                            // whichever thread the callback arrives on.
                            Dispatcher.Invoke(new Action(() =>
                            {
                                // Example: request 12.5 and the device answers 12.5, so the box
                                // shows "12.500" in BrushBack; if it answers -1, the old
                                // FixedCurrent is shown highlighted instead.
                                if (msg.Current == FixedCurrentToSet)
                                {
                                    FixedCurrent = FixedCurrentToSet;
                                    FixedCurrentBox.Text = FixedCurrent.ToString("0.000");
                                    FixedCurrentBox.Background = Brushe.getInstance().BrushBack;
                                }
                                else
                                {
                                    if (msg.Current != -1)
                                    {
                                        FixedCurrent = (float)msg.Current;
                                    }
                                    FixedCurrentBox.Text = FixedCurrent.ToString("0.000");
                                    FixedCurrentBox.Background = Brushe.getInstance().BrushSet;
                                }
                            }));
                        }
                        catch { }
                    }, null);
                }
                catch { }
                return;
            }

            if (button == SetConfigButton)
            {
                // Sends the whole configuration word from CorrConfig, not only the bit that was
                // toggled; if AddIntVar adds nothing, no request is made.
                DeviceVariables.AddIntVar(lst, TELRALORCorrConfig, (int)CorrConfig.i);
                if (lst.Count == 0)
                {
                    return;
                }

                msgList = new FdtList<DtmRequestMessage>() { new SetVariablesRequestMessage(lst) };
                try
                {
                    ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(msgList, null, delegate (IAsyncResult asyncResult)
                    {
                        try
                        {
                            FdtList<DtmResponseMessage> result = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                            var msg = (SetVariablesResponseMessage)result.First();
                            Dispatcher.Invoke(new Action(() =>
                            {
                                // conf1 is decoded from the value held before the write and conf2
                                // from the device's reply, so each label is highlighted only when
                                // the device changed its bit.
                                BitsConfig conf1, conf2;
                                foreach (DeviceVariables v in msg.Lst)
                                {
                                    if (v.Number == 106)
                                    {
                                        // mask is assigned first so the struct field is definitely
                                        // assigned before it is read below, as the C# compiler
                                        // requires for locals declared without new.
                                        conf1.mask = ConfigMask.None;
                                        conf1.i = TELRALORCorrConfig.GetValueInt();
                                        // TELRALORCorrConfig is replaced before IsChecked changes, so
                                        // the Checked and Unchecked handlers fired by those
                                        // changes compare against the new value.
                                        TELRALORCorrConfig = v;
                                        conf2.mask = ConfigMask.None;
                                        conf2.i = v.GetValueInt();
                                        // Example: the old word had Bit0 clear and the reply has
                                        // it set, so ConfigBit0 becomes checked and its label gets
                                        // BrushSet.
                                        if ((conf2.mask & ConfigMask.Bit0) == ConfigMask.Bit0)
                                        {
                                            ConfigBit0.IsChecked = true;
                                        }
                                        else
                                        {
                                            ConfigBit0.IsChecked = false;
                                        }
                                        if ((conf2.mask & ConfigMask.Bit0) == (conf1.mask & ConfigMask.Bit0))
                                        {
                                            ConfigBit0Label.Background = Brushe.getInstance().BrushTrans;
                                        }
                                        else
                                        {
                                            ConfigBit0Label.Background = Brushe.getInstance().BrushSet;
                                        }
                                        if ((conf2.mask & ConfigMask.Bit1) == ConfigMask.Bit1)
                                        {
                                            ConfigBit1.IsChecked = true;
                                        }
                                        else
                                        {
                                            ConfigBit1.IsChecked = false;
                                        }
                                        if ((conf2.mask & ConfigMask.Bit1) == (conf1.mask & ConfigMask.Bit1))
                                        {
                                            ConfigBit1Label.Background = Brushe.getInstance().BrushTrans;
                                        }
                                        else
                                        {
                                            ConfigBit1Label.Background = Brushe.getInstance().BrushSet;
                                        }
                                        // CorrConfig is updated last so it matches the word the
                                        // device reported.
                                        CorrConfig.i = v.GetValueInt();
                                    }
                                }
                            }));
                        }
                        catch { }
                    }, null);
                }
                catch { }
                return;
            }

            if (button == PasswordButton)
            {
                // The box is cleared and refocused on failure; CheckPwd has already sent the
                // reason as a string message.
                if (!CheckPwd(PasswordBox.Password))
                {
                    PasswordBox.Password = "";
                    PasswordBox.Focus();
                    return;
                }
                else
                {
                    PasswordBox.Background = Brushe.getInstance().BrushSet;
                }
                // CheckPwd has ensured exactly four ASCII digits, so the loop cannot run past the
                // array; "1234" becomes the bytes 49, 50, 51, 52.
                char[] pwd = PasswordBox.Password.ToCharArray();
                byte[] pwdByte = new byte[4];
                for (j = 0; j < 4; j++)
                {
                    pwdByte[j] = (byte)pwd[j];
                }
                // A new variable is created for each entry instead of reusing the field's earlier
                // value.
                TELRALORPassword = new DeviceVariables(100, pwdByte, 0);
                DeviceVariables.AddIntVar(lst, TELRALORPassword, 0);
                if (lst.Count == 0)
                {
                    return;
                }

                msgList = new FdtList<DtmRequestMessage>() { new SetVariablesRequestMessage(lst) };
                try
                {
                    ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(msgList, null, delegate (IAsyncResult asyncResult)
                    {
                        try
                        {
                            FdtList<DtmResponseMessage> result = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                            var msg = (SetVariablesResponseMessage)result.First();
                            Dispatcher.Invoke(new Action(() =>
                            {
                                // The highlight set above is cleared only when the reply lists
                                // variable 100, so a reply without it leaves the box highlighted.
                                foreach (DeviceVariables v in msg.Lst)
                                {
                                    if (v.Number == 100)
                                    {
                                        PasswordBox.Background = Brushe.getInstance().BrushBack;
                                    }
                                }
                            }));
                        }
                        catch { }
                    }, null);
                }
                catch { }

                return;
            }

            if (button == Password1Button)
            {
                // Only the first box is format-checked; the second must equal it, so it passes the
                // same rules.
                if (!CheckPwd(Password1Box.Password, Password2Box.Password))
                {
                    Password1Box.Password = "";
                    Password2Box.Password = "";
                    Password1Box.Focus();
                    return;
                }
                else
                {
                    Password1Box.Background = Brushe.getInstance().BrushSet;
                    Password2Box.Background = Brushe.getInstance().BrushSet;
                }
                char[] pwd = Password1Box.Password.ToCharArray();
                byte[] pwdByte = new byte[4];
                for (j = 0; j < 4; j++)
                {
                    pwdByte[j] = (byte)pwd[j];
                }
                // Variable 101 takes the new password; both boxes return to BrushBack once a reply
                // contains it.
                TELRALORPassword2 = new DeviceVariables(101, pwdByte, 0);
                DeviceVariables.AddIntVar(lst, TELRALORPassword2, 0);
                if (lst.Count == 0)
                {
                    return;
                }

                msgList = new FdtList<DtmRequestMessage>() { new SetVariablesRequestMessage(lst) };
                try
                {
                    ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(msgList, null, delegate (IAsyncResult asyncResult)
                    {
                        try
                        {
                            FdtList<DtmResponseMessage> result = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                            var msg = (SetVariablesResponseMessage)result.First();
                            Dispatcher.Invoke(new Action(() =>
                            {
                                foreach (DeviceVariables v in msg.Lst)
                                {
                                    if (v.Number == 101)
                                    {
                                        Password1Box.Background = Brushe.getInstance().BrushBack;
                                        Password2Box.Background = Brushe.getInstance().BrushBack;
                                    }
                                }
                            }));
                        }
                        catch { }
                    }, null);
                }
                catch { }

                return;
            }

            if (button == ResetButton)
            {
                msgList = new FdtList<DtmRequestMessage>() { new PerformDeviceResetRequestMessage() };
                try
                {
                    ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(msgList, null, delegate (IAsyncResult asyncResult)
                    {
                        try
                        {
                            FdtList<DtmResponseMessage> result = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                            // The cast only checks the reply type, and the UI action is empty, so
                            // a failed reset shows nothing.
                            var msg = (PerformDeviceResetResponseMessage)result.First();
                            Dispatcher.Invoke(new Action(() =>
                            {
                            }));
                        }
                        catch { }
                    }, null);
                }
                catch { }
                return;
            }

            // Maps the remaining buttons to coil values: for example ResetErrorsButton gives 16
            // and LoadSettingsButton gives 1, and any other sender leaves 0.
            i = 0;
            if (button == ResetZeroCountersButton)
            {
                i = 4;
            }
            else if (button == ResetFullCountersButton)
            {
                i = 8;
            }
            else if (button == ResetErrorsButton)
            {
                i = 16;
            }
            else if (button == SaveSettingsButton)
            {
                i = 2;
            }
            else if (button == LoadSettingsButton)
            {
                i = 1;
            }
            j = 0;
            // The chosen value goes into TELRALORCoils, while j = 0 is what AddIntVar receives.
            TELRALORCoils.Set(i);
            DeviceVariables.AddIntVar(lst, TELRALORCoils, j);     // Для выставления бита нужно отправить ноль
            if (lst.Count == 0)
            {
                return;
            }

            msgList = new FdtList<DtmRequestMessage>() { new SetVariablesRequestMessage(lst) };
            try
            {
                ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(msgList, null, delegate (IAsyncResult asyncResult)
                {
                    try
                    {
                        FdtList<DtmResponseMessage> result = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                        var msg = (SetVariablesResponseMessage)result.First();
                        Dispatcher.Invoke(new Action(() =>
                        {
                            // The reply is read but nothing in the UI changes for these commands.
                            foreach (DeviceVariables v in msg.Lst)
                            {
                            }
                        }));
                    }
                    catch { }
                }, null);
            }
            catch { }
        }

        /// <summary>
        /// Обработка флажков битов конфигурации
        /// </summary>
        /// <param name="sender"></param>
        private void ColorCheckBox(object sender)
        {
            // Returns early until the device has answered for variable 106; the checkboxes also
            // start disabled for the same reason.
            if (TELRALORCorrConfig == null)
            {
                return;
            }

            CheckBox chk = (CheckBox)sender;
            // All fields are zeroed so both structs are fully assigned before being passed by
            // value.
            BitsConfig mask1 = new BitsConfig();
            mask1.mask = ConfigMask.None;
            mask1.byte1 = 0;
            mask1.byte2 = 0;
            mask1.byte3 = 0;
            mask1.byte4 = 0;
            mask1.i = 0;
            mask1.f = 0;
            Label lbl = null;
            BitsConfig mask2 = new BitsConfig();
            mask2.mask = ConfigMask.None;
            mask2.byte1 = 0;
            mask2.byte2 = 0;
            mask2.byte3 = 0;
            mask2.byte4 = 0;
            mask2.i = 0;
            mask2.f = 0;
            mask2.mask = ConfigMask.None;
            if (chk == ConfigBit0)
            {
                mask2.mask = ConfigMask.Bit0;
                lbl = ConfigBit0Label;
                // CorrConfig is passed by value, so the helper gets a copy, while chk,
                // TELRALORCorrConfig and lbl go by reference and may be replaced by it.
                mask1 = CorrConfig;
            }
            if (chk == ConfigBit1)
            {
                mask2.mask = ConfigMask.Bit1;
                lbl = ConfigBit1Label;
                mask1 = CorrConfig;
            }
            // mask2 carries only the bit of the checkbox that fired, either Bit0 or Bit1.
            DeviceVariables.ColorCheckBox(ref chk, ref TELRALORCorrConfig, ref lbl, mask1, mask2);
        }

        /// <summary>
        /// Проверка, парсинг и подсветка поля токовой петли 
        /// </summary>
        /// <param name="sender"></param>
        private void ColorTextBox(object sender)
        {
            TextBox tb = (TextBox)sender;
            float num;
            // FixedCurrent is given as the fallback for GetParam, and true gives BrushSet to mark
            // a changed entry.
            if (DeviceVariables.GetParam(tb.Text, FixedCurrent, out num, false))
            {
                tb.Background = Brushe.getInstance().BrushSet;
            }
            else
            {
                tb.Background = Brushe.getInstance().BrushBack;
            }
            // The box is always rewritten in three-decimal form, with the current culture's
            // separator, so "4" becomes "4.000".
            tb.Text = num.ToString("0.000");
            // Set whether or not GetParam succeeded; this is the value SetFixedCurrentButton will
            // send.
            FixedCurrentToSet = num;
        }

        /// <summary>
        /// Проверка пароля
        /// </summary>
        /// <param name="pwd"></param>
        /// <param name="pwd2"></param>
        private bool CheckPwd(string pwd, string pwd2 = null)
        {
            // Each failed check starts a SendStringRequestMessage with the reason and returns
            // false at once, without waiting for the reply.
            if (pwd.Length != 4)
            {
                FdtList<DtmRequestMessage> msgList = new FdtList<DtmRequestMessage>() { new SendStringRequestMessage("Пароль должен содержать 4 символа") };
                try
                {
                    ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(msgList, null, delegate (IAsyncResult asyncResult)
                    {
                        try
                        {
                            FdtList<DtmResponseMessage> result = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                            var msg = (SendStringResponseMessage)result.First();
                            Dispatcher.Invoke(new Action(() =>
                            {
                            }));
                        }
                        catch { }
                    }, null);
                }
                catch { }
                return false;
            }
            // Only '0' to '9' pass, so "12a4" fails here after passing the length check.
            char[] pwdc = pwd.ToCharArray();
            for (int i = 0; i < pwdc.Length; i++)
            {
                if (pwdc[i] < '0' || pwdc[i] > '9')
                {
                    FdtList<DtmRequestMessage> msgList = new FdtList<DtmRequestMessage>() { new SendStringRequestMessage("Пароль должен содержать только цифры") };
                    try
                    {
                        ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(msgList, null, delegate (IAsyncResult asyncResult)
                        {
                            try
                            {
                                FdtList<DtmResponseMessage> result = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                                var msg = (SendStringResponseMessage)result.First();
                                Dispatcher.Invoke(new Action(() =>
                                {
                                }));
                            }
                            catch { }
                        }, null);
                    }
                    catch { }
                    return false;
                }
            }
            // With no second value the format checks are enough, which is the single-password
            // path.
            if (pwd2 == null)
            {
                return true;
            }
            // Ordinal string equality: "1234" and "1243" fall through to the mismatch message
            // below.
            if (pwd == pwd2)
            {
                return true;
            }
            FdtList<DtmRequestMessage> msgList2 = new FdtList<DtmRequestMessage>() { new SendStringRequestMessage("Пароли не совпадают") };
            try
            {
                ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(msgList2, null, delegate (IAsyncResult asyncResult)
                {
                    try
                    {
                        FdtList<DtmResponseMessage> result = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                        var msg = (SendStringResponseMessage)result.First();
                        Dispatcher.Invoke(new Action(() =>
                        {
                        }));
                    }
                    catch { }
                }, null);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Заполнение вкладок при получении фокуса
        /// </summary>
        /// <param name="sender"></param>
        private void Got_Focus(object sender)
        {
            // The sender is remembered so TextBox_KeyDown can move focus back to whichever tab is
            // current.
            TabItem tBox = (TabItem)sender;
            CurrentTab = tBox;
            if (tBox == TabActions)
            {
                TabPasswordsLoaded = false;
                TabSelfTestLoaded = false;
                if (TabActionsLoaded)
                {
                    return;
                }
                TabActionsLoaded = true;
                return;
            }
            if (tBox == TabPasswords)
            {
                TabActionsLoaded = false;
                TabSelfTestLoaded = false;
                if (TabPasswordsLoaded)
                {
                    return;
                }
                // Moves focus inside the tab; the GotFocus that bubbles up from that move finds
                // the flag set and returns early.
                Password1Button.Focus();
                TabPasswordsLoaded = true;
                return;
            }
            if (tBox == TabSelfTest)
            {
                TabActionsLoaded = false;
                TabPasswordsLoaded = false;
                if (TabSelfTestLoaded)
                {
                    return;
                }
                // Entering the Test tab requests variable 106, which SendRequest's reply turns
                // into the checkbox states.
                List<byte> lst = new List<byte>();
                lst.Add(106); // ! Запрос конфигурации
                // The flag becomes true once the request has started, not when the reply comes, so
                // a lost reply is not retried until the tab is left and entered again.
                if (SendRequest(lst))
                {
                    TabSelfTestLoaded = true;
                }
                // Runs on every fresh entry even if the request failed, replacing any unsent edit
                // with the last confirmed current, such as "0.000" at start.
                FixedCurrentBox.Text = FixedCurrent.ToString("0.000");
                FixedCurrentToSet = FixedCurrent;
            }
        }

        /// <summary>
        /// Отправка запросов
        /// </summary>
        /// <param name="lst"></param>
        private bool SendRequest(List<byte> lst)
        {
            // The message is built before the empty check, and an empty list returns true without
            // sending anything.
            FdtList<DtmRequestMessage> msgList = new FdtList<DtmRequestMessage>() { new GetVariablesRequestMessage(lst) };
            if (lst.Count == 0)
            {
                return true;
            }
            try
            {
                ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(msgList, null, delegate (IAsyncResult asyncResult)
                {
                    try
                    {
                        // Reply handling mirrors the configuration-write callback, but without
                        // comparing against an earlier value.
                        FdtList<DtmResponseMessage> result = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                        var msg = (GetVariablesResponseMessage)result.First();
                        Dispatcher.Invoke(new Action(() =>
                        {
                            foreach (DeviceVariables v in msg.Lst)
                            {
                                if (v.Number == 106)
                                {
                                    // Stored before IsChecked changes so that ColorCheckBox, fired
                                    // by those changes, already sees the new configuration.
                                    TELRALORCorrConfig = v;
                                    CorrConfig.i = v.GetValueInt();
                                    // Example: a word with only Bit1 set leaves ConfigBit0
                                    // unchecked and checks ConfigBit1.
                                    if ((CorrConfig.mask & ConfigMask.Bit0) == ConfigMask.Bit0)
                                    {
                                        ConfigBit0.IsChecked = true;
                                    }
                                    else
                                    {
                                        ConfigBit0.IsChecked = false;
                                    }
                                    if ((CorrConfig.mask & ConfigMask.Bit1) == ConfigMask.Bit1)
                                    {
                                        ConfigBit1.IsChecked = true;
                                    }
                                    else
                                    {
                                        ConfigBit1.IsChecked = false;
                                    }
                                    // The checkboxes become usable only after a reply with
                                    // variable 106, so clicks cannot reach ColorCheckBox before
                                    // TELRALORCorrConfig exists.
                                    ConfigBit0.IsEnabled = true;
                                    ConfigBit1.IsEnabled = true;
                                }
                            }
                        }));
                    }
                    catch { }
                }, null);
                // True means only that the send has started; errors in the reply are dropped in
                // the callback's catch.
                return true;
            }
            catch
            {
            }
            // Reached only when starting the send throws, for example when _Function is not a
            // GuiFunction.
            return false;
        }
    }
}
