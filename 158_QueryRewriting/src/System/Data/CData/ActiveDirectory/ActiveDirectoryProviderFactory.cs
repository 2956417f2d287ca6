/*
 * Supplies the ActiveDirectory ADO.NET objects (connection, command, connection string builder,
 * parameter, data adapter and command builder) through one shared factory instance built in the
 * static constructor. GetInformation collects product properties from DriverConfig into a
 * dictionary, and the platform name decides which extra entries go in. Through IServiceProvider, a
 * request for the DbProviderServices type loads a separate assembly by reflection and returns that
 * assembly's static Instance field. Any other request gets null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using ZenraRa;

namespace System.Data.CData.ActiveDirectory{
  public class ActiveDirectoryProviderFactory : QueryRewriting.ProviderFactoryBase, IServiceProvider {
    public static ActiveDirectoryProviderFactory Instance;
    /// <summary>
    /// Runs once, before any static member is touched, so Instance is set before callers read it.
    /// </summary>
    static ActiveDirectoryProviderFactory() {
      Instance = new ActiveDirectoryProviderFactory();

    }

    /// <summary>
    /// throwOnError is false, so if this type can't be resolved the field stays null, and
    /// GetService then returns null for any non-null request.
    /// </summary>
    static Type dbProviderServicesType = Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", false);
    public override DbConnection CreateConnection() {
      DbConnection connection = new ActiveDirectoryConnection();
      return connection;
    }
    public override DbCommand CreateCommand() {
      DbCommand command = new ActiveDirectoryCommand();
      return command;
    }
    public override DbConnectionStringBuilder CreateConnectionStringBuilder() {
      DbConnectionStringBuilder csb = new ActiveDirectoryConnectionStringBuilder();
      return csb;
    }
    public override DbParameter CreateParameter() {
      DbParameter p = new ActiveDirectoryParameter();
      return p;
    }
    public override DbDataAdapter CreateDataAdapter() {
      DbDataAdapter a = new ActiveDirectoryDataAdapter();
      return a;
    }
    public override DbCommandBuilder CreateCommandBuilder() {
      DbCommandBuilder cb = new ActiveDirectoryCommandBuilder();
      return cb;
    }
    /// <summary>
    /// Data source enumeration and code access permissions are not offered, so these calls throw
    /// NotSupportedException.
    /// </summary>
    public override DbDataSourceEnumerator CreateDataSourceEnumerator() {
      throw new NotSupportedException();
    }
    public override CodeAccessPermission CreatePermission(PermissionState state) {
      throw new NotSupportedException();
    }
    /// <summary>
    /// Keys go in with Dictionary.Add, so each must be distinct or Add throws. Platform names are
    /// compared without regard to case. For example, "Sync" adds the sync option text and the two
    /// DataSync entries and leaves out License, while any platform not named in the two checks gets
    /// License but no sync entries.
    /// </summary>
    public static Dictionary<string,string> GetInformation(String platform) {
      Dictionary<string, string> info = new Dictionary<string, string>();
      info.Add("Product", QueryRewriting.DriverConfig.GetProductProperty("Product"));
      info.Add("Version", QueryRewriting.DriverConfig.GetProductProperty("Version"));
      info.Add("Datasource", QueryRewriting.DriverConfig.GetProductProperty("Datasource"));
      info.Add("NodeId", QueryRewriting.DriverConfig.GetProductProperty("NodeId"));
      info.Add("HelpURL", QueryRewriting.DriverConfig.GetProductProperty("HelpURL"));
      info.Add("SKU", QueryRewriting.DriverConfig.GetProductProperty("SKU"));
      info.Add("Location", QueryRewriting.DriverConfig.GetProductProperty("Location"));
      info.Add("Environment", QueryRewriting.DriverConfig.GetProductProperty("Environment"));
      info.Add("AppCfg", QueryRewriting.DriverConfig.GetProductProperty("AppCfg"));
      info.Add("MarketingCategory", QueryRewriting.DriverConfig.GetProductProperty("MarketingCategory"));
      info.Add("RealDB", QueryRewriting.DriverConfig.GetProductProperty("RealDB"));
      if(QueryRewriting.StringUtil.EqualsIgnoreCase("sync", platform)) {
        info.Add(QueryRewriting.ConnectionFlag.Sync_Connector.ToString(), QueryRewriting.LdapConnectionFactory.Options.GetOptionText(QueryRewriting.ConnectionFlag.Sync_Connector));
        info.Add("DataSyncVersion", QueryRewriting.DriverConfig.GetProductProperty("DataSyncVersion"));
        info.Add("DataSyncCategory", QueryRewriting.DriverConfig.GetProductProperty("DataSyncCategory"));
      }

      // The empty branch means License is added only when the platform is none of these three.
      if(QueryRewriting.StringUtil.EqualsIgnoreCase("cloudhub", platform) || QueryRewriting.StringUtil.EqualsIgnoreCase("enterprisehub", platform) || QueryRewriting.StringUtil.EqualsIgnoreCase("sync", platform)) {} else {
        info.Add("License", QueryRewriting.DriverConfig.GetProductProperty("License"));
      }
      return info;
    }
    /// <summary>
    /// This is an explicit interface implementation, so callers reach it only through an
    /// IServiceProvider reference.
    /// </summary>
    object IServiceProvider.GetService(Type serviceType) {
      if(serviceType == dbProviderServicesType) {
        // Nothing catches a failed load here, so Assembly.Load's exception goes straight to the
        // caller.
        Assembly assembly = Assembly.Load("System.Data.CData.ActiveDirectory.Entities.EF6, Version=26.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076");
        Type type = assembly.GetType("System.Data.CData.ActiveDirectory.ActiveDirectoryProviderServices");
        if(type != null) {
          // A missing type or field falls through to the null return. GetValue(null) reads the
          // field as a static member.
          FieldInfo info = type.GetField("Instance");
          if(info != null) {
            return info.GetValue(null);
          }
        }
      }
      return null;
    }
  }
}
