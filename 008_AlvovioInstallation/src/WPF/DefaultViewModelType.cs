using System.Windows.Controls;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.WPF
{
    /// <summary>
	/// Defines the default view model types.
	/// </summary>
	public enum DefaultViewModelType
	{
		/// <summary>
		/// Undefined is 0, the only member, and the default.
		/// </summary>
		Undefined
	}
}
