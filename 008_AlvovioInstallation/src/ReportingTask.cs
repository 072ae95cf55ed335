using Brareza.NS.Installation;
using System;

namespace Alvovio.Installation
{
  /// <summary>
  /// Before 8.1: sets up reporting on the NS database with the same SQL login, through the
  /// configuration service.
  /// </summary>
  internal class ReportingTask : WebServiceTaskAsync<NSConfigurationWebServiceProxy>
  {
    private readonly InstallationCredential _credential;

    public ReportingTask(string webServiceRootUrl, InstallationCredential credential) : base(webServiceRootUrl)
    {
      this._credential = credential;
    }

    public override string TaskDescription
    {
      get
      {
        return UIStrings.ReportingServer_Configuration;
      }
    }

    protected override void StartAsync(AsyncCallback callback)
    {
      base.BaseWebService.BeginConfigureDatabaseReporting(this._credential, new StringPair[0], callback, null);
    }

    protected override void EndAsyncImpl(IAsyncResult result)
    {
      base.BaseWebService.EndConfigureDatabaseReporting(result);
    }
  }
}
