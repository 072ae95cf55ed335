/*
 * Runs the NS configuration service's pre-configure step as an asynchronous task. StartAsync
 * begins the SOAP call with the supplied callback, and EndAsyncImpl finishes it and rethrows any
 * fault from the call.
 */
using Brareza.NS.Installation;
using System;

namespace Alvovio.Installation
{
  internal class PreConfigureTask : WebServiceTaskAsync<NSConfigurationWebServiceProxy>
  {
    public PreConfigureTask(string webServiceRootUrl) : base(webServiceRootUrl)
    {
    }

    public override string TaskDescription
    {
      get
      {
        return UIStrings.PreConfigure;
      }
    }

    protected override void StartAsync(AsyncCallback callback)
    {
      base.BaseWebService.BeginPreConfigure(callback, null);

    }

    protected override void EndAsyncImpl(IAsyncResult result)
    {
      base.BaseWebService.EndPreConfigure(result);
    }
  }
}
