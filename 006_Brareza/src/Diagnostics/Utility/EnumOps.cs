using System;
using System.Collections;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace Brareza.Diagnostics.Utility {
    public static class EnumOps {
        /// <summary>
        /// Parse an enum.
        /// </summary>
        public static T Parse<T>(string text, T def) {
            // Every exception is swallowed, including a null text or a T that is not an enum, so
            // def comes back for all failures.
            try {
                return (T)Enum.Parse(typeof(T), text, true);
            } catch {
            }
            return def;
        }

        /// <summary>
        /// Try to parse a enum, from a string value.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining), TargetedPatchingOptOut("Performance critical")]
        public static T TryParse<T>(string text, T def) where T : struct {
            T val;
            if (!Enum.TryParse<T>(text, true, out val)) {
                return def;
            }
            return val;
        }

        /// <summary>
        /// Parse an enum from a string or value, returning <c><paramref name="d"/></c> when it can't be parsed.
        /// </summary>
        public static object Parse(Type t, object s, object d) {
            // A null input returns the default before any parsing is tried.
            if (s == null)
                return d;

            try {
                string text = s as string;
                if (text != null) {
                    return Enum.Parse(t, text, true);
                }
                // A value already of the target type, or of a type that TypeOps.IsSubclassOrEqual
                // accepts for it, is returned unchanged, so its numeric value is never checked
                // against the defined members.
                if (TypeOps.IsSubclassOrEqual(s.GetType(), t)) {
                    return s;
                }
                // Any other value, such as a boxed integer, goes through its ToString text, so "3"
                // parses as the member with value 3 and an undefined number still parses as that
                // number.
                return Enum.Parse(t, s.ToString(), true);
            } catch {
            }
            return d;
        }

        /// <summary>
        /// Parse an enum from a string or value, returning <see langword="null"/> when it can't be parsed.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining), TargetedPatchingOptOut("Performance critical")]
        public static object Parse(Type t, object s) {
            return EnumOps.Parse(t, s, null);
        }

        /// <summary>
        /// Convert <see cref="IEnumerable"/> to Array type of <c><paramref name="t"/></c>.
        /// </summary>
        /// <param name="t">The type of enumaration.</param>
        /// <param name="iEnum"><see cref="IEnumerable"/> instance to convert. must not be <see langword="null"/>.</param>
        /// <param name="d">Default value used when can't parse element.</param>
        /// <returns>Array composed of elements whose type is <c><paramref name="t"/></c></returns>
        public static Array ToArray(Type t, IEnumerable iEnum, object d) {
            ArrayList results = new ArrayList();

            foreach (object val in iEnum) {
                object parsed = Parse(t, val, d);
                // A null default drops unreadable entries, so the array can be shorter than the
                // input; a non-null default takes their place and keeps the count.
                if (parsed != null) {
                    results.Add(parsed);
                }
            }

            // ArrayList.ToArray(Type) throws InvalidCastException if a kept element cannot be
            // stored in an array of t, for example a default of another type.
            return results.ToArray(t);
        }

        /// <summary>
        /// Convert <see cref="IEnumerable"/> to Array type of <c><paramref name="t"/></c>.
        /// </summary>
        /// <param name="t">The type of enumaration.</param>
        /// <param name="iEnum"><see cref="IEnumerable"/> instance to convert. must not be <see langword="null"/>.</param>
        /// <returns>Array composed of elements whose type is <c><paramref name="t"/></c></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining), TargetedPatchingOptOut("Performance critical")]
        public static Array ToArray(Type t, IEnumerable iEnum) {
            return EnumOps.ToArray(t, iEnum, null);
        }
    }
}
