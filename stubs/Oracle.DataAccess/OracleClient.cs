// Stand-in for the Oracle client library (Oracle.DataAccess.Client), which no package registry here serves.
// It holds only what LordaVia.Data calls. There is no Oracle server here: parameters and commands are plain
// objects, and whatever needs a server says so with NotSupportedException.
using System;
using System.Data;
using System.Data.Common;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleClientFactory : DbProviderFactory
    {
        public static readonly OracleClientFactory Instance = new OracleClientFactory();

        public override DbCommand CreateCommand() { return new OracleCommand(); }
        public override DbParameter CreateParameter() { return new OracleParameter(); }
    }

    public class OracleParameter : DbParameter
    {
        public OracleParameter() { }
        public OracleParameter(string name, object value) { ParameterName = name; Value = value; }
        public OracleParameter(string name, DbType type) { ParameterName = name; DbType = type; }
        public OracleParameter(string name, DbType type, int size) : this(name, type) { Size = size; }

        public override DbType DbType { get; set; } = DbType.String;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override object Value { get; set; }
        public override void ResetDbType() { DbType = DbType.String; }
    }

    public class OracleCommand : DbCommand
    {
        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        /// <summary>
        /// Reading Parameters always throws in this stub, unlike the Oracle client, whose commands
        /// carry a parameter collection.
        /// </summary>
        protected override DbParameterCollection DbParameterCollection { get { throw NoServer(); } }
        public override void Cancel() { }
        public override void Prepare() { throw NoServer(); }
        public override int ExecuteNonQuery() { throw NoServer(); }
        public override object ExecuteScalar() { throw NoServer(); }
        protected override DbParameter CreateDbParameter() { return new OracleParameter(); }
        /// <summary>
        /// All execution here throws NotSupportedException, whereas the Oracle client runs the
        /// command on a connected server.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { throw NoServer(); }

        internal static Exception NoServer()
        {
            return new NotSupportedException("Oracle client stand-in: there is no Oracle server to run this against.");
        }
    }

    public static class OracleCommandBuilder
    {
        /// <summary>Reading a stored procedure's parameters needs a server.</summary>
        public static void DeriveParameters(OracleCommand command)
        {
            throw OracleCommand.NoServer();
        }
    }
}
