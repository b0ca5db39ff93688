/*
 * Reads and writes a flowmeter's signal filter settings for three tabs: thresholds with the median
 * filter, four band filters, and four adaptive filters. A tab's first focus, or its Read button,
 * sends a get-variables request for that tab's variable numbers. The asynchronous reply is
 * marshalled to the UI thread, where a switch on each variable's number fills the matching box and
 * stores both the variable object and its value. Edits go onto the stored variable objects and
 * highlight the control. A Write button sends those objects, and the reply re-colours each control
 * and adopts the returned values as the new baseline.
 */
using Altatec.Comm.Dtm.UserInterface;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Altatec.Device.Dtm.Other;
using Altatec.Device.Dtm.UserInterface.Messages;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.Functions;
using Fdt.Exceptions;
using Fdt.Interfaces;
using Fdt.Datatypes;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Input;

namespace Altatec.Device.Dtm.UserInterface.Forms
{
	public partial class WpfFiltersControl: UserControl, IDtmFunctionControl
	{
		/// <summary>
		/// Messaging channel to the device; it must be set through SetFunction before any read or
		/// write, because SendRequest and PressButton cast it to GuiFunction and dereference it.
		/// </summary>
		private IUserInterfaceFunction _Function;
		/// <summary>
		/// One flag per tab. Each is set once that tab's read request has been started and cleared
		/// again if its reply fails, so refocusing a read tab does not read again; only its Read
		/// button does.
		/// </summary>
		private bool AdaptiveLoaded;
		private bool RowLoaded;
		private bool ThresholdLoaded;
		/// <summary>
		/// Tab that receives focus when Return is pressed in a text box. It tracks the last tab
		/// that Got_Focus saw.
		/// </summary>
		private System.Windows.Controls.TabItem CurrentTab;

		/// <summary>
		/// Variable objects exactly as the device returned them, null until their first read. Edits
		/// are stored on these objects, so they carry the pending values that a Write sends.
		/// </summary>
		private DeviceVariables TELRALORMinAmplify = null;
		private DeviceVariables TELRALORMinFlow = null;
		private DeviceVariables TELRALORParasitThreshold = null;
		private DeviceVariables TELRALORCavitationAmpl = null;
		private DeviceVariables TELRALORMedianaFilterConf = null;
		private DeviceVariables TELRALORAverageTime = null;

		private DeviceVariables TELRALORFiltersConfig = null;

		private DeviceVariables HARTZFilter1Low = null;
		private DeviceVariables HARTZFilter1High = null;
		private DeviceVariables HARTZFilter1Coef = null;
		private DeviceVariables HARTZFilter2Low = null;
		private DeviceVariables HARTZFilter2High = null;
		private DeviceVariables HARTZFilter2Coef = null;
		private DeviceVariables HARTZFilter3Low = null;
		private DeviceVariables HARTZFilter3High = null;
		private DeviceVariables HARTZFilter3Coef = null;
		private DeviceVariables HARTZFilter4Low = null;
		private DeviceVariables HARTZFilter4High = null;
		private DeviceVariables HARTZFilter4Coef = null;

		private DeviceVariables HARTAFilter1Freq = null;
		private DeviceVariables HARTAFilter1Ampl = null;
		private DeviceVariables HARTAFilter2Freq = null;
		private DeviceVariables HARTAFilter2Ampl = null;
		private DeviceVariables HARTAFilter3Freq = null;
		private DeviceVariables HARTAFilter3Ampl = null;
		private DeviceVariables HARTAFilter4Freq = null;
		private DeviceVariables HARTAFilter4Ampl = null;

		/// <summary>
		/// Last values read from or confirmed by the device. Edits are compared against these to
		/// decide whether a control stays highlighted.
		/// </summary>
		private float MinAmplify;
		private float MinFlow;
		private float ParasitThreshold;
		private float CavitationAmpl;
		private int MedianaFilterConf;
		private float AverageTime;

		/// <summary>
		/// Value of device variable 98. Its mask bits drive the four band filter checkboxes and the
		/// adaptive filter checkbox, so the Filters and Adaptive tabs share it.
		/// </summary>
		private BitsConfig FiltersConfig;

		private float ZFilter1Low;
		private float ZFilter1High;
		private float ZFilter1Coef;
		private float ZFilter2Low;
		private float ZFilter2High;
		private float ZFilter2Coef;
		private float ZFilter3Low;
		private float ZFilter3High;
		private float ZFilter3Coef;
		private float ZFilter4Low;
		private float ZFilter4High;
		private float ZFilter4Coef;

		private float AFilter1Freq;
		private float AFilter1Ampl;
		private float AFilter2Freq;
		private float AFilter2Ampl;
		private float AFilter3Freq;
		private float AFilter3Ampl;
		private float AFilter4Freq;
		private float AFilter4Ampl;

		/// <summary>
		/// Starts with no tab loaded and no variables known, so every input stays disabled until
		/// the device answers.
		/// </summary>
		public WpfFiltersControl()
		{
			InitializeComponent();
			AdaptiveLoaded = false;
			RowLoaded = false;
			ThresholdLoaded = false;
			TELRALORMinAmplify = null;
			TELRALORMinFlow = null;
			TELRALORParasitThreshold = null;
			TELRALORCavitationAmpl = null;
			TELRALORMedianaFilterConf = null;

			TELRALORFiltersConfig = null;

			HARTZFilter1Low = null;
			HARTZFilter1High = null;
			HARTZFilter1Coef = null;
			HARTZFilter2Low = null;
			HARTZFilter2High = null;
			HARTZFilter2Coef = null;
			HARTZFilter3Low = null;
			HARTZFilter3High = null;
			HARTZFilter3Coef = null;
			HARTZFilter4Low = null;
			HARTZFilter4High = null;
			HARTZFilter4Coef = null;

			HARTAFilter1Freq = null;
			HARTAFilter1Ampl = null;
			HARTAFilter2Freq = null;
			HARTAFilter2Ampl = null;
			HARTAFilter3Freq = null;
			HARTAFilter3Ampl = null;
			HARTAFilter4Freq = null;
			HARTAFilter4Ampl = null;
			// Gives the Return key a focus target before any tab has reported focus.
			CurrentTab = TabThreshold;
		}

		/// <summary>
		/// Runs an action on this control's dispatcher, either blocking until it finishes or
		/// queued. Any exception the action throws is discarded.
		/// </summary>
		public void DispatchCall(Action action, bool synchronously = false)
		{
			if (action == null)
				throw new ArgumentNullException("action");
			// The wrapper swallows every exception, so a failing action never reaches the
			// dispatcher and is never reported.
			Action action2 = delegate
			{
				try
				{
					action();
				}
				catch (Exception)
				{
				}
			};
			// Dispatcher.Invoke waits for the UI thread to run the action, while BeginInvoke
			// returns at once and runs it later at Normal priority.
			if (synchronously)
				Dispatcher.Invoke(DispatcherPriority.Normal, action2);
			else
				Dispatcher.BeginInvoke(DispatcherPriority.Normal, action2);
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
		/// Reads the thresholds tab, which the constructor made CurrentTab, without waiting for it
		/// to receive focus.
		/// </summary>
		public void OnDtmFunctionInit()
		{
			Got_Focus(TabThreshold);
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
		/// Must run before any tab is read or written; until then SendRequest fails and returns
		/// false.
		/// </summary>
		public void SetFunction(IUserInterfaceFunction function)
		{
			_Function= function;
		}

		private void SetButton_Click(object sender, RoutedEventArgs e)
		{
			PressButton(sender);
		}

		/// <summary>
		/// GotFocus is a routed event, so it also bubbles up from any text box, check box or button
		/// inside the tab. The Loaded flags in Got_Focus keep these repeats from sending new reads.
		/// </summary>
		private void Tab_GotFocus(object sender, RoutedEventArgs e)
		{
			Got_Focus(sender);
		}

		private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ColorComboBox(sender);
		}

		private void TexBox_LostFocus(object sender, RoutedEventArgs e)
		{
			ColorTextBox(sender);
		}

		private void Filter_Checked(object sender, RoutedEventArgs e)
		{
			ColorCheckBox(sender);
		}

		/// <summary>
		/// Return moves focus to the current tab. The text box then loses focus, which runs
		/// ColorTextBox exactly as a click elsewhere would, and the tab's own GotFocus does not
		/// reload because its flag is set.
		/// </summary>
		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			TextBox tb = (TextBox)sender;
			if (e.Key == Key.Return)
			{
				CurrentTab.Focus();
			}
		}

		/// <summary>
		/// Turns the device's raw median filter value into a combo box index from 0 to 5. For
		/// example, 0x140 becomes 2. Any value not in the table falls back to 0, the Off entry.
		/// </summary>
		private int GetMedianaSelection(int value)
		{
			switch (value)
			{
				case 0x00: return 0;
				case 0xc0: return 1;
				case 0x140: return 2;
				case 0x1c0: return 3;
				case 0x240: return 4;
				case 0x2c0: return 5;
			}
			return 0;
		}

		/// <summary>
		/// Inverse of GetMedianaSelection: index 3 gives 0x1c0. An index outside 0 to 5, such as -1
		/// when nothing is selected, gives 0.
		/// </summary>
		private int SetMedianaSelection(int value)
		{
			switch (value)
			{
				case 0: return 0x00;
				case 1: return 0xc0;
				case 2: return 0x140;
				case 3: return 0x1c0;
				case 4: return 0x240;
				case 5: return 0x2c0;
			}
			return 0;
		}


		/// <summary>
		/// Starts an asynchronous read of the listed variable numbers and returns without waiting.
		/// Controls are filled later from the reply.
		/// </summary>
		private bool SendRequest(List<byte> lst)
		{
			FdtList<DtmRequestMessage> requestMsgs = new FdtList<DtmRequestMessage> { new GetVariablesRequestMessage(lst) };

			// An empty list counts as success without contacting the device.
			if (lst.Count == 0)
				return true;

			// Only a failure while starting the send reaches the outer catch. If _Function is
			// unset or not a GuiFunction, the as-cast yields null and the dereference throws here.
			try
			{
				(_Function as GuiFunction).DtmUiMessaging.BeginSendMessages(requestMsgs, null, delegate (IAsyncResult asyncResult)
				{
					// Runs on the messaging callback. Any failure in ending the send, casting the
					// reply or updating the UI is swallowed, and the controls stay as they were.
					try
					{
						// Only the first response message is used, matching the single request
						// message that was sent.
						FdtList<DtmResponseMessage> responseMsgs = (_Function as GuiFunction).DtmUiMessaging.EndSendMessages(asyncResult);
						GetVariablesResponseMessage msg = (GetVariablesResponseMessage)responseMsgs.First();
						// WPF controls may only be touched on their owning thread, so all field
						// and control updates are run synchronously on the dispatcher.
						Dispatcher.Invoke((Action)delegate
						{
							foreach (DeviceVariables dv_tmp in msg.Lst)
							{
								// Results are matched by variable number, so the reply's order
								// does not matter and numbers without a case are ignored.
								switch (dv_tmp.Number)
								{
									case 20:        // ZFilterMinAmplify
										TELRALORMinAmplify = dv_tmp;
										// Each case stores the returned object and its value as
										// the new baseline, shows the value, enables the box and
										// clears any edit highlight.
										MinAmplify = dv_tmp.GetValueFloat();
										// Formatted with three decimals in the current culture:
										// 1.5 shows as 1.500.
										MinAmplifyBox.Text = MinAmplify.ToString("0.000");
										MinAmplifyBox.IsEnabled = true;
										MinAmplifyBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 21:        // ZFilterMinFlow
										TELRALORMinFlow = dv_tmp;
										MinFlow = dv_tmp.GetValueFloat();
										MinFlowBox.Text = MinFlow.ToString("0.000");
										MinFlowBox.IsEnabled = true;
										MinFlowBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 126:       // ZFilterParasitThreshold
										TELRALORParasitThreshold = dv_tmp;
										ParasitThreshold = dv_tmp.GetValueFloat();
										ParasitThresholdBox.Text = ParasitThreshold.ToString("0.000");
										ParasitThresholdBox.IsEnabled = true;
										ParasitThresholdBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 127:       // ZFilterCavitationAmpl
										TELRALORCavitationAmpl = dv_tmp;
										CavitationAmpl = dv_tmp.GetValueFloat();
										// Shown as an integer; the cast truncates, so 12.7 shows
										// as 12.
										CavitationAmplBox.Text = ((int)CavitationAmpl).ToString();
										CavitationAmplBox.IsEnabled = true;
										CavitationAmplBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 99:        // ZFilterMedianaFilterConfig
										TELRALORMedianaFilterConf = dv_tmp;
										MedianaFilterConf = dv_tmp.GetValueInt();
										// The stored value is the combo index, not the raw device
										// value, so ColorComboBox can compare it directly with
										// SelectedIndex.
										MedianaFilterConf = GetMedianaSelection(MedianaFilterConf);
										// Setting SelectedIndex raises SelectionChanged. The two
										// fields above are assigned first, so ColorComboBox finds
										// the variable set and the index unchanged.
										MedianaFilterConfBox.SelectedIndex = MedianaFilterConf;
										MedianaFilterConfBox.IsEnabled = true;
										break;
									case 118:       // ZFilterAverageTime
										TELRALORAverageTime = dv_tmp;
										AverageTime = dv_tmp.GetValueFloat();
										// Truncated to an integer for display, as for the
										// cavitation amplitude.
										AverageTimeBox.Text = ((int)AverageTime).ToString();
										AverageTimeBox.IsEnabled = true;
										AverageTimeBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 34:        // ZFilterLowLimit1           
										HARTZFilter1Low = dv_tmp;
										ZFilter1Low = dv_tmp.GetValueFloat();
										ZFilter1LowBox.Text = ZFilter1Low.ToString("0.000");
										ZFilter1LowBox.IsEnabled = true;
										ZFilter1LowBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 35:        // ZFilterLowLimit2 
										HARTZFilter2Low = dv_tmp;
										ZFilter2Low = dv_tmp.GetValueFloat();
										ZFilter2LowBox.Text = ZFilter2Low.ToString("0.000");
										ZFilter2LowBox.IsEnabled = true;
										ZFilter2LowBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 36:        // ZFilterLowLimit3 
										HARTZFilter3Low = dv_tmp;
										ZFilter3Low = dv_tmp.GetValueFloat();
										ZFilter3LowBox.Text = ZFilter3Low.ToString("0.000");
										ZFilter3LowBox.IsEnabled = true;
										ZFilter3LowBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 37:        // ZFilterLowLimit4 
										HARTZFilter4Low = dv_tmp;
										ZFilter4Low = dv_tmp.GetValueFloat();
										ZFilter4LowBox.Text = ZFilter4Low.ToString("0.000");
										ZFilter4LowBox.IsEnabled = true;
										ZFilter4LowBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 38:        // ZFilterHighLimit1 
										HARTZFilter1High = dv_tmp;
										ZFilter1High = dv_tmp.GetValueFloat();
										ZFilter1HighBox.Text = ZFilter1High.ToString("0.000");
										ZFilter1HighBox.IsEnabled = true;
										ZFilter1HighBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 39:        // ZFilterHighLimit2 
										HARTZFilter2High = dv_tmp;
										ZFilter2High = dv_tmp.GetValueFloat();
										ZFilter2HighBox.Text = ZFilter2High.ToString("0.000");
										ZFilter2HighBox.IsEnabled = true;
										ZFilter2HighBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 40:        // ZFilterHighLimit3 
										HARTZFilter3High = dv_tmp;
										ZFilter3High = dv_tmp.GetValueFloat();
										ZFilter3HighBox.Text = ZFilter3High.ToString("0.000");
										ZFilter3HighBox.IsEnabled = true;
										ZFilter3HighBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 41:        // ZFilterHighLimit4 
										HARTZFilter4High = dv_tmp;
										ZFilter4High = dv_tmp.GetValueFloat();
										ZFilter4HighBox.Text = ZFilter4High.ToString("0.000");
										ZFilter4HighBox.IsEnabled = true;
										ZFilter4HighBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 42:       // ZFilterCoefficient1 
										HARTZFilter1Coef = dv_tmp;
										ZFilter1Coef = dv_tmp.GetValueFloat();
										ZFilter1CoefBox.Text = ZFilter1Coef.ToString("0.000");
										ZFilter1CoefBox.IsEnabled = true;
										ZFilter1CoefBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 43:       // ZFilterCoefficient2 
										HARTZFilter2Coef = dv_tmp;
										ZFilter2Coef = dv_tmp.GetValueFloat();
										ZFilter2CoefBox.Text = ZFilter2Coef.ToString("0.000");
										ZFilter2CoefBox.IsEnabled = true;
										ZFilter2CoefBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 44:       // ZFilterCoefficient3 
										HARTZFilter3Coef = dv_tmp;
										ZFilter3Coef = dv_tmp.GetValueFloat();
										ZFilter3CoefBox.Text = ZFilter3Coef.ToString("0.000");
										ZFilter3CoefBox.IsEnabled = true;
										ZFilter3CoefBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 45:       // ZFilterCoefficient4 
										HARTZFilter4Coef = dv_tmp;
										ZFilter4Coef = dv_tmp.GetValueFloat();
										ZFilter4CoefBox.Text = ZFilter4Coef.ToString("0.000");
										ZFilter4CoefBox.IsEnabled = true;
										ZFilter4CoefBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 46:       // ZFilterAdaptiveFreq1               
										HARTAFilter1Freq = dv_tmp;
										AFilter1Freq = dv_tmp.GetValueFloat();
										AFilter1FreqBox.Text = AFilter1Freq.ToString("0.000");
										AFilter1FreqBox.IsEnabled = true;
										AFilter1FreqBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 48:       // ZFilterAdaptiveFreq2 
										HARTAFilter2Freq = dv_tmp;
										AFilter2Freq = dv_tmp.GetValueFloat();
										AFilter2FreqBox.Text = AFilter2Freq.ToString("0.000");
										AFilter2FreqBox.IsEnabled = true;
										AFilter2FreqBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 50:       // ZFilterAdaptiveFreq3 
										HARTAFilter3Freq = dv_tmp;
										AFilter3Freq = dv_tmp.GetValueFloat();
										AFilter3FreqBox.Text = AFilter3Freq.ToString("0.000");
										AFilter3FreqBox.IsEnabled = true;
										AFilter3FreqBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 52:       // ZFilterAdaptiveFreq4 
										HARTAFilter4Freq = dv_tmp;
										AFilter4Freq = dv_tmp.GetValueFloat();
										AFilter4FreqBox.Text = AFilter4Freq.ToString("0.000");
										AFilter4FreqBox.IsEnabled = true;
										AFilter4FreqBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 47:       // ZFilterAdaptiveAmpl1 
										HARTAFilter1Ampl = dv_tmp;
										AFilter1Ampl = dv_tmp.GetValueFloat();
										AFilter1AmplBox.Text = AFilter1Ampl.ToString("0.000");
										AFilter1AmplBox.IsEnabled = true;
										AFilter1AmplBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 49:       // ZFilterAdaptiveAmpl2 
										HARTAFilter2Ampl = dv_tmp;
										AFilter2Ampl = dv_tmp.GetValueFloat();
										AFilter2AmplBox.Text = AFilter2Ampl.ToString("0.000");
										AFilter2AmplBox.IsEnabled = true;
										AFilter2AmplBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 51:       // ZFilterAdaptiveAmpl3 
										HARTAFilter3Ampl = dv_tmp;
										AFilter3Ampl = dv_tmp.GetValueFloat();
										AFilter3AmplBox.Text = AFilter3Ampl.ToString("0.000");
										AFilter3AmplBox.IsEnabled = true;
										AFilter3AmplBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 53:       // ZFilterAdaptiveAmpl4               
										HARTAFilter4Ampl = dv_tmp;
										AFilter4Ampl = dv_tmp.GetValueFloat();
										AFilter4AmplBox.Text = AFilter4Ampl.ToString("0.000");
										AFilter4AmplBox.IsEnabled = true;
										AFilter4AmplBox.Background = Brushe.getInstance().BrushBack;
										break;
									case 98:       // ZFilterConfig      
										// Assigned before any IsChecked changes below, because
										// each change raises Filter_Checked and ColorCheckBox
										// returns early while TELRALORFiltersConfig is null.
										TELRALORFiltersConfig = dv_tmp;
										// The mask is read right after storing i, so the code
										// treats i and mask as two views of the same value.
										FiltersConfig.i = dv_tmp.GetValueInt();
										if ((FiltersConfig.mask & ConfigMask.Bit1) == ConfigMask.Bit1) Filter1.IsChecked = true;
										else Filter1.IsChecked = false;

										if ((FiltersConfig.mask & ConfigMask.Bit2) == ConfigMask.Bit2) Filter2.IsChecked = true;
										else Filter2.IsChecked = false;

										if ((FiltersConfig.mask & ConfigMask.Bit3) == ConfigMask.Bit3) Filter3.IsChecked = true;
										else Filter3.IsChecked = false;

										if ((FiltersConfig.mask & ConfigMask.Bit4) == ConfigMask.Bit4) Filter4.IsChecked = true;
										else Filter4.IsChecked = false;

										if ((FiltersConfig.mask & ConfigMask.Bit10) == ConfigMask.Bit10) FilterAdaptive.IsChecked = true;
										else FilterAdaptive.IsChecked = false;

										// The check boxes become editable only once variable 98
										// has arrived, because their states come from it.
										Filter1.IsEnabled = true;
										Filter2.IsEnabled = true;
										Filter3.IsEnabled = true;
										Filter4.IsEnabled = true;
										FilterAdaptive.IsEnabled = true;
										break;
								}
							}

						}
						);
					}
					catch
					{
						DispatchCall(delegate
						{
							if (lst.Contains(46))
								AdaptiveLoaded = false;
							if (lst.Contains(34))
								RowLoaded = false;
							if (lst.Contains(20))
								ThresholdLoaded = false;
						});
					}
				}, null);
				// True means only that the request was started; a failed reply clears the tab's
				// Loaded flag again, so the next focus on that tab reads it again.
				return true;
			}
			catch
			{
				// A false result leaves the caller's Loaded flag clear, so the next focus on that
				// tab tries again.
				return false;
			}
		}

		/// <summary>
		/// Records the focused tab as the Return key target. The first time each tab is seen, it
		/// starts that tab's read.
		/// </summary>
		private void Got_Focus(object sender)
		{
			System.Windows.Controls.TabItem tb = (System.Windows.Controls.TabItem)sender;
			CurrentTab = tb;
			if (tb == TabThreshold)
			{
				// Skips the read once this tab's request has started. Only the Read button
				// refreshes it after that.
				if (ThresholdLoaded) return;
				RenewThreshold();
			}

			if (tb == TabRow)
			{
				if (RowLoaded) return;
				RenewRowFilters();
			}

			if (tb == TabAdaptive)
			{
				if (AdaptiveLoaded) return;
				RenewAdaptive();
			}

		}

		/// <summary>
		/// Variable 98 is included because the adaptive filter's on/off bit lives in it. The other
		/// eight numbers are the frequency and amplitude pairs of filters 1 to 4.
		/// </summary>
		private void RenewAdaptive()
		{
			List<byte> lst = new List<byte>();
			lst.Add(98);    // ZFilterConfig        
			lst.Add(46);    // ZFilterAdaptiveFreq1 
			lst.Add(47);    // ZFilterAdaptiveAmpl1 
			lst.Add(48);    // ZFilterAdaptiveFreq2 
			lst.Add(49);    // ZFilterAdaptiveAmpl2 
			lst.Add(50);    // ZFilterAdaptiveFreq3 
			lst.Add(51);    // ZFilterAdaptiveAmpl3 
			lst.Add(52);    // ZFilterAdaptiveFreq4 
			lst.Add(53);    // ZFilterAdaptiveAmpl4 
			if (SendRequest(lst))
				AdaptiveLoaded = true;
		}

		/// <summary>
		/// Requests variable 98 for the four filter check boxes, and each filter's low limit, high
		/// limit and coefficient in filter order.
		/// </summary>
		private void RenewRowFilters()
		{
			List<byte> lst = new List<byte>();
			lst.Add(98);    // ZFilterConfig      
			lst.Add(34);    // ZFilterLowLimit1   
			lst.Add(38);    // ZFilterHighLimit1 
			lst.Add(42);    // ZFilterCoefficient1 
			lst.Add(35);    // ZFilterLowLimit2 
			lst.Add(39);    // ZFilterHighLimit2 
			lst.Add(43);    // ZFilterCoefficient2 
			lst.Add(36);    // ZFilterLowLimit3 
			lst.Add(40);    // ZFilterHighLimit3 
			lst.Add(44);    // ZFilterCoefficient3 
			lst.Add(37);    // ZFilterLowLimit4 
			lst.Add(41);    // ZFilterHighLimit4 
			lst.Add(45);    // ZFilterCoefficient4 
			if (SendRequest(lst))
				RowLoaded = true;
		}

		/// <summary>
		/// Variable 98 is read here too, so the check boxes on the other tabs become usable after
		/// this first load.
		/// </summary>
		private void RenewThreshold()
		{
			List<byte> lst = new List<byte>();
			lst.Add(20);    // ZFilterMinAmplify             
			lst.Add(21);    // ZFilterMinFlow                
			lst.Add(126);   // ZFilterParasitThreshold       
			lst.Add(127);   // ZFilterCavitationAmpl         
			lst.Add(99);    // ZFilterMedianaFilterConfig    
			lst.Add(98);    // ZFilterConfig    
			lst.Add(118);   // ZFilterAverageTime    
			// The flag is set only when the request was started, so a failed start is retried on
			// the next focus.
			if(SendRequest(lst))
				ThresholdLoaded = true;
		}

		/// <summary>
		/// Runs when a text box loses focus. It finds the box's baseline value and its variable
		/// object, then recolours the box and records the edit.
		/// </summary>
		private void ColorTextBox(object sender)
		{
			System.Windows.Controls.TextBox tb = (System.Windows.Controls.TextBox)sender;
			float val = 0;
			float rsval = 0;
			DeviceVariables rsTELRALOR = null;

			// The cavitation amplitude is handled here and returns early, so the shared helper at
			// the end never runs for this box.
			if (tb == CavitationAmplBox)
			{
				rsval = CavitationAmpl;
				rsTELRALOR = TELRALORCavitationAmpl;
				// A true result from GetParam selects the edited highlight; otherwise the normal
				// background is restored.
				if (DeviceVariables.GetParam(tb.Text, rsval, out val))
					tb.Background = Brushe.getInstance().BrushSet;
				else tb.Background = Brushe.getInstance().BrushBack;
				// The box is rewritten as a truncated integer (3.9 becomes 3), while the parsed
				// value itself is stored on the variable object.
				tb.Text = ((int)val).ToString();
				rsTELRALOR.Set(val);
				return;
			}
			if (tb == MinAmplifyBox)
			{
				rsval = MinAmplify;
				rsTELRALOR = TELRALORMinAmplify;
			}
			else if (tb == MinFlowBox)
			{
				rsval = MinFlow;
				rsTELRALOR = TELRALORMinFlow;
			}
			else if (tb == ParasitThresholdBox)
			{
				rsval = ParasitThreshold;
				rsTELRALOR = TELRALORParasitThreshold;
			}
			else if (tb == ZFilter1LowBox)
			{
				rsval = ZFilter1Low;
				rsTELRALOR = HARTZFilter1Low;
			}
			else if (tb == ZFilter2LowBox)
			{
				rsval = ZFilter2Low;
				rsTELRALOR = HARTZFilter2Low;
			}
			else if (tb == ZFilter3LowBox)
			{
				rsval = ZFilter3Low;
				rsTELRALOR = HARTZFilter3Low;
			}
			else if (tb == ZFilter4LowBox)
			{
				rsval = ZFilter4Low;
				rsTELRALOR = HARTZFilter4Low;
			}
			else if (tb == ZFilter1HighBox)
			{
				rsval = ZFilter1High;
				rsTELRALOR = HARTZFilter1High;
			}
			else if (tb == ZFilter2HighBox)
			{
				rsval = ZFilter2High;
				rsTELRALOR = HARTZFilter2High;
			}
			else if (tb == ZFilter3HighBox)
			{
				rsval = ZFilter3High;
				rsTELRALOR = HARTZFilter3High;
			}
			else if (tb == ZFilter4HighBox)
			{
				rsval = ZFilter4High;
				rsTELRALOR = HARTZFilter4High;
			}
			else if (tb == ZFilter1CoefBox)
			{
				rsval = ZFilter1Coef;
				rsTELRALOR = HARTZFilter1Coef;
			}
			else if (tb == ZFilter2CoefBox)
			{
				rsval = ZFilter2Coef;
				rsTELRALOR = HARTZFilter2Coef;
			}
			else if (tb == ZFilter3CoefBox)
			{
				rsval = ZFilter3Coef;
				rsTELRALOR = HARTZFilter3Coef;
			}
			else if (tb == ZFilter4CoefBox)
			{
				rsval = ZFilter4Coef;
				rsTELRALOR = HARTZFilter4Coef;
			}
			else if (tb == AFilter1FreqBox)
			{
				rsval = AFilter1Freq;
				rsTELRALOR = HARTAFilter1Freq;
			}
			else if (tb == AFilter2FreqBox)
			{
				rsval = AFilter2Freq;
				rsTELRALOR = HARTAFilter2Freq;
			}
			else if (tb == AFilter3FreqBox)
			{
				rsval = AFilter3Freq;
				rsTELRALOR = HARTAFilter3Freq;
			}
			else if (tb == AFilter4FreqBox)
			{
				rsval = AFilter4Freq;
				rsTELRALOR = HARTAFilter4Freq;
			}
			else if (tb == AFilter1AmplBox)
			{
				rsval = AFilter1Ampl;
				rsTELRALOR = HARTAFilter1Ampl;
			}
			else if (tb == AFilter2AmplBox)
			{
				rsval = AFilter2Ampl;
				rsTELRALOR = HARTAFilter2Ampl;
			}
			else if (tb == AFilter3AmplBox)
			{
				rsval = AFilter3Ampl;
				rsTELRALOR = HARTAFilter3Ampl;
			}
			else if (tb == AFilter4AmplBox)
			{
				rsval = AFilter4Ampl;
				rsTELRALOR = HARTAFilter4Ampl;
			}
			else if (tb == AverageTimeBox)
			{
				rsval = AverageTime;
				rsTELRALOR = TELRALORAverageTime;
			}

			// Shared helper: receives the box, the last confirmed value and the variable that
			// holds the pending edit, both passed by reference.
			DeviceVariables.ColorTextBox(ref tb, rsval, ref rsTELRALOR);
		}

		/// <summary>
		/// Handles the median filter combo. It records the newly selected raw value on the variable
		/// and highlights the combo if it differs from the last confirmed selection.
		/// </summary>
		private void ColorComboBox(object sender)
		{
			System.Windows.Controls.ComboBox cb = (System.Windows.Controls.ComboBox)sender;
			// Ignores selection changes until the variable has been read, for example while the
			// page is still loading.
			if (TELRALORMedianaFilterConf == null) return;
			int rsval = -1;
			int selval = -1;
			if (cb == MedianaFilterConfBox)
			{
				rsval = MedianaFilterConf;
				selval = MedianaFilterConfBox.SelectedIndex;
				// Stores the raw value for the chosen index, so selecting index 2 stores 0x140,
				// ready for a Write.
				TELRALORMedianaFilterConf.Set(SetMedianaSelection(selval));
			}

			// Compares indexes: the combo keeps the edit highlight only while the selection
			// differs from the last confirmed one.
			if (selval != rsval)
				cb.Background = Brushe.getInstance().BrushSet;
			else cb.Background = Brushe.getInstance().BrushBack;
		}

		/// <summary>
		/// Runs when a filter check box changes. It passes the helper the last confirmed config and
		/// a mask holding only that box's bit.
		/// </summary>
		private void ColorCheckBox(object sender)
		{
			// Ignores changes until variable 98 has been read, including those raised when XAML
			// first builds the check boxes.
			if (TELRALORFiltersConfig == null) return;
			System.Windows.Controls.CheckBox cb = (System.Windows.Controls.CheckBox)sender;
			BitsConfig rsval = new BitsConfig();
			rsval.mask = ConfigMask.None;
			rsval.byte1 = 0;
			rsval.byte2 = 0;
			rsval.byte3 = 0;
			rsval.byte4 = 0;
			rsval.i = 0;
			rsval.f = 0;

			System.Windows.Controls.Label lb = null;
			BitsConfig selval = new BitsConfig();
			selval.mask = ConfigMask.None;
			selval.byte1 = 0;
			selval.byte2 = 0;
			selval.byte3 = 0;
			selval.byte4 = 0;
			selval.i = 0;
			selval.f = 0;
			selval.mask = ConfigMask.None;

			// Each check box maps to one mask bit and to the label beside it, which shows the edit
			// highlight.
			if (cb == Filter1)
			{
				selval.mask = ConfigMask.Bit1;
				lb = Filter1Label;
				rsval = FiltersConfig;
			}

			if (cb == Filter2)
			{
				selval.mask = ConfigMask.Bit2;
				lb = Filter2Label;
				rsval = FiltersConfig;
			}

			if (cb == Filter3)
			{
				selval.mask = ConfigMask.Bit3;
				lb = Filter3Label;
				rsval = FiltersConfig;
			}

			if (cb == Filter4)
			{
				selval.mask = ConfigMask.Bit4;
				lb = Filter4Label;
				rsval = FiltersConfig;
			}

			if (cb == FilterAdaptive)
			{
				selval.mask = ConfigMask.Bit10;
				lb = FilterAdaptiveLabel;
				rsval = FiltersConfig;
			}

			// Variable 98 is passed by reference, so the helper can update the pending config that
			// a Write sends.
			DeviceVariables.ColorCheckBox(ref cb, ref TELRALORFiltersConfig, ref lb, rsval, selval);
		}

		/// <summary>
		/// Read buttons start a new read of their tab. Write buttons collect that tab's variables
		/// and send them in one set request.
		/// </summary>
		private void PressButton(object sender)
		{
			List<DeviceVariables> dvlst = new List<DeviceVariables>();
			System.Windows.Controls.Button bt = (System.Windows.Controls.Button)sender;

			// A Read bypasses the Loaded flags and always sends a new request.
			if (bt == RenewThresholdButton)
			{
				RenewThreshold();
				return;
			}
			if (bt == RenewRowFiltersButton)
			{
				RenewRowFilters();
				return;
			}
			if (bt == RenewAdaptiveButton)
			{
				RenewAdaptive();
				return;
			}
			// Each call pairs a variable object, which holds the pending edit, with the last
			// confirmed value; the helpers decide what to add to the list.
			if (bt == SetThresholdButton)
			{
				DeviceVariables.AddFloatVar(dvlst, TELRALORMinAmplify, MinAmplify);
				DeviceVariables.AddFloatVar(dvlst, TELRALORMinFlow, MinFlow);
				DeviceVariables.AddFloatVar(dvlst, TELRALORParasitThreshold, ParasitThreshold);
				DeviceVariables.AddFloatVar(dvlst, TELRALORCavitationAmpl, CavitationAmpl);
				DeviceVariables.AddIntVar(dvlst, TELRALORMedianaFilterConf, MedianaFilterConf);
				DeviceVariables.AddFloatVar(dvlst, TELRALORAverageTime, AverageTime);
			}
			else if (bt == SetRowFiltersButton)
			{
				DeviceVariables.AddFloatVar(dvlst, HARTZFilter1Low, ZFilter1Low);
				DeviceVariables.AddFloatVar(dvlst, HARTZFilter2Low, ZFilter2Low);
				DeviceVariables.AddFloatVar(dvlst, HARTZFilter3Low, ZFilter3Low);
				DeviceVariables.AddFloatVar(dvlst, HARTZFilter4Low, ZFilter4Low);
				DeviceVariables.AddFloatVar(dvlst, HARTZFilter1High, ZFilter1High);
				DeviceVariables.AddFloatVar(dvlst, HARTZFilter2High, ZFilter2High);
				DeviceVariables.AddFloatVar(dvlst, HARTZFilter3High, ZFilter3High);
				DeviceVariables.AddFloatVar(dvlst, HARTZFilter4High, ZFilter4High);
				DeviceVariables.AddFloatVar(dvlst, HARTZFilter1Coef, ZFilter1Coef);
				DeviceVariables.AddFloatVar(dvlst, HARTZFilter2Coef, ZFilter2Coef);
				DeviceVariables.AddFloatVar(dvlst, HARTZFilter3Coef, ZFilter3Coef);
				DeviceVariables.AddFloatVar(dvlst, HARTZFilter4Coef, ZFilter4Coef);
				// Variable 98 goes with the band filters because their check boxes are stored in
				// it.
				DeviceVariables.AddIntVar(dvlst, TELRALORFiltersConfig, FiltersConfig.i);
			}
			else if (bt == SetAdaptiveButton)
			{
				// Variable 98 is written from this tab too, since the adaptive filter's check box
				// is also stored in it.
				DeviceVariables.AddIntVar(dvlst, TELRALORFiltersConfig, FiltersConfig.i);
				DeviceVariables.AddFloatVar(dvlst, HARTAFilter1Freq, AFilter1Freq);
				DeviceVariables.AddFloatVar(dvlst, HARTAFilter2Freq, AFilter2Freq);
				DeviceVariables.AddFloatVar(dvlst, HARTAFilter3Freq, AFilter3Freq);
				DeviceVariables.AddFloatVar(dvlst, HARTAFilter4Freq, AFilter4Freq);
				DeviceVariables.AddFloatVar(dvlst, HARTAFilter1Ampl, AFilter1Ampl);
				DeviceVariables.AddFloatVar(dvlst, HARTAFilter2Ampl, AFilter2Ampl);
				DeviceVariables.AddFloatVar(dvlst, HARTAFilter3Ampl, AFilter3Ampl);
				DeviceVariables.AddFloatVar(dvlst, HARTAFilter4Ampl, AFilter4Ampl);
			}

			// Nothing is sent when the helpers added no variables.
			if (dvlst.Count == 0) return;

			FdtList<DtmRequestMessage> requestMsgs = new FdtList<DtmRequestMessage> { new SetVariablesRequestMessage(dvlst) };
			try
			{
				(_Function as GuiFunction).DtmUiMessaging.BeginSendMessages(requestMsgs, null, delegate (IAsyncResult asyncResult)
				{

					// As in SendRequest, any failure while handling the reply is swallowed, and
					// the controls keep their current colours.
					try
					{
						FdtList<DtmResponseMessage> responseMsgs = (_Function as GuiFunction).DtmUiMessaging.EndSendMessages(asyncResult);
						SetVariablesResponseMessage msg = (SetVariablesResponseMessage)responseMsgs.First();
						// The UI is updated on the dispatcher thread, because the callback may run
						// on another thread.
						Dispatcher.Invoke((Action)delegate
						{
							foreach (DeviceVariables dv_tmp in msg.Lst)
							{
								// The device returns the written variables. Each one is matched by
								// number against the control it belongs to.
								switch (dv_tmp.Number)
								{
									case 20:        // ZFilterMinAmplify
										// Compares the returned value with the value the old
										// variable object held, which was the pending edit, before
										// that object is replaced. The returned object and value
										// then become the new baseline.
										dv_tmp.CheckColor(MinAmplifyBox, TELRALORMinAmplify.GetValueFloat());
										TELRALORMinAmplify = dv_tmp;
										MinAmplify = dv_tmp.GetValueFloat();
										break;
									case 21:        // ZFilterMinFlow
										dv_tmp.CheckColor(MinFlowBox, TELRALORMinFlow.GetValueFloat());
										TELRALORMinFlow = dv_tmp;
										MinFlow = dv_tmp.GetValueFloat();
										break;
									case 126:       // ZFilterParasitThreshold
										dv_tmp.CheckColor(ParasitThresholdBox, TELRALORParasitThreshold.GetValueFloat());
										TELRALORParasitThreshold = dv_tmp;
										ParasitThreshold = dv_tmp.GetValueFloat();
										break;
									case 127:       // ZFilterCavitationAmpl
										// Integer overload, matching the truncated display of this
										// box.
										dv_tmp.CheckColor(CavitationAmplBox, (int)TELRALORCavitationAmpl.GetValueFloat(), 0);
										TELRALORCavitationAmpl = dv_tmp;
										CavitationAmpl = dv_tmp.GetValueFloat();
										break;
									case 99:        // ZFilterMedianaFilterConfig  
										// The combo is checked by index: the returned raw value is
										// mapped back to an index and passed along with the
										// pending raw value.
										int rsV = GetMedianaSelection(dv_tmp.GetValueInt());
										dv_tmp.CheckColor(MedianaFilterConfBox, TELRALORMedianaFilterConf.GetValueInt(), rsV);
										TELRALORMedianaFilterConf = dv_tmp;
										MedianaFilterConf = rsV;
										break;
									case 118:       // ZFilterAverageTime
										dv_tmp.CheckColor(AverageTimeBox, (int)TELRALORAverageTime.GetValueFloat(), 0);
										TELRALORAverageTime = dv_tmp;
										AverageTime = dv_tmp.GetValueFloat();
										break;
									case 34:        // ZFilterLowLimit1           
										dv_tmp.CheckColor(ZFilter1LowBox, HARTZFilter1Low.GetValueFloat());
										HARTZFilter1Low = dv_tmp;
										ZFilter1Low = dv_tmp.GetValueFloat();
										break;
									case 35:        // ZFilterLowLimit2 
										dv_tmp.CheckColor(ZFilter2LowBox, HARTZFilter2Low.GetValueFloat());
										HARTZFilter2Low = dv_tmp;
										ZFilter2Low = dv_tmp.GetValueFloat();
										break;
									case 36:        // ZFilterLowLimit3 
										dv_tmp.CheckColor(ZFilter3LowBox, HARTZFilter3Low.GetValueFloat());
										HARTZFilter3Low = dv_tmp;
										ZFilter3Low = dv_tmp.GetValueFloat();
										break;
									case 37:        // ZFilterLowLimit4 
										dv_tmp.CheckColor(ZFilter4LowBox, HARTZFilter4Low.GetValueFloat());
										HARTZFilter4Low = dv_tmp;
										ZFilter4Low = dv_tmp.GetValueFloat();
										break;
									case 38:        // ZFilterHighLimit1 
										dv_tmp.CheckColor(ZFilter1HighBox, HARTZFilter1High.GetValueFloat());
										HARTZFilter1High = dv_tmp;
										ZFilter1High = dv_tmp.GetValueFloat();
										break;
									case 39:        // ZFilterHighLimit2 
										dv_tmp.CheckColor(ZFilter2HighBox, HARTZFilter2High.GetValueFloat());
										HARTZFilter2High = dv_tmp;
										ZFilter2High = dv_tmp.GetValueFloat();
										break;
									case 40:        // ZFilterHighLimit3 
										dv_tmp.CheckColor(ZFilter3HighBox, HARTZFilter3High.GetValueFloat());
										HARTZFilter3High = dv_tmp;
										ZFilter3High = dv_tmp.GetValueFloat();
										break;
									case 41:        // ZFilterHighLimit4 
										dv_tmp.CheckColor(ZFilter4HighBox, HARTZFilter4High.GetValueFloat());
										HARTZFilter4High = dv_tmp;
										ZFilter4High = dv_tmp.GetValueFloat();
										break;
									case 42:       // ZFilterCoefficient1 
										dv_tmp.CheckColor(ZFilter1CoefBox, HARTZFilter1Coef.GetValueFloat());
										HARTZFilter1Coef = dv_tmp;
										ZFilter1Coef = dv_tmp.GetValueFloat();
										break;
									case 43:       // ZFilterCoefficient2 
										dv_tmp.CheckColor(ZFilter2CoefBox, HARTZFilter2Coef.GetValueFloat());
										HARTZFilter2Coef = dv_tmp;
										ZFilter2Coef = dv_tmp.GetValueFloat();
										break;
									case 44:       // ZFilterCoefficient3 
										dv_tmp.CheckColor(ZFilter3CoefBox, HARTZFilter3Coef.GetValueFloat());
										HARTZFilter3Coef = dv_tmp;
										ZFilter3Coef = dv_tmp.GetValueFloat();
										break;
									case 45:       // ZFilterCoefficient4 
										dv_tmp.CheckColor(ZFilter4CoefBox, HARTZFilter4Coef.GetValueFloat());
										HARTZFilter4Coef = dv_tmp;
										ZFilter4Coef = dv_tmp.GetValueFloat();
										break;
									case 46:       // ZFilterAdaptiveFreq1               
										dv_tmp.CheckColor(AFilter1FreqBox, HARTAFilter1Freq.GetValueFloat());
										HARTAFilter1Freq = dv_tmp;
										AFilter1Freq = dv_tmp.GetValueFloat();
										break;
									case 48:       // ZFilterAdaptiveFreq2 
										dv_tmp.CheckColor(AFilter2FreqBox, HARTAFilter2Freq.GetValueFloat());
										HARTAFilter2Freq = dv_tmp;
										AFilter2Freq = dv_tmp.GetValueFloat();
										break;
									case 50:       // ZFilterAdaptiveFreq3 
										dv_tmp.CheckColor(AFilter3FreqBox, HARTAFilter3Freq.GetValueFloat());
										HARTAFilter3Freq = dv_tmp;
										AFilter3Freq = dv_tmp.GetValueFloat();
										break;
									case 52:       // ZFilterAdaptiveFreq4 
										dv_tmp.CheckColor(AFilter4FreqBox, HARTAFilter4Freq.GetValueFloat());
										HARTAFilter4Freq = dv_tmp;
										AFilter4Freq = dv_tmp.GetValueFloat();
										break;
									case 47:       // ZFilterAdaptiveAmpl1 
										dv_tmp.CheckColor(AFilter1AmplBox, HARTAFilter1Ampl.GetValueFloat());
										HARTAFilter1Ampl = dv_tmp;
										AFilter1Ampl = dv_tmp.GetValueFloat();
										break;
									case 49:       // ZFilterAdaptiveAmpl2 
										dv_tmp.CheckColor(AFilter2AmplBox, HARTAFilter2Ampl.GetValueFloat());
										HARTAFilter2Ampl = dv_tmp;
										AFilter2Ampl = dv_tmp.GetValueFloat();
										break;
									case 51:       // ZFilterAdaptiveAmpl3 
										dv_tmp.CheckColor(AFilter3AmplBox, HARTAFilter3Ampl.GetValueFloat());
										HARTAFilter3Ampl = dv_tmp;
										AFilter3Ampl = dv_tmp.GetValueFloat();
										break;
									case 53:       // ZFilterAdaptiveAmpl4               
										dv_tmp.CheckColor(AFilter4AmplBox, HARTAFilter4Ampl.GetValueFloat());
										HARTAFilter4Ampl = dv_tmp;
										AFilter4Ampl = dv_tmp.GetValueFloat();
										break;
									case 98:       // ZFilterConfig      
										// Rebuilds all five check boxes from the returned config.
										// A label is highlighted where the returned bit differs
										// from the bit that was sent.
										BitsConfig rsval;
										BitsConfig selval;
										rsval.mask = ConfigMask.None;
										// Read from the old variable object before it is replaced,
										// so it holds the config that was sent.
										rsval.i = TELRALORFiltersConfig.GetValueInt();
										TELRALORFiltersConfig = dv_tmp;
										selval.mask = ConfigMask.None;
										selval.i = dv_tmp.GetValueInt();


										if ((selval.mask & ConfigMask.Bit1) == ConfigMask.Bit1) Filter1.IsChecked = true;
										else Filter1.IsChecked = false;
										// Raw bits 2, 4, 8, 16 and 1024 are compared for the four
										// band filters and the adaptive filter. Equal bits clear
										// the label's background; different bits highlight it.
										if (((int)selval.mask & 2) == ((int)rsval.mask & 2)) Filter1Label.Background = Brushe.getInstance().BrushTrans;
										else Filter1Label.Background = Brushe.getInstance().BrushSet;

										if ((selval.mask & ConfigMask.Bit2) == ConfigMask.Bit2) Filter2.IsChecked = true;
										else Filter2.IsChecked = false;
										if (((int)selval.mask & 4) == ((int)rsval.mask & 4)) Filter2Label.Background = Brushe.getInstance().BrushTrans;
										else Filter2Label.Background = Brushe.getInstance().BrushSet;

										if ((selval.mask & ConfigMask.Bit3) == ConfigMask.Bit3) Filter3.IsChecked = true;
										else Filter3.IsChecked = false;
										if (((int)selval.mask & 8) == ((int)rsval.mask & 8)) Filter3Label.Background = Brushe.getInstance().BrushTrans;
										else Filter3Label.Background = Brushe.getInstance().BrushSet;

										if ((selval.mask & ConfigMask.Bit4) == ConfigMask.Bit4) Filter4.IsChecked = true;
										else Filter4.IsChecked = false;
										if (((int)selval.mask & 16) == ((int)rsval.mask & 16)) Filter4Label.Background = Brushe.getInstance().BrushTrans;
										else Filter4Label.Background = Brushe.getInstance().BrushSet;

										if ((selval.mask & ConfigMask.Bit10) == ConfigMask.Bit10) FilterAdaptive.IsChecked = true;
										else FilterAdaptive.IsChecked = false;
										if (((int)selval.mask & 1024) == ((int)rsval.mask & 1024)) FilterAdaptiveLabel.Background = Brushe.getInstance().BrushTrans;
										else FilterAdaptiveLabel.Background = Brushe.getInstance().BrushSet;
										// Updated only after the check boxes change, so the
										// ColorCheckBox calls raised by those changes still
										// compare against the previous confirmed config.
										FiltersConfig.i = dv_tmp.GetValueInt();

										break;

								}
							}
						});
					}
					catch { }
				}, null);
			}
			catch { }
		}

	}

}
