/*
 * Holds static settings and a lookup of operation types. The static constructor runs once, before
 * the first use of the class. It passes a FacebookProvider to PluginLoader.x, adds two connection
 * requirements, and maps ten upper-case operation names to their implementing types. Callers can
 * then find an operation's type from its name through OperationTypes.
 */
using System;

namespace Configuration {
internal class OperationRegistry {
  
  /// <summary>
  /// Public static mutable flags are shared by every user of the class in the process.
  /// </summary>
  public static bool IsTestMode = false;

  public static bool IsEnabled = true;
  
  public static string[] ExcludedTargets = null;
  
  /// <summary>
  /// The two .RSB names share a base name with the CreateInsightSchema and CreateAppInsightSchema
  /// operations registered below.
  /// </summary>
  public static string[] SchemaFiles = { "CreateInsightSchema.RSB", "CreateAppInsightSchema.RSB" };
  
  public static KeyValueMap<string, System.Type> OperationTypes = new KeyValueMap<string, System.Type>();
  
  /// <summary>
  /// OperationCache starts as null, and nothing in this class assigns it.
  /// </summary>
  public static KeyValueMap<string, System.Type> OperationCache = null;
  
  public static ConfigOptions ConnectionSettings = new ConfigOptions();
  
  // Static code executed once on start.
  static OperationRegistry() {
    
    PluginLoader.x(new FacebookProvider());

    // Required connection properties.
    ConnectionSettings.g("UseOAuth=*");
    ConnectionSettings.g("HasEmbeddedOAuthToken=True");
    
    // Register operations.
    OperationTypes.I("MELMETRO.FACEBOOKADOOPS.SELECTOPERATION", typeof(SelectOperation));
    OperationTypes.I("MELMETRO.FACEBOOKADOOPS.RETRIEVEINSIGHTS", typeof(RetrieveInsightsOperation));
    OperationTypes.I("MELMETRO.FACEBOOKADOOPS.INSERTOPERATION", typeof(InsertOperation));
    OperationTypes.I("MELMETRO.FACEBOOKADOOPS.CREATEAPPINSIGHTSCHEMA", typeof(CreateAppInsightSchemaOperation));
    OperationTypes.I("MELMETRO.FACEBOOKADOOPS.CREATEINSIGHTSCHEMA", typeof(CreateInsightSchemaOperation));
    OperationTypes.I("MELMETRO.FACEBOOKADOOPS.GETACCESSTOKEN", typeof(GetAccessTokenOperation));
    OperationTypes.I("MELMETRO.FACEBOOKADOOPS.GETUSERAUTHORIZATIONURL", typeof(GetUserAuthorizationUrlOperation));
    OperationTypes.I("MELMETRO.FACEBOOKADOOPS.UPDATEOPERATION", typeof(UpdateOperation));
    OperationTypes.I("MELMETRO.FACEBOOKADOOPS.DELETEOPERATION", typeof(DeleteOperation));
    OperationTypes.I("MELMETRO.FACEBOOKADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));
  }
}

}
