using System.Windows.Forms;

namespace Brareza.LogViewer.Constructs
{
	/// <summary>
	/// A status strip that disposes its items with itself.
	/// </summary>
	public class UnleakedStatusStrip : StatusStrip
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ToolStripItem[] items = new ToolStripItem[Items.Count];
				Items.CopyTo(items, 0);
				Items.Clear();
				foreach (ToolStripItem item in items)
					item.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
