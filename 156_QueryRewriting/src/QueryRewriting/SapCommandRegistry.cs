using System;
using EvdeFen.Sql;

namespace QueryRewriting {
  internal class SapCommandRegistry {

    public static PropertyDictionary<string, Type> SchemaTypes = new PropertyDictionary<string, Type>();
    public static PropertyDictionary<string, Type> FallbackTypes = null;
    public static ConfigurationMap ConfigurationOptions = new ConfigurationMap();

    /// <summary>
    /// Diagnostic mode wraps the script metadata provider in an execution model; other modes return
    /// the provider itself.
    /// </summary>
    public static IQuerySource BuildCommandChain(IConnectionHost host, ExecutionMode mode) {
        if (mode == ExecutionMode.Diagnostic) {
            var metadataConnection = new MetadataConnection(host, null);
            ScriptMetadataProvider provider = new ScriptMetadataProvider(host, metadataConnection);
            QueryExecutionModel model = new QueryExecutionModel(host, provider);
            return model;
        }
        else {
            var metadataConnection = new MetadataConnection(host, null);
            ScriptMetadataProvider provider = new ScriptMetadataProvider(host, metadataConnection);
            return provider;
        }
    }

      /// <summary>
      /// Registers driver options and maps operation names to handler types once, before the class
      /// is first used.
      /// </summary>
      static SapCommandRegistry() {
      ConfigurationOptions.p(OptionKey.ArrayHandler, ArrayFactory.fennevel);
      // Accepted date formats: a full timestamp with seven fractional digits, or a date alone.
      ConfigurationOptions.p(OptionKey.DateFormats, new string[] { "yyyy-MM-dd'T'HH:mm:ss.fffffff", "yyyy-MM-dd" });
      ConfigurationOptions.p(OptionKey.ReconnectOnError, false);
      ConfigurationOptions.p(OptionKey.SchemaScripts, new string[] { "CreateTableSchema.RSB", "CreateQuerySchema.RSB", "CreateFunctionSchema.RSB" });
      // COUNT is the only aggregate listed as supported.
      ConfigurationOptions.p(OptionKey.SupportedAggregates, new string[] { "COUNT" });
      ConfigurationOptions.p(OptionKey.TableReaderType, typeof(SapTableReader));
      ConfigurationOptions.p(OptionKey.ServerProperties, new string[] { "Host", "GatewayHost" });
      ConfigurationOptions.p(OptionKey.DateTimeReplicationColumns, new string[] { "ReplicateDateTimeColumn" });
      ConfigurationOptions.p(OptionKey.ExecuteBapi, true);
      ConfigurationOptions.p(OptionKey.MapStringToWString, true);
      ConfigurationOptions.p(OptionKey.EnableBapiExecution, true);
      ConfigurationOptions.p(OptionKey.FormulaMode, SqlQueryValidator.NoFormulaMode);
      // Each entry maps a column name to a name on the left of "=" for parameter metadata.
      ConfigurationOptions.p(OptionKey.ParameterColumnMappings, new string[] { "SAPParameterType=ParameterType", "SAPDataType=NativeType", "SAPParameterStructInfo=StructInfo" });
      ConfigurationOptions.p(OptionKey.ExecuteOperationReport, true);
      ConfigurationOptions.p(OptionKey.ByteMapping, "HEXTEXT");
      ConfigurationOptions.p(OptionKey.ReadTableLengthVariable, true);
      ConfigurationOptions.p(OptionKey.TableTypeColumns, new string[] { "SAPTableType=saptabletype", "SAPTableClass=tableClass" });
      ConfigurationOptions.p(OptionKey.DataTypeColumns, new string[] { "SAPDataType=datatype", "SAPColLength=leng" });
      // Keys are upper-case operation names; each type registered here handles that operation.
      SchemaTypes.W("MELMETRO.SAPADOOPS.CREATEFUNCTIONSCHEMA", typeof(FunctionSchemaWriter));
      SchemaTypes.W("MELMETRO.SAPADOOPS.CREATEQUERYSCHEMA", typeof(QuerySchemaWriter));
      SchemaTypes.W("MELMETRO.SAPADOOPS.CREATESCHEMA", typeof(TableSchemaWriter));
      SchemaTypes.W("MELMETRO.SAPADOOPS.EXECUTEFUNCTION", typeof(SapFunctionReader));
      SchemaTypes.W("MELMETRO.SAPADOOPS.EXECUTEOPERATION", typeof(SapOperationDispatcher));
      SchemaTypes.W("MELMETRO.SAPADOOPS.EXECUTEQUERY", typeof(SapWorkspaceQuery));
      SchemaTypes.W("MELMETRO.SAPADOOPS.RFCGETTABLE", typeof(TablePageReader));
      SchemaTypes.W("MELMETRO.SAPADOOPS.LISTVIEWS", typeof(TableRequestRouter));
      SchemaTypes.W("MELMETRO.SAPADOOPS.LISTCOLUMNS", typeof(ExtractorRouter));
      SchemaTypes.W("MELMETRO.SAPADOOPS.RETRIEVEDATA", typeof(TableTypeDispatcher));
      SchemaTypes.W("MELMETRO.SAPADOOPS.LISTPROCEDURES", typeof(ProcedureCatalogReader));
      SchemaTypes.W("MELMETRO.SAPADOOPS.LISTPROCEDUREPARAMETERS", typeof(ProcedureMetadataExporter));
      SchemaTypes.W("MELMETRO.SAPADOOPS.GETDELETED", typeof(ReplicationAwareExtractor));
      SchemaTypes.W("COREOPS.CREATESCHEMA", typeof(CreateSchemaOperation));
      SchemaTypes.W("MELMETRO.SAPADOOPS.TRANSACTION", typeof(SapConnectionCommand2));
      SchemaTypes.W("MELMETRO.SAPADOOPS.PUSHIDOC", typeof(IdocPushHandler));
      SchemaTypes.W("MELMETRO.SAPADOOPS.CLEARCACHE", typeof(ClearCacheCommand));
    }
 
	}

}
