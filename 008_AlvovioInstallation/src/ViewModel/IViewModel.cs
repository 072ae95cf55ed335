using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.ViewModel
{
	/// <summary>
	///     Defines the lifecycle of a wizard view model.
	/// </summary>
	public interface IViewModel<in T> : INotifyPropertyChanged
	{
		/// <summary>
		/// Init receives the callback used to navigate; Loaded then gets the arguments for that
		/// page.
		/// </summary>
		Task Init(Action<WizardStepEventArgs> navigateWizard);
		Task Loaded(T args);
		Task Unloaded();
	}
}
