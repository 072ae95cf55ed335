// Stands in for Microsoft.AnalysisServices.AdomdClient.AdomdCommand (ADOMD.NET): runs a command on the
// connection's server with an XMLA Execute request. An XML command text (an XMLA command such as
// Create or Alter) is sent as it is; other text is sent as a statement.
using System;
using System.Xml.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class AdomdCommand : IDisposable
    {
        private readonly AdomdConnection _connection;

        internal AdomdCommand(AdomdConnection connection)
        {
            _connection = connection;
            CommandTimeout = 30;
        }

        public string CommandText { get; set; }

        /// <summary>Seconds to wait for the server; 0 waits as long as it takes.</summary>
        public int CommandTimeout { get; set; }

        public int ExecuteNonQuery()
        {
            _connection.CheckOpen();
            string text = (CommandText ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                throw new InvalidOperationException("The command text is empty.");
            }
            XElement command = text.StartsWith("<")
                ? new XElement(XmlaClient.Xmla + "Command", XElement.Parse(text))
                : new XElement(XmlaClient.Xmla + "Command", new XElement(XmlaClient.Xmla + "Statement", text));
            XmlaClient.Execute(_connection, command, CommandTimeout);
            return 1;
        }

        public void Dispose()
        {
        }
    }
}
