namespace Alvovio.Installation.WPF.Controls.ValidationProviderControl
{
    /// <summary>
    /// One check of a text field; ErrorMessage is what the page shows when the check fails.
    /// </summary>
    public abstract class ValidationRule
    {
        protected ValidationRule(string errorMessage, string defaultMessage)
        {
            ErrorMessage = errorMessage ?? defaultMessage;
        }

        public string ErrorMessage { get; private set; }

        public abstract bool IsValid(string value);
    }
}
