/*
 * Generates Oracle SQL text and OracleParameter objects for an attribute-driven entity layer,
 * behind the IDbProvider contract. Arrays of SqlParam conditions go to one of four CreateWhere
 * overloads. The two without a parameter list write every value into the SQL as literal text. The
 * two that take a List<DbParameter> bind comparison values as colon-prefixed parameters and append
 * them to that list. The SELECT, INSERT, UPDATE, DELETE and aggregate builders take the table from
 * DbUtils.GetModelTable with m_db_prefix in front, read per-property flags through
 * DbUtils.GetAttrInfo, call CreateWhere and add their own parameters to the same list, so the SQL
 * must be executed together with the list it filled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Reflection;

using Oracle.DataAccess.Client;
using LordaVia.Common;

namespace LordaVia.Data
{
	/// <summary>
	/// Oracle数据库操作对象
	/// </summary>
	public partial class OracleProvider : IDbProvider
	{
		/// <summary>
		/// 数据表前缀
		/// </summary>
		private string m_db_prefix;
		/// <summary>
		/// 构造Oracle数据库操作对象
		/// </summary>
		/// <param name="db_prefix">数据表前缀</param>
		public OracleProvider(string db_prefix)
		{
			// The prefix is put in front of every table name from DbUtils.GetModelTable and of the
			// joined and MAP alias tables, and it replaces "FP_" in names given to CreateTable and
			// in ORDER BY fields; a null prefix concatenates as an empty string.
			m_db_prefix = db_prefix;
		}
		#region IDbProvider 成员
		/// <summary>
		/// 数据访问实例化
		/// </summary>
		/// <returns></returns>
		public DbProviderFactory Instance()
		{
			// Returns the shared OracleClientFactory singleton, so connections, commands and
			// parameters created through it all come from the same Oracle client library this
			// class builds parameters for.
			return OracleClientFactory.Instance;
		}
		/// <summary>
		/// 检索指定存储过程的参数信息，并填充到指定 System.Data.IDbCommand 的 System.Data.IDataParameterCollection 中。
		/// </summary>
		/// <param name="cmd">要使用参数信息填充的 System.Data.IDbCommand 对象</param>
		public void DeriveParameters(IDbCommand cmd)
		{
			// Commands of any other provider, and null, fall through without an error and keep
			// their parameter collection as it was.
			if (cmd is OracleCommand)
			{
				// OracleCommandBuilder.DeriveParameters asks the database for the procedure's
				// parameter list, so CommandText must name a stored procedure and the command's
				// connection must be usable at this point.
				OracleCommandBuilder.DeriveParameters(cmd as OracleCommand);
			}
		}
		/// <summary>
		/// 能否压缩数据库
		/// </summary>
		/// <returns>返回是否能压缩</returns>
		public bool IsShrinkData()
		{
			// Fixed answer for this provider; nothing is checked against the database.
			return true;
		}
		/// <summary>
		/// 能否使用存储过程
		/// </summary>
		/// <returns>返回是否能使用存储过程</returns>
		public bool IsStoreProc()
		{
			// Also a fixed answer, independent of the connected schema.
			return true;
		}
		/// <summary>
		/// 创建一个输出的数据库SQL参数
		/// </summary>
		/// <param name="ParamName">参数名称</param>
		/// <param name="DbType">参数数据类型</param>
		/// <param name="Size">参数大小</param>
		/// <returns>数据库SQL参数</returns>
		public DbParameter MakeOutParam(string ParamName, DbType DbType, Int32 Size)
		{
			// Passing a null value makes the five-argument MakeParam skip its Value assignment, so
			// the output parameter keeps whatever Value the OracleParameter constructor gave it.
			return MakeParam(ParamName, DbType, Size, ParameterDirection.Output, null);
		}
		/// <summary>
		/// 创建数据库SQL参数
		/// </summary>
		/// <param name="ParamName">参数名称</param>
		/// <param name="DbType">参数数据类型</param>
		/// <param name="Size">参数大小</param>
		/// <param name="Direction">参数方向</param>
		/// <param name="Value">参数值</param>
		/// <returns>数据库SQL参数</returns>
		public DbParameter MakeParam(string ParamName, DbType DbType, Int32 Size, ParameterDirection Direction, object Value)
		{
			DbParameter param;
			// Name normalization and the size rule come from the three-argument overload; this
			// method only adds the direction and the value.
			param = MakeParam(ParamName, DbType, Size);
			param.Direction = Direction;
			// The value is skipped only for an Output parameter with a null value; an Input,
			// InputOutput or ReturnValue parameter with null gets Value set to null explicitly,
			// and a non-null value is always written.
			if (!(Direction == ParameterDirection.Output && Value == null))
				param.Value = Value;
			return param;
		}
		/// <summary>
		/// 创建数据库SQL参数
		/// </summary>
		/// <param name="ParamName">参数名称</param>
		/// <param name="Value">参数值</param>
		/// <returns>数据库SQL参数</returns>
		public DbParameter MakeParam(string ParamName, object Value)
		{
			// Leading colons, then at-signs, then question marks are stripped in that order before
			// one colon is put back, so "@UserId", ":UserId" and "UserId" all become ":UserId".
			// Each TrimStart runs once, so "?:Id" loses only the question mark and ends up as
			// "::Id".
			ParamName = ":" + ParamName.TrimStart(new char[] { ':' }).TrimStart(new char[] { '@' }).TrimStart(new char[] { '?' });
			// No DbType is passed, so the Oracle client infers the parameter type from the runtime
			// type of Value.
			DbParameter param = new OracleParameter(ParamName, Value);
			return param;
		}
		/// <summary>
		/// 创建数据库SQL参数
		/// </summary>
		/// <param name="ParamName">参数名称</param>
		/// <param name="DbType">参数数据类型</param>
		/// <returns>数据库SQL参数</returns>
		public DbParameter MakeParam(string ParamName, DbType DbType)
		{
			// A size of 0 sends the call to the branch that creates the parameter without a size.
			return MakeParam(ParamName, DbType, 0);
		}
		/// <summary>
		/// 创建数据库SQL参数
		/// </summary>
		/// <param name="ParamName">参数名称</param>
		/// <param name="DbType">参数数据类型</param>
		/// <param name="Size">参数大小</param>
		/// <returns>数据库SQL参数</returns>
		public DbParameter MakeParam(string ParamName, DbType DbType, Int32 Size)
		{
			// Same colon normalization as the value overload, so names built by either path
			// compare equal when parameter lists are searched by name.
			ParamName = ":" + ParamName.TrimStart(new char[] { ':' }).TrimStart(new char[] { '@' }).TrimStart(new char[] { '?' });
			OracleParameter param;
			// Only a positive size is passed on; 0 or a negative size leaves the size to the
			// Oracle client's default for that DbType.
			if (Size > 0)
				param = new OracleParameter(ParamName, DbType, Size);
			else
				param = new OracleParameter(ParamName, DbType);
			return param;
		}
		/// <summary>
		/// 根据SQL参数创建条件字符串表达式
		/// </summary>
		/// <param name="sqlparams">SQL参数</param>
		/// <returns>条件字符串表达式</returns>
		public string CreateWhere(params SqlParam[] sqlparams)
		{
			// The builder doubles as state: its Length shows whether a condition was already
			// written and so whether a connector is needed before the next one.
			StringBuilder sb = new StringBuilder();
			foreach (SqlParam SqlParam in sqlparams)
			{
				// SetField and SqlOrderBy entries are read by the UPDATE and SELECT builders;
				// skipping them here lets one SqlParam array carry assignments, ordering and
				// conditions together.
				if (SqlParam.SqlType == SqlType.SetField || SqlParam.SqlType == SqlType.SqlOrderBy)
				{
					continue;
				}
				//如果是And或or链接类型
				if (SqlParam.SqlType == SqlType.AND && sb.Length > 0)
				{
					// A connector is written only once text exists, so the SqlType of the first
					// written condition is ignored; [AND A, OR B, AND C] gives "A OR B AND C",
					// which Oracle reads with AND binding tighter unless the names carry
					// parentheses. Any SqlType other than AND, OR and the two skipped ones adds no
					// connector at all.
					sb.Append(" AND ");
				}
				else if (SqlParam.SqlType == SqlType.OR && sb.Length > 0)
				{
					sb.Append(" OR ");
				}

				if (SqlParam.WhereType == WhereType.Otherwise)
				{
					// Otherwise writes ParamName as raw SQL: Value is not read, no bracket or
					// parenthesis parsing happens and nothing is escaped.
					sb.Append(SqlParam.ParamName);
				}
				else
				{
					// A ParamName starting with "(" opens a group before this condition, and one
					// ending with ")" closes it afterwards, so "(Age" followed by "Score)" with
					// AND gives "(Age... AND Score...)". Only one parenthesis is written per side,
					// however many the name carries.
					if (SqlParam.ParamName.StartsWith("("))
					{
						sb.Append("(");
					}
					bool isEnd = false;
					if (SqlParam.ParamName.EndsWith(")"))
					{
						isEnd = true;
					}
					// Outer parentheses and square brackets are removed: "(Props[color]" becomes
					// "Props[color" here, and the split below yields column "Props" and key
					// "color"; a plain "[Name]" becomes "Name" with no key.
					string temp_paramname = SqlParam.ParamName.TrimStart(new char[] { '(' }).TrimEnd(new char[] { ')' })
						.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
					string Map_name = "";
					// Because the index must be above 0, a bracket needs at least one column
					// character before it; the text after the bracket becomes Map_name, which
					// selects among the key/value LIKE patterns further down ("*", "#" or a key
					// name).
					if (temp_paramname.IndexOf('[') > 0)
					{
						string[] ary = FPArray.SplitString(temp_paramname, "[");
						temp_paramname = ary[0];
						Map_name = ary[1];
					}

					// Single quotes are doubled so the value can sit inside a '...' literal, e.g.
					// O'Hara becomes O''Hara. ToString() runs for every non-Otherwise condition,
					// including IsNull and IsNotNull, so Value must not be null for those either.
					string temp_value = SqlParam.Value.ToString().Replace("'", "''");
					// A value holding both "[" and "]" pre-empts every other case except Like and
					// NotLike: it is compared as one quoted literal with the operator text from
					// DbUtils.GetWhereTypeString, even when the WhereType is In, Contain or
					// IsNull, and Map_name is not used.
					if (temp_value.IndexOf("[") >= 0 && temp_value.IndexOf("]") >= 0 && SqlParam.WhereType != WhereType.Like && SqlParam.WhereType != WhereType.NotLike)
					{
						sb.AppendFormat("{0}{1}'{2}'", temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), DbUtils.RegEsc(temp_value));
					}
					else
					{
						if (SqlParam.WhereType == WhereType.In)
						{
							// DbUtils.FormatInString builds the IN list from the raw value; an
							// empty result turns into "1=0", so an empty IN filter matches no rows
							// instead of emitting an empty IN().
							string tempstr = DbUtils.FormatInString(SqlParam.Value.ToString());
							if (!string.IsNullOrEmpty(tempstr))
							{
								sb.AppendFormat("{0} IN({1})", temp_paramname, tempstr);
							}
							else
							{
								sb.Append("1=0");
							}
						}
						else if (SqlParam.WhereType == WhereType.NotIn)
						{
							string tempstr = DbUtils.FormatInString(SqlParam.Value.ToString());
							if (!string.IsNullOrEmpty(tempstr))
							{
								// NOT IN on its own never matches rows whose column is NULL, so an
								// OR IS NULL arm keeps them; an empty list turns into "1=1", which
								// filters nothing.
								sb.AppendFormat("({0} NOT IN({1}) OR {0} IS NULL)", temp_paramname, tempstr);
							}
							else
							{
								sb.Append("1=1");
							}
						}
						else if (SqlParam.WhereType == WhereType.Like)
						{
							// An empty value produces "1=0" rather than LIKE '%%', so an empty
							// Like filter matches no rows.
							if (SqlParam.Value.ToString() != "")
							{
								// Keywords are split on comma, pipe, semicolon and space and
								// joined with OR; keys a and b on Title give "(Title LIKE '%a%' OR
								// Title LIKE '%b%')", each key passed through DbUtils.RegEsc
								// first.
								string[] likekey = FPArray.SplitString(temp_value, new string[] { ",", "|", ";", " " });
								string likestr = "";
								foreach (string str in likekey)
								{
									if (likestr != "")
									{
										likestr += " OR ";
									}
									if (Map_name != "")
									{
										// With a map key the column is searched as text holding
										// quoted "key":"value" pairs: "*" wants the keyword after
										// a ":" inside some value, "#" wants it before ":" inside
										// some key, and a named key wants it inside that key's
										// value, e.g. Props[color] with red gives Props LIKE
										// '%"color":"%red%"%'.
										if (Map_name == "*")
										{
											likestr += string.Format("{0} LIKE '%\":\"%{1}%\"%'", temp_paramname, DbUtils.RegEsc(str));
										}
										else if (Map_name == "#")
										{
											likestr += string.Format("{0} LIKE '%\"%{1}%\":\"%'", temp_paramname, DbUtils.RegEsc(str));
										}
										else
										{
											likestr += string.Format("{0} LIKE '%\"{1}\":\"%{2}%\"%'", temp_paramname, Map_name, DbUtils.RegEsc(str));
										}
									}
									else
									{
										likestr += string.Format("{0} LIKE '%{1}%'", temp_paramname, DbUtils.RegEsc(str));
									}
								}
								// Group parentheses are added only for two or more keys, so the OR
								// chain cannot mix with the connectors around it; a single key
								// stays bare.
								if (likekey.Length > 1)
								{
									likestr = "(" + likestr + ")";
								}
								sb.Append(likestr);
							}
							else
							{
								sb.Append("1=0");
							}
						}
						else if (SqlParam.WhereType == WhereType.NotLike)
						{
							if (SqlParam.Value.ToString() != "")
							{
								// Every keyword must be absent, so the NOT LIKE terms are joined
								// with AND; keys a and b on Title give "((Title NOT LIKE '%a%' AND
								// Title NOT LIKE '%b%') OR Title IS NULL)".
								string[] notlikekey = FPArray.SplitString(temp_value, new string[] { ",", "|", ";", " " });
								string notlikestr = "";
								foreach (string str in notlikekey)
								{
									if (notlikestr != "")
									{
										notlikestr += " AND ";
									}
									if (Map_name != "")
									{
										if (Map_name == "*")
										{
											notlikestr += string.Format("{0} NOT LIKE '%\":\"%{1}%\"%'", temp_paramname, DbUtils.RegEsc(str));
										}
										else if (Map_name == "#")
										{
											notlikestr += string.Format("{0} NOT LIKE '%\"%{1}%\":\"%'", temp_paramname, DbUtils.RegEsc(str));
										}
										else
										{
											notlikestr += string.Format("{0} NOT LIKE '%\"{1}\":\"%{2}%\"%'", temp_paramname, Map_name, DbUtils.RegEsc(str));
										}
									}
									else
									{
										notlikestr += string.Format("{0} NOT LIKE '%{1}%'", temp_paramname, DbUtils.RegEsc(str));
									}
								}
								if (notlikekey.Length > 1)
								{
									// Both arms add OR IS NULL because NOT LIKE on a NULL column
									// is never true; the inner extra pair of parentheses appears
									// only with several keys.
									notlikestr = string.Format("(({0}) OR {1} IS NULL)", notlikestr, temp_paramname);
								}
								else
								{
									notlikestr = string.Format("({0} OR {1} IS NULL)", notlikestr, temp_paramname);
								}
								sb.Append(notlikestr);
							}
							else
							{
								// An empty NotLike value filters nothing.
								sb.Append("1=1");
							}
						}
						else if (SqlParam.WhereType == WhereType.Contain)
						{
							// Contain treats the column as a comma-separated list and tests each
							// requested item, splitting the value on commas only; the per-item
							// tests are joined with OR, so any single item is enough.
							string containstr = "";
							foreach (string str in FPArray.SplitString(temp_value, ","))
							{
								if (containstr != "")
								{
									containstr += " OR ";
								}
								if (Map_name != "")
								{
									if (Map_name == "*")
									{
										// Inside a map value the three LIKEs cover the item
										// between two commas, the item right after the value's
										// opening quote and followed by a comma, and the item
										// after a comma right before the closing quote.
										containstr += string.Format("({0} LIKE '%\":\"%,{1},%\"%' OR {0} LIKE '%\":\"{1},%\"%' OR {0} LIKE '%\":\"%,{1}\"%')",
											temp_paramname, DbUtils.RegEsc(str));
									}
									else if (Map_name == "#")
									{
										// With "#" the item is matched as a whole key name
										// followed by ":", which asks whether that key is present,
										// whatever its value.
										containstr += string.Format("{0} LIKE '%\"{1}\":\"%'", temp_paramname, DbUtils.RegEsc(str));
									}
									else
									{
										containstr += string.Format("({0} LIKE '%\"{1}\":\"%,{2},%\"%' OR {0} LIKE '%\"{1}\":\"{2},%\"%' OR {0} LIKE '%\"{1}\":\"%,{2}\"%')",
											temp_paramname, Map_name, DbUtils.RegEsc(str));
									}
								}
								else
								{
									// Wrapping the column in commas makes the match whole-item: a
									// column "1,12,3" becomes ",1,12,3,", which matches '%,12,%'
									// but not '%,2,%'.
									containstr += string.Format("(','||{0}||',') LIKE '%,{1},%'",
										temp_paramname, DbUtils.RegEsc(str));
								}
							}
							if (containstr != "")
							{
								sb.AppendFormat("({0})", containstr);
							}
							else
							{
								// If no item text was produced, the condition becomes "1=0" and
								// matches nothing.
								sb.AppendFormat("1=0");
							}
						}
						else if (SqlParam.WhereType == WhereType.ContainOrEmpty)
						{
							// ContainOrEmpty is Contain plus one more arm in each item's group
							// that also accepts an empty map value ('"key":""') or, without a map
							// key, an empty-string or NULL column.
							string containstr = "";
							foreach (string str in FPArray.SplitString(temp_value, ","))
							{
								if (containstr != "")
								{
									containstr += " OR ";
								}
								if (Map_name != "")
								{
									if (Map_name == "*")
									{
										containstr += string.Format("({0} LIKE '%\":\"%,{1},%\"%' OR {0} LIKE '%\":\"{1},%\"%' OR {0} LIKE '%\":\"%,{1}\"%' OR {0} LIKE '%\":\"\"%')",
											temp_paramname, DbUtils.RegEsc(str));
									}
									else if (Map_name == "#")
									{
										containstr += string.Format("{0} LIKE '%\"{1}\":\"%'", temp_paramname, DbUtils.RegEsc(str));
									}
									else
									{
										containstr += string.Format("({0} LIKE '%\"{1}\":\"%,{2},%\"%' OR {0} LIKE '%\"{1}\":\"{2},%\"%' OR {0} LIKE '%\"{1}\":\"%,{2}\"%' OR {0} LIKE '%\"{1}\":\"\"%')",
											temp_paramname, Map_name, DbUtils.RegEsc(str));
									}
								}
								else
								{
									containstr += string.Format("((','||{0}||',') LIKE '%,{1},%' OR {0}='' OR {0} IS NULL)",
										temp_paramname, DbUtils.RegEsc(str));
								}
							}
							if (containstr != "")
							{
								sb.AppendFormat("({0})", containstr);
							}
							else
							{
								sb.AppendFormat("1=0");
							}
						}
						else if (SqlParam.WhereType == WhereType.NotContain)
						{
							// NotContain requires every item to be absent, so the per-item NOT
							// LIKE terms are joined with AND, and the whole is wrapped with OR IS
							// NULL so rows with a NULL column still pass.
							string notcontainstr = "";
							foreach (string str in FPArray.SplitString(temp_value, ","))
							{
								if (notcontainstr != "")
								{
									notcontainstr += " AND ";
								}
								if (Map_name != "")
								{
									if (Map_name == "*")
									{
										notcontainstr += string.Format("({0} NOT LIKE '%\":\"%,{1},%\"%' AND {0} NOT LIKE '%\":\"{1},%\"%' AND {0} NOT LIKE '%\":\"%,{1}\"%')",
											temp_paramname, DbUtils.RegEsc(str));
									}
									else if (Map_name == "#")
									{
										notcontainstr += string.Format("{0} NOT LIKE '%\"{1}\":\"%'", temp_paramname, DbUtils.RegEsc(str));
									}
									else
									{
										notcontainstr += string.Format("({0} NOT LIKE '%\"{1}\":\"%,{2},%\"%' AND {0} NOT LIKE '%\"{1}\":\"{2},%\"%' AND {0} NOT LIKE '%\"{1}\":\"%,{2}\"%')",
											temp_paramname, Map_name, DbUtils.RegEsc(str));
									}
								}
								else
								{
									notcontainstr += string.Format("(','||{0}||',') NOT LIKE '%,{1},%'",
										temp_paramname, DbUtils.RegEsc(str));
								}
							}
							if (notcontainstr != "")
							{
								sb.AppendFormat("(({0}) OR {1} IS NULL)", notcontainstr, temp_paramname);
							}
							else
							{
								// An empty item list gives "1=1" and filters nothing.
								sb.AppendFormat("1=1");
							}
						}
						else if (SqlParam.WhereType == WhereType.IsNull)
						{
							// For the null tests the column part may list several columns
							// separated by commas, all joined with AND; "A,B" yields "(A IS NULL
							// AND B IS NULL )". The value is not used beyond the earlier ToString.
							string[] fields = FPArray.SplitString(temp_paramname, ",");
							if (fields.Length > 1)
							{
								string temp_str = "";
								foreach (string field in fields)
								{
									if (temp_str != "")
									{
										temp_str += " AND ";
									}
									temp_str += string.Format("{0} IS NULL ", field);
								}
								sb.Append("(" + temp_str + ")");
							}
							else
							{
								sb.AppendFormat("{0} IS NULL", temp_paramname);
							}
						}
						else if (SqlParam.WhereType == WhereType.IsNotNull)
						{
							// Same column-list handling as IsNull; every listed column must be
							// non-null.
							string[] fields = FPArray.SplitString(temp_paramname, ",");
							if (fields.Length > 1)
							{
								string temp_str = "";
								foreach (string field in fields)
								{
									if (temp_str != "")
									{
										temp_str += " AND ";
									}
									temp_str += string.Format("{0} IS NOT NULL ", field);
								}
								sb.Append("(" + temp_str + ")");
							}
							else
							{
								sb.AppendFormat("{0} IS NOT NULL", temp_paramname);
							}
						}
						else if (SqlParam.WhereType == WhereType.IsNullOrEmpty)
						{
							// Each listed column must be NULL or equal to the empty string, and
							// the per-column pairs are joined with AND.
							string[] fields = FPArray.SplitString(temp_paramname, ",");
							if (fields.Length > 1)
							{
								string temp_str = "";
								foreach (string field in fields)
								{
									if (temp_str != "")
									{
										temp_str += " AND ";
									}
									temp_str += string.Format("({0} IS NULL OR {0}='')", field);
								}
								sb.Append("(" + temp_str + ")");
							}
							else
							{
								sb.AppendFormat("({0} IS NULL OR {0}='')", temp_paramname);
							}
						}
						else if (SqlParam.WhereType == WhereType.EqOrEmpty)
						{
							// EqOrEmpty writes the same IS NULL text as IsNull, one term per
							// listed column, and never reads the value.
							string[] fields = FPArray.SplitString(temp_paramname, ",");
							if (fields.Length > 1)
							{
								string temp_str = "";
								foreach (string field in fields)
								{
									if (temp_str != "")
									{
										temp_str += " AND ";
									}
									temp_str += string.Format("{0} IS NULL", field);
								}
								sb.Append("(" + temp_str + ")");
							}
							else
							{
								sb.AppendFormat("{0} IS NULL", temp_paramname);
							}
						}
						else
						{
							//判断是否是MAP字段
							if (Map_name != "")
							{
								// The remaining operators on a map key become one LIKE on the
								// exact value, ignoring the WhereType operator: Props[color] with
								// red gives Props LIKE '%"color":"red"%'; "*" looks for the value
								// under any key and "#" for a key with that name.
								if (Map_name == "*")
								{
									sb.AppendFormat("{0} LIKE '%\":\"{1}\"%'", temp_paramname, DbUtils.RegEsc(temp_value));
								}
								else if (Map_name == "#")
								{
									sb.AppendFormat("{0} LIKE '%\"{1}\":\"%'", temp_paramname, DbUtils.RegEsc(temp_value));
								}
								else
								{
									sb.AppendFormat("{0} LIKE '%\"{1}\":\"{2}\"%'", temp_paramname, Map_name, DbUtils.RegEsc(temp_value));
								}
							}
							else
							{
								// Quoting follows the runtime type of Value: strings and DateTime
								// values go inside single quotes, while anything else, such as an
								// int or decimal, is written bare, so Age with 30 gives
								// "Age<op>30" and Name with "30" gives "Name<op>'30'".
								Type temp_type = SqlParam.Value.GetType();
								if (temp_type == typeof(string) || temp_type == typeof(DateTime)
									|| temp_type == typeof(DateTime?))
								{
									// The range operators and Neq add OR IS NULL so rows with a
									// NULL column are kept, e.g. "(Age<op>30 OR Age IS NULL)";
									// every other operator writes a strict comparison with no NULL
									// arm.
									if (SqlParam.WhereType == WhereType.Gte || SqlParam.WhereType == WhereType.Gt
										|| SqlParam.WhereType == WhereType.Lt || SqlParam.WhereType == WhereType.Lte
										|| SqlParam.WhereType == WhereType.Neq)
									{
										sb.AppendFormat("({0}{1}'{2}' OR {0} IS NULL)", temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), DbUtils.RegEsc(temp_value));
									}
									else
									{
										sb.AppendFormat("{0}{1}'{2}'", temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), DbUtils.RegEsc(temp_value));
									}
								}
								else
								{
									if (SqlParam.WhereType == WhereType.Gte || SqlParam.WhereType == WhereType.Gt
										|| SqlParam.WhereType == WhereType.Lt || SqlParam.WhereType == WhereType.Lte
										|| SqlParam.WhereType == WhereType.Neq)
									{
										sb.AppendFormat("({0}{1}{2} OR {0} IS NULL)", temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), DbUtils.RegEsc(temp_value));
									}
									else
									{
										sb.AppendFormat("{0}{1}{2}", temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), DbUtils.RegEsc(temp_value));
									}
								}
							}
						}
					}
					// Closes the group opened by a ParamName ending in ")".
					if (isEnd)
					{
						sb.Append(")");
					}
				}
			}
			// An empty string comes back when the array was empty or every entry was skipped;
			// callers test for that before writing WHERE.
			return sb.ToString();
		}
		/// <summary>
		/// 根据SQL参数创建条件字符串表达式
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="sqlparams">SQL参数</param>
		/// <returns>条件字符串表达式</returns>
		public string CreateWhere<T>(params SqlParam[] sqlparams)
		{
			// Same assembly as the non-generic inline overload except in the last branch, where
			// the declared type of a matching property of T, rather than the runtime type of
			// Value, decides whether the value is quoted.
			Type temp_type = typeof(T);
			StringBuilder sb = new StringBuilder();
			foreach (SqlParam SqlParam in sqlparams)
			{
				if (SqlParam.SqlType == SqlType.SetField || SqlParam.SqlType == SqlType.SqlOrderBy)
				{
					continue;
				}
				//如果是And或or链接类型
				if (SqlParam.SqlType == SqlType.AND && sb.Length > 0)
				{
					sb.Append(" AND ");
				}
				else if (SqlParam.SqlType == SqlType.OR && sb.Length > 0)
				{
					sb.Append(" OR ");
				}

				if (SqlParam.WhereType == WhereType.Otherwise)
				{
					sb.Append(SqlParam.ParamName);
				}
				else
				{
					if (SqlParam.ParamName.StartsWith("("))
					{
						sb.Append("(");
					}
					bool isEnd = false;
					if (SqlParam.ParamName.EndsWith(")"))
					{
						isEnd = true;
					}
					string temp_paramname = SqlParam.ParamName.TrimStart(new char[] { '(' }).TrimEnd(new char[] { ')' })
						.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
					string Map_name = "";
					if (temp_paramname.IndexOf('[') > 0)
					{
						string[] ary = FPArray.SplitString(temp_paramname, "[");
						temp_paramname = ary[0];
						Map_name = ary[1];
					}

					// This overload also writes every value inline; no parameter objects are
					// created.
					string temp_value = SqlParam.Value.ToString().Replace("'", "''");
					if (temp_value.IndexOf("[") >= 0 && temp_value.IndexOf("]") >= 0 && SqlParam.WhereType != WhereType.Like && SqlParam.WhereType != WhereType.NotLike)
					{
						sb.AppendFormat("{0}{1}'{2}'", temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), DbUtils.RegEsc(temp_value));
					}
					else
					{
						if (SqlParam.WhereType == WhereType.In)
						{
							string tempstr = DbUtils.FormatInString(SqlParam.Value.ToString());
							if (!string.IsNullOrEmpty(tempstr))
							{
								sb.AppendFormat("{0} IN({1})", temp_paramname, tempstr);
							}
							else
							{
								sb.Append("1=0");
							}
						}
						else if (SqlParam.WhereType == WhereType.NotIn)
						{
							string tempstr = DbUtils.FormatInString(SqlParam.Value.ToString());
							if (!string.IsNullOrEmpty(tempstr))
							{
								sb.AppendFormat("({0} NOT IN({1}) OR {0} IS NULL)", temp_paramname, tempstr);
							}
							else
							{
								sb.Append("1=1");
							}
						}
						else if (SqlParam.WhereType == WhereType.Like)
						{
							if (SqlParam.Value.ToString() != "")
							{
								string[] likekey = FPArray.SplitString(temp_value, new string[] { ",", "|", ";", " " });
								string likestr = "";
								foreach (string str in likekey)
								{
									if (likestr != "")
									{
										likestr += " OR ";
									}
									if (Map_name != "")
									{
										if (Map_name == "*")
										{
											likestr += string.Format("{0} LIKE '%\":\"%{1}%\"%'", temp_paramname, DbUtils.RegEsc(str));
										}
										else if (Map_name == "#")
										{
											likestr += string.Format("{0} LIKE '%\"%{1}%\":\"%'", temp_paramname, DbUtils.RegEsc(str));
										}
										else
										{
											likestr += string.Format("{0} LIKE '%\"{1}\":\"%{2}%\"%'", temp_paramname, Map_name, DbUtils.RegEsc(str));
										}
									}
									else
									{
										likestr += string.Format("{0} LIKE '%{1}%'", temp_paramname, DbUtils.RegEsc(str));
									}
								}
								if (likekey.Length > 1)
								{
									likestr = "(" + likestr + ")";
								}
								sb.Append(likestr);
							}
							else
							{
								sb.Append("1=0");
							}
						}
						else if (SqlParam.WhereType == WhereType.NotLike)
						{
							if (SqlParam.Value.ToString() != "")
							{
								string[] notlikekey = FPArray.SplitString(temp_value, new string[] { ",", "|", ";", " " });
								string notlikestr = "";
								foreach (string str in notlikekey)
								{
									if (notlikestr != "")
									{
										notlikestr += " AND ";
									}
									if (Map_name != "")
									{
										if (Map_name == "*")
										{
											notlikestr += string.Format("{0} NOT LIKE '%\":\"%{1}%\"%'", temp_paramname, DbUtils.RegEsc(str));
										}
										else if (Map_name == "#")
										{
											notlikestr += string.Format("{0} NOT LIKE '%\"%{1}%\":\"%'", temp_paramname, DbUtils.RegEsc(str));
										}
										else
										{
											notlikestr += string.Format("{0} NOT LIKE '%\"{1}\":\"%{2}%\"%'", temp_paramname, Map_name, DbUtils.RegEsc(str));
										}
									}
									else
									{
										notlikestr += string.Format("{0} NOT LIKE '%{1}%'", temp_paramname, DbUtils.RegEsc(str));
									}
								}
								if (notlikekey.Length > 1)
								{
									notlikestr = string.Format("(({0}) OR {1} IS NULL)", notlikestr, temp_paramname);
								}
								else
								{
									notlikestr = string.Format("({0} OR {1} IS NULL)", notlikestr, temp_paramname);
								}
								sb.Append(notlikestr);
							}
							else
							{
								sb.Append("1=1");
							}
						}
						else if (SqlParam.WhereType == WhereType.Contain)
						{
							// Contain, ContainOrEmpty and NotContain use the same patterns as the
							// non-generic overload; T is not consulted for them.
							string containstr = "";
							foreach (string str in FPArray.SplitString(temp_value, ","))
							{
								if (containstr != "")
								{
									containstr += " OR ";
								}
								if (Map_name != "")
								{
									if (Map_name == "*")
									{
										containstr += string.Format("({0} LIKE '%\":\"%,{1},%\"%' OR {0} LIKE '%\":\"{1},%\"%' OR {0} LIKE '%\":\"%,{1}\"%')",
											temp_paramname, DbUtils.RegEsc(str));
									}
									else if (Map_name == "#")
									{
										containstr += string.Format("{0} LIKE '%\"{1}\":\"%'", temp_paramname, DbUtils.RegEsc(str));
									}
									else
									{
										containstr += string.Format("({0} LIKE '%\"{1}\":\"%,{2},%\"%' OR {0} LIKE '%\"{1}\":\"{2},%\"%' OR {0} LIKE '%\"{1}\":\"%,{2}\"%')",
											temp_paramname, Map_name, DbUtils.RegEsc(str));
									}
								}
								else
								{
									containstr += string.Format("(','||{0}||',') LIKE '%,{1},%'",
										temp_paramname, DbUtils.RegEsc(str));
								}
							}
							if (containstr != "")
							{
								sb.AppendFormat("({0})", containstr);
							}
							else
							{
								sb.AppendFormat("1=0");
							}
						}
						else if (SqlParam.WhereType == WhereType.ContainOrEmpty)
						{
							string containstr = "";
							foreach (string str in FPArray.SplitString(temp_value, ","))
							{
								if (containstr != "")
								{
									containstr += " OR ";
								}
								if (Map_name != "")
								{
									if (Map_name == "*")
									{
										containstr += string.Format("({0} LIKE '%\":\"%,{1},%\"%' OR {0} LIKE '%\":\"{1},%\"%' OR {0} LIKE '%\":\"%,{1}\"%' OR {0} LIKE '%\":\"\"%')",
											temp_paramname, DbUtils.RegEsc(str));
									}
									else if (Map_name == "#")
									{
										containstr += string.Format("{0} LIKE '%\"{1}\":\"%'", temp_paramname, DbUtils.RegEsc(str));
									}
									else
									{
										containstr += string.Format("({0} LIKE '%\"{1}\":\"%,{2},%\"%' OR {0} LIKE '%\"{1}\":\"{2},%\"%' OR {0} LIKE '%\"{1}\":\"%,{2}\"%' OR {0} LIKE '%\"{1}\":\"\"%')",
											temp_paramname, Map_name, DbUtils.RegEsc(str));
									}
								}
								else
								{
									containstr += string.Format("((','||{0}||',') LIKE '%,{1},%' OR {0}='' OR {0} IS NULL)",
										temp_paramname, DbUtils.RegEsc(str));
								}
							}
							if (containstr != "")
							{
								sb.AppendFormat("({0})", containstr);
							}
							else
							{
								sb.AppendFormat("1=0");
							}
						}
						else if (SqlParam.WhereType == WhereType.NotContain)
						{
							string notcontainstr = "";
							foreach (string str in FPArray.SplitString(temp_value, ","))
							{
								if (notcontainstr != "")
								{
									notcontainstr += " AND ";
								}
								if (Map_name != "")
								{
									if (Map_name == "*")
									{
										notcontainstr += string.Format("({0} NOT LIKE '%\":\"%,{1},%\"%' AND {0} NOT LIKE '%\":\"{1},%\"%' AND {0} NOT LIKE '%\":\"%,{1}\"%')",
											temp_paramname, DbUtils.RegEsc(str));
									}
									else if (Map_name == "#")
									{
										notcontainstr += string.Format("{0} NOT LIKE '%\"{1}\":\"%'", temp_paramname, DbUtils.RegEsc(str));
									}
									else
									{
										notcontainstr += string.Format("({0} NOT LIKE '%\"{1}\":\"%,{2},%\"%' AND {0} NOT LIKE '%\"{1}\":\"{2},%\"%' AND {0} NOT LIKE '%\"{1}\":\"%,{2}\"%')",
											temp_paramname, Map_name, DbUtils.RegEsc(str));
									}
								}
								else
								{
									notcontainstr += string.Format("(','||{0}||',') NOT LIKE '%,{1},%'",
										temp_paramname, DbUtils.RegEsc(str));
								}
							}
							if (notcontainstr != "")
							{
								sb.AppendFormat("(({0}) OR {1} IS NULL)", notcontainstr, temp_paramname);
							}
							else
							{
								sb.AppendFormat("1=1");
							}
						}
						else if (SqlParam.WhereType == WhereType.IsNull)
						{
							// The null tests ignore T as well and only split the column part on
							// commas.
							string[] fields = FPArray.SplitString(temp_paramname, ",");
							if (fields.Length > 1)
							{
								string temp_str = "";
								foreach (string field in fields)
								{
									if (temp_str != "")
									{
										temp_str += " AND ";
									}
									temp_str += string.Format("{0} IS NULL ", field);
								}
								sb.Append("(" + temp_str + ")");
							}
							else
							{
								sb.AppendFormat("{0} IS NULL", temp_paramname);
							}
						}
						else if (SqlParam.WhereType == WhereType.IsNotNull)
						{
							string[] fields = FPArray.SplitString(temp_paramname, ",");
							if (fields.Length > 1)
							{
								string temp_str = "";
								foreach (string field in fields)
								{
									if (temp_str != "")
									{
										temp_str += " AND ";
									}
									temp_str += string.Format("{0} IS NOT NULL ", field);
								}
								sb.Append("(" + temp_str + ")");
							}
							else
							{
								sb.AppendFormat("{0} IS NOT NULL", temp_paramname);
							}
						}
						else if (SqlParam.WhereType == WhereType.IsNullOrEmpty)
						{
							string[] fields = FPArray.SplitString(temp_paramname, ",");
							if (fields.Length > 1)
							{
								string temp_str = "";
								foreach (string field in fields)
								{
									if (temp_str != "")
									{
										temp_str += " AND ";
									}
									temp_str += string.Format("({0} IS NULL OR {0}='')", field);
								}
								sb.Append("(" + temp_str + ")");
							}
							else
							{
								sb.AppendFormat("({0} IS NULL OR {0}='')", temp_paramname);
							}
						}
						else if (SqlParam.WhereType == WhereType.EqOrEmpty)
						{
							string[] fields = FPArray.SplitString(temp_paramname, ",");
							if (fields.Length > 1)
							{
								string temp_str = "";
								foreach (string field in fields)
								{
									if (temp_str != "")
									{
										temp_str += " AND ";
									}
									temp_str += string.Format("{0} IS NULL", field);
								}
								sb.Append("(" + temp_str + ")");
							}
							else
							{
								sb.AppendFormat("{0} IS NULL", temp_paramname);
							}
						}
						else
						{
							bool bHasProperty = false;
							// Public properties are searched by exact, case-sensitive name against
							// the stripped column name; a name that matches no property falls
							// through to the runtime-type rule after the loop.
							PropertyInfo[] props = temp_type.GetProperties();
							foreach (PropertyInfo prop in props)
							{
								if (prop.Name == temp_paramname)
								{
									bHasProperty = true;
									// A matching property declared as string, DateTime or
									// DateTime? gives a quoted literal even when Value is a
									// number, so Code declared string with Value 7 yields
									// "Code<op>'7'".
									if (Map_name == "" && (prop.PropertyType == typeof(string) || prop.PropertyType == typeof(DateTime)
										|| prop.PropertyType == typeof(DateTime?)))
									{
										if (SqlParam.WhereType == WhereType.Gte || SqlParam.WhereType == WhereType.Gt
											|| SqlParam.WhereType == WhereType.Lt || SqlParam.WhereType == WhereType.Lte
											|| SqlParam.WhereType == WhereType.Neq)
										{
											sb.AppendFormat("({0}{1}'{2}' OR {0} IS NULL)",
												temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), DbUtils.RegEsc(temp_value));
										}
										else
										{
											sb.AppendFormat("{0}{1}'{2}'",
												temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), DbUtils.RegEsc(temp_value));
										}
									}
									else
									{
										//判断是否是MAP字段
										if (Map_name != "")
										{
											// A matching property with a map key uses the map LIKE
											// patterns; with any other declared type and no map
											// key the value is written bare.
											if (Map_name == "*")
											{
												sb.AppendFormat("{0} LIKE '%\":\"{1}\"%'", temp_paramname, DbUtils.RegEsc(temp_value));
											}
											else if (Map_name == "#")
											{
												sb.AppendFormat("{0} LIKE '%\"{1}\":\"%'", temp_paramname, DbUtils.RegEsc(temp_value));
											}
											else
											{
												sb.AppendFormat("{0} LIKE '%\"{1}\":\"{2}\"%'", temp_paramname, Map_name, DbUtils.RegEsc(temp_value));
											}
										}
										else
										{
											if (SqlParam.WhereType == WhereType.Gte || SqlParam.WhereType == WhereType.Gt
												|| SqlParam.WhereType == WhereType.Lt || SqlParam.WhereType == WhereType.Lte
												|| SqlParam.WhereType == WhereType.Neq)
											{
												sb.AppendFormat("({0}{1}{2} OR {0} IS NULL)",
													temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), DbUtils.RegEsc(temp_value));
											}
											else
											{
												sb.AppendFormat("{0}{1}{2}",
													temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), DbUtils.RegEsc(temp_value));
											}
										}
									}
								}
							}
							// No property of T has this name, so the condition is built exactly as
							// in the non-generic overload, from the runtime type of Value.
							if (!bHasProperty)
							{
								//判断是否是MAP字段
								if (Map_name != "")
								{
									if (Map_name == "*")
									{
										sb.AppendFormat("{0} LIKE '%\":\"{1}\"%'", temp_paramname, DbUtils.RegEsc(temp_value));
									}
									else if (Map_name == "#")
									{
										sb.AppendFormat("{0} LIKE '%\"{1}\":\"%'", temp_paramname, DbUtils.RegEsc(temp_value));
									}
									else
									{
										sb.AppendFormat("{0} LIKE '%\"{1}\":\"{2}\"%'", temp_paramname, Map_name, DbUtils.RegEsc(temp_value));
									}
								}
								else
								{
									Type temp_type2 = SqlParam.Value.GetType();
									if (temp_type2 == typeof(string) || temp_type2 == typeof(DateTime)
										|| temp_type2 == typeof(DateTime?))
									{
										if (SqlParam.WhereType == WhereType.Gte || SqlParam.WhereType == WhereType.Gt
											|| SqlParam.WhereType == WhereType.Lt || SqlParam.WhereType == WhereType.Lte
											|| SqlParam.WhereType == WhereType.Neq)
										{
											sb.AppendFormat("({0}{1}'{2}' OR {0} IS NULL)", temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), DbUtils.RegEsc(temp_value));
										}
										else
										{
											sb.AppendFormat("{0}{1}'{2}'", temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), DbUtils.RegEsc(temp_value));
										}
									}
									else
									{
										if (SqlParam.WhereType == WhereType.Gte || SqlParam.WhereType == WhereType.Gt
											|| SqlParam.WhereType == WhereType.Lt || SqlParam.WhereType == WhereType.Lte
											|| SqlParam.WhereType == WhereType.Neq)
										{
											sb.AppendFormat("({0}{1}{2} OR {0} IS NULL)", temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), DbUtils.RegEsc(temp_value));
										}
										else
										{
											sb.AppendFormat("{0}{1}{2}", temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), DbUtils.RegEsc(temp_value));
										}
									}
								}
							}
						}
					}
					if (isEnd)
					{
						sb.Append(")");
					}
				}
			}
			return sb.ToString();
		}
		/// <summary>
		/// 根据SQL参数创建带:的字符串表达式
		/// </summary>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <param name="sqlparams">SQL参数</param>
		/// <returns>带:的字符串表达式</returns>
		public string CreateWhere(List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
		{
			// Same shape as the inline overloads, but the bracketed-value case and the last
			// comparison case bind values as parameters appended to dbparamlist; In, Like, Contain
			// and the null tests still write their values inline. The list must not be null once
			// one of the binding cases is reached.
			StringBuilder sb = new StringBuilder();
			foreach (SqlParam SqlParam in sqlparams)
			{
				if (SqlParam.SqlType == SqlType.SetField || SqlParam.SqlType == SqlType.SqlOrderBy)
				{
					continue;
				}
				//如果是And或or链接类型
				if (SqlParam.SqlType == SqlType.AND && sb.Length > 0)
				{
					sb.Append(" AND ");
				}
				else if (SqlParam.SqlType == SqlType.OR && sb.Length > 0)
				{
					sb.Append(" OR ");
				}

				if (SqlParam.WhereType == WhereType.Otherwise)
				{
					// Otherwise text is still copied verbatim, so any bind variable it mentions
					// must be added to the list by the caller.
					sb.Append(SqlParam.ParamName);
				}
				else
				{
					if (SqlParam.ParamName.StartsWith("("))
					{
						sb.Append("(");
					}
					bool isEnd = false;
					if (SqlParam.ParamName.EndsWith(")"))
					{
						isEnd = true;
					}
					string temp_paramname = SqlParam.ParamName.TrimStart(new char[] { '(' }).TrimEnd(new char[] { ')' })
						.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
					string Map_name = "";
					if (temp_paramname.IndexOf('[') > 0)
					{
						string[] ary = FPArray.SplitString(temp_paramname, "[");
						temp_paramname = ary[0];
						Map_name = ary[1];
					}

					string temp_value = SqlParam.Value.ToString().Replace("'", "''");
					if (temp_value.IndexOf("[") >= 0 && temp_value.IndexOf("]") >= 0 && SqlParam.WhereType != WhereType.Like && SqlParam.WhereType != WhereType.NotLike)
					{
						// The name is the column, "_" and the list's current count, so with three
						// parameters already present Code becomes ":Code_3"; the count rises with
						// each add, keeping names from this case distinct within one list.
						string temp_str = temp_paramname + "_" + dbparamlist.Count;
						sb.AppendFormat("{0}{1}:{2}", temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), temp_str);
						// The raw Value goes into the parameter rather than the quote-doubled
						// text, because a bound value is not parsed as SQL.
						dbparamlist.Add(MakeParam(temp_str, SqlParam.Value));
					}
					else
					{
						if (SqlParam.WhereType == WhereType.In)
						{
							string tempstr = DbUtils.FormatInString(SqlParam.Value.ToString());
							if (!string.IsNullOrEmpty(tempstr))
							{
								sb.AppendFormat("{0} IN({1})", temp_paramname, tempstr);
							}
							else
							{
								sb.Append("1=0");
							}
						}
						else if (SqlParam.WhereType == WhereType.NotIn)
						{
							string tempstr = DbUtils.FormatInString(SqlParam.Value.ToString());
							if (!string.IsNullOrEmpty(tempstr))
							{
								sb.AppendFormat("({0} NOT IN({1}) OR {0} IS NULL)", temp_paramname, tempstr);
							}
							else
							{
								sb.Append("1=1");
							}
						}
						else if (SqlParam.WhereType == WhereType.Like)
						{
							// Emptiness is tested on the quote-doubled text here, which is empty
							// exactly when the raw value is.
							if (temp_value != "")
							{
								string[] likekey = FPArray.SplitString(temp_value, new string[] { ",", "|", ";", " " });
								string likestr = "";
								foreach (string str in likekey)
								{
									if (likestr != "")
									{
										likestr += " OR ";
									}
									if (Map_name != "")
									{
										if (Map_name == "*")
										{
											likestr += string.Format("{0} LIKE '%\":\"%{1}%\"%'", temp_paramname, DbUtils.RegEsc(str));
										}
										else if (Map_name == "#")
										{
											likestr += string.Format("{0} LIKE '%\"%{1}%\":\"%'", temp_paramname, DbUtils.RegEsc(str));
										}
										else
										{
											likestr += string.Format("{0} LIKE '%\"{1}\":\"%{2}%\"%'", temp_paramname, Map_name, DbUtils.RegEsc(str));
										}
									}
									else
									{
										likestr += string.Format("{0} LIKE '%{1}%'", temp_paramname, DbUtils.RegEsc(str));
									}
								}
								if (likekey.Length > 1)
								{
									likestr = "(" + likestr + ")";
								}
								sb.Append(likestr);
							}
							else
							{
								sb.Append("1=0");
							}
						}
						else if (SqlParam.WhereType == WhereType.NotLike)
						{
							if (temp_value != "")
							{
								string[] notlikekey = FPArray.SplitString(temp_value, new string[] { ",", "|", ";", " " });
								string notlikestr = "";
								foreach (string str in notlikekey)
								{
									if (notlikestr != "")
									{
										notlikestr += " AND ";
									}
									if (Map_name != "")
									{
										if (Map_name == "*")
										{
											notlikestr += string.Format("{0} NOT LIKE '%\":\"%{1}%\"%'", temp_paramname, DbUtils.RegEsc(str));
										}
										else if (Map_name == "#")
										{
											notlikestr += string.Format("{0} NOT LIKE '%\"%{1}%\":\"%'", temp_paramname, DbUtils.RegEsc(str));
										}
										else
										{
											notlikestr += string.Format("{0} NOT LIKE '%\"{1}\":\"%{2}%\"%'", temp_paramname, Map_name, DbUtils.RegEsc(str));
										}
									}
									else
									{
										notlikestr += string.Format("{0} NOT LIKE '%{1}%'", temp_paramname, DbUtils.RegEsc(str));
									}
								}
								if (notlikekey.Length > 1)
								{
									notlikestr = string.Format("(({0}) OR {1} IS NULL)", notlikestr, temp_paramname);
								}
								else
								{
									notlikestr = string.Format("({0} OR {1} IS NULL)", notlikestr, temp_paramname);
								}
								sb.Append(notlikestr);
							}
							else
							{
								sb.Append("1=1");
							}
						}
						else if (SqlParam.WhereType == WhereType.Contain)
						{
							string containstr = "";
							foreach (string str in FPArray.SplitString(temp_value, ","))
							{
								if (containstr != "")
								{
									containstr += " OR ";
								}
								if (Map_name != "")
								{
									if (Map_name == "*")
									{
										containstr += string.Format("({0} LIKE '%\":\"%,{1},%\"%' OR {0} LIKE '%\":\"{1},%\"%' OR {0} LIKE '%\":\"%,{1}\"%')",
											temp_paramname, DbUtils.RegEsc(str));
									}
									else if (Map_name == "#")
									{
										containstr += string.Format("{0} LIKE '%\"{1}\":\"%'", temp_paramname, DbUtils.RegEsc(str));
									}
									else
									{
										containstr += string.Format("({0} LIKE '%\"{1}\":\"%,{2},%\"%' OR {0} LIKE '%\"{1}\":\"{2},%\"%' OR {0} LIKE '%\"{1}\":\"%,{2}\"%')",
											temp_paramname, Map_name, DbUtils.RegEsc(str));
									}
								}
								else
								{
									containstr += string.Format("(','||{0}||',') LIKE '%,{1},%'",
										temp_paramname, DbUtils.RegEsc(str));
								}
							}
							if (containstr != "")
							{
								sb.AppendFormat("({0})", containstr);
							}
							else
							{
								sb.AppendFormat("1=0");
							}
						}
						else if (SqlParam.WhereType == WhereType.ContainOrEmpty)
						{
							string containstr = "";
							foreach (string str in FPArray.SplitString(temp_value, ","))
							{
								if (containstr != "")
								{
									containstr += " OR ";
								}
								if (Map_name != "")
								{
									if (Map_name == "*")
									{
										containstr += string.Format("({0} LIKE '%\":\"%,{1},%\"%' OR {0} LIKE '%\":\"{1},%\"%' OR {0} LIKE '%\":\"%,{1}\"%' OR {0} LIKE '%\":\"\"%')",
											temp_paramname, DbUtils.RegEsc(str));
									}
									else if (Map_name == "#")
									{
										containstr += string.Format("{0} LIKE '%\"{1}\":\"%'", temp_paramname, DbUtils.RegEsc(str));
									}
									else
									{
										containstr += string.Format("({0} LIKE '%\"{1}\":\"%,{2},%\"%' OR {0} LIKE '%\"{1}\":\"{2},%\"%' OR {0} LIKE '%\"{1}\":\"%,{2}\"%' OR {0} LIKE '%\"{1}\":\"\"%')",
											temp_paramname, Map_name, DbUtils.RegEsc(str));
									}
								}
								else
								{
									containstr += string.Format("((','||{0}||',') LIKE '%,{1},%' OR {0}='' OR {0} IS NULL)",
										temp_paramname, DbUtils.RegEsc(str));
								}
							}
							if (containstr != "")
							{
								sb.AppendFormat("({0})", containstr);
							}
							else
							{
								sb.AppendFormat("1=0");
							}
						}
						else if (SqlParam.WhereType == WhereType.NotContain)
						{
							string notcontainstr = "";
							foreach (string str in FPArray.SplitString(temp_value, ","))
							{
								if (notcontainstr != "")
								{
									notcontainstr += " AND ";
								}
								if (Map_name != "")
								{
									if (Map_name == "*")
									{
										notcontainstr += string.Format("({0} NOT LIKE '%\":\"%,{1},%\"%' AND {0} NOT LIKE '%\":\"{1},%\"%' AND {0} NOT LIKE '%\":\"%,{1}\"%')",
											temp_paramname, DbUtils.RegEsc(str));
									}
									else if (Map_name == "#")
									{
										notcontainstr += string.Format("{0} NOT LIKE '%\"{1}\":\"%'", temp_paramname, DbUtils.RegEsc(str));
									}
									else
									{
										notcontainstr += string.Format("({0} NOT LIKE '%\"{1}\":\"%,{2},%\"%' AND {0} NOT LIKE '%\"{1}\":\"{2},%\"%' AND {0} NOT LIKE '%\"{1}\":\"%,{2}\"%')",
											temp_paramname, Map_name, DbUtils.RegEsc(str));
									}
								}
								else
								{
									notcontainstr += string.Format("(','||{0}||',') NOT LIKE '%,{1},%'",
										temp_paramname, DbUtils.RegEsc(str));
								}
							}
							if (notcontainstr != "")
							{
								sb.AppendFormat("(({0}) OR {1} IS NULL)", notcontainstr, temp_paramname);
							}
							else
							{
								sb.AppendFormat("1=1");
							}
						}
						else if (SqlParam.WhereType == WhereType.IsNull)
						{
							string[] fields = FPArray.SplitString(temp_paramname, ",");
							if (fields.Length > 1)
							{
								string temp_str = "";
								foreach (string field in fields)
								{
									if (temp_str != "")
									{
										temp_str += " AND ";
									}
									temp_str += string.Format("{0} IS NULL ", field);
								}
								sb.Append("(" + temp_str + ")");
							}
							else
							{
								sb.AppendFormat("{0} IS NULL", temp_paramname);
							}
						}
						else if (SqlParam.WhereType == WhereType.IsNotNull)
						{
							string[] fields = FPArray.SplitString(temp_paramname, ",");
							if (fields.Length > 1)
							{
								string temp_str = "";
								foreach (string field in fields)
								{
									if (temp_str != "")
									{
										temp_str += " AND ";
									}
									temp_str += string.Format("{0} IS NOT NULL ", field);
								}
								sb.Append("(" + temp_str + ")");
							}
							else
							{
								sb.AppendFormat("{0} IS NOT NULL", temp_paramname);
							}
						}
						else if (SqlParam.WhereType == WhereType.IsNullOrEmpty)
						{
							string[] fields = FPArray.SplitString(temp_paramname, ",");
							if (fields.Length > 1)
							{
								string temp_str = "";
								foreach (string field in fields)
								{
									if (temp_str != "")
									{
										temp_str += " AND ";
									}
									temp_str += string.Format("({0} IS NULL OR {0}='')", field);
								}
								sb.Append("(" + temp_str + ")");
							}
							else
							{
								sb.AppendFormat("({0} IS NULL OR {0}='')", temp_paramname);
							}
						}
						else if (SqlParam.WhereType == WhereType.EqOrEmpty)
						{
							string[] fields = FPArray.SplitString(temp_paramname, ",");
							if (fields.Length > 1)
							{
								string temp_str = "";
								foreach (string field in fields)
								{
									if (temp_str != "")
									{
										temp_str += " AND ";
									}
									temp_str += string.Format("{0} IS NULL", field);
								}
								sb.Append("(" + temp_str + ")");
							}
							else
							{
								sb.AppendFormat("{0} IS NULL", temp_paramname);
							}
						}
						else
						{
							//判断是否是MAP字段
							if (Map_name != "")
							{
								if (Map_name == "*")
								{
									sb.AppendFormat("{0} LIKE '%\":\"{1}\"%'", temp_paramname, DbUtils.RegEsc(temp_value));
								}
								else if (Map_name == "#")
								{
									sb.AppendFormat("{0} LIKE '%\"{1}\":\"%'", temp_paramname, DbUtils.RegEsc(temp_value));
								}
								else
								{
									sb.AppendFormat("{0} LIKE '%\"{1}\":\"{2}\"%'", temp_paramname, Map_name, DbUtils.RegEsc(temp_value));
								}
							}
							else
							{
								// Before binding, the list is scanned once in order; each
								// parameter named ":" plus the current candidate bumps a counter
								// and renames the candidate to column plus counter. With :Age and
								// then :Age1 already present, the candidate goes Age, Age1, Age2,
								// so two conditions on Age in one call get distinct names.
								string temp_str = temp_paramname;
								int index = 0;
								foreach (DbParameter temp_param in dbparamlist)
								{
									if (temp_param.ParameterName == ":" + temp_str)
									{
										index += 1;
										temp_str = temp_paramname + index.ToString();
									}
								}
								if (SqlParam.WhereType == WhereType.Gte || SqlParam.WhereType == WhereType.Gt
									|| SqlParam.WhereType == WhereType.Lt || SqlParam.WhereType == WhereType.Lte
									|| SqlParam.WhereType == WhereType.Neq)
								{
									// The comparison is against the bind variable, with the same
									// OR IS NULL arm for the range operators and Neq as the inline
									// overloads.
									sb.AppendFormat("({0}{1}:{2} OR {0} IS NULL)", temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), temp_str);
								}
								else
								{
									sb.AppendFormat("{0}{1}:{2}", temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), temp_str);
								}
								// MakeParam adds the colon, so the parameter name matches the
								// ":name" just written into the SQL, and its type is inferred from
								// Value.
								DbParameter param = MakeParam(temp_str, SqlParam.Value);
								dbparamlist.Add(param);
							}
						}
					}
					if (isEnd)
					{
						sb.Append(")");
					}
				}
			}
			return sb.ToString();
		}
		/// <summary>
		/// 根据SQL参数创建带:的字符串表达式
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="TableName">数据表名称</param>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <param name="sqlparams">SQL参数</param>
		/// <returns>带:的字符串表达式</returns>
		public string CreateWhere<T>(string TableName, List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
		{
			// Every column is written as table.column so conditions stay unambiguous when
			// CreateSelect joins further tables.
			Type temp_type = typeof(T);
			// DbUtils.GetLeftJoinList supplies, per property name, the joined table and column
			// that a condition on that property must address.
			Dictionary<string, AttrInfo> temp_dic = DbUtils.GetLeftJoinList(temp_type);
			StringBuilder sb = new StringBuilder();
			foreach (SqlParam SqlParam in sqlparams)
			{
				if (SqlParam.SqlType == SqlType.SetField || SqlParam.SqlType == SqlType.SqlOrderBy)
				{
					continue;
				}
				//如果是And或or链接类型
				if (SqlParam.SqlType == SqlType.AND && sb.Length > 0)
				{
					sb.Append(" AND ");
				}
				else if (SqlParam.SqlType == SqlType.OR && sb.Length > 0)
				{
					sb.Append(" OR ");
				}

				if (SqlParam.WhereType == WhereType.Otherwise)
				{
					sb.Append(SqlParam.ParamName);
				}
				else
				{
					if (SqlParam.ParamName.StartsWith("("))
					{
						sb.Append("(");
					}
					bool isEnd = false;
					if (SqlParam.ParamName.EndsWith(")"))
					{
						isEnd = true;
					}
					// Each condition starts again from the caller's table name, so a join redirect
					// for one condition does not carry over to the next.
					string temp_tableName = TableName;
					string temp_paramname = SqlParam.ParamName.TrimStart(new char[] { '(' }).TrimEnd(new char[] { ')' })
						.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
					string Map_name = "";
					if (temp_paramname.IndexOf('[') > 0)
					{
						string[] ary = FPArray.SplitString(temp_paramname, "[");
						temp_paramname = ary[0];
						Map_name = ary[1];
					}
					string temp_value = SqlParam.Value.ToString().Replace("'", "''");
					// The lookup uses the name after bracket parsing, and a hit replaces both
					// table and column: with prefix "fp_", an entry with TableName "user", Number
					// 2 and ColName "Name" turns the condition into fp_user2.Name, while Number 0
					// gives fp_user.Name.
					if (temp_dic.ContainsKey(temp_paramname))
					{
						AttrInfo attr = temp_dic[temp_paramname];
						if (attr.Number > 0)
						{
							temp_tableName = m_db_prefix + attr.TableName + attr.Number;
						}
						else
						{
							temp_tableName = m_db_prefix + attr.TableName;
						}
						temp_paramname = attr.ColName;
					}
					if (temp_value.IndexOf("[") >= 0 && temp_value.IndexOf("]") >= 0 && SqlParam.WhereType != WhereType.Like && SqlParam.WhereType != WhereType.NotLike)
					{
						// Same count-based naming as the list overload, but taken from the
						// possibly redirected column and built through MakeInParam.
						string temp_str = temp_paramname + "_" + dbparamlist.Count;
						sb.AppendFormat("{0}.{1}{2}:{3}", temp_tableName, temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), temp_str);
						dbparamlist.Add(MakeInParam(temp_str, SqlParam.Value));
					}
					else
					{
						if (SqlParam.WhereType == WhereType.In)
						{
							string tempstr = DbUtils.FormatInString(SqlParam.Value.ToString());
							if (!string.IsNullOrEmpty(tempstr))
							{
								sb.AppendFormat("{0}.{1} IN({2})", temp_tableName, temp_paramname, tempstr);
							}
							else
							{
								sb.Append("1=0");
							}
						}
						else if (SqlParam.WhereType == WhereType.NotIn)
						{
							string tempstr = DbUtils.FormatInString(SqlParam.Value.ToString());
							if (!string.IsNullOrEmpty(tempstr))
							{
								// Both NOT IN and its NULL arm name the same qualified column.
								sb.AppendFormat("({0}.{1} NOT IN({2}) OR {0}.{1} IS NULL)", temp_tableName, temp_paramname, tempstr);
							}
							else
							{
								sb.Append("1=1");
							}
						}
						else if (SqlParam.WhereType == WhereType.Like)
						{
							if (SqlParam.Value.ToString() != "")
							{
								string[] likekey = FPArray.SplitString(temp_value, new string[] { ",", "|", ";", " " });
								string likestr = "";
								foreach (string str in likekey)
								{
									if (likestr != "")
									{
										likestr += " OR ";
									}
									if (Map_name != "")
									{
										if (Map_name == "*")
										{
											likestr += string.Format("{0}.{1} LIKE '%\":\"%{2}%\"%'", temp_tableName, temp_paramname, DbUtils.RegEsc(str));
										}
										else if (Map_name == "#")
										{
											likestr += string.Format("{0}.{1} LIKE '%\"%{2}%\":\"%'", temp_tableName, temp_paramname, DbUtils.RegEsc(str));
										}
										else
										{
											likestr += string.Format("{0}.{1} LIKE '%\"{2}\":\"%{3}%\"%'",
												temp_tableName, temp_paramname, Map_name, DbUtils.RegEsc(str));
										}
									}
									else
									{
										likestr += string.Format("{0}.{1} LIKE '%{2}%'", temp_tableName, temp_paramname, DbUtils.RegEsc(str));
									}
								}
								if (likekey.Length > 1)
								{
									likestr = "(" + likestr + ")";
								}
								sb.Append(likestr);
							}
							else
							{
								sb.Append("1=0");
							}
						}
						else if (SqlParam.WhereType == WhereType.NotLike)
						{
							if (SqlParam.Value.ToString() != "")
							{
								string[] notlikekey = FPArray.SplitString(temp_value, new string[] { ",", "|", ";", " " });
								string notlikestr = "";
								foreach (string str in notlikekey)
								{
									if (notlikestr != "")
									{
										notlikestr += " AND ";
									}
									if (Map_name != "")
									{
										if (Map_name == "*")
										{
											notlikestr += string.Format("{0}.{1} NOT LIKE '%\":\"%{2}%\"%'", temp_tableName, temp_paramname, DbUtils.RegEsc(str));
										}
										else if (Map_name == "#")
										{
											notlikestr += string.Format("{0}.{1} NOT LIKE '%\"%{2}%\":\"%'", temp_tableName, temp_paramname, DbUtils.RegEsc(str));
										}
										else
										{
											notlikestr += string.Format("{0}.{1} NOT LIKE '%\"{2}\":\"%{3}%\"%'", temp_tableName, temp_paramname, Map_name, DbUtils.RegEsc(str));
										}
									}
									else
									{
										notlikestr += string.Format("{0}.{1} NOT LIKE '%{2}%'", temp_tableName, temp_paramname, DbUtils.RegEsc(str));
									}
								}
								if (notlikekey.Length > 1)
								{
									notlikestr = string.Format("(({0}) OR {1}.{2} IS NULL)", notlikestr, temp_tableName, temp_paramname);
								}
								else
								{
									notlikestr = string.Format("({0} OR {1}.{2} IS NULL)", notlikestr, temp_tableName, temp_paramname);
								}
								sb.Append(notlikestr);
							}
							else
							{
								sb.Append("1=1");
							}
						}
						else if (SqlParam.WhereType == WhereType.Contain)
						{
							string containstr = "";
							foreach (string str in FPArray.SplitString(temp_value, ","))
							{
								if (containstr != "")
								{
									containstr += " OR ";
								}
								if (Map_name != "")
								{
									if (Map_name == "*")
									{
										containstr += string.Format("({0}.{1} LIKE '%\":\"%,{2},%\"%' OR {0}.{1} LIKE '%\":\"{2},%\"%' OR {0}.{1} LIKE '%\":\"%,{2}\"%')",
											temp_tableName, temp_paramname, DbUtils.RegEsc(str));
									}
									else if (Map_name == "#")
									{
										containstr += string.Format("{0}.{1} LIKE '%\"{2}\":\"%'", temp_tableName, temp_paramname, DbUtils.RegEsc(str));
									}
									else
									{
										containstr += string.Format("({0}.{1} LIKE '%\"{2}\":\"%,{3},%\"%' OR {0}.{1} LIKE '%\"{2}\":\"{3},%\"%' OR {0}.{1} LIKE '%\"{2}\":\"%,{3}\"%')",
											temp_tableName, temp_paramname, Map_name, DbUtils.RegEsc(str));
									}
								}
								else
								{
									containstr += string.Format("(','||{0}.{1}||',') LIKE '%,{2},%'",
										temp_tableName, temp_paramname, DbUtils.RegEsc(str));
								}
							}
							if (containstr != "")
							{
								sb.AppendFormat("({0})", containstr);
							}
							else
							{
								sb.AppendFormat("1=0");
							}
						}
						else if (SqlParam.WhereType == WhereType.ContainOrEmpty)
						{
							string containstr = "";
							foreach (string str in FPArray.SplitString(temp_value, ","))
							{
								if (containstr != "")
								{
									containstr += " OR ";
								}
								if (Map_name != "")
								{
									if (Map_name == "*")
									{
										containstr += string.Format("({0}.{1} LIKE '%\":\"%,{2},%\"%' OR {0}.{1} LIKE '%\":\"{2},%\"%' OR {0}.{1} LIKE '%\":\"%,{2}\"%' OR {0}.{1} LIKE '%\":\"\"%')",
											temp_tableName, temp_paramname, DbUtils.RegEsc(str));
									}
									else if (Map_name == "#")
									{
										containstr += string.Format("{0}.{1} LIKE '%\"{2}\":\"%'", temp_tableName, temp_paramname, DbUtils.RegEsc(str));
									}
									else
									{
										containstr += string.Format("({0}.{1} LIKE '%\"{2}\":\"%,{3},%\"%' OR {0}.{1} LIKE '%\"{2}\":\"{3},%\"%' OR {0}.{1} LIKE '%\"{2}\":\"%,{3}\"%' OR {0}.{1} LIKE '%\"{2}\":\"\"%')",
											temp_tableName, temp_paramname, Map_name, DbUtils.RegEsc(str));
									}
								}
								else
								{
									// The ContainOrEmpty arm tests emptiness and NULL on the
									// qualified column as well, so a joined column is checked in
									// its own table.
									containstr += string.Format("((','||{0}.{1}||',') LIKE '%,{2},%' OR {0}.{1}='' OR {0}.{1} IS NULL)",
										temp_tableName, temp_paramname, DbUtils.RegEsc(str));
								}
							}
							if (containstr != "")
							{
								sb.AppendFormat("({0})", containstr);
							}
							else
							{
								sb.AppendFormat("1=0");
							}
						}
						else if (SqlParam.WhereType == WhereType.NotContain)
						{
							string notcontainstr = "";
							foreach (string str in FPArray.SplitString(temp_value, ","))
							{
								if (notcontainstr != "")
								{
									notcontainstr += " AND ";
								}
								if (Map_name != "")
								{
									if (Map_name == "*")
									{
										notcontainstr += string.Format("({0}.{1} NOT LIKE '%\":\"%,{2},%\"%' AND {0}.{1} NOT LIKE '%\":\"{2},%\"%' AND {0}.{1} NOT LIKE '%\":\"%,{2}\"%')",
											temp_tableName, temp_paramname, DbUtils.RegEsc(str));
									}
									else if (Map_name == "#")
									{
										notcontainstr += string.Format("{0}.{1} NOT LIKE '%\"{2}\":\"%'", temp_tableName, temp_paramname, DbUtils.RegEsc(str));
									}
									else
									{
										notcontainstr += string.Format("({0}.{1} NOT LIKE '%\"{2}\":\"%,{3},%\"%' AND {0}.{1} NOT LIKE '%\"{2}\":\"{3},%\"%' AND {0}.{1} NOT LIKE '%\"{2}\":\"%,{3}\"%')",
											temp_tableName, temp_paramname, Map_name, DbUtils.RegEsc(str));
									}
								}
								else
								{
									notcontainstr += string.Format("(','||{0}.{1}||',') NOT LIKE '%,{2},%'",
										temp_tableName, temp_paramname, DbUtils.RegEsc(str));
								}
							}
							if (notcontainstr != "")
							{
								sb.AppendFormat("(({0}) OR {1}.{2} IS NULL)", notcontainstr, temp_tableName, temp_paramname);
							}
							else
							{
								sb.AppendFormat("1=1");
							}
						}
						else if (SqlParam.WhereType == WhereType.IsNull)
						{
							string[] fields = FPArray.SplitString(temp_paramname, ",");
							if (fields.Length > 1)
							{
								string temp_str = "";
								foreach (string field in fields)
								{
									if (temp_str != "")
									{
										temp_str += " AND ";
									}
									// Each listed column is qualified with the same table,
									// including the redirected one when the first name matched a
									// join entry.
									temp_str += string.Format("{0}.{1} IS NULL ", temp_tableName, field);
								}
								sb.Append("(" + temp_str + ")");
							}
							else
							{
								sb.AppendFormat("{0}.{1} IS NULL", temp_tableName, temp_paramname);
							}
						}
						else if (SqlParam.WhereType == WhereType.IsNotNull)
						{
							string[] fields = FPArray.SplitString(temp_paramname, ",");
							if (fields.Length > 1)
							{
								string temp_str = "";
								foreach (string field in fields)
								{
									if (temp_str != "")
									{
										temp_str += " AND ";
									}
									temp_str += string.Format("{0}.{1} IS NOT NULL ", temp_tableName, field);
								}
								sb.Append("(" + temp_str + ")");
							}
							else
							{
								sb.AppendFormat("{0}.{1} IS NOT NULL", temp_tableName, temp_paramname);
							}
						}
						else if (SqlParam.WhereType == WhereType.IsNullOrEmpty)
						{
							string[] fields = FPArray.SplitString(temp_paramname, ",");
							if (fields.Length > 1)
							{
								string temp_str = "";
								foreach (string field in fields)
								{
									if (temp_str != "")
									{
										temp_str += " AND ";
									}
									temp_str += string.Format("({0}.{1} IS NULL OR {0}.{1}='')", temp_tableName, field);
								}
								sb.Append("(" + temp_str + ")");
							}
							else
							{
								sb.AppendFormat("({0}.{1} IS NULL OR {0}.{1}='')", temp_tableName, temp_paramname);
							}
						}
						else if (SqlParam.WhereType == WhereType.EqOrEmpty)
						{
							string[] fields = FPArray.SplitString(temp_paramname, ",");
							if (fields.Length > 1)
							{
								string temp_str = "";
								foreach (string field in fields)
								{
									if (temp_str != "")
									{
										temp_str += " AND ";
									}
									temp_str += string.Format("{0}.{1} IS NULL", temp_tableName, field);
								}
								sb.Append("(" + temp_str + ")");
							}
							else
							{
								sb.AppendFormat("{0}.{1} IS NULL", temp_tableName, temp_paramname);
							}
						}
						else
						{
							//判断是否是MAP字段
							if (Map_name != "")
							{
								if (Map_name == "*")
								{
									sb.AppendFormat("{0}.{1} LIKE '%\":\"{2}\"%'", temp_tableName, temp_paramname, DbUtils.RegEsc(temp_value));
								}
								else if (Map_name == "#")
								{
									sb.AppendFormat("{0}.{1} LIKE '%\"{2}\":\"%'", temp_tableName, temp_paramname, DbUtils.RegEsc(temp_value));
								}
								else
								{
									sb.AppendFormat("{0}.{1} LIKE '%\"{2}\":\"{3}\"%'",
										temp_tableName, temp_paramname, Map_name, DbUtils.RegEsc(temp_value));
								}
							}
							else
							{
								// The rename scan compares against the redirected column name, so
								// two conditions that map to the same joined column still receive
								// distinct bind names.
								string temp_str = temp_paramname;
								int index = 0;
								foreach (DbParameter temp_param in dbparamlist)
								{
									if (temp_param.ParameterName == ":" + temp_str)
									{
										index += 1;
										temp_str = temp_paramname + index.ToString();
									}
								}
								if (SqlParam.WhereType == WhereType.Gte || SqlParam.WhereType == WhereType.Gt
									|| SqlParam.WhereType == WhereType.Lt || SqlParam.WhereType == WhereType.Lte
									|| SqlParam.WhereType == WhereType.Neq)
								{
									sb.AppendFormat("({0}.{1}{2}:{3} OR {0}.{1} IS NULL)",
										temp_tableName, temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), temp_str);
								}
								else
								{
									sb.AppendFormat("{0}.{1}{2}:{3}",
										temp_tableName, temp_paramname, DbUtils.GetWhereTypeString(SqlParam.WhereType), temp_str);
								}
								// The bound parameter comes from MakeInParam, while the
								// non-generic list overload uses MakeParam.
								DbParameter param = MakeInParam(temp_str, SqlParam.Value);
								dbparamlist.Add(param);
							}
						}
					}
					if (isEnd)
					{
						sb.Append(")");
					}
				}
			}
			return sb.ToString();
		}
		/// <summary>
		/// 创建读取数据库记录的SQL语句
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <param name="sqlparams">SQL参数</param>
		/// <returns>读取数据库记录的SQL语句</returns>
		public string CreateSelect<T>(List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
			where T : new()
		{
			return CreateSelect<T>(0, dbparamlist, sqlparams);
		}

		/// <summary>
		/// 创建读取数据库记录的SQL语句
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="tops">取指定条头部记录数</param>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <param name="sqlparams">SQL参数</param>
		/// <returns>读取数据库记录的SQL语句</returns>
		public string CreateSelect<T>(int tops, List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
			where T : new()
		{
			return CreateSelect<T>(tops, OrderBy.DESC, dbparamlist, sqlparams);
		}

		/// <summary>
		/// 创建读取数据库记录的SQL语句
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="tops">取指定条头部记录数</param>
		/// <param name="orderby">指定正序排列ASC或倒序排列DESC</param>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <param name="sqlparams">SQL参数</param>
		/// <returns>读取数据库记录的SQL语句</returns>
		public string CreateSelect<T>(int tops, OrderBy orderby, List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
			where T : new()
		{
			return CreateSelect<T>(tops, 1, orderby, dbparamlist, sqlparams);
		}

		/// <summary>
		/// 创建读取数据库记录的SQL语句
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="pagesize">每页记录条数</param>
		/// <param name="pageindex">当前页数</param>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <param name="sqlparams">SQL参数</param>
		/// <returns>读取数据库记录的SQL语句</returns>
		public string CreateSelect<T>(int pagesize, int pageindex, List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
			where T : new()
		{
			return CreateSelect<T>(pagesize, pageindex, OrderBy.DESC, dbparamlist, sqlparams);
		}

		/// <summary>
		/// 创建读取数据库记录的SQL语句
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="pagesize">每页记录条数</param>
		/// <param name="pageindex">当前页数</param>
		/// <param name="orderby">指定正序排列ASC或倒序排列DESC</param>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <param name="sqlparams">SQL参数</param>
		/// <returns>读取数据库记录的SQL语句</returns>
		public string CreateSelect<T>(int pagesize, int pageindex, OrderBy orderby, List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
			where T : new()
		{
			if (pageindex == 0)
			{
				// Page 0 is treated as page 1; a negative page number is passed unchanged into the
				// paging arithmetic below.
				pageindex = 1;
			}
			Type temp_type = typeof(T);
			T targetOjb = new T();

			string tableName = m_db_prefix + DbUtils.GetModelTable(temp_type);
			StringBuilder sb_field = new StringBuilder();
			string fromtablename = string.Format("{0}", tableName);
			string idkeys = "";
			string fieldnames = "";
			if (dbparamlist == null)
			{
				// A null list is replaced by a local one, so the parameters added below cannot
				// reach the caller; a caller that must execute the SQL has to pass its own list.
				dbparamlist = new List<DbParameter>();
			}
			foreach (PropertyInfo prop in temp_type.GetProperties())
			{
				// Read-only properties never appear in the select list.
				if (!prop.CanWrite)
				{
					continue;
				}
				// DbUtils.GetAttrInfo supplies the flags checked below; because IsNtext is tested
				// before IsPrimaryKey, an Ntext key is neither selected nor used for the default
				// ordering.
				AttrInfo attrInfo = DbUtils.GetAttrInfo(prop);
				//如果不绑定字段
				if (!attrInfo.IsBindField)
				{
					// Properties not bound to a field are left out of the select list.
					continue;
				}
				// Ntext-flagged properties are left out of the column list and therefore also out
				// of the paging outer select.
				if (attrInfo.IsNtext)
				{
					continue;
				}
				if (attrInfo.IsPrimaryKey)
				{
					// Primary keys are collected for the default ORDER BY added at the end.
					idkeys = FPArray.Push(idkeys, prop.Name);
				}
				// Ordinary columns are read as table.column, with the property name as the result
				// column.
				string fieldname = string.Format("{0}.{1}", tableName, prop.Name);
				if (attrInfo.IsMap)
				{
					//如果是MAP字段映射
					if (attrInfo.Number > 0)
					{
						// A MAP property is read from its alias table's column and renamed to the
						// property name; that alias appears in the FROM text only if a LEFT JOIN
						// property with the same TableName and Number added it, so the two
						// attributes have to agree.
						fieldname = string.Format("{0}.{1} AS {2}", m_db_prefix + attrInfo.TableName + attrInfo.Number, attrInfo.ColName, prop.Name);
					}
					else
					{
						fieldname = string.Format("{0}.{1} AS {2}", m_db_prefix + attrInfo.TableName, attrInfo.ColName, prop.Name);
					}
				}
				else if (attrInfo.IsLeftJoin)
				{
					//如果是LeftJoin
					if (attrInfo.Number > 0)
					{
						// Each LEFT JOIN wraps the FROM built so far, so joins nest in property
						// order; with base fp_order, prefix fp_ and a property UserId joining user
						// number 1 on Id, the text becomes "(fp_order LEFT JOIN fp_user fp_user1
						// ON fp_user1.Id=fp_order.UserId)". The join property itself stays in the
						// select list as fp_order.UserId.
						fromtablename = string.Format("({0} LEFT JOIN {1} {2} ON {2}.{3}={4}.{5})", fromtablename,
							m_db_prefix + attrInfo.TableName, m_db_prefix + attrInfo.TableName + attrInfo.Number, attrInfo.ColName,
							tableName, prop.Name);
					}
					else
					{
						// With Number 0 the joined table is referenced by its own prefixed name
						// instead of a numbered alias.
						fromtablename = string.Format("({0} LEFT JOIN {1} ON {1}.{2}={3}.{4})", fromtablename,
							m_db_prefix + attrInfo.TableName, attrInfo.ColName, tableName, prop.Name);
					}
				}
				else if (attrInfo.IsTempField)
				{
					// A temp field is selected as a bind variable, so every row returns the same
					// value; its parameter starts from the property's value on a freshly
					// constructed T.
					fieldname = ":" + prop.Name;
					DbParameter idparam = MakeInParam(prop.Name, prop.GetValue(targetOjb, null));
					dbparamlist.Add(idparam);
				}
				// Columns are comma-joined; fieldnames collects the result names that the paging
				// wrappers select again, which is the bind variable text for temp fields and the
				// property name otherwise.
				if (sb_field.ToString() == "")
					sb_field.Append(fieldname);
				else
					sb_field.Append("," + fieldname);
				//分页外层按结果列名读取
				fieldnames = FPArray.Push(fieldnames, attrInfo.IsTempField ? fieldname : prop.Name);
			}
			string sqlkey = "1=1";
			string orderbystr = "";
			if (sqlparams != null && sqlparams.Length > 0)
			{
				foreach (SqlParam sqlParam in sqlparams)
				{
					if (sqlParam.SqlType == SqlType.SetField)
					{
						// A SetField entry overwrites the value of any parameter already in the
						// list whose name equals ":" plus the stripped field name, e.g. SetField
						// Score with 5 sets the parameter named :Score to 5.
						for (int i = 0; i < dbparamlist.Count; i++)
						{
							if (dbparamlist[i].ParameterName == ":" + sqlParam.ParamName
								.TrimStart(new char[] { '(' }).TrimEnd(new char[] { ')' })
								.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' }))
							{
								dbparamlist[i].Value = sqlParam.Value;
							}
						}
					}
					else if (sqlParam.SqlType == SqlType.SqlOrderBy)
					{
						// Order fields default to the base table; with prefix fp_, "user.Name"
						// becomes fp_user.Name, "FP_user.Name" also becomes fp_user.Name because
						// FP_ is swapped for the prefix, and a plain "Name" stays on the base
						// table.
						string fromtable = tableName;
						string fieldname = sqlParam.ParamName
							.TrimStart(new char[] { '(' }).TrimEnd(new char[] { ')' })
							.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
						if (sqlParam.ParamName.IndexOf(".") > 0)
						{
							string[] sqlnames = FPArray.SplitString(sqlParam.ParamName, ".", 2);
							fromtable = sqlnames[0].TrimStart(new char[] { '(' }).TrimEnd(new char[] { ')' })
								.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
							if (fromtable.StartsWith("FP_"))
							{
								fromtable = fromtable.Replace("FP_", m_db_prefix);
							}
							else
							{
								fromtable = m_db_prefix + fromtable;
							}
							fieldname = sqlnames[1].TrimStart(new char[] { '(' }).TrimEnd(new char[] { ')' })
								.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
						}
						// An explicitly ordered field that is also a primary key is removed from
						// idkeys so the key is not ordered twice; the check uses the field name
						// only, whichever table was named.
						if (FPArray.InArray(fieldname, idkeys) >= 0)
						{
							idkeys = FPArray.Remove(idkeys, fieldname);
						}
						// The SqlParam's Value supplies the direction text verbatim, and NULLS
						// LAST keeps NULL rows at the end in either direction.
						orderbystr = FPArray.Push(orderbystr, string.Format("{0}.{1} {2} NULLS LAST", fromtable, fieldname, sqlParam.Value.ToString()));
					}
				}
				// Conditions are built table-qualified with bound values into the same list; the
				// leading "1=1" lets them be appended with " AND " without checking for a first
				// clause.
				string temp_where = CreateWhere<T>(tableName, dbparamlist, sqlparams);
				if (!string.IsNullOrEmpty(temp_where))
				{
					sqlkey += " AND " + temp_where;
				}
			}
			if (idkeys != "")
			{
				// The remaining key columns follow any explicit orderings and use this method's
				// orderby argument, which the shorter overloads set to DESC.
				foreach (string temp_key in FPArray.SplitString(idkeys))
				{
					orderbystr = FPArray.Push(orderbystr, string.Format("{0}.{1} {2} NULLS LAST", tableName, temp_key, orderby.ToString()));
				}
			}
			if (orderbystr != "")
			{
				orderbystr = " ORDER BY " + orderbystr;
			}
			StringBuilder sb_sql = new StringBuilder();
			if (pageindex == 1)
			{
				// A pagesize of 0 on page 1 means no row limit.
				if (pagesize == 0)
				{
					sb_sql.AppendFormat("SELECT {0} FROM {1} WHERE {2}{3}", sb_field, fromtablename, sqlkey, orderbystr);
				}
				else
				{
					// The limit sits outside the ordered subquery because ROWNUM is assigned
					// before ORDER BY at the same query level; pagesize 10 gives "ROWNUM <= 10"
					// over the sorted rows, and the outer select lists fieldnames so MAP aliases
					// resolve.
					sb_sql.AppendFormat("SELECT {5} FROM (SELECT {0} FROM {1} WHERE {4}{2}) WHERE ROWNUM <= {3}",
						sb_field, fromtablename, orderbystr, pagesize, sqlkey, fieldnames);
				}
			}
			else
			{
				// For pagesize 10 and page 3, m is 20 and n is 31: the middle query keeps ROWNUM 1
				// to 30 and names it rn, and the outer query keeps rn 21 to 30 ordered by rn. With
				// pagesize 0 beyond page 1, n is 1 and no row qualifies.
				int m = pagesize * (pageindex - 1);
				int n = pagesize * pageindex + 1;
				// ROWNUM is captured as rn in the middle query because a direct ROWNUM > m filter
				// never matches; the outer ORDER BY rn keeps the inner sort order.
				sb_sql.AppendFormat("SELECT {6} FROM (SELECT {6},ROWNUM rn FROM (SELECT {0} FROM {1} WHERE {4}{3}) WHERE ROWNUM < {2}) WHERE rn>{5} ORDER BY rn",
				sb_field, fromtablename, n, orderbystr, sqlkey, m, fieldnames);
			}
			return sb_sql.ToString();
		}

		/// <summary>
		/// 创建读取指定字段数据库记录的SQL语句
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="keys">指定字段名，多字段之间用半角逗号隔开</param>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <param name="sqlparams">SQL参数</param>
		/// <returns>读取数据库记录的SQL语句</returns>
		public string CreateSelect<T>(string keys, List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
		{
			// A lighter select for chosen columns: keys is inserted verbatim and defaults to "*",
			// and no joins, MAP columns or paging are applied; conditions come from the
			// unqualified list overload of CreateWhere.
			Type temp_type = typeof(T);
			if (dbparamlist == null)
			{
				dbparamlist = new List<DbParameter>();
			}
			StringBuilder sb_sql = new StringBuilder();
			if (string.IsNullOrEmpty(keys))
			{
				keys = "*";
			}
			// The prefix and the mapped table name are joined with no separator, as in every other
			// builder here.
			sb_sql.AppendFormat("SELECT {0} FROM {1}{2}", keys, m_db_prefix, DbUtils.GetModelTable(temp_type));
			string sqlkey = "";
			string orderbystr = "";
			if (sqlparams != null && sqlparams.Length > 0)
			{
				foreach (SqlParam sqlParam in sqlparams)
				{
					if (sqlParam.SqlType == SqlType.SqlOrderBy)
					{
						// Ordering text strips only square brackets and adds no table prefix and
						// no NULLS LAST; the Value gives the direction.
						orderbystr = FPArray.Push(orderbystr, string.Format("{0} {1}",
							sqlParam.ParamName.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' }),
							sqlParam.Value.ToString()));
					}
				}
				//拼装条件
				sqlkey = CreateWhere(dbparamlist, sqlparams);
				// WHERE is written only if some condition produced text.
				if (!string.IsNullOrEmpty(sqlkey))
				{
					sb_sql.AppendFormat(" WHERE {0}", sqlkey);
				}
			}
			if (orderbystr != "")
			{
				sb_sql.Append(" ORDER BY " + orderbystr);
			}
			return sb_sql.ToString();
		}
		#endregion

		#region 数据库操作SQL生成函数

		/// <summary>
		/// 获取INSERT SQL语句
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="targetObj">目标对象</param>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <param name="GetLastIdSql">返回获取最后一次增加ID语句</param>
		/// <returns>INSERT SQL语句</returns>
		public string CreateInsert<T>(T targetObj, List<DbParameter> dbparamlist, out string GetLastIdSql)
		{
			if (dbparamlist == null)
			{
				dbparamlist = new List<DbParameter>();
			}
			GetLastIdSql = "";
			// The runtime type of targetObj, not T, picks the table and the properties, so an
			// object of a derived type is inserted into its own mapped table; a null targetObj
			// throws here.
			Type temp_type = targetObj.GetType();
			string tablename = m_db_prefix + DbUtils.GetModelTable(temp_type);
			StringBuilder sb_sql = new StringBuilder();
			sb_sql.AppendFormat("INSERT INTO {0} (", tablename);
			string str_field = "";
			string str_param = "";
			foreach (PropertyInfo prop in temp_type.GetProperties())
			{
				AttrInfo attrInfo = DbUtils.GetAttrInfo(prop);
				//如果不绑定字段
				if (!attrInfo.IsBindField)
				{
					continue;
				}
				//临时字段不读取
				if (attrInfo.IsTempField)
				{
					// Temp fields only ever appear as bind variables in SELECT text and are never
					// stored.
					continue;
				}
				//如果是MAP属性
				if (attrInfo.IsMap)
				{
					// MAP properties are read from another table and are never inserted.
					continue;
				}
				if (attrInfo.IsIdentity)
				{
					if (str_field != "")
						str_field += ",";
					str_field += prop.Name;
					if (str_param != "")
						str_param += ",";
					// An identity column takes the next value of a sequence named table_column,
					// e.g. fp_user_Id.nextval, and GetLastIdSql reads currval of that sequence
					// from dual, which must run in the same session after the insert; with several
					// identity properties only the last one's query is kept.
					str_param += tablename + "_" + prop.Name + ".nextval";
					GetLastIdSql = "SELECT " + tablename + "_" + prop.Name + ".currval FROM dual";
				}
				else if (attrInfo.GUID.IsGuid)
				{
					string guid = attrInfo.GUID.Value;
					//如果是GUID标识字段
					if (str_field != "")
						str_field += ",";
					str_field += prop.Name;
					if (str_param != "")
						str_param += ",";
					// A GUID column is written as a quoted literal from attrInfo.GUID.Value, and
					// the same value is stored back into the property so the caller can read the
					// new key; SetValue needs the property to accept a string.
					str_param += "'" + guid + "'";
					prop.SetValue(targetObj, guid, null);
				}
				else
				{
					object obj_value = prop.GetValue(targetObj, null);
					if (obj_value == null)
					{
						// Null properties are left out of both lists, so the column's database
						// default or NULL applies.
						continue;
					}
					if (str_field != "")
						str_field += ",";
					str_field += prop.Name;
					if (str_param != "")
						str_param += ",";
					str_param += ":" + prop.Name;
					// MakeInParam<T> builds the parameter from the property and the object; the
					// SQL refers to it as ":" plus the property name.
					DbParameter param = MakeInParam<T>(prop, targetObj);
					dbparamlist.Add(param);
				}
			}
			// If no property qualified, the column and value lists are both empty.
			sb_sql.Append(str_field).Append(") VALUES(")
				.Append(str_param).Append(")");
			return sb_sql.ToString();
		}

		/// <summary>
		/// 获取UPDATE SQL语句
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="targetObj">目标对象</param>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <returns>UPDATE SQL语句</returns>
		public string CreateUpdate<T>(T targetObj, List<DbParameter> dbparamlist)
		{
			if (dbparamlist == null)
			{
				dbparamlist = new List<DbParameter>();
			}
			// The runtime type of targetObj again picks the table and the properties.
			Type temp_type = targetObj.GetType();
			StringBuilder sb_sql = new StringBuilder();
			sb_sql.AppendFormat("UPDATE {0}{1} SET ", m_db_prefix, DbUtils.GetModelTable(temp_type));
			PropertyInfo[] props = temp_type.GetProperties();
			string temp_sql = "";
			foreach (PropertyInfo prop in props)
			{
				AttrInfo attrInfo = DbUtils.GetAttrInfo(prop);
				//如果不绑定字段
				if (!attrInfo.IsBindField)
				{
					continue;
				}
				//临时字段不读取
				if (attrInfo.IsTempField)
				{
					continue;
				}
				//如果标识字段字段
				if (attrInfo.IsIdentity)
				{
					continue;
				}
				//如果是主键字段
				if (attrInfo.IsPrimaryKey)
				{
					// Identity and primary-key columns are never assigned; the key is used in the
					// WHERE clause instead.
					continue;
				}
				//如果是MAP属性
				if (attrInfo.IsMap)
				{
					continue;
				}
				//如果属性为空
				object obj_value = prop.GetValue(targetObj, null);
				if (obj_value == null)
				{
					// Null properties are skipped, so a partly filled object updates only its
					// non-null fields, and a column cannot be set to NULL through this method.
					continue;
				}
				if (temp_sql != "")
				{
					temp_sql += ",";
				}
				// Each assignment binds a parameter named after the property, e.g. "Title=:Title".
				temp_sql += string.Format("{0}=:{0}", prop.Name);
				DbParameter param = MakeInParam<T>(prop, targetObj);
				dbparamlist.Add(param);
			}
			sb_sql.Append(temp_sql);
			List<PropertyInfo> prop_keys = DbUtils.GetPrimaryKeyInfo(temp_type);
			if (prop_keys.Count > 0)
			{
				// Only the first key returned by DbUtils.GetPrimaryKeyInfo forms the WHERE clause;
				// any further key columns are not used.
				sb_sql.AppendFormat(" WHERE {0}=:{0}", prop_keys[0].Name);
				DbParameter param = MakeInParam<T>(prop_keys[0], targetObj);
				dbparamlist.Add(param);
			}
			else
			{
				// Without a primary key the statement matches no rows.
				sb_sql.Append(" WHERE 1=0");
			}
			return sb_sql.ToString();
		}

		/// <summary>
		/// 获取UPDATE SQL语句
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <param name="sqlparams">SqlParam参数数组</param>
		/// <returns>UPDATE SQL语句</returns>
		public string CreateUpdate<T>(List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
		{
			if (dbparamlist == null)
			{
				dbparamlist = new List<DbParameter>();
			}
			StringBuilder sb_sql = new StringBuilder();
			Type temp_type = typeof(T);
			sb_sql.AppendFormat("UPDATE {0}{1} SET ", m_db_prefix, DbUtils.GetModelTable(temp_type));
			string temp_sql = "";
			foreach (SqlParam sqlparam in sqlparams)
			{
				// Only SetField entries become assignments; the same array then goes to
				// CreateWhere, which skips them and builds the conditions.
				if (sqlparam.SqlType == SqlType.SetField)
				{
					if (temp_sql != "")
					{
						temp_sql += ",";
					}
					// Square brackets are removed and the name serves as both column and parameter
					// name, so SetField "[Status]" gives "Status=:Status".
					string field_name = sqlparam.ParamName.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
					temp_sql += string.Format("{0}=:{0}", field_name);
					DbParameter param = MakeInParam(field_name, sqlparam.Value);
					dbparamlist.Add(param);
				}
			}
			sb_sql.Append(temp_sql);
			// The conditions add their bound parameters after the SET ones in the same list, and
			// the list overload's rename scan sees the SET parameters too.
			string where_sql = CreateWhere(dbparamlist, sqlparams);
			// If no condition produced text there is no WHERE clause, and the update applies to
			// every row of the table.
			if (where_sql != "")
			{
				sb_sql.Append(" WHERE " + where_sql);
			}
			return sb_sql.ToString();

		}

		/// <summary>
		/// 获取DELETE SQL语句
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <param name="sqlparams">SqlParam参数数组</param>
		/// <returns>DELETE SQL语句</returns>
		public string CreateDelete<T>(List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
		{
			Type temp_type = typeof(T);
			StringBuilder sb_sql = new StringBuilder();
			sb_sql.AppendFormat("DELETE FROM {0}{1}", m_db_prefix, DbUtils.GetModelTable(temp_type));
			// dbparamlist is passed on as given; it must be non-null whenever a condition binds a
			// value.
			string sqlkey = CreateWhere(dbparamlist, sqlparams);
			if (string.IsNullOrEmpty(sqlkey))
			{
				// An empty condition turns into "1=0", so a delete with no conditions removes no
				// rows.
				sqlkey = "1=0";
			}
			sb_sql.AppendFormat(" WHERE {0}", sqlkey);
			return sb_sql.ToString();
		}

		/// <summary>
		/// 获取Count SQL语句
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <param name="sqlparams">SqlParam参数数组</param>
		/// <returns>Count SQL语句</returns>
		public string CreateCount<T>(List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
		{
			Type temp_type = typeof(T);
			StringBuilder sb_sql = new StringBuilder();
			sb_sql.AppendFormat("SELECT COUNT(*) FROM {0}{1}", m_db_prefix, DbUtils.GetModelTable(temp_type));
			// Without conditions the count covers the whole table.
			string sqlkey = CreateWhere(dbparamlist, sqlparams);
			if (sqlkey != "")
			{
				sb_sql.AppendFormat(" WHERE {0}", sqlkey);
			}
			return sb_sql.ToString();
		}

		/// <summary>
		/// 获取Max SQL语句
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="colname">字段名称</param>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <param name="sqlparams">SqlParam参数数组</param>
		/// <returns>Max SQL语句</returns>
		public string CreateMax<T>(string colname, List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
		{
			Type temp_type = typeof(T);
			StringBuilder sb_sql = new StringBuilder();
			string tablename = m_db_prefix + DbUtils.GetModelTable(temp_type);
			// Square brackets are stripped from the column; in the format string {1} is the column
			// and {0} the table.
			sb_sql.AppendFormat("SELECT MAX({1}) FROM {0}", tablename, colname.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' }));
			string sqlkey = CreateWhere(dbparamlist, sqlparams);
			if (sqlkey != "")
			{
				sb_sql.AppendFormat(" WHERE {0}", sqlkey);
			}
			return sb_sql.ToString();
		}

		/// <summary>
		/// 获取Sum SQL语句
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="colname">字段名称</param>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <param name="sqlparams">SqlParam参数数组</param>
		/// <returns>Sum SQL语句</returns>
		public string CreateSum<T>(string colname, List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
		{
			Type temp_type = typeof(T);
			StringBuilder sb_sql = new StringBuilder();
			string tablename = m_db_prefix + DbUtils.GetModelTable(temp_type);
			sb_sql.AppendFormat("SELECT SUM({1}) FROM {0}", tablename, colname.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' }));
			// Same shape as the MAX builder, with SUM over the bracket-stripped column.
			string sqlkey = CreateWhere(dbparamlist, sqlparams);
			if (sqlkey != "")
			{
				sb_sql.AppendFormat(" WHERE {0}", sqlkey);
			}
			return sb_sql.ToString();
		}

		/// <summary>
		/// 获取Avg SQL语句
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="colname">字段名称</param>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <param name="sqlparams">SqlParam参数数组</param>
		/// <returns>Avg SQL语句</returns>
		public string CreateAvg<T>(string colname, List<DbParameter> dbparamlist = null, params SqlParam[] sqlparams)
		{
			// The list is optional here, and a null one is replaced by a local list the caller
			// cannot read back.
			if (dbparamlist == null)
			{
				dbparamlist = new List<DbParameter>();
			}
			Type temp_type = typeof(T);
			StringBuilder sb_sql = new StringBuilder();
			string tablename = m_db_prefix + DbUtils.GetModelTable(temp_type);
			sb_sql.AppendFormat("SELECT AVG({1}) FROM {0}", tablename, colname.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' }));
			string sqlkey = CreateWhere(dbparamlist, sqlparams);
			if (sqlkey != "")
			{
				sb_sql.AppendFormat(" WHERE {0}", sqlkey);
			}
			return sb_sql.ToString();
		}

		/// <summary>
		/// 获取Select SQL语句
		/// </summary>
		/// <param name="tablename">表名称</param>
		/// <param name="colname">字段名称</param>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <param name="sqlparams">SqlParam参数数组</param>
		/// <returns>Select SQL语句</returns>
		public string CreateTable(string tablename, string colname, List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
		{
			if (!string.IsNullOrEmpty(tablename) && tablename.StartsWith("FP_"))
			{
				// Replace swaps each occurrence of "FP_" in the name, so "FP_log" with prefix fp_
				// becomes fp_log.
				tablename = tablename.Replace("FP_", m_db_prefix);
			}
			if (string.IsNullOrEmpty(colname))
			{
				colname = "*";
			}
			StringBuilder sb_sql = new StringBuilder();
			// Brackets are stripped only after the prefix check, so "[FP_log]" does not start with
			// "FP_" and ends up as FP_log.
			sb_sql.AppendFormat("SELECT {0} FROM {1}", colname, tablename.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' }));
			string sqlkey = CreateWhere(dbparamlist, sqlparams);
			if (sqlkey != "")
			{
				sb_sql.AppendFormat(" WHERE {0}", sqlkey);
			}
			return sb_sql.ToString();
		}

		/// <summary>
		/// 获取Select SQL语句
		/// </summary>
		/// <typeparam name="T">实体类型</typeparam>
		/// <param name="colname">字段名称</param>
		/// <param name="dbparamlist">SQL参数语句表集合</param>
		/// <param name="sqlparams">SqlParam参数数组</param>
		/// <returns>Select SQL语句</returns>
		public string CreateTable<T>(string colname, List<DbParameter> dbparamlist, params SqlParam[] sqlparams)
		{
			Type temp_type = typeof(T);
			// The table comes from the entity mapping plus the prefix, while colname is inserted
			// as given, with no bracket stripping and no "*" default.
			string tablename = m_db_prefix + DbUtils.GetModelTable(temp_type);
			StringBuilder sb_sql = new StringBuilder();
			sb_sql.AppendFormat("SELECT {0} FROM {1}", colname, tablename);
			string sqlkey = CreateWhere(dbparamlist, sqlparams);
			if (sqlkey != "")
			{
				sb_sql.AppendFormat(" WHERE {0}", sqlkey);
			}
			return sb_sql.ToString();
		}
		#endregion
	}
}
