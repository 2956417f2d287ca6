/*
 * Generic adapter whose provider name comes from the constructor and is echoed by
 * GetDefaultConnectionName. It reports fixed capability flags and type strings and quotes
 * identifiers in double quotes. Its SqlStandardDialect is built lazily on first request and
 * configured with GetQuoteOptions at that moment.
 */
namespace QueryEngine {
    using System;

    internal class SqlStandardDialect2 : DataProviderBase
    {
        /// <summary>
        /// Null until the first GetSqlDialectOptions call, then reused by this instance; a new
        /// adapter from ResolveAdapter starts without one.
        /// </summary>
        private SqlDialect2 dialect;

        public SqlStandardDialect2(string providerName)
        {
            SetProviderName(providerName);
        }

        public override bool SupportsIdentityInsert()
        {
            return true;
        }

        public override bool SupportsQuotedNames()
        {
            return false;
        }

        public override bool SupportsNamedParameters()
        {
            return true;
        }

        public override String GetQuoteFormat()
        {
            return "\"{0}\"";
        }

        /// <summary>
        /// Open and close quotes are taken from the first and last characters of GetQuoteFormat,
        /// both a double quote here, and handed to IdentifierQuoter2.t before the name is placed
        /// into the format, so overriding GetQuoteFormat changes the escaping too.
        /// </summary>
        public override String FormatQuotedName(String identifier)
        {
            String format = GetQuoteFormat();
            String openQuote = format[0].ToString();
            String closeQuote = format[format.Length - 1].ToString();
            String escaped = IdentifierQuoter2.t(identifier, openQuote, closeQuote);
            return string.Format(format, escaped);
        }

        public override SqlDialect2 GetSqlDialectOptions()
        {
            if (dialect == null)
            {
                SqlStandardDialect standardDialect = new SqlStandardDialect();
                standardDialect.SetFormatter(GetQuoteOptions());
                dialect = standardDialect;
            }

            return dialect;
        }

        public override String GetDefaultConnectionName()
        {
            return this.ResolveProviderName();
        }

        public override String GetIdentifierQuote()
        {
            return "TIMESTAMP";
        }

        public override String GetDefaultDecimalScale()
        {
            return "TIME";
        }

        public override String GetConnectionKeyword()
        {
            return "DOUBLE PRECISION";
        }

        public override String GetPrimaryKeyPrefix()
        {
            return "BIGINT";
        }

        public override String GetDefaultSchemaName()
        {
            return "INTEGER";
        }

        public override String GetDriverClassName()
        {
            return "SMALLINT";
        }

        public override String GetDatabaseTypeName()
        {
            return "BOOLEAN";
        }

        public override String GetCatalogSeparator()
        {
            return "CLOB(4294967295)";
        }

        /// <summary>
        /// isClob is ignored: size 50 gives VARCHAR(50) whether or not isClob is set.
        /// </summary>
        public override String FormatConstant(bool isClob, int size)
        {
            return "VARCHAR(" + size + ")";
        }

        public override String BuildQualifiedName(String tableName, String newName)
        {
            return null;
        }

        protected internal override int GetMaxPrecision()
        {
            return 255;
        }

        /// <summary>
        /// Copies this adapter's provider name into a new SqlStandardDialect2; both ODBC subclasses
        /// override this to keep their own type.
        /// </summary>
        protected internal override DataProviderBase ResolveAdapter()
        {
            return new SqlStandardDialect2(this.ResolveProviderName());
        }
    }
}
