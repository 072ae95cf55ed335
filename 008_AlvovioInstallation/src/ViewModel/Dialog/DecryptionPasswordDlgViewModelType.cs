using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.ViewModel.Dialog
{
	/// <summary>
	///     Defines the different button layouts that are supported with the Decryption Password Dialog.
	/// </summary>
	public enum DecryptionPasswordDlgViewModelType
	{
		/// <summary>
		/// This is the default layout with three buttons (Ok, Skip, SkipAll).
		/// </summary>
		OkSkipSkipAll,

		/// <summary>
		/// This is a more traditional Dialog layout with Ok and Cancel buttons.
		/// </summary>
		OkCancel
	}
}
