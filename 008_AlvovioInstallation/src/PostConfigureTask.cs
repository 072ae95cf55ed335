/*
 * Runs the NS configuration service's post-configure step as an asynchronous task. StartAsync
 * begins the SOAP call with the supplied callback and no state object, and EndAsyncImpl finishes
 * that call from its IAsyncResult.
 */
using Brareza.NS.Installation;
using System;

namespace Alvovio.Installation
{
  internal class PostConfigureTask : WebServiceTaskAsync<NSConfigurationWebServiceProxy>
  {
    public PostConfigureTask(string webServiceRootUrl) : base(webServiceRootUrl)
    {
    }

    public override string TaskDescription
    {
      get
      {
        return UIStrings.PostConfigure;
      }
    }

    protected override void StartAsync(AsyncCallback callback)
    {
      base.BaseWebService.BeginPostConfigure(callback, null);

    }

    protected override void EndAsyncImpl(IAsyncResult result)
    {
      // The End call also rethrows any fault raised by the service call.
      base.BaseWebService.EndPostConfigure(result);
    }
  }
}
