using System.Collections.Generic;
using Brareza.LogViewer.Interfaces;

namespace Brareza.LogViewer.Transform
{
	/// <summary>
	/// The quick (toolbar and preview) filters and the filters of the Filters dialog. An entry is
	/// shown when it contains every Include text and no Exclude text of both lists.
	/// </summary>
	public class LogFilterPair
	{
		public LogFilterPair(IList<LogFilter> filters, IList<LogFilter> dialogFilters)
		{
			Filters = filters ?? new LogFilter[0];
			DialogFilters = dialogFilters ?? new LogFilter[0];
		}

		public IList<LogFilter> Filters { get; private set; }
		public IList<LogFilter> DialogFilters { get; private set; }

		public bool IsEmpty
		{
			get { return Filters.Count == 0 && DialogFilters.Count == 0; }
		}

		public bool Passes(LogData data)
		{
			return Passes(Filters, data) && Passes(DialogFilters, data);
		}

		private static bool Passes(IList<LogFilter> filters, LogData data)
		{
			foreach (LogFilter filter in filters)
				if (filter.Contains(data) != (filter.Mode == EFilterMode.Include))
					return false;
			return true;
		}
	}
}
