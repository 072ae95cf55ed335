// Stands in for Xceed.UI.UIStyle (Xceed.UI.dll), the visual style of an Xceed editor; the WinForms
// controls of the stand-in draw themselves the WinForms way whatever the style.
namespace Xceed.UI
{
	public enum UIStyle
	{
		Default,
		WindowsClassic,
		WindowsXP
	}
}
