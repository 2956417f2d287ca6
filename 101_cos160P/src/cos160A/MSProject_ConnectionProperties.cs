/*
 * Static setup for the connector. On first use of MSProject_ConnectionProperties, its static
 * constructor fills CachedOperations, which maps upper-case operation names to command types. It
 * also registers a factory for configuration settings, adds the names of the pseudo columns, and
 * registers a single COUNT table. MSProject_ConfigurationSettings answers property-name and
 * property-value queries by delegating to its own MSProject_PropertyDefinitions instance, and the
 * factory builds a new settings object on each call.
 */
using System;

namespace cos160A {
  class MSProject_ConnectionProperties {
    public static bool TablesIgnore = false;

    public static bool TablesCalculated = false;

    /// <summary>
    /// COUNT here matches the one table the static constructor registers.
    /// </summary>
    public static string[] Tables = new string[] { "COUNT" };

    /// <summary>
    /// tableNames and ResolvedOperations start out null; nothing in this class assigns them.
    /// </summary>
    public static string[] tableNames = null;

    public static MapTable<string, System.Type> CachedOperations = new MapTable<string, System.Type>();

    public static MapTable<string, System.Type> ResolvedOperations = null;

    public static MiscUtilities ConnectionStringProperties = new MiscUtilities();

    static MSProject_ConnectionProperties() {
      // Keys are fully upper-case dotted names, so a lookup must use this exact form, such as
      // MELMETRO.MSPROJECTADOOPS.GETCOLUMNS for GetColumnsCommand.
      CachedOperations.Put("MELMETRO.MSPROJECTADOOPS.EXECUTEOPERATION", typeof(ExecuteOperationCommand));
      CachedOperations.Put("MELMETRO.MSPROJECTADOOPS.GETOAUTHACCESSTOKEN", typeof(GetOAuthAccessTokenCommand));
      CachedOperations.Put("MELMETRO.MSPROJECTADOOPS.GETOAUTHAUTHORIZATIONURL", typeof(GetOAuthAuthorizationUrlCommand));
      // The test key maps to TestConnectionCommand, the subclass, not to TestConnectionProcessor.
      CachedOperations.Put("MELMETRO.MSPROJECTADOOPS.TESTCONNECTION", typeof(TestConnectionCommand));
      CachedOperations.Put("MELMETRO.MSPROJECTADOOPS.EXECUTESEARCH", typeof(ExecuteSearchCommand));
      CachedOperations.Put("MELMETRO.MSPROJECTADOOPS.EXECUTEUPDATE", typeof(ExecuteUpdateCommand));
      CachedOperations.Put("MELMETRO.MSPROJECTADOOPS.EXECUTEINSERT", typeof(ExecuteInsertCommand));
      CachedOperations.Put("MELMETRO.MSPROJECTADOOPS.EXECUTEDELETE", typeof(ExecuteDeleteCommand));
      CachedOperations.Put("MELMETRO.MSPROJECTADOOPS.GETCOLUMNS", typeof(GetColumnsCommand));
      CachedOperations.Put("MELMETRO.MSPROJECTADOOPS.LISTENTITIES", typeof(ListEntitiesCommand));
      // The factory is registered only after all ten operations are in the map.
      RuntimeUtilities.AddConfigurationSettings(new MSProject_ConnectionPropertiesFactory());
      // Five names are given in one comma-separated value: Filter, QueryOptions, InlineColumns,
      // InlineData and DirectUrl.
      ConnectionStringProperties.AddConnectionStringProperties("PseudoColumns=Filter,QueryOptions,InlineColumns,InlineData,DirectUrl");
      // The COUNT table is created with type int, index 1 and required 1. MSProject_Tables then
      // reads its value from the row's count attribute.
      TableRegistry.AddTables(new MSProject_Tables("COUNT", "int", 1, 1));
    }
  }

  class MSProject_ConfigurationSettings : ConfigurationSettings {
    /// <summary>
    /// Each settings object owns a separate definitions instance, and both overrides delegate to
    /// it.
    /// </summary>
    private MSProject_PropertyDefinitions definitions = new MSProject_PropertyDefinitions();

    public override ListCollection<string> GetPropertyNames() {
      ListCollection<string> names = definitions.GetPropertyNames();
      return names;
    }

    public override string GetPropertyValue(string name, PropertyContext context) {
      string value = definitions.GetPropertyValue(name, context);
      return value;
    }
  }

  /// <summary>
  /// No members are added, so all behavior comes from PropertyDefinitions.
  /// </summary>
  class MSProject_PropertyDefinitions : PropertyDefinitions {
  }

  sealed class MSProject_ConnectionPropertiesFactory : ConfigurationSettingsFactory {
    /// <summary>
    /// Each call returns a new settings object, so instances share no state.
    /// </summary>
    public override ConfigurationSettings CreateSettings() {
      ConfigurationSettings settings = new MSProject_ConfigurationSettings();
      return settings;
    }
  }
}
