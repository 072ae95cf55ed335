namespace Alvovio.Installation.WPF.Controls.ValidationProviderControl
{
    /// <summary>
    /// Fails on an empty or blank value.
    /// </summary>
    public class ValidationRuleEmpty : ValidationRule
    {
        public ValidationRuleEmpty(string errorMessage = null) : base(errorMessage, UIStrings.FieldIsRequired)
        {
        }

        public override bool IsValid(string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }
    }
}
