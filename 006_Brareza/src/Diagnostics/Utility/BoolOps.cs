/*
 * Converts strings and boxed values to bool with a caller-supplied default. Text is checked in
 * order: empty gives the default, a leading digit is read as an integer, then true/yes and
 * false/no are matched case-insensitively. Anything else gives the default.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace Brareza.Diagnostics.Utility
{
    public static class BoolOps
    {
        public static bool Str2Bool(string s, bool d)
        {
            if (String.IsNullOrEmpty(s)) return d;
            // A leading digit hands off to IntOps.Str2Int with d turned into 1 or 0 as its
            // fallback; any nonzero result is true, so "0" gives false and "12" gives true.
            if (Char.IsDigit(s[0])) return IntOps.Str2Int(s, d ? 1 : 0) != 0;
            if (String.Compare(s, Boolean.TrueString, StringComparison.CurrentCultureIgnoreCase) == 0
                || String.Compare(s, "yes", StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                return true;
            } 
            else if (String.Compare(s, Boolean.FalseString, StringComparison.CurrentCultureIgnoreCase) == 0
                || String.Compare(s, "no", StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                return false;
            }
            else
            {
                // Unrecognized text, such as "maybe" or " true" with a leading space, returns d.
                return d;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public static bool Str2Bool(string s)
        {
            return Str2Bool(s, false);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public static bool ChooseBool(string a, bool b)
        {
            return Str2Bool(a, b);
        }

        public static bool Obj2Bool(object a, bool d)
        {
            if (a == null) return d;
            if (a is bool) return (bool) a;
            // Only a boxed int is tested numerically; long, byte and other types go through
            // StringOps.ToString and the string rules.
            if (a is int) return ((int) a) != 0;
            else
            {
                return Str2Bool(StringOps.ToString(a), d);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public static bool Obj2Bool(object o)
        {
            return Obj2Bool(o, false);
        }
    }
}
