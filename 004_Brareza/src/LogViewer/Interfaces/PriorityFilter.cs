using System;

namespace Brareza.LogViewer.Interfaces
{
	/// <summary>
	/// Priority bits of a log entry; the first five are the EventLog severities (SEVERITY_ERROR ... SEVERITY_PROFILE).
	/// </summary>
	[Flags]
	public enum PriorityFilter
	{
		None = 0,
		Errors = 1,
		Warnings = 2,
		Informational = 4,
		Trace = 8,
		Verbose = 16,
		Debug = 32,
		All = Errors | Warnings | Informational | Trace | Verbose | Debug
	}
}
