// Stands in for Microsoft.AnalysisServices.AdomdClient.AdomdConnectionException (ADOMD.NET): the server could not be reached.
using System;

namespace Microsoft.AnalysisServices.AdomdClient
{
    [Serializable]
    public class AdomdConnectionException : AdomdException
    {
        public AdomdConnectionException(string message) : base(message)
        {
        }

        public AdomdConnectionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
