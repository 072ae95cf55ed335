namespace Alvovio.Installation.WPF.Controls.ValidationProviderControl
{
    /// <summary>
    /// Fails on an empty user name or one with characters Windows accounts do not allow;
    /// "DOMAIN\user" and "user@domain" pass.
    /// </summary>
    public class ValidationRuleUserName : ValidationRule
    {
        public ValidationRuleUserName(string errorMessage = null) : base(errorMessage, UIStrings.InvalidUserName)
        {
        }

        public override bool IsValid(string value)
        {
            return !string.IsNullOrWhiteSpace(value) && value.IndexOfAny("/[]:;|=,+*?<>\"".ToCharArray()) < 0;
        }
    }
}
