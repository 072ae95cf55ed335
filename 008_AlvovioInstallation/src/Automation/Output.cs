/*
 * Writes status lines to the console and mirrors each one to LogActivity. Every line is a numeric
 * prefix, the current UTC time as HH:mm:ss and the message, as in "4: 14:03:07: Ready". The prefix
 * is 4 for info, 0 for success, 2 for warning, 1 for error and 8 for verbose.
 */
using System;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.Automation
{
    public class Output
    {
        public static void ReportInfo(string message)
        {
            Console.WriteLine(@"4: " + DateTime.Now.ToUniversalTime().ToString("HH:mm:ss") + ": " + message);
            LogActivity.ReportInfo(message);
        }
        public static void ReportSuccess(string message)
        {
            Console.WriteLine(@"0: " + DateTime.Now.ToUniversalTime().ToString("HH:mm:ss") + ": " + message);
            // Success is logged at info level, so in the log it differs from ReportInfo only by
            // the message text.
            LogActivity.ReportInfo(message);
        }
        
        public static void ReportInfo(string message, ConsoleColor color)
        {
            // The color is reset after the line so later console output returns to the default
            // colors. Unlike plain ReportInfo, this overload logs at verbose level.
            Console.ForegroundColor = color;
            Console.WriteLine(@"4: " + DateTime.Now.ToUniversalTime().ToString("HH:mm:ss") + ": " + message);
            Console.ResetColor();
            LogActivity.ReportVerbose(message);
        }

        public static void ReportVerbose(string message)
        {
            Console.ForegroundColor = ConsoleColor.DarkGray;
            Console.WriteLine(@"8: " + DateTime.Now.ToUniversalTime().ToString("HH:mm:ss") + ": " + message);
            Console.ResetColor();
            LogActivity.ReportVerbose(message);
        }

        public static void ReportWarning(string message)
        {
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine(@"2: " + DateTime.Now.ToUniversalTime().ToString("HH:mm:ss") + ": " + message);
            Console.ResetColor();
            LogActivity.ReportWarning(message);
        }

        public static void ReportError(string message)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(@"1: " + DateTime.Now.ToUniversalTime().ToString("HH:mm:ss") + ": " + message);
            Console.ResetColor();
            LogActivity.ReportError(message);
        }

    }
}
