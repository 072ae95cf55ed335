/*
 * Base for serial tasks that start a product configuration run on the web service and watch it
 * until it ends. A subclass starts the run and stores the returned handle in Handle, then awaits
 * PollProgress. PollProgress polls the status every three seconds, raises progress updates, and
 * throws when the run does not reach Complete. The task's UI text is read once from the name
 * element of the XML file at Path.
 */
using Brareza.NS.Installation;
using Alvovio.Installation.Logging;
using Alvovio.Installation.NSConfiguration;
using Alvovio.Installation.NSConfiguration.Tasks;
using System;
using System.IO;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Xml.XPath;

namespace Alvovio.Installation
{
  internal abstract class ProductConfigurationWebServiceTask : WebServiceTaskSerial<ProductConfigurationWebServiceProxy>
  {
    /// <summary>
    /// Counts failed status calls in a row; a successful call resets the count, and failures while
    /// IIS is stopped are not counted.
    /// </summary>
    private const int MaxConsecutiveFailures = 15;
    private string _configName;
    private DateTime _sortDate;
    protected string Path { get; private set; }
    protected string Handle { get; set; }

    protected ProductConfigurationWebServiceTask(string webServiceRootUrl, string path, DateTime sortDate)
      : base(webServiceRootUrl)
    {

      this.Path = path;
      this._sortDate = sortDate;
    }

    public override string TaskDescription
    {
      get
      {
        // The cached text always ends in "...", so it is never empty after the first pass and the
        // file is parsed only once, even when it has no name.
        if (string.IsNullOrEmpty(this._configName))
        {
          XPathNavigator navigator = new XPathDocument(this.Path).CreateNavigator();
          string configName = string.Empty;
          try
          {
            XPathNavigator nameNode = navigator.SelectSingleNode("item/name");
            if (nameNode != null)
              configName = nameNode.Value;
          }
          catch
          {
          }
          if (string.IsNullOrEmpty(configName))
            LogActivity.ReportWarning("Config file[" + Path + "] provides no name.");
          this._configName = UIStrings.Configure + " " + configName + "...";
        }
        return this._configName;
      }
    }

    public string GetConfigFileName()
    {
      return System.IO.Path.GetFileName(this.Path);
    }
    protected async Task PollProgress(Func<Exception, string, Exception> reportException)
    {
      Exception error = null;
      ProductConfigurationStatus status = null;
      int consecutiveFailures = 0;
      // Keeps polling while no status has been read or the state is below Error, but stops at once
      // on any state above Acquired; a failed call keeps the last status read.
      while (status == null || status.State < ProductConfigurationState.Error)
      {
        try
        {
          status = this.BaseWebService.GetConfigurationStatus(this.Handle);
          if (status.State > ProductConfigurationState.Acquired)
            break;
          string progressMessage = string.Empty;
          int count = 0;
          // Joins the parts with " - ", e.g. {"Setup", "Step 2"} gives "Setup - Step 2".
          foreach (string taskPart in status.CurrentTask)
          {
            progressMessage += taskPart;
            if (++count < status.CurrentTask.GetLength(0))
              progressMessage += " - ";
          }
          this.OnStatusChanged(status.PercentComplete, progressMessage);
          consecutiveFailures = 0;
        }
        catch (Exception ex)
        {
          // While W3SVC is stopped, failures are only logged and never counted, so polling can
          // wait indefinitely for IIS.
          if (!ServicesManager.IsServiceRunning(ServicesManager.Service.W3SVC))
          {
            LogActivity.ReportWarning("IIS is stopped, waiting for IIS...");
          }
          else
          {
            consecutiveFailures++;
            if (consecutiveFailures == ProductConfigurationWebServiceTask.MaxConsecutiveFailures)
            {
              error = ex;
              break;
            }
            LogActivity.ReportWarning(ex.ToString());
          }
        }
        await Task.Delay(3000).ConfigureAwait(false);
      }
      string finalState = status != null ? status.State.ToString() : ProductConfigurationState.Unknown.ToString();
      // If no status was ever read, or nothing was caught but the final state is not Complete, the
      // callback's returned exception is thrown. If an error was caught, the callback only reports
      // it and the caught error itself is thrown.
      if (status == null || error == null && status.State != ProductConfigurationState.Complete)
        error = reportException(null, finalState);
      else if (error != null)
        reportException(error, finalState);
      if (error != null)
        throw error;
    }

    /// <summary>
    /// Orders tasks by the sort date given to the constructor; obj must cast to ConfigTask, or
    /// InvalidCastException is thrown.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this._sortDate.CompareTo(((ConfigTask)obj)._sortDate);
    }
  }
}
