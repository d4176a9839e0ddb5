/*
 * Contract for a database provider. It supplies its ADO.NET factory, builds parameters from a
 * value or from a type with an optional size, fills a command's parameters through
 * DeriveParameters, and reports two yes/no settings.
 */
using System;
using System.Data;
using System.Data.Common;

namespace LordaVia.Data
{
    /// <summary>
    /// 数据库访问提供程序接口
    /// </summary>
    public interface IDbProvider
    {
        DbProviderFactory Instance();
        void DeriveParameters(IDbCommand cmd);
        DbParameter MakeParam(string ParamName, object Value);
        DbParameter MakeParam(string ParamName, DbType DbType);
        DbParameter MakeParam(string ParamName, DbType DbType, Int32 Size);
        bool IsShrinkData();
        bool IsStoreProc();
    }
}
