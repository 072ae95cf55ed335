// Stands in for Microsoft.AnalysisServices.AdomdClient.AdomdUnknownResponseException (ADOMD.NET): the server's answer could not be read.
using System;

namespace Microsoft.AnalysisServices.AdomdClient
{
    [Serializable]
    public class AdomdUnknownResponseException : AdomdException
    {
        public AdomdUnknownResponseException(string message) : base(message)
        {
        }

        public AdomdUnknownResponseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
