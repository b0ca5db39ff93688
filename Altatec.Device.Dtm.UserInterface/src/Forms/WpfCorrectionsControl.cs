/*
 * Shows a three-tab WPF panel that reads numbered device variables into text boxes and check boxes
 * and writes them back. Opening a tab (the first tab at initialisation) calls a Renew method,
 * which builds a list of variable numbers and passes it to SendRequest. The asynchronous reply is
 * marshalled to the UI thread, where a switch on each variable's number stores the returned
 * DeviceVariables object, caches its value in a float field and fills the matching box. A Set
 * button packs those cached objects and floats into one SetVariablesRequestMessage; its reply goes
 * through a parallel switch that compares old and new values to colour each box. Leaving a box or
 * toggling a flag calls ColorTextBox or ColorCheckBox with that control's cached value and object,
 * while per-tab loaded flags keep automatic loading to once per tab.
 */
using Altatec.Comm.Dtm.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.Functions;
using Altatec.Device.Dtm.Other;
using Altatec.Device.Dtm.UserInterface.Messages;

namespace Altatec.Device.Dtm.UserInterface.Forms {
    public partial class WpfCorrectionsControl : System.Windows.Controls.UserControl, IDtmFunctionControl {
        #region Variables

        /// <summary>
        /// Host function stored by SetFunction; SendRequest and PressButton cast it to GuiFunction
        /// to reach DtmUiMessaging, so it must be set before any tab loads or any button is
        /// pressed. If it is null or of another type, the cast throws inside a try block and the
        /// request is dropped without a message.
        /// </summary>
        private IUserInterfaceFunction _Function;

        #region Request Flags
        /// <summary>
        /// Set once RenewMain's request has been started; Got_Focus skips reloading the main tab
        /// while it is true. SendRequest returns true as soon as the send begins, before the reply,
        /// so the flag is set before the reply and cleared again if the reply fails to be applied.
        /// </summary>
        private bool MainCorrLoaded;
        /// <summary>
        /// Same rule as MainCorrLoaded for the liquid tab; only RenewLiq sets it and only a failed
        /// read reply clears it, so otherwise only the Renew button reloads the tab afterwards.
        /// </summary>
        private bool LiqCorrLoaded;
        /// <summary>
        /// Same rule for the gas tab, set only by RenewGaz.
        /// </summary>
        private bool GazCorrLoaded;
        #endregion

        #region CurrentTab
        /// <summary>
        /// Tab that last went through Got_Focus; TextBox_KeyDown moves focus here on Enter so the
        /// edited box loses focus and gets coloured. It stays null until the first Got_Focus, which
        /// OnDtmFunctionInit triggers for the main tab.
        /// </summary>
        private TabItem CurrentTab;
        #endregion

        #region TELRALOR variables
        /************** Main tab **************/
        private DeviceVariables HARTKFactor;
        /// <summary>
        /// The TELRALOR fields of this group hold the DeviceVariables objects last returned for
        /// variables 23, 24, 110, 30, 31 and 32, matched by number in the switches of SendRequest
        /// and PressButton. They are null until the first read reply; the write reply reads the old
        /// object before replacing it so the box colour can compare old and new.
        /// </summary>
        private DeviceVariables HARTKFactorCoef;
        private DeviceVariables HARTKDown;
        private DeviceVariables TELRALORBaseTemperature;
        private DeviceVariables TELRALORAreaTemperature;
        private DeviceVariables TELRALORTemperatureCoef;
        /// <summary>
        /// Holds variable 106, the flag word read with GetValueInt; ColorCheckBox returns early
        /// while this is null, so toggling a flag before the first read has no effect.
        /// </summary>
        private DeviceVariables TELRALORCorrConfig;
        #endregion

        #region MyVariables
        /**************TELRALOR MainCorr **************/
        private float KFactor;
        /// <summary>
        /// Float caches of the main group, written only by the reply handlers through
        /// GetValueFloat; the Set button sends these values, and ColorTextBox passes them as the
        /// reference value for each box.
        /// </summary>
        private float KFactorCoef;
        private float KDown;
        private float BaseTemperature;
        private float AreaTemperature;
        private float TemperatureCoef;
        /// <summary>
        /// Flag word of variable 106: the code writes the raw integer through i and tests flags
        /// through mask, where Bit5, Bit6 and Bit7 drive Corr5, Corr6 and Corr7. The constructor
        /// zeroes it through i without constructing a new value.
        /// </summary>
        private BitsConfig CorrConfig;
        #endregion

        #region TELRALOR variables Liquid Corr
        /// <summary>
        /// Liquid table objects: point n's flow comes back as variable 56 + 2(n−1) and its
        /// coefficient as the next odd number, so point 3 uses 60 and 61 and point 10 uses 74 and
        /// 75. TELRALORMaxFlowLiq is variable 25.
        /// </summary>
        private DeviceVariables TELRALORTableLiqFlowP1;
        private DeviceVariables TELRALORTableLiqCoefP1;
        private DeviceVariables TELRALORTableLiqFlowP2;
        private DeviceVariables TELRALORTableLiqCoefP2;
        private DeviceVariables TELRALORTableLiqFlowP3;
        private DeviceVariables TELRALORTableLiqCoefP3;
        private DeviceVariables TELRALORTableLiqFlowP4;
        private DeviceVariables TELRALORTableLiqCoefP4;
        private DeviceVariables TELRALORTableLiqFlowP5;
        private DeviceVariables TELRALORTableLiqCoefP5;
        private DeviceVariables TELRALORTableLiqFlowP6;
        private DeviceVariables TELRALORTableLiqCoefP6;
        private DeviceVariables TELRALORTableLiqFlowP7;
        private DeviceVariables TELRALORTableLiqCoefP7;
        private DeviceVariables TELRALORTableLiqFlowP8;
        private DeviceVariables TELRALORTableLiqCoefP8;
        private DeviceVariables TELRALORTableLiqFlowP9;
        private DeviceVariables TELRALORTableLiqCoefP9;
        private DeviceVariables TELRALORTableLiqFlowP10;
        private DeviceVariables TELRALORTableLiqCoefP10;
        private DeviceVariables TELRALORMaxFlowLiq;
        #endregion

        #region MyVariables
        /**************TELRALOR Variables Liquid Corr **************/
        private float TableLiqFlowP1;
        /// <summary>
        /// Float caches of the liquid table, filled from the same replies; PressButton sends all
        /// ten flows, then all ten coefficients, then MaxFlowLiq.
        /// </summary>
        private float TableLiqCoefP1;
        private float TableLiqFlowP2;
        private float TableLiqCoefP2;
        private float TableLiqFlowP3;
        private float TableLiqCoefP3;
        private float TableLiqFlowP4;
        private float TableLiqCoefP4;
        private float TableLiqFlowP5;
        private float TableLiqCoefP5;
        private float TableLiqFlowP6;
        private float TableLiqCoefP6;
        private float TableLiqFlowP7;
        private float TableLiqCoefP7;
        private float TableLiqFlowP8;
        private float TableLiqCoefP8;
        private float TableLiqFlowP9;
        private float TableLiqCoefP9;
        private float TableLiqFlowP10;
        private float TableLiqCoefP10;
        private float MaxFlowLiq;
        #endregion

        #region TELRALOR variables Gaz Corr
        /// <summary>
        /// Gas table objects follow the liquid pattern shifted by 20: flow for point n is 76 +
        /// 2(n−1) and its coefficient the next odd number, so point 1 is 76/77 and point 10 is
        /// 94/95. TELRALORMaxFlowGaz is variable 26.
        /// </summary>
        private DeviceVariables TELRALORTableGazFlowP1;
        private DeviceVariables TELRALORTableGazCoefP1;
        private DeviceVariables TELRALORTableGazFlowP2;
        private DeviceVariables TELRALORTableGazCoefP2;
        private DeviceVariables TELRALORTableGazFlowP3;
        private DeviceVariables TELRALORTableGazCoefP3;
        private DeviceVariables TELRALORTableGazFlowP4;
        private DeviceVariables TELRALORTableGazCoefP4;
        private DeviceVariables TELRALORTableGazFlowP5;
        private DeviceVariables TELRALORTableGazCoefP5;
        private DeviceVariables TELRALORTableGazFlowP6;
        private DeviceVariables TELRALORTableGazCoefP6;
        private DeviceVariables TELRALORTableGazFlowP7;
        private DeviceVariables TELRALORTableGazCoefP7;
        private DeviceVariables TELRALORTableGazFlowP8;
        private DeviceVariables TELRALORTableGazCoefP8;
        private DeviceVariables TELRALORTableGazFlowP9;
        private DeviceVariables TELRALORTableGazCoefP9;
        private DeviceVariables TELRALORTableGazFlowP10;
        private DeviceVariables TELRALORTableGazCoefP10;
        private DeviceVariables TELRALORMaxFlowGaz;
        #endregion

        #region MyVariables
        /**************TELRALOR variables Gaz Corr **************/
        private float TableGazFlowP1;
        /// <summary>
        /// Float caches of the gas table, sent by the gas Set button in the same
        /// flows-then-coefficients order as the liquid table.
        /// </summary>
        private float TableGazCoefP1;
        private float TableGazFlowP2;
        private float TableGazCoefP2;
        private float TableGazFlowP3;
        private float TableGazCoefP3;
        private float TableGazFlowP4;
        private float TableGazCoefP4;
        private float TableGazFlowP5;
        private float TableGazCoefP5;
        private float TableGazFlowP6;
        private float TableGazCoefP6;
        private float TableGazFlowP7;
        private float TableGazCoefP7;
        private float TableGazFlowP8;
        private float TableGazCoefP8;
        private float TableGazFlowP9;
        private float TableGazCoefP9;
        private float TableGazFlowP10;
        private float TableGazCoefP10;
        private float MaxFlowGaz;
        #endregion


        #endregion

        #region Constructors

        /// <summary>
        /// InitializeComponent must run first so the named controls exist. The rest only sets the
        /// starting state: no tab loaded, no current tab, every cached device object null. Nothing
        /// is requested here; loading waits for OnDtmFunctionInit or a tab gaining focus.
        /// </summary>
        public WpfCorrectionsControl() {
            InitializeComponent();
            MainCorrLoaded = false;
            LiqCorrLoaded = false;
            GazCorrLoaded = false;
            CurrentTab = null;
            HARTKFactor = null;
            HARTKFactorCoef = null;
            HARTKDown = null;
            TELRALORBaseTemperature = null;
            TELRALORAreaTemperature = null;
            TELRALORTemperatureCoef = null;
            TELRALORCorrConfig = null;

            TELRALORTableLiqFlowP1 = null;
            TELRALORTableLiqCoefP1 = null;
            TELRALORTableLiqFlowP2 = null;
            TELRALORTableLiqCoefP2 = null;
            TELRALORTableLiqFlowP3 = null;
            TELRALORTableLiqCoefP3 = null;
            TELRALORTableLiqFlowP4 = null;
            TELRALORTableLiqCoefP4 = null;
            TELRALORTableLiqFlowP5 = null;
            TELRALORTableLiqCoefP5 = null;
            TELRALORTableLiqFlowP6 = null;
            TELRALORTableLiqCoefP6 = null;
            TELRALORTableLiqFlowP7 = null;
            TELRALORTableLiqCoefP7 = null;
            TELRALORTableLiqFlowP8 = null;
            TELRALORTableLiqCoefP8 = null;
            TELRALORTableLiqFlowP9 = null;
            TELRALORTableLiqCoefP9 = null;
            TELRALORTableLiqFlowP10 = null;
            TELRALORTableLiqCoefP10 = null;
            TELRALORMaxFlowLiq = null;

            TELRALORTableGazFlowP1 = null;
            TELRALORTableGazCoefP1 = null;
            TELRALORTableGazFlowP2 = null;
            TELRALORTableGazCoefP2 = null;
            TELRALORTableGazFlowP3 = null;
            TELRALORTableGazCoefP3 = null;
            TELRALORTableGazFlowP4 = null;
            TELRALORTableGazCoefP4 = null;
            TELRALORTableGazFlowP5 = null;
            TELRALORTableGazCoefP5 = null;
            TELRALORTableGazFlowP6 = null;
            TELRALORTableGazCoefP6 = null;
            TELRALORTableGazFlowP7 = null;
            TELRALORTableGazCoefP7 = null;
            TELRALORTableGazFlowP8 = null;
            TELRALORTableGazCoefP8 = null;
            TELRALORTableGazFlowP9 = null;
            TELRALORTableGazCoefP9 = null;
            TELRALORTableGazFlowP10 = null;
            TELRALORTableGazCoefP10 = null;
            TELRALORMaxFlowGaz = null;
            // Zeroes the flag word so the check boxes and ColorCheckBox start from an empty
            // configuration until variable 106 is read.
            CorrConfig.i = 0;
        }

        #endregion

        #region Dispatcher control

        /// <summary>
        /// Runs action on this control's dispatcher at Normal priority. With synchronously true the
        /// caller blocks until the action has run (Dispatcher.Invoke); otherwise the action is
        /// queued and the call returns at once (BeginInvoke). A null action throws
        /// ArgumentNullException before anything is queued.
        /// </summary>
        public void DispatchCall(Action action, bool synchronously = false) {
            if (action == null) {
                throw new ArgumentNullException("action");
            }

            // The wrapper swallows any exception the action throws on the UI thread, so the caller
            // never sees a failure in either mode.
            Action synchronized = delegate {
                try {
                    action();
                } catch (Exception) {
                }
            };

            if (synchronously) {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, synchronized);
            } else {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, synchronized);
            }
        }

        #endregion

        #region IDtmFunctionControl Members

        public void InvokeCustomAction(int actionId) {
        }

        public void InvokeStandardAction(StandardActionId action) {
        }

        public void OnDtmFunctionClose(ProgressCallback progress, object asyncState) {

        }

        /// <summary>
        /// Loads the first tab when the host initialises the function, by calling Got_Focus as if
        /// the main tab had gained focus. This also sets CurrentTab, so Enter in a box works before
        /// any tab is clicked. SetFunction must have been called first; otherwise the request
        /// cannot start and MainCorrLoaded stays false.
        /// </summary>
        public void OnDtmFunctionInit() {
            // Показываем первую вкладку
            Got_Focus(MainCorr);
        }

        public void OnDtmSpecificEventOccurred(DtmEventMessage eventMessage) {

        }

        public void OnDtmSystemGuiLabelChanged() {

        }

        public void OnUseOfOnlineFunctionAllowedChanged(bool allowed, string errorMessage) {

        }

        /// <summary>
        /// Stores the host function that every read and write uses; it has to arrive before
        /// OnDtmFunctionInit.
        /// </summary>
        public void SetFunction(IUserInterfaceFunction function) {
            _Function = function;
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// GotFocus is a bubbling routed event, so it also reaches the tab when a control inside it
        /// gains focus. sender is always the TabItem the handler is attached to, which is why
        /// Got_Focus can cast it; repeats return early once that tab is loaded.
        /// </summary>
        private void Tab_GotFocus(object sender, System.Windows.RoutedEventArgs e) {
            Got_Focus(sender);
        }

        /// <summary>
        /// The Renew and Set buttons of all three tabs share this handler; PressButton tells them
        /// apart by reference.
        /// </summary>
        private void SetButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            PressButton(sender);
        }

        /// <summary>
        /// Enter ends editing by moving focus to the current tab; the box then loses focus, which
        /// raises LostFocus and so ColorTextBox. Other keys are left to the box.
        /// </summary>
        private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            // Уход с поля ввода по нажатию Enter
            if (e.Key == Key.Return) {
                CurrentTab.Focus();
            }
        }

        /// <summary>
        /// Runs whenever a text box loses focus, by mouse, Tab key or Enter, and recolours it
        /// against the cached device value.
        /// </summary>
        private void TexBox_LostFocus(object sender, System.Windows.RoutedEventArgs e) {
            ColorTextBox(sender);
        }

        /// <summary>
        /// Wired to both Checked and Unchecked, so every change of a flag recolours it, whether the
        /// user clicked or a reply handler set IsChecked.
        /// </summary>
        private void Filter_Checked(object sender, System.Windows.RoutedEventArgs e) {
            ColorCheckBox(sender);
        }

        #endregion

        #region Private Control Methods

        /// <summary>
        /// Requests the seven main-tab variables. The numbers are the keys the reply switches in
        /// SendRequest and PressButton match, so a number added here needs a case there or its
        /// reply is ignored. List order does not affect how the reply is applied, because each
        /// returned item is matched by its own number.
        /// </summary>
        private void RenewMain() {
            List<byte> lst = new List<byte>();
            // список параметров
            lst.Add((byte)23);      // KFactor
            lst.Add((byte)24);      // KFactorCoef
            lst.Add((byte)30);      // BaseTemperature
            lst.Add((byte)31);      // AreaTemperature
            lst.Add((byte)32);      // TemperatureCoef
            lst.Add((byte)106);     // CorrConfig
            lst.Add((byte)110);     // KDown
            // The flag is set only when the request could be started; a false return leaves it
            // clear, so the next focus on the tab tries again.
            if(SendRequest(lst))
                MainCorrLoaded = true;
        }

        /// <summary>
        /// Requests liquid variables 56 through 75 in ascending order, which interleaves flow and
        /// coefficient per point, then maximum flow 25.
        /// </summary>
        private void RenewLiq() {
            List<byte> lst = new List<byte>();
            // список параметров
            lst.Add((byte)56);
            lst.Add((byte)57);
            lst.Add((byte)58);
            lst.Add((byte)59);
            lst.Add((byte)60);
            lst.Add((byte)61);
            lst.Add((byte)62);
            lst.Add((byte)63);
            lst.Add((byte)64);
            lst.Add((byte)65);
            lst.Add((byte)66);
            lst.Add((byte)67);
            lst.Add((byte)68);
            lst.Add((byte)69);
            lst.Add((byte)70);
            lst.Add((byte)71);
            lst.Add((byte)72);
            lst.Add((byte)73);
            lst.Add((byte)74);
            lst.Add((byte)75);
            lst.Add((byte)25);      // MaxFlowLiq
            if (SendRequest(lst)) 
                LiqCorrLoaded = true;
        }

        /// <summary>
        /// Gas counterpart of RenewLiq: variables 76 through 95, then maximum flow 26.
        /// </summary>
        private void RenewGaz() {
            List<byte> lst = new List<byte>();
            // список параметров
            lst.Add((byte)76);
            lst.Add((byte)77);
            lst.Add((byte)78);
            lst.Add((byte)79);
            lst.Add((byte)80);
            lst.Add((byte)81);
            lst.Add((byte)82);
            lst.Add((byte)83);
            lst.Add((byte)84);
            lst.Add((byte)85);
            lst.Add((byte)86);
            lst.Add((byte)87);
            lst.Add((byte)88);
            lst.Add((byte)89);
            lst.Add((byte)90);
            lst.Add((byte)91);
            lst.Add((byte)92);
            lst.Add((byte)93);
            lst.Add((byte)94);
            lst.Add((byte)95);
            lst.Add((byte)26);      // MaxFlowGaz
            if (SendRequest(lst)) 
                GazCorrLoaded = true;
        }

        /// <summary>
        /// Records the tab as CurrentTab before any early return, so Enter always focuses the tab
        /// last shown even when nothing needs loading. Each tab loads once, guarded by its flag;
        /// the Renew buttons bypass the flag. sender must be a TabItem or the cast throws; any
        /// other tab only updates CurrentTab.
        /// </summary>
        private void Got_Focus(object sender) {
            TabItem tab = (TabItem)sender;
            CurrentTab = tab;
            // обрабатываем параметры только для ненагруженных вкладок
            if (tab == MainCorr) {
                // Already requested once: the boxes keep the values from the earlier reply, or
                // from later edits.
                if(MainCorrLoaded) return;
                RenewMain();
            } else if (tab == LiqCorr) {
                if(LiqCorrLoaded) return;
                RenewLiq();
                // After starting the liquid load, keyboard focus moves to the liquid Set button.
                // The reply arrives later, so the table boxes are still disabled by the style at
                // this point.
                SetLiqButton.Focus();
            } else if (tab == GazCorr) {
                if(GazCorrLoaded) return;
                RenewGaz();
                // Same focus move for the gas tab after its load has been started.
                SetGazButton.Focus();
            }
        }


        /// <summary>
        /// Renew buttons reload their tab unconditionally and return. Set buttons pair each cached
        /// device object with its cached float (or CorrConfig.i for the flag word) in SetVariables
        /// and send them as one SetVariablesRequestMessage, whose reply is applied on the UI
        /// thread. Any other sender leaves the list empty and nothing is sent.
        /// </summary>
        private void PressButton(object sender) {
            List<DeviceVariables> SetVariables = new List<DeviceVariables>();
            Button button = (Button)sender;
            // Обновить значения на форме
            if (button == RenewMainButton) {
                // Reloads even when MainCorrLoaded is true; the reply overwrites the boxes' text,
                // so unsent edits on this tab are replaced by device values.
                RenewMain();
                return;
            } else if (button == RenewLiqButton) {
                RenewLiq();
                return;
            } else if (button == RenewGazButton) {
                RenewGaz();
                return;
            }
              else if (button == SetMainButton) {
                  // Main values go in a different order from RenewMain's request list; each value
                  // is paired with the object from the last read.
                  DeviceVariables.AddFloatVar(SetVariables, HARTKFactor, KFactor);
                  DeviceVariables.AddFloatVar(SetVariables, HARTKFactorCoef, KFactorCoef);
                  DeviceVariables.AddFloatVar(SetVariables, HARTKDown, KDown);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORBaseTemperature, BaseTemperature);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORAreaTemperature, AreaTemperature);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTemperatureCoef, TemperatureCoef);
                  // The flag word goes as an integer through AddIntVar, taking CorrConfig.i as
                  // last stored by a reply.
                  DeviceVariables.AddIntVar(SetVariables, TELRALORCorrConfig, CorrConfig.i);
              }
                else if (button == SetLiqButton) {
                  // All ten liquid flows are added first, then the ten coefficients, then the
                  // maximum flow.
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqFlowP1, TableLiqFlowP1);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqFlowP2, TableLiqFlowP2);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqFlowP3, TableLiqFlowP3);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqFlowP4, TableLiqFlowP4);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqFlowP5, TableLiqFlowP5);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqFlowP6, TableLiqFlowP6);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqFlowP7, TableLiqFlowP7);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqFlowP8, TableLiqFlowP8);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqFlowP9, TableLiqFlowP9);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqFlowP10, TableLiqFlowP10);

                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqCoefP1, TableLiqCoefP1);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqCoefP2, TableLiqCoefP2);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqCoefP3, TableLiqCoefP3);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqCoefP4, TableLiqCoefP4);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqCoefP5, TableLiqCoefP5);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqCoefP6, TableLiqCoefP6);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqCoefP7, TableLiqCoefP7);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqCoefP8, TableLiqCoefP8);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqCoefP9, TableLiqCoefP9);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableLiqCoefP10, TableLiqCoefP10);
              
              DeviceVariables.AddFloatVar(SetVariables, TELRALORMaxFlowLiq, MaxFlowLiq);
                }
              else if (button == SetGazButton) {
                  // Gas values follow the same order as the liquid ones: flows, coefficients,
                  // maximum flow.
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazFlowP1, TableGazFlowP1);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazFlowP2, TableGazFlowP2);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazFlowP3, TableGazFlowP3);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazFlowP4, TableGazFlowP4);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazFlowP5, TableGazFlowP5);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazFlowP6, TableGazFlowP6);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazFlowP7, TableGazFlowP7);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazFlowP8, TableGazFlowP8);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazFlowP9, TableGazFlowP9);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazFlowP10, TableGazFlowP10);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazCoefP1, TableGazCoefP1);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazCoefP2, TableGazCoefP2);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazCoefP3, TableGazCoefP3);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazCoefP4, TableGazCoefP4);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazCoefP5, TableGazCoefP5);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazCoefP6, TableGazCoefP6);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazCoefP7, TableGazCoefP7);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazCoefP8, TableGazCoefP8);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazCoefP9, TableGazCoefP9);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORTableGazCoefP10, TableGazCoefP10);
                  DeviceVariables.AddFloatVar(SetVariables, TELRALORMaxFlowGaz, MaxFlowGaz);
              }
            // If nothing was added to the list, no message is sent.
            if (SetVariables.Count == 0) return;
            // The request carries a single message, so the reply handler reads only the first
            // response.
            FdtList<DtmRequestMessage> MsgList = new FdtList<DtmRequestMessage> {
                new SetVariablesRequestMessage(SetVariables)
            };
            try {
                ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(MsgList, null, delegate(IAsyncResult asyncResult) {
                    try {
                        FdtList<DtmResponseMessage> response = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                        // разбираем ответ по значениям
                        SetVariablesResponseMessage msg = (SetVariablesResponseMessage)response.First();
                        // Invoke is synchronous: the callback waits until every returned item has
                        // been applied on the UI thread.
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            // temp1 and temp2 serve only the flag word: temp1 takes the value held
                            // before the write, temp2 the value the device returned.
                            BitsConfig temp1 = new BitsConfig();
                            BitsConfig temp2 = new BitsConfig();
                            // Only items present in the reply are applied; a value missing from it
                            // leaves its box, object and float unchanged.
                            foreach (DeviceVariables var in msg.Lst) {
                                switch (var.Number) {
                                    // Основная группа
                                    case 23:
                                        // CheckColor gets the box and the value held before this
                                        // write, so it must run before HARTKFactor is replaced;
                                        // swapping the two lines would compare the returned value
                                        // with itself. The object and float cache then take the
                                        // returned value, which becomes the reference for later
                                        // ColorTextBox calls. The box's text is not rewritten
                                        // here, and every case below repeats these three steps.
                                        var.CheckColor(KFactorBox, HARTKFactor.GetValueFloat());
                                        HARTKFactor = var;
                                        KFactor = var.GetValueFloat();
                                        break;
                                    case 24:
                                        var.CheckColor(KFactorCoefBox, HARTKFactorCoef.GetValueFloat());
                                        HARTKFactorCoef = var;
                                        KFactorCoef = var.GetValueFloat();
                                        break;
                                    case 110:
                                        var.CheckColor(KDownBox, HARTKDown.GetValueFloat());
                                        HARTKDown = var;
                                        KDown = var.GetValueFloat();
                                        break;
                                    case 30:
                                        var.CheckColor(BaseTemperatureBox, TELRALORBaseTemperature.GetValueFloat());
                                        TELRALORBaseTemperature = var;
                                        BaseTemperature = var.GetValueFloat();
                                        break;
                                    case 31:
                                        var.CheckColor(AreaTemperatureBox, TELRALORAreaTemperature.GetValueFloat());
                                        TELRALORAreaTemperature = var;
                                        AreaTemperature = var.GetValueFloat();
                                        break;
                                    case 32:
                                        var.CheckColor(TemperatureCoefBox, TELRALORTemperatureCoef.GetValueFloat());
                                        TELRALORTemperatureCoef = var;
                                        TemperatureCoef = var.GetValueFloat();
                                        break;
                                    case 106:
                                        // The old flag word is taken from TELRALORCorrConfig before
                                        // that field is replaced; mask is cleared, the raw integer
                                        // is written through i, and flags are then read back
                                        // through mask.
                                        temp1.mask = ConfigMask.None;
                                        temp1.i = TELRALORCorrConfig.GetValueInt();
                                        TELRALORCorrConfig = var;
                                        temp2.mask = ConfigMask.None;
                                        temp2.i = var.GetValueInt();
                                        // индикация и установка флажков
                                        if ((temp2.mask & ConfigMask.Bit5) == ConfigMask.Bit5)
                                            Corr5.IsChecked = true;
                                        else Corr5.IsChecked = false;
                                        // The label gets BrushTrans when the bit is the same
                                        // before and after the write and BrushSet when it differs:
                                        // with Bit5 set before and clear in the reply, Corr5 is
                                        // unchecked and Corr5Label is painted with BrushSet.
                                        if (((int)temp2.mask & (int)ConfigMask.Bit5) == ((int)temp1.mask & (int)ConfigMask.Bit5))
                                            Corr5Label.Background = Brushe.getInstance().BrushTrans;
                                        else Corr5Label.Background = Brushe.getInstance().BrushSet;
                                        // Same check-then-label steps for Bit6 and Corr6.
                                        if ((temp2.mask & ConfigMask.Bit6) == ConfigMask.Bit6)
                                            Corr6.IsChecked = true;
                                        else Corr6.IsChecked = false;
                                        if (((int)temp2.mask & (int)ConfigMask.Bit6) == ((int)temp1.mask & (int)ConfigMask.Bit6))
                                            Corr6Label.Background = Brushe.getInstance().BrushTrans;
                                        else Corr6Label.Background = Brushe.getInstance().BrushSet;
                                        // Same steps for Bit7 and Corr7.
                                        if ((temp2.mask & ConfigMask.Bit7) == ConfigMask.Bit7)
                                            Corr7.IsChecked = true;
                                        else Corr7.IsChecked = false;
                                        if (((int)temp2.mask & (int)ConfigMask.Bit7) == ((int)temp1.mask & (int)ConfigMask.Bit7))
                                            Corr7Label.Background = Brushe.getInstance().BrushTrans;
                                        else Corr7Label.Background = Brushe.getInstance().BrushSet;
                                        // CorrConfig is updated after the labels, so during the
                                        // Checked/Unchecked calls above ColorCheckBox still sees
                                        // the previous flag word while TELRALORCorrConfig already
                                        // holds the reply.
                                        CorrConfig.i = var.GetValueInt();
                                        break;
                                    // Жидкостная коррекция
                                    case 56:
                                        // Liquid flows use even numbers 56–74 and coefficients odd
                                        // 57–75, with the same compare-then-replace order as the
                                        // main group.
                                        var.CheckColor(TableLiqFlowP1Box, TELRALORTableLiqFlowP1.GetValueFloat());
                                        TELRALORTableLiqFlowP1 = var;
                                        TableLiqFlowP1 = var.GetValueFloat();
                                        break;
                                    case 58:
                                        var.CheckColor(TableLiqFlowP2Box, TELRALORTableLiqFlowP2.GetValueFloat());
                                        TELRALORTableLiqFlowP2 = var;
                                        TableLiqFlowP2 = var.GetValueFloat();
                                        break;
                                    case 60:
                                        var.CheckColor(TableLiqFlowP3Box, TELRALORTableLiqFlowP3.GetValueFloat());
                                        TELRALORTableLiqFlowP3 = var;
                                        TableLiqFlowP3 = var.GetValueFloat();
                                        break;
                                    case 62:
                                        var.CheckColor(TableLiqFlowP4Box, TELRALORTableLiqFlowP4.GetValueFloat());
                                        TELRALORTableLiqFlowP4 = var;
                                        TableLiqFlowP4 = var.GetValueFloat();
                                        break;
                                    case 64:
                                        var.CheckColor(TableLiqFlowP5Box, TELRALORTableLiqFlowP5.GetValueFloat());
                                        TELRALORTableLiqFlowP5 = var;
                                        TableLiqFlowP5 = var.GetValueFloat();
                                        break;
                                    case 66:
                                        var.CheckColor(TableLiqFlowP6Box, TELRALORTableLiqFlowP6.GetValueFloat());
                                        TELRALORTableLiqFlowP6 = var;
                                        TableLiqFlowP6 = var.GetValueFloat();
                                        break;
                                    case 68:
                                        var.CheckColor(TableLiqFlowP7Box, TELRALORTableLiqFlowP7.GetValueFloat());
                                        TELRALORTableLiqFlowP7 = var;
                                        TableLiqFlowP7 = var.GetValueFloat();
                                        break;
                                    case 70:
                                        var.CheckColor(TableLiqFlowP8Box, TELRALORTableLiqFlowP8.GetValueFloat());
                                        TELRALORTableLiqFlowP8 = var;
                                        TableLiqFlowP8 = var.GetValueFloat();
                                        break;
                                    case 72:
                                        var.CheckColor(TableLiqFlowP9Box, TELRALORTableLiqFlowP9.GetValueFloat());
                                        TELRALORTableLiqFlowP9 = var;
                                        TableLiqFlowP9 = var.GetValueFloat();
                                        break;
                                    case 74:
                                        var.CheckColor(TableLiqFlowP10Box, TELRALORTableLiqFlowP10.GetValueFloat());
                                        TELRALORTableLiqFlowP10 = var;
                                        TableLiqFlowP10 = var.GetValueFloat();
                                        break;

                                    // Liquid coefficient points, 57 for point 1 up to 75 for point
                                    // 10.
                                    case 57:
                                        var.CheckColor(TableLiqCoefP1Box, TELRALORTableLiqCoefP1.GetValueFloat());
                                        TELRALORTableLiqCoefP1 = var;
                                        TableLiqCoefP1 = var.GetValueFloat();
                                        break;
                                    case 59:
                                        var.CheckColor(TableLiqCoefP2Box, TELRALORTableLiqCoefP2.GetValueFloat());
                                        TELRALORTableLiqCoefP2 = var;
                                        TableLiqCoefP2 = var.GetValueFloat();
                                        break;
                                    case 61:
                                        var.CheckColor(TableLiqCoefP3Box, TELRALORTableLiqCoefP3.GetValueFloat());
                                        TELRALORTableLiqCoefP3 = var;
                                        TableLiqCoefP3 = var.GetValueFloat();
                                        break;
                                    case 63:
                                        var.CheckColor(TableLiqCoefP4Box, TELRALORTableLiqCoefP4.GetValueFloat());
                                        TELRALORTableLiqCoefP4 = var;
                                        TableLiqCoefP4 = var.GetValueFloat();
                                        break;
                                    case 65:
                                        var.CheckColor(TableLiqCoefP5Box, TELRALORTableLiqCoefP5.GetValueFloat());
                                        TELRALORTableLiqCoefP5 = var;
                                        TableLiqCoefP5 = var.GetValueFloat();
                                        break;
                                    case 67:
                                        var.CheckColor(TableLiqCoefP6Box, TELRALORTableLiqCoefP6.GetValueFloat());
                                        TELRALORTableLiqCoefP6 = var;
                                        TableLiqCoefP6 = var.GetValueFloat();
                                        break;
                                    case 69:
                                        var.CheckColor(TableLiqCoefP7Box, TELRALORTableLiqCoefP7.GetValueFloat());
                                        TELRALORTableLiqCoefP7 = var;
                                        TableLiqCoefP7 = var.GetValueFloat();
                                        break;
                                    case 71:
                                        var.CheckColor(TableLiqCoefP8Box, TELRALORTableLiqCoefP8.GetValueFloat());
                                        TELRALORTableLiqCoefP8 = var;
                                        TableLiqCoefP8 = var.GetValueFloat();
                                        break;
                                    case 73:
                                        var.CheckColor(TableLiqCoefP9Box, TELRALORTableLiqCoefP9.GetValueFloat());
                                        TELRALORTableLiqCoefP9 = var;
                                        TableLiqCoefP9 = var.GetValueFloat();
                                        break;
                                    case 75:
                                        var.CheckColor(TableLiqCoefP10Box, TELRALORTableLiqCoefP10.GetValueFloat());
                                        TELRALORTableLiqCoefP10 = var;
                                        TableLiqCoefP10 = var.GetValueFloat();
                                        break;

                                    // Variable 25, the liquid maximum flow, written by the liquid
                                    // Set button.
                                    case 25:
                                        var.CheckColor(MaxFlowLiqBox, TELRALORMaxFlowLiq.GetValueFloat());
                                        TELRALORMaxFlowLiq = var;
                                        MaxFlowLiq = var.GetValueFloat();
                                        break;
                                    // Газовая коррекция
                                    case 76:
                                        // Gas flows use even numbers 76–94, coefficients odd
                                        // 77–95.
                                        var.CheckColor(TableGazFlowP1Box, TELRALORTableGazFlowP1.GetValueFloat());
                                        TELRALORTableGazFlowP1 = var;
                                        TableGazFlowP1 = var.GetValueFloat();
                                        break;
                                    case 78:
                                        var.CheckColor(TableGazFlowP2Box, TELRALORTableGazFlowP2.GetValueFloat());
                                        TELRALORTableGazFlowP2 = var;
                                        TableGazFlowP2 = var.GetValueFloat();
                                        break;
                                    case 80:
                                        var.CheckColor(TableGazFlowP3Box, TELRALORTableGazFlowP3.GetValueFloat());
                                        TELRALORTableGazFlowP3 = var;
                                        TableGazFlowP3 = var.GetValueFloat();
                                        break;
                                    case 82:
                                        var.CheckColor(TableGazFlowP4Box, TELRALORTableGazFlowP4.GetValueFloat());
                                        TELRALORTableGazFlowP4 = var;
                                        TableGazFlowP4 = var.GetValueFloat();
                                        break;
                                    case 84:
                                        var.CheckColor(TableGazFlowP5Box, TELRALORTableGazFlowP5.GetValueFloat());
                                        TELRALORTableGazFlowP5 = var;
                                        TableGazFlowP5 = var.GetValueFloat();
                                        break;
                                    case 86:
                                        var.CheckColor(TableGazFlowP6Box, TELRALORTableGazFlowP6.GetValueFloat());
                                        TELRALORTableGazFlowP6 = var;
                                        TableGazFlowP6 = var.GetValueFloat();
                                        break;
                                    case 88:
                                        var.CheckColor(TableGazFlowP7Box, TELRALORTableGazFlowP7.GetValueFloat());
                                        TELRALORTableGazFlowP7 = var;
                                        TableGazFlowP7 = var.GetValueFloat();
                                        break;
                                    case 90:
                                        var.CheckColor(TableGazFlowP8Box, TELRALORTableGazFlowP8.GetValueFloat());
                                        TELRALORTableGazFlowP8 = var;
                                        TableGazFlowP8 = var.GetValueFloat();
                                        break;
                                    case 92:
                                        var.CheckColor(TableGazFlowP9Box, TELRALORTableGazFlowP9.GetValueFloat());
                                        TELRALORTableGazFlowP9 = var;
                                        TableGazFlowP9 = var.GetValueFloat();
                                        break;
                                    case 94:
                                        var.CheckColor(TableGazFlowP10Box, TELRALORTableGazFlowP10.GetValueFloat());
                                        TELRALORTableGazFlowP10 = var;
                                        TableGazFlowP10 = var.GetValueFloat();
                                        break;

                                    // Gas coefficient points, 77 for point 1 up to 95 for point
                                    // 10.
                                    case 77:
                                        var.CheckColor(TableGazCoefP1Box, TELRALORTableGazCoefP1.GetValueFloat());
                                        TELRALORTableGazCoefP1 = var;
                                        TableGazCoefP1 = var.GetValueFloat();
                                        break;
                                    case 79:
                                        var.CheckColor(TableGazCoefP2Box, TELRALORTableGazCoefP2.GetValueFloat());
                                        TELRALORTableGazCoefP2 = var;
                                        TableGazCoefP2 = var.GetValueFloat();
                                        break;
                                    case 81:
                                        var.CheckColor(TableGazCoefP3Box, TELRALORTableGazCoefP3.GetValueFloat());
                                        TELRALORTableGazCoefP3 = var;
                                        TableGazCoefP3 = var.GetValueFloat();
                                        break;
                                    case 83:
                                        var.CheckColor(TableGazCoefP4Box, TELRALORTableGazCoefP4.GetValueFloat());
                                        TELRALORTableGazCoefP4 = var;
                                        TableGazCoefP4 = var.GetValueFloat();
                                        break;
                                    case 85:
                                        var.CheckColor(TableGazCoefP5Box, TELRALORTableGazCoefP5.GetValueFloat());
                                        TELRALORTableGazCoefP5 = var;
                                        TableGazCoefP5 = var.GetValueFloat();
                                        break;
                                    case 87:
                                        var.CheckColor(TableGazCoefP6Box, TELRALORTableGazCoefP6.GetValueFloat());
                                        TELRALORTableGazCoefP6 = var;
                                        TableGazCoefP6 = var.GetValueFloat();
                                        break;
                                    case 89:
                                        var.CheckColor(TableGazCoefP7Box, TELRALORTableGazCoefP7.GetValueFloat());
                                        TELRALORTableGazCoefP7 = var;
                                        TableGazCoefP7 = var.GetValueFloat();
                                        break;
                                    case 91:
                                        var.CheckColor(TableGazCoefP8Box, TELRALORTableGazCoefP8.GetValueFloat());
                                        TELRALORTableGazCoefP8 = var;
                                        TableGazCoefP8 = var.GetValueFloat();
                                        break;
                                    case 93:
                                        var.CheckColor(TableGazCoefP9Box, TELRALORTableGazCoefP9.GetValueFloat());
                                        TELRALORTableGazCoefP9 = var;
                                        TableGazCoefP9 = var.GetValueFloat();
                                        break;
                                    case 95:
                                        var.CheckColor(TableGazCoefP10Box, TELRALORTableGazCoefP10.GetValueFloat());
                                        TELRALORTableGazCoefP10 = var;
                                        TableGazCoefP10 = var.GetValueFloat();
                                        break;

                                    // Variable 26, the gas maximum flow, written by the gas Set
                                    // button.
                                    case 26:
                                        var.CheckColor(MaxFlowGazBox, TELRALORMaxFlowGaz.GetValueFloat());
                                        TELRALORMaxFlowGaz = var;
                                        MaxFlowGaz = var.GetValueFloat();
                                        break;
                                }
                            }
                            return;
                        }),null);
                    }
                    catch {}
                }, null);
            } catch {}
        }

        /// <summary>
        /// Starts an asynchronous read of the given variable numbers. It returns true as soon as
        /// the send has begun and false only if starting it throws, as when _Function is null or
        /// not a GuiFunction. The reply is applied later on the UI thread: each returned variable
        /// is stored, cached as a float (or as the flag word for 106), shown with three decimals,
        /// and its box enabled with BrushBack. Numbers with no case are ignored.
        /// </summary>
        private bool SendRequest(List<byte> lst) {
            FdtList<DtmRequestMessage> MsgList = new FdtList<DtmRequestMessage> {
                new GetVariablesRequestMessage(lst)
            };
            // An empty list counts as success without sending, so the caller's loaded flag is
            // still set.
            if(lst.Count == 0) return true;
            try {
                ((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(MsgList, null, delegate(IAsyncResult asyncResult) {
                    try {
                        // From here on any exception, whether EndSendMessages reports a failed
                        // send or the response has another type, is swallowed by the catch below;
                        // items not yet applied keep their previous text and stay disabled on a
                        // first load.
                        FdtList<DtmResponseMessage> response = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
                        // разбираем ответ по значениям
                        GetVariablesResponseMessage msg = (GetVariablesResponseMessage)response.First();
                        // Runs synchronously on the UI thread, because the controls below may only
                        // be touched there.
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            foreach (DeviceVariables var in msg.Lst) {
                                switch (var.Number) {
                                    // Основная вкладка                     
                                    case 23:
                                        // Each case stores the object, caches the float, then
                                        // shows it. ToString("0.000") uses the current culture and
                                        // rounds to three decimals, so 1.23456 shows as 1.235, or
                                        // 1,235 under a comma-decimal culture, while the float
                                        // cache keeps the full value. Enabling the box makes it
                                        // editable, since the style disables every TextBox until
                                        // its value has been read.
                                        HARTKFactor = var;
                                        KFactor = var.GetValueFloat();               
                                        KFactorBox.Text = KFactor.ToString("0.000");
                                        KFactorBox.IsEnabled = true;
                                        KFactorBox.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 24:
                                        HARTKFactorCoef = var;
                                        KFactorCoef = var.GetValueFloat();
                                        KFactorCoefBox.Text = KFactorCoef.ToString("0.000");
                                        KFactorCoefBox.IsEnabled = true;
                                        KFactorCoefBox.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 110:
                                        HARTKDown = var;                                 
                                        KDown = var.GetValueFloat();
                                        KDownBox.Text = KDown.ToString("0.000");
                                        KDownBox.IsEnabled = true;
                                        KDownBox.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 30:
                                        TELRALORBaseTemperature = var;                                   
                                        BaseTemperature = var.GetValueFloat();
                                        BaseTemperatureBox.Text = BaseTemperature.ToString("0.000");
                                        BaseTemperatureBox.IsEnabled = true;
                                        BaseTemperatureBox.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 31:
                                        TELRALORAreaTemperature = var;                                  
                                        AreaTemperature = var.GetValueFloat();
                                        AreaTemperatureBox.Text = AreaTemperature.ToString("0.000");
                                        AreaTemperatureBox.IsEnabled = true;
                                        AreaTemperatureBox.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 32:
                                        TELRALORTemperatureCoef = var;                                  
                                        TemperatureCoef = var.GetValueFloat();                                
                                        TemperatureCoefBox.Text = TemperatureCoef.ToString("0.000");
                                        TemperatureCoefBox.IsEnabled = true;
                                        TemperatureCoefBox.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 106:
                                        // CorrConfig is set before IsChecked changes, so the
                                        // ColorCheckBox calls raised by Checked/Unchecked see the
                                        // new word and the already replaced TELRALORCorrConfig. Unlike
                                        // the write reply, no label background is set here.
                                        TELRALORCorrConfig = var;                                    
                                        CorrConfig.i = var.GetValueInt();
                                        // индикация
                                        if ((CorrConfig.mask & ConfigMask.Bit5) == ConfigMask.Bit5)
                                            Corr5.IsChecked = true;
                                        else Corr5.IsChecked = false;
                                        
                                        if ((CorrConfig.mask & ConfigMask.Bit6) == ConfigMask.Bit6)
                                            Corr6.IsChecked = true;
                                        else Corr6.IsChecked = false;
                                        
                                        if ((CorrConfig.mask & ConfigMask.Bit7) == ConfigMask.Bit7)
                                            Corr7.IsChecked = true;
                                        else Corr7.IsChecked = false;
                                        
                                        // The flag boxes are enabled only after their state has
                                        // been set from the read value; the markup starts them
                                        // disabled.
                                        Corr5.IsEnabled = true;
                                        Corr6.IsEnabled = true;
                                        Corr7.IsEnabled = true;
                                        break;

                                    // Вкладка жидкостной коррекции	
                                    case 56:                                   
                                        // Liquid table read, same store-cache-show pattern: flows
                                        // on even numbers 56–74.
                                        TELRALORTableLiqFlowP1 = var;                                      
                                        TableLiqFlowP1 = var.GetValueFloat();
                                        TableLiqFlowP1Box.Text = TableLiqFlowP1.ToString("0.000");
                                        TableLiqFlowP1Box.IsEnabled = true;
                                        TableLiqFlowP1Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 58:                                   
                                        TELRALORTableLiqFlowP2 = var;                                      
                                        TableLiqFlowP2 = var.GetValueFloat();
                                        TableLiqFlowP2Box.Text = TableLiqFlowP2.ToString("0.000");
                                        TableLiqFlowP2Box.IsEnabled = true;
                                        TableLiqFlowP2Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 60:                                  
                                        TELRALORTableLiqFlowP3 = var;                                    
                                        TableLiqFlowP3 = var.GetValueFloat();
                                        TableLiqFlowP3Box.Text = TableLiqFlowP3.ToString("0.000");
                                        TableLiqFlowP3Box.IsEnabled = true;
                                        TableLiqFlowP3Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 62:
                                        TELRALORTableLiqFlowP4 = var;                                        
                                        TableLiqFlowP4 = var.GetValueFloat();
                                        TableLiqFlowP4Box.Text = TableLiqFlowP4.ToString("0.000");
                                        TableLiqFlowP4Box.IsEnabled = true;
                                        TableLiqFlowP4Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 64:
                                        TELRALORTableLiqFlowP5 = var;                                      
                                        TableLiqFlowP5 = var.GetValueFloat();
                                        TableLiqFlowP5Box.Text = TableLiqFlowP5.ToString("0.000");
                                        TableLiqFlowP5Box.IsEnabled = true;
                                        TableLiqFlowP5Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 66:
                                        TELRALORTableLiqFlowP6 = var;
                                        TableLiqFlowP6 = var.GetValueFloat();
                                        TableLiqFlowP6Box.Text = TableLiqFlowP6.ToString("0.000");
                                        TableLiqFlowP6Box.IsEnabled = true;
                                        TableLiqFlowP6Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 68:
                                        TELRALORTableLiqFlowP7 = var;
                                        TableLiqFlowP7 = var.GetValueFloat();
                                        TableLiqFlowP7Box.Text = TableLiqFlowP7.ToString("0.000");
                                        TableLiqFlowP7Box.IsEnabled = true;
                                        TableLiqFlowP7Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 70:
                                        TELRALORTableLiqFlowP8 = var;
                                        TableLiqFlowP8 = var.GetValueFloat();
                                        TableLiqFlowP8Box.Text = TableLiqFlowP8.ToString("0.000");
                                        TableLiqFlowP8Box.IsEnabled = true;
                                        TableLiqFlowP8Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 72:
                                        TELRALORTableLiqFlowP9 = var;
                                        TableLiqFlowP9 = var.GetValueFloat();
                                        TableLiqFlowP9Box.Text = TableLiqFlowP9.ToString("0.000");
                                        TableLiqFlowP9Box.IsEnabled = true;
                                        TableLiqFlowP9Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 74:
                                        TELRALORTableLiqFlowP10 = var;
                                        TableLiqFlowP10 = var.GetValueFloat();
                                        TableLiqFlowP10Box.Text = TableLiqFlowP10.ToString("0.000");
                                        TableLiqFlowP10Box.IsEnabled = true;
                                        TableLiqFlowP10Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    // Liquid coefficients on odd numbers 57–75.
                                    case 57:                                   
                                        TELRALORTableLiqCoefP1 = var;
                                        TableLiqCoefP1 = var.GetValueFloat();
                                        TableLiqCoefP1Box.Text = TableLiqCoefP1.ToString("0.000");
                                        TableLiqCoefP1Box.IsEnabled = true;
                                        TableLiqCoefP1Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 59:
                                        TELRALORTableLiqCoefP2 = var;
                                        TableLiqCoefP2 = var.GetValueFloat();
                                        TableLiqCoefP2Box.Text = TableLiqCoefP2.ToString("0.000");
                                        TableLiqCoefP2Box.IsEnabled = true;
                                        TableLiqCoefP2Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 61:
                                        TELRALORTableLiqCoefP3 = var;
                                        TableLiqCoefP3 = var.GetValueFloat();
                                        TableLiqCoefP3Box.Text = TableLiqCoefP3.ToString("0.000");
                                        TableLiqCoefP3Box.IsEnabled = true;
                                        TableLiqCoefP3Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 63:
                                        TELRALORTableLiqCoefP4 = var;
                                        TableLiqCoefP4 = var.GetValueFloat();
                                        TableLiqCoefP4Box.Text = TableLiqCoefP4.ToString("0.000");
                                        TableLiqCoefP4Box.IsEnabled = true;
                                        TableLiqCoefP4Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 65:
                                        TELRALORTableLiqCoefP5 = var;
                                        TableLiqCoefP5 = var.GetValueFloat();
                                        TableLiqCoefP5Box.Text = TableLiqCoefP5.ToString("0.000");
                                        TableLiqCoefP5Box.IsEnabled = true;
                                        TableLiqCoefP5Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 67:
                                        TELRALORTableLiqCoefP6 = var;
                                        TableLiqCoefP6 = var.GetValueFloat();
                                        TableLiqCoefP6Box.Text = TableLiqCoefP6.ToString("0.000");
                                        TableLiqCoefP6Box.IsEnabled = true;
                                        TableLiqCoefP6Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 69:
                                        TELRALORTableLiqCoefP7 = var;
                                        TableLiqCoefP7 = var.GetValueFloat();
                                        TableLiqCoefP7Box.Text = TableLiqCoefP7.ToString("0.000");
                                        TableLiqCoefP7Box.IsEnabled = true;
                                        TableLiqCoefP7Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 71:
                                        TELRALORTableLiqCoefP8 = var;
                                        TableLiqCoefP8 = var.GetValueFloat();
                                        TableLiqCoefP8Box.Text = TableLiqCoefP8.ToString("0.000");
                                        TableLiqCoefP8Box.IsEnabled = true;
                                        TableLiqCoefP8Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 73:
                                        TELRALORTableLiqCoefP9 = var;
                                        TableLiqCoefP9 = var.GetValueFloat();
                                        TableLiqCoefP9Box.Text = TableLiqCoefP9.ToString("0.000");
                                        TableLiqCoefP9Box.IsEnabled = true;
                                        TableLiqCoefP9Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 75:
                                        TELRALORTableLiqCoefP10= var;
                                        TableLiqCoefP10 = var.GetValueFloat();
                                        TableLiqCoefP10Box.Text = TableLiqCoefP10.ToString("0.000");
                                        TableLiqCoefP10Box.IsEnabled = true;
                                        TableLiqCoefP10Box.Background = Brushe.getInstance().BrushBack;
                                        break;


                                    // Вкладка Газовой коррекции
                                    case 76:
                                        // Gas table read: flows on even numbers 76–94.
                                        TELRALORTableGazFlowP1 = var;
                                        TableGazFlowP1 = var.GetValueFloat();
                                        TableGazFlowP1Box.Text = TableGazFlowP1.ToString("0.000");
                                        TableGazFlowP1Box.IsEnabled = true;
                                        TableGazFlowP1Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 78:
                                        TELRALORTableGazFlowP2 = var;
                                        TableGazFlowP2 = var.GetValueFloat();
                                        TableGazFlowP2Box.Text = TableGazFlowP2.ToString("0.000");
                                        TableGazFlowP2Box.IsEnabled = true;
                                        TableGazFlowP2Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 80:
                                        TELRALORTableGazFlowP3 = var;
                                        TableGazFlowP3 = var.GetValueFloat();
                                        TableGazFlowP3Box.Text = TableGazFlowP3.ToString("0.000");
                                        TableGazFlowP3Box.IsEnabled = true;
                                        TableGazFlowP3Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 82:
                                        TELRALORTableGazFlowP4 = var;
                                        TableGazFlowP4 = var.GetValueFloat();
                                        TableGazFlowP4Box.Text = TableGazFlowP4.ToString("0.000");
                                        TableGazFlowP4Box.IsEnabled = true;
                                        TableGazFlowP4Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 84:
                                        TELRALORTableGazFlowP5 = var;
                                        TableGazFlowP5 = var.GetValueFloat();
                                        TableGazFlowP5Box.Text = TableGazFlowP5.ToString("0.000");
                                        TableGazFlowP5Box.IsEnabled = true;
                                        TableGazFlowP5Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 86:
                                        TELRALORTableGazFlowP6 = var;
                                        TableGazFlowP6 = var.GetValueFloat();
                                        TableGazFlowP6Box.Text = TableGazFlowP6.ToString("0.000");
                                        TableGazFlowP6Box.IsEnabled = true;
                                        TableGazFlowP6Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 88:
                                        TELRALORTableGazFlowP7 = var;
                                        TableGazFlowP7 = var.GetValueFloat();
                                        TableGazFlowP7Box.Text = TableGazFlowP7.ToString("0.000");
                                        TableGazFlowP7Box.IsEnabled = true;
                                        TableGazFlowP7Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 90:
                                        TELRALORTableGazFlowP8 = var;
                                        TableGazFlowP8 = var.GetValueFloat();
                                        TableGazFlowP8Box.Text = TableGazFlowP8.ToString("0.000");
                                        TableGazFlowP8Box.IsEnabled = true;
                                        TableGazFlowP8Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 92:
                                        TELRALORTableGazFlowP9 = var;
                                        TableGazFlowP9 = var.GetValueFloat();
                                        TableGazFlowP9Box.Text = TableGazFlowP9.ToString("0.000");
                                        TableGazFlowP9Box.IsEnabled = true;
                                        TableGazFlowP9Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 94:
                                        TELRALORTableGazFlowP10 = var;
                                        TableGazFlowP10 = var.GetValueFloat();
                                        TableGazFlowP10Box.Text = TableGazFlowP10.ToString("0.000");
                                        TableGazFlowP10Box.IsEnabled = true;
                                        TableGazFlowP10Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    // Gas coefficients on odd numbers 77–95.
                                    case 77:
                                        TELRALORTableGazCoefP1 = var;
                                        TableGazCoefP1 = var.GetValueFloat();
                                        TableGazCoefP1Box.Text = TableGazCoefP1.ToString("0.000");
                                        TableGazCoefP1Box.IsEnabled = true;
                                        TableGazCoefP1Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 79:
                                        TELRALORTableGazCoefP2 = var;
                                        TableGazCoefP2 = var.GetValueFloat();
                                        TableGazCoefP2Box.Text = TableGazCoefP2.ToString("0.000");
                                        TableGazCoefP2Box.IsEnabled = true;
                                        TableGazCoefP2Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 81:
                                        TELRALORTableGazCoefP3 = var;
                                        TableGazCoefP3 = var.GetValueFloat();
                                        TableGazCoefP3Box.Text = TableGazCoefP3.ToString("0.000");
                                        TableGazCoefP3Box.IsEnabled = true;
                                        TableGazCoefP3Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 83:
                                        TELRALORTableGazCoefP4 = var;
                                        TableGazCoefP4 = var.GetValueFloat();
                                        TableGazCoefP4Box.Text = TableGazCoefP4.ToString("0.000");
                                        TableGazCoefP4Box.IsEnabled = true;
                                        TableGazCoefP4Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 85:
                                        TELRALORTableGazCoefP5 = var;
                                        TableGazCoefP5 = var.GetValueFloat();
                                        TableGazCoefP5Box.Text = TableGazCoefP5.ToString("0.000");
                                        TableGazCoefP5Box.IsEnabled = true;
                                        TableGazCoefP5Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 87:
                                        TELRALORTableGazCoefP6 = var;
                                        TableGazCoefP6 = var.GetValueFloat();
                                        TableGazCoefP6Box.Text = TableGazCoefP6.ToString("0.000");
                                        TableGazCoefP6Box.IsEnabled = true;
                                        TableGazCoefP6Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 89:
                                        TELRALORTableGazCoefP7 = var;
                                        TableGazCoefP7 = var.GetValueFloat();
                                        TableGazCoefP7Box.Text = TableGazCoefP7.ToString("0.000");
                                        TableGazCoefP7Box.IsEnabled = true;
                                        TableGazCoefP7Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 91:
                                        TELRALORTableGazCoefP8 = var;
                                        TableGazCoefP8 = var.GetValueFloat();
                                        TableGazCoefP8Box.Text = TableGazCoefP8.ToString("0.000");
                                        TableGazCoefP8Box.IsEnabled = true;
                                        TableGazCoefP8Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 93:
                                        TELRALORTableGazCoefP9 = var;
                                        TableGazCoefP9 = var.GetValueFloat();
                                        TableGazCoefP9Box.Text = TableGazCoefP9.ToString("0.000");
                                        TableGazCoefP9Box.IsEnabled = true;
                                        TableGazCoefP9Box.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 95:
                                        TELRALORTableGazCoefP10 = var;
                                        TableGazCoefP10 = var.GetValueFloat();
                                        TableGazCoefP10Box.Text = TableGazCoefP10.ToString("0.000");
                                        TableGazCoefP10Box.IsEnabled = true;
                                        TableGazCoefP10Box.Background = Brushe.getInstance().BrushBack;
                                        break;

                                    // Максимальные расходы
                                    case 25:
                                        // The maximum flows come back with their tabs' requests:
                                        // 25 with RenewLiq and 26 with RenewGaz.
                                        TELRALORMaxFlowLiq = var;
                                        MaxFlowLiq = var.GetValueFloat();
                                        MaxFlowLiqBox.Text = MaxFlowLiq.ToString("0.000");
                                        MaxFlowLiqBox.IsEnabled = true;
                                        MaxFlowLiqBox.Background = Brushe.getInstance().BrushBack;
                                        break;
                                    case 26:
                                        TELRALORMaxFlowGaz = var;
                                        MaxFlowGaz = var.GetValueFloat();
                                        MaxFlowGazBox.Text = MaxFlowGaz.ToString("0.000");
                                        MaxFlowGazBox.IsEnabled = true;
                                        MaxFlowGazBox.Background = Brushe.getInstance().BrushBack;
                                        break;
                                }
                            }
                            return;
                        }),null);
                    } catch {
                        DispatchCall(delegate {
                            if (lst.Contains((byte)23)) MainCorrLoaded = false;
                            if (lst.Contains((byte)56)) LiqCorrLoaded = false;
                            if (lst.Contains((byte)76)) GazCorrLoaded = false;
                        });
                    }
                }, null);
                // Returned before the reply arrives; true only means the request was handed over.
                return true;
            }
            catch {
                // Starting the send failed, so the caller leaves its loaded flag clear.
                return false;
            }
        }

        /// <summary>
        /// Finds, by reference, the cached float and device object for the box that lost focus and
        /// passes them to DeviceVariables.ColorTextBox. temp is set only for the temperature
        /// coefficient and the liquid and gas coefficient columns, and is passed on as the last
        /// argument. A box matching no branch passes val 0 and a null object.
        /// </summary>
        private void ColorTextBox(object sender) {
            TextBox Box = (TextBox)sender;
            float val = 0;
            bool temp = false;
            DeviceVariables variables = null;
            // Main-tab boxes come first; every branch only picks values and does not touch the
            // box's text.
            if (Box == KFactorBox) {                        // KFactor
                val = KFactor;
                variables = HARTKFactor;
            } else if (Box == KFactorCoefBox) {             // KFactorCoef
                val = KFactorCoef;
                variables = HARTKFactorCoef;
            } else if (Box == KDownBox) {                   // K нижнего предела
                val = KDown;
                variables = HARTKDown;
            } else if (Box == TemperatureCoefBox) {         // TemperatureCoef
                // The temperature coefficient is the only main-tab box that sets temp.
                val = TemperatureCoef;
                variables = TELRALORTemperatureCoef;
                temp = true;
            } else if (Box == BaseTemperatureBox) {         // BaseTemperature
                val = BaseTemperature;
                variables = TELRALORBaseTemperature;
            } else if (Box == AreaTemperatureBox) {         // AreaTemperature
                val = AreaTemperature;
                variables = TELRALORAreaTemperature;
            } else if (Box == TableLiqFlowP1Box) {             // TableLiqFlowP1
                val = TableLiqFlowP1;
                variables = TELRALORTableLiqFlowP1;
            } else if (Box == TableLiqFlowP2Box) {             // TableLiqFlowP2
                val = TableLiqFlowP2;
                variables = TELRALORTableLiqFlowP2;
            } else if (Box == TableLiqFlowP3Box) {             // TableLiqFlowP3
                val = TableLiqFlowP3;
                variables = TELRALORTableLiqFlowP3;
            } else if (Box == TableLiqFlowP4Box) {             // TableLiqFlowP4
                val = TableLiqFlowP4;
                variables = TELRALORTableLiqFlowP4;
            } else if (Box == TableLiqFlowP5Box) {             // TableLiqFlowP5
                val = TableLiqFlowP5;
                variables = TELRALORTableLiqFlowP5;
            } else if (Box == TableLiqFlowP6Box) {             // TableLiqFlowP6
                val = TableLiqFlowP6;
                variables = TELRALORTableLiqFlowP6;
            } else if (Box == TableLiqFlowP7Box) {             // TableLiqFlowP7
                val = TableLiqFlowP7;
                variables = TELRALORTableLiqFlowP7;
            } else if (Box == TableLiqFlowP8Box) {             // TableLiqFlowP8
                val = TableLiqFlowP8;
                variables = TELRALORTableLiqFlowP8;
            } else if (Box == TableLiqFlowP9Box) {             // TableLiqFlowP9
                val = TableLiqFlowP9;
                variables = TELRALORTableLiqFlowP9;
            } else if (Box == TableLiqFlowP10Box) {             // TableLiqFlowP10
                val = TableLiqFlowP10;
                variables = TELRALORTableLiqFlowP10;
            } else if (Box == TableLiqCoefP1Box) {             // TableLiqCoefP1
                // Liquid coefficient boxes set temp to true, like the temperature coefficient.
                val = TableLiqCoefP1;
                variables = TELRALORTableLiqCoefP1;
                temp = true;
            } else if (Box == TableLiqCoefP2Box) {             // TableLiqCoefP2
                val = TableLiqCoefP2;
                variables = TELRALORTableLiqCoefP2;
                temp = true;
            } else if (Box == TableLiqCoefP3Box) {             // TableLiqCoefP3
                val = TableLiqCoefP3;
                variables = TELRALORTableLiqCoefP3;
                temp = true;
            } else if (Box == TableLiqCoefP4Box) {             // TableLiqCoefP4
                val = TableLiqCoefP4;
                variables = TELRALORTableLiqCoefP4;
                temp = true;
            } else if (Box == TableLiqCoefP5Box) {             // TableLiqCoefP5
                val = TableLiqCoefP5;
                variables = TELRALORTableLiqCoefP5;
                temp = true;
            } else if (Box == TableLiqCoefP6Box) {             // TableLiqCoefP6
                val = TableLiqCoefP6;
                variables = TELRALORTableLiqCoefP6;
                temp = true;
            } else if (Box == TableLiqCoefP7Box) {             // TableLiqCoefP7
                val = TableLiqCoefP7;
                variables = TELRALORTableLiqCoefP7;
                temp = true;
            } else if (Box == TableLiqCoefP8Box) {             // TableLiqCoefP8
                val = TableLiqCoefP8;
                variables = TELRALORTableLiqCoefP8;
                temp = true;
            } else if (Box == TableLiqCoefP9Box) {             // TableLiqCoefP9
                val = TableLiqCoefP9;
                variables = TELRALORTableLiqCoefP9;
                temp = true;
            } else if (Box == TableLiqCoefP10Box) {             // TableLiqCoefP10
                val = TableLiqCoefP10;
                variables = TELRALORTableLiqCoefP10;
                temp = true;
            } else if (Box == TableGazFlowP1Box) {             // TableGazFlowP1
                val = TableGazFlowP1;
                variables = TELRALORTableGazFlowP1;
            } else if (Box == TableGazFlowP2Box) {             // TableGazFlowP2
                val = TableGazFlowP2;
                variables = TELRALORTableGazFlowP2;
            } else if (Box == TableGazFlowP3Box) {             // TableGazFlowP3
                val = TableGazFlowP3;
                variables = TELRALORTableGazFlowP3;
            } else if (Box == TableGazFlowP4Box) {             // TableGazFlowP4
                val = TableGazFlowP4;
                variables = TELRALORTableGazFlowP4;
            } else if (Box == TableGazFlowP5Box) {             // TableGazFlowP5
                val = TableGazFlowP5;
                variables = TELRALORTableGazFlowP5;
            } else if (Box == TableGazFlowP6Box) {             // TableGazFlowP6
                val = TableGazFlowP6;
                variables = TELRALORTableGazFlowP6;
            } else if (Box == TableGazFlowP7Box) {             // TableGazFlowP7
                val = TableGazFlowP7;
                variables = TELRALORTableGazFlowP7;
            } else if (Box == TableGazFlowP8Box) {             // TableGazFlowP8
                val = TableGazFlowP8;
                variables = TELRALORTableGazFlowP8;
            } else if (Box == TableGazFlowP9Box) {             // TableGazFlowP9
                val = TableGazFlowP9;
                variables = TELRALORTableGazFlowP9;
            } else if (Box == TableGazFlowP10Box) {             // TableGazFlowP10
                val = TableGazFlowP10;
                variables = TELRALORTableGazFlowP10;
            } else if (Box == TableGazCoefP1Box) {             // TableGazCoefP1
                // Gas coefficient boxes set temp to true.
                val = TableGazCoefP1;
                variables = TELRALORTableGazCoefP1;
                temp = true;
            } else if (Box == TableGazCoefP2Box) {             // TableGazCoefP2
                val = TableGazCoefP2;
                variables = TELRALORTableGazCoefP2;
                temp = true;
            } else if (Box == TableGazCoefP3Box) {             // TableGazCoefP3
                val = TableGazCoefP3;
                variables = TELRALORTableGazCoefP3;
                temp = true;
            } else if (Box == TableGazCoefP4Box) {             // TableGazCoefP4
                val = TableGazCoefP4;
                variables = TELRALORTableGazCoefP4;
                temp = true;
            } else if (Box == TableGazCoefP5Box) {             // TableGazCoefP5
                val = TableGazCoefP5;
                variables = TELRALORTableGazCoefP5;
                temp = true;
            } else if (Box == TableGazCoefP6Box) {             // TableGazCoefP6
                val = TableGazCoefP6;
                variables = TELRALORTableGazCoefP6;
                temp = true;
            } else if (Box == TableGazCoefP7Box) {             // TableGazCoefP7
                val = TableGazCoefP7;
                variables = TELRALORTableGazCoefP7;
                temp = true;
            } else if (Box == TableGazCoefP8Box) {             // TableGazCoefP8
                val = TableGazCoefP8;
                variables = TELRALORTableGazCoefP8;
                temp = true;
            } else if (Box == TableGazCoefP9Box) {             // TableGazCoefP9
                val = TableGazCoefP9;
                variables = TELRALORTableGazCoefP9;
                temp = true;
            } else if (Box == TableGazCoefP10Box) {             // TableGazCoefP10
                val = TableGazCoefP10;
                variables = TELRALORTableGazCoefP10;
                temp = true;
            } 
            else if (Box == MaxFlowLiqBox) {                    // MaxFlowLiq
                // The maximum-flow boxes are tested last and leave temp false.
                val = MaxFlowLiq;
                variables = TELRALORMaxFlowLiq;
            } else if (Box == MaxFlowGazBox) {                  // MaxFlowGaz
                val = MaxFlowGaz;
                variables = TELRALORMaxFlowGaz;
            }
            // Box and variables are locals passed by ref, so a reassignment inside the call
            // changes only these locals, not the control or the TELRALOR field; only changes to the
            // objects they refer to reach the form's state. val is passed by value, so this call
            // does not change the float cache.
            DeviceVariables.ColorTextBox(ref Box, val, ref variables, temp);
        }

        /// <summary>
        /// Returns at once until variable 106 has been read. Otherwise it selects the bit, label
        /// and current flag word for the toggled box and passes them to
        /// DeviceVariables.ColorCheckBox, with TELRALORCorrConfig by ref; because that ref is the field
        /// itself, a reassignment inside the call replaces TELRALORCorrConfig.
        /// </summary>
        private void ColorCheckBox(object sender) {
            if (TELRALORCorrConfig == null) return;
            CheckBox Flag = (CheckBox)sender;
            BitsConfig val = new BitsConfig();
            // Values
            val.mask = ConfigMask.None;
            // Both val and mask are cleared member by member, so a sender other than the three
            // flag boxes passes a zero word, a None mask and a null label.
            val.byte1 = 0; val.byte2 = 0; val.byte3 = 0; val.byte4=0; val.i = 0; val.f =0;
            System.Windows.Controls.Label label = null;
            BitsConfig mask = new BitsConfig();
            mask.mask = ConfigMask.None;
            mask.byte1 = 0; mask.byte2 = 0; mask.byte3 = 0; mask.byte4 = 0; mask.i = 0; mask.f = 0;
            mask.mask = ConfigMask.None;
            // device actual values
            // switch
            if (Flag == Corr5) {
                // Each branch picks the matching ConfigMask bit and label; val is the flag word as
                // last stored in CorrConfig, which this method does not change.
                mask.mask = ConfigMask.Bit5; label = Corr5Label; val = CorrConfig;
            }
            // Separate ifs rather than else-if; the three boxes are distinct controls, so a sender
            // matches at most one.
            if (Flag == Corr6) {
                mask.mask = ConfigMask.Bit6; label = Corr6Label; val = CorrConfig;
            }
            if (Flag == Corr7) {
                mask.mask = ConfigMask.Bit7; label = Corr7Label; val = CorrConfig;
            }
            // Flag and label are locals, so only TELRALORCorrConfig can be reassigned by this call.
            DeviceVariables.ColorCheckBox(ref Flag, ref TELRALORCorrConfig, ref label, val, mask);
        }
        #endregion
        
    }
}
