/*
 * Replaces every single quote in a string with a space, so "it's" becomes "it s"; a null string
 * throws.
 */
using System.Linq;

namespace BRARARIO.Common
{
    public static class StringExtensions
    {

        /// <summary>
        /// 替换特殊字符
        /// </summary>
        public static string ReplaceSpecChar(this string String)
        {
            if (String.Contains('\''))
            {
                String = String.Replace('\'', ' ');
            }
            return String;
        }
    }
}
