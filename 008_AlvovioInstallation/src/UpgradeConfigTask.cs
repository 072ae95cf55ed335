using Alvovio.Installation.Logging;
using System;
using Task = System.Threading.Tasks.Task;

namespace Alvovio.Installation
{
  /// <summary>
  /// Upgrades a product's configuration on the server from its (updated or upgraded)
  /// configuration file and polls the job until it finishes.
  /// </summary>
  internal class UpgradeConfigTask : ProductConfigurationWebServiceTask, IComparable
  {
    private readonly bool _post80;

    public UpgradeConfigTask(string webServiceRootUrl, string path, DateTime sortDate, bool post80)
      : base(webServiceRootUrl, path, sortDate)
    {
      this._post80 = post80;
    }

    protected override async Task StartImpl()
    {
      this.Handle = this.BaseWebService.UpgradeProduct(this.Path, this._post80);
      await PollProgress((ex, status) =>
      {
        if (ex == null)
          ex = new ConfigTaskException(UIStrings.ConfigurationHasFailed + ": " + this.GetConfigFileName());
        LogActivity.ReportError("Error during Upgrade configure, status: " + status + ", ex: " + ex.ToString());
        return ex;
      });
    }
  }
}
