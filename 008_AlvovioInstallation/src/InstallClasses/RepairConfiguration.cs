/*
 * Holds the repair mode and database-page state for a repair run, and reports whether database
 * settings changed by comparing the install manager's current ConfigParams with
 * PreserverdConfigParams, but only while the database page is visible.
 */
using Alvovio.Installation.Context.WizardProcess;


namespace Alvovio.Installation.InstallClasses
{
    internal class RepairConfiguration
    {
        public RepairConfiguration()
        {
            // Defaults are full repair and kUndetected, so every change check below returns false
            // until the page mode is set to kVisible.
            SelectedRepairMode = RepairSelectionMode.kFullRepair;
            DatabasePageVisibilityMode = DatabasePageMode.kUndetected;
        }

        internal RepairSelectionMode SelectedRepairMode
        {
            get;
            set;
        }

        internal DatabasePageMode DatabasePageVisibilityMode
        {
            get;
            set;
        }

        internal bool DatabaseSettingsAffected
        {
            get
            {
                return ((DatabasePageVisibilityMode == DatabasePageMode.kVisible));
            }
        }

        internal bool KMSRelatedDatabaseSettingsChanged
        {
            get
            {
                // The && short-circuits: if the page is not visible, SimWizardContext.Current is
                // never read.
                return ((DatabaseSettingsAffected) &&
                        (SimWizardContext.Current.InstallManager.ConfigParams.NewSQLOrDatabaseCreation(SimWizardContext.Current.InstallManager.PreserverdConfigParams)));
            }
        }

        internal bool DatabaseSettingsChanged
        {
            get
            {
                // Same gate as above, but uses the broader DatabaseSettingsChanged comparison
                // instead of NewSQLOrDatabaseCreation.
                return ((DatabaseSettingsAffected) &&
                        (SimWizardContext.Current.InstallManager.ConfigParams.DatabaseSettingsChanged(SimWizardContext.Current.InstallManager.PreserverdConfigParams)));
            }
        }
    }
}
