#pragma warning disable 0419
using System.Windows.Controls;
using System.Windows;
using Alvovio.Installation.Managers;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Model;
using Alvovio.Installation.WizardSteps;
using Alvovio.Installation.Xml;
using Alvovio.Installation.UI;


namespace Alvovio.Installation.ViewModel
{
	/// <summary>
	///     Defines the finish view modes.
	/// </summary>
	public enum FinishViewModelType
	{
		/// <summary>
		/// Install
		/// </summary>
		kInstall,
		/// <summary>
		/// Unstall
		/// </summary>
		kUninstall,
		/// <summary>
		/// Repair
		/// </summary>
		kRepair,
		/// <summary>
		/// InstallUpdates from update.
		/// </summary>
		kInstallUpdates,
		/// <summary>
		/// Modify
		/// </summary>
		kModify,
		/// <summary>
		/// CreatePackage. The package option.
		/// </summary>
		kCreatePackage,
		/// <summary>
		/// Critical update for migration.
		/// </summary>
		kCriticalUpdate,
		/// <summary>
		/// Create an installation list.
		/// </summary>
		kCreateInstallList,
		/// <summary>
		/// configure - reconfigure the product
		/// when database server, admin password and sa password are in valid.
		/// </summary>
		kConfigure,
		/// <summary>
		/// Finish to install or uninstall hotfixes
		/// </summary>
		kHotfixes,
		/// <summary>
		/// Finish the backup
		/// </summary>
		kBackup,
		/// <summary>
		/// Finish the restore
		/// </summary>
		kRestore
	}
}
