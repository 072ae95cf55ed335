using System;
using System.Collections.Generic;
using System.Text;
using Brareza.LogViewer.Interfaces;

namespace Brareza.LogViewer.Transform
{
	/// <summary>
	/// A text that an entry must contain (Include) or must not contain (Exclude), looked for in its
	/// message, source, module and process; or, with a Field (SRC, MOD, PIN, PID, TID), the value
	/// that field must (not) have.
	/// </summary>
	public class LogFilter
	{
		public LogFilter(string text, EFilterMode mode, bool matchCase)
			: this(text, mode, matchCase, null)
		{
		}

		public LogFilter(string text, EFilterMode mode, bool matchCase, string field)
		{
			Text = text ?? string.Empty;
			Mode = mode;
			MatchCase = matchCase;
			Field = field;
		}

		public string Text { get; private set; }
		public EFilterMode Mode { get; private set; }
		public bool MatchCase { get; private set; }
		public string Field { get; private set; }

		public bool Contains(LogData data)
		{
			StringComparison cmp = MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			switch (Field)
			{
				case "SRC": return string.Equals(data.Source, Text, cmp);
				case "MOD": return string.Equals(data.Module, Text, cmp);
				case "PIN": return string.Equals(data.Process, Text, cmp);
				case "PID": return data.ProcessId.ToString() == Text;
				case "TID": return data.ThreadId.ToString() == Text;
			}
			return Has(data.Description, cmp) || Has(data.Source, cmp) || Has(data.Module, cmp) || Has(data.Process, cmp);
		}

		public override string ToString()
		{
			return (Mode == EFilterMode.Include ? "+" : "-") + (Field == null ? string.Empty : Field + "=") + Text;
		}

		private bool Has(string field, StringComparison cmp)
		{
			return field != null && field.IndexOf(Text, cmp) >= 0;
		}

		/// <summary>
		/// Splits "+a -b "+two words"" into filters: a term after '+' (or with no sign) must be
		/// contained, a term after '-' must not.
		/// </summary>
		public static IList<LogFilter> String2FindFilters(string text, bool matchCase)
		{
			List<LogFilter> filters = new List<LogFilter>();
			int i = 0;
			while (i < text.Length)
			{
				if (char.IsWhiteSpace(text[i]))
				{
					i++;
					continue;
				}

				EFilterMode mode = EFilterMode.Include;
				if (text[i] == '+' || text[i] == '-')
				{
					mode = text[i] == '-' ? EFilterMode.Exclude : EFilterMode.Include;
					i++;
				}

				StringBuilder term = new StringBuilder();
				if (i < text.Length && text[i] == '"')
				{
					for (i++; i < text.Length && text[i] != '"'; i++)
						term.Append(text[i]);
					i++;
				}
				else
				{
					for (; i < text.Length && !char.IsWhiteSpace(text[i]); i++)
						term.Append(text[i]);
				}

				if (term.Length > 0)
					filters.Add(new LogFilter(term.ToString(), mode, matchCase));
			}
			return filters;
		}
	}
}
