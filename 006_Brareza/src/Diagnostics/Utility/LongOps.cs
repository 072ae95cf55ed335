namespace Brareza.Diagnostics.Utility
{

    using System;
    using System.Globalization;
    using System.Runtime;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Conversion helpers for long values
    /// </summary>
    public static class LongOps
    {
        /// <summary>
        /// Determines if the string is a valid long (optimized both for readability and performance)
        /// </summary>
        /// <param name="s">The string value</param>
        /// <returns>T=Yes, F=No</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public static bool IsLong(string s)
        {
            // long.TryParse uses the current culture and integer style. Null, empty and
            // out-of-range text all return false.
            long dummy;
            return long.TryParse(s, out dummy);
        }


        /// <summary>
        /// Converts a value to a long using a specified default value if the conversion fails
        /// </summary>
        /// <param name="s">The string value</param>
        /// <param name="d">The default value</param>
        /// <returns>The long conversion of the string, or the default</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public static long Str2Long(string s, long d)
        {
            long num;
            // Any parse failure, including null, whitespace-only or overflowing text, yields d and
            // never throws.
            return long.TryParse(s, out num) ? num : d;
        }

        /// <summary>
        /// Converts a value to a long using a default value of 0 if the conversion fails.
        /// </summary>
        /// <param name="s">The string value</param>
        /// <returns>The long conversion of the string, or 0</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public static long Str2Long(string s)
        {
            // Zero doubles as the failure value, so "0" and "abc" both give 0. Use the
            // two-argument overload when they must differ.
            return Str2Long(s, 0);
        }

        /// <summary>
        /// Converts a value to a long using the specified default value if the conversion fails (an alias to Str2Long) 
        /// </summary>
        /// <param name="a">The value to convert</param>
        /// <param name="b">The default value to return</param>
        /// <returns>The converted value or the default on failure</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public static long Choose(string a, long b)
        {
            return Str2Long(a, b);
        }

        /// <summary>
        /// Returns the first value if it is greater than zero; otherwise returns the second value
        /// </summary>
        /// <param name="a">The first value</param>
        /// <param name="b">The second value</param>
        /// <returns>The positive value, or the second value if the first value is not positive</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public static long ChoosePositive(long a, long b)
        {
            // Zero counts as not positive, so ChoosePositive(0, 7) gives 7.
            return a > 0 ? a : b;
        }

        /// <summary>
        /// Returns the first value if it is less than zero; otherwise returns the second value
        /// </summary>
        /// <param name="a">The first value</param>
        /// <param name="b">The second value</param>
        /// <returns>The negative value, or the second value if the first value is not negative</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public static long ChooseNegative(long a, long b)
        {
            // Zero counts as not negative, so ChooseNegative(0, -3) gives -3, while
            // ChooseNegative(-2, -3) gives -2.
            return a >= 0 ? b : a;
        }


        /// <summary>
        /// Convert an object (eg DB field) to a long using a default value if the conversion fails
        /// </summary>
        /// <param name="o">The object</param>
        /// <param name="d">The default value</param>
        /// <returns>The long value or the default</returns>
        public static long Obj2Long(object o, long d)
        {
            // Null and DBNull both map to the default, so a missing database field never throws
            // here.
            if ((o == null) || (o is DBNull))
                return d;

            // Unboxing must name the exact boxed type, so long and int each need their own branch.
            if (o is long)
                return (long)(object)o;

            if (o is int)
                return (int)o;

            // The as cast yields null for non-strings, so only real strings enter this branch.
            // They parse in the current culture.
            var s = o as string;
            if (s is object)
            {
                long retval;
                return long.TryParse(s, out retval) ? retval : d;
            }

            if (o.GetType().IsEnum)
                return Convert.ToInt64(o);

            // Other types go through their ToString text. For example, 3.0m becomes "3.0", which
            // fails integer parsing and returns d.
            long result;
            return long.TryParse(o.ToString(), out result) ? result : d;
        }

        /// <summary>
        /// Converts any type given to a long.  Returns the default if it cannot be converted.
        /// </summary>
        public static long? Any2Long(object o, long? d)
        {
            // DBNull is not special-cased here. Its empty ToString text fails to parse further
            // down and so returns d.
            if (o == null)
                return d;

            Type t = o.GetType();

            // Exact type comparison, so boxed long and int values match here the same way the is
            // checks do in Obj2Long.
            if (t == typeof(long))
                return (long)(object)o;

            if (t == typeof(int))
                return (int)o;

            if (t == typeof(string))
            {
                long i;
                if (long.TryParse((string)o, out i))
                    return i;
                else
                    return d;
            }

            // Enums are unboxed by their underlying type. Only int, Int16 and Byte backings
            // convert; any other backing returns d.
            if (t.IsEnum)
            {
                Type enumType = Enum.GetUnderlyingType(t);

                if (enumType == typeof(int))
                    return (int)o;

                if (enumType == typeof(Int16))
                    return (Int16)o;

                if (enumType == typeof(Byte))
                    return (Byte)o;
                else
                    return d;

            }

            long result;
            // Integer style allows a leading sign and surrounding whitespace but no thousands
            // separators or decimals.
            return long.TryParse(o.ToString(), NumberStyles.Integer, CultureInfo.CurrentCulture, out result) ? result : d;
        }

    }
}
