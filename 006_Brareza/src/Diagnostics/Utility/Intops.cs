/*
 * Converts strings and boxed objects to int, uint and short, and turns ints back into text,
 * returning a caller-supplied default on null, DBNull or unparseable input. Strings that start
 * with a lowercase "0x" are read as hex by the string and uint parsers. Obj2Int sends enums
 * through Any2Int, which reads their underlying type, and Obj2Short narrows the result of Obj2Int.
 */
using System;
using System.Globalization;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace Brareza.Diagnostics.Utility
{
	public static class IntOps
	{
		// hex str 0xfff or 4095 dec str

		#region Str2

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static int Str2Int(string s, int d)
		{
			// Value cannot throw here, because a failed parse returns the non-null d.
			return Str2NullInt(s, d).Value;
		}

		public static int? Str2NullInt(string s, int? d)
		{
			try
			{
				if(string.IsNullOrEmpty(s)) return d;
				// The prefix check is case-sensitive, so "0xff" gives 255, while "0X1F" skips hex,
				// fails decimal parsing and returns d.
				if(s.StartsWith("0x"))
				{
					int r;
					return int.TryParse(s.Substring(2), NumberStyles.HexNumber, null, out r) ? r : d ;
				}
				{
					int r;
					return int.TryParse(s, out r) ? r : d;
				}
			}
			catch
			{
			}
			return d;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static int Str2Int(string s)
		{
			return Str2Int(s, 0);
		}

		#endregion Str2

		#region Int2

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static string Int2Str(int i, int d)
		{
			// The default maps to empty text: Int2Str(0, 0) gives "" and Int2Str(5, 0) gives "5".
			return i == d ? string.Empty : i.ToString();
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static string Int2StrNeg(int i)
		{
			return i < 0 ? string.Empty : i.ToString();
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static string Int2StrPos(int i, int d)
		{
			// Zero and negative values print the default instead, so Int2StrPos(-3, 1) gives "1".
			return i > 0 ? i.ToString() : d.ToString();
		}

		#endregion Int2

		#region UInt

		private static uint Str2UInt(string s, uint d)
		{
			try
			{
				if(s == null) return d;
				// uint.Parse throws on bad or out-of-range text, and the catch turns that into d.
				return s.StartsWith("0x") ? uint.Parse(s.Substring(2), NumberStyles.HexNumber) : uint.Parse(s);
			}
			catch
			{
				return d;
			}
		}

		#endregion UInt

	    #region Obj2

	    public static int Obj2Int(object v, int d)
	    {
	        if (v == null || v is DBNull) return d;
			if(v is int) return (int)v;
	        var s = v as string;
	        if (s != null)
	        {
                int i;
                // A string is parsed only as decimal here, unlike in Str2NullInt, so "0x1F" yields
                // d.
                return int.TryParse(s, out i) ? i : d;
            }
            // Must come after the string test; enums are converted by their underlying type.
            if (v.GetType().IsEnum) //enum
            {
                // Any2Int returns the non-null d for any enum whose underlying type is not int,
                // short or byte, so Value is safe.
                return Any2Int(v, d).Value;
            }
            {
                int i;
                return int.TryParse(v.ToString(), out i) ? i : d;
            }
        }

        public static int? Any2Int(object o, int? d)
        {
            if (o == null) return d;
			var t = o.GetType();
			if (t == typeof (int)) return (int)o;
			if (t == typeof (long)) return (int)(long)o;

			if (t == typeof (string))
			{
                int i;
				if (!int.TryParse((string)o, out i)) return d;
				return i;
            }
            if (t.IsEnum)
            {
                var ut = Enum.GetUnderlyingType(t);
                // A boxed enum can be unboxed as its underlying type, which is why each branch
                // casts o directly.
                if (ut == typeof (int)) return (int) o;
                if (ut == typeof (short)) return (int) (short) o;
                if (ut == typeof (byte)) return (int) (byte) o;
                return d;
            }

			{
                int i;
                if (!int.TryParse(o.ToString(), out i)) return d;
                return i;
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static int Obj2Int(object o)
		{
			return Obj2Int(o, 0);
		}

		[CLSCompliant(false)]
		public static uint Obj2UInt(object o, uint d)
		{
			if(o != null && !(o is DBNull))
				try
				{
					if(o is uint) return (uint) o;
					if(o is int) return (uint) (int) o;
					string s = o as string;
					// Other types go through Convert.ToUInt32, and any overflow or format
					// exception it throws lands in the catch, which returns d.
					return s != null ? Str2UInt(s, d) : Convert.ToUInt32(o);
				}
				catch
				{
				}
			return d;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[CLSCompliant(false)]
		[TargetedPatchingOptOut("Performance critical")]
		public static uint Obj2UInt(object o)
		{
			return Obj2UInt(o, 0);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static short Obj2Short(object o, short d)
		{
			return (short) Obj2Int(o, d);
		}

		public static short Obj2Short(object o)
		{
			return Obj2Short(o, 0);
		}

		#endregion Obj2
	}
}
