namespace Alvovio.Installation.WPF.Controls.ValidationProviderControl
{
    /// <summary>
    /// Fails unless the value is a whole number from min to max, both included.
    /// </summary>
    public class ValidationRuleRangedInteger : ValidationRule
    {
        private readonly int _min;
        private readonly int _max;

        public ValidationRuleRangedInteger(string errorMessage, int min, int max) : base(errorMessage, UIStrings.InvalidValue)
        {
            _min = min;
            _max = max;
        }

        public override bool IsValid(string value)
        {
            int number;
            return int.TryParse(value, out number) && number >= _min && number <= _max;
        }
    }
}
