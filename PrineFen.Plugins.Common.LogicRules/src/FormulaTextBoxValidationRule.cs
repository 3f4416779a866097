using System.Globalization;
using System.Windows.Controls;

namespace PrineFen.Plugins.Common.LogicRules
{
  public class FormulaTextBoxValidationRule : ValidationRule
  {
    public string ErrorMessage { get; set; }
    #region Implementation of ValidationRule
    /// <summary>
    /// This method will be executed when WPF engine has to determine whether or not data are in accordance with constrains.
    /// </summary>
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      var validationResult = new ValidationResult(true, null);

      // If length of text is less than MinimumLength or greater than a positive MaximumLength, that data are incorrect
      var enteredText = (value ?? string.Empty).ToString();
      if ((enteredText.Length < MinimumLength) || ((MaximumLength > 0) && (enteredText.Length > MaximumLength)))
      {
        validationResult = new ValidationResult(false, ErrorMessage);
      }

      return validationResult;
    }
    #endregion

    public int MinimumLength { get; set; } = -1;
    public int MaximumLength { get; set; } = -1;
  }
}
