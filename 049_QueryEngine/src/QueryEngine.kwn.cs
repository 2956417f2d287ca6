/*
 * MySqlDialect2 variant that changes only the default connection name; ResolveAdapter returns the
 * same type, so resolving keeps that name.
 */
namespace QueryEngine {
    using System;

    internal sealed class MySqlCDataDialect : MySqlDialect2
    {
        public MySqlCDataDialect()
            : base()
        {
        }

        public override String GetDefaultConnectionName()
        {
            return "System.Data.CData.MySQL";
        }

        protected internal override DataProviderBase ResolveAdapter()
        {
            return new MySqlCDataDialect();
        }
    }
}
