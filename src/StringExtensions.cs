using System.Linq;

namespace BRARARIO.Common
{
    public static class StringExtensions
    {

        /// <summary>
        /// 替换特殊字符
        /// </summary>
        public static void ReplaceSpecChar(this string String)
        {
            // The string is passed by value, so the reassigned result is not visible to the
            // caller.
            if (String.Contains('\''))
            {
                String = String.Replace('\'', ' ');
            }
        }
    }
}
