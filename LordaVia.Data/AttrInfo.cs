/*
 * Attribute placed on entity classes and properties to carry table and column mapping flags, which
 * DbUtils reads through reflection. Properties that lack it are treated as a default instance.
 */
using System;

namespace LordaVia.Data
{
    /// <summary>
    /// 实体类(表名)及属性(字段)的映射特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class AttrInfo : Attribute
    {
        /// <summary>
        /// Each attribute instance owns its own GuidInfo, and IsGuid reads and writes that object's
        /// flag.
        /// </summary>
        private GuidInfo m_guid = new GuidInfo();

        public string ColName { get; set; }
        public string TableName { get; set; }
        public int Number { get; set; }
        /// <summary>
        /// Defaults to true, so a property counts as bound unless the attribute sets it to false.
        /// </summary>
        public bool IsBindField { get; set; } = true;
        public bool IsPrimaryKey { get; set; }
        public bool IsIdentity { get; set; }
        public bool IsTempField { get; set; }
        public bool IsNtext { get; set; }
        public bool IsMap { get; set; }
        public bool IsLeftJoin { get; set; }
        public bool IsGuid { get { return m_guid.IsGuid; } set { m_guid.IsGuid = value; } }
        public GuidInfo GUID { get { return m_guid; } }

        /// <summary>
        /// GUID标识字段，每次插入取新值
        /// </summary>
        public class GuidInfo
        {
            public bool IsGuid { get; set; }
            /// <summary>
            /// Each read creates a new Guid in hyphenated 36-character form, so two reads of Value
            /// never match and callers must read it once per insert.
            /// </summary>
            public string Value { get { return Guid.NewGuid().ToString(); } }
        }
    }
}
