/*
 * Static registry whose static constructor, run once by the runtime before the class is first
 * used, maps seven upper-case operation names to their operation classes, passes four capability
 * strings to Options.h, and registers a DynamoDbRequestFactory with ProviderRegistry.o.
 */
using System;

namespace App.Errors
{
    internal class OperationRegistry
    {
        public static bool IsDisabled = false;
        public static bool IsEnabled = true;
        /// <summary>
        /// ColumnNames, KeyNames and ReverseOperationTypes start null and are not assigned anywhere
        /// in this class.
        /// </summary>
        public static string[] ColumnNames = null;
        public static string[] KeyNames = null;
        public static KeyedMap<string, Type> OperationTypes = new KeyedMap<string, Type>();
        public static KeyedMap<string, Type> ReverseOperationTypes = null;
        public static ConnectionOptions Options = new ConnectionOptions();

        static OperationRegistry()
        {
            OperationTypes.X("MELMETRO.DYNAMODBADOOPS.EXECUTEOPERATION", typeof(ExecuteOperation));
            OperationTypes.X("MELMETRO.DYNAMODBADOOPS.SELECT", typeof(SelectOperation));
            OperationTypes.X("MELMETRO.DYNAMODBADOOPS.ADD", typeof(AddOperation));
            OperationTypes.X("MELMETRO.DYNAMODBADOOPS.UPDATE", typeof(UpdateOperation));
            OperationTypes.X("MELMETRO.DYNAMODBADOOPS.DELETE", typeof(DeleteOperation));
            OperationTypes.X("MELMETRO.DYNAMODBADOOPS.RETURNTABLECOLUMNS", typeof(TableColumnsOperation));
            OperationTypes.X("MELMETRO.DYNAMODBADOOPS.RETURNTABLES", typeof(ReturnTablesOperation));
            Options.h("IsBulkModeSupport=true");
            Options.h("FlexibleSchema=true");
            Options.h("ResultsIncludeSchema=ColumnsOnly");
            Options.h("RequiresStatementProcessing=true");
            ProviderRegistry.o(new DynamoDbRequestFactory());
        }
    }
}
