// Stands in for the validation criteria of Xceed.Validation (Xceed.Validation.dll): DataTypeCriterion,
// RegularExpressionCriterion, their messages and enums. A criterion checks a control's text.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Xceed.Validation
{
	/// <summary>When a criterion is checked: Manual only by Validate, the others also on leaving the control.</summary>
	public enum ValidationLevel
	{
		Manual,
		OnLostFocus,
		Control,
		Required
	}

	public enum ValidationDataType
	{
		String,
		Integer,
		Double,
		DateTime
	}

	/// <summary>Messages shown for a failed criterion; null falls back to the provider's defaults.</summary>
	public class CustomValidationMessages
	{
		public string DataType { get; set; }
		public string RegularExpression { get; set; }
		public string RequiredField { get; set; }
	}

	public abstract class ValidationCriterion
	{
		private CustomValidationMessages _messages = new CustomValidationMessages();

		public string CriterionName { get; set; }
		public ValidationLevel ValidationLevel { get; set; }
		public bool RequiredField { get; set; }
		public bool CaseSensitive { get; set; }
		public bool Trim { get; set; }

		public CustomValidationMessages CustomValidationMessages
		{
			get { return _messages; }
			set { _messages = value ?? new CustomValidationMessages(); }
		}

		/// <summary>The message of the first rule the text breaks, or null when it passes.</summary>
		public string Check(string text, CustomValidationMessages defaults)
		{
			if (text == null)
				text = string.Empty;
			if (Trim)
				text = text.Trim();
			if (text.Length == 0)
				return RequiredField ? (CustomValidationMessages.RequiredField ?? defaults.RequiredField) : null;
			return CheckValue(text, defaults);
		}

		protected abstract string CheckValue(string text, CustomValidationMessages defaults);
	}

	public class DataTypeCriterion : ValidationCriterion
	{
		public DataTypeCriterion()
		{
		}

		public DataTypeCriterion(string criterionName, ValidationLevel validationLevel, ValidationDataType dataType, bool requiredField, bool caseSensitive, bool trim, CustomValidationMessages customValidationMessages)
		{
			CriterionName = criterionName;
			ValidationLevel = validationLevel;
			DataType = dataType;
			RequiredField = requiredField;
			CaseSensitive = caseSensitive;
			Trim = trim;
			CustomValidationMessages = customValidationMessages;
		}

		public ValidationDataType DataType { get; set; }

		protected override string CheckValue(string text, CustomValidationMessages defaults)
		{
			bool valid;
			switch (DataType)
			{
				case ValidationDataType.Integer:
					int i;
					valid = int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out i);
					break;
				case ValidationDataType.Double:
					double d;
					valid = double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out d);
					break;
				case ValidationDataType.DateTime:
					DateTime t;
					valid = DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out t);
					break;
				default:
					valid = true;
					break;
			}
			return valid ? null : (CustomValidationMessages.DataType ?? defaults.DataType);
		}
	}

	public class RegularExpressionCriterion : ValidationCriterion
	{
		public string RegularExpression { get; set; }

		/// <summary>The whole text must match the expression.</summary>
		protected override string CheckValue(string text, CustomValidationMessages defaults)
		{
			if (string.IsNullOrEmpty(RegularExpression))
				return null;
			Match match = Regex.Match(text, RegularExpression, CaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
			bool valid = match.Success && match.Index == 0 && match.Length == text.Length;
			return valid ? null : (CustomValidationMessages.RegularExpression ?? defaults.RegularExpression);
		}
	}
}
