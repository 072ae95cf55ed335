/*
 * Edits the colorization rules stored under one settings key, one rule per line in a multiline
 * text box. The constructor loads the saved lines into the box. Apply parses every trimmed,
 * non-blank line with LogColorization.TryParse, and only when all of them parse does it store
 * them, save the settings and ask the main window to repaint. The static Instance points at the
 * open box and is cleared on close.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Brareza.LogViewer.Settings;
using Brareza.LogViewer.UI.Controls;

namespace Brareza.LogViewer.UI.Forms
{
	/// <summary>
	/// Edits the highlighted lines: one rule a line, "colour|text" (e.g. "LightPink|access denied").
	/// </summary>
	public class ColorizeBox : DialogBase
	{
		private readonly string _settingsKey;
		private readonly TextBox _rules = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both, WordWrap = false };

		/// <summary>
		/// The box constructed most recently. OnClosed clears it only while it still points at the
		/// box being closed, so closing an older box never clears a newer one.
		/// </summary>
		public static ColorizeBox Instance { get; private set; }

		public ColorizeBox(string settingsKey)
		{
			_settingsKey = settingsKey;
			Instance = this;
			Text = "Colorize - one rule a line: colour|text";
			ClientSize = new Size(420, 260);
			StartPosition = FormStartPosition.CenterParent;

			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
			Button close = new Button { Text = "Close" };
			Button apply = new Button { Text = "Apply" };
			close.Click += (s, e) => Close();
			apply.Click += (s, e) => Apply();
			// With RightToLeft flow, Close, added first, sits at the right edge and Apply sits to
			// its left.
			buttons.Controls.AddRange(new Control[] { close, apply });
			// The Fill text box is added before the Bottom panel, so the panel is docked first and
			// the text box takes the remaining space.
			Controls.Add(_rules);
			Controls.Add(buttons);

			// A key with no values yields an empty list, so the box opens empty.
			List<string> values = ProjectSettings.Settings.GetValues(settingsKey) ?? new List<string>();
			_rules.Text = string.Join(Environment.NewLine, values);
		}

		/// <summary>
		/// Saves the valid rules and repaints the log.
		/// </summary>
		private void Apply()
		{
			List<string> rules = new List<string>();
			// Blank lines are dropped. Each rule is saved trimmed, exactly as it was tested.
			foreach (string line in _rules.Lines.Select(l => l.Trim()).Where(l => l.Length > 0))
			{
				KeyValuePair<string, Color> rule;
				// A single bad line stops the whole Apply. Nothing is saved, the valid lines
				// before it included, and the warning names the offending line.
				if (!LogColorization.TryParse(line, out rule))
				{
					ShowBalloonWarning("Not a rule (colour|text): " + line);
					return;
				}
				rules.Add(line);
			}
			ProjectSettings.Settings.SetValues(_settingsKey, rules);
			ProjectSettings.Settings.SaveSettings();
			// Without a main window the rules are still saved; only the repaint is skipped.
			if (MainForm.Instance != null)
				MainForm.Instance.OnColorizationChanged();
		}

		protected override void OnClosed(EventArgs e)
		{
			if (Instance == this)
				Instance = null;
			base.OnClosed(e);
		}
	}
}
