/*
 * Reads and stores the repair mode chosen in the wizard, which is kept on the install manager's
 * repair parameters. Reading reports kBackupRecovery whenever the product database is not
 * accessible, regardless of the stored mode, while the stored value itself is left unchanged;
 * ProductSelectionManager.DetectMode reads that stored value directly.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Model;
using Alvovio.Installation.Xml;
using Alvovio.Installation.PlatformInterface;

namespace Alvovio.Installation.Model
{
    internal static class RepairModeSelectionManager
    {
        internal static RepairSelectionMode GetCurrentMode()
        {
            if (SimApplicationContext.Current.ProductListingManager.DatabaseIsNotAccessible)
                return RepairSelectionMode.kBackupRecovery;
            
            return SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode;
        }

        internal static void SetCurrentMode(RepairSelectionMode selectedMode)
        {
            SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode = selectedMode;
        }
    }
}
