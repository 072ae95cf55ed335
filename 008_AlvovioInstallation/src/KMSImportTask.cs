/*
 * Restores a key store during installation: StartImpl imports the key at the given path with the
 * given password. ImportKey runs before the await, so any exception it throws faults the task that
 * StartImpl returns.
 */
using Alvovio.Installation.Model;
using Alvovio.Installation.NSConfiguration.Tasks;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Alvovio.Installation
{
  internal class KMSImportTask : SerialTask
  {
    private readonly string _strKmsPath;
    private readonly string _strPassword;
    public KMSImportTask(string strKmsPath, string strPassword)
    {
      this._strKmsPath = strKmsPath;
      this._strPassword = strPassword;
      
    }
    public override string TaskDescription
    {
      get {
        return UIStrings.RestoreKMS;

      }
    }

    protected override async Task StartImpl()
    {
      KMSManager.ImportKey(this._strKmsPath, this._strPassword);
      await Alvovio.Installation.Helpers.TaskExtensions.Completed();
    }
  }
}
