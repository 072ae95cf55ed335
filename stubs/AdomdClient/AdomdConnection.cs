// Stands in for Microsoft.AnalysisServices.AdomdClient.AdomdConnection (ADOMD.NET): a connection to an
// Analysis Services server. Open asks the server for its version (Discover DISCOVER_PROPERTIES,
// DBMSVersion); GetSchemaDataSet sends a Discover request and returns its rowset as a DataSet.
// "Data Source" is an http(s) URL of an XMLA endpoint or host[:port] (http://host:port/, port 2383 when
// none is given); "User ID" and "Password" go with each request as the HTTP credential.
using System;
using System.Data;
using System.Data.Common;
using System.Net;
using System.Xml.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class AdomdConnection : IDisposable
    {
        private const int DefaultPort = 2383;

        public AdomdConnection()
        {
            State = ConnectionState.Closed;
        }

        public string ConnectionString { get; set; }

        public ConnectionState State { get; private set; }

        public string ServerVersion { get; private set; }

        internal Uri Endpoint { get; private set; }

        internal ICredentials Credentials { get; private set; }

        internal string Catalog { get; private set; }

        public void Open()
        {
            if (State == ConnectionState.Open)
            {
                throw new InvalidOperationException("The connection is already open.");
            }
            var builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString ?? string.Empty };
            string dataSource = Value(builder, "Data Source");
            if (string.IsNullOrEmpty(dataSource))
            {
                throw new ArgumentException("The connection string names no Data Source.");
            }
            // A Data Source without a scheme becomes an http URL on port 2383 in this stub.
            // ADOMD.NET itself reaches such a server over its TCP protocol rather than over HTTP.
            Endpoint = dataSource.Contains("://")
                ? new Uri(dataSource)
                : new Uri("http://" + (dataSource.Contains(":") ? dataSource : dataSource + ":" + DefaultPort) + "/");
            string user = Value(builder, "User ID");
            Credentials = string.IsNullOrEmpty(user) ? CredentialCache.DefaultCredentials : new NetworkCredential(user, Value(builder, "Password"));
            Catalog = Value(builder, "Initial Catalog");

            var restrictions = new AdomdRestrictionCollection();
            restrictions.Add("PropertyName", "DBMSVersion");
            DataTable properties = XmlaClient.Discover(this, "DISCOVER_PROPERTIES", restrictions, 0).Tables[0];
            if (properties.Rows.Count == 0 || !properties.Columns.Contains("Value"))
            {
                throw new AdomdUnknownResponseException("The server did not report its version (DBMSVersion).");
            }
            ServerVersion = properties.Rows[0]["Value"].ToString();
            State = ConnectionState.Open;
        }

        public DataSet GetSchemaDataSet(string schemaName, AdomdRestrictionCollection restrictions)
        {
            CheckOpen();
            return XmlaClient.Discover(this, schemaName, restrictions, 0);
        }

        public AdomdCommand CreateCommand()
        {
            return new AdomdCommand(this);
        }

        public void Close()
        {
            State = ConnectionState.Closed;
        }

        public void Dispose()
        {
            Close();
        }

        internal void CheckOpen()
        {
            if (State != ConnectionState.Open)
            {
                throw new InvalidOperationException("The connection is not open.");
            }
        }

        internal XElement CatalogProperty()
        {
            return string.IsNullOrEmpty(Catalog) ? null : new XElement(XmlaClient.Xmla + "Catalog", Catalog);
        }

        private static string Value(DbConnectionStringBuilder builder, string key)
        {
            object value;
            return builder.TryGetValue(key, out value) ? Convert.ToString(value).Trim() : null;
        }
    }
}
