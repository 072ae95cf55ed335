using System.Linq;

namespace Alvovio.Installation.WPF.Controls.ValidationProviderControl
{
    /// <summary>
    /// Fails unless the password has at least 8 characters with upper case, lower case and a digit
    /// or symbol.
    /// </summary>
    public class ValidationRuleStrongPassword : ValidationRule
    {
        public ValidationRuleStrongPassword(string errorMessage) : base(errorMessage, UIStrings.msgPasswordNotStrong)
        {
        }

        public override bool IsValid(string value)
        {
            return value != null && value.Length >= 8 && value.Any(char.IsUpper) && value.Any(char.IsLower)
                && value.Any(c => !char.IsLetter(c));
        }
    }
}
