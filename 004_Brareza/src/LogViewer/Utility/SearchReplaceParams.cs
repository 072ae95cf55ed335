using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Brareza.LogViewer.Interfaces;
using Brareza.LogViewer.Transform;

namespace Brareza.LogViewer.Utility
{
	/// <summary>
	/// What Find looks for: a text, a regular expression, or a set of +/- filters; in the message,
	/// or in every field with deep search; upwards or downwards from a start entry.
	/// </summary>
	public class SearchReplaceParams
	{
		private Regex _regex;
		private IList<LogFilter> _filters;

		public string Text = string.Empty;
		public bool MatchCase;
		public bool UseRegex;
		public bool FilterMode;
		public bool DeepSearch;
		/// <summary>Searching towards the end of the view.</summary>
		public bool SearchDown = true;
		/// <summary>The entry the search starts after (Guid.Empty: from the view's edge).</summary>
		public Guid StartHash;

		/// <summary>
		/// Prepares the matcher after the fields changed; a bad regular expression throws here.
		/// </summary>
		public void Compile()
		{
			_regex = UseRegex && !FilterMode ? new Regex(Text, MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase) : null;
			_filters = FilterMode ? LogFilter.String2FindFilters(Text, MatchCase) : null;
		}

		public bool IsEmpty
		{
			get { return string.IsNullOrEmpty(Text); }
		}

		public bool IsMatch(LogData data)
		{
			if (data == null || IsEmpty)
				return false;
			if (_filters != null)
				return new LogFilterPair(_filters, null).Passes(data);
			if (DeepSearch)
				return IsMatch(data.Description) || IsMatch(data.Source) || IsMatch(data.Module) || IsMatch(data.Process)
					|| IsMatch(data.ProcessId.ToString()) || IsMatch(data.ThreadId.ToString());
			return IsMatch(data.Description);
		}

		public bool IsMatch(string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			if (_regex != null)
				return _regex.IsMatch(text);
			return text.IndexOf(Text, MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0;
		}

		public SearchReplaceParams Clone()
		{
			return (SearchReplaceParams)MemberwiseClone();
		}
	}
}
