/*
 * Tests the DalvaRix.Data helpers: Comb GUIDs whose last bytes carry the date and time, the
 * Converter methods in their throwing and Try forms, and EnumUtility reading enum members into a
 * DataTable. The drawing enums WatermarkPosition and ThumbnailMode serve as sample enums; the
 * first has Chinese descriptions, and the second shows its member names as text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using DalvaRix.Data;
using DalvaRix.Drawing;
using Xunit;

namespace DalvaRix.Tests
{
    public class CombTests
    {
        [Fact]
        public void NewComb_EndsWithTheDayAndTimeInOrder()
        {
            Guid first = Comb.NewComb();
            Thread.Sleep(20);
            Guid second = Comb.NewComb();

            byte[] a = first.ToByteArray(), b = second.ToByteArray();
            // Bytes 10 and 11 must hold the day count since 1 January 1900, high byte first. Only
            // the low 16 bits fit in two bytes, hence the mask.
            int days = (DateTime.Now.Date - new DateTime(1900, 1, 1)).Days;
            Assert.Equal(days & 0xFFFF, (b[10] << 8) | b[11]);
            // The hex text of bytes 10 to 15 must sort higher for the comb made 20 ms later, so
            // these bytes order combs by creation time.
            Assert.True(Comparer<string>.Default.Compare(BitConverter.ToString(a, 10), BitConverter.ToString(b, 10)) < 0);
            Assert.NotEqual(first, second);
        }
    }

    public class ConverterTests
    {
        [Fact]
        public void ToForms_ConvertOrThrow()
        {
            Assert.Equal(new DateTime(2020, 5, 6), Converter.ToDateTime("2020-05-06"));
            Assert.Equal(new DateTime(2020, 5, 6), Converter.ToDateTime((object)new DateTime(2020, 5, 6)));
            Assert.Equal(12.5m, Converter.ToDecimal("12.5"));
            Assert.Equal(3m, Converter.ToDecimal((object)3));
            Assert.Equal(1.5f, Converter.ToFloat("1.5"));
            Assert.Equal(42, Converter.ToInt32("42"));
            // A boxed long converts to int as well.
            Assert.Equal(42, Converter.ToInt32((object)42L));
            Assert.Equal(new[] { 1, 2 }, Converter.ToArray(new List<int> { 1, 2 }));
            Assert.Equal(string.Empty, Converter.ToString(DBNull.Value));
            Assert.Equal("7", Converter.ToString(7));

            Assert.Throws<ArgumentNullException>(() => Converter.ToDateTime(""));
            Assert.Throws<ArgumentNullException>(() => Converter.ToDecimal((object)DBNull.Value));
            // Text that won't parse gives InvalidCastException, whereas empty text or DBNull gives
            // ArgumentNullException.
            Assert.Throws<InvalidCastException>(() => Converter.ToDecimal("abc"));
            Assert.Throws<InvalidCastException>(() => Converter.ToFloat("abc"));
            // 4.5 is refused rather than rounded.
            Assert.Throws<InvalidCastException>(() => Converter.ToInt32("4.5"));
            Assert.Throws<InvalidCastException>(() => Converter.ToInt32((object)"x"));
            Assert.Throws<ArgumentNullException>(() => Converter.ToArray<int>(null));
        }

        [Fact]
        public void ToBoolean_TreatsEmptyZeroAndFalseAsFalse()
        {
            Assert.False(Converter.ToBoolean((string)null));
            // Null, "0" with surrounding spaces and "false" in any case all count as false, and
            // other text such as "yes" counts as true.
            Assert.False(Converter.ToBoolean(" 0 "));
            Assert.False(Converter.ToBoolean("FALSE"));
            Assert.True(Converter.ToBoolean("yes"));
            Assert.False(Converter.ToBoolean((object)DBNull.Value));
            Assert.True(Converter.ToBoolean((object)1));
        }

        [Fact]
        public void TryToForms_ReturnFalseAndTheirFallback()
        {
            DateTime date; decimal number; float real; int whole;
            Assert.True(Converter.TryToDateTime("2020-05-06", out date));
            Assert.False(Converter.TryToDateTime("no date", out date));
            // Each Try method reports failure with its own fallback in the out value:
            // DateTime.MinValue for dates, -1 for decimal and int.MinValue for int.
            Assert.Equal(DateTime.MinValue, date);
            Assert.False(Converter.TryToDateTime((object)"no date", out date));
            Assert.True(Converter.TryToDecimal("2.5", out number));
            Assert.False(Converter.TryToDecimal("", out number));
            Assert.Equal(-1m, number);
            Assert.False(Converter.TryToFloat("x", out real));
            Assert.True(Converter.TryToInt32("9", out whole));
            Assert.Equal(9, whole);
            Assert.False(Converter.TryToInt32("x", out whole));
            Assert.False(Converter.TryToInt32((string)null, out whole));
            Assert.Equal(int.MinValue, whole);
            // A boxed double of 9.0 is accepted as a whole number.
            Assert.True(Converter.TryToInt32((object)9.0, out whole));
            Assert.False(Converter.TryToInt32((object)"x", out whole));
        }
    }

    public class EnumUtilityTests
    {
        [Fact]
        public void GetEnumList_And_GetEnumDescription()
        {
            DataTable list = EnumUtility.GetEnumList(typeof(WatermarkPosition));
            // WatermarkPosition's six members each give one row, with Text taken from the member's
            // description.
            Assert.Equal(6, list.Rows.Count);
            Assert.Equal("右上角", list.Rows[1]["Text"]);
            Assert.Equal("1", list.Rows[1]["Value"]);
            // Value holds the member's number as a string, matching ToString("d").
            Assert.Equal(WatermarkPosition.Center.ToString("d"), list.Select("Text = '中间'").Single()["Value"]);

            Assert.Equal("左下角", EnumUtility.GetEnumDescription(WatermarkPosition.BottomLeft));
            Assert.Equal("Intercept", EnumUtility.GetEnumDescription(ThumbnailMode.Intercept, typeof(ThumbnailMode)));
            // For ThumbnailMode, the Text column holds the member name itself.
            Assert.Equal("SpecifiedWidth", EnumUtility.GetEnumList(typeof(ThumbnailMode)).Rows[0]["Text"]);
            // A type that is not an enum is refused with InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => EnumUtility.GetEnumList(typeof(string)));
        }
    }
}
