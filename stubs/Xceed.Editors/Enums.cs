// Stands in for the enums of Xceed.Editors (Xceed.Editors.dll) that the installer's pages set.
namespace Xceed.Editors
{
	/// <summary>Border of a WinTextBox or WinComboBox; None draws none, the others a single line.</summary>
	public enum EnhancedBorderStyle
	{
		None,
		FixedSingle,
		Solid,
		Fixed3D
	}

	/// <summary>Background of a WinButton (kept; the button draws as a WinForms button).</summary>
	public enum ButtonBackgroundImageType
	{
		Flat,
		Combo,
		VectorialMedium
	}

	/// <summary>Glyph of a WinButton; drop-down glyphs give the button the text "▼".</summary>
	public enum ButtonImageType
	{
		None,
		ScrollDown,
		DoubleArrowDown,
		ComboBoxDropDown
	}

	public enum ColumnSortDirection
	{
		None,
		Ascending,
		Descending
	}
}
