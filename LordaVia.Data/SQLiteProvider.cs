using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace LordaVia.Data
{
    /// <summary>
    /// SQLite 数据库访问提供程序类
    /// </summary>
    public class SQLiteProvider : IDbProvider
    {
        /// <summary>
        /// 实例化 DbProviderFactory 对象
        /// </summary>
        /// <returns>DbProviderFactory 对象</returns>
        public DbProviderFactory Instance()
        {
            // Returns SQLiteFactory's shared singleton rather than creating a factory, so every
            // caller receives the same instance.
            return SQLiteFactory.Instance;
        }

        /// <summary>
        /// 获取 IDbCommand 对象包含的参数的集合
        /// </summary>
        public void DeriveParameters(IDbCommand cmd)
        {
            if (cmd is SQLiteCommand)
            {

            }
        }

        /// <summary>
        /// 创建一个数据库参数对象
        /// </summary>
        public DbParameter MakeParam(string ParamName, object Value)
        {
            return new SQLiteParameter(ParamName, Value);
        }

        /// <summary>
        /// 创建一个数据库参数对象
        /// </summary>
        public DbParameter MakeParam(string ParamName, DbType DbType)
        {
            // Passing size 0 sends the call down the type-only branch, e.g. MakeParam("@id",
            // DbType.Int32) builds new SQLiteParameter("@id", DbType.Int32).
            return MakeParam(ParamName, DbType, 0);
        }

        /// <summary>
        /// 创建一个数据库参数对象
        /// </summary>
        /// <param name="ParamName">参数名称</param>
        /// <param name="DbType">参数的类型</param>
        /// <param name="Size">参数的大小</param>
        /// <returns>返回一个参数对象</returns>
        public DbParameter MakeParam(string ParamName, DbType DbType, Int32 Size)
        {
            SQLiteParameter Param;

            // Only a positive Size reaches the constructor; zero or negative falls back to the
            // type-only constructor, so Size = 50 yields a length-50 parameter while Size = -1
            // leaves the size unset.
            if (Size > 0)
                Param = new SQLiteParameter(ParamName, DbType, Size);
            else
                Param = new SQLiteParameter(ParamName, DbType);

            return Param;
        }

        //获取刚才插入数据的自动编号
        public string GetLastIdSql()
        {
            // LAST_INSERT_ROWID() returns the rowid of the most recent successful INSERT on the
            // same connection, so this SQL must run on the connection that did the insert.
            return "SELECT LAST_INSERT_ROWID()";
        }

        /// <summary>
        /// 压缩备份
        /// </summary>
        public bool IsShrinkData()
        {
            // Always reports true for this provider.
            return true;
        }

        //判断SQL语句是否存储过程
        public bool IsStoreProc()
        {
            // Always false, since SQLite has no stored procedures.
            return false;
        }

        /// <summary>
        /// 运行SQL语句
        /// </summary>
        /// <param name="sqlstring">SQL语句</param>
        public string ExecuteSql(string sqlstring)
        {
            return "";
        }

        //执行SQL语句
        public string RunSql(string sqlstring)
        {
            return "";
        }
    }
}
