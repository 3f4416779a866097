/*
 * Converts raw numbers to and from display units by a linear rule, checks them against optional
 * bounds and turns them into text. ScaleValue and UnScaleValue use the same coefficients, each
 * rounded to seven decimals, and both return the input unchanged unless both coefficients are set.
 */
using System;
using System.Globalization;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.XmlModuleConfigurationsProvider
{
    public class XmlFormatMeasure : IFormatMeasure
    {
        public double ScaleValue(double dValue)
        {
            // Example: with A=1 and B=2, the value 3 scales to 2*3+1 = 7, and UnScaleValue(7)
            // gives (7-1)/2 = 3.
            return Coeff_A.HasValue && Coeff_B.HasValue ? Math.Round(Coeff_B.Value, 7) * dValue + Math.Round(Coeff_A.Value, 7) : dValue;
        }

        public double UnScaleValue(double dValue)
        {
            return Coeff_A.HasValue && Coeff_B.HasValue ? (dValue - Math.Round(Coeff_A.Value, 7)) / Math.Round(Coeff_B.Value, 7) : dValue;
        }

        public EValueAdmission IsAdmissible(double dValue)
        {
            // The minimum is tested first, so an unset bound is skipped and a value equal to a
            // bound counts as Normal.
            if (MinValue != null && dValue < Math.Round(MinValue.Value, 7))
                return EValueAdmission.Less;
            
            return MaxValue != null && dValue > Math.Round(MaxValue.Value, 7) ? EValueAdmission.Greater : EValueAdmission.Normal;
        }

        public double? MinValue { get; set; }
        public double? MaxValue { get; set; }
        public double? Coeff_A { get; set; }
        public double? Coeff_B { get; set; }

        public string StringFormat { get; set; }
        public string UnitMeasure { get; set; }
        
        public string GetStringValue(double dValue)
        {
            if (!string.IsNullOrEmpty(StringFormat))
            {
                try
                {
                    try
                    {
                        // An invalid format string throws FormatException here, which falls back
                        // to formatting the integer part and then to invariant-culture text.
                        return dValue.ToString(StringFormat);
                    }
                    catch
                    {
                        try
                        {
                            return ((UInt64)dValue).ToString(StringFormat);
                        }
                        catch
                        {
                            return dValue.ToString(CultureInfo.InvariantCulture);
                        }
                    }
                }
                catch
                {
                    return null;
                }
            }

            try
            {
                // With no format set, four significant digits are used, so 3.14159 gives 3.142,
                // with the current culture's decimal separator.
                return dValue.ToString("G4");
            }
            catch
            {
                return dValue.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
