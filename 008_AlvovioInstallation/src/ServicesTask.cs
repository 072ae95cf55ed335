/*
 * Task that asks the NS configuration web service to configure the services with the given
 * credential. It follows the base class's begin/end asynchronous pattern.
 */
using Brareza.NS.Installation;
using System;

namespace Alvovio.Installation
{
  /// <summary>
  /// Before 8.1: sets the account the NS services run as, through the configuration service.
  /// </summary>
  internal class ServicesTask : WebServiceTaskAsync<NSConfigurationWebServiceProxy>
  {
    private readonly InstallationCredential _credential;

    public ServicesTask(string webServiceRootUrl, InstallationCredential credential) : base(webServiceRootUrl)
    {
      this._credential = credential;
    }

    public override string TaskDescription
    {
      get
      {
        // The description names the account being set.
        return string.Format(UIStrings.NS_AppIdentity, this._credential.UserName);
      }
    }

    protected override void StartAsync(AsyncCallback callback)
    {
      // Passes an empty StringPair array, so nothing beyond the credential goes with the request.
      base.BaseWebService.BeginConfigureServices(this._credential, new StringPair[0], callback, null);
    }

    protected override void EndAsyncImpl(IAsyncResult result)
    {
      base.BaseWebService.EndConfigureServices(result);
    }
  }
}
