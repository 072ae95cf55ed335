/*
 * Turns one log entry into the text of one grid column, and its priority into a text colour,
 * reading display options from LogGridViewData. Column numbers are fixed: 0 date, 1 description, 2
 * source, 3 process or module, 4 process id or thread id, 5 thread id.
 */
using System;
using System.Drawing;
using Brareza.LogViewer.Interfaces;

namespace Brareza.LogViewer.UI.Controls
{
	/// <summary>
	/// The text and colours of the grid's cells.
	/// </summary>
	public static class LogGridViewPaint
	{
		public static string GetCell(LogData data, int column)
		{
			switch (column)
			{
				case 0:
					return FormatDate(data.Date);
				case 1:
					string text = data.Description ?? string.Empty;
					int eol = text.IndexOf('\n');
					// Only the first line of a multi-line description is shown, followed by "
					// ...".
					return eol < 0 ? text : text.Substring(0, eol) + " ...";
				case 2:
					return data.Source;
				case 3:
					return LogGridViewData.ShowProcess ? data.Process : data.Module;
				case 4:
					return (LogGridViewData.ShowPID ? data.ProcessId : data.ThreadId).ToString();
				case 5:
					return data.ThreadId.ToString();
				default:
					return string.Empty;
			}
		}

		public static DateTime ShownDate(DateTimeOffset date)
		{
			switch (LogGridViewData.TimeMode)
			{
				case ETimeMode.Source:
					return date.DateTime;
				case ETimeMode.Utc:
					return date.UtcDateTime;
				default:
					return date.LocalDateTime;
			}
		}

		public static string FormatDate(DateTimeOffset date)
		{
			return ShownDate(date).ToString(LogGridViewData.PreciseTime ? "yyyy-MM-dd HH:mm:ss.fff" : "yyyy-MM-dd HH:mm:ss");
		}

		public static Color PriorityColor(int priority)
		{
			// Errors are checked first, so an entry with several priority bits gets the most
			// severe colour; an entry with none of the three bits is gray.
			if ((priority & (int)PriorityFilter.Errors) != 0)
				return Color.Red;
			if ((priority & (int)PriorityFilter.Warnings) != 0)
				return Color.DarkOrange;
			if ((priority & (int)PriorityFilter.Informational) != 0)
				return SystemColors.WindowText;
			return Color.Gray;
		}
	}
}
