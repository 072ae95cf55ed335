using System.ComponentModel;
using System.Threading.Tasks;

namespace Alvovio.Installation.ViewModel
{
	/// <summary>
	///     Defines the lifecycle of a dialog view model.
	/// </summary>
	public interface IDialogViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Three-phase lifecycle: Init once, then Loaded and Unloaded as the dialog is shown and
		/// closed.
		/// </summary>
		Task Init();
		Task Loaded();
		Task Unloaded();
	}
}
