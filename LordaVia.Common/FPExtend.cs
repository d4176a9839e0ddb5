/*
 * Extension and static helpers that mostly pass work to FPUtils, FPJson, FPArray and FPFile, with
 * null or empty guards in front of those calls. The conversions go from objects to integers and
 * JSON, from JSON to objects and DataTables, from DataTables to lists of FPObject, from delimited
 * strings to string or integer arrays, and between strings and UTF-8 bytes. No state is shared, so
 * the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace LordaVia.Common
{
    /// <summary>
    /// 扩展方法类
    /// </summary>
    public static class FPExtend
    {
        /// <summary>
        /// Object转Int
        /// </summary>
        public static int ToInt(this object obj)
        {
            // A non-null object is turned into text first, so a boxed number and a numeric string
            // go through the same string parser. A null goes to the FPUtils.ToInt overload that
            // takes an object.
            if (obj != null)
            {
                return FPUtils.ToInt(obj.ToString());
            }
            return FPUtils.ToInt(obj);    
        }
        /// <summary>
        /// 字符串替换
        /// </summary>
        public static string ToReplace(this string content, string oldValue, string newValue)
        {
            // Null or empty content comes back unchanged, so callers can chain this on missing
            // text. oldValue must still be non-empty, because string.Replace throws otherwise.
            if (!string.IsNullOrEmpty(content))
            {
                content = content.Replace(oldValue, newValue);
            }
            return content; 
        }
        /// <summary>
        /// 对象转换成Json字符串
        /// </summary>
        public static string ToJson(this object obj)
        {
            return FPJson.ToJson(obj);
        }
        /// <summary>
        /// 字符串转换成对象
        /// </summary>
        public static T ToObject<T>(this string json)
        {
            // A null json gives default(T) without calling the parser: null for reference types,
            // zero or its equivalent for value types.
            if (json != null) return FPJson.ToObject<T>(json);
            return default(T);
        }
        /// <summary>
        /// Datatable转列表数据
        /// </summary>
        public static System.Collections.Generic.List<FPObject> ToFPList(this DataTable dt)
        {
            // Builds one FPObject per row, keyed by column name, so the list keeps the row order
            // and each item holds every column of the table.
            System.Collections.Generic.List<FPObject> list = new System.Collections.Generic.List<FPObject>();
            foreach (DataRow r in dt.Rows)
            {
                var item = new FPObject();
                foreach (DataColumn dc in dt.Columns)
                {
                    // An empty cell comes back as DBNull.Value and is kept as null.
                    if (r[dc.ColumnName] != DBNull.Value)
                    {
                        // Numeric cells pass through their string form and are parsed again by
                        // FPUtils, so the stored value is an int, float, double or decimal. For
                        // example, an int cell 42 becomes "42" and then 42 again.
                        if (dc.DataType == typeof(int) || dc.DataType == typeof(Int32))
                        {
                            item[dc.ColumnName] = FPUtils.ToInt(r[dc.ColumnName].ToString());
                        }
                        else if (dc.DataType == typeof(float))
                        {
                            item[dc.ColumnName] = FPUtils.ToFloat(r[dc.ColumnName].ToString());
                        }
                        else if (dc.DataType == typeof(double))
                        {
                            item[dc.ColumnName] = FPUtils.ToDouble(r[dc.ColumnName].ToString());
                        }
                        else if (dc.DataType == typeof(decimal))
                        {
                            item[dc.ColumnName] = FPUtils.ToDecimal(r[dc.ColumnName].ToString());
                        }
                        else
                        {
                            // Any other column type, such as long, bool or DateTime, is stored as
                            // its ToString text. A true bool becomes "True", and a date is written
                            // in the current culture's format.
                            item[dc.ColumnName] = r[dc.ColumnName].ToString();
                        }
                    }
                    else
                    {
                        item[dc.ColumnName] = null;
                    }
                }
                list.Add(item);
            }
            return list;
        }
		/// <summary>
		/// 字符串转列表对象
		/// </summary>
		public static FPObject ToFPObject(this string str)
		{
			return new FPObject(str);
		}
        /// <summary>
        /// 字符串转表对象
        /// </summary>
        public static DataTable ToTable(this string json)
        {
            // A null json gives a null table instead of calling the parser.
            return json == null ? null : FPJson.ToObject<DataTable>(json);
        }
        /// <summary>
        /// 转换数组
        /// </summary>
        public static string[] ToArray(this string strVal)
        {
            return FPArray.SplitString(strVal);
        }
        /// <summary>
        /// 转换数组
        /// </summary>
        public static string[] ToArray(this string strVal, string separator)
        {
            return FPArray.SplitString(strVal, separator);
        }
        /// <summary>
        /// 转换数组
        /// </summary>
        public static string[] ToArray(this string strVal, string[] separator)
        {
            return FPArray.SplitString(strVal, separator);
        }
        /// <summary>
        /// 转换数组指定长度
        /// </summary>
        public static string[] ToArray(this string strVal, string separator, int length)
        {
            return FPArray.SplitString(strVal, separator, length);
        }
        /// <summary>
        /// 转换数组指定长度
        /// </summary>
        public static string[] ToArray(this string strVal, string[] separator, int length)
        {
            return FPArray.SplitString(strVal, separator, length);
        }
        /// <summary>
        /// 转换数组指定长度
        /// </summary>
        public static string[] ToArray(this string strVal, int length)
        {
            // Length overloads without a separator split on a comma, so "1,2,3" with length 2 is
            // passed on as ("1,2,3", ",", 2).
            return FPArray.SplitString(strVal, ",", length);
        }
        /// <summary>
        /// 转换数组
        /// </summary>
        public static int[] ToIntArray(this string strVal)
        {
            return FPArray.SplitInt(strVal);
        }
        /// <summary>
        /// 转换数组
        /// </summary>
        public static int[] ToIntArray(this string strVal, string separator)
        {
            return FPArray.SplitInt(strVal, separator);
        }
        /// <summary>
        /// 转换数组指定长度
        /// </summary>
        public static int[] ToIntArray(this string strVal, string separator, int length)
        {
            return FPArray.SplitInt(strVal, separator, length);
        }
        /// <summary>
        /// 转换数组指定长度
        /// </summary>
        public static int[] ToIntArray(this string strVal, int length)
        {
            return FPArray.SplitInt(strVal, ",", length);
        }
        /// <summary>
        /// 获取第一个
        /// </summary>
        public static string SplitOnFirst(this string strVal, string separator)
        {
            if (string.IsNullOrEmpty(strVal)) return "";
            // If the separator does not occur, the whole string is the first piece, so "a" split
            // on "," returns "a". Otherwise the first element of the split comes back, so "a,b"
            // gives "a". Empty input returns an empty string before IndexOf runs.
            int index = strVal.IndexOf(separator);
            return index == -1 ? strVal : FPArray.SplitString(strVal, separator)[0];
        }
        /// <summary>
        /// 尾部添加
        /// </summary>
        public static string Append(this string strContent, object item)
        {
            // Casting item to dynamic makes the runtime choose the FPArray.Append overload that
            // matches item's actual type rather than object. If no overload fits, the call fails
            // at run time with a binder exception.
            return FPArray.Append(strContent, (dynamic)item);
        }
        /// <summary>
        /// 尾部添加
        /// </summary>
        public static string Append(this string strContent, object item, string separator)
        {
            return FPArray.Append(strContent, (dynamic)item, separator);
        }
        /// <summary>
        /// 尾部添加
        /// </summary>
        public static string Push(this string strContent, object item)
        {
            // Uses the same dynamic dispatch as Append, choosing the FPArray.Push overload by
            // item's runtime type.
            return FPArray.Push(strContent, (dynamic)item);
        }
        /// <summary>
        /// 尾部添加
        /// </summary>
        public static string Push(this string strContent, object item, string separator)
        {
            return FPArray.Push(strContent, (dynamic)item, separator);
        }
        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        public static bool FileExists(this string filePath)
        {
            return File.Exists(filePath);
        }
        /// <summary>    
        /// 判断指定文件夹是否存在   
        /// </summary>    
        /// <param name="dirPath">文件夹路径(绝对路径)</param>    
        public static bool DirectoryExists(string dirPath)
        {
            return Directory.Exists(dirPath);
        }
        /// <summary>    
        /// 创建指定的目录    
        /// </summary>    
        /// <param name="dirPath">文件夹路径（绝对路径）</param>    
        public static void CreateDirectory(string dirPath)
        {
            FPFile.CreateDir(dirPath);
        }
        /// <summary>
        /// bytes转换为UTF8编码文本
        /// </summary>
        public static string FromUtf8Bytes(this byte[] bytes)
        {
            // A leading UTF-8 byte order mark (EF BB BF) is skipped by decoding from index 3, but
            // only when at least one byte follows it. An array of exactly those three bytes is
            // decoded whole, so the mark stays in the text as U+FEFF. Null input returns null.
            return bytes == null
                ? null : bytes.Length > 3 && bytes[0] == 0xef && bytes[1] == 0xbb && bytes[2] == 0xbf
                     ? Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3)
                     : Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }
        /// <summary>
        /// 字符串转UTF8编码的字节数组
        /// </summary>
        public static byte[] ToUtf8Bytes(this string strVal)
        {
            // The result carries no byte order mark, and a null string makes Encoding.GetBytes
            // throw ArgumentNullException.
            return Encoding.UTF8.GetBytes(strVal);
        }
        /// <summary>
        /// 删除首尾包含的字符
        /// </summary>
        public static string Trims(this string content, string trims)
        {
            return FPUtils.Trims(content, trims);
        }
        /// <summary>
        /// 删除首部包含的字符
        /// </summary>
        public static string TrimsStart(this string content, string trims)
        {
            return FPUtils.TrimsStart(content, trims);
        }
        /// <summary>
        /// 删除尾部包含的字符
        /// </summary>
        public static string TrimsEnd(this string content, string trims)
        {
            return FPUtils.TrimsEnd(content, trims);
        }
        /// <summary>
        /// 表示指定的字符串是 null 引用还是 Empty 字符串
        /// </summary>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
        /// <summary>
        /// 指示指定的字符串既不是 null 也不是 Empty 字符串
        /// </summary>
        public static bool IsNotNullOrEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

    }
}
