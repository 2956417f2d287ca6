/*
 * Exposes the driver to ADO.NET as a DbProviderFactory. The static constructor builds one shared
 * Instance, each Create method returns a new NetSuite object of the matching ADO.NET type, and two
 * Create methods refuse with NotSupportedException. GetInformation builds a name/value dictionary
 * of driver metadata whose contents depend on the platform string. Through IServiceProvider, a
 * request for the DbProviderServices type is answered by loading a separate entities assembly and
 * returning its provider-services Instance field.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Security.Permissions;
using System.Reflection;


namespace System.Data.CData.NetSuite {
  public class NetSuiteProviderFactory : NetSuiteConnector.ProviderFactoryBase, IServiceProvider {
    private static Type dbProviderServicesType = null;
    public static NetSuiteProviderFactory Instance;
    static NetSuiteProviderFactory() {
      Instance = new NetSuiteProviderFactory();
      // Type.GetType with only a name returns null when the assembly cannot be resolved, so this
      // field stays null wherever System.Data.Entity is unavailable, and GetService then matches
      // no non-null serviceType.
      dbProviderServicesType = Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
    }

    override public DbConnection CreateConnection() {
      DbConnection c = new NetSuiteConnection();
      return c;
    }

    override public DbCommand CreateCommand() {
      DbCommand c = new NetSuiteCommand();
      return c;
    }

    override public DbConnectionStringBuilder CreateConnectionStringBuilder() {
      DbConnectionStringBuilder c = new ZenraRa.NetSuiteConnectionStringBuilder();
      return c;
    }

    override public DbParameter CreateParameter() {
      DbParameter c = new NetSuiteParameter();
      return c;
    }

    override public DbDataAdapter CreateDataAdapter() {
      DbDataAdapter c = new NetSuiteDataAdapter();
      return c;
    }

    override public DbCommandBuilder CreateCommandBuilder() {
      DbCommandBuilder c = new NetSuiteCommandBuilder();
      return c;
    }

    /// <summary>
    /// Callers that ask for an enumerator or a permission get NotSupportedException, not null.
    /// </summary>
    override public DbDataSourceEnumerator CreateDataSourceEnumerator() {
      throw new NotSupportedException();
    }

    override public System.Security.CodeAccessPermission CreatePermission(PermissionState state) {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Eleven fixed entries are always added. Dictionary.Add throws on a repeated key, so the
    /// feature key added below must differ from them. Example: a platform matching none of the
    /// three checks gets twelve entries (with License), while one matching "sync" gets fourteen
    /// (without License).
    /// </summary>
    public static Dictionary<string, string> GetInformation(string platform) {
      Dictionary<string, string> information = new Dictionary<string, string>();
      information.Add("Product", NetSuiteConnector.DriverMetadata.GetInfoValue("Product"));
      information.Add("Version", NetSuiteConnector.DriverMetadata.GetInfoValue("Version"));
      information.Add("Datasource", NetSuiteConnector.DriverMetadata.GetInfoValue("Datasource"));
      information.Add("NodeId", NetSuiteConnector.DriverMetadata.GetInfoValue("NodeId"));
      information.Add("HelpURL", NetSuiteConnector.DriverMetadata.GetInfoValue("HelpURL"));
      information.Add("SKU", NetSuiteConnector.DriverMetadata.GetInfoValue("SKU"));
      information.Add("Location", NetSuiteConnector.DriverMetadata.GetInfoValue("Location"));
      information.Add("Environment", NetSuiteConnector.DriverMetadata.GetInfoValue("Environment"));
      information.Add("AppCfg", NetSuiteConnector.DriverMetadata.GetInfoValue("AppCfg"));
      information.Add("MarketingCategory", NetSuiteConnector.DriverMetadata.GetInfoValue("MarketingCategory"));
      information.Add("RealDB", NetSuiteConnector.DriverMetadata.GetInfoValue("RealDB"));
      if (NetSuiteConnector.StringUtil.yW("sync", platform)) {
        information.Add(NetSuiteConnector.ConnectionFeature.PID.ToString(), NetSuiteConnector.ProviderBootstrap.Properties.r(NetSuiteConnector.ConnectionFeature.PID));
        information.Add("DataSyncVersion", NetSuiteConnector.DriverMetadata.GetInfoValue("DataSyncVersion"));
        information.Add("DataSyncCategory", NetSuiteConnector.DriverMetadata.GetInfoValue("DataSyncCategory"));
      }
      // License is left out when any of the three platform checks succeeds.
      if (!NetSuiteConnector.StringUtil.yW("cloudhub", platform) && !NetSuiteConnector.StringUtil.yW("enterprisehub", platform) && !NetSuiteConnector.StringUtil.yW("sync", platform)) {
        information.Add("License", NetSuiteConnector.DriverMetadata.GetInfoValue("License"));
      }
      return information;
    }

    object IServiceProvider.GetService(Type serviceType) {
      if (serviceType == dbProviderServicesType) {
        // Assembly.Load throws if the entities assembly cannot be found, and GetService does not
        // catch that exception; a missing type or Instance field makes it return null instead.
        Assembly assembly = Assembly.Load("System.Data.CData.NetSuite.Entities.EF6, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076");
        // This local hides the static field of the same name, so from here on the name refers to
        // the type found in the loaded assembly.
        Type dbProviderServicesType = assembly.GetType("System.Data.CData.NetSuite.NetSuiteProviderServices");
        if (dbProviderServicesType != null) {
          FieldInfo providerInstance = dbProviderServicesType.GetField("Instance");
          if (providerInstance != null) {
            // GetValue(null) reads a static field, so Instance must be static on that type.
            return providerInstance.GetValue(null);
          }
        }
      }
      return null;
    }
  }
}
