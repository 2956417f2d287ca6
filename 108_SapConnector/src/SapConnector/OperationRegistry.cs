/*
 * Static registry whose static constructor maps eight upper-case operation keys to their
 * implementing types and sets three connector settings. It also registers the SAP query handler
 * factory and a COUNT column expression. COUNT is an AttributeValueParameter typed int that takes
 * exactly one argument and reads its value under the column's mapped name.
 */
using System;
		
namespace SapConnector
{
    internal class OperationRegistry
    {
        public static bool isLoaded = false;
        public static bool isConfigured = false;
        
        public static string[] aggregateFunctions = new string[]{"COUNT"};
        public static string[] schemaFileNames = new string[]{"CreateTableSchema.RSB","CreateQuerySchema.RSB","CreateFunctionSchema.RSB"};

        public static LookupTable<string,System.Type> operationTypes = new LookupTable<string,System.Type>();
        /// <summary>
        /// Starts null, and nothing in this class assigns it.
        /// </summary>
        public static LookupTable<string,System.Type> fallbackTypes = null;
        public static ConnectorSettings connectorSettings = new ConnectorSettings();

        static OperationRegistry()
        {
            operationTypes.Y("MELMETRO.SAPADOOPS.EXECUTEQUERY", typeof(ExecuteQueryOperation));
            operationTypes.Y("MELMETRO.SAPADOOPS.EXECUTEABAP", typeof(ExecuteAbapOperation));
            operationTypes.Y("MELMETRO.SAPADOOPS.EXECUTEOPERATION", typeof(ExecuteOperation));
            operationTypes.Y("MELMETRO.SAPADOOPS.RFCGETTABLE", typeof(RfcTableReader));
            operationTypes.Y("MELMETRO.SAPADOOPS.EXECUTEFUNCTION", typeof(ExecuteFunctionOperation));
            operationTypes.Y("MELMETRO.SAPADOOPS.CREATEFUNCTIONSCHEMA", typeof(FunctionSchemaWriter));
            operationTypes.Y("MELMETRO.SAPADOOPS.CREATEQUERYSCHEMA", typeof(QuerySchemaWriter));
            operationTypes.Y("MELMETRO.SAPADOOPS.CREATESCHEMA", typeof(CreateTableSchemaOperation));
            connectorSettings.c("EnforcePrimaryKeys=false");
            connectorSettings.c("RequiresStatementProcessing=true");
            connectorSettings.c("ResultsIncludeSchema=FullSchema");
            ValueProviderRegistry.Q(new SapQueryHandlerFactory());
            // COUNT matches the single entry in aggregateFunctions; minimum and maximum arguments
            // of 1 fix it at one argument.
            ColumnRegistry.Q(new AttributeValueParameter("COUNT", "int", 1, 1, true));
        }
        public OperationRegistry() {}
    }
}
