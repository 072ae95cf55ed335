using Alvovio.Installation.Logging;
using System;
using Task = System.Threading.Tasks.Task;

namespace Alvovio.Installation
{
  /// <summary>
  /// Configures a product on the server from its configuration file and polls the job until it
  /// finishes. From 8.0 on, the installer has already installed the file's SQL (InstallSQLTask),
  /// which the server is told.
  /// </summary>
  internal class ConfigTask : ProductConfigurationWebServiceTask, IComparable
  {
    private readonly bool _post80;

    public ConfigTask(string webServiceRootUrl, string path, DateTime sortDate, bool post80)
      : base(webServiceRootUrl, path, sortDate)
    {
      this._post80 = post80;
    }

    protected override async Task StartImpl()
    {
      this.Handle = this.BaseWebService.ConfigureProduct(this.Path, this._post80);
      await PollProgress((ex, status) =>
      {
        // A failure without an exception, such as an ending state other than Complete, becomes a
        // ConfigTaskException.
        if (ex == null)
          ex = new ConfigTaskException(UIStrings.ConfigurationHasFailed + ": " + this.GetConfigFileName());
        LogActivity.ReportError("Error during Configure, status: " + status + ", ex: " + ex.ToString());
        return ex;
      });
    }
  }
}
