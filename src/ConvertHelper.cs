/*
 * Converts loosely typed values into TimeSpan, string, floating-point and decimal, boolean, char,
 * integer, DateTime and enum values, returning a fallback instead of throwing when the input is
 * null or unparseable. Most target types have four overloads that chain into one another. The
 * object form turns null into the fallback; otherwise it calls ToString and hands the text to the
 * string form. The string form runs the type's TryParse, and the one-argument forms supply a
 * zero-like fallback. ToDateTime short-circuits a boxed DateTime, and ToEnum adds an overload that
 * maps an integer straight to an enum value.
 */
using System;

namespace BRARARIO.Common
{
    public static class ConvertHelper
    {
        #region Object<--->TimeSpan

        /// <summary>
        /// Null, or text that TryParse rejects, yields TimeSpan.Zero, so a genuine zero duration
        /// cannot be told apart from a failure.
        /// </summary>
        public static TimeSpan ToTimeSpan(object obj)
        {
            return ToTimeSpan(obj, TimeSpan.Zero);
        }

        public static TimeSpan ToTimeSpan(object obj, TimeSpan defaultValue)
        {
            // Any object, including a boxed TimeSpan, is formatted to text and parsed again, so
            // the result depends on what its ToString produces.
            if (obj != null) return ToTimeSpan(obj.ToString(), defaultValue);
            return defaultValue;
        }

        public static TimeSpan ToTimeSpan(string s, TimeSpan defaultValue)
        {
            TimeSpan value;
            // TryParse uses the current culture and reads a bare integer as days, so "90" gives 90
            // days and "1:30" gives one hour thirty minutes; null or "abc" give the fallback.
            return TimeSpan.TryParse(s, out value) ? value : defaultValue;
        }

        public static TimeSpan ToTimeSpan(string s)
        {
            return ToTimeSpan(s, TimeSpan.Zero);
        }

        #endregion ---------------------------------------------

        #region Object,String

        public static string ToString(object obj)
        {
            // Null becomes the empty string rather than null.
            return ToString(obj, string.Empty);
        }

        public static string ToString(object obj, string defaultValue)
        {
            // A non-null object is returned as its own ToString text; the fallback applies only to
            // null.
            if (obj != null) return obj.ToString();
            return defaultValue;
        }

        /// <summary>
        /// This overload is chosen at compile time for arguments typed as string, so a string
        /// passes through unchanged and only null is replaced by the empty string.
        /// </summary>
        public static string ToString(string s)
        {
            return ToString(s, string.Empty);
        }

        public static string ToString(string s, string defaultValue)
        {
            if (s == null) return defaultValue;
            return s;
        }

        #endregion ----------------------------------------------

        #region Object--->Double,Float,Decimal

        public static double ToDouble(string s, double defaultValue)
        {
            double value;
            // The current culture decides the decimal and group separators, so under a culture
            // using '.' as the decimal point "1,234.5" gives 1234.5, while "abc", null or an empty
            // string give the fallback.
            return double.TryParse(s, out value) ? value : defaultValue;
        }

        public static double ToDouble(string s)
        {
            return ToDouble(s, 0);
        }

        public static double ToDouble(object obj)
        {
            return ToDouble(obj, 0);
        }

        public static double ToDouble(object obj, double defaultValue)
        {
            // Numeric objects also go through text, so a boxed int 5 is formatted as "5" and
            // parsed back as 5.0; the fallback is reached only for null or text that does not
            // parse.
            if (obj != null) return ToDouble(obj.ToString(), defaultValue);

            return defaultValue;
        }

        public static float ToSingle(string s, float defaultValue)
        {
            float value;
            return float.TryParse(s, out value) ? value : defaultValue;
        }

        public static float ToSingle(string s)
        {
            return ToSingle(s, 0);
        }

        public static float ToSingle(object obj)
        {
            return ToSingle(obj, 0);
        }

        public static float ToSingle(object obj, float defaultValue)
        {
            if (obj != null) return ToSingle(obj.ToString(), defaultValue);

            return defaultValue;
        }

        public static decimal ToDecimal(string s, decimal defaultValue)
        {
            decimal value;
            // The default number style for decimal allows a sign, a decimal point and group
            // separators but no exponent, so "1e3" falls back while "1000" gives 1000.
            return decimal.TryParse(s, out value) ? value : defaultValue;
        }

        public static decimal ToDecimal(string s)
        {
            return ToDecimal(s, 0);
        }

        public static decimal ToDecimal(object obj)
        {
            return ToDecimal(obj, 0);
        }

        public static decimal ToDecimal(object obj, decimal defaultValue)
        {
            if (obj != null) return ToDecimal(obj.ToString(), defaultValue);

            return defaultValue;
        }

        #endregion ------------------------------------------------

        #region Object<--->Boolean,Char, Byte,SByte,Int16,UInt16, Int32,UInt32, Int64,UInt64, DateTime

        public static bool ToBoolean(string s)
        {
            return ToBoolean(s, false);
        }

        public static bool ToBoolean(string s, bool defaultValue)
        {
            bool value;
            // Only "True" or "False" are accepted, ignoring case and surrounding white space; "1",
            // "yes" or "Y" give the fallback.
            return bool.TryParse(s, out value) ? value : defaultValue;
        }

        public static bool ToBoolean(object obj)
        {
            return ToBoolean(obj, false);
        }

        public static bool ToBoolean(object obj, bool defaultValue)
        {
            // A boxed bool formats as "True" or "False", which parse back to the same value.
            if (obj != null) return ToBoolean(obj.ToString(), defaultValue);

            return defaultValue;
        }

        public static char ToChar(string s, char defaultValue)
        {
            char value;
            // This succeeds only for text of exactly one character; an empty string, null or "ab"
            // give the fallback.
            return char.TryParse(s, out value) ? value : defaultValue;
        }

        public static char ToChar(string s)
        {
            // char.MinValue is the '\0' character, used here as the "no value" fallback.
            return ToChar(s, char.MinValue);
        }

        public static char ToChar(object obj)
        {
            return ToChar(obj, char.MinValue);
        }

        public static char ToChar(object obj, char defaultValue)
        {
            if (obj != null) return ToChar(obj.ToString(), defaultValue);

            return defaultValue;
        }

        public static byte ToByte(string s, byte defaultValue)
        {
            byte value;
            // The integer style rejects fractions and out-of-range values: "256", "-1" and "3.0"
            // all give the fallback instead of wrapping or rounding.
            return byte.TryParse(s, out value) ? value : defaultValue;
        }

        public static byte ToByte(string s)
        {
            return ToByte(s, 0);
        }

        public static byte ToByte(object obj)
        {
            return ToByte(obj, 0);
        }

        public static byte ToByte(object obj, byte defaultValue)
        {
            // A boxed double 3.7 formats as "3.7", which fails the integer parse, so the integer
            // overloads return the fallback for fractional inputs rather than truncating them.
            if (obj != null) return ToByte(obj.ToString(), defaultValue);

            return defaultValue;
        }

        public static sbyte ToSByte(string s, sbyte defaultValue)
        {
            sbyte value;
            // The valid range is -128 to 127; "128" gives the fallback.
            return sbyte.TryParse(s, out value) ? value : defaultValue;
        }

        public static sbyte ToSByte(string s)
        {
            return ToSByte(s, 0);
        }

        public static sbyte ToSByte(object obj)
        {
            return ToSByte(obj, 0);
        }

        public static sbyte ToSByte(object obj, sbyte defaultValue)
        {
            if (obj != null) return ToSByte(obj.ToString(), defaultValue);

            return defaultValue;
        }

        public static short ToInt16(string s, short defaultValue)
        {
            short value;
            return short.TryParse(s, out value) ? value : defaultValue;
        }

        public static short ToInt16(string s)
        {
            return ToInt16(s, 0);
        }

        public static short ToInt16(object obj)
        {
            return ToInt16(obj, 0);
        }

        public static short ToInt16(object obj, short defaultValue)
        {
            if (obj != null) return ToInt16(obj.ToString(), defaultValue);

            return defaultValue;
        }

        public static ushort ToUInt16(string s, ushort defaultValue)
        {
            ushort value;
            // The type is unsigned, so "-1" gives the fallback rather than wrapping to 65535.
            return ushort.TryParse(s, out value) ? value : defaultValue;
        }

        public static ushort ToUInt16(string s)
        {
            return ToUInt16(s, 0);
        }

        public static ushort ToUInt16(object obj)
        {
            return ToUInt16(obj, 0);
        }

        public static ushort ToUInt16(object obj, ushort defaultValue)
        {
            if (obj != null) return ToUInt16(obj.ToString(), defaultValue);

            return defaultValue;
        }

        public static int ToInt32(string s, int defaultValue)
        {
            int value;
            // Values past the Int32 range, such as "2147483648", give the fallback instead of
            // overflowing.
            return int.TryParse(s, out value) ? value : defaultValue;
        }

        public static int ToInt32(string s)
        {
            return ToInt32(s, 0);
        }

        public static int ToInt32(object obj)
        {
            return ToInt32(obj, 0);
        }

        public static int ToInt32(object obj, int defaultValue)
        {
            // A boxed enum formats as its member name, e.g. "Red", which does not parse as a
            // number, so it yields the fallback rather than the underlying integer.
            if (obj != null) return ToInt32(obj.ToString(), defaultValue);

            return defaultValue;
        }

        public static uint ToUInt32(string s, uint defaultValue)
        {
            uint value;
            return uint.TryParse(s, out value) ? value : defaultValue;
        }

        public static uint ToUInt32(string s)
        {
            return ToUInt32(s, 0);
        }

        public static uint ToUInt32(object obj)
        {
            return ToUInt32(obj, 0);
        }

        public static uint ToUInt32(object obj, uint defaultValue)
        {
            if (obj != null) return ToUInt32(obj.ToString(), defaultValue);

            return defaultValue;
        }

        public static long ToInt64(string s, long defaultValue)
        {
            long value;
            return long.TryParse(s, out value) ? value : defaultValue;
        }

        public static long ToInt64(string s)
        {
            return ToInt64(s, 0);
        }

        public static long ToInt64(object obj)
        {
            return ToInt64(obj, 0);
        }

        public static long ToInt64(object obj, long defaultValue)
        {
            if (obj != null) return ToInt64(obj.ToString(), defaultValue);

            return defaultValue;
        }

        public static ulong ToUInt64(string s, ulong defaultValue)
        {
            ulong value;
            // A minus sign makes the unsigned parse fail, so "-5" gives the fallback.
            return ulong.TryParse(s, out value) ? value : defaultValue;
        }

        public static ulong ToUInt64(string s)
        {
            return ToUInt64(s, 0);
        }

        public static ulong ToUInt64(object obj)
        {
            return ToUInt64(obj, 0);
        }

        public static ulong ToUInt64(object obj, ulong defaultValue)
        {
            if (obj != null) return ToUInt64(obj.ToString(), defaultValue);

            return defaultValue;
        }

        public static DateTime ToDateTime(string s, DateTime defaultValue)
        {
            DateTime dt;
            // The accepted formats and the day/month order follow the current culture, so the same
            // text can parse differently on differently configured machines; unparseable text
            // gives the fallback.
            return DateTime.TryParse(s, out dt) ? dt : defaultValue;
        }

        public static DateTime ToDateTime(string s)
        {
            // DateTime.MinValue is the fallback, so callers can compare against it to detect a
            // failed parse.
            return ToDateTime(s, DateTime.MinValue);
        }

        public static DateTime ToDateTime(object obj)
        {
            return ToDateTime(obj, DateTime.MinValue);
        }

        public static DateTime ToDateTime(object obj, DateTime defaultValue)
        {
            // A boxed DateTime is returned as it is, so its fractional seconds and Kind are kept.
            if (obj != null) return obj is DateTime ? (DateTime)obj : ToDateTime(obj.ToString(), defaultValue);

            return defaultValue;
        }

        #endregion ------------------------------------------------

        #region String--->Enum

        /// <summary>
        /// default(T) is the enum value whose number is zero, and it is returned even when no
        /// member has that value.
        /// </summary>
        public static T ToEnum<T>(string s) where T : struct
        {
            return ToEnum(s, default(T));
        }

        /// <summary>
        /// T must be an enum type; for any other struct, Enum.IsDefined throws ArgumentException
        /// instead of returning the fallback.
        /// </summary>
        public static T ToEnum<T>(string s, T defaultValue) where T : struct
        {
            Type type = typeof(T);

            // IsDefined matches names case-sensitively and does not accept comma-separated flag
            // combinations, so "red" or "A, B" give the default. A null string gives the default.
            if (s != null && Enum.IsDefined(type, s))
                return (T)Enum.Parse(type, s, false);
            // This line is reached for null, undefined names and names that differ only in case.
            return defaultValue;
        }

        public static T ToEnum<T>(object obj) where T : struct
        {
            return ToEnum(obj, default(T));
        }

        public static T ToEnum<T>(object obj, T defaultValue) where T : struct
        {
            // Objects are matched by their text, so a boxed int 2 becomes "2", which IsDefined
            // does not treat as a name, and the fallback is returned; the int overload handles
            // numbers.
            if (obj != null) return ToEnum(obj.ToString(), defaultValue);

            return defaultValue;
        }

        public static T ToEnum<T>(int index) where T : struct
        {
            // Enum.ToObject does no range check: an index with no matching member, say 99, still
            // returns a T whose numeric value is 99, and there is no fallback here.
            return (T)Enum.ToObject(typeof(T), index);
        }

        #endregion ---------------------------------------------
    }
}
