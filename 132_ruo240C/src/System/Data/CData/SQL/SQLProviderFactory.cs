/*
 * Acts as the ADO.NET provider factory for the SQL classes. Each Create method returns a new
 * instance of the matching SQL type, while data source enumerators and code access permissions are
 * refused with NotSupportedException. The static constructor builds one shared instance and
 * exposes it through Instance. GetInformation gathers name and value pairs from U.x lookups that
 * vary by platform. GetService returns the Entity Framework provider services object from a
 * separately loaded assembly when asked for DbProviderServices, and null for any other type.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;
using System.Data.Common;
using System.Reflection;

namespace System.Data.CData.SQL
{
  public class SQLProviderFactory : ruo240C.vW, IServiceProvider
  {
    public override DbConnection CreateConnection()
    {
      DbConnection sQLConnection = new SQLConnection();
      return sQLConnection;
    }

    public override DbCommand CreateCommand()
    {
      DbCommand sQLCommand = new SQLCommand();
      return sQLCommand;
    }

    public override DbConnectionStringBuilder CreateConnectionStringBuilder()
    {
      DbConnectionStringBuilder sQLConnectionStringBuilder = new ZenraRa.SQLConnectionStringBuilder();
      return sQLConnectionStringBuilder;
    }

    public override DbParameter CreateParameter()
    {
      DbParameter sQLParameter = new SQLParameter();
      return sQLParameter;
    }

    public override DbDataAdapter CreateDataAdapter()
    {
      DbDataAdapter sQLDataAdapter = new SQLDataAdapter();
      return sQLDataAdapter;
    }

    public override DbCommandBuilder CreateCommandBuilder()
    {
      DbCommandBuilder sQLCommandBuilder = new SQLCommandBuilder();
      return sQLCommandBuilder;
    }

    public override DbDataSourceEnumerator CreateDataSourceEnumerator()
    {
      throw new NotSupportedException();
    }

    public override CodeAccessPermission CreatePermission(PermissionState state)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Each entry's value comes from U.x, called with the key itself; Dictionary.Add throws
    /// ArgumentException if the same key is added twice.
    /// </summary>
    public static Dictionary<string, string> GetInformation(string platform)
    {
      Dictionary<string, string> infos = new Dictionary<string, string>();

      infos.Add("Product", ruo240C.U.x("Product"));
      infos.Add("Version", ruo240C.U.x("Version"));
      infos.Add("Datasource", ruo240C.U.x("Datasource"));
      infos.Add("NodeId", ruo240C.U.x("NodeId"));
      infos.Add("HelpURL", ruo240C.U.x("HelpURL"));
      infos.Add("SKU", ruo240C.U.x("SKU"));
      infos.Add("Location", ruo240C.U.x("Location"));
      infos.Add("Environment", ruo240C.U.x("Environment"));
      infos.Add("AppCfg", ruo240C.U.x("AppCfg"));
      infos.Add("MarketingCategory", ruo240C.U.x("MarketingCategory"));
      infos.Add("RealDB", ruo240C.U.x("RealDB"));

      // When UK.Xd returns true for sync and the platform, three more entries are added; the first
      // is keyed by the ToString of GGJ value 92 and valued by KxH.b.t for that same value.
      if (ruo240C.UK.Xd("sync", platform))
      {
        infos.Add(((ruo240C.GGJ)92).ToString(), ruo240C.KxH.b.t((ruo240C.GGJ)92));
        infos.Add("DataSyncVersion", ruo240C.U.x("DataSyncVersion"));
        infos.Add("DataSyncCategory", ruo240C.U.x("DataSyncCategory"));
      }
      
      // Example: a platform for which UK.Xd is true on sync gets the three entries above but no
      // License, while a platform for which UK.Xd is false on all three names gets License.
      if (!(ruo240C.UK.Xd("cloudhub", platform) || ruo240C.UK.Xd("enterprisehub", platform) || ruo240C.UK.Xd("sync", platform)))
      {
        infos.Add("License", ruo240C.U.x("License"));
      }

      return infos;
    }

    public static SQLProviderFactory Instance;

    static SQLProviderFactory()
    {
      Instance = new SQLProviderFactory();
      // Passing false makes Type.GetType return null instead of throwing when the type can't be
      // resolved, and GetService then matches no non-null requested type.
      dbProviderServicesType = Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", false);
    }

    private static Type dbProviderServicesType;

    object IServiceProvider.GetService(Type serviceType)
    {
      object sqlProviderServices;

      if (serviceType == dbProviderServicesType)
      {
        // Assembly.Load throws if the assembly can't be found; that exception isn't caught here
        // and reaches the caller.
        Assembly sqlEFAssembly = Assembly.Load("System.Data.CData.SQL.Entities.EF6, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076");
        Type sqlProviderServicesType = sqlEFAssembly.GetType("System.Data.CData.SQL.SQLProviderServices");
        if (sqlProviderServicesType != null)
        {
          FieldInfo fieldInfo = sqlProviderServicesType.GetField("Instance");
          if (fieldInfo != null)
          {
            // GetValue with a null target reads Instance as a static field; a missing type or
            // field falls through to the null result below.
            sqlProviderServices = fieldInfo.GetValue(null);
            return sqlProviderServices;
          }
        }
      }
      sqlProviderServices = null;

      return sqlProviderServices;
    }
  }
}
