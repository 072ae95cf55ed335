// Stands in for Xceed.Editors.WinComboBox, ComboBoxItem, ColumnInfo and the drop-down list
// (Xceed.Editors.dll): a WinTextBox whose drop-down button opens a list of its items; picking one
// selects it and shows its first value in the text area.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace Xceed.Editors
{
	public class WinComboBox : WinTextBox
	{
		private readonly ComboBoxItemCollection _items;
		private readonly ColumnInfoCollection _columns = new ColumnInfoCollection();
		private readonly DropDownControl _dropDown = new DropDownControl();
		private ComboBoxItem _selected;

		public WinComboBox()
		{
			_items = new ComboBoxItemCollection(this);
			MaxDropDownItems = 8;
			AllowFreeText = false;
			DropDownButton = new WinButton { ButtonType = new ButtonType(ButtonBackgroundImageType.Combo, ButtonImageType.ComboBoxDropDown) };
			_dropDown.IntegralHeight = false;
			_dropDown.Click += DropDownList_Click;
		}

		public event EventHandler SelectedItemChanged;

		public ComboBoxItemCollection Items
		{
			get { return _items; }
		}

		public ColumnInfoCollection Columns
		{
			get { return _columns; }
		}

		/// <summary>The list shown under the combo box when it drops down.</summary>
		public DropDownControl DropDownControl
		{
			get { return _dropDown; }
		}

		public int MaxDropDownItems { get; set; }

		/// <summary>False (the default) allows only the items' values in the text area.</summary>
		public bool AllowFreeText
		{
			get { return !TextBoxArea.ReadOnly; }
			set { TextBoxArea.ReadOnly = !value; }
		}

		public ComboBoxItem SelectedItem
		{
			get { return _selected; }
			set
			{
				_selected = value;
				TextBoxArea.Text = value == null ? string.Empty : value.ToString();
				if (SelectedItemChanged != null)
					SelectedItemChanged(this, EventArgs.Empty);
			}
		}

		public int SelectedIndex
		{
			get { return _selected == null ? -1 : _items.IndexOf(_selected); }
			set { SelectedItem = value < 0 || value >= _items.Count ? null : _items[value]; }
		}

		internal void ItemsCleared()
		{
			_selected = null;
			TextBoxArea.Text = string.Empty;
		}

		protected override void OnDropDownButtonClick(EventArgs e)
		{
			// The list shows only each item's first value: Columns is kept, but its widths,
			// display order, sorting and visibility are never applied, unlike Xceed's combo box,
			// which lays the item's values out in those columns.
			_dropDown.Items.Clear();
			foreach (ComboBoxItem item in _items)
				_dropDown.Items.Add(item.ToString());
			_dropDown.SelectedIndex = SelectedIndex;
			_dropDown.Width = Math.Max(_dropDown.Width, Width);
			_dropDown.Height = Math.Max(1, Math.Min(_items.Count, MaxDropDownItems)) * _dropDown.ItemHeight + 4;
			var host = new ToolStripControlHost(_dropDown) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = _dropDown.Size };
			var popup = new ToolStripDropDown { Padding = Padding.Empty };
			popup.Items.Add(host);
			popup.Closed += (s, a) => popup.Items.Clear();
			popup.Show(this, 0, Height);
			_dropDown.Focus();
		}

		private void DropDownList_Click(object sender, EventArgs e)
		{
			if (_dropDown.SelectedIndex >= 0)
				SelectedIndex = _dropDown.SelectedIndex;
			var host = _dropDown.Parent as ToolStripDropDown;
			if (host != null)
				host.Close();
			else if (_dropDown.Parent != null && _dropDown.Parent.Parent is ToolStripDropDown)
				((ToolStripDropDown)_dropDown.Parent.Parent).Close();
		}
	}

	/// <summary>The drop-down list of a WinComboBox.</summary>
	public class DropDownControl : ListBox, ISupportInitialize
	{
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}

	/// <summary>An item of a WinComboBox: one value per column; it shows as its first value.</summary>
	public class ComboBoxItem
	{
		private readonly object[] _values;

		public ComboBoxItem(params object[] values)
		{
			_values = values ?? new object[0];
		}

		public object[] Values
		{
			get { return _values; }
		}

		public override string ToString()
		{
			return _values.Length > 0 ? Convert.ToString(_values[0]) : string.Empty;
		}
	}

	public class ComboBoxItemCollection : Collection<ComboBoxItem>
	{
		private readonly WinComboBox _owner;

		internal ComboBoxItemCollection(WinComboBox owner)
		{
			_owner = owner;
		}

		/// <summary>Adds a value as a new item of one column.</summary>
		public ComboBoxItem Add(object value)
		{
			ComboBoxItem item = value as ComboBoxItem ?? new ComboBoxItem(value);
			base.Add(item);
			return item;
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			_owner.ItemsCleared();
		}
	}

	public class ColumnInfo
	{
		public ColumnInfo(string name, Type dataType, int width, int displayIndex, ColumnSortDirection sortDirection, bool visible)
		{
			Name = name;
			DataType = dataType;
			Width = width;
			DisplayIndex = displayIndex;
			SortDirection = sortDirection;
			Visible = visible;
		}

		public string Name { get; private set; }
		public Type DataType { get; private set; }
		public int Width { get; set; }
		public int DisplayIndex { get; set; }
		public ColumnSortDirection SortDirection { get; set; }
		public bool Visible { get; set; }
	}

	public class ColumnInfoCollection : List<ColumnInfo>
	{
	}
}
