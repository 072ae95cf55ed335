// Stands in for Microsoft.AnalysisServices.AdomdClient.AdomdCacheExpiredException (ADOMD.NET): cached metadata the client relied on expired on the server.
using System;

namespace Microsoft.AnalysisServices.AdomdClient
{
    [Serializable]
    public class AdomdCacheExpiredException : AdomdException
    {
        public AdomdCacheExpiredException(string message) : base(message)
        {
        }

        public AdomdCacheExpiredException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
