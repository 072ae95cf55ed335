/*
 * Runs the install's licensing validation as one step of the serial task sequence, shown under the
 * validate-licenses text.
 */
using Alvovio.Installation.Model;
using Alvovio.Installation.NSConfiguration.Tasks;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
namespace Alvovio.Installation
{
  /// <summary>
  /// Runs the licensing validation synchronously inside the serial task sequence.
  /// </summary>
  internal class LicensesVerificationTask : SerialTask
  {
    public override string TaskDescription
    {
      get
      {
        return UIStrings.ValidateLicenses;
      }
    }

    protected override async Task StartImpl()
    {
      // The call runs synchronously. Because StartImpl is async, anything it throws faults the
      // returned task instead of reaching the caller directly.
      LicenseManager.Instance.ProcessInstallLicensingValidation();
      await Alvovio.Installation.Helpers.TaskExtensions.Completed();
    }
  }
}
