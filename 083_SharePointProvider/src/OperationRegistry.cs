/*
 * The static constructor runs once, before OperationRegistry is first used, and fills shared
 * static state. It adds four key=value settings to connectorSettings and passes a CamlQueryFactory
 * to ServiceHost.S. It also adds ten entries to OperationTypes, pairing upper-case operation keys
 * with command types such as GetValidTermsCommand, SelectCommand, UpdateCommand and
 * ViewOperationCommand. Every field here is static, so one copy is shared by all callers.
 */
using System;

namespace SharePointProvider {
  internal class OperationRegistry {
    public static bool isConfigured = false;
    public static bool isCacheEnabled = true;
    public static string[] hiddenColumns = null;
    public static string[] excludedColumns = null;
    public static KeyedStore<string, Type> OperationTypes = new KeyedStore<string, Type>();
    public static KeyedStore<string, Type> cachedTypes = null;
    public static ConfigSet connectorSettings;
    public OperationRegistry() {
      }
    static OperationRegistry() {
      connectorSettings = new ConfigSet();
      // The pseudo columns include CAMLQuery and QueryOptions, the same names SelectCommand reads
      // from its inputs.
      connectorSettings.a("PseudoColumns=Subfolder,CAMLQuery,QueryOptions,ViewId");
      connectorSettings.a("IsBulkModeSupport=true");
      connectorSettings.a("ReplicationTimeCheckColumn=Modified");
      connectorSettings.a("ReplicationSupportDeleted=false");
      ServiceHost.S(new CamlQueryFactory());
      // Each key is paired with exactly one type, so a new operation needs its own line here.
      OperationTypes.d("MELMETRO.SHAREPOINTADOOPS.EXECUTEOPERATION", typeof(OperationRunner));
      OperationTypes.d("MELMETRO.SHAREPOINTADOOPS.CREATESCHEMA", typeof(SchemaGenerator));
      OperationTypes.d("MELMETRO.SHAREPOINTADOOPS.GETVALIDTERMS", typeof(GetValidTermsCommand));
      OperationTypes.d("MELMETRO.SHAREPOINTADOOPS.EXECUTESELECT", typeof(SelectCommand));
      OperationTypes.d("MELMETRO.SHAREPOINTADOOPS.EXECUTEINSERT", typeof(InsertOperation));
      OperationTypes.d("MELMETRO.SHAREPOINTADOOPS.EXECUTEUPDATE", typeof(UpdateCommand));
      OperationTypes.d("MELMETRO.SHAREPOINTADOOPS.EXECUTEDELETE", typeof(DeleteOperation));
      OperationTypes.d("MELMETRO.SHAREPOINTADOOPS.SYSCOLUMNS", typeof(ListColumnsAction2));
      OperationTypes.d("MELMETRO.SHAREPOINTADOOPS.SYSTABLES", typeof(ListTablesAction));
      OperationTypes.d("MELMETRO.SHAREPOINTADOOPS.EXECUTEVIEWOP", typeof(ViewOperationCommand));
    }
  }
}
