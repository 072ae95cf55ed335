#pragma warning disable 0419
using Alvovio.Installation.UI.Controls;
using Alvovio.Installation.WizardSteps;

namespace Alvovio.Installation.ViewModel
{
	/// <summary>
	///     Defines the Settings View types.
	/// </summary>
	public enum NSSettingsViewModelType
	{
		/// <summary>
		/// No mode defined.
		/// </summary>
		None,

		/// <summary>
		/// Install mode.
		/// </summary>
		Install,

		/// <summary>
		/// Reconfigure mode.
		/// </summary>
		Reconfigure
	}
}
