/*
 * Lets the user read and write a device's output settings across four tabs: current output with
 * its error and emulation masks, pulse output, display, and the dynamic-variable assignment.
 * Reading a tab sends a list of variable numbers asynchronously through the function's
 * DtmUiMessaging. The reply is applied on the UI thread, where each returned DeviceVariables
 * object and its value are cached in paired fields and shown in the matching control. Edits are
 * compared against those cached values to paint controls with BrushSet or BrushBack, and are
 * staged into the cached variable objects. A Set button sends the tab's held variables, and the
 * device's reply is compared with the previous values to repaint the controls. SetFunction must be
 * called before any tab loads or any button is used.
 */
using Altatec.Comm.Dtm.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Fdt.ErrorControl;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm;
using Fdt.Dtm.Functions;
using Fdt;
using Altatec.Device.Dtm.Other;
using Altatec.Device.Dtm.UserInterface.Messages;

namespace Altatec.Device.Dtm.UserInterface.Forms
{	
	public partial class WpfOutputControl : System.Windows.Controls.UserControl, IDtmFunctionControl
	{
		/// <summary>
		/// Host function. Every send casts it to GuiFunction to reach DtmUiMessaging, so it must be
		/// set through SetFunction before the first tab load.
		/// </summary>
		private IUserInterfaceFunction _Function;
		/// <summary>
		/// Tab that last got focus. Pressing Enter in a text box moves focus here, so the box loses
		/// focus and is recolored; Got_Focus sets this field.
		/// </summary>
		private System.Windows.Controls.TabItem CurrentTab;

		/// <summary>
		/// Per-tab flags that make Got_Focus load a tab only once. The Renew buttons reload
		/// regardless of them.
		/// </summary>
		private bool TabCurrentLoaded;
		private bool TabPulseLoaded;
		private bool TabLcdLoaded;
		private bool TabVarsLoaded;

		/// <summary>
		/// Last DeviceVariables object read from or confirmed by the device for each setting. Each
		/// stays null until its tab's reply arrives, which is why the combo-box handler ignores
		/// changes while its variable is null. Edits are staged into these objects with Set.
		/// </summary>
		private DeviceVariables TELRALORFlow4mA = null;
		private DeviceVariables TELRALORFlow20mA = null;
		private DeviceVariables TELRALOROutputType = null;
		private DeviceVariables TELRALORErrMaskX = null;
		private DeviceVariables TELRALORErrMaskY = null;
		private DeviceVariables TELRALOREmulateConsum;
		private DeviceVariables TELRALOREmulateConfig = null;
		private DeviceVariables TELRALORFreqConfig = null;
		private DeviceVariables TELRALORMaxFreqOutParam = null;
		private DeviceVariables TELRALORPulseWeight = null;
		private DeviceVariables TELRALORMinPulseLength = null;
		private DeviceVariables TELRALORDisplayFirstLine = null;
		private DeviceVariables TELRALORDisplaySecondLine = null;
		private DeviceVariables HARTLCDContrast = null;
		private DeviceVariables HARTLCDRatio = null;
		private DeviceVariables TELRALORFlowLCDDigits = null;
		private DeviceVariables HARTLCDLanguage = null;

		/// <summary>
		/// Values as last read or confirmed by the device, kept beside the variable objects. The
		/// coloring code compares user input against these to decide whether a control shows a
		/// pending change.
		/// </summary>
		private float Flow4mA;
		private float Flow20mA;
		private int OutputType;
		/// <summary>
		/// Register values held as BitsConfig: the integer is written to i and the individual
		/// checkbox bits are then tested through mask.
		/// </summary>
		private BitsConfig ErrMaskX;
		private BitsConfig ErrMaskY;
		private float EmulateConsum;
		private BitsConfig EmulateConfig;
		private int FreqConfig;
		private float MaxFreqOutParam;
		private float PulseWeight;
		private float MinPulseLength;
		private int DisplayFirstLine;
		private int DisplaySecondLine;
		private int LCDContrast;
		private int LCDRatio;
		private int FlowLCDDigits;
		private int LCDLanguage;
		/// <summary>
		/// Combo-box positions of the dynamic-variable assignment last read from or confirmed by
		/// the device, converted from device codes by GetPVIndex and GetSVIndex.
		/// </summary>
		private byte PVselection;
		private byte SVselection;
		private byte TVselection;
		private byte QVselection;
		/// <summary>
		/// Combo-box positions currently chosen by the user. They differ from the selection fields
		/// while a change is pending, and SetPVIndex and SetSVIndex convert them back to device
		/// codes when written.
		/// </summary>
		private byte PV;
		private byte SV;
		private byte TV;
		private byte QV;

		/// <summary>
		/// Starts with no tab loaded and no variables held, so the first focus on each tab triggers
		/// its read.
		/// </summary>
		public WpfOutputControl()
		{
			InitializeComponent();
			TabCurrentLoaded = false;
			TabPulseLoaded = false;
			TabLcdLoaded = false;
			TabVarsLoaded = false;
			TELRALORFlow4mA = null;
			TELRALORFlow20mA = null;
			TELRALOROutputType = null;
			TELRALORErrMaskX = null;
			TELRALORErrMaskY = null;
			TELRALOREmulateConsum = null;
			TELRALOREmulateConfig = null;
			TELRALORFreqConfig = null;
			TELRALORMaxFreqOutParam = null;
			TELRALORPulseWeight = null;
			TELRALORMinPulseLength = null;
			TELRALORDisplayFirstLine = null;
			TELRALORDisplaySecondLine = null;
			HARTLCDContrast = null;
			HARTLCDRatio = null;
			TELRALORFlowLCDDigits = null;
			HARTLCDLanguage = null;
		}

		/// <summary>
		/// Runs an action on this control's dispatcher: it waits for the action with Invoke when
		/// synchronously is true and otherwise queues it with BeginInvoke. A null action throws
		/// ArgumentNullException before anything is dispatched.
		/// </summary>
		public void DispatchCall(Action action, bool synchronously = false)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			// Wrapper that catches and discards any exception from the action, so a failing action
			// never propagates out of the dispatcher call.
			Action action2 = delegate
			{
				try
				{
					action();
				}
				catch (Exception )
				{
				}
			};
			if (synchronously)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal, action2);
			}
			else
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action2);
			}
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
		/// Loads the current-output tab and sets CurrentTab without waiting for a focus event, so
		/// the first tab is populated as soon as the function opens.
		/// </summary>
		public void OnDtmFunctionInit()
		{
            System.Windows.Controls.TabItem tab = TabCurrent;

            Got_Focus(tab);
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
		/// GotFocus is a bubbling routed event, so focus moving into any control inside a tab also
		/// arrives here with that tab as sender. The loaded flags keep these repeated calls from
		/// reloading.
		/// </summary>
		private void Tab_GotFocus(object sender, RoutedEventArgs e)
		{
		    Got_Focus(sender);
		}

		private void SetButton_Click(object sender, RoutedEventArgs e)
		{
		    PressButton(sender);
		}

		/// <summary>
		/// Enter commits a text edit by moving focus to the current tab, which raises LostFocus on
		/// the box and runs ColorTextBox. This relies on CurrentTab having been set by a tab focus
		/// or by OnDtmFunctionInit.
		/// </summary>
		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
				CurrentTab.Focus();
		}

		/// <summary>
		/// Each text box is evaluated when it loses focus, whether through Enter, a click elsewhere
		/// or a tab switch.
		/// </summary>
		private void TexBox_LostFocus(object sender, RoutedEventArgs e)
		{
			ColorTextBox(sender);
		}

		/// <summary>
		/// Wired to both Checked and Unchecked, so every toggle recolors.
		/// </summary>
		private void Filter_Checked(object sender, RoutedEventArgs e)
		{
			ColorCheckBox(sender);
		}

		/// <summary>
		/// Also fires when a reply sets SelectedIndex in code. ColorComboBox handles that case
		/// because the cached value has already been updated.
		/// </summary>
		private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ColorComboBox(sender);
		}

		/// <summary>
		/// Recolors an edited text box and stages its parsed value into the box's device variable.
		/// Float boxes are compared against their last-read value by DeviceVariables.ColorTextBox.
		/// The integer boxes and the minimum-pulse-length box are parsed here with GetParamInt, and
		/// their text is replaced with the parsed result.
		/// </summary>
		private void ColorTextBox(object sender)
		{
			System.Windows.Controls.TextBox cTetxBox = (System.Windows.Controls.TextBox)sender;

            float tVal = 0;
			int iVal = 0;
			DeviceVariables HT = null;

			if (cTetxBox == Flow4mABox)
			{
				tVal = Flow4mA;
				HT = TELRALORFlow4mA;
			}
			else if (cTetxBox == Flow20mABox)
			{
				tVal = Flow20mA;
				HT = TELRALORFlow20mA;
			}
			else if (cTetxBox == EmulateConsumBox)
			{
				tVal = EmulateConsum;
				HT = TELRALOREmulateConsum;
			}
			else if (cTetxBox == MaxFreqOutParamBox)
			{
				tVal = MaxFreqOutParam;
				HT = TELRALORMaxFreqOutParam;
			}
			else if (cTetxBox == PulseWeightBox)
			{
				tVal = PulseWeight;
				HT = TELRALORPulseWeight;
			}
			else if (cTetxBox == MinPulseLengthBox)
			{
				// The minimum pulse length is shown as an integer. The float is scaled by 1e7, its
				// last digit rounds the value, and dividing by 10 leaves a value scaled by 1e6.
				// For example, a product truncated to 127 has last digit 7, becomes 137 and shows
				// as 13, while 124 stays 124 and shows as 12.
				iVal = (int)(MinPulseLength * 1e7f);

				if (iVal % 10 >= 5)
					iVal += 10;

				iVal = iVal / 10;
				HT = TELRALORMinPulseLength;

				int ret;

				// GetParamInt receives the box text and the rounded last-read value. A true result
				// paints BrushSet and false paints BrushBack, and ret holds the integer written
				// back into the text.
				if (DeviceVariables.GetParamInt(cTetxBox.Text, iVal, out ret, false))
					cTetxBox.Background = Brushe.getInstance().BrushSet;
				else
					cTetxBox.Background = Brushe.getInstance().BrushBack;

				cTetxBox.Text = ret.ToString();
				// Dividing by 1e6f undoes the display scaling, so an entered 13 is staged as
				// 0.000013.
				HT.Set(ret / 1e6f);
				return;
			}
			else if (cTetxBox == LCDContrastBox)
			{
				iVal = LCDContrast;
				HT = HARTLCDContrast;
			}
			else if (cTetxBox == LCDRatioBox)
			{
				iVal = LCDRatio;
				HT = HARTLCDRatio;
			}
			else if (cTetxBox == FlowLCDDigitsBox)
			{
				iVal = FlowLCDDigits;
				HT = TELRALORFlowLCDDigits;
			}

			// The three integer text boxes share one path: parse against the last-read integer,
			// recolor, rewrite the text with the parsed value and stage that value unchanged.
			if ((cTetxBox == LCDContrastBox) || (cTetxBox == LCDRatioBox) || (cTetxBox == FlowLCDDigitsBox))
			{
				int ret;

				if (DeviceVariables.GetParamInt(cTetxBox.Text, iVal, out ret, false))
					cTetxBox.Background = Brushe.getInstance().BrushSet;
				else
					cTetxBox.Background = Brushe.getInstance().BrushBack;

				cTetxBox.Text = ret.ToString();
				HT.Set(ret);
				return;
			}

			// Remaining float boxes: HT is passed by ref together with the value last read for
			// that box.
			DeviceVariables.ColorTextBox(ref cTetxBox, tVal, ref HT, false);
		}

		/// <summary>
		/// Paints a combo box BrushSet when its selection differs from the last value read from the
		/// device and BrushBack when they match, and stages the new selection into the box's device
		/// variable. The dynamic-variable boxes have no device variable; their choice is kept in
		/// PV, SV, TV or QV and compared with the matching selection field.
		/// </summary>
		private void ColorComboBox(object sender)
		{
			System.Windows.Controls.ComboBox cBox = (System.Windows.Controls.ComboBox)sender;

			int index = cBox.SelectedIndex;
			// valInt defaults to the index itself, so a box not matched below always ends up
			// painted BrushBack.
			int valInt = index;

			if (cBox == OutputTypeBox)
			{
				// Skipped until the variable has been read, so a selection change before the first
				// load neither stages a value nor recolors.
				if (TELRALOROutputType == null)
					return;

				valInt = OutputType;
				TELRALOROutputType.Set(index);
			}
			else if (cBox == FreqConfigBox)
			{
				if (TELRALORFreqConfig == null)
					return;

				valInt = FreqConfig;

				// Combo positions skip device value 3. Positions 0 to 2 keep their value, position
				// 3 becomes 4, position 4 becomes 5 and so on. The increment happens before the
				// comparison with FreqConfig, so both sides of that comparison are device values.
				if (index > 2)
					index++;

				TELRALORFreqConfig.Set(index);
			}
			else if (cBox == DisplayFirstLineBox)
			{
				if (TELRALORDisplayFirstLine == null)
					return;

				valInt = DisplayFirstLine;
				TELRALORDisplayFirstLine.Set(index);
			}
			else if (cBox == DisplaySecondLineBox)
			{
				if (TELRALORDisplaySecondLine == null)
					return;

				valInt = DisplaySecondLine;
				TELRALORDisplaySecondLine.Set(index);
			}
			else if (cBox == LCDLanguageBox)
			{
				if (HARTLCDLanguage == null)
					return;

				valInt = LCDLanguage;
				HARTLCDLanguage.Set(index);
			}
			else if (cBox == PVBox)
			{
                // Stores the chosen position as a byte; it is turned back into a device code only
                // when SetVarsButton is pressed.
                PV = (byte)PVBox.SelectedIndex;

                if (PV != PVselection)
                    cBox.Background = Brushe.getInstance().BrushSet;
                else
                    cBox.Background = Brushe.getInstance().BrushBack;

                return;
			}
			else if (cBox == SVBox)
			{
                SV = (byte)SVBox.SelectedIndex;

                if (SV != SVselection)
                    cBox.Background = Brushe.getInstance().BrushSet;
                else
                    cBox.Background = Brushe.getInstance().BrushBack;

                return;
			}
			else if (cBox == TVBox)
			{
                TV = (byte)TVBox.SelectedIndex;

                if (TV != TVselection)
                    cBox.Background = Brushe.getInstance().BrushSet;
                else
                    cBox.Background = Brushe.getInstance().BrushBack;

                return;
			}
			else if (cBox == QVBox)
			{
                QV = (byte)QVBox.SelectedIndex;

                if (QV != QVselection)
                    cBox.Background = Brushe.getInstance().BrushSet;
                else
                    cBox.Background = Brushe.getInstance().BrushBack;

                return;
			}

			// After a reply the two sides compare equal, because the reply handlers update the
			// cached field before setting SelectedIndex.
			if (valInt != index)
				cBox.Background = Brushe.getInstance().BrushSet;
			else
				cBox.Background = Brushe.getInstance().BrushBack;
		}

		/// <summary>
		/// Works out which register bit a toggled checkbox controls, along with its label, its
		/// device variable and the register value last read, and hands them to
		/// DeviceVariables.ColorCheckBox. Both BitsConfig values start fully zeroed, so an
		/// unmatched checkbox passes no bit, a null variable and a null label.
		/// </summary>
		private void ColorCheckBox(object sender)
		{
			System.Windows.Controls.CheckBox cBox = (System.Windows.Controls.CheckBox)sender;
			DeviceVariables dVar = null;

            BitsConfig bits = new BitsConfig();
            bits.mask = ConfigMask.None;
			bits.byte1=0;
			bits.byte2=0;
			bits.byte3=0;
			bits.byte4=0;
			bits.i = 0;
			bits.f = 0;

			System.Windows.Controls.Label lab = null;

			// cBits carries only the bit of the toggled checkbox; bits holds the whole register
			// value as last read.
			BitsConfig cBits = new BitsConfig();
			cBits.mask = ConfigMask.None;
			cBits.byte1 = 0;
			cBits.byte2 = 0;
			cBits.byte3 = 0;
			cBits.byte4 = 0;
			cBits.i = 0;
			cBits.f = 0;

			// The checkboxes are distinct, so at most one of these independent tests matches. The
			// X register exposes bits 0 and 3, the Y register bits 0, 1, 3 and 11 to 14, and the
			// emulation configuration bits 0 and 1; the same bits are tested when a reply is
			// applied.
			if (cBox == MaskX0)
			{
				cBits.mask = ConfigMask.Bit0;
				lab = MaskX0Label;
				dVar = TELRALORErrMaskX;
				bits = ErrMaskX;
			}

			if (cBox == MaskX3)
			{
				cBits.mask = ConfigMask.Bit3;
				lab = MaskX3Label;
				dVar = TELRALORErrMaskX;
				bits = ErrMaskX;
			}

			if (cBox == MaskY0)
			{
				cBits.mask = ConfigMask.Bit0;
				lab = MaskY0Label;
				dVar = TELRALORErrMaskY;
				bits = ErrMaskY;
			}

			if (cBox == MaskY1)
			{
				cBits.mask = ConfigMask.Bit1;
				lab = MaskY1Label;
				dVar = TELRALORErrMaskY;
				bits = ErrMaskY;
			}

			if (cBox == MaskY3)
			{
				cBits.mask = ConfigMask.Bit3;
				lab = MaskY3Label;
				dVar = TELRALORErrMaskY;
				bits = ErrMaskY;
			}

			if (cBox == MaskY11)
			{
				cBits.mask = ConfigMask.Bit11;
				lab = MaskY11Label;
				dVar = TELRALORErrMaskY;
				bits = ErrMaskY;
			}

			if (cBox == MaskY12)
			{
				cBits.mask = ConfigMask.Bit12;
				lab = MaskY12Label;
				dVar = TELRALORErrMaskY;
				bits = ErrMaskY;
			}

			if (cBox == MaskY13)
			{
				cBits.mask = ConfigMask.Bit13;
				lab = MaskY13Label;
				dVar = TELRALORErrMaskY;
				bits = ErrMaskY;
			}

			if (cBox == MaskY14)
			{
				cBits.mask = ConfigMask.Bit14;
				lab = MaskY14Label;
				dVar = TELRALORErrMaskY;
				bits = ErrMaskY;
			}

			if (cBox == EmulateConfig0)
			{
				cBits.mask = ConfigMask.Bit0;
				lab = EmulateConfig0Label;
				dVar = TELRALOREmulateConfig;
				bits = EmulateConfig;
			}

			if (cBox == EmulateConfig1)
			{
				cBits.mask = ConfigMask.Bit1;
				lab = EmulateConfig1Label;
				dVar = TELRALOREmulateConfig;
				bits = EmulateConfig;
			}

			// The coloring is left to DeviceVariables.ColorCheckBox, which receives the checkbox,
			// the variable and the label by ref.
			DeviceVariables.ColorCheckBox(ref cBox, ref dVar, ref lab, bits, cBits);
			return;
		}

		/// <summary>
		/// Reads the current-output tab's variables. Each number here, and in RenewPulse and
		/// RenewLCD, must have a case in SendRequest's reply switch or its value is dropped. Here
		/// 28, 29, 131, 132, 133, 129 and 130 feed the current, output-type, mask and emulation
		/// controls.
		/// </summary>
		private void RenewCurrent()
		{
			var lst = new List<byte>();

			lst.Add(28);
			lst.Add(29);
			lst.Add(131);
			lst.Add(132);
			lst.Add(133);
			lst.Add(129);
			lst.Add(130);

			// The loaded flag is set once the request has been started, not when the reply
			// arrives.
			if (SendRequest(lst))
				TabCurrentLoaded = true;
		}

		/// <summary>
		/// Reads the pulse tab: variables 116, 27, 54 and 55 fill the frequency configuration,
		/// maximum frequency, pulse weight and minimum pulse length controls.
		/// </summary>
		private void RenewPulse()
		{
			var lst = new List<byte>();

			lst.Add(116);
			lst.Add(27);
			lst.Add(54);
			lst.Add(55);

			if (SendRequest(lst))
				TabPulseLoaded = true;
		}

		/// <summary>
		/// Reads the display tab: variables 119 to 122, 125 and 134 fill the two line selections,
		/// contrast, ratio, digits and language.
		/// </summary>
		private void RenewLCD()
		{
			var lst = new List<byte>();

			lst.Add(119);
			lst.Add(120);
			lst.Add(121);
			lst.Add(122);
			lst.Add(125);
			lst.Add(134);

			if (SendRequest(lst))
				TabLcdLoaded = true;
		}

		/// <summary>
		/// Reads the dynamic-variable assignment with a single GetDynamicRequestMessage instead of
		/// a variable list. The reply's device codes are converted to combo positions and the four
		/// boxes are enabled.
		/// </summary>
		private void RenewVars()
		{
		    var requests = new FdtList<DtmRequestMessage>
		    {
				new GetDynamicRequestMessage()
			};

			try
			{
				((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(requests, null,
					asyncResult =>
					{
						try
						{
							var responses = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
							var msg = (GetDynamicResponseMessage)responses.First();

							Dispatcher.Invoke(new Action(() =>
								{
									// The selection fields are updated before SelectedIndex, so
									// the SelectionChanged that follows finds PV and its selection
									// equal and paints BrushBack.
									PVselection = GetPVIndex(msg.PV);
									SVselection = GetSVIndex(msg.SV);
									TVselection = GetSVIndex(msg.TV);
									QVselection = GetSVIndex(msg.QV);

									PVBox.SelectedIndex = (int)PVselection;
									SVBox.SelectedIndex = (int)SVselection;
									TVBox.SelectedIndex = (int)TVselection;
									QVBox.SelectedIndex = (int)QVselection;

									PVBox.IsEnabled = true;
									SVBox.IsEnabled = true;
									TVBox.IsEnabled = true;
									QVBox.IsEnabled = true;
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

			// Set whether or not the send could be started, unlike the list-based tabs.
			TabVarsLoaded = true;
		}

		/// <summary>
		/// Records the focused tab as CurrentTab and starts the tab's read the first time it is
		/// focused. The sender is cast to TabItem, so only tab items may be passed in.
		/// </summary>
		private void Got_Focus(object sender)
		{
			System.Windows.Controls.TabItem tab = (System.Windows.Controls.TabItem)sender;
			CurrentTab = tab;

			if (tab == TabCurrent)
			{
				if (!TabCurrentLoaded)
					RenewCurrent();
			}
			else if (tab == TabPulse)
			{
				if (!TabPulseLoaded)
					RenewPulse();
			}
			else if (tab == TabLcd)
			{
				if (!TabLcdLoaded)
					RenewLCD();
			}
			else if (tab == TabVars)
			{
				if (!TabVarsLoaded)
					RenewVars();
			}
		}

		/// <summary>
		/// Sends one GetVariablesRequestMessage for the given variable numbers and returns true if
		/// the send was started, or false if starting it threw. The reply is handled later: for
		/// each returned variable, the object and its value are cached, the matching control is
		/// filled and enabled, and its background is reset.
		/// </summary>
		private bool SendRequest(List<byte> lst)
		{
		    var requests = new FdtList<DtmRequestMessage>
		    {
		        new GetVariablesRequestMessage(lst)
		    };

            // An empty list sends nothing and counts as success, so the caller marks the tab
            // loaded.
            if (lst.Count == 0)
				return true;

			try
			{
				((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(requests, null,
					asyncResult =>
					{
						try
						{
							var responses = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
							var msg = (GetVariablesResponseMessage)responses.First();

							// All field and control updates run through Dispatcher.Invoke, so they
							// happen on this control's thread whichever thread completes the send.
							// Any failure while reading the reply leaves the controls as they were
							// and clears the tab's loaded flag, so the next focus reads it again.
							Dispatcher.Invoke(new Action(() =>
								{
									foreach (DeviceVariables DV in msg.Lst)
									{
                                        int test;
										byte num = DV.Number;
										switch (num)
										{
											case 28:
												TELRALORFlow4mA = DV;
												Flow4mA = DV.GetValueFloat();
												Flow4mABox.Text = Flow4mA.ToString("0.000");
												Flow4mABox.IsEnabled = true;
												Flow4mABox.Background = Brushe.getInstance().BrushBack;
												break;
											case 29:
												TELRALORFlow20mA = DV;
												Flow20mA = DV.GetValueFloat();
												Flow20mABox.Text = Flow20mA.ToString("0.000");
												Flow20mABox.IsEnabled = true;
												Flow20mABox.Background = Brushe.getInstance().BrushBack;
												break;
											case 131:
												// The variable and the cached value are set before
												// SelectedIndex, so the SelectionChanged raised by
												// setting it stages the same value and paints
												// BrushBack.
												TELRALOROutputType = DV;
												OutputType = DV.GetValueInt();
												OutputTypeBox.SelectedIndex = OutputType;
												OutputTypeBox.IsEnabled = true;
												break;
											case 132:
												TELRALORErrMaskX = DV;
												// Only i is written; the checkbox states are then
												// read from mask, so the register's integer value
												// decides each checkbox.
												ErrMaskX.i = DV.GetValueInt();

												if ((ErrMaskX.mask & ConfigMask.Bit0) == ConfigMask.Bit0)
													MaskX0.IsChecked = true;
												else
													MaskX0.IsChecked = false;

												if ((ErrMaskX.mask & ConfigMask.Bit3) == ConfigMask.Bit3)
													MaskX3.IsChecked = true;
												else
													MaskX3.IsChecked = false;

												MaskX0.IsEnabled = true;
												MaskX3.IsEnabled = true;
												break;
											case 133:
												TELRALORErrMaskY = DV;
												ErrMaskY.i = DV.GetValueInt();

												if ((ErrMaskY.mask & ConfigMask.Bit0) == ConfigMask.Bit0)
													MaskY0.IsChecked = true;
												else
													MaskY0.IsChecked = false;

												if ((ErrMaskY.mask & ConfigMask.Bit1) == ConfigMask.Bit1)
													MaskY1.IsChecked = true;
												else
													MaskY1.IsChecked = false;

												if ((ErrMaskY.mask & ConfigMask.Bit3) == ConfigMask.Bit3)
													MaskY3.IsChecked = true;
												else
													MaskY3.IsChecked = false;

												if ((ErrMaskY.mask & ConfigMask.Bit11) == ConfigMask.Bit11)
													MaskY11.IsChecked = true;
												else
													MaskY11.IsChecked = false;

												if ((ErrMaskY.mask & ConfigMask.Bit12) == ConfigMask.Bit12)
													MaskY12.IsChecked = true;
												else
													MaskY12.IsChecked = false;

												if ((ErrMaskY.mask & ConfigMask.Bit13) == ConfigMask.Bit13)
													MaskY13.IsChecked = true;
												else
													MaskY13.IsChecked = false;

												if ((ErrMaskY.mask & ConfigMask.Bit14) == ConfigMask.Bit14)
													MaskY14.IsChecked = true;
												else
													MaskY14.IsChecked = false;

												MaskY0.IsEnabled = true;
												MaskY1.IsEnabled = true;
												MaskY3.IsEnabled = true;
												MaskY11.IsEnabled = true;
												MaskY12.IsEnabled = true;
												MaskY13.IsEnabled = true;
												MaskY14.IsEnabled = true;
												break;
											case 129:
												TELRALOREmulateConsum = DV;
												EmulateConsum = DV.GetValueFloat();
												EmulateConsumBox.Text = EmulateConsum.ToString("0.000");
												EmulateConsumBox.IsEnabled = true;
												EmulateConsumBox.Background = Brushe.getInstance().BrushBack;
												break;
											case 130:
												TELRALOREmulateConfig = DV;
												EmulateConfig.i = DV.GetValueInt();

												if ((EmulateConfig.mask & ConfigMask.Bit0) == ConfigMask.Bit0)
													EmulateConfig0.IsChecked = true;
												else
													EmulateConfig0.IsChecked = false;

												if ((EmulateConfig.mask & ConfigMask.Bit1) == ConfigMask.Bit1)
													EmulateConfig1.IsChecked = true;
												else
													EmulateConfig1.IsChecked = false;

												EmulateConfig0.IsEnabled = true;
												EmulateConfig1.IsEnabled = true;
												break;
											case 116:
												// Reverse of the mapping in ColorComboBox: device
												// values above 2 move down one position, so 4 shows
												// at position 3.
												TELRALORFreqConfig = DV;
												FreqConfig = DV.GetValueInt();
                                                test = FreqConfig;

												if (FreqConfig > 2)
                                                    test--;

												FreqConfigBox.SelectedIndex = test;
												FreqConfigBox.IsEnabled = true;
												break;
											case 27:
												TELRALORMaxFreqOutParam = DV;
												MaxFreqOutParam = DV.GetValueFloat();
												MaxFreqOutParamBox.Text = MaxFreqOutParam.ToString("0.000");
												MaxFreqOutParamBox.IsEnabled = true;
												MaxFreqOutParamBox.Background = Brushe.getInstance().BrushBack;
												break;
											case 54:
												TELRALORPulseWeight = DV;
												PulseWeight = DV.GetValueFloat();
												PulseWeightBox.Text = PulseWeight.ToString("0.000");
												PulseWeightBox.IsEnabled = true;
												PulseWeightBox.Background = Brushe.getInstance().BrushBack;
												break;
											case 55:
												TELRALORMinPulseLength = DV;
												MinPulseLength = DV.GetValueFloat();
												// Same scaling and rounding as in ColorTextBox, so
												// the box holds the value scaled by 1e6 as a whole
												// number.
												int sh = (int)(MinPulseLength * 1e7f);

												if (sh % 10 >= 5)
													sh += 10;

												sh = sh / 10;
												
												MinPulseLengthBox.Text = sh.ToString();
												MinPulseLengthBox.IsEnabled = true;
												MinPulseLengthBox.Background = Brushe.getInstance().BrushBack;
												break;
											case 119:
												TELRALORDisplayFirstLine = DV;
												DisplayFirstLine = DV.GetValueInt();
												DisplayFirstLineBox.SelectedIndex = DisplayFirstLine;
												DisplayFirstLineBox.IsEnabled = true;
												DisplayFirstLineBox.Background = Brushe.getInstance().BrushBack;
												break;
											case 120:
												TELRALORDisplaySecondLine = DV;
												DisplaySecondLine = DV.GetValueInt();
												DisplaySecondLineBox.SelectedIndex = DisplaySecondLine;
												DisplaySecondLineBox.IsEnabled = true;
												DisplaySecondLineBox.Background = Brushe.getInstance().BrushBack;
												break;
											case 121:
												HARTLCDContrast = DV;
												LCDContrast = DV.GetValueInt();
												LCDContrastBox.Text = LCDContrast.ToString();
												LCDContrastBox.IsEnabled = true;
												LCDContrastBox.Background = Brushe.getInstance().BrushBack;
												break;
											case 122:
												HARTLCDRatio = DV;
												LCDRatio = DV.GetValueInt();
												LCDRatioBox.Text = LCDRatio.ToString();
												LCDRatioBox.IsEnabled = true;
												LCDRatioBox.Background = Brushe.getInstance().BrushBack;
												break;
											case 125:
												TELRALORFlowLCDDigits = DV;
												FlowLCDDigits = DV.GetValueInt();
												FlowLCDDigitsBox.Text = FlowLCDDigits.ToString();
												FlowLCDDigitsBox.IsEnabled = true;
												FlowLCDDigitsBox.Background = Brushe.getInstance().BrushBack;
												break;
											case 134:
												HARTLCDLanguage = DV;
												LCDLanguage = DV.GetValueInt();
												LCDLanguageBox.SelectedIndex = LCDLanguage;
												LCDLanguageBox.IsEnabled = true;
												break;
										}
									}
								}));
						}
						catch
						{
							Dispatcher.BeginInvoke(new Action(() =>
								{
									if (lst.Contains(28))
										TabCurrentLoaded = false;
									if (lst.Contains(116))
										TabPulseLoaded = false;
									if (lst.Contains(119))
										TabLcdLoaded = false;
								}));
						}
					}, null);
				// Reached as soon as BeginSendMessages returns; whether the reply later succeeds
				// or fails does not change this result.
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Handles every Renew and Set button. Renew buttons reload their tab unconditionally. The
		/// Set buttons for the first three tabs collect the tab's held variables with their cached
		/// values and send one SetVariablesRequestMessage; the dynamic-variable button sends its
		/// own message and returns early.
		/// </summary>
		private void PressButton(object sender)
		{
			var lst = new List<DeviceVariables>();

			System.Windows.Controls.Button butt = (System.Windows.Controls.Button)sender;

			if (butt == RenewCurrentButton)
			{
				RenewCurrent();
				return;
			}
			else if (butt == RenewPulseButton)
			{
				RenewPulse();
				return;
			}
			else if (butt == RenewLcdButton)
			{
				RenewLCD();
				return;
			}
			else if (butt == RenewVarsButton)
			{
				RenewVars();
				return;
			}
			else if (butt == SetCurrentButton)
			{
				// Each add passes the held variable object together with the cached value last
				// read from the device.
				DeviceVariables.AddFloatVar(lst, TELRALORFlow4mA, Flow4mA);
				DeviceVariables.AddFloatVar(lst, TELRALORFlow20mA, Flow20mA);
				DeviceVariables.AddIntVar(lst, TELRALOROutputType, OutputType);
				DeviceVariables.AddIntVar(lst, TELRALORErrMaskX, ErrMaskX.i);
				DeviceVariables.AddIntVar(lst, TELRALORErrMaskY, ErrMaskY.i);
				DeviceVariables.AddFloatVar(lst, TELRALOREmulateConsum, EmulateConsum);
				DeviceVariables.AddIntVar(lst, TELRALOREmulateConfig, EmulateConfig.i);
			}
			else if (butt == SetPulseButton)
			{
				DeviceVariables.AddIntVar(lst, TELRALORFreqConfig, FreqConfig);
				DeviceVariables.AddFloatVar(lst, TELRALORMaxFreqOutParam, MaxFreqOutParam);
				DeviceVariables.AddFloatVar(lst, TELRALORPulseWeight, PulseWeight);
				DeviceVariables.AddFloatVar(lst, TELRALORMinPulseLength, MinPulseLength);
			}
			else if (butt == SetLcdButton)
			{
				DeviceVariables.AddIntVar(lst, TELRALORDisplayFirstLine, DisplayFirstLine);
				DeviceVariables.AddIntVar(lst, TELRALORDisplaySecondLine, DisplaySecondLine);
				DeviceVariables.AddIntVar(lst, HARTLCDContrast, LCDContrast);
				DeviceVariables.AddIntVar(lst, HARTLCDRatio, LCDRatio);
				DeviceVariables.AddIntVar(lst, TELRALORFlowLCDDigits, FlowLCDDigits);
				DeviceVariables.AddIntVar(lst, HARTLCDLanguage, LCDLanguage);
			}
			else if (butt == SetVarsButton)
			{
			    // The user's combo positions are converted to device codes: PV uses the PV table,
			    // and SV, TV and QV share the SV table.
			    var requests = new FdtList<DtmRequestMessage>
			    {
                    new SetDynamicRequestMessage(SetPVIndex(PV), SetSVIndex(SV), SetSVIndex(TV), SetSVIndex(QV))
			    };

                try
				{
					((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(requests, null,
						asyncResult =>
						{
							try
							{
								var responses = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
								var msg = (SetDynamicResponseMessage)responses.First();

								// The confirmed assignment from the reply replaces the selection
								// fields, and the boxes are set to it.
								Dispatcher.Invoke(new Action(() =>
									{
										PVselection = GetPVIndex(msg.PV);
										SVselection = GetSVIndex(msg.SV);
										TVselection = GetSVIndex(msg.TV);
										QVselection = GetSVIndex(msg.QV);

										PVBox.SelectedIndex = (int)PVselection;
										SVBox.SelectedIndex = (int)SVselection;
										TVBox.SelectedIndex = (int)TVselection;
										QVBox.SelectedIndex = (int)QVselection;

										// Setting SelectedIndex to the position it already has
										// raises no SelectionChanged, so each box is recolored
										// explicitly against the new selection fields.
										ColorComboBox(PVBox);
										ColorComboBox(SVBox);
										ColorComboBox(TVBox);
										ColorComboBox(QVBox);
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

				return;
			}

			// If nothing was collected, nothing is sent.
			if (lst.Count == 0)
				return;

		    var requests1 = new FdtList<DtmRequestMessage>
		    {
                new SetVariablesRequestMessage(lst)
		    };

			try
			{
				((GuiFunction)_Function).DtmUiMessaging.BeginSendMessages(requests1, null,
					asyncResult =>
					{
						try
						{
							var responses = ((GuiFunction)_Function).DtmUiMessaging.EndSendMessages(asyncResult);
							var msg = (SetVariablesResponseMessage)responses.First();

							// For each variable in the reply, the control is colored by comparing
							// the returned value with the value held before the write, and only
							// then are the held object and cached value replaced. Reversing that
							// order would compare the reply with itself.
							Dispatcher.Invoke(new Action(() =>
								{
                                    // Shared scratch value for the three mask cases; its mask is
                                    // reset before i is written.
                                    var currBist = new BitsConfig();

									foreach (DeviceVariables DV in msg.Lst)
									{
										byte num = DV.Number;
										switch (num)
										{
											case 28:
												DV.CheckColor(Flow4mABox, TELRALORFlow4mA.GetValueFloat());
												TELRALORFlow4mA = DV;
												Flow4mA = DV.GetValueFloat();
												break;
											case 29:
												DV.CheckColor(Flow20mABox, TELRALORFlow20mA.GetValueFloat());
												TELRALORFlow20mA = DV;
												Flow20mA = DV.GetValueFloat();
												break;
											case 131:
												DV.CheckColor(OutputTypeBox, TELRALOROutputType.GetValueInt());
												TELRALOROutputType = DV;
												OutputType = DV.GetValueInt();
												break;
											case 132:
												// The old register bits come from the variable held
												// before the write and are captured before it is
												// replaced. Each checkbox takes the returned bit,
												// and its label is painted BrushSet where the bit
												// changed and BrushTrans where it did not.
												BitsConfig prevBits_132 = new BitsConfig();
												prevBits_132.mask = ConfigMask.None;
												prevBits_132.i = TELRALORErrMaskX.GetValueInt();

												TELRALORErrMaskX = DV;

												currBist.mask = ConfigMask.None;
												currBist.i = DV.GetValueInt();

												if ((currBist.mask & ConfigMask.Bit0) == ConfigMask.Bit0)
													MaskX0.IsChecked = true;
												else
													MaskX0.IsChecked = false;

												if ((currBist.mask & ConfigMask.Bit0) == (prevBits_132.mask & ConfigMask.Bit0))
													MaskX0Label.Background = Brushe.getInstance().BrushTrans;
												else
													MaskX0Label.Background = Brushe.getInstance().BrushSet;

												if ((currBist.mask & ConfigMask.Bit3) == ConfigMask.Bit3)
													MaskX3.IsChecked = true;
												else
													MaskX3.IsChecked = false;

												if ((currBist.mask & ConfigMask.Bit3) == (prevBits_132.mask & ConfigMask.Bit3))
													MaskX3Label.Background = Brushe.getInstance().BrushTrans;
												else
													MaskX3Label.Background = Brushe.getInstance().BrushSet;

												// The cached register value is updated last, after
												// the old value has been read through the previous
												// variable.
												ErrMaskX.i = DV.GetValueInt();
												break;
											case 133:
												BitsConfig prevBits_133 = new BitsConfig();
												prevBits_133.mask = ConfigMask.None;
												prevBits_133.i = TELRALORErrMaskY.GetValueInt();

												TELRALORErrMaskY = DV;

												currBist.mask = ConfigMask.None;
												currBist.i = DV.GetValueInt();

												if ((currBist.mask & ConfigMask.Bit0) == ConfigMask.Bit0)
													MaskY0.IsChecked = true;
												else
													MaskY0.IsChecked = false;

												if ((currBist.mask & ConfigMask.Bit0) == (prevBits_133.mask & ConfigMask.Bit0))
													MaskY0Label.Background = Brushe.getInstance().BrushTrans;
												else
													MaskY0Label.Background = Brushe.getInstance().BrushSet;

												if ((currBist.mask & ConfigMask.Bit1) == ConfigMask.Bit1)
													MaskY1.IsChecked = true;
												else
													MaskY1.IsChecked = false;

												if ((currBist.mask & ConfigMask.Bit1) == (prevBits_133.mask & ConfigMask.Bit1))
													MaskY1Label.Background = Brushe.getInstance().BrushTrans;
												else
													MaskY1Label.Background = Brushe.getInstance().BrushSet;

												if ((currBist.mask & ConfigMask.Bit3) == ConfigMask.Bit3)
													MaskY3.IsChecked = true;
												else
													MaskY3.IsChecked = false;

												if ((currBist.mask & ConfigMask.Bit3) == (prevBits_133.mask & ConfigMask.Bit3))
													MaskY3Label.Background = Brushe.getInstance().BrushTrans;
												else
													MaskY3Label.Background = Brushe.getInstance().BrushSet;

												if ((currBist.mask & ConfigMask.Bit11) == ConfigMask.Bit11)
													MaskY11.IsChecked = true;
												else
													MaskY11.IsChecked = false;

												if ((currBist.mask & ConfigMask.Bit11) == (prevBits_133.mask & ConfigMask.Bit11))
													MaskY11Label.Background = Brushe.getInstance().BrushTrans;
												else
													MaskY11Label.Background = Brushe.getInstance().BrushSet;

												if ((currBist.mask & ConfigMask.Bit12) == ConfigMask.Bit12)
													MaskY12.IsChecked = true;
												else
													MaskY12.IsChecked = false;

												if ((currBist.mask & ConfigMask.Bit12) == (prevBits_133.mask & ConfigMask.Bit12))
													MaskY12Label.Background = Brushe.getInstance().BrushTrans;
												else
													MaskY12Label.Background = Brushe.getInstance().BrushSet;

												if ((currBist.mask & ConfigMask.Bit13) == ConfigMask.Bit13)
													MaskY13.IsChecked = true;
												else
													MaskY13.IsChecked = false;

												if ((currBist.mask & ConfigMask.Bit13) == (prevBits_133.mask & ConfigMask.Bit13))
													MaskY13Label.Background = Brushe.getInstance().BrushTrans;
												else
													MaskY13Label.Background = Brushe.getInstance().BrushSet;

												if ((currBist.mask & ConfigMask.Bit14) == ConfigMask.Bit14)
													MaskY14.IsChecked = true;
												else
													MaskY14.IsChecked = false;

												if ((currBist.mask & ConfigMask.Bit14) == (prevBits_133.mask & ConfigMask.Bit14))
													MaskY14Label.Background = Brushe.getInstance().BrushTrans;
												else
													MaskY14Label.Background = Brushe.getInstance().BrushSet;

												ErrMaskY.i = DV.GetValueInt();
												break;
											case 129:
												DV.CheckColor(EmulateConsumBox, TELRALOREmulateConsum.GetValueFloat());
												TELRALOREmulateConsum = DV;
												EmulateConsum = DV.GetValueFloat();
												break;
											case 130:
												BitsConfig prevBits_130 = new BitsConfig();
												prevBits_130.mask = ConfigMask.None;
												prevBits_130.i = TELRALOREmulateConfig.GetValueInt();

												TELRALOREmulateConfig = DV;

												currBist.mask = ConfigMask.None;
												currBist.i = DV.GetValueInt();

												if ((currBist.mask & ConfigMask.Bit0) == ConfigMask.Bit0)
													EmulateConfig0.IsChecked = true;
												else
													EmulateConfig0.IsChecked = false;

												if ((currBist.mask & ConfigMask.Bit0) == (prevBits_130.mask & ConfigMask.Bit0))
													EmulateConfig0Label.Background = Brushe.getInstance().BrushTrans;
												else
													EmulateConfig0Label.Background = Brushe.getInstance().BrushSet;

												if ((currBist.mask & ConfigMask.Bit1) == ConfigMask.Bit1)
													EmulateConfig1.IsChecked = true;
												else
													EmulateConfig1.IsChecked = false;

												if ((currBist.mask & ConfigMask.Bit1) == (prevBits_130.mask & ConfigMask.Bit1))
													EmulateConfig1Label.Background = Brushe.getInstance().BrushTrans;
												else
													EmulateConfig1Label.Background = Brushe.getInstance().BrushSet;

												EmulateConfig.i = DV.GetValueInt();
												break;
                                            // The returned frequency configuration is converted to
                                            // its combo position by the same rule as on read, and
                                            // is passed to CheckColor alongside the previous
                                            // device value.
                                            case 116:
												int val = DV.GetValueInt();
                                                if (val > 2)
                                                    val--;

												DV.CheckColor(FreqConfigBox, TELRALORFreqConfig.GetValueInt(), val);
												TELRALORFreqConfig = DV;
												FreqConfig = DV.GetValueInt();
												break;
											case 27:
												DV.CheckColor(MaxFreqOutParamBox, TELRALORMaxFreqOutParam.GetValueFloat());
												TELRALORMaxFreqOutParam = DV;
												MaxFreqOutParam = DV.GetValueFloat();
												break;
											case 54:
												DV.CheckColor(PulseWeightBox, TELRALORPulseWeight.GetValueFloat());
												TELRALORPulseWeight = DV;
												PulseWeight = DV.GetValueFloat();
												break;
											case 55:
												// Uses the same 1e7 scaling and last-digit rounding
												// as on read. The background is BrushBack only when
												// the previous and returned floats are exactly
												// equal.
												int sh = (int)(DV.GetValueFloat() * 1e7f);

												if (sh % 10 >= 5)
													sh += 10;

												sh = sh / 10;

												if (TELRALORMinPulseLength.GetValueFloat() == DV.GetValueFloat())
													MinPulseLengthBox.Background = Brushe.getInstance().BrushBack;
												else
													MinPulseLengthBox.Background = Brushe.getInstance().BrushSet;
												
												MinPulseLengthBox.Text = sh.ToString();
												TELRALORMinPulseLength = DV;
												MinPulseLength = DV.GetValueFloat();
												break;
											case 119:
												DV.CheckColor(DisplayFirstLineBox, TELRALORDisplayFirstLine.GetValueInt());
												TELRALORDisplayFirstLine = DV;
												DisplayFirstLine = DV.GetValueInt();
												break;
											case 120:
												DV.CheckColor(DisplaySecondLineBox, TELRALORDisplaySecondLine.GetValueInt());
												TELRALORDisplaySecondLine = DV;
												DisplaySecondLine = DV.GetValueInt();
												break;
											case 121:
												DV.CheckColor(LCDContrastBox, HARTLCDContrast.GetValueInt(), 1);
												HARTLCDContrast = DV;
												LCDContrast = DV.GetValueInt();
												break;
											case 122:
												DV.CheckColor(LCDRatioBox, HARTLCDRatio.GetValueInt(), 1);
												HARTLCDRatio = DV;
												LCDRatio = DV.GetValueInt();
												break;
											case 125:
												DV.CheckColor(FlowLCDDigitsBox, TELRALORFlowLCDDigits.GetValueInt(), 1);
												TELRALORFlowLCDDigits = DV;
												FlowLCDDigits = DV.GetValueInt();
												break;
											case 134:
												DV.CheckColor(LCDLanguageBox, HARTLCDLanguage.GetValueInt());
												HARTLCDLanguage = DV;
												LCDLanguage = DV.GetValueInt();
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

			return;
		}

		/// <summary>
		/// Converts a primary-variable device code to its combo position: codes 0, 1 and 2 keep
		/// their value, 111 becomes 3 and 250 becomes 4. Any other code also lands on position 4.
		/// </summary>
		private byte GetPVIndex(byte index)
		{
			switch (index)
			{
				case 0: return 0;
				case 1: return 1;
				case 2: return 2;
				case 111: return 3;
				case 250: return 4;
				default: return 4;
			}
		}

		/// <summary>
		/// Inverse of GetPVIndex for writing; positions outside 0 to 4 are sent as 250.
		/// </summary>
		private byte SetPVIndex(byte index)
		{
			switch (index)
			{
				case 0: return 0;
				case 1: return 1;
				case 2: return 2;
				case 3: return 111;
				case 4: return 250;
				default: return 250;
			}
		}

		/// <summary>
		/// Converts secondary, tertiary and quaternary device codes to combo positions. The order
		/// is not numeric: 111 sits at position 3 ahead of codes 3 and 4, which move to 4 and 5,
		/// and then 112, 113 and 250 take positions 6, 7 and 8. Unknown codes show at position 8.
		/// </summary>
		private byte GetSVIndex(byte index)
		{
			switch (index)
			{
				case 0: return 0;
				case 1: return 1;
				case 2: return 2;
				case 111: return 3;
				case 3: return 4;
				case 4: return 5;
				case 112: return 6;
				case 113: return 7;
				case 250: return 8;
				default:return 8;
			}
		}

		/// <summary>
		/// Inverse of GetSVIndex; for example, position 4 sends code 3 and position 3 sends 111.
		/// Positions above 8 are sent as 250.
		/// </summary>
		private byte SetSVIndex(byte index)
		{
			switch (index)
			{
				case 0: return 0;
				case 1: return 1;
				case 2: return 2;
				case 3: return 111;
				case 4: return 3;
				case 5: return 4;
				case 6: return 112;
				case 7: return 113;
				case 8: return 250;
				default: return 250;
			}
		}

	}
}
