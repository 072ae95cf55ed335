using System.Windows.Forms;

namespace Alvovio.Installation
{
	/// <summary>
	/// A dialog the application context shows to ask the user (SimApplicationContext.PromptUser);
	/// DialogResult is the answer given, or before showing, the default.
	/// </summary>
	public interface IPromptDialog
	{
		string Message { get; }

		DialogResult DialogResult { get; }

		DialogResult ShowDialog(IWin32Window win32Parent);
	}
}
