/*
 * Holds static connector registration data: a table that maps command names to their handler
 * classes, provider capability settings, and a factory for the stage chain of each connector mode.
 * Static field initializers and then the static constructor run before any static member is first
 * used, so callers always see the settings and command table filled in. Two of the registered
 * handler types, RestPostOperation and RestDeleteOperation, are set up differently from the other
 * command classes registered here.
 */
namespace CacheProvider {
  using System;
  using System.Web;

  internal class ConnectorRegistry {
    public static LookupTable<String, Type> CommandTypes = new LookupTable<String, Type>();

    /// <summary>
    /// Filtered mode puts a FilterStage between ModeStage and WrappedStage. Every other mode gets
    /// the same chain without that stage.
    /// </summary>
    public static IPipeline BuildPipeline(ConnectorMode mode) {
      IPipeline pipeline;
      if (mode == ConnectorMode.Filtered)
        pipeline = new ModeStage(new FilterStage(new WrappedStage(new RootStage(null))));
      else
        pipeline = new ModeStage(new WrappedStage(new RootStage(null)));

      return pipeline;
    }

      public static LookupTable<string, Type> AliasTypes = null;
      public static ProviderSettings ProviderSettings = new ProviderSettings();

      static ConnectorRegistry()
      {
          ProviderSettings.I(SettingKey.QueryDialect, (object)SettingValues.l);
          ProviderSettings.I(SettingKey.DateFormats, (object)new[] { QueryOperationBase.DateFormat});
          ProviderSettings.I(SettingKey.SupportsTransactions, (object)false);
          ProviderSettings.I(SettingKey.SupportsPaging, (object)true);
          ProviderSettings.I(SettingKey.SupportsOrderBy, (object)true);

          CommandTypes.I("MELMETRO.ORACLESALESCLOUDADOOPS.SELECT", typeof(SelectCommand));
          CommandTypes.I("MELMETRO.ORACLESALESCLOUDADOOPS.INSERT", typeof(RestPostOperation));
          CommandTypes.I("MELMETRO.ORACLESALESCLOUDADOOPS.UPDATE", typeof(UpdateCommand));
          CommandTypes.I("MELMETRO.ORACLESALESCLOUDADOOPS.DELETE", typeof(RestDeleteOperation));
          CommandTypes.I("MELMETRO.ORACLESALESCLOUDADOOPS.TESTCONNECTION", typeof(TestConnectionCommand));
          CommandTypes.I("MELMETRO.ORACLESALESCLOUDADOOPS.LISTOBJECTS", typeof(ListObjectsCommand));
          CommandTypes.I("MELMETRO.ORACLESALESCLOUDADOOPS.LISTFIELDS", typeof(ListFieldsCommand));
      }
  }
}
