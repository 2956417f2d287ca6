/*
 * Holds process-wide connector state. Its static constructor hands a new ProviderFactory to
 * ProviderRegistry.S, passes three fixed OAuth-related name=value strings to ConnectionSettings.x,
 * and pairs three operation names with SelectCommand, OAuthOperationDispatcher and
 * TestConnectionCommand in OperationTypes.
 */
using System;

namespace Records
{
  internal class ConnectorBootstrap
  {
    public static bool IsInitialized = false;
    public static bool IsEnabled = true;
    public static string[] ColumnFilter = null;
    public static string[] DefaultColumns = new string[0];
    public static KeyValueMap<string, System.Type> OperationTypes = new KeyValueMap<string, System.Type>();
    public static KeyValueMap<string, System.Type> CachedOperationTypes = null;
    /// <summary>
    /// ConnectionSettings is declared below this constructor, but all static field initializers run
    /// before this body, so it is already constructed when these lines use it.
    /// </summary>
    static ConnectorBootstrap()
    {
      ProviderRegistry.S(new ProviderFactory());
      ConnectionSettings.x("UseOAuth=*");
      ConnectionSettings.x("UseOAuthForSchemaQuery=true");
      ConnectionSettings.x("HasEmbeddedOAuthToken=True");

      OperationTypes.Q("MELMETRO.SMARTSHEETADOOPS.SELECT", typeof(SelectCommand));
      OperationTypes.Q("MELMETRO.ETRADEADOOPS.EXECUTEOPERATION", typeof(OAuthOperationDispatcher));
      OperationTypes.Q("MELMETRO.SMARTSHEETADOOPS.TESTCONNECTION", typeof(TestConnectionCommand));
    }
    public static ConfigSettings ConnectionSettings = new ConfigSettings();
  }
}
