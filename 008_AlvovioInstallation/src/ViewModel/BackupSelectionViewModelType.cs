#pragma warning disable 0419
using System;
using System.Windows;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;
using Alvovio.Installation.WizardSteps;

namespace Alvovio.Installation.ViewModel
{
	/// <summary>
	///     Defines the Backup types supported by the view.
	/// </summary>
	[Flags]
	public enum BackupSelectionViewModelType
	{
		/// <summary>
		/// Currently in an undefined state.
		/// </summary>
		kUndefined = 0x00000000,
		/// <summary>
		/// The view is in a BackupRestore mode.
		/// </summary>
		kBackupRestore = 0x00000001,
		/// <summary>
		/// The view is in a BackupOnly mode.
		/// </summary>
		kBackupOnly = 0x00000002,
		/// <summary>
		/// The view is in a RestoreOnly mode.
		/// </summary>
		kRestoreOnly = 0x00000004,
		/// <summary>
		/// The view is in an InPlaceRestore mode.
		/// </summary>
		kInPlaceRestore = 0x00000008,
		/// <summary>
		/// The view is in CloseOnNext mode.
		/// </summary>
		kCloseOnNext = 0x00000010,
		/// <summary>
		/// The view is in RestoreOnNext mode.
		/// </summary>
		kRestoreOnNext = 0x00000020,
	}
}
