/*
 * Date and time helpers built around ROC (Minguo) years, taken as the Gregorian year minus 1911.
 * They cover Chinese weekday names and numerals, text-to-date conversions, and DataTables of
 * years, months and days. Every method except ToChtDayOfWeek is static, and none keeps state.
 * ToChtDateTime builds its numerals with ToChtNumber, MergeDateTime formats its time with
 * GetTimeString, and ToDateTime(string) gets the current year from ToDateTimeString. Parsing goes
 * through Convert.ToDateTime and DateTime.Parse, so it follows the current culture.
 */
using System;
using System.Data;

namespace BRARARIO.Common
{
    /// <summary>
    /// 日期時間共用類別物件。
    /// </summary>
    public class Time
    {
        public static DateTime MaxDateTime
        {
            get
            {
                return new DateTime(2999, 12, 31);
            }
        }

        public static DateTime MinDateTime
        {
            // Both bounds are built fresh on each read and carry midnight as their time.
            get { return new DateTime(1753, 1, 1); }
        }

        /// <summary>
        /// 轉換為中文星期。
        /// </summary>
        public string ToChtDayOfWeek(object CurrentDate)
        {
            string Week = "星期";
            string WeekDays = "日一二三四五六";
            // DayOfWeek counts Sunday as 0, which matches 日 at index 0 of WeekDays.
            return Week + WeekDays.Substring((int)Convert.ToDateTime(CurrentDate).DayOfWeek, 1);
        }

        /// <summary>
        /// 傳入值(yyyy/MM/dd) 轉換為中文星期。
        /// </summary>
        public static string ToChtWeekName(object CurrentDate)
        {
            DateTime date = Convert.ToDateTime(CurrentDate);

            switch (date.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    return "星期日";
                case DayOfWeek.Monday:
                    return "星期一";
                case DayOfWeek.Tuesday:
                    return "星期二";
                case DayOfWeek.Wednesday:
                    return "星期三";
                case DayOfWeek.Thursday:
                    return "星期四";
                case DayOfWeek.Friday:
                    return "星期五";
                case DayOfWeek.Saturday:
                    return "星期六";
                default:
                    return string.Empty;
            }
        }
        public static string GetWeekCode(DateTime CurrentDate)
        {
            // Monday is W1 and Sunday is W7, unlike DayOfWeek where Sunday is 0; matching on
            // strings works because ToString gives the enum member's name.
            switch (CurrentDate.DayOfWeek.ToString())
            {
                case "Monday":
                    return "W1";
                case "Tuesday":
                    return "W2";
                case "Wednesday":
                    return "W3";
                case "Thursday":
                    return "W4";
                case "Friday":
                    return "W5";
                case "Saturday":
                    return "W6";
                case "Sunday":
                    return "W7";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// 轉換為時間型態字串。
        /// </summary>
        public static string GetTimeString(string TimeString)
        {
            // "930" becomes "0930" and then "09:30", and "5" gives "00:05"; characters past the
            // fourth are dropped, so "12345" gives "12:34".
            string strTime = TimeString.PadLeft(4, '0');
            strTime = strTime.Substring(0, 2) + ":" + strTime.Substring(2, 2);
            return strTime;
        }

        public static string ToDateTime(object YY, object MMDD)
        {
            // 轉換民國日期
            string cYY = YY.ToString();
            // MMDD packs month and day into one number: 308 gives month "03" and day "08". YY is
            // used as given.
            string cMM = Convert.ToString(Convert.ToInt16(MMDD) / 100).PadLeft(2, Convert.ToChar("0"));
            string cDD = Convert.ToString(Convert.ToInt16(MMDD) % 100).PadLeft(2, Convert.ToChar("0"));
            string iDate = cYY + "/" + cMM + "/" + cDD;

            return iDate;
        }
        /// <summary>
        /// 進行時區轉換[字串型態]
        /// </summary>
        /// <param name="Value">時間</param>
        /// <param name="Format">格式字串</param>
        /// <returns>返回時區轉換後的日期時間型態字串(YY:兩位民國年,YYYY:四位國際年)</returns>
        /// <example>
        ///     >>ToDateTime(System.DateTime.Now,"YY/MM/DD HH:mm:ss")
        /// </example>
        public static string ToDateTimeString(DateTime Value, string Format)
        {
            string iFormat = Format;
            // YY is the ROC year, so 2024 gives 113, which has three digits.
            int YY = Value.Year - 1911;

            // YYYY must be replaced before YY, or "YYYY" would become two ROC years. For example,
            // 2024-03-08 14:05:09 with "YY/MM/DD HH:mm:ss" gives "113/03/08 14:05:09".
            iFormat = iFormat.Replace("YYYY", Value.Year.ToString());
            iFormat = iFormat.Replace("YY", YY.ToString());
            // Replace is case-sensitive, so "MM" (month) and "mm" (minute) are kept apart.
            iFormat = iFormat.Replace("MM", Value.ToString("MM"));
            iFormat = iFormat.Replace("DD", Value.ToString("dd"));
            iFormat = iFormat.Replace("HH", Value.ToString("HH"));
            iFormat = iFormat.Replace("mm", Value.ToString("mm"));
            iFormat = iFormat.Replace("ss", Value.ToString("ss"));

            return iFormat;
        }
        public static DateTime ToFormatTime(DateTime Time, string Format)
        {
            // Only the parts that Format prints are kept and the rest are zero-filled: Format
            // "yyyy/MM/dd HH" applied to 14:35 gives 14:00:00 on the same date.
            string iTime = Time.ToString(Format);

            iTime = iTime.Replace('/', ',');
            iTime = iTime.Replace(':', ',');
            iTime = iTime.Replace('-', ',');
            iTime = iTime.Replace(' ', ',');

            string[] iFields = iTime.Split(',');
            // The six slots are year, month, day, hour, minute and second. Empty fields from
            // adjacent separators keep the default, and more than six fields throw
            // IndexOutOfRangeException.
            string[] iArray = { "0000", "00", "00", "00", "00", "00" };

            for (int i = 0; i < iFields.Length; i++)
            {
                if (iFields[i] != string.Empty)
                    iArray[i] = iFields[i];
            }

            string iDate = iArray[0] + "/" + iArray[1] + "/" + iArray[2] + " " + iArray[3] + ":" + iArray[4] + ":" + iArray[5];

            return Convert.ToDateTime(iDate);
        }

        public static DateTime ToDateTime(string IDateTime)
        {
            DateTime iDate = Convert.ToDateTime(IDateTime);

            string CurrentYear = ToDateTimeString(System.DateTime.Today, "YYYY");
            // A year other than the current one that is not in the future is a ROC year: a
            // three-digit one such as 113 is read as the year itself and has 1911 added, a
            // two-digit one such as 99 is read as 1999 and has 11 added.
            if (iDate.Year.ToString() != CurrentYear)
            {
                if (iDate.Year <= System.DateTime.Today.Year)
                    iDate = iDate.AddYears(iDate.Year < 1000 ? 1911 : 11);
            }

            return iDate;
        }

        /// <summary>
        /// 日期Table(AD - 1911)
        /// </summary>
        /// <returns></returns>
        public static System.Data.DataTable Years()
        {
            DataTable dt = new DataTable();

            // Columns.Add with only a name makes a String column, so all three tables hold their
            // numbers as text.
            dt.Columns.Add("Year");
            int iLastYear = System.DateTime.Now.Year - 1911;
            // Rows run from the current ROC year down to -8: in 2024 that is 113 to -8, which is
            // 122 rows.
            for (int i = iLastYear; i > -9; i--)
            {
                DataRow r = dt.NewRow();
                r["Year"] = i.ToString();
                dt.Rows.Add(r);
            }
            return dt;
        }
        /// <summary>
        /// 月份Table(1 - 12)
        /// </summary>
        /// <returns></returns>
        public static System.Data.DataTable Months()
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("Month");
            for (int i = 1; i <= 12; i++)
            {
                DataRow r = dt.NewRow();
                r["Month"] = i.ToString();
                dt.Rows.Add(r);
            }
            return dt;
        }

        /// <summary>
        /// 日期Table(1 - 31)
        /// </summary>
        /// <returns></returns>
        public static System.Data.DataTable Days()
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("Day");
            for (int i = 1; i <= 31; i++)
            {
                DataRow r = dt.NewRow();
                r["Day"] = i.ToString();
                dt.Rows.Add(r);
            }
            return dt;
        }

        /// <summary>
        /// 依據輸入日期計算年齡
        /// </summary>
        public static string Age(DateTime Birthday)
        {
            int year = System.DateTime.Now.Year - Birthday.Year;
            int month = System.DateTime.Now.Month - Birthday.Month;
            int day = System.DateTime.Now.Day - Birthday.Day;

            // Days are borrowed from the month before the current one, then months from the year.
            // With today 2024-03-05 and birthday 2022-04-20, the raw values are year 2, month -1
            // and day -15. February 2024 has 29 days, so this gives day 14, month 10 and year 1,
            // and the result is "1岁10个月14天".
            if (day < 0)
            {
                month--;
                DateTime PrevMonth = System.DateTime.Now.AddMonths(-1);
                day += DateTime.DaysInMonth(PrevMonth.Year, PrevMonth.Month);
            }

            if (month < 0)
            {
                year--;
                month += 12;
            }

            // Ages under three years include days; from three years on, only years and months are
            // shown.
            if (year < 3)
            {
                string Age = string.Format("{0}岁{1}个月{2}天", year.ToString(), month.ToString(), day.ToString());
                return Age;
            }
            else
            {
                string Age = string.Format("{0}岁{1}个月", year.ToString(), month.ToString());
                return Age;
            }
        }


        public static string GetPreYearMonth(DateTime Today)
        {
            // 2024-01-15 gives "202312"; AddMonths handles the change of year.
            return Today.AddMonths(-1).ToString("yyyyMM");
        }

        public static int GetMonths(DateTime SourceDate)
        {
            int Year = System.DateTime.Today.Year - SourceDate.Year;
            int Month = System.DateTime.Today.Month - SourceDate.Month;
            // Counts calendar months and ignores days: today 2024-03-01 against 2023-12-31 gives
            // 1*12 - 9 = 3, and a later date gives a negative count.
            return Year * 12 + Month;
        }

        public static string ToChtNumber(int Num)
        {
            string[] iNum = { "零", "壹", "贰", "参", "肆", "伍", "陆", "柒", "捌", "玖" };
            string[] iUnit = { " ", "拾", "佰", "仟", "万", "拾", "佰", "仟", "亿", "拾", "佰", "仟", "兆" };
            string ChtNum = string.Empty;

            // Digits are read left to right, and iLen - i - 1 is each digit's place, which selects
            // its unit. A negative Num yields '-' as a digit, so int.Parse throws FormatException;
            // 0 gives "".
            int iLen = Num.ToString().Length;
            char[] Arr = Num.ToString().ToCharArray();
            for (int i = 0; i < iLen; i++)
            {
                int num = int.Parse(Arr[i].ToString());
                if (num != 0)
                {
                    // The units place uses iUnit[0], which is a space, so 15 gives "壹拾伍 " with a
                    // trailing space.
                    ChtNum += iNum[num] + iUnit[iLen - i - 1];
                }
                else
                {
                    // A zero adds 零 once per run of zeros and never at the start of the result.
                    if (ChtNum.Length > 0 && ChtNum.Substring(ChtNum.Length - 1, 1) != "零")
                    {
                        ChtNum += iNum[num];
                    }
                }
                // The 万 and 亿 markers are added after the digit in place 4 or 8 even when that
                // digit is zero, and the Replace calls below fold the doubled markers. For
                // example, 10000 builds "壹万万零" and ends as "壹万".
                if (iLen - 1 - i == 4)
                {
                    ChtNum += "万";
                }
                if (iLen - 1 - i == 8)
                {
                    ChtNum += "亿";
                }
            }

            ChtNum = ChtNum.Replace("万万", "万");
            ChtNum = ChtNum.Replace("亿亿", "亿");

            ChtNum = ChtNum.Replace("拾零", "拾"); //10
            ChtNum = ChtNum.Replace("零万", "万"); //10000
            ChtNum = ChtNum.Replace("亿万", "亿"); //100000000

            // For example, 100 builds "壹佰零" and ends as "壹佰".
            if (ChtNum.Length > 0 && ChtNum.Substring(ChtNum.Length - 1, 1) == "零")
            {
                ChtNum = ChtNum.Substring(0, ChtNum.Length - 1);
            }
            return ChtNum;
        }

        /// <summary>
        /// 找民國日期
        /// </summary>
        /// <param name="ChgDate"></param>
        /// <returns></returns>
        public static string ToChtDateTime(string ChgDate)
        {
            string[] iUnit = { "年", "月", "日", "时", "分", "秒" };
            // Expects text such as "2024/03/08 14:05:09", split into at most six parts matched to
            // iUnit; more parts throw IndexOutOfRangeException.
            string[] iArr = ChgDate.Split(new char[] { '/', ' ', ':' });
            string ChtDate = "民国 ";
            int j = 0;

            // The year becomes an ROC year: 2024 gives 113.
            iArr[0] = (Convert.ToInt32(iArr[0]) - 1911).ToString();

            // A year before 1911 has one more subtracted and its sign replaced by a space: 1900
            // gives -11, then -12, then " 12", shown after 民国前.
            if (Convert.ToInt32(iArr[0]) < 0)
            {
                iArr[0] = (Convert.ToInt32(iArr[0]) - 1).ToString();
                iArr[0] = iArr[0].Replace('-', ' ');
                ChtDate = "民国前 ";
            }
            else if (Convert.ToInt32(iArr[0]) == 0)
            {
                // Year 1911 writes 元 年 directly, and the loop then starts at the month.
                iArr[0] = "0";
                ChtDate = "民国 元 年";
                j = 1;
            }


            int i_Len = iArr.Length;
            for (int i = j; i < i_Len; i++)
            {
                // Only the exact text "00" becomes 零; other parts go through ToChtNumber, so "08"
                // gives "捌 " with the units space.
                if (iArr[i] == "00")
                {
                    iArr[i] = "零";
                    ChtDate += iArr[i] + iUnit[i] + " ";
                }
                else
                {
                    iArr[i] = ToChtNumber(Convert.ToInt32(iArr[i]));
                    ChtDate += iArr[i] + iUnit[i] + " ";
                }
            }


            return ChtDate;
        }

        public static DateTime MergeDateTime(DateTime Date, object Time)
        {
            string iDate = Date.ToShortDateString();
            // Time is a number such as 930, which GetTimeString turns into "09:30" before it is
            // parsed together with the date text in the current culture.
            string iTime = GetTimeString(Time.ToString());
            string iText = string.Format("{0} {1}", iDate, iTime);

            return Convert.ToDateTime(iText);
        }

        public static DateTime ToDateMinTime(object Date)
        {
            DateTime iDate = Convert.ToDateTime(Date);
            return Convert.ToDateTime(string.Format("{0} 00:00:00", iDate.ToShortDateString()));
        }

        public static DateTime ToDateMaxTime(object Date)
        {
            DateTime iDate = Convert.ToDateTime(Date);
            // The time is 23:59:59 with no fraction, so instants later in that same second fall
            // after it.
            return Convert.ToDateTime(string.Format("{0} 23:59:59", iDate.ToShortDateString()));
        }

        public static int ConvertToTimeStamp(DateTime value)
        {
            // "1/1/1970" reads as 1 January under both month-first and day-first cultures. The
            // value's Kind is not used, so no time-zone conversion happens.
            TimeSpan span = new TimeSpan(DateTime.Parse("1/1/1970").Ticks);
            DateTime time = value.Subtract(span);
            // Ticks are 100 ns each, so dividing by 10,000,000 gives whole seconds, truncated.
            // After 2038-01-19 03:14:07 the count exceeds the int range and the cast wraps in an
            // unchecked context.
            return (int)(time.Ticks / 10000000L);
        }

    }
}
