/*
 * Plain data types that describe one item of generated SQL. A SqlParam pairs a SqlType, which says
 * how the item is joined or used, with a WhereType comparison, a name and a value.
 * DbUtils.GetWhereTypeString turns the comparison kinds into operators.
 */
namespace LordaVia.Data
{
    /// <summary>
    /// SQL条件参数
    /// </summary>
    public class SqlParam
    {
        /// <summary>
        /// Stores all four arguments as given, with no checks, and every property remains settable
        /// afterward.
        /// </summary>
        public SqlParam(SqlType sqlType, string paramName, WhereType whereType, object value)
        {
            SqlType = sqlType;
            ParamName = paramName;
            WhereType = whereType;
            Value = value;
        }

        public string ParamName { get; set; }
        public SqlType SqlType { get; set; }
        public WhereType WhereType { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// SQL参数类型：AND、OR连接条件，SetField设置字段，SqlOrderBy排序(值为ASC或DESC)
    /// </summary>
    public enum SqlType
    {
        AND,
        OR,
        SetField,
        SqlOrderBy
    }

    /// <summary>
    /// 条件类型，Otherwise时参数名为SQL原文
    /// </summary>
    public enum WhereType
    {
        /// <summary>
        /// Equal is declared first, so it has the value 0, which is also the default of an unset
        /// WhereType.
        /// </summary>
        Equal,
        Otherwise,
        In,
        NotIn,
        Like,
        NotLike,
        Contain,
        ContainOrEmpty,
        NotContain,
        IsNull,
        IsNotNull,
        IsNullOrEmpty,
        EqOrEmpty,
        Gt,
        Gte,
        Lt,
        Lte,
        Neq
    }

    /// <summary>
    /// 排序方式
    /// </summary>
    public enum OrderBy
    {
        ASC,
        DESC
    }
}
