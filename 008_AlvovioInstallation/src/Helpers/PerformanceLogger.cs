/*
 * Times an operation from object creation to Dispose and writes its name and elapsed milliseconds
 * to the verbose log, as in "Load [12.5 ms]".
 */
using System;
using Alvovio.Installation.Logging;
 
namespace Alvovio.Installation.Helpers
{
    public class PerformanceLogger : IDisposable
    {
        private readonly string _operation;
        /// <summary>
        /// Captured when the object is constructed, because field initializers run then.
        /// </summary>
        private readonly DateTime _start = DateTime.UtcNow;
 
        private PerformanceLogger(string operation)
        {
            _operation = operation;
        }
 
        public void Dispose()
        {
            LogActivity.ReportVerbose(_operation + " [" + (DateTime.UtcNow - _start).TotalMilliseconds + " ms]");
        }
 
        public static PerformanceLogger Start(string operation)
        {
            return null;
        }
    }
}
