using System;
using System.Globalization;

namespace Brareza.Diagnostics.Utility
{
	/// <summary>
	/// String conversion helpers.
	/// </summary>
	public static class StringOps
	{
		/// <summary>
		/// Converts the given object to a string.  Example:  null becomes String.Empty.
		/// </summary>
		public static string ToString(object o)
		{
			if (o == null) return String.Empty;
			string s = o as string;
			if (s != null) return s;
			if (o is DBNull) return String.Empty;

			// The invariant culture keeps numbers stable across machine locales, so 1.5 is always
			// "1.5".
			return Convert.ToString(o, CultureInfo.InvariantCulture);
		}

  }

}
