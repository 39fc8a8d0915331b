/*
 * Converts raw column values to typed values, falling back to a caller-given default when the
 * value is null or DBNull or when its conversion throws. Each numeric and date method first checks
 * IsNull, then tries Convert and swallows any exception. The default is converted outside that
 * try, so a default of the wrong shape still throws. For example, ToInt32("abc", 0) catches the
 * FormatException and returns 0.
 */
using System;

namespace BRARARIO.Common
{
    /// <summary>
    /// Converts a value read from the database; null, DBNull or a value that does not convert
    /// gives Default, converted to the same type.
    /// </summary>
    public static class DbConvert
    {
        public static string ToString(object Value, object Default)
        {
            if (IsNull(Value))
            {
                // A null Default yields an empty string, so this method never returns null.
                return Convert.ToString(Default) ?? string.Empty;
            }
            return Value.ToString();
        }
        public static int ToInt32(object Value, object Default)
        {
            if (!IsNull(Value))
            {
                // Any conversion failure, such as format or overflow, drops through to the default
                // below. For example, ToInt32(3000000000L, -1) gives -1.
                try { return Convert.ToInt32(Value); } catch (Exception) { }
            }
            return Convert.ToInt32(Default);
        }
        public static double ToDouble(object Value, object Default)
        {
            if (!IsNull(Value))
            {
                try { return Convert.ToDouble(Value); } catch (Exception) { }
            }
            return Convert.ToDouble(Default);
        }
        public static decimal ToDecimal(object Value, object Default)
        {
            if (!IsNull(Value))
            {
                try { return Convert.ToDecimal(Value); } catch (Exception) { }
            }
            return Convert.ToDecimal(Default);
        }
        public static DateTime ToDateTime(object Value, object Default)
        {
            if (!IsNull(Value))
            {
                try { return Convert.ToDateTime(Value); } catch (Exception) { }
            }
            return Convert.ToDateTime(Default);
        }

        private static bool IsNull(object Value)
        {
            return Value == null || Value is DBNull;
        }
    }
}
