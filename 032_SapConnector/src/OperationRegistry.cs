/*
 * Holds process-wide static tables for the connector. The static constructor runs once before the
 * class is first used. It maps each operation key to the executor type that implements it, sets
 * the default connection options, and registers the query translator factory and the COUNT formula
 * function.
 */
using System;

namespace SapConnector 
{
	internal class OperationRegistry 
	{
		public static bool initialized = false;
		public static bool loaded = false;
		/// <summary>
		/// COUNT is the only aggregate name listed, matching the single ColumnFunction registered
		/// below.
		/// </summary>
		public static String[] aggregateNames = new string[]{"COUNT"};

		public static String[] schemaFiles = {"CreateTableSchema.RSB","CreateQuerySchema.RSB","CreateFunctionSchema.RSB"};

		public static TableMap<String, Type> operationTypes;
		public static TableMap<String, Type> cachedTypes;
		public static ConnectionOptions connectionOptions;

		static OperationRegistry() 
		{
			operationTypes = new TableMap<String, Type>();
			operationTypes.w("MELMETRO.SAPADOOPS.EXECUTEQUERY", typeof(QueryExecutor3));
			operationTypes.w("MELMETRO.SAPADOOPS.EXECUTEABAP", typeof(AbapExecutor));
			operationTypes.w("MELMETRO.SAPADOOPS.EXECUTEOPERATION", typeof(OperationExecutor));
			operationTypes.w("MELMETRO.SAPADOOPS.RFCGETTABLE", typeof(RfcTableReader));

			operationTypes.w("MELMETRO.SAPADOOPS.EXECUTEFUNCTION", typeof(FunctionExecutor));
			operationTypes.w("MELMETRO.SAPADOOPS.CREATEFUNCTIONSCHEMA", typeof(FunctionSchemaWriter));
			operationTypes.w("MELMETRO.SAPADOOPS.CREATEQUERYSCHEMA", typeof(QuerySchemaWriter));
			operationTypes.w("MELMETRO.SAPADOOPS.CREATESCHEMA", typeof(SchemaCreator));

			cachedTypes = null;

			connectionOptions = new ConnectionOptions();
			connectionOptions.M("EnforcePrimaryKeys=false");
			connectionOptions.M("RequiresStatementProcessing=true");
			connectionOptions.M("ResultsIncludeSchema=FullSchema");
			ExtensionRegistry.g(new SapQueryTranslatorFactory());
			// COUNT takes exactly one argument, returns int and converts its argument, so
			// NeedsColumnName reports true for it.
			FunctionRegistry.f(new ColumnFunction("COUNT", "int", 1, 1, true));
		}
	}
}
