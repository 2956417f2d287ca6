/*
 * Hands out the provider's connection, command, parameter, adapter, command builder and connection
 * string builder objects through the shared Instance. It also reports product information as
 * localized strings keyed by name. On request it serves an Entity Framework services object by
 * loading a companion assembly through reflection. Data source enumeration and code access
 * permissions are not supported.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using ZenraRa;
using ExcelCore.Internal;

namespace System.Data.CData.Excel
{
    public class ExcelProviderFactory : ProviderFactoryBase, IServiceProvider
    {
        /// <summary>
        /// Null when the System.Data.Entity assembly cannot be loaded, because the type is looked
        /// up without throwing.
        /// </summary>
        private static Type dbProviderServicesType;

        public static ExcelProviderFactory Instance;

        /// <summary>
        /// Runs once before the type is first used, so Instance is set before any caller reads it.
        /// </summary>
        static ExcelProviderFactory()
        {
            Instance = new ExcelProviderFactory();
            dbProviderServicesType = Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", throwOnError: false);
        }

        public override DbConnection CreateConnection()
        {
            DbConnection result = new ExcelConnection();
            return result;
        }

        public override DbCommand CreateCommand()
        {
            DbCommand result = new ExcelCommand();
            return result;
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            DbConnectionStringBuilder result = new ExcelConnectionStringBuilder();
            return result;
        }

        public override DbParameter CreateParameter()
        {
            DbParameter result = new ExcelParameter();
            return result;
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            DbDataAdapter result = new ExcelDataAdapter();
            return result;
        }

        public override DbCommandBuilder CreateCommandBuilder()
        {
            DbCommandBuilder result = new ExcelCommandBuilder();
            return result;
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
        /// Each key maps to Localizer.P of the same name. The three sync entries are added only
        /// when QN("sync", platform) is true. License is left out when QN is true for any of
        /// "cloudhub", "enterprisehub" or "sync".
        /// </summary>
        public static Dictionary<string, string> GetInformation(string platform)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("Product", Localizer.P("Product"));
            dictionary.Add("Version", Localizer.P("Version"));
            dictionary.Add("Datasource", Localizer.P("Datasource"));
            dictionary.Add("NodeId", Localizer.P("NodeId"));
            dictionary.Add("HelpURL", Localizer.P("HelpURL"));
            dictionary.Add("SKU", Localizer.P("SKU"));
            dictionary.Add("Location", Localizer.P("Location"));
            dictionary.Add("Environment", Localizer.P("Environment"));
            dictionary.Add("AppCfg", Localizer.P("AppCfg"));
            dictionary.Add("MarketingCategory", Localizer.P("MarketingCategory"));
            dictionary.Add("RealDB", Localizer.P("RealDB"));
            if (PlatformUtil.QN("sync", platform))
            {
                // The key is the enum name DataSyncEdition, and the value comes from
                // FeatureRegistry.H.V rather than Localizer.
                dictionary.Add(ProviderFeature.DataSyncEdition.ToString(), FeatureRegistry.H.V(ProviderFeature.DataSyncEdition));
                dictionary.Add("DataSyncVersion", Localizer.P("DataSyncVersion"));
                dictionary.Add("DataSyncCategory", Localizer.P("DataSyncCategory"));
            }
            if (!PlatformUtil.QN("cloudhub", platform) && !PlatformUtil.QN("enterprisehub", platform) && !PlatformUtil.QN("sync", platform))
            {
                dictionary.Add("License", Localizer.P("License"));
            }
            return dictionary;
        }

        /// <summary>
        /// Only a request for the DbProviderServices type gets an answer. The companion assembly is
        /// loaded, and the static Instance field of its ExcelProviderServices type is read with a
        /// null target. Any other type, a missing type or a missing field gives null.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == dbProviderServicesType)
            {
                Assembly assembly = Assembly.Load("System.Data.CData.Excel.Entities.EF6, Version=22.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076");
                Type type = assembly.GetType("System.Data.CData.Excel.ExcelProviderServices");
                if (type != null)
                {
                    FieldInfo field = type.GetField("Instance");
                    if (field != null)
                    {
                        return field.GetValue(null);
                    }
                }
            }
            return null;
        }
    }
}
