/*
 * Shows and edits eight settings of a field device through the framework's UI messaging. On init,
 * RenewValues asks for the variables by number, and the asynchronous reply to SendRequest fills
 * the cached device variables and numeric fields, then fills and enables the boxes on the UI
 * thread. Text and combo box handlers write each edit into the cached variable and highlight the
 * box when the edit differs from the last value read. Set sends the variables in one
 * SetVariablesRequestMessage, and its reply refreshes the caches and the highlighting; Renew reads
 * everything again. WpfConfigurationFunction is the framework entry point that creates this
 * control.
 */
using Altatec.Comm.Dtm.UserInterface;
using Altatec.Device.Dtm.Other;
using Altatec.Device.Dtm.UserInterface.Messages;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.Functions;
using Fdt.ProtocolAdapter.Base;
using Fdt;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Encoding = System.Text.Encoding;

namespace Altatec.Device.Dtm.UserInterface.Forms
{
    /// <summary>
    /// Interaction logic for WpfConfiguration.xaml
    /// </summary>
    public partial class WpfConfigurationControl : UserControl, IDtmFunctionControl
    {
        /// <summary>
        /// Must be a GuiFunction, because SendRequest and PressButton cast it to reach
        /// DtmUiMessaging; before SetFunction assigns it, those casts fail on null.
        /// </summary>
        IUserInterfaceFunction _Function;
        /// <summary>
        /// Device variables as last returned by a read or write reply. Edit handlers call Set on
        /// them, and PressButton sends them. Null means the value has not been read yet.
        /// </summary>
        DeviceVariables TELRALORCounterWritePeriod;
        DeviceVariables TELRALORNumPoints;
        DeviceVariables TELRALORFreqLimit;
        DeviceVariables TELRALORFreqCalcLevel;
        DeviceVariables TELRALORDiameter;
        DeviceVariables TELRALORMeasuringArea;
        DeviceVariables TELRALORMinPasportFlow;
        DeviceVariables TELRALORMaxPasportFlow;

        /// <summary>
        /// Values as last read back from the device. Edit handlers compare against them and do not
        /// change them; only read and write replies assign them.
        /// </summary>
        float CounterWritePeriod;
        int NumPoints;
        int FreqLimit;
        float FreqCalcLevel;
        int Diameter;
        int MeasuringArea;
        float MinPasportFlow;
        float MaxPasportFlow;

        /// <summary>
        /// Runs an action on the control's dispatcher, blocking until it finishes when
        /// synchronously is true and queuing it otherwise.
        /// </summary>
        public void DispatchCall(Action action, bool synchronously = false)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            // The wrapper swallows every exception from the action, so a failing action is
            // silently dropped instead of reaching the dispatcher.
            Action func = () =>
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
                Dispatcher.Invoke(DispatcherPriority.Normal, func);
            else Dispatcher.BeginInvoke(DispatcherPriority.Normal, func);
        }


        /// <summary>
        /// Сетап конструктора
        /// </summary>
        public WpfConfigurationControl()
        {
            // The named boxes exist only after InitializeComponent. Until a read reply arrives,
            // the null variables below make ColorComboBox ignore selection changes.
            InitializeComponent();

            TELRALORCounterWritePeriod = null;
            TELRALORNumPoints = null;
            TELRALORFreqLimit = null;
            TELRALORFreqCalcLevel = null;
            TELRALORDiameter = null;
            TELRALORMeasuringArea = null;
            TELRALORMinPasportFlow = null;
            TELRALORMaxPasportFlow = null;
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

        /// <summary>
        /// Loads device values as soon as the framework initialises the function, which fills the
        /// boxes that the XAML starts out disabled.
        /// </summary>
        public void OnDtmFunctionInit()
        {
            Got_Focus();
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

        /// <summary>
        /// Stores the framework function that later calls use to send messages; it must come before
        /// any read or write.
        /// </summary>
        public void SetFunction(IUserInterfaceFunction function)
        {
            _Function = function;
        }

        /// <summary>
        /// Renew and Set share this handler; PressButton tells them apart by the sender.
        /// </summary>
        private void SetButton_Click(object sender, RoutedEventArgs e)
        {
            PressButton(sender);
        }

        /// <summary>
        /// Moving focus to the Set button raises LostFocus on the text box, so pressing Return
        /// commits and highlights the edit before Set is clicked.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                SetValuesButton.Focus();
        }

        /// <summary>
        /// Called when a text box loses focus, which is the only moment its typed text is parsed
        /// and stored.
        /// </summary>
        private void TexBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ColorTextBox(sender);
        }

        /// <summary>
        /// Also fires when a read reply sets SelectedIndex, not only on user selection.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ColorComboBox(sender);
        }

        /// <summary>
        /// При захвате фокуса окном
        /// </summary>
        private void Got_Focus()
        {
            RenewValues();
        }

        /// <summary>
        /// Перезапрос переменных
        /// </summary>
        private void RenewValues()
        { 
            // The numbers asked for here must match the case labels in SendRequest's reply
            // handler, or returned values are ignored.
            List<byte> lst = new List<byte>();
            lst.Add((byte)  (33));      // CounterWritePeriod
            lst.Add((byte) (102));      // NpPoints
            lst.Add((byte) (103));      // FreqLimit
            lst.Add((byte)  (22));      // FreqCalcLevel
            lst.Add((byte) (105));      // Diameter	
            lst.Add((byte) (104));      // MeasuringArea
            lst.Add((byte)  (18));      // MinPasportFlow
            lst.Add((byte)  (19));      // MaxPasportFlow
            
            // The bool result is ignored, so a failed send leaves the boxes as they were.
            SendRequest(lst);
        }

        /// <summary>
        /// Выполнение запроса для получения данных - oбщая функция
        /// </summary>
        /// <param name="lst"></param>
        /// <returns></returns>
        private bool SendRequest(List<byte> lst)
        {
            // The request carries a single GetVariablesRequestMessage, so the reply handler reads
            // only the first response.
            FdtList<DtmRequestMessage> arguments = new FdtList<DtmRequestMessage>()
                {
                    new GetVariablesRequestMessage(lst)
                };
            // An empty list sends nothing and counts as success.
            if (lst.Count == 0) return true;

            // Returns false only if starting the send throws. Any failure inside the callback is
            // swallowed, so the boxes simply stay unchanged or disabled.
            try
            {
                ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(arguments, null,
                    asyncResult =>
                    {
                        try
                        {
                            // EndSendMessages completes the asynchronous send started above and
                            // gives the response list for this request.
                            FdtList<DtmResponseMessage> responseMessages = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                            GetVariablesResponseMessage msg = (GetVariablesResponseMessage)responseMessages.First();
                            // WPF controls may only be touched on their owning thread, so all
                            // field and box updates go through Dispatcher.Invoke.
                            Dispatcher.Invoke(new Action(() =>
                            {
                                foreach (DeviceVariables var in msg.Lst)
                                {
                                    switch (var.Number)
                                    {
                                        case 33:
                                            TELRALORCounterWritePeriod = var;
                                            CounterWritePeriod = var.GetValueFloat();
                                            // The cast applies before the division, so the
                                            // division is integer division: a device value of 150
                                            // shows as 2 and 3599.9 shows as 59.
                                            CounterWritePeriodBox.Text = ((int)CounterWritePeriod / 60).ToString();
                                            CounterWritePeriodBox.IsEnabled = true;
                                            CounterWritePeriodBox.Background = Brushe.getInstance().BrushBack;
                                            break;
                                        case 102:
                                            // The variable and field are set before SelectedIndex
                                            // because changing the index raises ColorComboBox.
                                            // With both already current, the handler sees no
                                            // difference, keeps the plain brush and sets the same
                                            // value back.
                                            TELRALORNumPoints = var; 
                                            NumPoints = var.GetValueInt();
                                            NumPointsBox.SelectedIndex = NumPoints;
                                            NumPointsBox.IsEnabled = true;
                                            NumPointsBox.Background = Brushe.getInstance().BrushBack;
                                            break;
                                        case 103:
                                            TELRALORFreqLimit = var;
                                            FreqLimit = var.GetValueInt();
                                            FreqLimitBox.SelectedIndex = FreqLimit;
                                            FreqLimitBox.IsEnabled = true;
                                            FreqLimitBox.Background = Brushe.getInstance().BrushBack;
                                            break;
                                        case 22:
                                            TELRALORFreqCalcLevel = var;
                                            FreqCalcLevel = var.GetValueFloat();
                                            // Float values are shown with three decimals, e.g. 1.5
                                            // becomes "1.500".
                                            FreqCalcLevelBox.Text = (FreqCalcLevel).ToString("0.000");
                                            FreqCalcLevelBox.IsEnabled = true;
                                            FreqCalcLevelBox.Background = Brushe.getInstance().BrushBack;
                                            break;
                                        case 105:
                                            TELRALORDiameter = var;
                                            Diameter = var.GetValueInt();
                                            // This maps the device value to a list index, e.g. 65
                                            // gives index 5. Unlike the other boxes, no brush is
                                            // set here; the SelectionChanged handler colours the
                                            // box when the index actually changes.
                                            DiameterBox.SelectedIndex = GetDiameterSelection(Diameter);
                                            DiameterBox.IsEnabled = true;
                                            break;
                                        case 104:
                                            TELRALORMeasuringArea = var;
                                            MeasuringArea = var.GetValueInt();
                                            // Any positive device value selects index 1; zero or a
                                            // negative value selects index 0.
                                            MeasuringAreaBox.SelectedIndex = MeasuringArea > 0 ? 1 : 0;
                                            MeasuringAreaBox.IsEnabled = true;
                                            break;
                                        case 18:
                                            TELRALORMinPasportFlow = var;
                                            MinPasportFlow = var.GetValueFloat();
                                            MinPasportFlowBox.Text = MinPasportFlow.ToString("0.000");
                                            MinPasportFlowBox.IsEnabled = true;
                                            MinPasportFlowBox.Background = Brushe.getInstance().BrushBack;
                                            break;
                                        case 19:
                                            TELRALORMaxPasportFlow = var;
                                            MaxPasportFlow = var.GetValueFloat();
                                            MaxPasportFlowBox.Text = MaxPasportFlow.ToString("0.000");
                                            MaxPasportFlowBox.IsEnabled = true;
                                            MaxPasportFlowBox.Background = Brushe.getInstance().BrushBack;
                                            break;
                                        case 20:
                                            break;
                                        case 21:
                                            break;
                                    }
                                }
                            }));
                        }
                        catch
                        {
                        }
                    },null);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses the edited text box into its device variable and colours it. The counter write
        /// period is handled here; the three float boxes go to DeviceVariables.ColorTextBox.
        /// </summary>
        private void ColorTextBox(object sender)
        {
            TextBox box = (TextBox)sender;
            float oldVar = 0;
            DeviceVariables Dvar = null;
            // This box shows the device value divided by 60, so both the old value and the value
            // written back are scaled by 60.
            if (sender == CounterWritePeriodBox)
            {
                oldVar = CounterWritePeriod; Dvar = TELRALORCounterWritePeriod;

                int t;
                // The bool returned by GetParamInt picks the highlight brush. The out value t is
                // then used either way.
                if (DeviceVariables.GetParamInt(box.Text, oldVar / 60, out t))
                    box.Background = Brushe.getInstance().BrushSet;
                else
                    box.Background = Brushe.getInstance().BrushBack;
                // The box is rewritten with the integer that will be sent, e.g. a device value of
                // 3600 shows as 60, and typing 90 stores 5400.
                box.Text = t.ToString();
                Dvar.Set((float)(t * 60));
                return;
            }
            else if (sender == MinPasportFlowBox)
            { oldVar = MinPasportFlow; Dvar = TELRALORMinPasportFlow; }
            else if (sender == FreqCalcLevelBox)
            { oldVar = FreqCalcLevel; Dvar = TELRALORFreqCalcLevel; }
            else if (sender == MaxPasportFlowBox)
            { oldVar = MaxPasportFlow; Dvar = TELRALORMaxPasportFlow; }

            // DeviceVariables.ColorTextBox gets the box and the variable by ref, together with the
            // last value read.
            DeviceVariables.ColorTextBox(ref box,oldVar, ref Dvar);
        }

        /// <summary>
        /// Stores a combo box selection into its device variable and colours the box by comparing
        /// the index with the index of the last value read.
        /// </summary>
        private void ColorComboBox(object sender)
        {
            ComboBox box = (ComboBox)sender;
            // If the sender matches none of the boxes below, oldVar stays equal to the index and
            // the box gets the plain brush.
            int fl = box.SelectedIndex;
            int oldVar = fl;

            if (sender == NumPointsBox)
            {
                // Ignores selection changes until this variable has been read.
                if (TELRALORNumPoints == null) return;
                oldVar = NumPoints;
                TELRALORNumPoints.Set(fl);
            }
            else if (sender == FreqLimitBox)
            {
                if (TELRALORFreqLimit == null) return;
                oldVar = FreqLimit;
                TELRALORFreqLimit.Set(fl);
            }
            else if (sender == DiameterBox)
            {
                if (TELRALORDiameter == null) return;
                // Both sides are compared as list indices: a stored diameter of 80 gives index 6,
                // and picking index 7 stores 100 and highlights the box.
                oldVar = GetDiameterSelection(Diameter);
                // With no selection, the index is -1 and SetDiameterSelection returns 0.
                TELRALORDiameter.Set(fl != oldVar ? SetDiameterSelection(fl) : Diameter);
            }
            else if (sender == MeasuringAreaBox)
            {
                if (TELRALORMeasuringArea == null) return;
                // The old index is 1 for any positive stored value, matching how SendRequest chose
                // the selection.
                oldVar = MeasuringArea > 0 ? 1 : 0;
                // A changed index writes 6 for index 1 and 0 otherwise; the old index keeps the
                // value last read, so a device value such as 3 is written back as 3.
                TELRALORMeasuringArea.Set(fl != oldVar ? (fl == 1 ? 6 : 0) : MeasuringArea);
            }

            // The highlight compares only indices, so choosing a different item and then back to
            // the original clears the highlight again.
            if (oldVar != fl)
                box.Background =  Brushe.getInstance().BrushSet;
            else box.Background = Brushe.getInstance().BrushBack;
        }

        /// <summary>
        /// Renew reads all values again. Set sends every read variable in one request and updates
        /// the boxes from the device's reply.
        /// </summary>
        private void PressButton(object sender)
        {
            List<DeviceVariables> lst = new List<DeviceVariables>();
            Button btn = (Button)sender;
            // Renew does not clear highlights itself; the read reply resets the text boxes to the
            // plain brush, and the combo boxes are reset through their selection handler.
            if (btn == RenewValuesButton)
            {
                RenewValues();
                return;
            }
            else if (btn != SetValuesButton) return;

            // Each call gets the device variable, which carries any value set by the edit
            // handlers, together with the field holding the last value read back from the device.
            DeviceVariables.AddFloatVar(lst, TELRALORCounterWritePeriod, CounterWritePeriod);
            DeviceVariables.AddIntVar(lst, TELRALORNumPoints, NumPoints);
            DeviceVariables.AddIntVar(lst, TELRALORFreqLimit, FreqLimit);
            DeviceVariables.AddFloatVar(lst, TELRALORFreqCalcLevel, FreqCalcLevel);
            DeviceVariables.AddIntVar(lst, TELRALORDiameter, Diameter);
            DeviceVariables.AddIntVar(lst, TELRALORMeasuringArea, MeasuringArea);
            DeviceVariables.AddFloatVar(lst, TELRALORMinPasportFlow, MinPasportFlow);
            DeviceVariables.AddFloatVar(lst, TELRALORMaxPasportFlow, MaxPasportFlow);


            // Nothing is sent when the helpers added no variables, for example before the first
            // read reply.
            if (lst.Count == 0) return;

                // Unlike SendRequest, a failure to start this send is swallowed with no result.
                FdtList<DtmRequestMessage> arguments = new FdtList<DtmRequestMessage>()
                {
                    new SetVariablesRequestMessage(lst)
                };

                try
                {
                    ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(arguments, null,
                        asyncResult =>
                        {
                            try
                            {
                                FdtList<DtmResponseMessage> responseMessages = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                                // The reply's list holds the variables as the device now reports
                                // them; the numbers match RenewValues.
                                SetVariablesResponseMessage msg = (SetVariablesResponseMessage)responseMessages.First();
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    foreach (DeviceVariables var in msg.Lst)
                                    {
                                        switch (var.Number)
                                        {
                                            case 33:
                                                // CheckColor must run before the cached variable is
                                                // replaced, because it needs the value held by the
                                                // variable kept before this reply.
                                                var.CheckColor(CounterWritePeriodBox, TELRALORCounterWritePeriod.GetValueFloat());
                                                TELRALORCounterWritePeriod = var;
                                                CounterWritePeriod = var.GetValueFloat();
                                                // Here the division happens in float before
                                                // truncation; for non-negative values this gives the
                                                // same result as SendRequest, e.g. 5400 shows as 90.
                                                CounterWritePeriodBox.Text = ((int)(var.GetValueFloat() / 60)).ToString();
                                                break;
                                            case 102:
                                                var.CheckColor(NumPointsBox, TELRALORNumPoints.GetValueInt());
                                                TELRALORNumPoints = var;
                                                NumPoints = var.GetValueInt();    
                                                break;
                                            case 103:
                                                var.CheckColor(FreqLimitBox, TELRALORFreqLimit.GetValueInt());
                                                TELRALORFreqLimit = var;
                                                FreqLimit = var.GetValueInt();
                                                break;
                                            case 22:
                                                var.CheckColor(FreqCalcLevelBox, TELRALORFreqCalcLevel.GetValueFloat());
                                                TELRALORFreqCalcLevel = var;
                                                FreqCalcLevel = var.GetValueFloat();
                                                break;
                                            case 105:
                                                // Combo boxes also pass the list index of the
                                                // previous value, e.g. a previous diameter of 125
                                                // passes index 8.
                                                var.CheckColor(DiameterBox, TELRALORDiameter.GetValueInt(), GetDiameterSelection(TELRALORDiameter.GetValueInt()));
                                                TELRALORDiameter = var;
                                                Diameter = var.GetValueInt();
                                                break;
                                            case 104:
                                                var.CheckColor(MeasuringAreaBox, TELRALORMeasuringArea.GetValueInt(), TELRALORMeasuringArea.GetValueInt() > 0 ? 1 : 0);
                                                TELRALORMeasuringArea = var;
                                                MeasuringArea = var.GetValueInt();
                                                break;
                                            case 18:
                                                var.CheckColor(MinPasportFlowBox, TELRALORMinPasportFlow.GetValueFloat());
                                                TELRALORMinPasportFlow = var;
                                                MinPasportFlow = var.GetValueFloat();
                                                break;
                                            case 19:
                                                var.CheckColor(MaxPasportFlowBox, TELRALORMaxPasportFlow.GetValueFloat());
                                                TELRALORMaxPasportFlow = var;
                                                MaxPasportFlow = var.GetValueFloat();
                                                break;
                                            case 20:
                                                break;
                                            case 21:
                                                break;
                                        }
                                    }
                                }));
                            }
                            catch
                            {
                            }
                        }, null);
                }
                catch
                {
                }           
        }
        /// <summary>
        /// Maps a diameter to its position in DiameterBox's fixed list, e.g. 200 gives 10. Any
        /// value not in the list gives 0, the same index as 15. The order must match the XAML
        /// items.
        /// </summary>
        private int GetDiameterSelection(int diameter)
        {
            switch (diameter)
            {
                case 15:
                    return 0;
                case 25:
                    return 1;
                case 32:
                    return 2;
                case 40:
                    return 3;
                case 50:
                    return 4;
                case 65:
                    return 5;
                case 80:
                    return 6;
                case 100:
                    return 7;
                case 125:
                    return 8;
                case 150:
                    return 9;
                case 200:
                    return 10;
                case 250:
                    return 11;
                case 300:
                    return 12;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Inverse of GetDiameterSelection: index 10 gives 200. An index outside 0 to 12, including
        /// -1 for no selection, gives 0.
        /// </summary>
        private int SetDiameterSelection(int diameter)
        {
            switch (diameter)
            {
                case 0:
                    return 15;
                case 1:
                    return 25;
                case 2:
                    return 32;
                case 3:
                    return 40;
                case 4:
                    return 50;
                case 5:
                    return 65;
                case 6:
                    return 80;
                case 7:
                    return 100;
                case 8:
                    return 125;
                case 9:
                    return 150;
                case 10:
                    return 200;
                case 11:
                    return 250;
                case 12:
                    return 300; 
                default:
                    return 0;
            }
        }
    }
    
    
    /// <summary>
    /// Registers this function with the framework under the identifier given in the attribute,
    /// marked as a WPF control type.
    /// </summary>
    [DtmUserInterfaceFunction((int)Functions.Configuration)]
    [DtmUserInterfaceFunctionControl(Fdt.Deployment.UiControlType.Wpf)]
    public class WpfConfigurationFunction : GuiFunction
    {
        /// <summary>
        /// Returns a fresh control; its SetFunction must receive this GuiFunction before any read
        /// or write.
        /// </summary>
        protected override IDtmFunctionControl CreateControl()
        {
            return new WpfConfigurationControl();
        }
    }
}
