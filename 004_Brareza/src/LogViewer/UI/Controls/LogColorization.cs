using System;
using System.Collections.Generic;
using System.Drawing;
using Brareza.LogViewer.Interfaces;
using Brareza.LogViewer.Settings;

namespace Brareza.LogViewer.UI.Controls
{
	/// <summary>
	/// Highlighted lines: a row whose message contains a rule's text gets the rule's back colour.
	/// Each rule is one settings value "colour|text", e.g. "LightPink|access denied".
	/// </summary>
	public class LogColorization
	{
		private List<KeyValuePair<string, Color>> _rules = new List<KeyValuePair<string, Color>>();

		public IList<KeyValuePair<string, Color>> Rules
		{
			get { return _rules; }
		}

		public void LoadSettings(SettingsAccessHelper settings, string key)
		{
			List<KeyValuePair<string, Color>> rules = new List<KeyValuePair<string, Color>>();
			foreach (string value in settings.GetValues(key) ?? new List<string>())
			{
				KeyValuePair<string, Color> rule;
				if (TryParse(value, out rule))
					rules.Add(rule);
			}
			_rules = rules;
		}

		public static bool TryParse(string value, out KeyValuePair<string, Color> rule)
		{
			rule = default(KeyValuePair<string, Color>);
			int bar = value.IndexOf('|');
			if (bar <= 0 || bar == value.Length - 1)
				return false;
			Color color = Color.FromName(value.Substring(0, bar));
			if (!color.IsKnownColor)
				return false;
			rule = new KeyValuePair<string, Color>(value.Substring(bar + 1), color);
			return true;
		}

		/// <summary>
		/// The back colour of the first rule that matches, or Color.Empty.
		/// </summary>
		public Color GetBackColor(LogData data)
		{
			foreach (KeyValuePair<string, Color> rule in _rules)
				if (data.Description != null && data.Description.IndexOf(rule.Key, StringComparison.OrdinalIgnoreCase) >= 0)
					return rule.Value;
			return Color.Empty;
		}
	}
}
