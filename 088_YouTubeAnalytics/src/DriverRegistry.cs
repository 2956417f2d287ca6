/*
 * Static registry that its static constructor fills once. It gives ProviderRegistry.L a new
 * ProviderFactory and passes 'UseOAuth=*' to connectionSettings.Y. It then maps eight upper-case
 * operation keys to command types for select, insert, update, delete, execute, connection test,
 * HTTP close and schema creation. schemaFiles lists one script, 'CreateCustomSchema.RSB'. The
 * other static fields start as false or null.
 */
using System;

namespace YouTubeAnalytics
{
  #region DriverRegistry
  internal class DriverRegistry
  {
    #region Public Fields
    public static bool isInitialized = false;
    public static bool isLoaded = false;
    public static string[] extraFiles = null;
    public static string[] schemaFiles = new string[] { 
      "CreateCustomSchema.RSB"
    };
    public static TypeMap<string, System.Type> operationTypes = new TypeMap<string, System.Type>();
    public static TypeMap<string, System.Type> schemaTypes = null;
    public static ConnectionSettings connectionSettings = new ConnectionSettings();
    #endregion
    
    #region Constructors
    /// <summary>
    /// C# runs this once, before the first access to any static member. So the provider factory and
    /// all eight mappings exist before operationTypes is first read.
    /// </summary>
    static DriverRegistry() {
      ProviderRegistry.L(new ProviderFactory());
      connectionSettings.Y("UseOAuth=*");

      // The keys share a prefix and differ only in the last segment, which names the operation.
      operationTypes.p("MELMETRO.YOUTUBEANALYTICSADOOPS.SELECT", typeof(SelectOperation));
      operationTypes.p("MELMETRO.YOUTUBEANALYTICSADOOPS.INSERT", typeof(InsertOperation));
      operationTypes.p("MELMETRO.YOUTUBEANALYTICSADOOPS.UPDATE", typeof(UpdateOperation));
      operationTypes.p("MELMETRO.YOUTUBEANALYTICSADOOPS.DELETE", typeof(DeleteOperation));
      operationTypes.p("MELMETRO.YOUTUBEANALYTICSADOOPS.EXECUTEOPERATION", typeof(ExecuteOperation));
      operationTypes.p("MELMETRO.YOUTUBEANALYTICSADOOPS.TESTCONNECTION", typeof(ConnectionTestOperation));
      operationTypes.p("MELMETRO.YOUTUBEANALYTICSADOOPS.CLOSEHTTPCONNECTION", typeof(CloseConnectionOperation));
      operationTypes.p("MELMETRO.YOUTUBEANALYTICSADOOPS.CREATESCHEMA", typeof(CreateSchemaOperation));
    }
    #endregion
  }
  #endregion
}
