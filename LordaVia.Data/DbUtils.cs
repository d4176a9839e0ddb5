/*
 * Builds SQL text pieces and reads entity mapping metadata. It maps comparison kinds to operators,
 * formats IN lists from comma text through FPArray, and resolves table names, primary keys and
 * mapped properties by reading AttrInfo through reflection. A property without the attribute
 * counts as a default AttrInfo everywhere here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using LordaVia.Common;

namespace LordaVia.Data
{
    /// <summary>
    /// 数据库SQL生成辅助类
    /// </summary>
    public class DbUtils
    {
        /// <summary>
        /// 比较条件的运算符
        /// </summary>
        public static string GetWhereTypeString(WhereType whereType)
        {
            switch (whereType)
            {
                case WhereType.Neq: return "<>";
                case WhereType.Gt: return ">";
                case WhereType.Gte: return ">=";
                case WhereType.Lt: return "<";
                case WhereType.Lte: return "<=";
                // Equal and every kind not listed above, including In and Like, fall through to
                // "=".
                default: return "=";
            }
        }

        /// <summary>
        /// IN()的逗号列表：数字原样，其他项加引号，没有项时返回空字符串
        /// </summary>
        public static string FormatInString(string str)
        {
            string result = "";
            foreach (string item in FPArray.SplitString(str))
            {
                decimal number;
                // Only a leading sign and a decimal point are allowed, with invariant culture, so
                // "12" and "-3.5" stay bare while "1e3", "1,000" and " 5" are quoted, because
                // items are not trimmed.
                bool isnumber = decimal.TryParse(item, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number);
                // Text items are wrapped in single quotes with inner quotes doubled: "a,O'k,2"
                // gives 'a','O''k',2. Empty input gives "".
                result = FPArray.Append(result, isnumber ? item : "'" + item.Replace("'", "''") + "'");
            }
            return result;
        }

        /// <summary>
        /// 字符串值原样返回：调用方已把单引号写成两个，Oracle字符串字面量无需再转义；
        /// 给定的SQL没有ESCAPE子句，%和_保持其在LIKE中的含义
        /// </summary>
        public static string RegEsc(string str)
        {
            return str;
        }

        /// <summary>
        /// 实体的表名：类的特性指定，否则为类名
        /// </summary>
        public static string GetModelTable(Type type)
        {
            AttrInfo attr = (AttrInfo)Attribute.GetCustomAttribute(type, typeof(AttrInfo));
            // An attribute that has an empty TableName also falls back to the class name.
            return attr != null && !string.IsNullOrEmpty(attr.TableName) ? attr.TableName : type.Name;
        }

        /// <summary>
        /// 属性的映射信息
        /// </summary>
        public static AttrInfo GetAttrInfo(PropertyInfo prop)
        {
            // A property without the attribute gets a fresh instance on each call, with
            // IsBindField true and all other flags false.
            return (AttrInfo)Attribute.GetCustomAttribute(prop, typeof(AttrInfo)) ?? new AttrInfo();
        }

        /// <summary>
        /// 主键属性，按声明顺序
        /// </summary>
        public static List<PropertyInfo> GetPrimaryKeyInfo(Type type)
        {
            // GetProperties has no fixed order, so sorting by metadata token keeps a multi-column
            // key in a stable order.
            return type.GetProperties().Where(prop => GetAttrInfo(prop).IsPrimaryKey).OrderBy(prop => prop.MetadataToken).ToList();
        }

        /// <summary>
        /// 从连接表映射的属性：属性名 → 映射信息
        /// </summary>
        public static Dictionary<string, AttrInfo> GetLeftJoinList(Type type)
        {
            // The key is the IsMap flag, not IsLeftJoin. Entries are keyed by property name, and
            // GetAttrInfo runs again for each value.
            return type.GetProperties().Where(prop => GetAttrInfo(prop).IsMap).ToDictionary(prop => prop.Name, prop => GetAttrInfo(prop));
        }
    }
}
