using Brareza.NS.Installation;
using System;

namespace Alvovio.Installation
{
  /// <summary>
  /// Before 8.1: points the NS at its database (server, name, timeout in seconds, SQL login or
  /// an empty one for Windows authentication) through the configuration service.
  /// </summary>
  internal class DatabaseTask : WebServiceTaskAsync<NSConfigurationWebServiceProxy>
  {
    private readonly string _server;
    private readonly string _database;
    private readonly int _timeout;
    private readonly InstallationCredential _credential;

    public DatabaseTask(string webServiceRootUrl, string server, string database, int timeout, InstallationCredential credential)
      : base(webServiceRootUrl)
    {
      this._server = server;
      this._database = database;
      this._timeout = timeout;
      this._credential = credential;
    }

    public override string TaskDescription
    {
      get
      {
        return UIStrings.Database_Configuration;
      }
    }

    protected override void StartAsync(AsyncCallback callback)
    {
      base.BaseWebService.BeginConfigureDatabase(this._server, this._database, this._credential, this._timeout, new StringPair[0], callback, null);
    }

    protected override void EndAsyncImpl(IAsyncResult result)
    {
      base.BaseWebService.EndConfigureDatabase(result);
    }
  }
}
