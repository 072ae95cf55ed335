// Stands in for Xceed.Validation.ValidationProvider (Xceed.Validation.dll): holds a criterion per
// control, validates their text (on Validate, and on leaving a control unless the level is Manual),
// and shows failures with a WinForms ErrorProvider.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Validation
{
	public class ValidationProvider : Component, ISupportInitialize
	{
		private readonly Dictionary<Control, ValidationCriterion> _expressions = new Dictionary<Control, ValidationCriterion>();
		private readonly ErrorProvider _errors = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };
		private readonly CustomValidationMessages _defaults = new CustomValidationMessages { DataType = "Invalid value.", RegularExpression = "Invalid value.", RequiredField = "A value is required." };

		public ValidationProvider()
		{
		}

		public ValidationProvider(IContainer container)
		{
			if (container != null)
				container.Add(this);
		}

		public CustomValidationMessages DefaultValidationMessages
		{
			get { return _defaults; }
		}

		public Icon Icon
		{
			get { return _errors.Icon; }
			set { if (value != null) _errors.Icon = value; }
		}

		public void SetValidationExpression(Control control, ValidationCriterion criterion)
		{
			if (criterion == null)
			{
				_expressions.Remove(control);
				return;
			}
			if (!_expressions.ContainsKey(control) && criterion.ValidationLevel != ValidationLevel.Manual)
				control.Validating += Control_Validating;
			_expressions[control] = criterion;
		}

		/// <summary>Shows the message beside the control; an empty message clears it.</summary>
		public void SetValidationError(Control control, string message)
		{
			_errors.SetError(control, message ?? string.Empty);
		}

		public bool Validate(Control control)
		{
			return Validate(control, true, false);
		}

		public bool Validate(Control control, bool validateChildren)
		{
			return Validate(control, validateChildren, false);
		}

		/// <summary>
		/// Checks the control (and with validateChildren every control inside it that has a criterion);
		/// each failure is shown beside its control, and with showMessage also in a message box.
		/// </summary>
		public bool Validate(Control control, bool validateChildren, bool showMessage)
		{
			List<string> failures = new List<string>();
			Check(control, validateChildren, failures);
			if (showMessage && failures.Count > 0)
				MessageBox.Show(string.Join(Environment.NewLine, failures.ToArray()));
			return failures.Count == 0;
		}

		private void Check(Control control, bool validateChildren, List<string> failures)
		{
			ValidationCriterion criterion;
			if (_expressions.TryGetValue(control, out criterion))
			{
				string message = criterion.Check(control.Text, _defaults);
				_errors.SetError(control, message ?? string.Empty);
				if (message != null)
					failures.Add(message);
			}
			if (validateChildren)
				foreach (Control child in control.Controls)
					Check(child, true, failures);
		}

		private void Control_Validating(object sender, CancelEventArgs e)
		{
			Validate((Control)sender, false, false);
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_errors.Dispose();
			base.Dispose(disposing);
		}
	}
}
