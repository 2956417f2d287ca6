/*
 * Static registry for command types and default request options. The static constructor fills
 * DefaultOptions through ApplyOptions and maps each upper-case command name to the type that
 * serves it. Field initializers run before the static constructor, so Commands and DefaultOptions
 * already exist when it starts. BuildPipeline composes processing stages by wrapping each new
 * stage around the previous one.
 */
using System;

namespace App.Interop {
	internal class CommandRegistry {
    /// <summary>
    /// PassthroughStage is innermost and PagingStage outermost. The buffered kind adds a CacheStage
    /// between filtering and sorting; every other kind gets the same chain without it.
    /// </summary>
    public static PipelineStage BuildPipeline(ConnectionInfo connection, PipelineKind kind) {
      PipelineStage retVal;
      if (object.ReferenceEquals(kind, PipelineKind.Buffered)) {
        retVal = new PassthroughStage(connection, null);
        retVal = new FilterStage(connection, retVal);
        retVal = new CacheStage(connection, retVal);
        retVal = new SortStage(connection, retVal);
        retVal = new PagingStage(connection, retVal);
      } else {
        retVal = new PassthroughStage(connection, null);
        retVal = new FilterStage(connection, retVal);
        retVal = new SortStage(connection, retVal);
        retVal = new PagingStage(connection, retVal);
      }
      return retVal;
    }

    /// <summary>
    /// Writes the default option set into com; PagingModeOption also calls it to seed its own
    /// option set before adding one flag.
    /// </summary>
    public static void ApplyOptions(RequestOptions com) {
      com.Set(OptionKey.TableClass, typeof(ParentKeyTable));
      com.Set(OptionKey.NameResolution, NameResolver.Parse("+ResolveObjectNames"));
      // Patterns run from a full timestamp with fractions and offset down to a date alone.
      com.Set(OptionKey.DateTimeFormats, new string[] { "yyyy-MM-dd'T'HH:mm:ss.fffzzz", "yyyy-MM-dd'T'HH:mm:ss", "yyyy-MM-dd" });
      com.Set(OptionKey.PseudoColumns, new string[] { "Filter", "QueryOptions", "InlineColumns", "InlineData", "DirectUrl" });
      com.Set(OptionKey.SupportsJoins, true);
      com.Set(OptionKey.ValueFormat, ValueFormats.Default);
      com.Set(OptionKey.BinaryEncoding, "BASE64");
      com.Set(OptionKey.SupportsBulk, true);
      com.Set(OptionKey.MetadataCategories, new string[] { "Tables", "Views", "Columns", "Procedures" });
      com.Set(OptionKey.SupportsCatalogs, true);
      com.Set(OptionKey.SupportsSchemas, true);
      com.Set(OptionKey.DefaultSchema, "Company");
      com.Set(OptionKey.SchemaNames, new string[] { "User", "Company" });
      com.Set(OptionKey.AuthScheme, "AccessKey");
      com.Set(OptionKey.ColumnWildcard, "*");
      com.Set(OptionKey.SupportsCompanyFilter, true);
      com.Set(OptionKey.PropertyAliases, new string[] { "CompanyName=companyName" });
      com.Set(OptionKey.PagingOptionType, typeof(PagingModeOption));
      com.Set(OptionKey.ColumnAttributeMappings, new string[] { "IsEnumeration=other:isenumeration", "ColumnType=other:odatacolumntype" });
      com.Set(OptionKey.AggregateFunctions, new string[] { "COUNT" });
      com.Set(OptionKey.InsertColumnProvider, typeof(WriteColumnProvider));
      com.Set(OptionKey.UpdateColumnProvider, typeof(WriteColumnProvider));
      com.Set(OptionKey.ChangeTrackingColumns, new string[] { "SystemModifiedAt", "SysRowVersion" });
    }
    public static KeyValueStore<string, Type> Commands = new KeyValueStore<string, Type>();
    public static KeyValueStore<string, Type> FallbackCommands = null;
    public static RequestOptions DefaultOptions = new RequestOptions();

    static CommandRegistry() {
      ApplyOptions(DefaultOptions);

      Commands.Add("MELMETRO.DYNAMICS365NAVADOOPS.TESTCONNECTION", typeof(TestConnectionCommand));
      Commands.Add("MELMETRO.DYNAMICS365NAVADOOPS.EXECUTESEARCH", typeof(VendorPaymentsTable));
      Commands.Add("MELMETRO.DYNAMICS365NAVADOOPS.EXECUTEUPDATE", typeof(NavigationTable));
      Commands.Add("MELMETRO.DYNAMICS365NAVADOOPS.EXECUTEINSERT", typeof(InsertTable));
      Commands.Add("MELMETRO.DYNAMICS365NAVADOOPS.EXECUTEDELETE", typeof(SnapshotTable));
      Commands.Add("MELMETRO.DYNAMICS365NAVADOOPS.LISTCOLUMNS", typeof(VendorEntriesTable));
      Commands.Add("MELMETRO.DYNAMICS365NAVADOOPS.LISTTABLES", typeof(TableDiscovery));
      Commands.Add("MELMETRO.DYNAMICS365NAVADOOPS.LISTVIEWS", typeof(ViewListCommand));
      Commands.Add("MELMETRO.DYNAMICS365NAVADOOPS.GETOAUTHACCESSTOKEN", typeof(AccessTokenSetting));
      Commands.Add("MELMETRO.DYNAMICS365NAVADOOPS.GETOAUTHAUTHORIZATIONURL", typeof(AuthUrlSetting));
      Commands.Add("MELMETRO.DYNAMICS365NAVADOOPS.GETADMINCONSENTURL", typeof(AdminAuthUrlSetting));
      Commands.Add("MELMETRO.DYNAMICS365NAVADOOPS.EXECPROCEDURE", typeof(PlainTable));
      Commands.Add("MELMETRO.DYNAMICS365NAVADOOPS.LISTPROCEDUREPARAMS", typeof(MetadataTable));
      Commands.Add("MELMETRO.DYNAMICS365NAVADOOPS.LISTPROCEDURES", typeof(DefaultTable));
      Commands.Add("MELMETRO.DYNAMICS365NAVADOOPS.LISTSCHEMAS", typeof(CompanyDiscovery));
    }
  }
}
