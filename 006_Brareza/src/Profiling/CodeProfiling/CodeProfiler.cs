using System;
using System.Collections.Generic;
using System.Xml;
using Brareza.Diagnostics.Logging;

namespace Brareza.Profiling.CodeProfiling
{
	/// <summary>
	/// Times a piece of code while the event log is in profile mode and reports the time, with
	/// the values attached to it, as a profile message when disposed.
	/// </summary>
	public class CodeProfiler : IDisposable
	{
		private readonly string _category;
		private readonly string _name;
		private readonly System.Diagnostics.Stopwatch _watch = System.Diagnostics.Stopwatch.StartNew();
		private readonly List<string> _attached = new List<string>();

		private CodeProfiler(string category, string name)
		{
			_category = category;
			_name = name;
		}

		/// <summary>
		/// Null when the event log is not in profile mode, so nothing is timed or reported.
		/// </summary>
		public static CodeProfiler StartProfiling(string category, string name)
		{
			return EventLog.IsProfile ? new CodeProfiler(category, name) : null;
		}

		/// <summary>
		/// Attaches the number of nodes (0 for none).
		/// </summary>
		public static void AttachCount(CodeProfiler profiler, string name, XmlNodeList nodes)
		{
			if (profiler != null)
				profiler._attached.Add(name + "=" + (nodes == null ? 0 : nodes.Count));
		}

		/// <summary>
		/// Attaches the name when the value is true.
		/// </summary>
		public static void AttachTrue(CodeProfiler profiler, string name, bool value)
		{
			if (profiler != null && value)
				profiler._attached.Add(name);
		}

		public void Dispose()
		{
			if (!_watch.IsRunning)
				return;
			_watch.Stop();
			string attached = _attached.Count > 0 ? " (" + String.Join(", ", _attached) + ")" : String.Empty;
			EventLog.ReportProfile(_name + " took " + _watch.ElapsedMilliseconds + " ms" + attached, _category);
		}
	}
}
