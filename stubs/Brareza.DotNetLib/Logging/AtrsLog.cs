// Stands in for Brareza.DotNetLib.Logging.AtrsLog of the vendor's .NET platform library: the process log.
// Entries go to standard output and, when BRAREZA_LOG_FILE names a file, are appended to that file too.
using System;
using System.IO;

namespace Brareza.DotNetLib.Logging
{
	public static class AtrsLog
	{
		public const int SeverityError = 1;
		public const int SeverityWarning = 2;
		private const int SeverityInformational = 4;
		private const int SeverityProfile = 8;

		private static readonly object s_lock = new object();

		/// <summary>
		/// Whether profile entries are written: set BRAREZA_LOG_PROFILE=1.
		/// </summary>
		public static bool IsProfile
		{
			get { return Environment.GetEnvironmentVariable("BRAREZA_LOG_PROFILE") == "1"; }
		}

		public static void ReportInformational(string message)
		{
			Write(SeverityInformational, null, message);
		}

		public static void ReportWarning(string message)
		{
			Write(SeverityWarning, null, message);
		}

		public static void ReportProfile(string message)
		{
			if(IsProfile)
			{
				Write(SeverityProfile, null, message);
			}
		}

		public static void ReportException(Exception e, string message)
		{
			Write(SeverityError, null, ExceptionMessage(message, e));
		}

		public static void ReportExceptionWithSource(int severity, string source, Exception e, string message)
		{
			Write(severity, source, ExceptionMessage(message, e));
		}

		public static string ExceptionMessage(string message, Exception e)
		{
			return message + Environment.NewLine + e;
		}

		private static void Write(int severity, string source, string message)
		{
			string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + SeverityName(severity) + " [" + (source ?? Path.GetFileName(AppDomain.CurrentDomain.FriendlyName)) + "] " + message;
			lock(s_lock)
			{
				Console.Out.WriteLine(line);
				Console.Out.Flush();
				string file = Environment.GetEnvironmentVariable("BRAREZA_LOG_FILE");
				if(!String.IsNullOrEmpty(file))
				{
					File.AppendAllText(file, line + Environment.NewLine);
				}
			}
		}

		private static string SeverityName(int severity)
		{
			switch(severity)
			{
				case SeverityError: return "Error";
				case SeverityWarning: return "Warning";
				case SeverityInformational: return "Information";
				default: return "Profile";
			}
		}
	}
}
