using System.Drawing;
using Brareza.LogViewer.Properties;

namespace Brareza.LogViewer.UI.Controls
{
	/// <summary>
	/// Hands out the named icons of the resources in turn (the blinking tray icon).
	/// </summary>
	public class NotifyIconSwapper
	{
		private readonly Icon[] _icons;
		private int _next;

		public NotifyIconSwapper(string[] resourceNames)
		{
			_icons = new Icon[resourceNames.Length];
			for (int i = 0; i < resourceNames.Length; i++)
				_icons[i] = (Icon)Resources.ResourceManager.GetObject(resourceNames[i]);
		}

		public Icon Next()
		{
			Icon icon = _icons[_next];
			_next = (_next + 1) % _icons.Length;
			return icon;
		}
	}
}
