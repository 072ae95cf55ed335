using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Installation.UI.Controls
{
	/// <summary>
	/// A labelled choice list (e.g. "Filter by:" and the filter names): ButtonText labels it, Items
	/// holds the choices, and choosing one raises SelectedItemChanged.
	/// </summary>
	public class DropDown : UserControl
	{
		private readonly Label _label;
		private readonly ComboBox _combo;
		private string _fontFamily = "Microsoft Sans Serif";
		private float _fontSize = 8.25F;

		public DropDown()
		{
			_label = new Label { AutoSize = true, Dock = DockStyle.Left, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(0, 4, 4, 0) };
			_combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
			_combo.SelectedIndexChanged += (s, e) =>
			{
				if (SelectedItemChanged != null)
					SelectedItemChanged(this, e);
			};
			Controls.Add(_combo);
			Controls.Add(_label);
			Height = _combo.Height;
		}

		public event EventHandler SelectedItemChanged;

		public ComboBox.ObjectCollection Items
		{
			get { return _combo.Items; }
		}

		public object SelectedItem
		{
			get { return _combo.SelectedItem; }
			set { _combo.SelectedItem = value; }
		}

		public string SelectedItemText
		{
			get { return _combo.SelectedItem == null ? string.Empty : _combo.SelectedItem.ToString(); }
		}

		/// <summary>The label in front of the list.</summary>
		public string ButtonText
		{
			get { return _label.Text; }
			set { _label.Text = value; }
		}

		public string ButtonFontFamily
		{
			get { return _fontFamily; }
			set { _fontFamily = value; _label.Font = new Font(_fontFamily, _fontSize); }
		}

		public float ButtonTextFontSize
		{
			get { return _fontSize; }
			set { _fontSize = value; _label.Font = new Font(_fontFamily, _fontSize); }
		}

		/// <summary>The type of the items (informational).</summary>
		public Type Type { get; set; }
	}
}
