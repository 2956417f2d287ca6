/*
 * Provider adapter that plugs a shared dialect and a bracket quoting template into the
 * DataProviderBase framework. GetSqlDialectOptions hands out one static SqlAnywhereDialect
 * instance, GetQuoteOptions returns the dialect's BracketFormat template, and ResolveAdapter
 * builds a new instance of this same class.
 */
using QueryEngine;

namespace QueryEngine
{
    internal sealed class SqlAnywhereProvider : DataProviderBase
    {
        public override string GetDefaultConnectionName()
        {
            string result = "Sap.Data.SQLAnywhere";
            return result;
        }


        public override SqlDialect2 GetSqlDialectOptions()
        {
            // Every instance returns the same static dialect object, so anything stored on it is
            // shared by all providers of this type.
            SqlDialect2 result = dialect;
            return result;
        }


        public override ReplacementTemplate GetQuoteOptions()
        {
            // QuoteFormat is a public static field, so reassigning it changes what every instance
            // returns from here on.
            ReplacementTemplate result = QuoteFormat;
            return result;
        }

        public override string GetDriverClassName()
		{
		string result = null;
		return result;
		}


		public override string GetDatabaseTypeName()
		{
		string result = null;
		return result;
		}


		public override string GetDefaultSchemaName()
		{
		string result = null;
		return result;
		}


		public override string GetPrimaryKeyPrefix()
		{
		string result = null;
		return result;
		}


		public override string GetConnectionKeyword()
		{
		string result = null;
		return result;
		}


		protected internal override int GetMaxPrecision()
		{
		int result = 0;
		return result;
		}


		public override string GetDefaultDecimalScale()
		{
		string result = null;
		return result;
		}


		public override string GetIdentifierQuote()
		{
		string result = null;
		return result;
		}


		public override string GetCatalogSeparator()
		{
		string result = null;
		return result;
		}


		public override string FormatConstant(bool value, int kind)
		{
		string result = null;
		return result;
		}


		public override bool SupportsIdentityInsert()
        {
            bool result = false;
            return result;
        }


		public override bool SupportsQuotedNames()
		{
		bool result = false;
		return result;
		}


		public override bool SupportsNamedParameters()
		{
		bool result = false;
		return result;
		}


		public override string BuildQualifiedName(string schema, string name)
		{
		string result = null;
		return result;
		}



		protected internal override DataProviderBase ResolveAdapter()
        {
            // Returns a new object rather than this one, so each caller gets its own adapter.
            DataProviderBase result = new SqlAnywhereProvider();
            return result;
        }


        /// <summary>
        /// Static field initializers run before first use of the class, so dialect and QuoteFormat
        /// are set before any override reads them.
        /// </summary>
        private static SqlDialect2 dialect = new SqlAnywhereDialect();
        /// <summary>
        /// This copies the reference held in SqlAnywhereDialect.BracketFormat when this class
        /// initializes. A later reassignment of either field does not update the other.
        /// </summary>
        public static ReplacementTemplate QuoteFormat = SqlAnywhereDialect.BracketFormat;


    }
}
