// Stands in for Xceed.SmartUI.Controls.OptionList (Xceed.SmartUI.Controls.dll): SmartOptionList, Node
// and CheckBoxNode. The list shows its visible items as a tree of WinForms labels and check boxes
// (children of expanded items, indented); clicking a check box node toggles it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.OptionList
{
	public class Node : SmartItem
	{
		public Node()
		{
		}

		public Node(string text)
			: base(text)
		{
		}

		/// <summary>
		/// The image index is ignored in this stub, so the node shows no image, unlike Xceed
		/// SmartUI, where the index picks the item's image; the same holds for the text-and-index
		/// constructor below.
		/// </summary>
		public Node(int imageIndex)
		{
		}

		public Node(string text, int imageIndex)
			: base(text)
		{
		}

		/// <summary>Text shown after the item's own text.</summary>
		public string ExtraText
		{
			get { return _extraText; }
			set { _extraText = value ?? string.Empty; Invalidate(); }
		}
		private string _extraText = string.Empty;
	}

	public class CheckBoxNode : Node
	{
		private bool _checked;

		public CheckBoxNode()
		{
		}

		public CheckBoxNode(string text)
			: base(text)
		{
		}

		public CheckBoxNode(int imageIndex)
			: base(imageIndex)
		{
		}

		public CheckBoxNode(string text, int imageIndex)
			: base(text, imageIndex)
		{
		}

		public event EventHandler CheckedChanged;

		public bool Checked
		{
			get { return _checked; }
			set
			{
				if (_checked == value)
					return;
				_checked = value;
				OnCheckedChanged(EventArgs.Empty);
				Invalidate();
			}
		}

		protected virtual void OnCheckedChanged(EventArgs e)
		{
			if (CheckedChanged != null)
				CheckedChanged(this, e);
		}

		protected internal override void OnClick(EventArgs e)
		{
			if (Enabled)
				Checked = !Checked;
		}
	}

	public class SmartOptionList : Panel, ISmartItemHost
	{
		private readonly SmartItemCollection _items;
		private SmartItem _selected;
		private bool _rebuilding;

		public SmartOptionList()
		{
			_items = new SmartItemCollection(null, this);
			AutoScroll = true;
			BackColor = SystemColors.Window;
		}

		public SmartOptionList(IContainer container)
			: this()
		{
			if (container != null)
				container.Add(this);
		}

		public SmartItemCollection Items
		{
			get { return _items; }
		}

		/// <summary>
		/// The stub stores this value but never reads it, so no connecting lines are drawn between
		/// parent and child items, unlike Xceed SmartUI, which draws the tree lines when it is set.
		/// </summary>
		public bool ShowLines { get; set; }

		public Xceed.SmartUI.UIStyle.UIStyle UIStyle { get; set; }

		public SmartItem SelectedItem
		{
			get { return _selected; }
		}

		public void SelectItem(SmartItem item)
		{
			_selected = item;
			ItemsChanged();
		}

		/// <summary>Lays the visible items out again.</summary>
		public void ItemsChanged()
		{
			if (_rebuilding)
				return;
			_rebuilding = true;
			try
			{
				SuspendLayout();
				foreach (Control c in new List<Control>(EnumerateControls()))
				{
					Controls.Remove(c);
					c.Dispose();
				}
				int y = 2;
				AddItems(_items, 0, ref y);
				ResumeLayout();
			}
			finally
			{
				_rebuilding = false;
			}
		}

		private IEnumerable<Control> EnumerateControls()
		{
			foreach (Control c in Controls)
				yield return c;
		}

		private void AddItems(SmartItemCollection items, int depth, ref int y)
		{
			foreach (SmartItem item in items)
			{
				if (!item.Visible)
					continue;
				Control control = CreateItemControl(item);
				control.Location = new Point(4 + depth * 16, y);
				Controls.Add(control);
				y += control.Height + 2;
				if (item.Expanded)
					AddItems(item.Items, depth + 1, ref y);
			}
		}

		private Control CreateItemControl(SmartItem item)
		{
			Node node = item as Node;
			string text = item.Text + (node != null && node.ExtraText.Length > 0 ? " " + node.ExtraText : string.Empty);
			ButtonBase control;
			if (item is CheckBoxNode)
				control = new CheckBox { AutoCheck = false, Checked = ((CheckBoxNode)item).Checked };
			else
				control = new Button { FlatStyle = FlatStyle.Flat, TextAlign = ContentAlignment.MiddleLeft };
			if (control is Button)
				((Button)control).FlatAppearance.BorderSize = 0;
			control.Text = text;
			control.AutoSize = true;
			control.Enabled = item.Enabled;
			control.Tag = item;
			if (item.Font != null)
				control.Font = item.Font;
			if (!item.ForeColor.IsEmpty)
				control.ForeColor = item.ForeColor;
			if (item == _selected)
				control.BackColor = SystemColors.Highlight;
			control.Click += (s, e) =>
			{
				_selected = item;
				item.OnClick(EventArgs.Empty);
				ItemsChanged();
			};
			control.Paint += (s, e) => item.Paint(e.Graphics);
			return control;
		}
	}
}
