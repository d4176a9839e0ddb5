/*
 * Checks the exact SQL text that an OracleProvider with the table prefix "fp_" builds from
 * attributed classes and SqlParam conditions, then runs a real insert round trip against a
 * temporary SQLite file. The AttrInfo attributes on Article and Tag set the table name, the
 * identity key, GUID keys and left joins, and the expected strings show what each one produces.
 * Within a test, one DbParameter list is passed to several calls in a row, so later assertions
 * index into parameters that earlier calls added, and reused names get numbered suffixes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using LordaVia.Data;
using Xunit;

namespace LordaVia.Tests
{
    /// <summary>
    /// Maps to fp_article once the prefix is added; uid and username together produce the join to
    /// fp_user that appears in the Fields and From constants below.
    /// </summary>
    [AttrInfo(TableName = "article")]
    public class Article
    {
        /// <summary>
        /// The identity key is filled from the sequence fp_article_id on insert, and its value is
        /// read back afterwards through currval.
        /// </summary>
        [AttrInfo(IsPrimaryKey = true, IsIdentity = true)]
        public int? id { get; set; }
        public string title { get; set; }
        /// <summary>
        /// The expected select lists below leave content out, so ntext columns are not part of the
        /// default field list.
        /// </summary>
        [AttrInfo(IsNtext = true)]
        public string content { get; set; }
        [AttrInfo(IsLeftJoin = true, TableName = "user", ColName = "id")]
        public int? uid { get; set; }
        [AttrInfo(IsMap = true, TableName = "user", ColName = "name")]
        public string username { get; set; }
    }

    /// <summary>
    /// Without a TableName, the expected table is the class name with the prefix and its case kept:
    /// fp_Tag.
    /// </summary>
    public class Tag
    {
        /// <summary>
        /// On insert, code gets a 36-character GUID, which is written into the SQL as a literal
        /// rather than as a parameter.
        /// </summary>
        [AttrInfo(IsGuid = true)]
        public string code { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Number = 2 makes the joined table take the alias fp_user2, so the same table can be
        /// joined more than once.
        /// </summary>
        [AttrInfo(IsLeftJoin = true, TableName = "user", ColName = "id", Number = 2)]
        public int? editor { get; set; }
    }

    public class DataTests
    {
        private readonly OracleProvider db = new OracleProvider("fp_");

        /// <summary>
        /// Fields is the inner select list; Names is used by the outer paged queries, which can
        /// only refer to the aliases.
        /// </summary>
        private const string Fields = "fp_article.id,fp_article.title,fp_article.uid,fp_user.name AS username";
        private const string Names = "id,title,uid,username";
        private const string From = "(fp_article LEFT JOIN fp_user ON fp_user.id=fp_article.uid)";

        [Fact]
        public void WhereWritesEachConditionKind()
        {
            // An empty IN list becomes 1=0, and the quote in a'b is doubled. The "(" on "(id"
            // opens a group that ")" on "title)" closes. Like splits its value on spaces into
            // OR'ed LIKE terms, so "a b_c" gives two terms.
            Assert.Equal("id IN(1,'a''b') OR (1=0 AND (title LIKE '%a%' OR title LIKE '%b_c%'))",
                db.CreateWhere(new SqlParam(SqlType.AND, "id", WhereType.In, "1,a'b"), new SqlParam(SqlType.OR, "(id", WhereType.In, ""),
                    new SqlParam(SqlType.AND, "title)", WhereType.Like, "a b_c")));
            // Contain wraps both the column and each item in commas, so "1,2" matches whole list
            // entries only. "ext[color]" matches a JSON key/value fragment, IsNull applies to each
            // listed column, and Otherwise copies the field text unchanged.
            Assert.Equal("((','||tags||',') LIKE '%,1,%' OR (','||tags||',') LIKE '%,2,%') AND ext LIKE '%\"color\":\"red\"%' AND (a IS NULL  AND b IS NULL ) AND x=y",
                db.CreateWhere(new SqlParam(SqlType.AND, "tags", WhereType.Contain, "1,2"), new SqlParam(SqlType.AND, "ext[color]", WhereType.Equal, "red"),
                    new SqlParam(SqlType.AND, "a,b", WhereType.IsNull, ""), new SqlParam(SqlType.AND, "x=y", WhereType.Otherwise, "")));
            // Inside values, brackets and underscores stay literal; only a bracket on the field
            // name selects a JSON key.
            Assert.Equal("name='john_doe' AND name LIKE '%\"color\":\"red\"%' AND code='[draft] x'", db.CreateWhere<Tag>(new SqlParam(SqlType.AND, "name", WhereType.Equal, "john_doe"),
                new SqlParam(SqlType.AND, "name[color]", WhereType.Equal, "red"), new SqlParam(SqlType.AND, "code", WhereType.Equal, "[draft] x")));
        }

        [Fact]
        public void WhereWithParametersNumbersRepeatedFields()
        {
            var ps = new List<DbParameter>();
            // Gt on n also accepts NULL rows. The second n gets :n1 so the two values stay
            // distinct, and EqOrEmpty with an empty value becomes "memo IS NULL" and binds
            // nothing.
            Assert.Equal("(n>:n OR n IS NULL) AND n=:n1 AND (memo IS NULL OR title=:title_2)",
                db.CreateWhere(ps, new SqlParam(SqlType.AND, "n", WhereType.Gt, 1), new SqlParam(SqlType.AND, "n", WhereType.Equal, 5),
                    new SqlParam(SqlType.AND, "(memo", WhereType.EqOrEmpty, ""), new SqlParam(SqlType.OR, "title)", WhereType.Equal, "[draft] x")));
            // Only three parameters are expected, because the EqOrEmpty condition added none.
            Assert.Equal(new[] { ":n", ":n1", ":title_2" }, ps.ConvertAll(p => p.ParameterName));
            Assert.Equal(5, ps[1].Value);
            Assert.Equal("[draft] x", ps[2].Value);
        }

        [Fact]
        public void SelectPagesJoinsAndOrders()
        {
            var ps = new List<DbParameter>();
            // Without paging, the WHERE starts at 1=1 and the order defaults to the primary key,
            // descending with NULLS LAST.
            Assert.Equal("SELECT " + Fields + " FROM " + From + " WHERE 1=1 ORDER BY fp_article.id DESC NULLS LAST",
                db.CreateSelect<Article>(ps));
            // Page 1 needs only one ROWNUM wrapper; username resolves to the joined column
            // fp_user.name.
            Assert.Equal("SELECT " + Names + " FROM (SELECT " + Fields + " FROM " + From + " WHERE 1=1 AND fp_user.name=:name AND fp_article.title=:title_1"
                + " ORDER BY fp_article.id ASC NULLS LAST) WHERE ROWNUM <= 10",
                db.CreateSelect<Article>(10, 1, OrderBy.ASC, ps, new SqlParam(SqlType.AND, "username", WhereType.Equal, "bob"),
                    new SqlParam(SqlType.AND, "title", WhereType.Equal, "[draft]")));
            Assert.Equal("bob", ps[0].Value);
            Assert.Equal("[draft]", ps[1].Value);
            string order = "fp_article.title ASC NULLS LAST,fp_article.id DESC NULLS LAST";
            // Page 3 of size 10 keeps rows 21 to 30: the inner limit is 10*3+1 = 31 and the outer
            // bound is 10*2 = 20. The SqlOrderBy param puts title ASC ahead of the default key
            // order.
            Assert.Equal("SELECT " + Names + " FROM (SELECT " + Names + ",ROWNUM rn FROM (SELECT " + Fields + " FROM " + From + " WHERE 1=1 AND fp_article.title IS NULL"
                + " ORDER BY " + order + ") WHERE ROWNUM < 31) WHERE rn>20 ORDER BY rn",
                db.CreateSelect<Article>(10, 3, ps, new SqlParam(SqlType.SqlOrderBy, "title", WhereType.Equal, "ASC"),
                    new SqlParam(SqlType.AND, "title", WhereType.EqOrEmpty, "")));
            // Tag has no primary key, so no ORDER BY is added.
            Assert.Equal("SELECT fp_Tag.code,fp_Tag.name,fp_Tag.editor FROM (fp_Tag LEFT JOIN fp_user fp_user2 ON fp_user2.id=fp_Tag.editor) WHERE 1=1",
                db.CreateSelect<Tag>(ps));
        }

        [Fact]
        public void InsertUsesSequenceGuidAndSkipsNulls()
        {
            var ps = new List<DbParameter>();
            string last;
            // Null properties (content, uid, username) are left out, and id comes from nextval
            // rather than from a parameter.
            Assert.Equal("INSERT INTO fp_article (id,title) VALUES(fp_article_id.nextval,:title)", db.CreateInsert(new Article { title = "t" }, ps, out last));
            Assert.Equal("SELECT fp_article_id.currval FROM dual", last);
            Assert.Equal(":title", ps[0].ParameterName);
            Tag tag = new Tag { name = "n" };
            string sql = db.CreateInsert(tag, ps, out last);
            Assert.Equal("INSERT INTO fp_Tag (code,name) VALUES('" + tag.code + "',:name)", sql);
            Assert.Equal(36, tag.code.Length);
            // Without an identity key, the follow-up query comes back empty.
            Assert.Equal("", last);
        }

        [Fact]
        public void UpdateDeleteAndAggregates()
        {
            var ps = new List<DbParameter>();
            // The primary key moves into WHERE, so its parameter follows title, at index 1.
            Assert.Equal("UPDATE fp_article SET title=:title WHERE id=:id", db.CreateUpdate(new Article { id = 3, title = "t" }, ps));
            Assert.Equal(3, ps[1].Value);
            // Without a key, the WHERE becomes 1=0, so no rows are touched.
            Assert.Equal("UPDATE fp_Tag SET name=:name WHERE 1=0", db.CreateUpdate(new Tag { name = "t" }, ps));
            ps = new List<DbParameter>();
            // SetField params become the SET list, and AND params become the WHERE.
            Assert.Equal("UPDATE fp_article SET title=:title WHERE id=:id",
                db.CreateUpdate<Article>(ps, new SqlParam(SqlType.SetField, "title", WhereType.Equal, "x"), new SqlParam(SqlType.AND, "id", WhereType.Equal, 3)));
            Assert.Equal("x", ps[0].Value);
            // A delete without conditions gets 1=0 rather than removing every row.
            Assert.Equal("DELETE FROM fp_article WHERE 1=0", db.CreateDelete<Article>(ps));
            var id = new SqlParam(SqlType.AND, "id", WhereType.Gte, 2);
            // ps already holds :id from the update above, so this one becomes :id1; Gte also
            // accepts NULL.
            Assert.Equal("SELECT COUNT(*) FROM fp_article WHERE (id>=:id1 OR id IS NULL)", db.CreateCount<Article>(ps, id));
            // The brackets around the column name are dropped.
            Assert.Equal("SELECT MAX(id) FROM fp_article", db.CreateMax<Article>("[id]", ps));
            Assert.Equal("SELECT SUM(uid) FROM fp_article", db.CreateSum<Article>("uid", ps));
            Assert.Equal("SELECT AVG(uid) FROM fp_article", db.CreateAvg<Article>("uid"));
            Assert.Equal("SELECT AVG(uid) FROM fp_article WHERE id=:id", db.CreateAvg<Article>("uid", null, new SqlParam(SqlType.AND, "id", WhereType.Equal, 2)));
            // The table name is lowercased, and an empty condition adds no WHERE.
            Assert.Equal("SELECT * FROM fp_log", db.CreateTable("FP_log", "", ps));
        }

        [Fact]
        public void SQLiteInsertsAndReadsLastId()
        {
            SQLiteProvider sqlite = new SQLiteProvider();
            // The database lives in a temp file that the finally block removes even when an
            // assertion fails.
            string file = Path.GetTempFileName();
            try
            {
                using (DbConnection conn = sqlite.Instance().CreateConnection())
                {
                    conn.ConnectionString = "Data Source=" + file;
                    conn.Open();
                    DbCommand cmd = conn.CreateCommand();
                    cmd.CommandText = "CREATE TABLE item (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, qty INT)";
                    cmd.ExecuteNonQuery();
                    for (int i = 1; i <= 2; i++)
                    {
                        cmd.CommandText = "INSERT INTO item (name, qty) VALUES (@name, @qty)";
                        // The command is reused on each pass, so its old parameters have to be
                        // cleared first.
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add(sqlite.MakeParam("@name", "n" + i));
                        DbParameter qty = sqlite.MakeParam("@qty", DbType.Int32);
                        qty.Value = i * 10;
                        cmd.Parameters.Add(qty);
                        cmd.ExecuteNonQuery();
                    }
                    cmd.CommandText = sqlite.GetLastIdSql();
                    // After two inserts, the last id is 2, returned as a long.
                    Assert.Equal(2L, cmd.ExecuteScalar());
                    cmd.CommandText = "SELECT name || qty FROM item WHERE id=2";
                    // SQLite's || joins TEXT and INT, giving "n2" followed by 20.
                    Assert.Equal("n220", cmd.ExecuteScalar());
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
