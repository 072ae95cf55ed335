/*
 * Restarts the core services as one serial step: it sets the pause flag through ConfigureNS, stops
 * the core services and then starts them again, logging before and after.
 */
using Alvovio.Installation.Logging;
using Alvovio.Installation.NSConfiguration;
using Alvovio.Installation.NSConfiguration.Tasks;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
namespace Alvovio.Installation
{
  internal class RestartCoreServicesTask : SerialTask
  {
    public override string TaskDescription
    {
      get {
        return UIStrings.Restarting_Core_Services;

      }
    }

    protected override async Task StartImpl()
    {
      // The pause flag is set before the stop, and this task leaves it set.
      ConfigureNS.SetPauseActivities(true);
      LogActivity.ReportInfo("Restarting core services...");
      ServicesManager.StopCoreServices();
      ServicesManager.StartCoreServices();
      LogActivity.ReportInfo("Restarting core services complete.");
      await Alvovio.Installation.Helpers.TaskExtensions.Completed();
    }
  }
}
