using System.Windows.Forms;

namespace Brareza.LogViewer.Framework
{
	/// <summary>
	/// Holds back a control's layout and painting while many changes are made.
	/// </summary>
	public static class Win32
	{
		public static void BeginUpdate(Control control)
		{
			control.SuspendLayout();
		}

		public static void EndUpdate(Control control, bool invalidate)
		{
			control.ResumeLayout();
			if (invalidate)
				control.Invalidate(true);
		}
	}
}
