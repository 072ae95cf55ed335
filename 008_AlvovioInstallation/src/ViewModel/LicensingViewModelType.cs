#pragma warning disable 0419
using System.Windows.Controls;
using System.Windows;

namespace Alvovio.Installation.ViewModel
{
	/// <summary>
	///     Defines the type of license mode to display during the Licensing view
	/// </summary>
	public enum LicensingViewModelType
	{
		/// <summary>
		/// Update mode does not require a license.
		/// </summary>
		Update,

		/// <summary>
		/// Install mode requires a new license.
		/// </summary>
		Install,

		/// <summary>
		/// Package mode requires a license to copy.
		/// </summary>
		Package,

		/// <summary>
		/// Upgrade mode requires a new license.
		/// </summary>
		Upgrade,

		/// <summary>
		/// DisasterRecover mode requires a old license.
		/// </summary>
		DisasterRecovery
	}
}
