namespace Alvovio.Installation.WPF.Controls.ValidationProviderControl
{
    /// <summary>
    /// Fails unless the value is a whole number.
    /// </summary>
    public class ValidationRuleInteger : ValidationRule
    {
        public ValidationRuleInteger(string errorMessage = null) : base(errorMessage, UIStrings.InvalidValue)
        {
        }

        public override bool IsValid(string value)
        {
            int number;
            return int.TryParse(value, out number);
        }
    }
}
