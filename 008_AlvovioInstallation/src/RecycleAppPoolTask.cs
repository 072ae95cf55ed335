/*
 * Recycles the IIS application pool chosen by IIS version: StartImpl gets the version from
 * ConfigureNS, picks the pool name and recycles it. TaskDescription formats that name into the UI
 * text, so the name is null until StartImpl has run.
 */
using AIM_InstallReadinessCheck;
using Alvovio.Installation.Logging;
using Alvovio.Installation.NSConfiguration.Tasks;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
namespace Alvovio.Installation
{
  internal class RecycleAppPoolTask : SerialTask
  {
    private string _appPool;
    public override string TaskDescription
    {
      get { return (string.Format(UIStrings.RecyclingAppPool, this._appPool)); }
    }

    protected override async Task StartImpl()
    {
      Version iisVerision = null;
      if (ConfigureNS.GetIISVersion(ref iisVerision))
      {
        // Major version 7 or higher selects the classic pool, e.g. 7.5 gives "Classic .NET
        // AppPool" and 6.0 gives "DefaultAppPool".
        this._appPool = iisVerision.Major >= 7 ? "Classic .NET AppPool" : "DefaultAppPool";
        LogActivity.ReportInfo("Recycling " + this._appPool + "...");
        IrcIISManagement.RecycleAppPool(this._appPool);
        LogActivity.ReportInfo("Recycling " + this._appPool + " complete.");
      }
      else
      {
        // A failed version lookup is only logged, so the task still completes without recycling
        // anything.
        LogActivity.ReportError("Failed to get IIS version.");
      }
      await Alvovio.Installation.Helpers.TaskExtensions.Completed();
    }
  }
}
