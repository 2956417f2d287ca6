/*
 * Static registry for the DynamoDB operations. The static constructor runs once, before the class
 * is first used. It maps seven upper-case operation names, such as MELMETRO.DYNAMODBADOOPS.SELECT,
 * to handler types, records four key=value capability properties and registers a
 * DynamoDbHandlerFactory with ServiceRegistry.s. ResultTypes and both name lists start as null,
 * IsEnabled as true and IsInitialized as false.
 */
using System;
using System.Xml.Xsl;
namespace Records {
  class DynamoDbRegistry {
    public static Boolean IsInitialized;
    public static Boolean IsEnabled;
    public static String[] ExcludedNames;
    public static String[] IncludedNames;
    public static KeyValueStore<String,System.Type> OperationTypes;
    public static KeyValueStore<String,System.Type> ResultTypes;
    public static PropertyBag Properties;
    static DynamoDbRegistry () {
      IsInitialized = false;
      IsEnabled = true;
      ExcludedNames = null;
      IncludedNames = null;
      OperationTypes = new KeyValueStore<String,System.Type>();
      ResultTypes = null;
      Properties = new PropertyBag();
      OperationTypes.U("MELMETRO.DYNAMODBADOOPS.EXECUTEOPERATION",typeof(ExecuteOperation));
      OperationTypes.U("MELMETRO.DYNAMODBADOOPS.SELECT",typeof(SelectCommand));
      OperationTypes.U("MELMETRO.DYNAMODBADOOPS.ADD",typeof(VHn));
      OperationTypes.U("MELMETRO.DYNAMODBADOOPS.UPDATE",typeof(UpdateCommand));
      OperationTypes.U("MELMETRO.DYNAMODBADOOPS.DELETE",typeof(DynamoDbDeleteOperation));
      OperationTypes.U("MELMETRO.DYNAMODBADOOPS.RETURNTABLECOLUMNS",typeof(DescribeTableColumns));
      OperationTypes.U("MELMETRO.DYNAMODBADOOPS.RETURNTABLES",typeof(ListTables));
      Properties.q("IsBulkModeSupport=true");
      Properties.q("FlexibleSchema=true");
      Properties.q("ResultsIncludeSchema=ColumnsOnly");
      Properties.q("RequiresStatementProcessing=true");
      ServiceRegistry.s((HandlerFactoryBase)new DynamoDbHandlerFactory());
    }
  }
}
