/*
 * Static string helpers: null-tolerant conversion and emptiness checks, a digit check, a Base64
 * variant with substituted symbols, MD5 and SHA-256 digests returned as Base64, HTML tag
 * stripping, width-based splitting and two substring helpers. The conversion and emptiness helpers
 * share one rule: null and DBNull read as empty. CheckInt tests each character through WhereIn. No
 * method keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace BRARARIO.Common
{
    public class StrHelper
    {
        #region 類型轉換

        /// <summary>
        /// 物件轉字串。
        /// </summary>
        /// <param name="obj">物件實體。</param>
        /// <returns>轉事字串後的結果。</returns>
        public static string Obj2Str(object obj)
        {
            // DBNull.Value is a single shared instance, so this reference comparison catches
            // database nulls.
            if (obj == null || obj == System.DBNull.Value)
                return "";

            return obj.ToString();
        }

        /// <summary>
        /// 物件轉字串，去掉頭尾多餘空白符。
        /// </summary>
        /// <param name="obj">物件實體。</param>
        /// <returns>轉換後的結果。</returns>
        public static string Obj2StrTrim(object obj)
        {
            return Obj2Str(obj).Trim();
        }

        /// <summary>
        /// 判斷物件或字串是否為空。
        /// </summary>
        /// <param name="obj">物件。</param>
        /// <returns>如果為空則返回true，反之為false。</returns>
        public static bool IsNullOrEmpty(object obj)
        {
            if (obj == null || obj == System.DBNull.Value)
                return true;

            // Text made only of whitespace counts as empty, so "   " gives true.
            return string.IsNullOrEmpty(obj.ToString().Trim());
        }

        /// <summary>
        /// strVal解析為int，解析失敗返回0。
        /// </summary>
        public static int TryParseByInt32(object Str)
        {
            int num;
            // TryParse sets num to 0 when parsing fails, so " 42 " gives 42, while "4.2", "" and
            // null give 0.
            int.TryParse(Obj2StrTrim(Str),out num);
            return num;
        }


        #region 判斷數字
       
        /// <summary>
        /// 判斷數字
        /// </summary>
        public static bool CheckInt(string Str)
        {
            char[] digits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
            // Only the characters 0 through 9 pass, so "-1" and "1.0" give false; an empty string
            // gives true because the loop never runs.
            foreach (char c in Str)
            {
                if (!BRARARIO.Common.StrHelper.WhereIn(c, digits))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region 是否含有在陣列中的參數值
        /// <summary>
        /// 是否含有在陣列中的參數值
        /// </summary>
        public static Boolean WhereIn<T>(T source, T[] items)
        {
            // The set is rebuilt from items on every call, so each call costs time in proportion
            // to the length of items.
            HashSet<T> objects = new HashSet<T>(items);
            return objects.Contains(source);
        }
        #endregion

        #endregion

        #region 加密解密

        /// <summary>  
        /// 將字符串轉換為Base64編碼後的字符串  
        /// </summary>  
        /// <param name="source">待編碼的字符串</param>  
        /// <returns>Base64編碼後的字符串</returns>  
        public static string StrToBase64(string source)
        {
            // The substitutions keep '=', '+' and '/' out of the result, and StrFromBase64
            // reverses them. For example, "a" encodes to "YQ==" and is returned as "YQ**".
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(source)).Replace('=', '*').Replace('+', '-').Replace('/', '\\');
        }

        /// <summary>  
        /// 將Base64編碼後的字符串解析為解碼後的字符串  
        /// </summary>  
        public static string StrFromBase64(string base64Str)
        {
            // Restores '=', '+' and '/' before decoding; input that is still not valid Base64
            // after that throws FormatException.
            string result = Encoding.UTF8.GetString(Convert.FromBase64String(base64Str.Replace('*', '=').Replace('-', '+').Replace('\\', '/')));
            return result;
        }

        /// <summary>
        /// MD5 加密
        /// </summary>
        public static string EnctryMD5(string inString)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            Byte[] b = System.Text.Encoding.UTF8.GetBytes(inString);
            Byte[] hash = md5.ComputeHash(b);
            // The 16-byte digest is returned as 24 Base64 characters, not as hex.
            return Convert.ToBase64String(hash);
        }

        /// <summary>
        /// SHA256 加密
        /// </summary>
        public static string StrToSHA256(string inString)
        {
            SHA256 sha256 = new SHA256Managed();
            Byte[] b = System.Text.Encoding.UTF8.GetBytes(inString);
            Byte[] hash = sha256.ComputeHash(b);
            sha256.Clear();
            // The 32-byte digest becomes 44 Base64 characters; Clear releases the hash object
            // before the method returns.
            return Convert.ToBase64String(hash);
        }
        #endregion

        #region 內容處理
        /// <summary>
        /// 移除內文中的 HTML 標籤
        /// </summary>
        public static string RemoveHTMLTag(string content)
        {
            string str = string.Empty;

            if (!string.IsNullOrEmpty(content))
            {
                // Removes each run from '<' to the next '>'; a '<' with no closing '>' stays in
                // the text.
                str = Regex.Replace(content, @"<[^>]+>", "", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                // This runs after tag removal, so the <br/> tags it inserts in place of the marker
                // text 换行 survive.
                str = str.Replace("换行", "<br/>");
            }

            return str;
        }
        /// <summary>
        /// 如果要求位數是漢字的話需要dev17-8=9，如果是字母就dev17-4=13,
        /// </summary>
        public static string[] GetSubArray(string a_str, int a_length)
        {
            // Width is counted in single-byte units: a_length is doubled, characters above code
            // 255 count 2 and all others count 1.
            a_length = a_length * 2;
            int i_idx = -1, i_acst = 0, i_aclen = 0, i_num = 0;
            List<string> objList = new List<string>();
            char[] tmpArray = a_str.ToCharArray();
            int itmpLen = 0;
            int ilen = 0;
            foreach (char item in tmpArray)
            {
                // Punctuation that would start a new piece is appended to the previous piece
                // instead. With a_length 2 (4 units), "abcd,e" gives "abcd," and "e".
                if (Char.IsPunctuation(item) && itmpLen == 0 && i_idx >= 0)
                {
                    objList[i_idx] = objList[i_idx].Insert(objList[i_idx].Length, Convert.ToString(item));
                    i_acst++;
                    i_aclen++;
                    continue;
                }

                if (Convert.ToInt32(item) > 255)
                    itmpLen = itmpLen + 2;
                else
                    itmpLen = itmpLen + 1;

                // A piece closes when the width reaches the limit or at the last character. With
                // a_length 2, "abcdef" gives "abcd" and "ef".
                if (itmpLen >= a_length || i_aclen == (tmpArray.Length - 1))
                {
                    // When a wide character overshoots the limit, the piece ends before it and
                    // itmpLen starts at 2 for the next piece. With a_length 2, "abc中d" gives "abc"
                    // and "中d".
                    if (itmpLen > a_length)
                    {
                        ilen = i_aclen - i_acst;
                        itmpLen = 2;
                    }
                    else
                    {
                        ilen = i_aclen - i_acst + 1;
                        itmpLen = 0;
                    }

                    objList.Add(a_str.Substring(i_acst, ilen));
                    i_acst = i_acst + ilen;
                    i_idx++;
                }
                i_aclen++;
            }
            // Adds any tail that has not been emitted yet.
            if (i_acst < a_str.Length)
                objList.Add(a_str.Substring(i_acst));
            return objList.ToArray();
        }
        #endregion


        #region LeftString

        /// <summary>
        /// LeftString
        /// </summary>
        public static string LeftString(string str, int length)
        {
            // Characters are taken from the end: ("20180308", 4) gives "0308", and a string
            // shorter than length comes back whole.
            return str.Substring((str.Length < length ? 0 : str.Length - length));
        }

        #endregion LeftString

        #region 截取字串

        /// <param name="srcString">原字串比如20180308</param>
        /// <param name="splitString">切割點比如0208，切割點 增加年日月的符號</param>
        /// <returns>2018</returns>
        public static string SubString(string srcString, string splitString)
        {
            if (string.IsNullOrEmpty(splitString))
                return srcString;

            // The cut is at the first match, so ("2018/03/08", "/") gives "2018".
            int num = srcString.IndexOf(splitString);

            // A missing splitString gives the whole string, as an empty one does.
            return num < 0 ? srcString : srcString.Substring(0, num);
        }
        #endregion
    }
}
