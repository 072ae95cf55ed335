#pragma warning disable 0419
using System.Windows;
using System.Windows.Controls;
using Alvovio.Installation.Managers;
using Alvovio.Installation.UI.Controls;
using Alvovio.Installation.WPF;
using Alvovio.Installation.WizardSteps;
using Alvovio.Installation.Xml;
using Alvovio.Installation.Model;
using Alvovio.Installation.UI;
using Alvovio.Installation.ViewModel.Dialog;
using Alvovio.Installation.Properties;
using Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.ViewModel
{
	/// <summary>
	///     Defines the Config Selection View types.
	/// </summary>
	public enum ConfigSelectionViewModelType
	{
		/// <summary>
		/// The default config view type
		/// </summary>
		Default
	}
}
