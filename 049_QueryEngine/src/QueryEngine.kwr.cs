/*
 * ODBC flavour of SqlStandardDialect2: the constructor fixes the provider name,
 * GetDefaultConnectionName returns it, and ResolveAdapter recreates this subclass.
 */
namespace QueryEngine {
    using System;

    internal sealed class OdbcStandardDialectVariant : SqlStandardDialect2 {

        public OdbcStandardDialectVariant()
            : base("System.Data.Odbc") {
        }

        public override String GetDefaultConnectionName()
        {
            return "System.Data.Odbc";
        }

        protected internal override DataProviderBase ResolveAdapter()
        {
            return new OdbcStandardDialectVariant();
        }
    }
}
