/*
 * Passes the ODBC provider name to SqlStandardDialect2 and returns it as the default connection;
 * ResolveAdapter builds another OdbcStandardDialect, keeping the type.
 */
namespace QueryEngine {
    using System;

    internal sealed class OdbcStandardDialect : SqlStandardDialect2 {

        public OdbcStandardDialect()
            : base("System.Data.Odbc") {
        }

        public override String GetDefaultConnectionName()
        {
            return "System.Data.Odbc";
        }

        protected internal override DataProviderBase ResolveAdapter()
        {
            return new OdbcStandardDialect();
        }
    }
}
