// Stands in for Brareza.NS.Utilities.NsResponseOps, the NS platform's helpers for text put into
// logs and responses.
namespace Brareza.NS.Utilities
{
	public static class NsResponseOps
	{
		/// <summary>
		/// Cuts text longer than max characters down to max; with markCut, "..." is appended to
		/// show that text was cut. Null stays null.
		/// </summary>
		public static string SafeMax(string text, int max, bool markCut)
		{
			if (text == null || text.Length <= max)
				return text;
			return markCut ? text.Substring(0, max) + "..." : text.Substring(0, max);
		}
	}
}
