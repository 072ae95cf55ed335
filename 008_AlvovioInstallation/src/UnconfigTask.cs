/*
 * Removes a product's configuration: StartImpl passes Path to the service's unconfigure call and
 * keeps the returned handle for polling. It then waits for PollProgress, which logs and throws on
 * failure.
 */
using Brareza.NS.Installation;
using Alvovio.Installation.Logging;
using System;
using System.Threading.Tasks;

namespace Alvovio.Installation
{
  internal class UnconfigTask : ProductConfigurationWebServiceTask, IComparable
  {
    public UnconfigTask(string webServiceRootUrl, string path, DateTime sortDate) : base(webServiceRootUrl, path, sortDate)
    {
    }

    protected override async Task StartImpl()
    {
      this.Handle = this.BaseWebService.UnconfigureProduct(this.Path);
      await PollProgress((ex, status) =>
      {
        // When nothing was caught, an exception with the uninstall-failure text is created;
        // PollProgress throws it in that case.
        if (ex == null)
          ex = new UnconfigTaskException(UIStrings.Product_Failed_To_Uninstall);
        LogActivity.ReportError("Error during Unconfigure, status: " + status + ", ex: " + ex.ToString());
        return ex;
      });
    }
  }
}
