/*
 * Builds Access SQL text for the OleDb provider from SqlParam condition lists and
 * attribute-annotated model types, and creates the OleDbParameter objects that some of that text
 * refers to. The four CreateWhere overloads share one branch layout keyed on WhereType. They
 * differ in whether the final comparison value is inlined or passed as a parameter, whether
 * quoting follows T's property types, and whether columns are qualified with a table name. The
 * statement builders resolve the table through DbUtils.GetModelTable, prefix it with m_db_prefix
 * and call a CreateWhere overload for the condition. Builders that take a parameter list append to
 * it as placeholders are written, which matters because OleDb binds parameters by position rather
 * than by name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Data.Common;
using System.Data.OleDb;
using System.Data;
using System.Reflection;
using LordaVia.Common;

namespace LordaVia.Data
{
    /// <summary>
    /// Access数据库提供者
    /// </summary>
    [Serializable]
    internal partial class AccessProvider : IDbProvider
    {
        /// <summary>
        /// Table-name prefix for this instance. It is prepended to every table name taken from a
        /// model, to join aliases and to mapped columns. It also replaces the text FP_ in explicit
        /// table names given to CreateSelect ordering and to CreateTable. It is set only by the
        /// constructor and never changed afterwards.
        /// </summary>
        private string m_db_prefix = "";
        /// <summary>
        /// 值只是一个[字段名]时与该字段比较，其他值按值处理
        /// </summary>
        private static readonly Regex FieldValue = new Regex(@"^\[[^\[\]]+\]$");
        /// <summary>
        /// Access数据库提供者
        /// </summary>
        public AccessProvider(string db_prefix)
        {
            // The prefix is stored as given, with no trimming. With prefix 'lv_', a model table
            // 'user' becomes [lv_user] in every statement built here.
            this.m_db_prefix = db_prefix;
        }

        /// <summary>
        /// 返回一个Access的DbProviderFactory
        /// </summary>
        /// <returns>一个Access的DbProviderFactory</returns>
        public DbProviderFactory Instance()
        {
            // Returns the shared OleDb factory singleton. Connections, commands and parameters
            // created from it are therefore OleDb types, the same family as the OleDbParameter
            // objects that the MakeParam overloads return.
            return OleDbFactory.Instance;
        }

        /// <summary>
        /// 反向生成Parameters集合
        /// </summary>
        public void DeriveParameters(IDbCommand cmd)
        {
            // Only OleDbCommand instances are handled. Any other IDbCommand is returned from
            // without error, and its Parameters collection stays exactly as it was.
            if (cmd is OleDbCommand)
            {
                // OleDbCommandBuilder asks the data source to describe the command and fills
                // cmd.Parameters from that description. The command therefore needs a usable
                // connection at this point.
                OleDbCommandBuilder.DeriveParameters(cmd as OleDbCommand);
            }
        }

        /// <summary>
        /// 是否收缩数据库
        /// </summary>
        public bool IsShrinkData()
        {
            // Constant answer for this provider. It does not depend on the prefix or any other
            // instance state.
            return true;
        }

        /// <summary>
        /// 是否调用存储过程
        /// </summary>
        public bool IsStoreProc()
        {
            // Constant false for this provider. This fits the Create methods below, which all
            // produce plain SQL text rather than procedure calls.
            return false;
        }

        /// <summary>
        /// 得到运行库特定的DbParameter对象，只用于输出参数
        /// </summary>
        public DbParameter MakeOutParam(string ParamName, DbType DbType, int Size)
        {
            // Delegates with a null value. Because the direction is Output, the five-argument
            // overload then skips assigning Value, leaving it for the command to fill when it
            // runs.
            return this.MakeParam(ParamName, DbType, Size, ParameterDirection.Output, null);
        }

        /// <summary>
        /// 得到运行库特定的IDataParameter对象，用于各种输出参数
        /// </summary>
        public DbParameter MakeParam(string ParamName, DbType DbType, Int32 Size, ParameterDirection Direction, object Value)
        {
            // Builds the parameter in two stages. First the three-argument overload normalises the
            // name and applies the type and any positive size; then the direction and value are
            // set on the result.
            DbParameter param;

            param = MakeParam(ParamName, DbType, Size);
            param.Direction = Direction;
            // Value is assigned in every case except Output with a null value. For example,
            // InputOutput with null still sets Value to null, and Input with 5 sets 5, while
            // Output with null leaves the parameter's value untouched.
            if (!((Direction == ParameterDirection.Output) && (Value == null)))
                param.Value = Value;

            return param;
        }

        /// <summary>
        /// 得到运行库特定的IDataParameter对象，用于各种输入输出参数
        /// </summary>
        public DbParameter MakeParam(string ParamName, object Value)
        {
            // Normalises the name to exactly one leading '@'. Leading ':' characters are stripped
            // first, then '@', then '?', so ':id', '@id', '?id' and '@@id' all become '@id'. The
            // trims run in that fixed order, so a name mixing prefixes such as '@:id' only loses
            // its '@' and comes out as '@:id'.
            ParamName = "@" + ParamName.TrimStart(':').TrimStart('@').TrimStart('?');
            // No DbType is given here, so OleDbParameter infers the type from the runtime type of
            // Value.
            return new OleDbParameter(ParamName, Value);
        }

        /// <summary>
        /// 得到运行库特定的IDataParameter对象，用于查询返回参数
        /// </summary>
        public DbParameter MakeParam(string ParamName, DbType DbType)
        {
            // A size of 0 means no explicit size. The three-argument overload then leaves Size at
            // the parameter's default.
            return MakeParam(ParamName, DbType, 0);
        }

        /// <summary>
        ///  得到运行库特定的IDataParameter对象，用于查询返回参数
        /// </summary>
        public DbParameter MakeParam(string ParamName, DbType DbType, Int32 Size)
        {            
            // Uses the same name normalisation as the (name, value) overload, so ':total' and
            // '?total' both become '@total'.
            ParamName = "@" + ParamName.TrimStart(':').TrimStart('@').TrimStart('?');
            
            OleDbParameter param;
            // Size is set only when it is positive. Zero or a negative value leaves OleDbParameter
            // to choose its size from the DbType.
            if (Size > 0)
                param = new OleDbParameter { ParameterName = ParamName, DbType = DbType, Size = Size };
            else
                param = new OleDbParameter { ParameterName = ParamName, DbType = DbType };

            return param;
        }

        /// <summary>
        /// 创建Where语句
        /// [id]=1		
        /// [id]=1|[title]=2		
        /// [id]=1|[title]>2		
        /// [id]>=1|[title]&lt;2
        /// [id]&lt;=1|[title]&lt;&gt;2
        /// [id]>1|[title]=2
        /// ((([id]=1|[title]>2)&amp;[title]<>3)|[id]>90)|(([id]=1|[title]<>2)&[title]>3)		
        /// </summary>
        public string CreateWhere(params SqlParam[] sqlparams)
        {
            // Every comparison value is written inline into the text, and no parameters are
            // created. Each SqlParam adds one fragment, preceded by its own connective. For two
            // params A (And) then B (Or), the result is 'A OR B': the connective belongs to the
            // param it precedes, and A's And is never written because the builder is still empty.
            // When no param yields a condition, the empty string is returned.
            StringBuilder str = new StringBuilder();

            foreach (SqlParam param in sqlparams)
            {
                // The LiteralText and OrderBy SqlTypes do not describe conditions. They carry SET
                // values and sort columns that CreateUpdate and CreateSelect read for themselves,
                // so they are skipped here before any connective is written.
                if (param.SqlType == SqlType.LiteralText || param.SqlType == SqlType.OrderBy)
                {
                    continue;
                }
                else if (param.SqlType == SqlType.And && str.Length > 0)
                {
                    // A connective is appended only once something has been written, so the first
                    // usable condition never starts with a dangling AND or OR.
                    str.Append(" AND ");
                }
                else if (param.SqlType == SqlType.Or && str.Length > 0)
                {
                    str.Append(" OR ");
                }

                // WhereType.LiteralText appends ParamName verbatim as a raw SQL fragment, for
                // example '[hits]>[limit]*2'. No brackets, quoting, grouping or table
                // qualification are applied, and Value is never read for such params.
                if (param.WhereType == WhereType.LiteralText)
                {
                    str.Append(param.ParamName);
                    continue;
                }
                // A '(' at the start of ParamName opens a group before the condition, and a ')' at
                // its end sets left_flag so the group is closed after it. For example, the names
                // '([id]' and '[title])' on two consecutive params wrap both conditions in one
                // pair. Because StartsWith and EndsWith test a single character, only one
                // parenthesis is written per side, however many the name carries.
                if (param.ParamName.StartsWith("("))
                {
                    str.Append("(");
                }
                bool left_flag = false;
                if (param.ParamName.EndsWith(")"))
                {
                    left_flag = true;
                }
                // Strips the grouping parentheses and then the outer brackets. A name shaped like
                // '[data[color]]' is reduced to 'data[color', which the next step splits into a
                // column and a sub-key.
                string WhereKey = param.ParamName.TrimStart('(').TrimEnd(')').TrimStart('[').TrimEnd(']');
                string SubKey = "";
                // The split happens only when a '[' appears after position 0. For example,
                // 'data[color' gives WhereKey 'data' and SubKey 'color'. The sub-key selects
                // matching inside text stored as quoted "key":"value" pairs: '*' means any key,
                // '#' means the key name itself, and any other text names the key to look under.
                if (WhereKey.IndexOf('[') > 0)
                {
                    string[] arrWhere = FPArray.SplitString(WhereKey, "[");
                    WhereKey = arrWhere[0];
                    SubKey = arrWhere[1];
                }
                // Single quotes are doubled so the value can sit inside a quoted SQL literal; for
                // example, O'Neil becomes O''Neil. Value.ToString() runs here for every condition
                // type, so Value must not be null, even for the IsNull-style checks that never use
                // it.
                string WhereValue = param.Value.ToString().Replace("'", "''");

                // A value that is exactly one bracketed name, such as '[cost]', is written as a
                // column reference, giving [price] followed by the operator and [cost]. Array and
                // Array2 are excluded so that a bracketed value there is still searched as text.
                if (FieldValue.IsMatch(WhereValue) && param.WhereType != WhereType.Array && param.WhereType != WhereType.Array2)
                {
                    str.AppendFormat("[{0}]{1}{2}", WhereKey, DbUtils.GetWhereTypeString(param.WhereType), DbUtils.RegEsc(WhereValue));
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // In: DbUtils.FormatInString turns the raw value text into the list placed inside
                // IN(). When that yields nothing, '1=0' is written instead, a condition no row
                // satisfies, rather than an empty IN().
                if (param.WhereType == WhereType.In)
                {
                    string in_string = DbUtils.FormatInString(param.Value.ToString());
                    if (!string.IsNullOrEmpty(in_string))
                    {
                        str.AppendFormat("[{0}] IN({1})", WhereKey, in_string);
                    }
                    else
                    {
                        str.Append("1=0");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // NotIn also lets NULL columns through, because in SQL 'NOT IN' on a NULL column
                // is never true. An empty list writes '1=1', so nothing is excluded.
                if (param.WhereType == WhereType.NotIn)
                {
                    string in_string = DbUtils.FormatInString(param.Value.ToString());
                    if (!string.IsNullOrEmpty(in_string))
                    {
                        str.AppendFormat("([{0}] NOT IN({1}) OR [{0}] IS NULL)", WhereKey, in_string);
                    }
                    else
                    {
                        str.Append("1=1");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // Array is an any-of substring search. The value is split on comma, pipe,
                // semicolon and space, and each piece, passed through DbUtils.RegEsc, becomes a
                // LIKE '%piece%' term joined with OR. For example, 'red blue' on [tags] gives
                // ([tags] LIKE '%red%' OR [tags] LIKE '%blue%'). A single piece is written without
                // the outer parentheses.
                if (param.WhereType == WhereType.Array)
                {
                    // An empty value writes '1=0', so an empty Array search matches no row at all.
                    if (param.Value.ToString() != "")
                    {
                        string[] arrWhereValue = FPArray.SplitString(WhereValue, new string[] { ",", "|", ";", " " });
                        string str1 = "";
                        foreach (string val in arrWhereValue)
                        {
                            if (str1 != "")
                            {
                                str1 += " OR ";
                            }
                            if (SubKey != "")
                            {
                                if (SubKey == "*")
                                {
                                    // '*' sub-key: the piece must occur inside some quoted value
                                    // that follows '":"', whichever key that value belongs to.
                                    str1 += string.Format("[{0}] LIKE '%\":\"%{1}%\"%'", WhereKey, DbUtils.RegEsc(val));
                                }
                                else if (SubKey == "#")
                                {
                                    // '#' sub-key: the piece is searched in key names, that is,
                                    // inside a quoted string that is followed by ':"'.
                                    str1 += string.Format("[{0}] LIKE '%\"%{1}%\":\"%'", WhereKey, DbUtils.RegEsc(val));
                                }
                                else
                                {
                                    // Named sub-key: the piece must occur within the value stored
                                    // under that key. For SubKey 'color' and piece 'red', the term
                                    // is [data] LIKE '%"color":"%red%"%'.
                                    str1 += string.Format("[{0}] LIKE '%\"{1}\":\"%{2}%\"%'", WhereKey, SubKey, DbUtils.RegEsc(val));
                                }
                            }
                            else
                            {
                                // With no sub-key, the piece may appear anywhere in the column
                                // text.
                                str1 += string.Format("[{0}] LIKE '%{1}%'", WhereKey, DbUtils.RegEsc(val));
                            }
                        }
                        if (arrWhereValue.Length > 1)
                        {
                            str1 = "(" + str1 + ")";
                        }
                        str.Append(str1);
                    }
                    else
                    {
                        str.Append("1=0");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // Array2 is the negation of Array. Every piece must be absent, so the NOT LIKE
                // terms are joined with AND, and rows whose column is NULL also pass. An empty
                // value writes '1=1', which excludes nothing.
                if (param.WhereType == WhereType.Array2)
                {
                    if (param.Value.ToString() != "")
                    {
                        string[] arrWhereValue = FPArray.SplitString(WhereValue, new string[] { ",", "|", ";", " " });
                        string str1 = "";
                        foreach (string val in arrWhereValue)
                        {
                            if (str1 != "")
                            {
                                str1 += " AND ";
                            }
                            if (SubKey != "")
                            {
                                if (SubKey == "*")
                                {
                                    // '*' sub-key, negated: no stored value under any key may
                                    // contain the piece.
                                    str1 += string.Format("[{0}] NOT LIKE '%\":\"%{1}%\"%'", WhereKey, DbUtils.RegEsc(val));
                                }
                                else if (SubKey == "#")
                                {
                                    str1 += string.Format("[{0}] NOT LIKE '%\"%{1}%\":\"%'", WhereKey, DbUtils.RegEsc(val));
                                }
                                else
                                {
                                    // Named sub-key, negated: the value under that key must not
                                    // contain the piece. Rows lacking the key entirely also
                                    // satisfy this term.
                                    str1 += string.Format("[{0}] NOT LIKE '%\"{1}\":\"%{2}%\"%'", WhereKey, SubKey, DbUtils.RegEsc(val));
                                }
                            }
                            else
                            {
                                str1 += string.Format("[{0}] NOT LIKE '%{1}%'", WhereKey, DbUtils.RegEsc(val));
                            }
                        }
                        // Several pieces are wrapped as ((a AND b) OR [col] IS NULL), and a single
                        // piece as (a OR [col] IS NULL). In both shapes the NULL test applies to
                        // the whole group, since NOT LIKE on a NULL column is not true.
                        if (arrWhereValue.Length > 1)
                        {
                            str1 = string.Format("(({0}) OR [{1}] IS NULL)", str1, WhereKey);
                        }
                        else
                        {
                            str1 = string.Format("({0} OR [{1}] IS NULL)", str1, WhereKey);
                        }
                        str.Append(str1);
                    }
                    else
                    {
                        str.Append("1=1");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // ArrayJoin: the column holds a comma-joined list, and the value is a comma list
                // whose items are matched with OR. Without a sub-key, the column is wrapped in
                // commas so that only whole items match. A column '15,20' becomes ',15,20,', which
                // contains ',15,' but not ',5,', so a search for 5 does not hit 15.
                if (param.WhereType == WhereType.ArrayJoin)
                {
                    string str1 = "";
                    foreach (string val in FPArray.SplitString(WhereValue, ","))
                    {
                        if (str1 != "")
                        {
                            str1 += " OR ";
                        }
                        if (SubKey != "")
                        {
                            if (SubKey == "*")
                            {
                                // '*' sub-key: three patterns cover the item sitting between
                                // commas, at the start, or at the end of some quoted value in the
                                // stored text.
                                str1 += string.Format("([{0}] LIKE '%\":\"%,{1},%\"%' OR [{0}] LIKE '%\":\"{1},%\"%' OR [{0}] LIKE '%\":\"%,{1}\"%')", WhereKey, DbUtils.RegEsc(val));
                            }
                            else if (SubKey == "#")
                            {
                                // '#' sub-key here only checks that a key named after the item
                                // exists; its stored value is ignored.
                                str1 += string.Format("[{0}] LIKE '%\"{1}\":\"%'", WhereKey, DbUtils.RegEsc(val));
                            }
                            else
                            {
                                // Named sub-key: the same three positions are tested, but only
                                // within the value stored under SubKey.
                                str1 += string.Format("([{0}] LIKE '%\"{1}\":\"%,{2},%\"%' OR [{0}] LIKE '%\"{1}\":\"{2},%\"%' OR [{0}] LIKE '%\"{1}\":\"%,{2}\"%')", WhereKey, SubKey, DbUtils.RegEsc(val));
                            }
                        }
                        else
                        {
                            str1 += string.Format("(','+[{0}]+',') LIKE '%,{1},%'", WhereKey, DbUtils.RegEsc(val));
                        }
                    }
                    // When the split produced no items, nothing was built, and '1=0' is written so
                    // the condition matches no row.
                    if (str1 != "")
                    {
                        str.AppendFormat("({0})", str1);
                    }
                    else
                    {
                        str.AppendFormat("1=0");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // ArrayJoinOne widens ArrayJoin so that a row also matches when its list is empty
                // or NULL. With a sub-key, it also matches when the stored value is the empty
                // string "". Records that list nothing are thus treated as matching every item.
                if (param.WhereType == WhereType.ArrayJoinOne)
                {
                    string str1 = "";
                    foreach (string val in FPArray.SplitString(WhereValue, ","))
                    {
                        if (str1 != "")
                        {
                            str1 += " OR ";
                        }
                        if (SubKey != "")
                        {
                            if (SubKey == "*")
                            {
                                str1 += string.Format("([{0}] LIKE '%\":\"%,{1},%\"%' OR [{0}] LIKE '%\":\"{1},%\"%' OR [{0}] LIKE '%\":\"%,{1}\"%' OR [{0}] LIKE '%\":\"\"%')", WhereKey, DbUtils.RegEsc(val));
                            }
                            else if (SubKey == "#")
                            {
                                str1 += string.Format("[{0}] LIKE '%\"{1}\":\"%'", WhereKey, DbUtils.RegEsc(val));
                            }
                            else
                            {
                                str1 += string.Format("([{0}] LIKE '%\"{1}\":\"%,{2},%\"%' OR [{0}] LIKE '%\"{1}\":\"{2},%\"%' OR [{0}] LIKE '%\"{1}\":\"%,{2}\"%' OR [{0}] LIKE '%\"{1}\":\"\"%')", WhereKey, SubKey, DbUtils.RegEsc(val));
                            }
                        }
                        else
                        {
                            // For item 4, the condition holds for a column '2,4', an empty column
                            // or a NULL column, but not for a column '14'.
                            str1 += string.Format("((','+[{0}]+',') LIKE '%,{1},%' OR [{0}]='' OR [{0}] IS NULL)", WhereKey, DbUtils.RegEsc(val));
                        }
                    }
                    if (str1 != "")
                    {
                        str.AppendFormat("({0})", str1);
                    }
                    else
                    {
                        str.AppendFormat("1=0");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // ArrayNotJoin requires that none of the items appear in the list. The NOT LIKE
                // terms for the items are joined with AND, and NULL columns are let through by a
                // trailing IS NULL. When the split yields no items, '1=1' is written.
                if (param.WhereType == WhereType.ArrayNotJoin)
                {
                    string str1 = "";
                    foreach (string val in FPArray.SplitString(WhereValue, ","))
                    {
                        if (str1 != "")
                        {
                            str1 += " AND ";
                        }
                        if (SubKey != "")
                        {
                            if (SubKey == "*")
                            {
                                str1 += string.Format("([{0}] NOT LIKE '%\":\"%,{1},%\"%' AND [{0}] NOT LIKE '%\":\"{1},%\"%' AND [{0}] NOT LIKE '%\":\"%,{1}\"%')", WhereKey, DbUtils.RegEsc(val));
                            }
                            else if (SubKey == "#")
                            {
                                str1 += string.Format("[{0}] NOT LIKE '%\"{1}\":\"%'", WhereKey, DbUtils.RegEsc(val));
                            }
                            else
                            {
                                str1 += string.Format("([{0}] NOT LIKE '%\"{1}\":\"%,{2},%\"%' AND [{0}] NOT LIKE '%\"{1}\":\"{2},%\"%' AND [{0}] NOT LIKE '%\"{1}\":\"%,{2}\"%')", WhereKey, SubKey, DbUtils.RegEsc(val));
                            }
                        }
                        else
                        {
                            // For item 4, a column '2,44' passes because ',2,44,' has no ',4,',
                            // while a column '4' fails.
                            str1 += string.Format("(','+[{0}]+',') NOT LIKE '%,{1},%'", WhereKey, DbUtils.RegEsc(val));
                        }
                    }
                    // The IS NULL test is wrapped around the whole AND group, so a NULL column
                    // satisfies the condition whatever the items are.
                    if (str1 != "")
                    {
                        str.AppendFormat("(({0}) OR [{1}] IS NULL)", str1, WhereKey);
                    }
                    else
                    {
                        str.AppendFormat("1=1");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // IsNull and the three checks after it ignore the value. Their key may name
                // several columns separated by commas. For example, '[a,b]' with IsNull gives ([a]
                // IS NULL AND [b] IS NULL ), with the trailing space inside each term coming from
                // the format string.
                if (param.WhereType == WhereType.IsNull)
                {
                    string[] arrKey = FPArray.SplitString(WhereKey, ",");
                    if (arrKey.Length > 1)
                    {
                        string temp = "";
                        foreach (string val in arrKey)
                        {
                            if (temp != "")
                            {
                                temp += " AND ";
                            }
                            temp += string.Format("[{0}] IS NULL ", val);
                        }
                        str.Append("(" + temp + ")");
                    }
                    else
                    {
                        str.AppendFormat("[{0}] IS NULL", WhereKey);
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // IsNotNull uses the same multi-column form; every listed column must be non-NULL.
                if (param.WhereType == WhereType.IsNotNull)
                {
                    string[] arrKey = FPArray.SplitString(WhereKey, ",");
                    if (arrKey.Length > 1)
                    {
                        string temp = "";
                        foreach (string val in arrKey)
                        {
                            if (temp != "")
                            {
                                temp += " AND ";
                            }
                            temp += string.Format("[{0}] IS NOT NULL ", val);
                        }
                        str.Append("(" + temp + ")");
                    }
                    else
                    {
                        str.AppendFormat("[{0}] IS NOT NULL", WhereKey);
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // IsNullOrEmpty treats NULL and the empty string alike for each column. With
                // several columns, all of them must be blank.
                if (param.WhereType == WhereType.IsNullOrEmpty)
                {
                    string[] arrKey = FPArray.SplitString(WhereKey, ",");
                    if (arrKey.Length > 1)
                    {
                        string temp = "";
                        foreach (string val in arrKey)
                        {
                            if (temp != "")
                            {
                                temp += " AND ";
                            }
                            temp += string.Format("([{0}] IS NULL OR [{0}]='')", val);
                        }
                        str.Append("(" + temp + ")");
                    }
                    else
                    {
                        str.AppendFormat("([{0}] IS NULL OR [{0}]='')", WhereKey);
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // IsEmpty matches only the empty string; a NULL column does not satisfy [col]=''.
                if (param.WhereType == WhereType.IsEmpty)
                {
                    string[] arrKey = FPArray.SplitString(WhereKey, ",");
                    if (arrKey.Length > 1)
                    {
                        string temp = "";
                        foreach (string val in arrKey)
                        {
                            if (temp != "")
                            {
                                temp += " AND ";
                            }
                            temp += string.Format("[{0}]=''", val);
                        }
                        str.Append("(" + temp + ")");
                    }
                    else
                    {
                        str.AppendFormat("[{0}]=''", WhereKey);
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // Any other WhereType with a sub-key becomes an exact-value LIKE inside the stored
                // text, and the WhereType's own operator is not used. For SubKey 'color' and value
                // 'red', the result is [data] LIKE '%"color":"red"%'.
                if (SubKey != "")
                {
                    if (SubKey == "*")
                    {
                        // '*': some key holds exactly the given value.
                        str.AppendFormat("[{0}] LIKE '%\":\"{1}\"%'", WhereKey, DbUtils.RegEsc(WhereValue));
                    }
                    else if (SubKey == "#")
                    {
                        // '#': a key equal to the value exists, whatever it holds.
                        str.AppendFormat("[{0}] LIKE '%\"{1}\":\"%'", WhereKey, DbUtils.RegEsc(WhereValue));
                    }
                    else
                    {
                        str.AppendFormat("[{0}] LIKE '%\"{1}\":\"{2}\"%'", WhereKey, SubKey, DbUtils.RegEsc(WhereValue));
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // Plain comparison. Quoting follows the runtime type of Value: strings and
                // DateTime values are quoted, while other types such as numbers are written bare.
                // An int 5 therefore gives [n] followed by the operator and 5, and a string "5"
                // gives the same with '5'.
                Type valType = param.Value.GetType();
                if (valType == typeof(string) || valType == typeof(DateTime) || valType == typeof(DateTime?))
                {
                    // For Like, NotLike, LikeLeft, LikeRight and Equal, rows with a NULL column
                    // are also admitted through an added OR [col] IS NULL. Every other WhereType
                    // leaves NULL rows out.
                    if (param.WhereType == WhereType.Like || param.WhereType == WhereType.NotLike || param.WhereType == WhereType.LikeLeft || param.WhereType == WhereType.LikeRight || param.WhereType == WhereType.Equal)
                    {
                        str.AppendFormat("([{0}]{1}'{2}' OR [{0}] IS NULL)", WhereKey, DbUtils.GetWhereTypeString(param.WhereType), DbUtils.RegEsc(WhereValue));
                    }
                    else
                    {
                        str.AppendFormat("[{0}]{1}'{2}'", WhereKey, DbUtils.GetWhereTypeString(param.WhereType), DbUtils.RegEsc(WhereValue));
                    }
                }
                else
                {
                    // Bare values still go through DbUtils.RegEsc and carry the doubled quotes
                    // from WhereValue.
                    if (param.WhereType == WhereType.Like || param.WhereType == WhereType.NotLike || param.WhereType == WhereType.LikeLeft || param.WhereType == WhereType.LikeRight || param.WhereType == WhereType.Equal)
                    {
                        str.AppendFormat("([{0}]{1}{2} OR [{0}] IS NULL)", WhereKey, DbUtils.GetWhereTypeString(param.WhereType), DbUtils.RegEsc(WhereValue));
                    }
                    else
                    {
                        str.AppendFormat("[{0}]{1}{2}", WhereKey, DbUtils.GetWhereTypeString(param.WhereType), DbUtils.RegEsc(WhereValue));
                    }
                }
                // Closes the group opened by a trailing ')' on the name. Each branch above does
                // the same before its continue, so every exit path keeps the parentheses balanced
                // for its own param.
                if (left_flag)
                {
                    str.Append(")");
                }
            }

            // The result is an empty string when no param produced a condition. Callers test for
            // that before writing WHERE.
            return str.ToString();
        }

        /// <summary>
        /// 创建Where条件
        /// [id]=1		
        /// [id]=1|[title]=2		
        /// [id]=1|[title]>2		
        /// [id]>=1|[title]&lt;2
        /// [id]&lt;=1|[title]&lt;&gt;2
        /// [id]>1|[title]=2
        /// ((([id]=1|[title]>2)&amp;[title]<>3)|[id]>90)|(([id]=1|[title]<>2)&[title]>3)		
        /// </summary>
        public string CreateWhere<T>(params SqlParam[] sqlparams)
        {
            // This overload uses the same branch layout as the inline CreateWhere above. The only
            // difference is in the final plain comparison, where quoting is decided by T's
            // declared property types instead of the runtime type of the value. No parameters are
            // created here, and all values are inlined.
            Type type = typeof(T);

            StringBuilder str = new StringBuilder();

            foreach (SqlParam param in sqlparams)
            {
                // LiteralText and OrderBy params are skipped here as well, before any connective
                // is written.
                if (param.SqlType == SqlType.LiteralText || param.SqlType == SqlType.OrderBy)
                {
                    continue;
                }
                else if (param.SqlType == SqlType.And && str.Length > 0)
                {
                    str.Append(" AND ");
                }
                else if (param.SqlType == SqlType.Or && str.Length > 0)
                {
                    str.Append(" OR ");
                }

                if (param.WhereType == WhereType.LiteralText)
                {
                    str.Append(param.ParamName);
                    continue;
                }
                // Grouping example: ParamName '(([id]' writes a single '(' and '[title]))' writes
                // a single ')', since only one character is tested at each end.
                if (param.ParamName.StartsWith("("))
                {
                    str.Append("(");
                }
                bool left_flag = false;
                if (param.ParamName.EndsWith(")"))
                {
                    left_flag = true;
                }
                // Another split example: '[extra[*]]' is trimmed to 'extra[*', giving WhereKey
                // 'extra' and SubKey '*'.
                string WhereKey = param.ParamName.TrimStart('(').TrimEnd(')').TrimStart('[').TrimEnd(']');
                string SubKey = "";
                if (WhereKey.IndexOf('[') > 0)
                {
                    string[] arrWhere = FPArray.SplitString(WhereKey, "[");
                    WhereKey = arrWhere[0];
                    SubKey = arrWhere[1];
                }
                // The quote doubling happens before any branch, so every inline literal below
                // carries doubled quotes.
                string WhereValue = param.Value.ToString().Replace("'", "''");

                // Field-to-field comparison: a value of '[end_date]' on [start_date] compares two
                // columns of the same row, whatever type T declares for them.
                if (FieldValue.IsMatch(WhereValue) && param.WhereType != WhereType.Array && param.WhereType != WhereType.Array2)
                {
                    str.AppendFormat("[{0}]{1}{2}", WhereKey, DbUtils.GetWhereTypeString(param.WhereType), DbUtils.RegEsc(WhereValue));
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // In and NotIn hand the raw Value text to FormatInString, not the quote-doubled
                // WhereValue, so any quoting of list items is left to that helper.
                if (param.WhereType == WhereType.In)
                {
                    string in_string = DbUtils.FormatInString(param.Value.ToString());
                    if (!string.IsNullOrEmpty(in_string))
                    {
                        str.AppendFormat("[{0}] IN({1})", WhereKey, in_string);
                    }
                    else
                    {
                        str.Append("1=0");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // As in the other overloads, an empty NotIn list gives '1=1' and a non-empty one
                // admits NULL columns.
                if (param.WhereType == WhereType.NotIn)
                {
                    string in_string = DbUtils.FormatInString(param.Value.ToString());
                    if (!string.IsNullOrEmpty(in_string))
                    {
                        str.AppendFormat("([{0}] NOT IN({1}) OR [{0}] IS NULL)", WhereKey, in_string);
                    }
                    else
                    {
                        str.Append("1=1");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // The split separators are mixed, so 'a;b|c' gives three pieces and three
                // OR-joined LIKE terms inside one pair of parentheses.
                if (param.WhereType == WhereType.Array)
                {
                    if (param.Value.ToString() != "")
                    {
                        string[] arrWhereValue = FPArray.SplitString(WhereValue, new string[] { ",", "|", ";", " " });
                        string str1 = "";
                        foreach (string val in arrWhereValue)
                        {
                            if (str1 != "")
                            {
                                str1 += " OR ";
                            }
                            if (SubKey != "")
                            {
                                if (SubKey == "*")
                                {
                                    str1 += string.Format("[{0}] LIKE '%\":\"%{1}%\"%'", WhereKey, DbUtils.RegEsc(val));
                                }
                                else if (SubKey == "#")
                                {
                                    str1 += string.Format("[{0}] LIKE '%\"%{1}%\":\"%'", WhereKey, DbUtils.RegEsc(val));
                                }
                                else
                                {
                                    str1 += string.Format("[{0}] LIKE '%\"{1}\":\"%{2}%\"%'", WhereKey, SubKey, DbUtils.RegEsc(val));
                                }
                            }
                            else
                            {
                                str1 += string.Format("[{0}] LIKE '%{1}%'", WhereKey, DbUtils.RegEsc(val));
                            }
                        }
                        if (arrWhereValue.Length > 1)
                        {
                            str1 = "(" + str1 + ")";
                        }
                        str.Append(str1);
                    }
                    else
                    {
                        str.Append("1=0");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // Example: 'x,y' on [note] gives (([note] NOT LIKE '%x%' AND [note] NOT LIKE
                // '%y%') OR [note] IS NULL), with each piece passed through DbUtils.RegEsc.
                if (param.WhereType == WhereType.Array2)
                {
                    if (param.Value.ToString() != "")
                    {
                        string[] arrWhereValue = FPArray.SplitString(WhereValue, new string[] { ",", "|", ";", " " });
                        string str1 = "";
                        foreach (string val in arrWhereValue)
                        {
                            if (str1 != "")
                            {
                                str1 += " AND ";
                            }
                            if (SubKey != "")
                            {
                                if (SubKey == "*")
                                {
                                    str1 += string.Format("[{0}] NOT LIKE '%\":\"%{1}%\"%'", WhereKey, DbUtils.RegEsc(val));
                                }
                                else if (SubKey == "#")
                                {
                                    str1 += string.Format("[{0}] NOT LIKE '%\"%{1}%\":\"%'", WhereKey, DbUtils.RegEsc(val));
                                }
                                else
                                {
                                    str1 += string.Format("[{0}] NOT LIKE '%\"{1}\":\"%{2}%\"%'", WhereKey, SubKey, DbUtils.RegEsc(val));
                                }
                            }
                            else
                            {
                                str1 += string.Format("[{0}] NOT LIKE '%{1}%'", WhereKey, DbUtils.RegEsc(val));
                            }
                        }
                        if (arrWhereValue.Length > 1)
                        {
                            str1 = string.Format("(({0}) OR [{1}] IS NULL)", str1, WhereKey);
                        }
                        else
                        {
                            str1 = string.Format("({0} OR [{1}] IS NULL)", str1, WhereKey);
                        }
                        str.Append(str1);
                    }
                    else
                    {
                        str.Append("1=1");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // ArrayJoin items are split on commas only, unlike Array, so a space inside an
                // item is kept as part of that item.
                if (param.WhereType == WhereType.ArrayJoin)
                {
                    string str1 = "";
                    foreach (string val in FPArray.SplitString(WhereValue, ","))
                    {
                        if (str1 != "")
                        {
                            str1 += " OR ";
                        }
                        if (SubKey != "")
                        {
                            if (SubKey == "*")
                            {
                                str1 += string.Format("([{0}] LIKE '%\":\"%,{1},%\"%' OR [{0}] LIKE '%\":\"{1},%\"%' OR [{0}] LIKE '%\":\"%,{1}\"%')", WhereKey, DbUtils.RegEsc(val));
                            }
                            else if (SubKey == "#")
                            {
                                str1 += string.Format("[{0}] LIKE '%\"{1}\":\"%'", WhereKey, DbUtils.RegEsc(val));
                            }
                            else
                            {
                                // For SubKey 'roles' and item 7, the value under "roles" may be
                                // '…,7,…', '7,…' or '…,7'.
                                str1 += string.Format("([{0}] LIKE '%\"{1}\":\"%,{2},%\"%' OR [{0}] LIKE '%\"{1}\":\"{2},%\"%' OR [{0}] LIKE '%\"{1}\":\"%,{2}\"%')", WhereKey, SubKey, DbUtils.RegEsc(val));
                            }
                        }
                        else
                        {
                            str1 += string.Format("(','+[{0}]+',') LIKE '%,{1},%'", WhereKey, DbUtils.RegEsc(val));
                        }
                    }
                    if (str1 != "")
                    {
                        str.AppendFormat("({0})", str1);
                    }
                    else
                    {
                        str.AppendFormat("1=0");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // ArrayJoinOne: the same item matching as ArrayJoin, with extra alternatives that
                // also accept empty or NULL lists.
                if (param.WhereType == WhereType.ArrayJoinOne)
                {
                    string str1 = "";
                    foreach (string val in FPArray.SplitString(WhereValue, ","))
                    {
                        if (str1 != "")
                        {
                            str1 += " OR ";
                        }
                        if (SubKey != "")
                        {
                            if (SubKey == "*")
                            {
                                str1 += string.Format("([{0}] LIKE '%\":\"%,{1},%\"%' OR [{0}] LIKE '%\":\"{1},%\"%' OR [{0}] LIKE '%\":\"%,{1}\"%' OR [{0}] LIKE '%\":\"\"%')", WhereKey, DbUtils.RegEsc(val));
                            }
                            else if (SubKey == "#")
                            {
                                str1 += string.Format("[{0}] LIKE '%\"{1}\":\"%'", WhereKey, DbUtils.RegEsc(val));
                            }
                            else
                            {
                                str1 += string.Format("([{0}] LIKE '%\"{1}\":\"%,{2},%\"%' OR [{0}] LIKE '%\"{1}\":\"{2},%\"%' OR [{0}] LIKE '%\"{1}\":\"%,{2}\"%' OR [{0}] LIKE '%\"{1}\":\"\"%')", WhereKey, SubKey, DbUtils.RegEsc(val));
                            }
                        }
                        else
                        {
                            // The empty and NULL alternatives are repeated for every item. They
                            // give the same result whichever item they sit next to in the OR
                            // chain.
                            str1 += string.Format("((','+[{0}]+',') LIKE '%,{1},%' OR [{0}]='' OR [{0}] IS NULL)", WhereKey, DbUtils.RegEsc(val));
                        }
                    }
                    if (str1 != "")
                    {
                        str.AppendFormat("({0})", str1);
                    }
                    else
                    {
                        str.AppendFormat("1=0");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // ArrayNotJoin: every item must be absent from the list, and NULL columns pass.
                if (param.WhereType == WhereType.ArrayNotJoin)
                {
                    string str1 = "";
                    foreach (string val in FPArray.SplitString(WhereValue, ","))
                    {
                        if (str1 != "")
                        {
                            str1 += " AND ";
                        }
                        if (SubKey != "")
                        {
                            if (SubKey == "*")
                            {
                                str1 += string.Format("([{0}] NOT LIKE '%\":\"%,{1},%\"%' AND [{0}] NOT LIKE '%\":\"{1},%\"%' AND [{0}] NOT LIKE '%\":\"%,{1}\"%')", WhereKey, DbUtils.RegEsc(val));
                            }
                            else if (SubKey == "#")
                            {
                                str1 += string.Format("[{0}] NOT LIKE '%\"{1}\":\"%'", WhereKey, DbUtils.RegEsc(val));
                            }
                            else
                            {
                                str1 += string.Format("([{0}] NOT LIKE '%\"{1}\":\"%,{2},%\"%' AND [{0}] NOT LIKE '%\"{1}\":\"{2},%\"%' AND [{0}] NOT LIKE '%\"{1}\":\"%,{2}\"%')", WhereKey, SubKey, DbUtils.RegEsc(val));
                            }
                        }
                        else
                        {
                            str1 += string.Format("(','+[{0}]+',') NOT LIKE '%,{1},%'", WhereKey, DbUtils.RegEsc(val));
                        }
                    }
                    if (str1 != "")
                    {
                        // The NULL allowance wraps the whole AND chain, not each item.
                        str.AppendFormat("(({0}) OR [{1}] IS NULL)", str1, WhereKey);
                    }
                    else
                    {
                        str.AppendFormat("1=1");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // The null and empty checks take the key as a comma list of columns and never read
                // the value.
                if (param.WhereType == WhereType.IsNull)
                {
                    string[] arrKey = FPArray.SplitString(WhereKey, ",");
                    if (arrKey.Length > 1)
                    {
                        string temp = "";
                        foreach (string val in arrKey)
                        {
                            if (temp != "")
                            {
                                temp += " AND ";
                            }
                            temp += string.Format("[{0}] IS NULL ", val);
                        }
                        str.Append("(" + temp + ")");
                    }
                    else
                    {
                        str.AppendFormat("[{0}] IS NULL", WhereKey);
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // Example: '[a,b]' with IsNotNull gives ([a] IS NOT NULL AND [b] IS NOT NULL ).
                if (param.WhereType == WhereType.IsNotNull)
                {
                    string[] arrKey = FPArray.SplitString(WhereKey, ",");
                    if (arrKey.Length > 1)
                    {
                        string temp = "";
                        foreach (string val in arrKey)
                        {
                            if (temp != "")
                            {
                                temp += " AND ";
                            }
                            temp += string.Format("[{0}] IS NOT NULL ", val);
                        }
                        str.Append("(" + temp + ")");
                    }
                    else
                    {
                        str.AppendFormat("[{0}] IS NOT NULL", WhereKey);
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // Each column's pair of tests is parenthesised before the AND join, so the mixed
                // OR and AND keep their intended grouping.
                if (param.WhereType == WhereType.IsNullOrEmpty)
                {
                    string[] arrKey = FPArray.SplitString(WhereKey, ",");
                    if (arrKey.Length > 1)
                    {
                        string temp = "";
                        foreach (string val in arrKey)
                        {
                            if (temp != "")
                            {
                                temp += " AND ";
                            }
                            temp += string.Format("([{0}] IS NULL OR [{0}]='')", val);
                        }
                        str.Append("(" + temp + ")");
                    }
                    else
                    {
                        str.AppendFormat("([{0}] IS NULL OR [{0}]='')", WhereKey);
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // IsEmpty compares with '' and leaves NULL columns unmatched.
                if (param.WhereType == WhereType.IsEmpty)
                {
                    string[] arrKey = FPArray.SplitString(WhereKey, ",");
                    if (arrKey.Length > 1)
                    {
                        string temp = "";
                        foreach (string val in arrKey)
                        {
                            if (temp != "")
                            {
                                temp += " AND ";
                            }
                            temp += string.Format("[{0}]=''", val);
                        }
                        str.Append("(" + temp + ")");
                    }
                    else
                    {
                        str.AppendFormat("[{0}]=''", WhereKey);
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // map_flag records whether WhereKey names a public property of T. A match decides
                // quoting from the property's declared type, so a string property is quoted even
                // when the value passed is a number. For example, Equal on a string property Code
                // with value 5 writes ([Code] op '5' OR [Code] IS NULL).
                bool map_flag = false;
                // Every property is visited, and the name comparison is case-sensitive, so a key
                // 'code' does not match a property 'Code' and falls to the runtime-type rules
                // below.
                foreach (PropertyInfo info in type.GetProperties())
                {
                    if (info.Name == WhereKey)
                    {
                        map_flag = true;
                        // Only a string or DateTime property without a sub-key gets quoted
                        // literals. Any other property type falls through to the sub-key or
                        // bare-value forms.
                        if (SubKey == "" && (info.PropertyType == typeof(string) || info.PropertyType == typeof(DateTime) || info.PropertyType == typeof(DateTime?)))
                        {
                            if (param.WhereType == WhereType.Like || param.WhereType == WhereType.NotLike || param.WhereType == WhereType.LikeLeft || param.WhereType == WhereType.LikeRight || param.WhereType == WhereType.Equal)
                            {
                                str.AppendFormat("([{0}]{1}'{2}' OR [{0}] IS NULL)", WhereKey, DbUtils.GetWhereTypeString(param.WhereType), DbUtils.RegEsc(WhereValue));
                            }
                            else
                            {
                                str.AppendFormat("[{0}]{1}'{2}'", WhereKey, DbUtils.GetWhereTypeString(param.WhereType), DbUtils.RegEsc(WhereValue));
                            }
                        }
                        else
                        {
                            // A sub-key on a mapped property uses the same exact-value patterns as
                            // the sub-key case further down.
                            if (SubKey != "")
                            {
                                if (SubKey == "*")
                                {
                                    str.AppendFormat("[{0}] LIKE '%\":\"{1}\"%'", WhereKey, DbUtils.RegEsc(WhereValue));
                                }
                                else if (SubKey == "#")
                                {
                                    str.AppendFormat("[{0}] LIKE '%\"{1}\":\"%'", WhereKey, DbUtils.RegEsc(WhereValue));
                                }
                                else
                                {
                                    str.AppendFormat("[{0}] LIKE '%\"{1}\":\"{2}\"%'", WhereKey, SubKey, DbUtils.RegEsc(WhereValue));
                                }
                            }
                            else
                            {
                                // Mapped properties of other types, such as numbers or booleans,
                                // are written bare, with NULL rows admitted for the Like family
                                // and Equal.
                                if (param.WhereType == WhereType.Like || param.WhereType == WhereType.NotLike || param.WhereType == WhereType.LikeLeft || param.WhereType == WhereType.LikeRight || param.WhereType == WhereType.Equal)
                                {
                                    str.AppendFormat("([{0}]{1}{2} OR [{0}] IS NULL)", WhereKey, DbUtils.GetWhereTypeString(param.WhereType), DbUtils.RegEsc(WhereValue));
                                }
                                else
                                {
                                    str.AppendFormat("[{0}]{1}{2}", WhereKey, DbUtils.GetWhereTypeString(param.WhereType), DbUtils.RegEsc(WhereValue));
                                }
                            }
                        }
                    }
                }
                // When no property of T matched, for example for a column not modelled on T, the
                // untyped rules apply: a sub-key gives the exact-value LIKE, and otherwise quoting
                // follows the runtime type of the value.
                if (!map_flag)
                {
                    if (SubKey != "")
                    {
                        if (SubKey == "*")
                        {
                            str.AppendFormat("[{0}] LIKE '%\":\"{1}\"%'", WhereKey, DbUtils.RegEsc(WhereValue));
                        }
                        else if (SubKey == "#")
                        {
                            str.AppendFormat("[{0}] LIKE '%\"{1}\":\"%'", WhereKey, DbUtils.RegEsc(WhereValue));
                        }
                        else
                        {
                            str.AppendFormat("[{0}] LIKE '%\"{1}\":\"{2}\"%'", WhereKey, SubKey, DbUtils.RegEsc(WhereValue));
                        }
                    }
                    else
                    {

                        // Only the runtime type of Value is consulted here, because no declared
                        // property type was found for WhereKey.
                        Type valType = param.Value.GetType();
                        if (valType == typeof(string) || valType == typeof(DateTime) || valType == typeof(DateTime?))
                        {
                            if (param.WhereType == WhereType.Like || param.WhereType == WhereType.NotLike || param.WhereType == WhereType.LikeLeft || param.WhereType == WhereType.LikeRight || param.WhereType == WhereType.Equal)
                            {
                                str.AppendFormat("([{0}]{1}'{2}' OR [{0}] IS NULL)", WhereKey, DbUtils.GetWhereTypeString(param.WhereType), DbUtils.RegEsc(WhereValue));
                            }
                            else
                            {
                                str.AppendFormat("[{0}]{1}'{2}'", WhereKey, DbUtils.GetWhereTypeString(param.WhereType), DbUtils.RegEsc(WhereValue));
                            }
                        }
                        else
                        {
                            if (param.WhereType == WhereType.Like || param.WhereType == WhereType.NotLike || param.WhereType == WhereType.LikeLeft || param.WhereType == WhereType.LikeRight || param.WhereType == WhereType.Equal)
                            {
                                str.AppendFormat("([{0}]{1}{2} OR [{0}] IS NULL)", WhereKey, DbUtils.GetWhereTypeString(param.WhereType), DbUtils.RegEsc(WhereValue));
                            }
                            else
                            {
                                str.AppendFormat("[{0}]{1}{2}", WhereKey, DbUtils.GetWhereTypeString(param.WhereType), DbUtils.RegEsc(WhereValue));
                            }
                        }
                    }
                }
                // This closing parenthesis runs once for whichever path above wrote the
                // comparison.
                if (left_flag)
                {
                    str.Append(")");
                }
            }

            // Returns the condition text, or an empty string if no param contributed.
            return str.ToString();
        }

        /// <summary>
        /// 创建Where条件
        /// [id]=1		
        /// [id]=1|[title]=2		
        /// [id]=1|[title]>2		
        /// [id]>=1|[title]&lt;2
        /// [id]&lt;=1|[title]&lt;&gt;2
        /// [id]>1|[title]=2
        /// ((([id]=1|[title]>2)&amp;[title]<>3)|[id]>90)|(([id]=1|[title]<>2)&[title]>3)		
        /// </summary>
        public string CreateWhere(List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
        {
            // Parameterised variant. Only the final plain comparison becomes an '@name'
            // placeholder with its value added to dbparamlist. In, the array types, the null
            // checks, sub-keys and field references still write literals. dbparamlist must be
            // non-null, and parameters already in it affect the naming below.
            StringBuilder str = new StringBuilder();

            foreach (SqlParam param in sqlparams)
            {
                if (param.SqlType == SqlType.LiteralText || param.SqlType == SqlType.OrderBy)
                {
                    continue;
                }
                else if (param.SqlType == SqlType.And && str.Length > 0)
                {
                    str.Append(" AND ");
                }
                else if (param.SqlType == SqlType.Or && str.Length > 0)
                {
                    str.Append(" OR ");
                }

                // A raw fragment may contain its own '@name' placeholders. No parameter is added
                // for them here, so the caller must supply them.
                if (param.WhereType == WhereType.LiteralText)
                {
                    str.Append(param.ParamName);
                    continue;
                }
                if (param.ParamName.StartsWith("("))
                {
                    str.Append("(");
                }
                bool left_flag = false;
                if (param.ParamName.EndsWith(")"))
                {
                    left_flag = true;
                }
                // The key is parsed exactly as in the inline overloads, so '[data[color]]' still
                // yields column 'data' and sub-key 'color'.
                string WhereKey = param.ParamName.TrimStart('(').TrimEnd(')').TrimStart('[').TrimEnd(']');
                string SubKey = "";
                if (WhereKey.IndexOf('[') > 0)
                {
                    string[] arrWhere = FPArray.SplitString(WhereKey, "[");
                    WhereKey = arrWhere[0];
                    SubKey = arrWhere[1];
                }
                // The doubled quotes only matter for the branches that still inline values. The
                // parameter added below receives the original Value object, not this text.
                string WhereValue = param.Value.ToString().Replace("'", "''");

                // A bracketed column reference is still written directly into the text, and no
                // parameter is added for it.
                if (FieldValue.IsMatch(WhereValue) && param.WhereType != WhereType.Array && param.WhereType != WhereType.Array2)
                {
                    str.AppendFormat("[{0}]{1}{2}", WhereKey, DbUtils.GetWhereTypeString(param.WhereType), DbUtils.RegEsc(WhereValue));
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // In lists are inlined through FormatInString rather than parameterised.
                if (param.WhereType == WhereType.In)
                {
                    string in_string = DbUtils.FormatInString(param.Value.ToString());
                    if (!string.IsNullOrEmpty(in_string))
                    {
                        str.AppendFormat("[{0}] IN({1})", WhereKey, in_string);
                    }
                    else
                    {
                        str.Append("1=0");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // NotIn, likewise, inlines its list and admits NULL columns.
                if (param.WhereType == WhereType.NotIn)
                {
                    string in_string = DbUtils.FormatInString(param.Value.ToString());
                    if (!string.IsNullOrEmpty(in_string))
                    {
                        str.AppendFormat("([{0}] NOT IN({1}) OR [{0}] IS NULL)", WhereKey, in_string);
                    }
                    else
                    {
                        str.Append("1=1");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // Array searches stay inline, each piece passed through DbUtils.RegEsc.
                if (param.WhereType == WhereType.Array)
                {
                    // The emptiness test uses WhereValue here. Doubling quotes never turns a
                    // non-empty value empty, so this agrees with the Value.ToString() test used in
                    // the other overloads.
                    if (WhereValue != "")
                    {
                        string[] arrWhereValue = FPArray.SplitString(WhereValue, new string[] { ",", "|", ";", " " });
                        string str1 = "";
                        foreach (string val in arrWhereValue)
                        {
                            if (str1 != "")
                            {
                                str1 += " OR ";
                            }
                            if (SubKey != "")
                            {
                                if (SubKey == "*")
                                {
                                    str1 += string.Format("[{0}] LIKE '%\":\"%{1}%\"%'", WhereKey, DbUtils.RegEsc(val));
                                }
                                else if (SubKey == "#")
                                {
                                    str1 += string.Format("[{0}] LIKE '%\"%{1}%\":\"%'", WhereKey, DbUtils.RegEsc(val));
                                }
                                else
                                {
                                    str1 += string.Format("[{0}] LIKE '%\"{1}\":\"%{2}%\"%'", WhereKey, SubKey, DbUtils.RegEsc(val));
                                }
                            }
                            else
                            {
                                str1 += string.Format("[{0}] LIKE '%{1}%'", WhereKey, DbUtils.RegEsc(val));
                            }
                        }
                        if (arrWhereValue.Length > 1)
                        {
                            str1 = "(" + str1 + ")";
                        }
                        str.Append(str1);
                    }
                    else
                    {
                        str.Append("1=0");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // Array2 stays inline. An empty value gives '1=1'.
                if (param.WhereType == WhereType.Array2)
                {
                    if (WhereValue != "")
                    {
                        string[] arrWhereValue = FPArray.SplitString(WhereValue, new string[] { ",", "|", ";", " " });
                        string str1 = "";
                        foreach (string val in arrWhereValue)
                        {
                            if (str1 != "")
                            {
                                str1 += " AND ";
                            }
                            if (SubKey != "")
                            {
                                if (SubKey == "*")
                                {
                                    str1 += string.Format("[{0}] NOT LIKE '%\":\"%{1}%\"%'", WhereKey, DbUtils.RegEsc(val));
                                }
                                else if (SubKey == "#")
                                {
                                    str1 += string.Format("[{0}] NOT LIKE '%\"%{1}%\":\"%'", WhereKey, DbUtils.RegEsc(val));
                                }
                                else
                                {
                                    str1 += string.Format("[{0}] NOT LIKE '%\"{1}\":\"%{2}%\"%'", WhereKey, SubKey, DbUtils.RegEsc(val));
                                }
                            }
                            else
                            {
                                str1 += string.Format("[{0}] NOT LIKE '%{1}%'", WhereKey, DbUtils.RegEsc(val));
                            }
                        }
                        if (arrWhereValue.Length > 1)
                        {
                            str1 = string.Format("(({0}) OR [{1}] IS NULL)", str1, WhereKey);
                        }
                        else
                        {
                            str1 = string.Format("({0} OR [{1}] IS NULL)", str1, WhereKey);
                        }
                        str.Append(str1);
                    }
                    else
                    {
                        str.Append("1=1");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // ArrayJoin stays inline; no parameter is added.
                if (param.WhereType == WhereType.ArrayJoin)
                {
                    string str1 = "";
                    foreach (string val in FPArray.SplitString(WhereValue, ","))
                    {
                        if (str1 != "")
                        {
                            str1 += " OR ";
                        }
                        if (SubKey != "")
                        {
                            if (SubKey == "*")
                            {
                                str1 += string.Format("([{0}] LIKE '%\":\"%,{1},%\"%' OR [{0}] LIKE '%\":\"{1},%\"%' OR [{0}] LIKE '%\":\"%,{1}\"%')", WhereKey, DbUtils.RegEsc(val));
                            }
                            else if (SubKey == "#")
                            {
                                str1 += string.Format("[{0}] LIKE '%\"{1}\":\"%'", WhereKey, DbUtils.RegEsc(val));
                            }
                            else
                            {
                                str1 += string.Format("([{0}] LIKE '%\"{1}\":\"%,{2},%\"%' OR [{0}] LIKE '%\"{1}\":\"{2},%\"%' OR [{0}] LIKE '%\"{1}\":\"%,{2}\"%')", WhereKey, SubKey, DbUtils.RegEsc(val));
                            }
                        }
                        else
                        {
                            str1 += string.Format("(','+[{0}]+',') LIKE '%,{1},%'", WhereKey, DbUtils.RegEsc(val));
                        }
                    }
                    if (str1 != "")
                    {
                        str.AppendFormat("({0})", str1);
                    }
                    else
                    {
                        str.AppendFormat("1=0");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // ArrayJoinOne stays inline, including its empty and NULL alternatives.
                if (param.WhereType == WhereType.ArrayJoinOne)
                {
                    string str1 = "";
                    foreach (string val in FPArray.SplitString(WhereValue, ","))
                    {
                        if (str1 != "")
                        {
                            str1 += " OR ";
                        }
                        if (SubKey != "")
                        {
                            if (SubKey == "*")
                            {
                                str1 += string.Format("([{0}] LIKE '%\":\"%,{1},%\"%' OR [{0}] LIKE '%\":\"{1},%\"%' OR [{0}] LIKE '%\":\"%,{1}\"%' OR [{0}] LIKE '%\":\"\"%')", WhereKey, DbUtils.RegEsc(val));
                            }
                            else if (SubKey == "#")
                            {
                                str1 += string.Format("[{0}] LIKE '%\"{1}\":\"%'", WhereKey, DbUtils.RegEsc(val));
                            }
                            else
                            {
                                str1 += string.Format("([{0}] LIKE '%\"{1}\":\"%,{2},%\"%' OR [{0}] LIKE '%\"{1}\":\"{2},%\"%' OR [{0}] LIKE '%\"{1}\":\"%,{2}\"%' OR [{0}] LIKE '%\"{1}\":\"\"%')", WhereKey, SubKey, DbUtils.RegEsc(val));
                            }
                        }
                        else
                        {
                            str1 += string.Format("((','+[{0}]+',') LIKE '%,{1},%' OR [{0}]='' OR [{0}] IS NULL)", WhereKey, DbUtils.RegEsc(val));
                        }
                    }
                    if (str1 != "")
                    {
                        str.AppendFormat("({0})", str1);
                    }
                    else
                    {
                        str.AppendFormat("1=0");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // ArrayNotJoin stays inline and lets NULL columns through.
                if (param.WhereType == WhereType.ArrayNotJoin)
                {
                    string str1 = "";
                    foreach (string val in FPArray.SplitString(WhereValue, ","))
                    {
                        if (str1 != "")
                        {
                            str1 += " AND ";
                        }
                        if (SubKey != "")
                        {
                            if (SubKey == "*")
                            {
                                str1 += string.Format("([{0}] NOT LIKE '%\":\"%,{1},%\"%' AND [{0}] NOT LIKE '%\":\"{1},%\"%' AND [{0}] NOT LIKE '%\":\"%,{1}\"%')", WhereKey, DbUtils.RegEsc(val));
                            }
                            else if (SubKey == "#")
                            {
                                str1 += string.Format("[{0}] NOT LIKE '%\"{1}\":\"%'", WhereKey, DbUtils.RegEsc(val));
                            }
                            else
                            {
                                str1 += string.Format("([{0}] NOT LIKE '%\"{1}\":\"%,{2},%\"%' AND [{0}] NOT LIKE '%\"{1}\":\"{2},%\"%' AND [{0}] NOT LIKE '%\"{1}\":\"%,{2}\"%')", WhereKey, SubKey, DbUtils.RegEsc(val));
                            }
                        }
                        else
                        {
                            str1 += string.Format("(','+[{0}]+',') NOT LIKE '%,{1},%'", WhereKey, DbUtils.RegEsc(val));
                        }
                    }
                    if (str1 != "")
                    {
                        str.AppendFormat("(({0}) OR [{1}] IS NULL)", str1, WhereKey);
                    }
                    else
                    {
                        str.AppendFormat("1=1");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // The null and empty checks produce no parameter, since they carry no value.
                if (param.WhereType == WhereType.IsNull)
                {
                    string[] arrKey = FPArray.SplitString(WhereKey, ",");
                    if (arrKey.Length > 1)
                    {
                        string temp = "";
                        foreach (string val in arrKey)
                        {
                            if (temp != "")
                            {
                                temp += " AND ";
                            }
                            temp += string.Format("[{0}] IS NULL ", val);
                        }
                        str.Append("(" + temp + ")");
                    }
                    else
                    {
                        str.AppendFormat("[{0}] IS NULL", WhereKey);
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                if (param.WhereType == WhereType.IsNotNull)
                {
                    string[] arrKey = FPArray.SplitString(WhereKey, ",");
                    if (arrKey.Length > 1)
                    {
                        string temp = "";
                        foreach (string val in arrKey)
                        {
                            if (temp != "")
                            {
                                temp += " AND ";
                            }
                            temp += string.Format("[{0}] IS NOT NULL ", val);
                        }
                        str.Append("(" + temp + ")");
                    }
                    else
                    {
                        str.AppendFormat("[{0}] IS NOT NULL", WhereKey);
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                if (param.WhereType == WhereType.IsNullOrEmpty)
                {
                    string[] arrKey = FPArray.SplitString(WhereKey, ",");
                    if (arrKey.Length > 1)
                    {
                        string temp = "";
                        foreach (string val in arrKey)
                        {
                            if (temp != "")
                            {
                                temp += " AND ";
                            }
                            temp += string.Format("([{0}] IS NULL OR [{0}]='')", val);
                        }
                        str.Append("(" + temp + ")");
                    }
                    else
                    {
                        str.AppendFormat("([{0}] IS NULL OR [{0}]='')", WhereKey);
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                if (param.WhereType == WhereType.IsEmpty)
                {
                    string[] arrKey = FPArray.SplitString(WhereKey, ",");
                    if (arrKey.Length > 1)
                    {
                        string temp = "";
                        foreach (string val in arrKey)
                        {
                            if (temp != "")
                            {
                                temp += " AND ";
                            }
                            temp += string.Format("[{0}]=''", val);
                        }
                        str.Append("(" + temp + ")");
                    }
                    else
                    {
                        str.AppendFormat("[{0}]=''", WhereKey);
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // Sub-key searches also stay inline, so they add nothing to dbparamlist.
                if (SubKey != "")
                {
                    if (SubKey == "*")
                    {
                        str.AppendFormat("[{0}] LIKE '%\":\"{1}\"%'", WhereKey, DbUtils.RegEsc(WhereValue));
                    }
                    else if (SubKey == "#")
                    {
                        str.AppendFormat("[{0}] LIKE '%\"{1}\":\"%'", WhereKey, DbUtils.RegEsc(WhereValue));
                    }
                    else
                    {
                        str.AppendFormat("[{0}] LIKE '%\"{1}\":\"{2}\"%'", WhereKey, SubKey, DbUtils.RegEsc(WhereValue));
                    }
                }
                else
                {
                    // Picks a placeholder name not yet used in the list, so two conditions on one
                    // column do not share a parameter. The list is scanned once, in order, and
                    // each hit on '@' plus the current name bumps a counter. With @id and then
                    // @id1 already present, the name goes from id to id1 to id2.
                    string WhereParamName = WhereKey;
                    int i = 0;
                    foreach (DbParameter dbparam in dbparamlist)
                    {
                        // The comparison is exact and case-sensitive against the stored
                        // ParameterName, which is why the leading '@' is added here.
                        if (dbparam.ParameterName == "@" + WhereParamName)
                        {
                            i++;
                            WhereParamName = WhereKey + i.ToString();
                        }
                    }

                    // The NULL-admitting rule for the Like family and Equal is the same as in the
                    // inline overloads, with '@name' in place of the literal. The value's type and
                    // quoting are left to the parameter.
                    if (param.WhereType == WhereType.Like || param.WhereType == WhereType.NotLike || param.WhereType == WhereType.LikeLeft || param.WhereType == WhereType.LikeRight || param.WhereType == WhereType.Equal)
                    {
                        str.AppendFormat("([{0}]{1}@{2} OR [{0}] IS NULL)", WhereKey, DbUtils.GetWhereTypeString(param.WhereType), WhereParamName);
                    }
                    else
                    {
                        str.AppendFormat("[{0}]{1}@{2}", WhereKey, DbUtils.GetWhereTypeString(param.WhereType), WhereParamName);
                    }
                    // The parameter is appended right after its placeholder is written, so list
                    // order follows text order for OleDb's positional binding. MakeInParam
                    // receives the name without '@'.
                    DbParameter dbparameter = this.MakeInParam(WhereParamName, param.Value);
                    dbparamlist.Add(dbparameter);
                }

                if (left_flag)
                {
                    str.Append(")");
                }
            }

            // The returned text may refer to parameters that this call appended to dbparamlist, so
            // the caller must send both together.
            return str.ToString();
        }

        /// <summary>
        /// 创建Where条件
        /// [id]=1		
        /// [id]=1|[title]=2		
        /// [id]=1|[title]>2		
        /// [id]>=1|[title]&lt;2
        /// [id]&lt;=1|[title]&lt;&gt;2
        /// [id]>1|[title]=2
        /// ((([id]=1|[title]>2)&amp;[title]<>3)|[id]>90)|(([id]=1|[title]<>2)&[title]>3)		
        /// </summary>
        public string CreateWhere<T>(string TableName, List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
        {
            // Table-qualified, parameterised variant used by CreateSelect. Columns are written as
            // [table].[column], with TableName, already prefixed by the caller, as the default
            // table. Conditions on columns held in joined tables are redirected to those tables.
            Type type = typeof(T);
            // dictAttrInfo comes from DbUtils.GetLeftJoinList for T. Its keys are matched against
            // each condition's column name, and its values give the joined table, the alias number
            // and the real column.
            Dictionary<string, AttrInfo> dictAttrInfo = DbUtils.GetLeftJoinList(type);

            StringBuilder str = new StringBuilder();

            foreach (SqlParam param in sqlparams)
            {
                if (param.SqlType == SqlType.LiteralText || param.SqlType == SqlType.OrderBy)
                {
                    continue;
                }
                else if (param.SqlType == SqlType.And && str.Length > 0)
                {
                    str.Append(" AND ");
                }
                else if (param.SqlType == SqlType.Or && str.Length > 0)
                {
                    str.Append(" OR ");
                }

                if (param.WhereType == WhereType.LiteralText)
                {
                    str.Append(param.ParamName);
                    continue;
                }
                if (param.ParamName.StartsWith("("))
                {
                    str.Append("(");
                }
                bool left_flag = false;
                if (param.ParamName.EndsWith(")"))
                {
                    left_flag = true;
                }
                // The table is reset for each param, so a join mapping used by one condition does
                // not carry over to the next.
                string tableName = TableName;
                string WhereKey = param.ParamName.TrimStart('(').TrimEnd(')').TrimStart('[').TrimEnd(']');
                string SubKey = "";
                if (WhereKey.IndexOf('[') > 0)
                {
                    string[] arrWhere = FPArray.SplitString(WhereKey, "[");
                    WhereKey = arrWhere[0];
                    SubKey = arrWhere[1];
                }
                // The quote-doubled text serves the inline branches. The parameterised comparison
                // below uses Value itself.
                string WhereValue = param.Value.ToString().Replace("'", "''");

                // When the key is in the join map, the table becomes the prefix plus
                // attr.TableName, with attr.Number appended when it is positive, and the column
                // becomes attr.ColName. For prefix 'lv_', TableName 'user', Number 2 and ColName
                // 'name', the result is [lv_user2].[name], the same alias CreateSelect gives that
                // join.
                if (dictAttrInfo.ContainsKey(WhereKey))
                {
                    AttrInfo attr = dictAttrInfo[WhereKey];
                    if (attr.Number > 0)
                    {
                        tableName = m_db_prefix + attr.TableName + attr.Number;
                    }
                    else
                    {
                        tableName = m_db_prefix + attr.TableName;
                    }
                    WhereKey = attr.ColName;
                }

                // The lookup runs after the sub-key split, so a key like 'data[color' is looked up
                // as 'data'.
                if (FieldValue.IsMatch(WhereValue) && param.WhereType != WhereType.Array && param.WhereType != WhereType.Array2)
                {
                    // Field-reference values are not table-qualified: '[cost]' stays as written,
                    // while the left side becomes [table].[col].
                    str.AppendFormat("[{0}].[{1}]{2}{3}", tableName, WhereKey, DbUtils.GetWhereTypeString(param.WhereType), DbUtils.RegEsc(WhereValue));
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // In with a table: [lv_user].[id] IN(…), or '1=0' when the list is empty.
                if (param.WhereType == WhereType.In)
                {
                    string in_string = DbUtils.FormatInString(param.Value.ToString());
                    if (!string.IsNullOrEmpty(in_string))
                    {
                        str.AppendFormat("[{0}].[{1}] IN({2})", tableName, WhereKey, in_string);
                    }
                    else
                    {
                        str.Append("1=0");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                if (param.WhereType == WhereType.NotIn)
                {
                    string in_string = DbUtils.FormatInString(param.Value.ToString());
                    if (!string.IsNullOrEmpty(in_string))
                    {
                        // Both the NOT IN test and the NULL allowance use the same qualified
                        // column.
                        str.AppendFormat("([{0}].[{1}] NOT IN({2}) OR [{0}].[{1}] IS NULL)", tableName, WhereKey, in_string);
                    }
                    else
                    {
                        str.Append("1=1");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // The Array pieces are matched against the qualified column, so the search stays
                // unambiguous when joined tables share column names.
                if (param.WhereType == WhereType.Array)
                {
                    if (param.Value.ToString() != "")
                    {
                        string[] arrWhereValue = FPArray.SplitString(WhereValue, new string[] { ",", "|", ";", " " });
                        string str1 = "";
                        foreach (string val in arrWhereValue)
                        {
                            if (str1 != "")
                            {
                                str1 += " OR ";
                            }
                            if (SubKey != "")
                            {
                                if (SubKey == "*")
                                {
                                    // The same '*', '#' and named sub-key patterns as the
                                    // unqualified overloads, with [table].[col] on the left.
                                    str1 += string.Format("[{0}].[{1}] LIKE '%\":\"%{2}%\"%'", tableName, WhereKey, DbUtils.RegEsc(val));
                                }
                                else if (SubKey == "#")
                                {
                                    str1 += string.Format("[{0}].[{1}] LIKE '%\"%{2}%\":\"%'", tableName, WhereKey, DbUtils.RegEsc(val));
                                }
                                else
                                {
                                    str1 += string.Format("[{0}].[{1}] LIKE '%\"{2}\":\"%{3}%\"%'", tableName, WhereKey, SubKey, DbUtils.RegEsc(val));
                                }
                            }
                            else
                            {
                                str1 += string.Format("[{0}].[{1}] LIKE '%{2}%'", tableName, WhereKey, DbUtils.RegEsc(val));
                            }
                        }
                        if (arrWhereValue.Length > 1)
                        {
                            str1 = "(" + str1 + ")";
                        }
                        str.Append(str1);
                    }
                    else
                    {
                        str.Append("1=0");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // Array2 with a table: the NOT LIKE terms are AND-joined, and the NULL allowance
                // names the same qualified column.
                if (param.WhereType == WhereType.Array2)
                {
                    if (param.Value.ToString() != "")
                    {
                        string[] arrWhereValue = FPArray.SplitString(WhereValue, new string[] { ",", "|", ";", " " });
                        string str1 = "";
                        foreach (string val in arrWhereValue)
                        {
                            if (str1 != "")
                            {
                                str1 += " AND ";
                            }
                            if (SubKey != "")
                            {
                                if (SubKey == "*")
                                {
                                    str1 += string.Format("[{0}].[{1}] NOT LIKE '%\":\"%{2}%\"%'", tableName, WhereKey, DbUtils.RegEsc(val));
                                }
                                else if (SubKey == "#")
                                {
                                    str1 += string.Format("[{0}].[{1}] NOT LIKE '%\"%{2}%\":\"%'", tableName, WhereKey, DbUtils.RegEsc(val));
                                }
                                else
                                {
                                    str1 += string.Format("[{0}].[{1}] NOT LIKE '%\"{2}\":\"%{3}%\"%'", tableName, WhereKey, SubKey, DbUtils.RegEsc(val));
                                }
                            }
                            else
                            {
                                str1 += string.Format("[{0}].[{1}] NOT LIKE '%{2}%'", tableName, WhereKey, DbUtils.RegEsc(val));
                            }
                        }
                        if (arrWhereValue.Length > 1)
                        {
                            // Argument order here is the terms first, then the table and column,
                            // matching the {0}, {1} and {2} slots.
                            str1 = string.Format("(({0}) OR [{1}].[{2}] IS NULL)", str1, tableName, WhereKey);
                        }
                        else
                        {
                            str1 = string.Format("({0} OR [{1}].[{2}] IS NULL)", str1, tableName, WhereKey);
                        }
                        str.Append(str1);
                    }
                    else
                    {
                        str.Append("1=1");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // ArrayJoin on a qualified column, split on commas only.
                if (param.WhereType == WhereType.ArrayJoin)
                {
                    string str1 = "";
                    foreach (string val in FPArray.SplitString(WhereValue, ","))
                    {
                        if (str1 != "")
                        {
                            str1 += " OR ";
                        }
                        if (SubKey != "")
                        {
                            if (SubKey == "*")
                            {
                                str1 += string.Format("([{0}].[{1}] LIKE '%\":\"%,{2},%\"%' OR [{0}].[{1}] LIKE '%\":\"{2},%\"%' OR [{0}].[{1}] LIKE '%\":\"%,{2}\"%')", tableName, WhereKey, DbUtils.RegEsc(val));
                            }
                            else if (SubKey == "#")
                            {
                                str1 += string.Format("[{0}].[{1}] LIKE '%\"{2}\":\"%'", tableName, WhereKey, DbUtils.RegEsc(val));
                            }
                            else
                            {
                                str1 += string.Format("([{0}].[{1}] LIKE '%\"{2}\":\"%,{3},%\"%' OR [{0}].[{1}] LIKE '%\"{2}\":\"{3},%\"%' OR [{0}].[{1}] LIKE '%\"{2}\":\"%,{3}\"%')", tableName, WhereKey, SubKey, DbUtils.RegEsc(val));
                            }
                        }
                        else
                        {
                            // For a column [t].[ids] holding '2,4' and item 4, the wrapped text
                            // ',2,4,' contains ',4,'.
                            str1 += string.Format("(','+[{0}].[{1}]+',') LIKE '%,{2},%'", tableName, WhereKey, DbUtils.RegEsc(val));
                        }
                    }
                    if (str1 != "")
                    {
                        str.AppendFormat("({0})", str1);
                    }
                    else
                    {
                        str.AppendFormat("1=0");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // ArrayJoinOne on a qualified column, also accepting empty or NULL lists.
                if (param.WhereType == WhereType.ArrayJoinOne)
                {
                    string str1 = "";
                    foreach (string val in FPArray.SplitString(WhereValue, ","))
                    {
                        if (str1 != "")
                        {
                            str1 += " OR ";
                        }
                        if (SubKey != "")
                        {
                            if (SubKey == "*")
                            {
                                str1 += string.Format("([{0}].[{1}] LIKE '%\":\"%,{2},%\"%' OR [{0}].[{1}] LIKE '%\":\"{2},%\"%' OR [{0}].[{1}] LIKE '%\":\"%,{2}\"%' OR [{0}].[{1}] LIKE '%\":\"\"%')", tableName, WhereKey, DbUtils.RegEsc(val));
                            }
                            else if (SubKey == "#")
                            {
                                str1 += string.Format("[{0}].[{1}] LIKE '%\"{2}\":\"%'", tableName, WhereKey, DbUtils.RegEsc(val));
                            }
                            else
                            {
                                str1 += string.Format("([{0}].[{1}] LIKE '%\"{2}\":\"%,{3},%\"%' OR [{0}].[{1}] LIKE '%\"{2}\":\"{3},%\"%' OR [{0}].[{1}] LIKE '%\"{2}\":\"%,{3}\"%' OR [{0}].[{1}] LIKE '%\"{2}\":\"\"%')", tableName, WhereKey, SubKey, DbUtils.RegEsc(val));
                            }
                        }
                        else
                        {
                            // Empty and NULL lists satisfy every item's term here.
                            str1 += string.Format("((','+[{0}].[{1}]+',') LIKE '%,{2},%' OR [{0}].[{1}]='' OR [{0}].[{1}] IS NULL)", tableName, WhereKey, DbUtils.RegEsc(val));
                        }
                    }
                    if (str1 != "")
                    {
                        str.AppendFormat("({0})", str1);
                    }
                    else
                    {
                        str.AppendFormat("1=0");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // ArrayNotJoin on a qualified column.
                if (param.WhereType == WhereType.ArrayNotJoin)
                {
                    string str1 = "";
                    foreach (string val in FPArray.SplitString(WhereValue, ","))
                    {
                        if (str1 != "")
                        {
                            str1 += " AND ";
                        }
                        if (SubKey != "")
                        {
                            if (SubKey == "*")
                            {
                                str1 += string.Format("([{0}].[{1}] NOT LIKE '%\":\"%,{2},%\"%' AND [{0}].[{1}] NOT LIKE '%\":\"{2},%\"%' AND [{0}].[{1}] NOT LIKE '%\":\"%,{2}\"%')", tableName, WhereKey, DbUtils.RegEsc(val));
                            }
                            else if (SubKey == "#")
                            {
                                str1 += string.Format("[{0}].[{1}] NOT LIKE '%\"{2}\":\"%'", tableName, WhereKey, DbUtils.RegEsc(val));
                            }
                            else
                            {
                                str1 += string.Format("([{0}].[{1}] NOT LIKE '%\"{2}\":\"%,{3},%\"%' AND [{0}].[{1}] NOT LIKE '%\"{2}\":\"{3},%\"%' AND [{0}].[{1}] NOT LIKE '%\"{2}\":\"%,{3}\"%')", tableName, WhereKey, SubKey, DbUtils.RegEsc(val));
                            }
                        }
                        else
                        {
                            str1 += string.Format("(','+[{0}].[{1}]+',') NOT LIKE '%,{2},%'", tableName, WhereKey, DbUtils.RegEsc(val));
                        }
                    }
                    if (str1 != "")
                    {
                        // As in the other overloads, one NULL test covers the whole AND chain.
                        str.AppendFormat("(({0}) OR [{1}].[{2}] IS NULL)", str1, tableName, WhereKey);
                    }
                    else
                    {
                        str.AppendFormat("1=1");
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // Every listed column is qualified with the same table. The join map is applied to
                // the whole key before splitting, so in 'a,b' the names 'a' and 'b' are never
                // looked up one by one.
                if (param.WhereType == WhereType.IsNull)
                {
                    string[] arrKey = FPArray.SplitString(WhereKey, ",");
                    if (arrKey.Length > 1)
                    {
                        string temp = "";
                        foreach (string val in arrKey)
                        {
                            if (temp != "")
                            {
                                temp += " AND ";
                            }
                            // Example with table lv_user: '[a,b]' gives ([lv_user].[a] IS NULL AND
                            // [lv_user].[b] IS NULL ).
                            temp += string.Format("[{0}].[{1}] IS NULL ", tableName, val);
                        }
                        str.Append("(" + temp + ")");
                    }
                    else
                    {
                        str.AppendFormat("[{0}].[{1}] IS NULL", tableName, WhereKey);
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                if (param.WhereType == WhereType.IsNotNull)
                {
                    string[] arrKey = FPArray.SplitString(WhereKey, ",");
                    if (arrKey.Length > 1)
                    {
                        string temp = "";
                        foreach (string val in arrKey)
                        {
                            if (temp != "")
                            {
                                temp += " AND ";
                            }
                            temp += string.Format("[{0}].[{1}] IS NOT NULL ", tableName, val);
                        }
                        str.Append("(" + temp + ")");
                    }
                    else
                    {
                        str.AppendFormat("[{0}].[{1}] IS NOT NULL", tableName, WhereKey);
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                if (param.WhereType == WhereType.IsNullOrEmpty)
                {
                    string[] arrKey = FPArray.SplitString(WhereKey, ",");
                    if (arrKey.Length > 1)
                    {
                        string temp = "";
                        foreach (string val in arrKey)
                        {
                            if (temp != "")
                            {
                                temp += " AND ";
                            }
                            temp += string.Format("([{0}].[{1}] IS NULL OR [{0}].[{1}]='')", tableName, val);
                        }
                        str.Append("(" + temp + ")");
                    }
                    else
                    {
                        str.AppendFormat("([{0}].[{1}] IS NULL OR [{0}].[{1}]='')", tableName, WhereKey);
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                if (param.WhereType == WhereType.IsEmpty)
                {
                    string[] arrKey = FPArray.SplitString(WhereKey, ",");
                    if (arrKey.Length > 1)
                    {
                        string temp = "";
                        foreach (string val in arrKey)
                        {
                            if (temp != "")
                            {
                                temp += " AND ";
                            }
                            temp += string.Format("[{0}].[{1}]=''", tableName, val);
                        }
                        str.Append("(" + temp + ")");
                    }
                    else
                    {
                        str.AppendFormat("[{0}].[{1}]=''", tableName, WhereKey);
                    }
                    if (left_flag)
                    {
                        str.Append(")");
                    }
                    continue;
                }

                // Sub-key exact-value searches stay inline, with the table-qualified column on the
                // left.
                if (SubKey != "")
                {
                    if (SubKey == "*")
                    {
                        str.AppendFormat("[{0}].[{1}] LIKE '%\":\"{2}\"%'", tableName, WhereKey, DbUtils.RegEsc(WhereValue));
                    }
                    else if (SubKey == "#")
                    {
                        str.AppendFormat("[{0}].[{1}] LIKE '%\"{2}\":\"%'", tableName, WhereKey, DbUtils.RegEsc(WhereValue));
                    }
                    else
                    {
                        str.AppendFormat("[{0}].[{1}] LIKE '%\"{2}\":\"{3}\"%'", tableName, WhereKey, SubKey, DbUtils.RegEsc(WhereValue));
                    }
                }
                else
                {

                    // Name uniqueness uses only the bare column name, not the table, so conditions
                    // on [a].[id] and [b].[id] become @id and @id1.
                    string WhereParamName = WhereKey;
                    int i = 0;
                    foreach (DbParameter dbparam in dbparamlist)
                    {
                        if (dbparam.ParameterName == "@" + WhereParamName)
                        {
                            i++;
                            WhereParamName = WhereKey + i.ToString();
                        }
                    }
                    // For the Like family and Equal, the qualified column may also be NULL.
                    if (param.WhereType == WhereType.Like || param.WhereType == WhereType.NotLike || param.WhereType == WhereType.LikeLeft || param.WhereType == WhereType.LikeRight || param.WhereType == WhereType.Equal)
                    {
                        str.AppendFormat("([{0}].[{1}]{2}@{3} OR [{0}].[{1}] IS NULL)", tableName, WhereKey, DbUtils.GetWhereTypeString(param.WhereType), WhereParamName);
                    }
                    else
                    {
                        str.AppendFormat("[{0}].[{1}]{2}@{3}", tableName, WhereKey, DbUtils.GetWhereTypeString(param.WhereType), WhereParamName);
                    }
                    // The parameter is added right after its placeholder, in text order.
                    // CreateSelect has already put any temp-field parameters ahead of these,
                    // matching their earlier position in the SELECT list.
                    DbParameter dbparameter = this.MakeInParam(WhereParamName, param.Value);
                    dbparamlist.Add(dbparameter);
                }

                if (left_flag)
                {
                    str.Append(")");
                }
            }

            // The returned text may be empty; CreateSelect then keeps its '1=1' condition on its
            // own.
            return str.ToString();
        }

        /// <summary>
        /// 创建Select语句
        /// </summary>
        public string CreateSelect<T>(List<DbParameter> dbparamlist, params SqlParam[] sqlparams) where T : new()
        {
            // Passing tops 0 along the chain reaches page 1 with page size 0, which writes a
            // SELECT with no TOP.
            return CreateSelect<T>(0, dbparamlist, sqlparams);
        }

        /// <summary>
        /// 创建Select语句
        /// </summary>
        public string CreateSelect<T>(int tops, List<DbParameter> dbparamlist, params SqlParam[] sqlparams) where T : new()
        {
            // Descending is the default direction for the primary-key ordering added by the main
            // overload.
            return CreateSelect<T>(tops, OrderBy.Desc, dbparamlist, sqlparams);
        }

        /// <summary>
        /// 创建Select语句
        /// </summary>
        public string CreateSelect<T>(int tops, OrderBy orderby, List<DbParameter> dbparamlist, params SqlParam[] sqlparams) where T : new()
        {
            // tops is passed on as the page size with page 1, so the main overload writes SELECT
            // TOP tops.
            return CreateSelect<T>(tops, 1, orderby, dbparamlist, sqlparams);
        }

        /// <summary>
        /// 创建Select语句
        /// </summary>
        public string CreateSelect<T>(int pagesize, int pageindex, List<DbParameter> dbparamlist, params SqlParam[] sqlparams) where T : new()
        {
            // Paging without an explicit direction orders keys descending.
            return CreateSelect<T>(pagesize, pageindex, OrderBy.Desc, dbparamlist, sqlparams);
        }


        /// <summary>
        /// 创建Select语句
        /// </summary>
        public string CreateSelect<T>(int pagesize, int pageindex, OrderBy orderby, List<DbParameter> dbparamlist, params SqlParam[] sqlparams) where T : new()
        {
            // All table, column and key information is read from T's properties and their
            // attributes through DbUtils.
            Type type = typeof(T);
            // A fresh T supplies default values for temp-field parameters, which is why the new()
            // constraint is required.
            T targetObj = new T();

            // The base table is the prefix plus T's model table, for example lv_user.
            string tableName = m_db_prefix + DbUtils.GetModelTable(type);

            StringBuilder str_keys = new StringBuilder();
            // colFrom starts as the bracketed base table, and each left join below wraps it in
            // another layer.
            string colFrom = string.Format("[{0}]", tableName);
            // colKey accumulates primary-key property names through FPArray.Push.
            string colKey = "";
            // A null list is replaced so that temp-field parameters have somewhere to go.
            if (dbparamlist == null)
            {
                dbparamlist = new List<DbParameter>();
            }
            foreach (PropertyInfo info in type.GetProperties())
            {
                // Only writable, bound, non-ntext properties become SELECT columns. Read-only,
                // unbound and ntext properties are left out of the list.
                if (!info.CanWrite) continue;
                AttrInfo attr_info = DbUtils.GetAttrInfo(info);
                if (!attr_info.IsBindField) continue;
                if (attr_info.IsNtext) continue;

                // Every primary-key property is collected in colKey. The keys drive the default
                // ordering and the NOT IN paging key.
                if (attr_info.IsPrimaryKey)
                {
                    colKey = FPArray.Push(colKey, info.Name);
                }

                // Default column form: the base table and the property name, for example
                // [lv_user].[name].
                string strKey = string.Format("[{0}].[{1}]", tableName, info.Name);

                // Map properties select a column from a joined table under the property's name,
                // for example [lv_dept2].[title] AS [DeptTitle], so the reader can fill the
                // property by name.
                if (attr_info.IsMap)
                {
                    if (attr_info.Number > 0)
                    {
                        strKey = string.Format("[{0}].[{1}] AS [{2}]", m_db_prefix + attr_info.TableName + attr_info.Number, attr_info.ColName, info.Name);
                    }
                    else
                    {
                        strKey = string.Format("[{0}].[{1}] AS [{2}]", m_db_prefix + attr_info.TableName, attr_info.ColName, info.Name);
                    }
                }
                else if (attr_info.IsLeftJoin)
                {
                    // Each left join wraps the current FROM text in parentheses, the nesting
                    // Access needs to chain several joins. [a] becomes ([a] LEFT JOIN [b] ON
                    // [b].[id]=[a].[bid]), and a second join wraps that again. The joining
                    // property itself is still selected as [a].[bid].
                    if (attr_info.Number > 0)
                    {
                        // With a Number, the joined table gets the alias prefix plus TableName
                        // plus Number, so the same table can be joined more than once. Map columns
                        // and join-mapped conditions use the same alias.
                        colFrom = string.Format("({0} LEFT JOIN [{1}] AS [{2}{3}] ON [{2}{3}].[{4}]=[{5}].[{6}])", colFrom, m_db_prefix + attr_info.TableName, m_db_prefix + attr_info.TableName, attr_info.Number, attr_info.ColName, tableName, info.Name);
                    }
                    else
                    {
                        // Without a Number, the joined table is referred to by its prefixed name
                        // directly, so only one such join per table can be told apart.
                        colFrom = string.Format("({0} LEFT JOIN [{1}] ON [{1}].[{2}]=[{3}].[{4}])", colFrom, m_db_prefix + attr_info.TableName, attr_info.ColName, tableName, info.Name);
                    }
                }
                else if (attr_info.IsTempField)
                {
                    // A temp field is selected as the value of a parameter, aliased to the
                    // property name. Its parameter starts with the property's default from the new
                    // T, and a LiteralText SqlParam of the same name can replace that value
                    // further down.
                    strKey = "[@" + info.Name + "] AS [" + info.Name + "]";
                    DbParameter dbparam = this.MakeInParam(info.Name, info.GetValue(targetObj, null));
                    dbparamlist.Add(dbparam);
                }

                // Comma-separates the column list; only the first entry has no leading comma.
                if (str_keys.ToString() == "")
                {
                    str_keys.Append(strKey);
                }
                else
                {
                    str_keys.Append("," + strKey);
                }
            }

            //默认ID主键
            if (colKey == "")
            {
                // With no primary key, a column named id is assumed for both ordering and paging.
                colKey = "id";
            }
            //分页排除前页记录的键，多个主键时连成一个值
            string pageKey = "";
            // pageKey joins the key columns with Access's & operator into one string, so a
            // composite key can be tested with a single NOT IN. Keys a and b give [t].[a] & ',' &
            // [t].[b]. It is built before OrderBy params can remove keys from colKey, so paging
            // always uses every key.
            foreach (string key in FPArray.SplitString(colKey))
            {
                pageKey = FPArray.Push(pageKey, string.Format("[{0}].[{1}]", tableName, key), " & ',' & ");
            }

            // str_where starts as 1=1 so conditions can always be appended with AND, and a call
            // with no conditions still has a valid WHERE.
            string str_where = "1=1";
            string str_params = "";
            if (sqlparams != null && sqlparams.Length > 0)
            {
                foreach (SqlParam arg in sqlparams)
                {
                    // Here LiteralText args set values on parameters already in the list by
                    // matching '@' plus the trimmed name, for example to override a temp field's
                    // default. An arg whose name matches no parameter changes nothing.
                    if (arg.SqlType == SqlType.LiteralText)
                    {
                        foreach (DbParameter dbparam in dbparamlist)
                        {
                            if (dbparam.ParameterName == "@" + arg.ParamName.TrimStart('(').TrimEnd(')').TrimStart('[').TrimEnd(']'))
                            {
                                dbparam.Value = arg.Value;
                            }
                        }
                    }
                    else if (arg.SqlType == SqlType.OrderBy)
                    {
                        // OrderBy ParamName is either 'col' or 'table.col'. A table part starting
                        // with FP_ has that text replaced by the prefix, and any other table part
                        // gets the prefix prepended. Value is written after the column as the
                        // direction, for example [lv_user].[age] ASC.
                        string tn1 = tableName;
                        string cn1 = arg.ParamName.TrimStart('(').TrimEnd(')').TrimStart('[').TrimEnd(']');
                        if (arg.ParamName.IndexOf(".") > 0)
                        {
                            string[] arr = FPArray.SplitString(arg.ParamName, ".", 2);
                            tn1 = arr[0].TrimStart('(').TrimEnd(')').TrimStart('[').TrimEnd(']');
                            if (tn1.StartsWith("FP_"))
                            {
                                tn1 = tn1.Replace("FP_", m_db_prefix);
                            }
                            else
                            {
                                tn1 = m_db_prefix + tn1;
                            }
                            cn1 = arr[1].TrimStart('(').TrimEnd(')').TrimStart('[').TrimEnd(']');
                        }
                        // A key that is ordered explicitly is dropped from colKey, so the default
                        // key ordering below does not order it a second time.
                        if (FPArray.InArray(cn1, colKey) >= 0)
                        {
                            colKey = FPArray.Remove(colKey, cn1);
                        }
                        str_params = FPArray.Push(str_params, string.Format("[{0}].[{1}] {2}", tn1, cn1, arg.Value.ToString()));
                    }
                }

                // Conditions use the table-qualified, parameterised CreateWhere. It skips the
                // LiteralText and OrderBy args handled above and appends its parameters after any
                // temp-field ones.
                string strwhere = this.CreateWhere<T>(tableName, dbparamlist, sqlparams);
                if (!string.IsNullOrEmpty(strwhere))
                {
                    str_where = str_where + " AND " + strwhere;
                }
            }

            // The remaining keys are ordered after any explicit OrderBy columns, so they break
            // ties. OrderBy.Desc is written as its enum name, 'Desc', which SQL reads without
            // regard to case.
            if (colKey != "")
            {
                //默认使用降序排列
                foreach (string key in FPArray.SplitString(colKey))
                {
                    str_params = FPArray.Push(str_params, string.Format("[{0}].[{1}] {2}", tableName, key, orderby.ToString()));
                }
            }

            StringBuilder str = new StringBuilder();
            // Page 1 needs no skipping: page size 0 gives an unlimited SELECT, and any other size
            // gives SELECT TOP pagesize.
            if (pageindex == 1)
            {
                if (pagesize == 0)
                {
                    str.AppendFormat("SELECT {0} FROM {1} WHERE {2} ORDER BY {3}", str_keys, colFrom, str_where, str_params);
                }
                else
                {
                    str.AppendFormat("SELECT TOP {0} {1} FROM {2} WHERE {3} ORDER BY {4}", pagesize, str_keys, colFrom, str_where, str_params);
                }
            }
            else
            {
                // Later pages skip earlier rows with NOT IN over the first (pageindex-1)*pagesize
                // keys, under the same WHERE and ORDER BY. Page size 10 and page 3 give num 20:
                // SELECT TOP 10 … WHERE w AND key NOT IN(SELECT TOP 20 key FROM … WHERE w ORDER BY
                // o) ORDER BY o, which returns rows 21 to 30. The WHERE text appears twice in the
                // statement.
                int num = (pageindex - 1) * pagesize;
                str.AppendFormat("SELECT TOP {0} {1} FROM {2} WHERE {3} AND {4} NOT IN(SELECT TOP {5} {4} FROM {2} WHERE {3} ORDER BY {6}) ORDER BY {6}", pagesize, str_keys, colFrom, str_where, pageKey, num, str_params);
            }

            return str.ToString();
        }

        /// <summary>
        /// 创建Select语句
        /// </summary>
        public string CreateSelect<T>(string keys, List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
        {
            // Simple select over T's model table, with no joins, paging or default key ordering.
            Type type = typeof(T);

            StringBuilder str = new StringBuilder();
            // Null or empty keys select every column.
            if (string.IsNullOrEmpty(keys))
            {
                keys = "*";
            }
            // The table name is bracketed and prefixed, while the column list in keys is written
            // exactly as given.
            str.AppendFormat("SELECT {0} FROM [{1}{2}]", keys, m_db_prefix, DbUtils.GetModelTable(type));

            string strwhere = "";
            string str_params = "";
            if (sqlparams != null && sqlparams.Length > 0)
            {
                foreach (SqlParam arg in sqlparams)
                {
                    // Order entries are written as [col] followed by the direction, with no table
                    // part and no FP_ handling, unlike the paging overload.
                    if (arg.SqlType == SqlType.OrderBy)
                    {
                        str_params = FPArray.Push(str_params, string.Format("[{0}] {1}", arg.ParamName.TrimStart('[').TrimEnd(']'), arg.Value.ToString()));
                    }
                }

                // Uses the untyped, parameterised CreateWhere, so condition columns are
                // unqualified and any parameters go into dbparamlist.
                strwhere = this.CreateWhere(dbparamlist, sqlparams);
                if (!string.IsNullOrEmpty(strwhere))
                {
                    str.AppendFormat(" WHERE {0}", strwhere);
                }
            }

            // Without an OrderBy arg there is no ORDER BY, so row order is left to the database.
            if (str_params != "")
            {
                str.Append(" ORDER BY " + str_params);
            }

            return str.ToString();
        }


        /// <summary>
        /// 创建插入SQL语句
        /// </summary>
        public string CreateInsert<T>(T targetObj, List<DbParameter> dbparamlist, out string GetLastIdSql)
        {
            // A null list is replaced so the loop below can add to it.
            if (dbparamlist == null)
            {
                dbparamlist = new List<DbParameter>();
            }
            // GetLastIdSql stays empty unless T has an identity property.
            GetLastIdSql = "";

            // The runtime type of the object is used, not T, so a subclass instance inserts into
            // its own model table with its own properties.
            Type type = targetObj.GetType();
            string tableName = m_db_prefix + DbUtils.GetModelTable(type);


            StringBuilder str = new StringBuilder();
            str.AppendFormat("INSERT INTO [{0}] (", tableName);
            string sqlCol = "";
            string sqlVal = "";
            // Walks every public property. Unbound, temp and mapped properties have no column in
            // this table and are skipped.
            foreach (PropertyInfo info in type.GetProperties())
            {
                AttrInfo attr_info = DbUtils.GetAttrInfo(info);
                if (!attr_info.IsBindField) continue;
                if (attr_info.IsTempField) continue;
                if (attr_info.IsMap) continue;

                //identity辅助插入
                if (attr_info.IsIdentity)
                {
                    // The identity column is left out of the insert so the database assigns it.
                    // The caller receives SELECT @@IDENTITY to run afterwards on the same
                    // connection to read the assigned value.
                    GetLastIdSql = "SELECT @@IDENTITY";
                    continue;
                }

                //guid辅助插入
                if (attr_info.GUID.IsGuid)
                {
                    // A GUID key is written as a quoted literal rather than a parameter. The same
                    // value is stored back on the object, so the caller sees the id that was
                    // inserted.
                    string id = attr_info.GUID.Value;
                    if (sqlCol != "")
                    {
                        sqlCol += ",";
                    }
                    sqlCol += "[" + info.Name + "]";
                    if (sqlVal != "")
                    {
                        sqlVal += ",";
                    }
                    sqlVal += "'" + id + "'";
                    info.SetValue(targetObj, id, null);
                    continue;
                }

                object val = info.GetValue(targetObj, null);
                // Null properties are left out of the column list entirely, so the table's default
                // for that column applies.
                if (val == null) continue;

                if (sqlCol != "")
                {
                    sqlCol += ",";
                }
                sqlCol += "[" + info.Name + "]";
                if (sqlVal != "")
                {
                    sqlVal += ",";
                }
                // Each placeholder and its parameter are added together, in property order,
                // keeping the VALUES list and the parameter list aligned. With name and age set,
                // the text becomes INSERT INTO [lv_user] ([name],[age]) VALUES(@name,@age).
                sqlVal += "@" + info.Name;
                DbParameter dbparam = this.MakeInParam(info, targetObj);
                dbparamlist.Add(dbparam);
            }

            str.Append(sqlCol).Append(") VALUES(").Append(sqlVal).Append(")");

            return str.ToString();
        }

        /// <summary>
        /// 创建Update语句
        /// </summary>
        public string CreateUpdate<T>(T targetObj, List<DbParameter> dbparamlist)
        {
            // As in CreateInsert, the runtime type of the object selects the table and the
            // properties.
            Type type = targetObj.GetType();

            StringBuilder str = new StringBuilder();

            str.AppendFormat("UPDATE [{0}{1}] SET ", m_db_prefix, DbUtils.GetModelTable(type));

            PropertyInfo[] arrInfo = type.GetProperties();
            string sql = "";
            // Identity, primary-key, temp and mapped properties are never assigned, and null
            // values are skipped as in CreateInsert. Each remaining property adds a '[col]=@col'
            // entry to sql and a parameter to the list, in property order.
            foreach (PropertyInfo info in arrInfo)
            {
                AttrInfo attr_info = DbUtils.GetAttrInfo(info);
                if (!attr_info.IsBindField)
                {
                    continue;
                }
                if (attr_info.IsTempField) continue;
                if (attr_info.IsIdentity) continue;
                if (attr_info.IsPrimaryKey) continue;
                if (attr_info.IsMap) continue;

                object val = info.GetValue(targetObj, null);
                if (val == null)
                {
                    continue;
                }
                if (sql != "")
                {
                    sql += ",";
                }
                sql += string.Format("[{0}]=@{0}", info.Name);
                DbParameter dbparam = this.MakeInParam<T>(info, targetObj);
                dbparamlist.Add(dbparam);
            }

            // Only the first primary key from DbUtils.GetPrimaryKeyInfo is used in the WHERE. Its
            // parameter is added after the field parameters, matching its place at the end of the
            // statement.
            List<PropertyInfo> primaryKeyList = DbUtils.GetPrimaryKeyInfo(type);
            if (primaryKeyList.Count > 0)
            {
                str.AppendFormat(" WHERE [{0}]=@{0}", primaryKeyList[0].Name);
                DbParameter dbparam = this.MakeInParam(primaryKeyList[0], targetObj);
                dbparamlist.Add(dbparam);
            }
            else
            {
                // With no primary key the statement gets WHERE 1=0, so it changes no row.
                str.Append(" WHERE 1=0");
            }
            return str.ToString();
        }

        /// <summary>
        /// 创建Update语句
        /// </summary>
        public string CreateUpdate<T>(List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
        {
            StringBuilder str = new StringBuilder();
            Type type = typeof(T);

            str.AppendFormat("UPDATE [{0}{1}] SET ", m_db_prefix, DbUtils.GetModelTable(type));

            string sql = "";
            // LiteralText args are the assignments: each '[col]' name and its value become
            // [col]=@col plus a parameter, in arg order. The WHERE condition comes from the
            // remaining args.
            foreach (SqlParam arg in sqlparams)
            {
                if (arg.SqlType == SqlType.LiteralText)
                {
                    if (sql != "")
                    {
                        sql += ",";
                    }
                    string colKey = arg.ParamName.TrimStart('[').TrimEnd(']');
                    sql += string.Format("[{0}]=@{0}", colKey);
                    // The name passed to MakeInParam here already carries the '@'.
                    DbParameter dbparam = this.MakeInParam("@" + colKey, arg.Value);
                    dbparamlist.Add(dbparam);
                }
            }

            str.Append(sql);

            // CreateWhere skips the LiteralText args used above and appends its own parameters
            // after the SET ones, in text order. When there are no condition args, no WHERE is
            // written and the update applies to every row.
            string strwhere = this.CreateWhere(dbparamlist, sqlparams);
            if (strwhere != "")
            {
                str.Append(" WHERE " + strwhere);
            }

            return str.ToString();
        }

        /// <summary>
        /// 创建Delete语句
        /// </summary>
        public string CreateDelete<T>(List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
        {
            Type type = typeof(T);

            StringBuilder str = new StringBuilder();
            // Deletes from T's prefixed model table.
            str.AppendFormat("DELETE FROM [{0}{1}]", m_db_prefix, DbUtils.GetModelTable(type));

            string strwhere = this.CreateWhere(dbparamlist, sqlparams);
            // Unlike CreateUpdate, an empty condition becomes WHERE 1=0, so a delete with no
            // conditions removes nothing.
            if (string.IsNullOrEmpty(strwhere))
            {
                strwhere = "1=0";
            }
            str.AppendFormat(" WHERE {0}", strwhere);
            return str.ToString();
        }

        /// <summary>
        /// 创建Count统计语句
        /// </summary>
        public string CreateCount<T>(List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
        {
            Type type = typeof(T);

            StringBuilder str = new StringBuilder();
            // COUNT(*) counts the rows that match the conditions; with no conditions it counts the
            // whole table.
            str.AppendFormat("SELECT COUNT(*) FROM [{0}{1}]", m_db_prefix, DbUtils.GetModelTable(type));

            // Condition parameters, if any, are appended to dbparamlist by the parameterised
            // CreateWhere.
            string strwhere = this.CreateWhere(dbparamlist, sqlparams);
            if (strwhere != "")
            {
                str.AppendFormat(" WHERE {0}", strwhere);
            }
            return str.ToString();
        }

        /// <summary>
        /// 创建Max统计语句
        /// </summary>
        public string CreateMax<T>(string colname, List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
        {
            Type type = typeof(T);

            StringBuilder str = new StringBuilder();
            string tableName = m_db_prefix + DbUtils.GetModelTable(type);
            // Column brackets are stripped and re-added, so 'price' and '[price]' both give
            // MAX([price]). In the format, {1} is the column and {0} the table.
            str.AppendFormat("SELECT MAX([{1}]) FROM [{0}]", tableName, colname.TrimStart('[').TrimEnd(']'));

            // MAX over no matching rows yields NULL in SQL, not zero.
            string strwhere = this.CreateWhere(dbparamlist, sqlparams);
            if (strwhere != "")
            {
                str.AppendFormat(" WHERE {0}", strwhere);
            }
            return str.ToString();
        }

        /// <summary>
        /// 创建Sum统计语句
        /// </summary>
        public string CreateSum<T>(string colname, List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
        {
            Type type = typeof(T);

            StringBuilder str = new StringBuilder();
            string tableName = m_db_prefix + DbUtils.GetModelTable(type);
            // Same shape as CreateMax. SUM over no matching rows yields NULL in SQL, not zero.
            str.AppendFormat("SELECT SUM([{1}]) FROM [{0}]", tableName, colname.TrimStart('[').TrimEnd(']'));

            string strwhere = this.CreateWhere(dbparamlist, sqlparams);
            if (strwhere != "")
            {
                str.AppendFormat(" WHERE {0}", strwhere);
            }
            return str.ToString();
        }

        /// <summary>
        /// 创建Avg统计语句
        /// </summary>
        public string CreateAvg<T>(string colname, List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
        {
            Type type = typeof(T);

            StringBuilder str = new StringBuilder();
            string tableName = m_db_prefix + DbUtils.GetModelTable(type);
            // Same shape again. AVG over no matching rows yields NULL in SQL.
            str.AppendFormat("SELECT AVG([{1}]) FROM [{0}]", tableName, colname.TrimStart('[').TrimEnd(']'));

            string strwhere = this.CreateWhere(dbparamlist, sqlparams);
            if (strwhere != "")
            {
                str.AppendFormat(" WHERE {0}", strwhere);
            }
            return str.ToString();
        }

        /// <summary>
        /// 查询整个表
        /// </summary>
        public string CreateTable(string tablename, string colname, List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
        {
            // Every 'FP_' in the name is replaced with the prefix, not only a leading one;
            // 'FP_order' with prefix 'lv_' gives 'lv_order'. A name without FP_ is used as given,
            // with no prefix added. tablename must be non-null, since it is trimmed after this
            // check.
            if (!string.IsNullOrEmpty(tablename) && tablename.StartsWith("FP_"))
            {
                tablename = tablename.Replace("FP_", m_db_prefix);
            }
            // Null or empty colname selects all columns.
            if (string.IsNullOrEmpty(colname))
            {
                colname = "*";
            }
            StringBuilder str = new StringBuilder();
            // Brackets around the table name are stripped and not re-added, so the FROM clause
            // names the table bare.
            str.AppendFormat("SELECT {0} FROM {1}", colname, tablename.TrimStart('[').TrimEnd(']'));

            // The table is not a model type here, so the untyped, parameterised CreateWhere is
            // used.
            string strwhere = this.CreateWhere(dbparamlist, sqlparams);
            if (strwhere != "")
            {
                str.AppendFormat(" WHERE {0}", strwhere);
            }
            return str.ToString();
        }

        /// <summary>
        /// 查询整个表
        /// </summary>
        public string CreateTable<T>(string colname, List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
        {
            Type type = typeof(T);

            StringBuilder str = new StringBuilder();
            string tableName = m_db_prefix + DbUtils.GetModelTable(type);
            // Unlike the string overload, colname is used as given with no '*' default, and the
            // table comes from T's model table with the prefix, unbracketed.
            str.AppendFormat("SELECT {0} FROM {1}", colname, tableName);

            // Parameters for the condition go into dbparamlist as in the other builders.
            string strwhere = this.CreateWhere(dbparamlist, sqlparams);
            if (strwhere != "")
            {
                str.AppendFormat(" WHERE {0}", strwhere);
            }
            return str.ToString();
        }
    }
}
