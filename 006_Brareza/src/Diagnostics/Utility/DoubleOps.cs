/*
 * Parses text or boxed values to double and returns the given default for null, empty or
 * unparseable input; a boxed double is unboxed directly.
 */
namespace Brareza.Diagnostics.Utility
{
	public static class DoubleOps
	{
		public static double Parse(string t, double def)
		{
			if(string.IsNullOrEmpty(t)) return def;

            double v;
            if (!double.TryParse(t, out v)) return def;
		    return v;
		}

		public static double ToDouble(object o, double def)
		{
			if(o == null) return def;
			return (o is double) ? (double) o : Parse(o.ToString(), def);
		}
	}
}
