/*
 * Lets non-string values and null pass. A string is accepted only if it parses as hex into 0 to
 * FFFF with no prefix or spaces: 1A2F passes, while 0x10 and 10000 fail.
 */
using System.Globalization;
using System.Windows.Controls;
using PrineFen.Properties;

namespace PrineFen.View
{
    public class AddressHexValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var strValue = value as string;
            ushort result;
            return strValue == null || ushort.TryParse(strValue, System.Globalization.NumberStyles.AllowHexSpecifier, null,
                out result)
                ? ValidationResult.ValidResult
                : new ValidationResult(false, Resources.AddressHexValidation_PleaseEnterAddressInHex);
        }
    }
}
