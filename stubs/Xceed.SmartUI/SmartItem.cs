// Stands in for Xceed.SmartUI.SmartItem, SmartItemCollection, SmartItemPaintEventArgs, Licenser and
// the UIStyle enum (Xceed.SmartUI.dll): the tree of items an option list shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Xceed.SmartUI
{
	public static class Licenser
	{
		/// <summary>The licence key the installer sets; the stand-in needs none and keeps it.</summary>
		public static string LicenseKey { get; set; }
	}

	public class SmartItemPaintEventArgs : EventArgs
	{
		public SmartItemPaintEventArgs(Graphics graphics)
		{
			Graphics = graphics;
		}

		public Graphics Graphics { get; private set; }
	}

	/// <summary>An item with child items; any change is shown by the control that holds the tree.</summary>
	public class SmartItem
	{
		private readonly SmartItemCollection _items;
		private string _text = string.Empty;
		private bool _visible = true;
		private bool _enabled = true;
		private bool _expanded;
		private Font _font;
		private Color _foreColor = Color.Empty;

		public SmartItem()
		{
			_items = new SmartItemCollection(this, null);
		}

		public SmartItem(string text)
			: this()
		{
			_text = text ?? string.Empty;
		}

		public SmartItemCollection Items
		{
			get { return _items; }
		}

		public SmartItem ParentItem { get; internal set; }

		public string Name { get; set; }
		public string Key { get; set; }
		public object Tag { get; set; }

		public string Text
		{
			get { return _text; }
			set { _text = value ?? string.Empty; Invalidate(); }
		}

		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; Invalidate(); }
		}

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; Invalidate(); }
		}

		public bool Expanded
		{
			get { return _expanded; }
			set { _expanded = value; Invalidate(); }
		}

		public Font Font
		{
			get { return _font; }
			set { _font = value; Invalidate(); }
		}

		public Color ForeColor
		{
			get { return _foreColor; }
			set { _foreColor = value; Invalidate(); }
		}

		/// <summary>The control showing the tree this item belongs to.</summary>
		protected internal ISmartItemHost Host
		{
			get { return ParentItem != null ? ParentItem.Host : _items.Host; }
		}

		/// <summary>Makes the item the selected one of its control and shows it.</summary>
		public void Select()
		{
			for (SmartItem parent = ParentItem; parent != null; parent = parent.ParentItem)
				parent._expanded = true;
			if (Host != null)
				Host.SelectItem(this);
		}

		/// <summary>Shows the item's current state.</summary>
		public void Refresh()
		{
			Invalidate();
		}

		protected void Invalidate()
		{
			if (Host != null)
				Host.ItemsChanged();
		}

		/// <summary>Draws the item's extra marks over its display.</summary>
		protected virtual void PaintForeground(SmartItemPaintEventArgs e)
		{
		}

		internal void Paint(Graphics graphics)
		{
			PaintForeground(new SmartItemPaintEventArgs(graphics));
		}

		/// <summary>Raised when the user clicks the item.</summary>
		protected internal virtual void OnClick(EventArgs e)
		{
		}
	}

	/// <summary>What shows a tree of items: told of every change and of selection.</summary>
	public interface ISmartItemHost
	{
		void ItemsChanged();
		void SelectItem(SmartItem item);
	}

	public class SmartItemCollection : IEnumerable<SmartItem>
	{
		private readonly List<SmartItem> _list = new List<SmartItem>();
		private readonly SmartItem _owner;

		internal SmartItemCollection(SmartItem owner, ISmartItemHost host)
		{
			_owner = owner;
			Host = host;
		}

		internal ISmartItemHost Host { get; set; }

		public int Count
		{
			get { return _list.Count; }
		}

		public SmartItem this[int index]
		{
			get { return _list[index]; }
		}

		public void Add(SmartItem item)
		{
			item.ParentItem = _owner;
			_list.Add(item);
			Changed();
		}

		public void AddRange(SmartItem[] items)
		{
			foreach (SmartItem item in items)
			{
				item.ParentItem = _owner;
				_list.Add(item);
			}
			Changed();
		}

		public void Remove(SmartItem item)
		{
			if (_list.Remove(item))
			{
				item.ParentItem = null;
				Changed();
			}
		}

		public void Clear()
		{
			foreach (SmartItem item in _list)
				item.ParentItem = null;
			_list.Clear();
			Changed();
		}

		public SmartItem GetFirstItem()
		{
			return _list.Count > 0 ? _list[0] : null;
		}

		/// <summary>The item after the given one, or null when it is the last.</summary>
		public SmartItem GetNextItem(SmartItem item)
		{
			int index = _list.IndexOf(item);
			return index >= 0 && index + 1 < _list.Count ? _list[index + 1] : null;
		}

		private void Changed()
		{
			ISmartItemHost host = _owner != null ? _owner.Host : Host;
			if (host != null)
				host.ItemsChanged();
		}

		public IEnumerator<SmartItem> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}
	}
}

namespace Xceed.SmartUI.UIStyle
{
	public enum UIStyle
	{
		Default,
		WindowsClassic,
		WindowsXP
	}
}
