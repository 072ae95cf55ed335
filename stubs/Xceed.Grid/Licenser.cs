// Stands in for Xceed.Grid.Licenser (Xceed.Grid.dll): the licence key the installer sets before it
// creates its controls. The stand-in needs no licence; it keeps the key.
namespace Xceed.Grid
{
	public static class Licenser
	{
		public static string LicenseKey { get; set; }
	}
}
