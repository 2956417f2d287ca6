/*
 * Three SQL Server adapters that differ from SqlServerDialect2 only in their provider string. Each
 * constructor passes its string to SetProviderName, and GetDefaultConnectionName returns the same
 * literal. ResolveAdapter builds a fresh instance of the same class, so a resolved adapter keeps
 * its provider. OdbcSqlServerDialect also overrides GetSqlDialectOptions to return its own static
 * SqlServerDialect; the other two inherit the base choice.
 */
namespace QueryEngine {
    using System;

    internal sealed class SqlServerClientDialect : SqlServerDialect2
    {
        public SqlServerClientDialect()
        {
            SetProviderName("Microsoft.Data.SqlClient");
        }

        public override String GetDefaultConnectionName()
        {
            return "Microsoft.Data.SqlClient";
        }

        protected internal override DataProviderBase ResolveAdapter()
        {
            return new SqlServerClientDialect();
        }
    }

    internal sealed class OdbcSqlServerDialect : SqlServerDialect2
    {
        /// <summary>
        /// Created once per process and returned by GetSqlDialectOptions on each instance.
        /// </summary>
        private static SqlDialect2 SQL_OPERATOR = new SqlServerDialect();

        public OdbcSqlServerDialect()
        {
            SetProviderName("System.Data.Odbc");
        }

        public override SqlDialect2 GetSqlDialectOptions()
        {
            return SQL_OPERATOR;
        }

        public override String GetDefaultConnectionName()
        {
            return "System.Data.Odbc";
        }

        protected internal override DataProviderBase ResolveAdapter()
        {
            return new OdbcSqlServerDialect();
        }
    }

    internal sealed class SqlCDataDialect : SqlServerDialect2
    {
        public SqlCDataDialect()
        {
            SetProviderName("System.Data.CData.SQL");
        }

        public override String GetDefaultConnectionName()
        {
            return "System.Data.CData.SQL";
        }

        protected internal override DataProviderBase ResolveAdapter()
        {
            return new SqlCDataDialect();
        }
    }
}
