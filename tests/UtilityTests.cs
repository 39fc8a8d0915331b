/*
 * Checks the date, string and conversion helpers against fixed expected values, many of them in
 * Taiwan's ROC calendar, where the year is the Gregorian year minus 1911. Some expected values are
 * computed from DateTime.Today, so those assertions hold on any day the tests run. Each test
 * stands alone and shares no state.
 */
using System;
using BRARARIO.Common;
using Xunit;

namespace BRARARIO.Common.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void TimeConvertsRocDatesWeekdaysAgesAndBuildsDateTables()
        {
            // 5 March 2024 is a Tuesday in ROC year 113 (2024 − 1911), and the next several
            // assertions depend on both facts.
            DateTime day = new DateTime(2024, 3, 5, 14, 30, 0);
            DateTime today = DateTime.Today;

            Assert.Equal("113年03月05日", day.ToTaiwanLongDateString());
            Assert.Equal("113/03/05 14:30:00", Time.ToDateTimeString(day, "YY/MM/DD HH:mm:ss"));
            Assert.Equal("113/12/25", Time.ToDateTime(113, 1225));
            Assert.Equal(day, "1130305143000".ToUniversalDateTime());
            Assert.Equal("星期二", Time.ToChtWeekName(day));
            Assert.Equal("星期二", new Time().ToChtDayOfWeek(day));
            Assert.Equal("W2", Time.GetWeekCode(day));
            // A birth date exactly five years ago today gives whole years and months with no day
            // part.
            Assert.Equal("5岁0个月", Time.Age(today.AddYears(-5)));
            // A birth on the 1st of this month last year adds today.Day − 1 days; for example, on
            // the 10th the result is "1岁0个月9天".
            Assert.Equal("1岁0个月" + (today.Day - 1) + "天", Time.Age(new DateTime(today.Year - 1, today.Month, 1)));
            // The Months and Days tables start at 1, so row 0 holds month 1, row 11 holds month 12
            // and row 30 holds day 31.
            Assert.Equal("1-12-31", Time.Months().Rows[0]["Month"] + "-" + Time.Months().Rows[11]["Month"] + "-" + Time.Days().Rows[30]["Day"]);
            Assert.Equal((today.Year - 1911).ToString(), Time.Years().Rows[0]["Year"]);
            // The Years table starts at the current ROC year and counts down one per row, so in
            // 2024 row 113 + 8 = 121 holds 113 − 121 = −8.
            Assert.Equal("-8", Time.Years().Rows[today.Year - 1911 + 8]["Year"]);
        }

        [Fact]
        public void DateHelpersHandleEarlyYearsBadTextAndTruncation()
        {
            // Years before ROC 1 count back with no year zero: 1912 − 1900 = 12.
            Assert.Equal("民国前12年01月01日", new DateTime(1900, 1, 1).ToTaiwanLongDateString());
            Assert.Equal("2024/03", Time.ToDateTimeString(new DateTime(2024, 3, 5), "YYYY/MM"));
            // A three-digit time gets a leading zero, so "830" reads as 08:30.
            Assert.Equal("08:30", Time.GetTimeString("830"));
            // Text too short to parse returns about the current time instead of throwing, so the
            // test only checks a one-minute window.
            Assert.InRange("11303".ToUniversalDateTime(), DateTime.Now.AddMinutes(-1), DateTime.Now);
            // Both cases fit flooring to two decimals: 1.239 becomes 1.23 and −1.234 becomes
            // −1.24.
            Assert.Equal(1.23, 1.239.ToChemoFormat());
            Assert.Equal(-1.24m, (-1.234m).ToChemoFormat());
        }

        [Fact]
        public void TimeReadsThreeAndTwoDigitRocYears()
        {
            // A three-digit year adds 1911 (113 becomes 2024), and so does a two-digit year (99
            // becomes 2010).
            Assert.Equal(new DateTime(2024, 3, 5), Time.ToDateTime("113/03/05"));
            Assert.Equal(new DateTime(2010, 3, 5), Time.ToDateTime("99/03/05"));
        }

        [Fact]
        public void StrHelperEncodesHashesStripsTagsAndSplitsByWidth()
        {
            Assert.Equal(@"YT4\", StrHelper.StrToBase64("a>?"));
            Assert.Equal("病歷 a>?", StrHelper.StrFromBase64(StrHelper.StrToBase64("病歷 a>?")));
            Assert.Equal("kAFQmDzST7DWlj99KOF/cg==", StrHelper.EnctryMD5("abc"));
            Assert.Equal("ungWv48Bz+pBQUDeXa4iI7ADYaOWF3qctBD/YfIAFa0=", StrHelper.StrToSHA256("abc"));
            Assert.Equal("ab<br/>", StrHelper.RemoveHTMLTag("<p class='x'>a<B>b</b></p>换行"));
            // The full-width comma stays on the chunk before it, so that chunk has three
            // characters while the others have two. The leftover single character forms the last
            // chunk.
            Assert.Equal(new[] { "病人", "姓名，", "王小", "明" }, StrHelper.GetSubArray("病人姓名，王小明", 2));
            Assert.Equal("O Neil", "O'Neil".ReplaceSpecChar());
        }

        [Fact]
        public void StrHelperKeepsShortStringsAndTheLastChunk()
        {
            // The result is the last two characters of the string, and a length longer than the
            // string returns the string whole.
            Assert.Equal("ef", StrHelper.LeftString("abcdef", 2));
            Assert.Equal("abc", StrHelper.LeftString("abc", 5));
            Assert.Equal(new[] { "a", "中" }, StrHelper.GetSubArray("a中", 1));
        }

        [Fact]
        public void StrHelperTreatsEmptyAndBadInputByItsRules()
        {
            Assert.Equal("", StrHelper.Obj2Str(DBNull.Value));
            Assert.True(StrHelper.IsNullOrEmpty(" "));
            Assert.Equal(0, StrHelper.TryParseByInt32("x"));
            Assert.False(StrHelper.CheckInt("12a"));
            // The result is the text before the first "03".
            Assert.Equal("2018", StrHelper.SubString("20180308", "03"));
            Assert.Equal("EmpCode=A01#Password=", StrHelper.StrFromBase64(StrHelper.StrToBase64("EmpCode=A01#Password=")));
        }

        [Fact]
        public void ConvertHelperConvertsTextAndFallsBackToDefaults()
        {
            Assert.Equal(12, ConvertHelper.ToInt32("12"));
            Assert.Equal(7, ConvertHelper.ToInt32("x", 7));
            Assert.Equal(0, ConvertHelper.ToInt32((object)null));
            Assert.Equal(1.5m, ConvertHelper.ToDecimal((object)1.5));
            Assert.Equal(new DateTime(2024, 3, 5), ConvertHelper.ToDateTime("2024/03/05"));
            Assert.Equal(TimeSpan.FromMinutes(90), ConvertHelper.ToTimeSpan("01:30:00"));
            Assert.True(ConvertHelper.ToBoolean(" TRUE "));
            Assert.Equal(DayOfWeek.Friday, ConvertHelper.ToEnum<DayOfWeek>("Friday"));
            Assert.Equal("d", ConvertHelper.ToString((object)null, "d"));
        }

        [Fact]
        public void ConvertHelperRejectsOverflowLooseTextAndUnknownNames()
        {
            // 256 does not fit in a byte, so the default 9 comes back. 2147483648 is int.MaxValue
            // + 1, and with no default given it falls back to 0.
            Assert.Equal(9, ConvertHelper.ToByte("256", 9));
            Assert.Equal(0, ConvertHelper.ToInt32("2147483648"));
            Assert.Equal('\0', ConvertHelper.ToChar("ab"));
            // The boolean conversion does not accept "1", and the enum name lookup is
            // case-sensitive, so "friday" falls back to Monday.
            Assert.False(ConvertHelper.ToBoolean("1", false));
            Assert.Equal(DayOfWeek.Monday, ConvertHelper.ToEnum("friday", DayOfWeek.Monday));
            // A number becomes the enum value even though DayOfWeek has no member 9.
            Assert.Equal((DayOfWeek)9, ConvertHelper.ToEnum<DayOfWeek>(9));
            // The default is used only for null; an empty string comes back unchanged.
            Assert.Equal("", ConvertHelper.ToString("", "d"));
        }

        [Fact]
        public void ConvertHelperKeepsABoxedTimestampAndGivesTheDefaultForNoEnumName()
        {
            DateTime stamp = new DateTime(2024, 3, 5, 14, 30, 0, 123, DateTimeKind.Utc);
            object read = stamp;

            // A boxed DateTime keeps its milliseconds and its Utc kind.
            Assert.Equal(stamp, ConvertHelper.ToDateTime(read));
            Assert.Equal(DateTimeKind.Utc, ConvertHelper.ToDateTime(read).Kind);
            // With a null name, the one-argument form returns default(DayOfWeek), which is Sunday.
            Assert.Equal(DayOfWeek.Sunday, ConvertHelper.ToEnum<DayOfWeek>((string)null));
            Assert.Equal(DayOfWeek.Monday, ConvertHelper.ToEnum((string)null, DayOfWeek.Monday));
        }
    }
}
