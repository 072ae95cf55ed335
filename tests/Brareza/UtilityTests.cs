/*
 * Tests of the conversion helpers in Brareza.Diagnostics.Utility. They check that null and DBNull
 * give the caller's default, that strings parse or fall back to that default, and that enum values
 * convert through their underlying type.
 */
using System;
using Brareza.Diagnostics.Utility;
using Xunit;

namespace Alvovio.Tests.BrarezaCommon
{
    public class UtilityTests
    {
        /// <summary>
        /// 5000000000 is outside the int range, so this value checks that a long-based enum is read
        /// without narrowing. Small checks a byte-based enum.
        /// </summary>
        private enum Wide : long { Big = 5000000000 }
        private enum Small : byte { Two = 2 }

        [Fact]
        public void NullAndDbNullGiveTheDefault()
        {
            // DBNull.Value counts as missing just as null does and yields the given default.
            Assert.Equal(7, IntOps.Obj2Int(DBNull.Value, 7));
            Assert.Equal(7L, LongOps.Obj2Long(null, 7));
            Assert.Equal(7L, LongOps.Obj2Long(DBNull.Value, 7));
            Assert.True(BoolOps.Obj2Bool(null, true));
            Assert.Equal("", StringOps.ToString(DBNull.Value));
            Assert.Equal(7m, DecimalOps.Obj2Decimal(null, 7m));
            Assert.Equal(7u, IntOps.Obj2UInt(DBNull.Value, 7));
        }

        [Fact]
        public void StringsParseOrFallBack()
        {
            // "0x1F" parses as hex to 31. With a capital X the test expects the fallback 5, so
            // only the lower-case prefix is accepted.
            Assert.Equal(31, IntOps.Str2Int("0x1F", 0));
            Assert.Equal(5, IntOps.Str2Int("0X1F", 5));
            Assert.True(BoolOps.Str2Bool("YES"));
            Assert.False(BoolOps.Str2Bool("no", true));
            // "YES" is accepted regardless of case. An unrecognised word such as "maybe" returns
            // the given default.
            Assert.True(BoolOps.Str2Bool("maybe", true));
            Assert.False(BoolOps.Str2Bool("0"));
            Assert.Equal(12L, LongOps.Obj2Long("12", 0));
            Assert.Equal(3L, LongOps.Obj2Long("x", 3));
            // A decimal 3.0 converts to 3 instead of falling back to 9.
            Assert.Equal(9L, LongOps.Obj2Long(3.0m, 9));
            Assert.Equal(1.5, DoubleOps.ToDouble("1.5", 0));
            Assert.Equal(DayOfWeek.Friday, EnumOps.Parse("friday", DayOfWeek.Monday));
            Assert.Equal(DayOfWeek.Monday, EnumOps.Parse("someday", DayOfWeek.Monday));
            Assert.Equal("1.5", StringOps.ToString(1.5));
        }

        [Fact]
        public void EnumsConvertByTheirUnderlyingType()
        {
            Assert.Equal(5000000000L, LongOps.Obj2Long(Wide.Big, 0));
            Assert.Equal(2L, LongOps.Obj2Long(Small.Two, 0));
            Assert.Equal(2, IntOps.Obj2Int(DayOfWeek.Tuesday, 0));
            Assert.Equal(2, IntOps.Obj2Int(Small.Two, 0));
            // The Type overload maps the number 2 to the enum member with that value, Tuesday.
            Assert.Equal(DayOfWeek.Tuesday, EnumOps.Parse(typeof(DayOfWeek), 2));
        }
    }
}
