/*
 * Assembles the data provider chain for a connection. Once, in the static constructor, it also
 * registers capabilities, schema records, function mappings and the table from operation names to
 * handler types. CreateDataProvider wraps each provider around the previous one, so calls enter at
 * CatalogConnection and reach BaseDataProvider last.
 */
using System;
using System.Windows.Forms;
using System.Web;

namespace App.Counters
{
    class ProviderFactory
    {
        /// <summary>
        /// Maps fully qualified operation names to their handler types; the static constructor
        /// fills it.
        /// </summary>
        public static KeyValueMap<string, System.Type> OperationTypes;

        public static KeyValueMap<string, System.Type> LegacyOperationTypes;

        public static FunctionRegistry FunctionMap;

        public static IDataProvider CreateDataProvider(ConnectionSettings2 settings, ExecutionMode mode)
        {
            // FailoverConnection wraps BaseDataProvider directly, so its retries repeat only the
            // base call, while logging and caching sit above the retrying provider.
            // CatalogConnection is outermost, so callers get its merged listings, and
            // ExtendedDataProvider is inserted only for ExecutionMode.e.
            IDataProvider provider = new BaseDataProvider(settings, null);
            provider = new FailoverConnection(settings, provider);
            provider = new LoggingDataProvider(settings, provider);
            if(mode == ExecutionMode.e)
            {
                provider = new ExtendedDataProvider(settings, provider);
            }
            provider = new CachingDataProvider(settings, provider);
            provider = new CatalogConnection(settings, provider);
            return(provider);
        }

        /// <summary>
        /// Adds one SchemaRecord per entry in FunctionTranslator.Functions, then clears
        /// SchemaCache.m and adds a single CountBigRewriter.
        /// </summary>
        private static void RegisterFunctions()
        {
            foreach(string name in FunctionTranslator.Functions.X())
            {
                ColumnMapping2 mapping = FunctionTranslator.Functions.r(name);
                SchemaRegistry.W(new SchemaRecord(mapping.DeclaredName, mapping.DefaultCode, mapping.doc, mapping.Precision));
            }
            SchemaCache.m.Clear();
            SchemaCache.m.Add(new CountBigRewriter());
        }

        /// <summary>
        /// Fills FunctionMap, registers the DOCUMENT record before the function records, and fills
        /// OperationTypes. The runtime runs it before first access to the class, so every caller
        /// sees the completed tables.
        /// </summary>
        static ProviderFactory()
        {
            OperationTypes = new KeyValueMap<String, System.Type>();
            LegacyOperationTypes = null;

            // create base properties
            FunctionMap = new FunctionRegistry();
            FunctionMap.A(FunctionId.FunctionSubstitute, ResourceLookup.B("FunctionSubstitute"));
            FunctionMap.A(FunctionId.SupportsScalarFunctions, (object)true);
            FunctionMap.A(FunctionId.SupportsAggregates, (object)true);
            FunctionMap.A(FunctionId.UnregisteredFunctionHandler, "UnregisteredFunction");
            FunctionMap.A(FunctionId.AggregateFunctions, new string[] { "AVG", "COUNT", "COUNT_DISTINCT", "DISTINCT", "MAX", "MIN", "SUM", "CAST" });
            FunctionMap.A(FunctionId.SchemaFiles, new string[] { "CreateSchema.RSB" });
            FunctionMap.A(FunctionId.NullReplacementFunction, "IFNULL");
            FunctionMap.A(FunctionId.SupportsNullReplacement, (object)true);
            FunctionMap.A(FunctionId.SupportsPassthrough, (object)true);
            FunctionMap.A(FunctionId.ConnectorType, typeof(CouchbaseConnector));
            FunctionMap.A(FunctionId.SupportsQuotedIdentifiers, (object)true);
            // Identifiers are quoted with a backtick on both sides, matching the
            // BacktickIdentifierStyle set below.
            FunctionMap.A(FunctionId.IdentifierQuoteSuffix, "`");
            FunctionMap.A(FunctionId.IdentifierQuotePrefix, "`");
            FunctionMap.A(FunctionId.SupportsSchemaCaching, (object)true);
            // Server and User are required. Server drives the list, cloud and single-server choice
            // in FailoverConnection.
            FunctionMap.A(FunctionId.RequiredProperties, new string[] { "Server", "User" });
            FunctionMap.A(FunctionId.SupportsDocumentId, (object)true);
            FunctionMap.A(FunctionId.ColumnProviderType, typeof(DocumentIdColumnProvider));
            FunctionMap.A(FunctionId.BulkOperationType, typeof(BulkOperationSelector));
            FunctionMap.A(FunctionId.SupportsNestedQueries, (object)true);
            FunctionMap.A(FunctionId.IdentifierStyle, new BacktickIdentifierStyle());

            SchemaRegistry.W(new SchemaRecord("DOCUMENT", 16, 1, 1));
            RegisterFunctions();

            ProviderFactory.OperationTypes.g("MELMETRO.COUCHBASEADOOPS.TESTCONNECTION", typeof(TimeoutConfigurator));
            ProviderFactory.OperationTypes.g("MELMETRO.COUCHBASEADOOPS.EXECUTEREQUEST", typeof(AnalyticsQueryCommand));
            ProviderFactory.OperationTypes.g("MELMETRO.COUCHBASEADOOPS.EXECUTETRANSACTION", typeof(TransactionCommand));
            ProviderFactory.OperationTypes.g("MELMETRO.COUCHBASEADOOPS.LISTTABLES", typeof(MetadataTableReader));
            ProviderFactory.OperationTypes.g("MELMETRO.COUCHBASEADOOPS.LISTCOLUMNS", typeof(SchemaTable));
            ProviderFactory.OperationTypes.g("MELMETRO.COUCHBASEADOOPS.CREATESCHEMA", typeof(CreateSchemaCommand));
            ProviderFactory.OperationTypes.g("MELMETRO.COUCHBASEADOOPS.EXECUTEOPERATION", typeof(ProcedureRouter));
            ProviderFactory.OperationTypes.g("MELMETRO.COUCHBASEADOOPS.CREATETABLE", typeof(CreateTableCommand));
            ProviderFactory.OperationTypes.g("MELMETRO.COUCHBASEADOOPS.DROPTABLE", typeof(TableDropper));
        }
    }
}
