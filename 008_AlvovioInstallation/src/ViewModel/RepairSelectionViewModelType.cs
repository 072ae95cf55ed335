#pragma warning disable 0419
using System.Windows;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Managers;
using Alvovio.Installation.Model;
using Alvovio.Installation.UI;
using Alvovio.Installation.WPF;
using Alvovio.Installation.WizardSteps;

namespace Alvovio.Installation.ViewModel
{
	/// <summary>
	///     Defines the reason for the repair.
	/// </summary>
	public enum RepairSelectionViewModelType
	{
		/// <summary>
		/// No need for special reason.
		/// </summary>
		Default
	}
}
