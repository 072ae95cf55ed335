// Stands in for Microsoft.AnalysisServices.AdomdClient.AdomdErrorResponseException (ADOMD.NET): the server answered with an error.
using System;

namespace Microsoft.AnalysisServices.AdomdClient
{
    [Serializable]
    public class AdomdErrorResponseException : AdomdException
    {
        public AdomdErrorResponseException(string message) : base(message)
        {
        }

        public AdomdErrorResponseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
