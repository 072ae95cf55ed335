// Stands in for Brareza.DotNetLib.UnhandledExceptionPatcher of the vendor's .NET platform library: logs
// exceptions that no code handles.
using System;
using Brareza.DotNetLib.Logging;

namespace Brareza.DotNetLib
{
	public static class UnhandledExceptionPatcher
	{
		private static bool s_initialized;

		public static void Initialize()
		{
			if(s_initialized)
			{
				return;
			}
			s_initialized = true;
			AppDomain.CurrentDomain.UnhandledException += delegate(object sender, UnhandledExceptionEventArgs e)
			{
				AtrsLog.ReportException(e.ExceptionObject as Exception ?? new Exception(Convert.ToString(e.ExceptionObject)), "Unhandled exception, terminating: " + e.IsTerminating);
			};
		}
	}
}
