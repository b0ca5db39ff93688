/*
 * Holds one numbered meter variable as a four-byte value that can be read or written as bytes, int
 * or float, and derives its units code, classification code and value type from the number alone.
 * The static helpers link it to WPF edit fields. The parse methods turn typed text into a value
 * and report whether it differs from a reference value. The Color methods paint a box or label
 * with one brush when a value is unchanged and another when it has changed. AddFloatVar and
 * AddIntVar collect only the variables whose stored value differs from a given one. Assigning
 * Number re-runs the lookup but leaves the stored value as it is.
 */
using System;
using System.Collections.Generic;

namespace Altatec.Device.Dtm.Other
{
    public sealed class DeviceVariables
    {
        /// <summary>
        /// Variable numbers used by the switches in InitVariable; any byte not listed, such as the
        /// 250 used by the parameterless constructor, falls through both switches and keeps the
        /// default units, classification and Float type.
        /// </summary>
        public const byte _TELRALORVolumeFlow = 0;
        public const byte _TELRALORVolumeFlowNoCorrT = 1;
        public const byte _TELRALORVolumeFlowNoCorr = 2;
        public const byte _TELRALORZeroVolume = 3;
        public const byte _TELRALORFullVolume = 4;
        public const byte _TELRALORTemperature = 5;
        public const byte _TELRALORAmplify = 6;
        public const byte _TELRALORFrequency = 7;
        public const byte _TELRALORFreqOut = 8;
        public const byte _TELRALORDispersion = 9;
        public const byte _TELRALORFrequency1 = 10;
        public const byte _TELRALORFrequency2 = 11;
        public const byte _TELRALORFrequency3 = 12;
        public const byte _TELRALORFrequency4 = 13;
        public const byte _TELRALORAmplify1 = 14;
        public const byte _TELRALORAmplify2 = 15;
        public const byte _TELRALORAmplify3 = 16;
        public const byte _TELRALORAmplify4 = 17;
        public const byte _TELRALORMinPasportFlow = 18;
        public const byte _TELRALORMaxPasportFlow = 19;
        public const byte _TELRALORMinAmplify = 20;
        public const byte _TELRALORMinFlow = 21;
        public const byte _TELRALORFreqCalcLevel = 22;
        public const byte _HARTKFactor = 23;
        public const byte _HARTKFactorCoef = 24;
        public const byte _TELRALORMaxFlowLiq = 25;
        public const byte _TELRALORMaxFlowGaz = 26;
        public const byte _TELRALORMaxFreqOutParam = 27;
        public const byte _TELRALORFlow4mA = 28;
        public const byte _TELRALORFlow20mA = 29;
        public const byte _TELRALORBaseTemperature = 30;
        public const byte _TELRALORAreaTemperature = 31;
        public const byte _TELRALORTemperatureCoef = 32;
        public const byte _TELRALORCounterWritePeriod = 33;
        public const byte _HARTZFilter1Low = 34;
        public const byte _HARTZFilter2Low = 35;
        public const byte _HARTZFilter3Low = 36;
        public const byte _HARTZFilter4Low = 37;
        public const byte _HARTZFilter1High = 38;
        public const byte _HARTZFilter2High = 39;
        public const byte _HARTZFilter3High = 40;
        public const byte _HARTZFilter4High = 41;
        public const byte _HARTZFilter1Coef = 42;
        public const byte _HARTZFilter2Coef = 43;
        public const byte _HARTZFilter3Coef = 44;
        public const byte _HARTZFilter4Coef = 45;
        public const byte _HARTAFilter1Freq = 46;
        public const byte _HARTAFilter1Ampl = 47;
        public const byte _HARTAFilter2Freq = 48;
        public const byte _HARTAFilter2Ampl = 49;
        public const byte _HARTAFilter3Freq = 50;
        public const byte _HARTAFilter3Ampl = 51;
        public const byte _HARTAFilter4Freq = 52;
        public const byte _HARTAFilter4Ampl = 53;
        public const byte _TELRALORPulseWeight = 54;
        public const byte _TELRALORMinPulseLength = 55;

        /// <summary>
        /// Table points are interleaved flow and coefficient pairs: liquid point n has its flow at
        /// 56 + 2(n−1) and its coefficient one above, so P3 is 60 and 61. Gas points follow the
        /// same pattern from 76, so gas P3 is 80 and 81.
        /// </summary>
        public const byte _TELRALORTableLiqFlowP1 = 56;
        public const byte _TELRALORTableLiqCoefP1 = 57;
        public const byte _TELRALORTableLiqFlowP2 = 58;
        public const byte _TELRALORTableLiqCoefP2 = 59;
        public const byte _TELRALORTableLiqFlowP3 = 60;
        public const byte _TELRALORTableLiqCoefP3 = 61;
        public const byte _TELRALORTableLiqFlowP4 = 62;
        public const byte _TELRALORTableLiqCoefP4 = 63;
        public const byte _TELRALORTableLiqFlowP5 = 64;
        public const byte _TELRALORTableLiqCoefP5 = 65;
        public const byte _TELRALORTableLiqFlowP6 = 66;
        public const byte _TELRALORTableLiqCoefP6 = 67;
        public const byte _TELRALORTableLiqFlowP7 = 68;
        public const byte _TELRALORTableLiqCoefP7 = 69;
        public const byte _TELRALORTableLiqFlowP8 = 70;
        public const byte _TELRALORTableLiqCoefP8 = 71;
        public const byte _TELRALORTableLiqFlowP9 = 72;
        public const byte _TELRALORTableLiqCoefP9 = 73;
        public const byte _TELRALORTableLiqFlowP10 = 74;
        public const byte _TELRALORTableLiqCoefP10 = 75;

        public const byte _TELRALORTableGazFlowP1 = 76;
        public const byte _TELRALORTableGazCoefP1 = 77;
        public const byte _TELRALORTableGazFlowP2 = 78;
        public const byte _TELRALORTableGazCoefP2 = 79;
        public const byte _TELRALORTableGazFlowP3 = 80;
        public const byte _TELRALORTableGazCoefP3 = 81;
        public const byte _TELRALORTableGazFlowP4 = 82;
        public const byte _TELRALORTableGazCoefP4 = 83;
        public const byte _TELRALORTableGazFlowP5 = 84;
        public const byte _TELRALORTableGazCoefP5 = 85;
        public const byte _TELRALORTableGazFlowP6 = 86;
        public const byte _TELRALORTableGazCoefP6 = 87;
        public const byte _TELRALORTableGazFlowP7 = 88;
        public const byte _TELRALORTableGazCoefP7 = 89;
        public const byte _TELRALORTableGazFlowP8 = 90;
        public const byte _TELRALORTableGazCoefP8 = 91;
        public const byte _TELRALORTableGazFlowP9 = 92;
        public const byte _TELRALORTableGazCoefP9 = 93;
        public const byte _TELRALORTableGazFlowP10 = 94;
        public const byte _TELRALORTableGazCoefP10 = 95;

        public const byte _TELRALORZeroVolumeNoCorr = 96;
        public const byte _TELRALORFullVolumeNoCorr = 97;
        public const byte _TELRALORFiltersConfig = 98;
        public const byte _TELRALORMedianaFilterConf = 99;
        public const byte _TELRALORPassword = 100;
        public const byte _TELRALORPassword2 = 101;
        public const byte _TELRALORNumPoints = 102;
        public const byte _TELRALORFreqLimit = 103;
        public const byte _TELRALORMeasuringArea = 104;
        public const byte _TELRALORDiameter = 105;
        public const byte _TELRALORCorrConfig = 106;
        public const byte _HARTCRC1 = 107;
        public const byte _HARTCRC2 = 108;
        public const byte _TELRALORCoils = 109;
        public const byte _HARTKDown = 110;
        public const byte _TELRALORVolumeFlowDown = 111;
        public const byte _TELRALORFullVolumeDown = 112;
        public const byte _TELRALORZeroVolumeDown = 113;
        public const byte _TELRALORMaxFreqOutDown = 114;
        public const byte _TELRALORPulseWeightDown = 115;
        public const byte _TELRALORFreqConfig = 116;
        public const byte _TELRALORInterErrors = 117;
        public const byte _TELRALORAverageTime = 118;

        public const byte _TELRALORDisplayFirstLine = 119;
        public const byte _TELRALORDisplaySecondLine = 120;
        public const byte _HARTLCDContrast = 121;
        public const byte _HARTLCDRatio = 122;
        public const byte _TELRALORTime = 123;
        public const byte _HARTUID = 124;
        public const byte _TELRALORFlowLCDDigits = 125;
        public const byte _TELRALORParasitThreshold = 126;
        public const byte _TELRALORCavitationAmpl = 127;
        public const byte _TELRALORWriteProtect = 128;
        public const byte _TELRALOREmulateConsum = 129;
        public const byte _TELRALOREmulateConfig = 130;
        public const byte _TELRALOROutputType = 131;
        public const byte _TELRALORErrMaskX = 132;
        public const byte _TELRALORErrMaskY = 133;
        public const byte _HARTLCDLanguage = 134;

        /// <summary>
        /// Raw storage for the value; the Set overloads write it as bytes, int or float and the
        /// getters read it back the same way, and InitVariable never touches it.
        /// </summary>
        private BitsConfig ss;
        /// <summary>
        /// Backing field for Number; constructors assign it directly and then call InitVariable
        /// once, while the Number setter reruns InitVariable on every assignment.
        /// </summary>
        byte _number;

        /// <summary>
        /// Copies four bytes in reversed order: bytes[startIndex] goes to byte4 and
        /// bytes[startIndex+3] to byte1. For a non-negative startIndex the highest index is read
        /// first, so a too-short array throws IndexOutOfRangeException before any field changes.
        /// </summary>
        public void Set(byte[] bytes, int startIndex)
        {
            ss.byte1 = bytes[startIndex+3];
            ss.byte2 = bytes[startIndex+2];
            ss.byte3 = bytes[startIndex+1];
            ss.byte4 = bytes[startIndex];
        }

        public void Set(int value)
        {
            ss.i = value;
        }

        public void Set(float value)
        {
            ss.f = value;
        }

        public int GetValueInt()
        {
            return ss.i;
        }

        public float GetValueFloat()
        {
            return ss.f;
        }

        /// <summary>
        /// Puts the byte fields back in the same reversed positions Set(byte[], int) used, so bytes
        /// read from {a,b,c,d} at any offset come back as {a,b,c,d}; a new array is returned on
        /// each call.
        /// </summary>
        public byte[] GetValueBytes()
        {
            byte[] bytes = {0,0,0,0};
            bytes[3] = ss.byte1;
            bytes[2] = ss.byte2;
            bytes[1] = ss.byte3;
            bytes[0] = ss.byte4;

            return bytes;
        }

        /// <summary>
        /// Units, Classification and DeviceStatus are assigned only in InitVariable, so they always
        /// match the current Number.
        /// </summary>
        public byte Units { get; private set; }

        public byte Number
        {
            get
            {
                return _number;
            }
            set
            {
                _number = value;
                // Reruns the lookup so units, classification and type follow the new number; the
                // stored value in ss is kept, so a value read for one number is then read under
                // the new number's type.
                InitVariable();
            }
        }

        public byte Classification { get; private set; }

        public byte DeviceStatus { get; private set; }

        public VarType type { get; private set; }

        /// <summary>
        /// Starts at number 250, which matches no constant, so the instance has units 251,
        /// classification 0 and type Float until Number is assigned.
        /// </summary>
        public DeviceVariables()
        {
            _number = 250;
            InitVariable();

        }

        public DeviceVariables(byte num)
        {
            _number = num;
            InitVariable();

        }

        /// <summary>
        /// The value overloads store the value as given after InitVariable has run; the type chosen
        /// there does not change which field is written.
        /// </summary>
        public DeviceVariables(byte num, float value)
        {
            _number = num;
            InitVariable();

            ss.f = value;
        }

        public DeviceVariables(byte num, int value)
        {
            _number = num;
            InitVariable();

            ss.i = value;
        }

        public DeviceVariables(byte num, byte[] value, int index)
        {
            _number = num;
            InitVariable();

            Set(value, index);
        }

        /// <summary>
        /// DeviceStatus is always reset to 192. The first switch picks units and classification,
        /// leaving 251 and 0 for numbers it does not list; _HARTKFactor gets units 241 but keeps
        /// classification 0. The second switch picks the value type, with Float as the default.
        /// Example: _TELRALORBaseTemperature (30) gets units 32, classification 0x40 and type SFloat,
        /// while _TELRALORTime (123) gets units 51, classification 0x46 and type Time.
        /// </summary>
        private void InitVariable()
        {
            DeviceStatus = 192;
            Classification = 0;
            Units = 251;

            switch (_number)
            {
                case _TELRALORVolumeFlow:
                case _TELRALORVolumeFlowNoCorrT:
                case _TELRALORVolumeFlowNoCorr:
                case _TELRALORMinPasportFlow:
                case _TELRALORMaxPasportFlow:
                case _TELRALORMinFlow:
                case _TELRALORMaxFlowLiq:
                case _TELRALORMaxFlowGaz:
                case _TELRALORMaxFreqOutParam:
                case _TELRALORFlow4mA:
                case _TELRALORFlow20mA:
                case _TELRALORVolumeFlowDown:
                case _TELRALORMaxFreqOutDown:
                case _TELRALOREmulateConsum:
                    Units = 19;
                    Classification = 0x42;
                    break;
                case _TELRALORZeroVolume:
                case _TELRALORFullVolume:
                case _TELRALORZeroVolumeNoCorr:
                case _TELRALORFullVolumeNoCorr:
                case _TELRALORFullVolumeDown:
                case _TELRALORZeroVolumeDown:
                    Units = 43;
                    Classification = 0x44;
                    break;
                case _TELRALORTemperature:
                case _TELRALORBaseTemperature:
                case _TELRALORAreaTemperature:
                    Units = 32;
                    Classification = 0x40;
                    break;
                case _TELRALORFrequency:
                case _TELRALORFreqOut:
                case _TELRALORFrequency1:
                case _TELRALORFrequency2:
                case _TELRALORFrequency3:
                case _TELRALORFrequency4:
                case _HARTZFilter1Low:
                case _HARTZFilter2Low:
                case _HARTZFilter3Low:
                case _HARTZFilter4Low:
                case _HARTZFilter1High:
                case _HARTZFilter2High:
                case _HARTZFilter3High:
                case _HARTZFilter4High:
                case _HARTAFilter1Freq:
                case _HARTAFilter2Freq:
                case _HARTAFilter3Freq:
                case _HARTAFilter4Freq:
                    Units = 38;
                    Classification = 0x50;
                    break;
                case _HARTKFactor:
                    Units = 241;
                    break;
                case _TELRALORCounterWritePeriod:
                case _TELRALORMinPulseLength:
                case _TELRALORAverageTime:
                case _TELRALORTime:
                    Units = 51;
                    Classification = 0x46;
                    break;
                case _TELRALORPulseWeight:
                case _TELRALORPulseWeightDown:
                    Units = 41;
                    Classification = 0x44;
                    break;
                case _TELRALORTableLiqFlowP1:
                case _TELRALORTableLiqCoefP1:
                case _TELRALORTableLiqFlowP2:
                case _TELRALORTableLiqCoefP2:
                case _TELRALORTableLiqFlowP3:
                case _TELRALORTableLiqCoefP3:
                case _TELRALORTableLiqFlowP4:
                case _TELRALORTableLiqCoefP4:
                case _TELRALORTableLiqFlowP5:
                case _TELRALORTableLiqCoefP5:
                case _TELRALORTableLiqFlowP6:
                case _TELRALORTableLiqCoefP6:
                case _TELRALORTableLiqFlowP7:
                case _TELRALORTableLiqCoefP7:
                case _TELRALORTableLiqFlowP8:
                case _TELRALORTableLiqCoefP8:
                case _TELRALORTableLiqFlowP9:
                case _TELRALORTableLiqCoefP9:
                case _TELRALORTableLiqFlowP10:
                case _TELRALORTableLiqCoefP10:

                case _TELRALORTableGazFlowP1:
                case _TELRALORTableGazCoefP1:
                case _TELRALORTableGazFlowP2:
                case _TELRALORTableGazCoefP2:
                case _TELRALORTableGazFlowP3:
                case _TELRALORTableGazCoefP3:
                case _TELRALORTableGazFlowP4:
                case _TELRALORTableGazCoefP4:
                case _TELRALORTableGazFlowP5:
                case _TELRALORTableGazCoefP5:
                case _TELRALORTableGazFlowP6:
                case _TELRALORTableGazCoefP6:
                case _TELRALORTableGazFlowP7:
                case _TELRALORTableGazCoefP7:
                case _TELRALORTableGazFlowP8:
                case _TELRALORTableGazCoefP8:
                case _TELRALORTableGazFlowP9:
                case _TELRALORTableGazCoefP9:
                case _TELRALORTableGazFlowP10:
                case _TELRALORTableGazCoefP10:
                    Units = 57;
                    Classification = 0x6F;
                    break;
                case _TELRALORTemperatureCoef:
                    Units = 242;
                    Classification = 0x6F;
                    break;
            }

            // Reset before the switch so that a number with no case here, such as _TELRALORVolumeFlow,
            // ends as Float even when Number was previously set to a differently typed variable.
            type = VarType.Float;
            switch (_number)
            {
                case _TELRALORBaseTemperature:
                case _TELRALORAreaTemperature:
                case _TELRALORTemperatureCoef:
                case _TELRALORTableLiqCoefP1:
                case _TELRALORTableLiqCoefP2:
                case _TELRALORTableLiqCoefP3:
                case _TELRALORTableLiqCoefP4:
                case _TELRALORTableLiqCoefP5:
                case _TELRALORTableLiqCoefP6:
                case _TELRALORTableLiqCoefP7:
                case _TELRALORTableLiqCoefP8:
                case _TELRALORTableLiqCoefP9:
                case _TELRALORTableLiqCoefP10:
                case _TELRALORTableGazCoefP1:
                case _TELRALORTableGazCoefP2:
                case _TELRALORTableGazCoefP3:
                case _TELRALORTableGazCoefP4:
                case _TELRALORTableGazCoefP5:
                case _TELRALORTableGazCoefP6:
                case _TELRALORTableGazCoefP7:
                case _TELRALORTableGazCoefP8:
                case _TELRALORTableGazCoefP9:
                case _TELRALORTableGazCoefP10:
                    type = VarType.SFloat;
                    break;
                case _TELRALORFiltersConfig:
                case _TELRALORMedianaFilterConf:
                case _TELRALORCorrConfig:
                case _TELRALORCoils:
                case _TELRALOREmulateConfig:
                case _TELRALORErrMaskX:
                case _TELRALORErrMaskY:
                    type = VarType.BitEnum;
                    break;
                case _TELRALORNumPoints:
                case _TELRALORFreqLimit:
                case _TELRALORMeasuringArea:
                case _TELRALORDiameter:
                case _TELRALORFreqConfig:
                case _TELRALORDisplayFirstLine:
                case _TELRALORDisplaySecondLine:
                case _TELRALORWriteProtect:
                case _TELRALOROutputType:
                case _HARTLCDLanguage:
                    type = VarType.Enumerated;
                    break;
                case _HARTCRC1:
                case _HARTCRC2:
                case _TELRALORAverageTime:
                case _HARTLCDContrast:
                case _HARTLCDRatio:
                case _TELRALORFlowLCDDigits:
                    type = VarType.Int16;
                    break;
                case _TELRALORInterErrors:
                case _HARTUID:
                    type = VarType.Int32;
                    break;
                case _TELRALORTime:
                    type = VarType.Time;
                    break;
            }
        }

        /// <summary>
        /// Compares the argument with the stored float by exact equality: equal gives BrushBack and
        /// different gives BrushSet. The box then shows the stored value, not the argument, with
        /// three decimals in the current culture, so 1.5 shows as 1.500 or 1,500.
        /// </summary>
        public void CheckColor(System.Windows.Controls.TextBox Box, float value)
        {
            if (value == ss.f)
                Box.Background = (System.Windows.Media.Brush)Device.Dtm.UserInterface.Brushe.getInstance().BrushBack;
            else
                Box.Background = (System.Windows.Media.Brush)Device.Dtm.UserInterface.Brushe.getInstance().BrushSet;
            Box.Text = ss.f.ToString("0.000");
        }
		
		/// <summary>
		/// A type of 0 compares against the stored float truncated toward zero, so a stored 12.9
		/// matches a value of 12 and the box shows 12. Any other type compares against the stored
		/// int and shows it.
		/// </summary>
		public void CheckColor(System.Windows.Controls.TextBox Box, int value, int type = 0)
        {
            if(type == 0)
			{
				if (value == (int)ss.f)
					Box.Background = (System.Windows.Media.Brush)Device.Dtm.UserInterface.Brushe.getInstance().BrushBack;
				else
					Box.Background = (System.Windows.Media.Brush)Device.Dtm.UserInterface.Brushe.getInstance().BrushSet;
				Box.Text = ((int)ss.f).ToString();
			}
			else
			{
				if (value == ss.i)
					Box.Background = (System.Windows.Media.Brush)Device.Dtm.UserInterface.Brushe.getInstance().BrushBack;
				else
					Box.Background = (System.Windows.Media.Brush)Device.Dtm.UserInterface.Brushe.getInstance().BrushSet;
				Box.Text = ss.i.ToString();
			}
        }
		
		/// <summary>
		/// The colour comes from comparing value with the stored int, while the selection is set to
		/// calc. The default calc of -1 means value is used as the index, so a caller can pass a
		/// separate list position when the stored code is not the item's index.
		/// </summary>
		public void CheckColor(System.Windows.Controls.ComboBox Box, int value, int calc = -1)
        {			
			if(calc == -1)
				calc = value;
            if (value == ss.i)
                Box.Background = (System.Windows.Media.Brush)Device.Dtm.UserInterface.Brushe.getInstance().BrushBack;
            else
                Box.Background = (System.Windows.Media.Brush)Device.Dtm.UserInterface.Brushe.getInstance().BrushSet;
			Box.SelectedIndex = calc;
        }

        /// <summary>
        /// Parses the box text against Limit, the reference value. It paints BrushSet when the
        /// parsed value differs from Limit and BrushBack when it is equal, unparseable, or negative
        /// without sign, then rewrites the text and stores the result in Var. A failed parse leaves
        /// the output at Limit, so the box reverts: Limit 10 with text "abc" shows 10.000 (or 10
        /// for integer types) and Var becomes 10. A null Var returns before the box is touched.
        /// </summary>
        public static void ColorTextBox(ref System.Windows.Controls.TextBox Box, float Limit,
            ref DeviceVariables Var, bool sign = false)
        {
            if (Var == null)
                return;

            float value;

            // Int16 and Int32 variables use the integer parser, so text such as 12.5 fails and
            // reverts to Limit; the accepted integer is then stored through Set(float).
            if ((Var.type == VarType.Int16) || (Var.type == VarType.Int32))
            {
                int val;
                if (!DeviceVariables.GetParamInt(Box.Text, Limit, out val, sign))
                    Box.Background = (System.Windows.Media.Brush)Device.Dtm.UserInterface.Brushe.getInstance().BrushBack;
                else
                    Box.Background = (System.Windows.Media.Brush)Device.Dtm.UserInterface.Brushe.getInstance().BrushSet;
                Box.Text = val.ToString();
                Var.Set((float)val);
            }
            else
            {
                if (!DeviceVariables.GetParam(Box.Text, Limit, out value, sign))
                    Box.Background = (System.Windows.Media.Brush)Device.Dtm.UserInterface.Brushe.getInstance().BrushBack;
                else
                    Box.Background = (System.Windows.Media.Brush)Device.Dtm.UserInterface.Brushe.getInstance().BrushSet;

                Box.Text = value.ToString("0.000");
                Var.Set(value);
            }
        }

        /// <summary>
        /// Sets or clears the bits selected by config.mask in Var's int according to the check
        /// state, then colours the label by comparing that state with the reference value. The
        /// label gets BrushSet when the box is checked and value has none of the mask bits, or when
        /// it is unchecked and value has all of them; otherwise it gets BrushTrans. With a two-bit
        /// mask where value holds only one of the bits, both states give BrushTrans.
        /// </summary>
        public static void ColorCheckBox(ref System.Windows.Controls.CheckBox Check, ref DeviceVariables Var,
            ref System.Windows.Controls.Label label, BitsConfig value, BitsConfig config)
        {
            if (Var == null)
                return;

            BitsConfig ww = new BitsConfig();
            ww.mask = ConfigMask.None;
            ww.i = Var.GetValueInt();
            // IsChecked is a nullable bool, so an indeterminate null state takes the unchecked
            // branch and clears the bits.
            if (Check.IsChecked == true)
            {
                ww.mask |= config.mask;
                Var.Set(ww.i);
                if ((value.mask & config.mask) == 0)
                    label.Background = (System.Windows.Media.Brush)Device.Dtm.UserInterface.Brushe.getInstance().BrushSet;
                else
                    label.Background = (System.Windows.Media.Brush)Device.Dtm.UserInterface.Brushe.getInstance().BrushTrans;
            }
            else
            {
                ww.mask &= ~config.mask;
                Var.Set(ww.i);
                if ((value.mask & config.mask) == (config.mask))
                    label.Background = (System.Windows.Media.Brush)Device.Dtm.UserInterface.Brushe.getInstance().BrushSet;
                else
                    label.Background = (System.Windows.Media.Brush)Device.Dtm.UserInterface.Brushe.getInstance().BrushTrans;
            }
        }


        /// <summary>
        /// Adds Var only when its stored float differs from value by exact comparison, which builds
        /// a list of changed variables. A null Var is ignored and no duplicate check is made, so
        /// two calls with the same changed Var add it twice.
        /// </summary>
        public static void AddFloatVar(List<DeviceVariables> lst, DeviceVariables Var, float value)
        {
            if (Var == null)
                return;

            if (Var.GetValueFloat() == value)
                return;

            lst.Add(Var);
        }

        /// <summary>
        /// Same rule as AddFloatVar, but it compares the stored int.
        /// </summary>
        public static void AddIntVar(List<DeviceVariables> lst, DeviceVariables Var, int value)
        {
            if (Var == null)
                return;

            if (Var.GetValueInt() == value)
                return;

            lst.Add(Var);
        }

        /// <summary>
        /// Both '.' and ',' become the current culture's decimal separator, so either mark is
        /// accepted. Text with both, such as 1,000.5, ends up with two separators and fails to
        /// parse. These Replace calls run outside the try, so null text throws instead of returning
        /// false.
        /// </summary>
        public static bool GetParam(string text, float value, out float param, bool sign = false)
        {
            text = text.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            text = text.Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            
			// param starts at the reference value, so every false return from a failed parse hands
			// value back to the caller.
			param = value;
            try
            {
                param = float.Parse(text);
            }
            catch
            {
                return false;
            }

            // When sign is false a negative result is rejected: text -2 against value 5 returns
            // false with param reset to 5.
            if (sign == false)
                if (param < 0.0f)
                {
                    param = value;
                    return false;
                }
            // Returns true only for a valid number that differs from the reference: text 5.0
            // against value 5 returns false with param 5.
            if (param != value)
                return true;

            return false;
        }

        /// <summary>
        /// Integer version with a float reference. The fallback is value truncated, so 7.9 gives 7,
        /// and the final comparison promotes param to float, so text 7 against 7.9 returns true.
        /// int.Parse gets no separator replacement, so 7.0 or 7,5 fail, and null text is caught and
        /// returns false.
        /// </summary>
        public static bool GetParamInt(string text, float value, out int param, bool sign = false)
        {
            param = (int)value;
            try
            {
                param = int.Parse(text);
            }
            catch
            {
                return false;
            }

            if (sign == false)
                if (param < 0)
                {
                    param = (int)value;
                    return false;
                }
            if (param != value)
                return true;

            return false;
        }
		
		/// <summary>
		/// Same rules with an int reference, so the fallback and the comparison are exact: text 12
		/// against value 12 returns false.
		/// </summary>
		public static bool GetParamInt(string text, int value, out int param, bool sign = false)
        {
            param = value;
            try
            {
                param = int.Parse(text);
            }
            catch
            {
                return false;
            }

            if (sign == false)
                if (param < 0)
                {
                    param = value;
                    return false;
                }
            if (param != value)
                return true;

            return false;
        }
    }
}
