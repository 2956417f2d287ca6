/*
 * Holds static provider configuration: an option set describing what the connection supports, a
 * map from operation names to implementing types, and a factory for the execution pipeline. The
 * static constructor fills both tables before any member is used. BuildPipeline chains execution
 * sources, each wrapping the one built before it, and returns the outermost, a ProviderExecutor
 * with DynamoDbOperationHandler.
 */
using System;

namespace QueryEngine
{
	internal class OperationRegistry
	{
		static OperationRegistry()
		{
			SyncHashtable<string, Type> operationTypes = new SyncHashtable<string, Type>();
			OperationRegistry.OperationTypes = operationTypes;
			OperationRegistry.ReservedTypes = null;
			OperationRegistry.OptionMap = new OptionSet();
			// Insert, update, delete and batch support are switched on, and transactions are
			// switched off further down.
			OperationRegistry.OptionMap.Set(ConnectionOption.SupportsInsert, true);
			OperationRegistry.OptionMap.Set(ConnectionOption.SupportsUpdate, true);
			OperationRegistry.OptionMap.Set(ConnectionOption.SupportsDelete, true);
			OperationRegistry.OptionMap.Set(ConnectionOption.QueryRestrictions, RestrictionValidator.NoFormulaMode);
			OperationRegistry.OptionMap.Set(ConnectionOption.ColumnFilter, ColumnFilter2.Default);
			// SecondaryIndexName is listed as the one excluded column.
			OperationRegistry.OptionMap.Set(ConnectionOption.ExcludedColumns, new string[]
			{
				"SecondaryIndexName"
			});
			OperationRegistry.OptionMap.Set(ConnectionOption.SupportsBatch, true);
			OperationRegistry.OptionMap.Set(ConnectionOption.SchemaOperations, new string[]
			{
				"CreateSchema.RSB"
			});
			OperationRegistry.OptionMap.Set(ConnectionOption.CountCommandType, typeof(CountCommand));
			OperationRegistry.OptionMap.Set(ConnectionOption.TypeAttributeAliases, new string[]
			{
				"DynamoDBType=dyndb_type"
			});
			OperationRegistry.OptionMap.Set(ConnectionOption.SupportsTransactions, false);
			OperationRegistry.OptionMap.Set(ConnectionOption.PassThroughTypes, new string[]
			{
				"DOCUMENT"
			});
			// Both operation keys are stored as upper-case full names.
			OperationRegistry.OperationTypes.Put("COREOPS.CREATESCHEMA", typeof(CreateSchemaOperation));
			OperationRegistry.OperationTypes.Put("MELMETRO.DYNAMODBADOOPS.PROVIDEROPERATIONCALLER", typeof(CursorQueryHandler));
		}

		public static IExecutionSource BuildPipeline(IResultSource source, ExecutorKind kind)
		{
			// Full mode places ExecutionModel and QueryRewriter between the column resolver and
			// the executor. Any other kind uses only the connection and resolver layers.
			if (kind == ExecutorKind.Full)
			{
				IExecutionSource connection = new SchemaAwareConnection(source, null);
				IExecutionSource resolver = new ColumnResolver(source, connection);
				IExecutionSource model = new ExecutionModel(source, resolver);
				IExecutionSource rewriter = new QueryRewriter(source, model);
				IExecutionSource executor = new ProviderExecutor(source, rewriter, new DynamoDbOperationHandler());
				return executor;
			}
			IExecutionSource connection2 = new SchemaAwareConnection(source, null);
			IExecutionSource resolver2 = new ColumnResolver(source, connection2);
			IExecutionSource executor2 = new ProviderExecutor(source, resolver2, new DynamoDbOperationHandler());
			return executor2;
		}

		/// <summary>
		/// Each call returns a new factory instance.
		/// </summary>
		public static IOperationFactory CreateDefaultCommand()
		{
			return new OperationFactory();
		}

		public static SyncHashtable<string, Type> OperationTypes;

		/// <summary>
		/// Left null by the static constructor.
		/// </summary>
		public static SyncHashtable<string, Type> ReservedTypes;

		public static OptionSet OptionMap;
	}
}
