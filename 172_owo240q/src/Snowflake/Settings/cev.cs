/*
 * Provides the ADO.NET provider factory. Each Create method returns a new provider object.
 * CreateDataSourceEnumerator and CreatePermission throw NotSupportedException. GetInformation
 * assembles a dictionary of resource strings that depends on a platform name. GetService loads an
 * Entity Framework 6 services object only when asked for the DbProviderServices type. The static
 * constructor builds the shared Instance and resolves that type once, before any static member is
 * first used.
 */
using Snowflake.Settings;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.CData.Snowflake;
using System.Reflection;
using System.Security;
using System.Security.Permissions;

namespace Snowflake.Settings
{
    /// <summary>
    /// Factory to obtain instance of ADO.NET classes for Snowflake
    /// </summary>
    public abstract class ProviderFactoryBase : DbProviderFactory
    {
    }
}

namespace System.Data.CData.Snowflake
{
    public class SnowflakeProviderFactory : global::Snowflake.Settings.ProviderFactoryBase, IServiceProvider
    {
        /// <summary>
        /// This is null when System.Data.Entity cannot be resolved, because the lookup below passes
        /// false for throwOnError.
        /// </summary>
        static private Type dbProviderServicesType;

        /// <summary>
        /// A public, static and writable field. The static constructor assigns it before any static
        /// member is first used.
        /// </summary>
        public static SnowflakeProviderFactory Instance;

        static SnowflakeProviderFactory()
        {
            Instance = new SnowflakeProviderFactory();
            // Resolved once, by assembly-qualified name. A load failure yields null instead of an
            // exception, and GetService then compares against that null.
            dbProviderServicesType = Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", false);
        }

        public override DbConnection CreateConnection()
        {
            // Each Create call returns a fresh object, and the factory keeps no reference to it.
            DbConnection instance = new SnowflakeConnection();
            return instance;
        }

        public override DbCommand CreateCommand()
        {
            DbCommand instance = new SnowflakeCommand();
            return instance;
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            DbConnectionStringBuilder instance = new ZenraRa.SnowflakeConnectionStringBuilder();
            return instance;
        }

        public override DbParameter CreateParameter()
        {
            DbParameter instance = new SnowflakeParameter();
            return instance;
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            DbDataAdapter instance = new SnowflakeDataAdapter();
            return instance;
        }

        public override DbCommandBuilder CreateCommandBuilder()
        {
            DbCommandBuilder instance = new SnowflakeCommandBuilder();
            return instance;
        }

        /// <summary>
        /// Every call throws, so callers must not rely on this factory to list data sources.
        /// </summary>
        public override DbDataSourceEnumerator CreateDataSourceEnumerator()
        {
            // To Support this functionality the data source must 
            // support some form of data source enumeraion.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Like the enumerator, permission objects are refused with NotSupportedException on every
        /// call.
        /// </summary>
        public override CodeAccessPermission CreatePermission(PermissionState state)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This function returns provider specific version and release information as a Dictionary.
        /// </summary>
        public static Dictionary<string, string> GetInformation(string platform)
        {
            // Builds a new dictionary on each call with eleven fixed entries read from
            // ResourceStrings. Dictionary.Add throws ArgumentException on a duplicate key, so any
            // new name must differ from all of these and from the conditional names added below.
            Dictionary<string, string> Information = new Dictionary<string, string>();


            Information.Add("Product", global::Snowflake.Settings.ResourceStrings.GetString("Product"));
            Information.Add("Version", global::Snowflake.Settings.ResourceStrings.GetString("Version"));
            Information.Add("Datasource", global::Snowflake.Settings.ResourceStrings.GetString("Datasource"));
            Information.Add("NodeId", global::Snowflake.Settings.ResourceStrings.GetString("NodeId"));
            Information.Add("HelpURL", global::Snowflake.Settings.ResourceStrings.GetString("HelpURL"));
            Information.Add("SKU", global::Snowflake.Settings.ResourceStrings.GetString("SKU"));
            Information.Add("Location", global::Snowflake.Settings.ResourceStrings.GetString("Location"));
            Information.Add("Environment", global::Snowflake.Settings.ResourceStrings.GetString("Environment"));
            Information.Add("AppCfg", global::Snowflake.Settings.ResourceStrings.GetString("AppCfg"));
            Information.Add("MarketingCategory", global::Snowflake.Settings.ResourceStrings.GetString("MarketingCategory"));
            Information.Add("RealDB", global::Snowflake.Settings.ResourceStrings.GetString("RealDB"));
            // Worked case: platform "sync" adds the three DataSync entries and leaves out License.
            // "cloudhub" or "enterprisehub" adds neither. Any other value adds License only.
            // PropertyKeys.Matches decides what counts as a match.
            if (global::Snowflake.Settings.PropertyKeys.Matches("sync", platform))
            {
                // The key is the enum member's name from ToString, and the value is the
                // description EnumHelpers reports for it.
                Information.Add(global::Snowflake.Settings.InfoKey.DataSyncProduct.ToString(),
                    global::Snowflake.Settings.EnumHelpers.Instance.GetDescription(global::Snowflake.Settings.InfoKey.DataSyncProduct));
                Information.Add("DataSyncVersion", global::Snowflake.Settings.ResourceStrings.GetString("DataSyncVersion"));
                Information.Add("DataSyncCategory", global::Snowflake.Settings.ResourceStrings.GetString("DataSyncCategory"));
            }
            if (!(global::Snowflake.Settings.PropertyKeys.Matches("cloudhub", platform) || global::Snowflake.Settings.PropertyKeys.Matches("enterprisehub", platform) || global::Snowflake.Settings.PropertyKeys.Matches("sync", platform)))
            {
                Information.Add("License", global::Snowflake.Settings.ResourceStrings.GetString("License"));
            }
            return Information;
        }

        /// <summary>
        /// Reachable only through IServiceProvider, since it is an explicit implementation. For the
        /// DbProviderServices type it loads the EF6 assembly by full name and reads the static
        /// Instance field of SnowflakeProviderServices by reflection. A missing type or field gives
        /// null. Assembly.Load throws when the assembly cannot be found, and nothing here catches
        /// that. When dbProviderServicesType is null, a null serviceType also takes this branch.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == dbProviderServicesType)
            {
                Assembly assembly = Assembly.Load("System.Data.CData.Snowflake.Entities.EF6, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076");
                Type type = assembly.GetType("System.Data.CData.Snowflake.SnowflakeProviderServices");
                if (type != null)
                {
                    FieldInfo field = type.GetField("Instance");
                    if (field != null)
                    {
                        return field.GetValue(null);
                    }
                }
            }
            // Returning null for unknown types is the IServiceProvider convention for "no such
            // service".
            return null;
        }
    }
}
