/*
 * Validates a list of e-mail addresses by parsing each one with MailAddress.
 */
using System.Net.Mail;

namespace Alvovio.Installation.WPF.Controls.ValidationProviderControl
{
    /// <summary>
    /// Fails unless the value is one or more e-mail addresses separated by ';' or ','; an empty
    /// value gets its own message.
    /// </summary>
    public class ValidationRuleEmailAddress : ValidationRule
    {
        private readonly string _emptyMessage;

        public ValidationRuleEmailAddress(string errorMessage, string emptyMessage) : base(errorMessage, UIStrings.InvalidValue)
        {
            // A null emptyMessage falls back to UIStrings.FieldIsRequired.
            _emptyMessage = emptyMessage ?? UIStrings.FieldIsRequired;
        }

        public string EmptyMessage
        {
            get { return _emptyMessage; }
        }

        public override bool IsValid(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }
            // Empty pieces are dropped and each piece is trimmed, so two valid addresses joined by
            // ';' with a trailing ',' yield two entries and pass, while a single malformed piece
            // fails because MailAddress throws FormatException.
            foreach (string address in value.Split(new[] { ';', ',' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                try
                {
                    new MailAddress(address.Trim());
                }
                catch (System.FormatException)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
