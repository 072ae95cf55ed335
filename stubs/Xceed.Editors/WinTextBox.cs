// Stands in for Xceed.Editors.WinTextBox and TextBoxArea (Xceed.Editors.dll): a bordered panel holding
// a WinForms text box (TextBoxArea) and an optional drop-down button docked on the right.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Xceed.Editors
{
	public class WinTextBox : UserControl, ISupportInitialize
	{
		private readonly TextBoxArea _area;
		private WinButton _button;
		private EnhancedBorderStyle _border = EnhancedBorderStyle.FixedSingle;

		public WinTextBox()
		{
			_area = new TextBoxArea();
			_area.BorderStyle = System.Windows.Forms.BorderStyle.None;
			_area.Dock = DockStyle.Fill;
			_area.TextChanged += (s, e) => OnTextChanged(e);
			Controls.Add(_area);
			base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			Size = new System.Drawing.Size(120, 20);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TextBoxArea TextBoxArea
		{
			get { return _area; }
		}

		/// <summary>The button docked on the right; null leaves a plain text box.</summary>
		public WinButton DropDownButton
		{
			get { return _button; }
			set
			{
				if (_button != null)
				{
					_button.Click -= DropDownButton_Click;
					Controls.Remove(_button);
				}
				_button = value;
				if (_button != null)
				{
					_button.Dock = DockStyle.Right;
					_button.Width = 18;
					_button.Click += DropDownButton_Click;
					Controls.Add(_button);
				}
			}
		}

		public new EnhancedBorderStyle BorderStyle
		{
			get { return _border; }
			set
			{
				_border = value;
				base.BorderStyle = value == EnhancedBorderStyle.None ? System.Windows.Forms.BorderStyle.None
					: value == EnhancedBorderStyle.Fixed3D ? System.Windows.Forms.BorderStyle.Fixed3D
					: System.Windows.Forms.BorderStyle.FixedSingle;
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			get { return _area.Text; }
			set { _area.Text = value; }
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		private void DropDownButton_Click(object sender, EventArgs e)
		{
			OnDropDownButtonClick(e);
		}

		protected virtual void OnDropDownButtonClick(EventArgs e)
		{
		}
	}

	public class TextBoxArea : TextBox
	{
		/// <summary>The text as typed (the stand-in applies no mask).</summary>
		public string RawText
		{
			get { return Text; }
			set { Text = value; }
		}
	}
}
