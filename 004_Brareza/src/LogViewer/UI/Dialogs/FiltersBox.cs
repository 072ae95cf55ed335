/*
 * Shows the current filter lines in a multi-line text box, with Apply, Cancel and a match-case
 * option. After an OK result the caller reads Lines and MatchCase and can turn them into LogFilter
 * objects with Parse. Lines are trimmed and blank ones dropped.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Brareza.LogViewer.Transform;
using Brareza.LogViewer.UI.Forms;

namespace Brareza.LogViewer.UI.Dialogs
{
	/// <summary>
	/// The Filters dialog: one filter a line, "+text" to show only entries containing the text,
	/// "-text" to hide them.
	/// </summary>
	public class FiltersBox : DialogBase
	{
		private readonly TextBox _filters = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both, WordWrap = false };
		private readonly CheckBox _matchCase = new CheckBox { Text = "Match case", AutoSize = true };

		public FiltersBox(IEnumerable<string> lines)
		{
			Text = "Filters - one a line: +include or -exclude";
			ClientSize = new Size(420, 260);
			StartPosition = FormStartPosition.CenterParent;
			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
			Button ok = new Button { Text = "Apply", DialogResult = DialogResult.OK };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			buttons.Controls.AddRange(new Control[] { ok, cancel, _matchCase });
			Controls.Add(_filters);
			Controls.Add(buttons);
			// With no accept button, Enter adds a new line in the text box instead of closing the
			// dialog.
			AcceptButton = null;
			CancelButton = cancel;
			_filters.Text = string.Join(Environment.NewLine, lines);
		}

		public List<string> Lines
		{
			get { return _filters.Lines.Select(l => l.Trim()).Where(l => l.Length > 0).ToList(); }
		}

		public bool MatchCase
		{
			get { return _matchCase.Checked; }
		}

		/// <summary>
		/// The filters of the lines; a line without a sign includes.
		/// </summary>
		public static IList<LogFilter> Parse(IEnumerable<string> lines, bool matchCase)
		{
			// Example: "-debug" excludes "debug", while "+err" and "err" both include "err". A
			// lone "+" or "-" leaves empty text and is dropped.
			return lines.Select(l => l.StartsWith("-")
				? new LogFilter(l.Substring(1), EFilterMode.Exclude, matchCase)
				: new LogFilter(l.StartsWith("+") ? l.Substring(1) : l, EFilterMode.Include, matchCase))
				.Where(f => f.Text.Length > 0).ToList();
		}
	}
}
