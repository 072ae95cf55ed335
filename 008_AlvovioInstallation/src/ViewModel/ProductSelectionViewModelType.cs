#pragma warning disable 0419
using System.Windows;
using System.Windows.Controls;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Model;
using Alvovio.Installation.UI.Controls;
using Alvovio.Installation.WPF;
using Alvovio.Installation.WizardSteps;

namespace Alvovio.Installation.ViewModel
{
	/// <summary>
	///     This enum defines the product selection view model types.
	/// </summary>
	public enum ProductSelectionViewModelType
	{
		/// <summary>
		/// Currently in update mode
		/// </summary>
		Update,

		/// <summary>
		/// Currenty in install mode
		/// </summary>
		Install,

		/// <summary>
		/// Currenty in package mode
		/// </summary>
		Package,

		/// <summary>
		/// Currenty in repair mode
		/// </summary>
		Repair,

		/// <summary>
		/// Currenty in uninstall mode
		/// </summary>
		Uninstall,
	}
}
