/*
 * Converts strings and boxed values to decimal and falls back to a default supplied by the caller
 * when parsing fails; all the string overloads lead to one TryParse call.
 */
using System.Runtime;
using System.Runtime.CompilerServices;
namespace Brareza.Diagnostics.Utility
{
	public static class DecimalOps
	{
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static decimal? Str2NullDecimal(string s, decimal? d)
		{
            decimal r;
            // Null or unparseable text gives back d unchanged, so a null default stays null.
            if (!decimal.TryParse(s, out r)) return d;
			return r;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static decimal Str2Decimal(string s, decimal d)
		{
			return Str2NullDecimal(s, d).Value;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static decimal Str2Decimal(string s)
		{
			return Str2Decimal(s, decimal.Zero);
		}

		public static decimal Obj2Decimal(object o, decimal d)
		{
			if(o == null) return d;
			try
			{
				// Only an exact boxed decimal, int or long is unboxed; a boxed short or double is
				// converted from its ToString text.
				if(o is decimal) return (decimal) o;
				if(o is int) return (int) o;
				if(o is long) return (long) o;
				return Str2Decimal(o.ToString(), d);
			} catch
			{
			}
			return d;
		}
	}
}
