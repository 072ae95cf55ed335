using System.Collections.Generic;
using System.ComponentModel;

namespace Alvovio.Installation.WPF.Controls.ValidationProviderControl
{
    /// <summary>
    /// Validates one field of a page against its rules. The page binds to HasError and
    /// ErrorMessage to mark the field; the first failing rule's message is shown.
    /// </summary>
    public class ValidationProvider : INotifyPropertyChanged
    {
        private readonly List<ValidationRule> _rules;

        public ValidationProvider(ValidationRule rule) : this(new List<ValidationRule> { rule })
        {
        }

        public ValidationProvider(List<ValidationRule> rules)
        {
            _rules = rules;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool HasError { get; private set; }

        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Checks the value against the provider's rules, or against the given rules instead.
        /// </summary>
        public bool Validate(string value, List<ValidationRule> rules = null)
        {
            foreach (ValidationRule rule in rules ?? _rules)
            {
                if (!rule.IsValid(value))
                {
                    ValidationRuleEmailAddress email = rule as ValidationRuleEmailAddress;
                    Invalidate(email != null && string.IsNullOrWhiteSpace(value) ? email.EmptyMessage : rule.ErrorMessage);
                    return false;
                }
            }
            SetError(false, null);
            return true;
        }

        /// <summary>
        /// Marks the field invalid with a message of the caller's own check.
        /// </summary>
        public void Invalidate(string errorMessage)
        {
            SetError(true, errorMessage);
        }

        private void SetError(bool hasError, string errorMessage)
        {
            HasError = hasError;
            ErrorMessage = errorMessage;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HasError"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ErrorMessage"));
        }
    }
}
