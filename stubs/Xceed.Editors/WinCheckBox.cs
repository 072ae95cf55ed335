// Stands in for Xceed.Editors.WinCheckBox (Xceed.Editors.dll): the WinForms check box.
using System.Windows.Forms;

namespace Xceed.Editors
{
	public class WinCheckBox : CheckBox
	{
	}
}
