/*
 * Converts Gregorian dates to and from Republic of China calendar strings, and truncates dose
 * values to two decimals. Formatting goes through a zh-TW culture whose calendar is replaced by
 * TaiwanCalendar. Parsing reads fixed-position digits, adds 1911 to a three-digit year, and
 * returns the current time on any exception. The methods share no state.
 */
using System;

namespace BRARARIO.Common
{
    public static class GenericExtensions
    {
        public static string ToTaiwanLongDateString(this DateTime datetime)
        {
            // With TaiwanCalendar, "yyy" is the ROC year padded to three digits, so 2024-03-05
            // gives "113年03月05日".
            return ToTaiwanString(datetime, "yyy年MM月dd日");
        }

        public static string ToTaiwanString(this DateTime datetime, string format)
        {

            // A fresh culture per call is writable, so its calendar can be swapped without
            // touching the shared zh-TW instance.
            System.Globalization.CultureInfo tw = new System.Globalization.CultureInfo("zh-TW");
            System.Globalization.TaiwanCalendar taiwanCalendar = new System.Globalization.TaiwanCalendar();

            // Without this, the culture keeps its default Gregorian calendar and the year prints
            // as 2024 instead of 113.
            tw.DateTimeFormat.Calendar = taiwanCalendar;

            string strDate;
            if (datetime.Year < 1912) //處理民國年推算問題
            {
                // TaiwanCalendar rejects dates before 1912, so mirror the year past 1912 and add
                // the prefix. For example, 1900 gives yearsBefore1912 = 12, adds 23 years to reach
                // 1923 (ROC 12), and prints as 民国前12.
                int yearsBefore1912 = 1912 - datetime.Year;
                datetime = datetime.AddYears(yearsBefore1912 * 2 - 1);
                strDate = datetime.ToString(format, tw);
                strDate = "民国前" + strDate;
            }
            else
            {
                strDate = datetime.ToString(format, tw);
            }
            return strDate;
        }

        public static string ToUniversalDateTimeString(this string datetime)
        {
            try
            {
                // Expects "yyyMMddHHmmss". For example, "1130305142030" parses to 2024-03-05
                // 14:20:30, and characters past the thirteenth are ignored.
                int year = System.Convert.ToInt32(datetime.Substring(0, 3)) + 1911;
                int month = System.Convert.ToInt32(datetime.Substring(3, 2));
                int day = System.Convert.ToInt32(datetime.Substring(5, 2));
                int hour = System.Convert.ToInt32(datetime.Substring(7, 2));
                int min = System.Convert.ToInt32(datetime.Substring(9, 2));
                int sec = System.Convert.ToInt32(datetime.Substring(11, 2));
                // The result is formatted with the current thread culture, not the ROC calendar.
                return (new DateTime(year, month, day, hour, min, sec)).ToString();
            }
            catch
            {
                // Null, short, non-numeric or impossible dates all land here, so callers cannot
                // tell bad input from the current time.
                return DateTime.Now.ToString();
            }
        }

        public static string ToUniversalDateString(this string date)
        {
            try
            {
                // Reads only the first seven characters, so "1130305" gives 2024-03-05.
                int year = System.Convert.ToInt32(date.Substring(0, 3)) + 1911;
                int month = System.Convert.ToInt32(date.Substring(3, 2));
                int day = System.Convert.ToInt32(date.Substring(5, 2));
                return (new DateTime(year, month, day)).ToShortDateString();
            }
            catch
            {
                return DateTime.Now.ToShortDateString();
            }
        }

        public static DateTime ToUniversalDateTime(this string datetime)
        {
            try
            {
                int year = System.Convert.ToInt32(datetime.Substring(0, 3)) + 1911;
                int month = System.Convert.ToInt32(datetime.Substring(3, 2));
                int day = System.Convert.ToInt32(datetime.Substring(5, 2));
                int hour = System.Convert.ToInt32(datetime.Substring(7, 2));
                int min = System.Convert.ToInt32(datetime.Substring(9, 2));
                int sec = System.Convert.ToInt32(datetime.Substring(11, 2));
                return new DateTime(year, month, day, hour, min, sec);
            }
            catch
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// 計算劑量小數2位無條件捨去
        /// </summary>
        public static double ToChemoFormat(this double Dose)
        {
            // Going through decimal keeps values like 1.15 from becoming 114.999… after the
            // multiply. Floor truncates 2.678 to 2.67 but moves negatives down, so -2.671 becomes
            // -2.68.
            return Convert.ToDouble(Math.Floor(Convert.ToDecimal(Dose) * 100) / 100);
        }

        /// <summary>
        /// 計算劑量小數2位無條件捨去
        /// </summary>
        public static decimal ToChemoFormat(this decimal Dose)
        {
            // For very large doses, Dose * 100 can overflow and throw.
            return Math.Floor(Dose* 100) / 100;
        }


    }
}
