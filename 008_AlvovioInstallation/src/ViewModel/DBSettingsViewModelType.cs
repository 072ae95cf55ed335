#pragma warning disable 0419
using System.Windows;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI.Controls;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.ViewModel
{
	/// <summary>
	///     Defines the database settings view types.
	/// </summary>
	public enum DBSettingsViewModelType
	{
		/// <summary>
		/// No mode defined
		/// </summary>
		None,

		/// <summary>
		/// Installing
		/// </summary>
		Install,

		/// <summary>
		/// Reconfiguring
		/// </summary>
		Reconfigure,

		/// <summary>
		/// Repairing
		/// </summary>
		Repair
	}
}
