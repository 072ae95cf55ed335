// Stands in for Microsoft.AnalysisServices.AdomdClient.AdomdException (ADOMD.NET): any failure reported by ADOMD.NET.
using System;

namespace Microsoft.AnalysisServices.AdomdClient
{
    [Serializable]
    public class AdomdException : Exception
    {
        public AdomdException(string message) : base(message)
        {
        }

        public AdomdException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
