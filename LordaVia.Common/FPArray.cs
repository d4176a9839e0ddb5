/*
 * Splits delimited text into string or int arrays and builds or edits comma lists. Every overload
 * ends in one of two splitters: one drops empty items, the other returns exactly the requested
 * number of items. The int variants run each item through FPUtils.ToInt, so non-numeric items
 * become 0. Append, Push, InArray and Remove use the same comma format that SplitString reads.
 */
using System;

namespace LordaVia.Common
{
    /// <summary>
    /// 分隔字符串列表操作类
    /// </summary>
    public class FPArray
    {
        /// <summary>
        /// 以逗号分割字符串
        /// </summary>
        public static string[] SplitString(string str)
        {
            return SplitString(str, ",");
        }

        /// <summary>
        /// 以指定字符分割字符串
        /// </summary>
        public static string[] SplitString(string str, string separator)
        {
            return SplitString(str, new string[] { separator });
        }

        /// <summary>
        /// 以多个指定字符分割字符串，空项不计
        /// </summary>
        public static string[] SplitString(string str, string[] separators)
        {
            // Null or empty input gives an empty array rather than one empty item.
            // RemoveEmptyEntries drops the gaps between adjacent separators, so "a;;b" split on
            // ";" gives ["a","b"]. Items made only of spaces are not empty and are kept.
            if (string.IsNullOrEmpty(str)) return new string[0];
            return str.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// 分割字符串为指定长度的数组
        /// </summary>
        public static string[] SplitString(string str, string separator, int length)
        {
            return SplitString(str, new string[] { separator }, length);
        }

        /// <summary>
        /// 分割字符串为指定长度的数组，末项保留其余部分，不足的项为空字符串
        /// </summary>
        public static string[] SplitString(string str, string[] separators, int length)
        {
            string[] result = new string[length];
            // Passing length as the count stops splitting after length-1 separators, so the last
            // item keeps the rest: "a,b,c" with length 2 gives ["a","b,c"]. Unlike the splitter
            // above, empty items are kept here.
            string[] items = string.IsNullOrEmpty(str) ? new string[0] : str.Split(separators, length, StringSplitOptions.None);
            for (int i = 0; i < length; i++)
            {
                // Slots past the split items are filled with "", so "a" with length 3 gives
                // ["a","",""] and the result always has exactly length items.
                result[i] = i < items.Length ? items[i] : "";
            }
            return result;
        }

        /// <summary>
        /// 以逗号分割为整数数组
        /// </summary>
        public static int[] SplitInt(string str)
        {
            return ToIntArray(SplitString(str));
        }

        /// <summary>
        /// 以指定字符分割为整数数组
        /// </summary>
        public static int[] SplitInt(string str, string separator)
        {
            return ToIntArray(SplitString(str, separator));
        }

        /// <summary>
        /// 分割为指定长度的整数数组
        /// </summary>
        public static int[] SplitInt(string str, string separator, int length)
        {
            return ToIntArray(SplitString(str, separator, length));
        }

        private static int[] ToIntArray(string[] items)
        {
            // The item count is unchanged and unparsable items become 0, so "1,x,3" gives [1,0,3].
            return Array.ConvertAll(items, item => FPUtils.ToInt(item));
        }

        /// <summary>
        /// 尾部添加
        /// </summary>
        public static string Append(string str, string item)
        {
            return Append(str, item, ",");
        }

        /// <summary>
        /// 以指定分隔字符尾部添加
        /// </summary>
        public static string Append(string str, string item, string separator)
        {
            // An empty or null list yields the item alone, with no leading separator: "" plus "b"
            // gives "b".
            return string.IsNullOrEmpty(str) ? item : str + separator + item;
        }

        /// <summary>
        /// 尾部添加
        /// </summary>
        public static string Push(string str, string item)
        {
            return Append(str, item, ",");
        }

        /// <summary>
        /// 以指定分隔字符尾部添加
        /// </summary>
        public static string Push(string str, string item, string separator)
        {
            return Append(str, item, separator);
        }

        /// <summary>
        /// 项在逗号列表中的位置，不存在时返回-1
        /// </summary>
        public static int InArray(string item, string list)
        {
            // The empty-dropping split means indexes count only non-empty items, so "b" in "a,,b"
            // is at 1. The match is exact and case-sensitive.
            return Array.IndexOf(SplitString(list), item);
        }

        /// <summary>
        /// 从逗号列表中移除项
        /// </summary>
        public static string Remove(string list, string item)
        {
            // Every equal item is removed and empty items vanish too, and the rest is always
            // rejoined with commas: "a,b,c" without "b" gives "a,c".
            return string.Join(",", Array.FindAll(SplitString(list), str => str != item));
        }
    }
}
