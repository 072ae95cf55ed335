// Stands in for Xceed.Editors.WinButton and ButtonType (Xceed.Editors.dll): a WinForms button that
// also serves as the drop-down button of a WinTextBox/WinComboBox.
using System.Windows.Forms;

namespace Xceed.Editors
{
	public class WinButton : Button
	{
		private ButtonType _buttonType;

		/// <summary>A button with a drop-down glyph shows it as its text.</summary>
		public ButtonType ButtonType
		{
			get { return _buttonType; }
			set
			{
				_buttonType = value;
				if (value != null && value.ImageType != ButtonImageType.None)
					Text = "\u25BC";
			}
		}

		/// <summary>False keeps the button out of the focus order (a drop-down button).</summary>
		public new bool CanSelect
		{
			get { return GetStyle(ControlStyles.Selectable); }
			set { SetStyle(ControlStyles.Selectable, value); TabStop = value; }
		}

		public Xceed.UI.UIStyle UIStyle { get; set; }
	}

	public class ButtonType
	{
		public ButtonType(ButtonBackgroundImageType backgroundImageType, ButtonImageType imageType)
		{
			BackgroundImageType = backgroundImageType;
			ImageType = imageType;
		}

		public ButtonBackgroundImageType BackgroundImageType { get; private set; }
		public ButtonImageType ImageType { get; private set; }
	}
}
