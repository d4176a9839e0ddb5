/*
 * Static helpers for parsing numbers with fallback values, lowercase MD5 hex digests, conversion
 * between times and Unix seconds, URL decoding, and repeated trimming of a whole substring. The
 * only shared state is the read-only epoch value used by both time conversions.
 */
using System;
using System.Text;
using System.Web;

namespace LordaVia.Common
{
    /// <summary>
    /// 常用工具类
    /// </summary>
    public class FPUtils
    {
        /// <summary>
        /// The epoch has Kind Unspecified, and DateTime subtraction ignores Kind, so local and UTC
        /// times are counted alike, with no time-zone conversion.
        /// </summary>
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1);

        /// <summary>
        /// 转换为整数，不是整数时返回0
        /// </summary>
        public static int ToInt(object obj)
        {
            // A null object becomes a null string, which TryParse rejects, giving 0. Other objects
            // go through ToString, so a boxed 2.5 gives "2.5" and then 0, not 2.
            return StrToInt(obj == null ? null : obj.ToString(), 0);
        }

        /// <summary>
        /// 字符串转整数，不是整数时返回默认值
        /// </summary>
        public static int StrToInt(string str, int defvalue)
        {
            int result;
            // TryParse uses integer style with the current culture, so " 12 " parses but "1.0" and
            // values outside int range fall back to defvalue.
            return int.TryParse(str, out result) ? result : defvalue;
        }

        /// <summary>
        /// 字符串转单精度数，不是数字时返回0
        /// </summary>
        public static float ToFloat(string str)
        {
            float result;
            return float.TryParse(str, out result) ? result : 0;
        }

        /// <summary>
        /// 字符串转双精度数，不是数字时返回0
        /// </summary>
        public static double ToDouble(string str)
        {
            double result;
            return double.TryParse(str, out result) ? result : 0;
        }

        /// <summary>
        /// 字符串转十进制数，不是数字时返回0
        /// </summary>
        public static decimal ToDecimal(string str)
        {
            decimal result;
            return decimal.TryParse(str, out result) ? result : 0;
        }

        /// <summary>
        /// UTF-8文本的MD5值(十六进制)
        /// </summary>
        public static string MD5(string str)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(str)))
                {
                    // "x2" writes each of the 16 hash bytes as two lowercase hex digits, giving a
                    // 32-character string.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 时间转换为自1970-01-01起的秒数
        /// </summary>
        public static int GetTimeInt(DateTime time)
        {
            // Fractional seconds are truncated toward zero. The result is meaningful only while
            // the second count fits in an int, up to 2147483647.
            return (int)(time - UnixEpoch).TotalSeconds;
        }

        /// <summary>
        /// 自1970-01-01起的秒数转换为时间
        /// </summary>
        public static DateTime ToDateTime(int timeint)
        {
            // Inverse of GetTimeInt. Negative counts give times before 1970, and the test
            // round-trips a date two days back.
            return UnixEpoch.AddSeconds(timeint);
        }

        /// <summary>
        /// URL解码
        /// </summary>
        public static string UrlDecode(string str)
        {
            return HttpUtility.UrlDecode(str);
        }

        /// <summary>
        /// 删除首尾包含的字符
        /// </summary>
        public static string Trims(string content, string trims)
        {
            // Removes from the start first and then from the end: "xyxyabxy" trimmed of "xy"
            // becomes "abxy" and then "ab".
            return TrimsEnd(TrimsStart(content, trims), trims);
        }

        /// <summary>
        /// 删除首部包含的字符
        /// </summary>
        public static string TrimsStart(string content, string trims)
        {
            // An empty trims must return early, because StartsWith("") is always true and the loop
            // below would never end.
            if (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(trims)) return content;
            // Ordinal comparison keeps the match case-sensitive. The loop removes every leading
            // repeat, so "xyxyab" loses both copies.
            while (content.StartsWith(trims, StringComparison.Ordinal))
            {
                content = content.Substring(trims.Length);
            }
            return content;
        }

        /// <summary>
        /// 删除尾部包含的字符
        /// </summary>
        public static string TrimsEnd(string content, string trims)
        {
            if (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(trims)) return content;
            while (content.EndsWith(trims, StringComparison.Ordinal))
            {
                content = content.Substring(0, content.Length - trims.Length);
            }
            return content;
        }
    }
}
