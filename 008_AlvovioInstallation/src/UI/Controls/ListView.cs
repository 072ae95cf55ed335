using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Alvovio.Installation.UI.Controls
{
	/// <summary>
	/// A list of item controls (IListViewItem, e.g. ExpandableListViewItem) under a header of columns
	/// (ListColumns). Clicking a header sorts by that column's comparer; the item that gets the focus
	/// becomes the selected one (activated, the others deactivated). Items are found by their key.
	/// </summary>
	public class ListView : UserControl
	{
		private readonly List<ListColumn> _columns = new List<ListColumn>();
		private readonly List<IListViewItem> _items = new List<IListViewItem>();
		private readonly TableLayoutPanel _header;
		private readonly Panel _panel;
		private readonly ToolTip _tips = new ToolTip();
		private IListViewItem _selected;
		private Color _selectedItemColor = SystemColors.Highlight;

		public ListView()
		{
			_panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = SystemColors.Window };
			_header = new TableLayoutPanel { Dock = DockStyle.Top, Height = 22, RowCount = 1, ColumnCount = 0 };
			_panel.ClientSizeChanged += (s, e) => LayoutItems();
			Controls.Add(_panel);
			Controls.Add(_header);
			CurrentSortBy = string.Empty;
			CurrentSortOrder = SortOrder.None;
		}

		/// <summary>The columns; the header shows them once the list has items.</summary>
		public IList<ListColumn> ListColumns
		{
			get { return _columns; }
		}

		public IList<IListViewItem> Items
		{
			get { return _items.AsReadOnly(); }
		}

		/// <summary>Name of the column the items are sorted by ("" for none).</summary>
		public string CurrentSortBy { get; set; }

		public SortOrder CurrentSortOrder { get; set; }

		/// <summary>The back colour of the selected item.</summary>
		public Color SelectedItemColor
		{
			get { return _selectedItemColor; }
			set
			{
				_selectedItemColor = value;
				foreach (IListViewItem item in _items)
					item.SelectedColor = value;
			}
		}

		/// <summary>Set by the owner while it changes items itself, so its own handlers ignore those changes.</summary>
		public bool IgnoreEvents { get; set; }

		public IListViewItem SelectedListViewItem
		{
			get { return _selected; }
			set { Select(value); }
		}

		public void ItemsAddRange(IEnumerable<IListViewItem> items)
		{
			PanelSuspendLayout();
			foreach (IListViewItem item in items)
			{
				_items.Add(item);
				item.SelectedColor = _selectedItemColor;
				Control control = item as Control;
				if (control != null)
				{
					control.Dock = DockStyle.Top;
					control.Enter += Item_Enter;
				}
			}
			Sort();
			PanelResumeLayout(true);
			LayoutItems();
		}

		public void ClearItems()
		{
			PanelSuspendLayout();
			foreach (Control control in _items.OfType<Control>())
			{
				control.Enter -= Item_Enter;
				_panel.Controls.Remove(control);
			}
			_items.Clear();
			_selected = null;
			PanelResumeLayout(true);
		}

		public bool ContainsItem(Guid key)
		{
			return _items.Any(i => i.ItemKey == key);
		}

		public IListViewItem GetItemByKey(Guid key)
		{
			IListViewItem item = _items.FirstOrDefault(i => i.ItemKey == key);
			if (item == null)
				throw new KeyNotFoundException("No list item has the key " + key);
			return item;
		}

		/// <summary>The item of the key as T, or null when there is none (or it is no T).</summary>
		public T TryGetItemByKey<T>(Guid key) where T : class, IListViewItem
		{
			return _items.FirstOrDefault(i => i.ItemKey == key) as T;
		}

		public void SetItemVisibility(Guid key, bool visible)
		{
			foreach (IListViewItem item in _items.Where(i => i.ItemKey == key))
				item.Visible = visible;
		}

		public void SelectItem(Guid key)
		{
			Select(_items.FirstOrDefault(i => i.ItemKey == key));
		}

		public void SelectFirstItem()
		{
			Select(_items.FirstOrDefault(i => i.Visible));
		}

		public void PanelSuspendLayout()
		{
			_panel.SuspendLayout();
		}

		public void PanelResumeLayout(bool performLayout)
		{
			_panel.ResumeLayout(performLayout);
		}

		private void Select(IListViewItem item)
		{
			if (_selected == item)
				return;
			_selected = item;
			foreach (IListViewItem other in _items)
			{
				if (other != item)
					other.Deactivate();
			}
			if (item != null)
			{
				item.Activate();
				Control control = item as Control;
				if (control != null && control.Parent == _panel)
					_panel.ScrollControlIntoView(control);
			}
		}

		/// <summary>
		/// Lays the expandable items out for the list's width: the selected one expanded, the others
		/// collapsed to their name row.
		/// </summary>
		private void LayoutItems()
		{
			foreach (ExpandableListViewItem item in _items.OfType<ExpandableListViewItem>())
			{
				item.LayoutControls();
				if (item == _selected)
					item.Activate();
				else
					item.Deactivate();
			}
		}

		private void Item_Enter(object sender, EventArgs e)
		{
			Select(sender as IListViewItem);
		}

		/// <summary>Puts the item controls in the panel in the current sort order, and rebuilds the header.</summary>
		private void Sort()
		{
			List<IListViewItem> ordered = _items;
			ListColumn column = _columns.FirstOrDefault(c => c.Name == CurrentSortBy);
			if (column != null && column.ItemComparer != null && CurrentSortOrder != SortOrder.None)
			{
				ordered = _items.OrderBy(i => i, Comparer<IListViewItem>.Create((a, b) => column.ItemComparer.Compare(a, b))).ToList();
				if (CurrentSortOrder == SortOrder.Descending)
					ordered.Reverse();
			}
			_panel.Controls.Clear();
			// Docked to the top, the last control added shows first.
			for (int i = ordered.Count - 1; i >= 0; i--)
			{
				Control control = ordered[i] as Control;
				if (control != null)
					_panel.Controls.Add(control);
			}
			BuildHeader();
		}

		private void BuildHeader()
		{
			_header.SuspendLayout();
			_header.Controls.Clear();
			_header.ColumnStyles.Clear();
			_header.ColumnCount = _columns.Count;
			for (int i = 0; i < _columns.Count; i++)
			{
				ListColumn column = _columns[i];
				_header.ColumnStyles.Add(new ColumnStyle(column.ColumnStyle.SizeType, column.ColumnStyle.Width));
				string arrow = column.Name == CurrentSortBy ? (CurrentSortOrder == SortOrder.Ascending ? " \u25B2" : CurrentSortOrder == SortOrder.Descending ? " \u25BC" : string.Empty) : string.Empty;
				Button button = new Button { Text = column.Name + arrow, Dock = DockStyle.Fill, FlatStyle = FlatStyle.Flat, TextAlign = ContentAlignment.MiddleLeft, Margin = Padding.Empty, Tag = column };
				button.FlatAppearance.BorderSize = 0;
				button.Click += Header_Click;
				_tips.SetToolTip(button, column.TooltipText);
				_header.Controls.Add(button, i, 0);
			}
			_header.ResumeLayout(true);
		}

		private void Header_Click(object sender, EventArgs e)
		{
			ListColumn column = (ListColumn)((Control)sender).Tag;
			if (column.ItemComparer == null)
				return;
			CurrentSortOrder = column.Name == CurrentSortBy && CurrentSortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
			CurrentSortBy = column.Name;
			PanelSuspendLayout();
			Sort();
			PanelResumeLayout(true);
		}
	}
}
