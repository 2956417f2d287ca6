/*
 * Exposes the Google BigQuery ADO.NET objects through a DbProviderFactory singleton. The static
 * constructor builds the shared Instance and looks up the DbProviderServices type without failing
 * when it is absent. Each Create method returns a new provider object, and enumerators and
 * permissions are not supported. GetInformation collects product details into a dictionary, with
 * some entries depending on the platform string. GetService loads the EF6 provider assembly on
 * demand, but only when asked for that DbProviderServices type.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.CData.GoogleBigQuery {

  public class GoogleBigQueryProviderFactory : BigQueryConnector.ProviderFactoryBase, IServiceProvider {

    /// <summary>
    /// Resolved with throwOnError false, so it stays null when System.Data.Entity cannot be loaded.
    /// </summary>
    private static Type dbProviderServicesType;

    /// <summary>
    /// Public static Instance is the field through which ADO.NET provider registration gets the
    /// factory.
    /// </summary>
    public static GoogleBigQueryProviderFactory Instance;

    static GoogleBigQueryProviderFactory() { 
      Instance = new GoogleBigQueryProviderFactory();
      dbProviderServicesType = Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", false);
    }

    public override DbConnection CreateConnection() {
      return new GoogleBigQueryConnection();
    }
    
    public override DbCommand CreateCommand() {
      return new GoogleBigQueryCommand();
    }
    
    public override DbConnectionStringBuilder CreateConnectionStringBuilder() {
      return new ZenraRa.GoogleBigQueryConnectionStringBuilder();
    }

    public override DbParameter CreateParameter() {
      return new GoogleBigQueryParameter();
    }

    public override DbDataAdapter CreateDataAdapter() {
      return new GoogleBigQueryDataAdapter();
    }

    public override DbCommandBuilder CreateCommandBuilder() {
      return new GoogleBigQueryCommandBuilder();
    }
		
    public override DbDataSourceEnumerator CreateDataSourceEnumerator() {
      // Throws rather than returning null, so callers must be ready for NotSupportedException.
      throw new NotSupportedException();
    }

    public override System.Security.CodeAccessPermission CreatePermission(System.Security.Permissions.PermissionState state) {
      throw new NotSupportedException();
    }

  	/// <summary>
  	/// Builds a new dictionary on every call from product info lookups. Dictionary.Add would throw
  	/// ArgumentException on a repeated key, and all the keys here are distinct.
  	/// </summary>
  	public static Dictionary<string, string> GetInformation(String platform) {
      Dictionary<string, string> props = new Dictionary<string, string>();
      props.Add("Product", BigQueryConnector.ProviderSettings2.GetProductInfo("Product"));
      props.Add("Version", BigQueryConnector.ProviderSettings2.GetProductInfo("Version"));
      props.Add("Datasource", BigQueryConnector.ProviderSettings2.GetProductInfo("Datasource"));
      props.Add("NodeId", BigQueryConnector.ProviderSettings2.GetProductInfo("NodeId"));
      props.Add("HelpURL", BigQueryConnector.ProviderSettings2.GetProductInfo("HelpURL"));
      props.Add("SKU", BigQueryConnector.ProviderSettings2.GetProductInfo("SKU"));
      props.Add("Location", BigQueryConnector.ProviderSettings2.GetProductInfo("Location"));
      props.Add("Environment", BigQueryConnector.ProviderSettings2.GetProductInfo("Environment"));
      props.Add("AppCfg", BigQueryConnector.ProviderSettings2.GetProductInfo("AppCfg"));
      props.Add("MarketingCategory", BigQueryConnector.ProviderSettings2.GetProductInfo("MarketingCategory"));
      props.Add("RealDB", BigQueryConnector.ProviderSettings2.GetProductInfo("RealDB"));

      // Only for a platform matched by StringUtils.BY against "sync" are the DataSync entries
      // added. The first key is the enum name text, DataSync.
      if (BigQueryConnector.StringUtils.BY("sync", platform)) {
        props.Add(BigQueryConnector.ConnectionFeature.DataSync.ToString(), BigQueryConnector.mnV.p.X(BigQueryConnector.ConnectionFeature.DataSync));
        props.Add("DataSyncVersion", BigQueryConnector.ProviderSettings2.GetProductInfo("DataSyncVersion"));
        props.Add("DataSyncCategory", BigQueryConnector.ProviderSettings2.GetProductInfo("DataSyncCategory"));
      }

      // License is left out for the cloudhub, enterprisehub and sync platforms and added for any
      // other value.
      if (!(BigQueryConnector.StringUtils.BY("cloudhub", platform) || BigQueryConnector.StringUtils.BY("enterprisehub", platform) || BigQueryConnector.StringUtils.BY("sync", platform))) {
        props.Add("License", BigQueryConnector.ProviderSettings2.GetProductInfo("License"));
      }

      return props;
    }

    Object IServiceProvider.GetService(Type serviceType) {
      // Only the DbProviderServices type triggers the load. Every other requested type falls
      // through to null.
      if(serviceType == dbProviderServicesType) {

// Assembly.Load is not caught here, so a missing EF6 assembly makes GetService throw instead of
// returning null.
System.Reflection.Assembly providerAssembly = System.Reflection.Assembly.Load("System.Data.CData.GoogleBigQuery.Entities.EF6, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076");
        Type providerType = providerAssembly.GetType("System.Data.CData.GoogleBigQuery.GoogleBigQueryProviderServices");
        if(providerType != null){ 
          System.Reflection.FieldInfo fieldInfo = providerType.GetField("Instance");
          // GetValue(null) reads the static Instance field. A missing type or field gives null.
          if(fieldInfo != null) return fieldInfo.GetValue(null);
        }
      }
      return null;
    }
  }
}
