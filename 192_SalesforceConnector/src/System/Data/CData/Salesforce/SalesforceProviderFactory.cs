/*
 * Exposes the ADO.NET factory for the Salesforce provider. A single shared Instance, built in the
 * static constructor, hands out a new connection, command, connection-string builder, parameter,
 * data adapter or command builder on each call, and refuses enumeration and permission requests
 * with NotSupportedException. GetInformation collects driver defaults into a dictionary whose
 * optional entries depend on the platform string. The IServiceProvider implementation loads a
 * separate provider-services assembly through reflection, and only when that one service type is
 * requested.
 */
using SalesforceConnector;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;
using System.Security;
using System.Security.Permissions;

namespace System.Data.CData.Salesforce
{
	public class SalesforceProviderFactory : ProviderFactoryBase, IServiceProvider
	{
		/// <summary>
		/// Resolved once in the static constructor with throwOnError false, so it is null when
		/// System.Data.Entity cannot be loaded, rather than failing type initialization.
		/// </summary>
		private static Type dbProviderServicesType;

		/// <summary>
		/// Assigned in the static constructor, which runs before any static member is first used,
		/// so it is non-null on first access.
		/// </summary>
		public static SalesforceProviderFactory Instance;

		public override DbConnection CreateConnection()
		{
			DbConnection result = new SalesforceConnection();
			return result;
		}

		public override DbCommand CreateCommand()
		{
			DbCommand result = new SalesforceCommand();
			return result;
		}

		public override DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			DbConnectionStringBuilder result = new ZenraRa.SalesforceConnectionStringBuilder();
			return result;
		}

		public override DbParameter CreateParameter()
		{
			DbParameter result = new SalesforceParameter();
			return result;
		}

		public override DbDataAdapter CreateDataAdapter()
		{
			DbDataAdapter result = new SalesforceDataAdapter();
			return result;
		}

		public override DbCommandBuilder CreateCommandBuilder()
		{
			DbCommandBuilder result = new SalesforceCommandBuilder();
			return result;
		}

		/// <summary>
		/// The base DbProviderFactory reports CanCreateDataSourceEnumerator as false unless it is
		/// overridden, which fits this method always throwing.
		/// </summary>
		public override DbDataSourceEnumerator CreateDataSourceEnumerator()
		{
			throw new NotSupportedException();
		}

		public override CodeAccessPermission CreatePermission(PermissionState state)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Dictionary.Add throws on a repeated key, so every key added here must be distinct,
		/// including the name produced by InfoKey.DataSyncKey.ToString().
		/// </summary>
		public static Dictionary<string, string> GetInformation(string platform)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("Product", DriverSettings.GetDefaultValue("Product"));
			dictionary.Add("Version", DriverSettings.GetDefaultValue("Version"));
			dictionary.Add("Datasource", DriverSettings.GetDefaultValue("Datasource"));
			dictionary.Add("NodeId", DriverSettings.GetDefaultValue("NodeId"));
			dictionary.Add("HelpURL", DriverSettings.GetDefaultValue("HelpURL"));
			dictionary.Add("SKU", DriverSettings.GetDefaultValue("SKU"));
			dictionary.Add("Location", DriverSettings.GetDefaultValue("Location"));
			dictionary.Add("Environment", DriverSettings.GetDefaultValue("Environment"));
			dictionary.Add("AppCfg", DriverSettings.GetDefaultValue("AppCfg"));
			dictionary.Add("MarketingCategory", DriverSettings.GetDefaultValue("MarketingCategory"));
			dictionary.Add("RealDB", DriverSettings.GetDefaultValue("RealDB"));
			// The three data-sync entries are added only when AM returns true for "sync" and the
			// platform. The first key is the name of InfoKey.DataSyncKey, and its value comes from
			// ProviderRegistry.DefaultSettings rather than DriverSettings.
			bool flag = DataUtils.AM("sync", platform);
			Dictionary<string, string> result;
			if (flag)
			{
				dictionary.Add(InfoKey.DataSyncKey.ToString(), ProviderRegistry.DefaultSettings.B(InfoKey.DataSyncKey));
				dictionary.Add("DataSyncVersion", DriverSettings.GetDefaultValue("DataSyncVersion"));
				dictionary.Add("DataSyncCategory", DriverSettings.GetDefaultValue("DataSyncCategory"));
			}
			// License is left out whenever AM is true for any of "cloudhub", "enterprisehub" or
			// "sync". So a sync platform gets the data-sync entries but no License, while a
			// platform matching none of the three gets License and no data-sync entries.
			flag = (DataUtils.AM("cloudhub", platform) || DataUtils.AM("enterprisehub", platform) || DataUtils.AM("sync", platform));
			if (!flag)
			{
				dictionary.Add("License", DriverSettings.GetDefaultValue("License"));
			}
			result = dictionary;
			return result;
		}

		object IServiceProvider.GetService(Type serviceType)
		{
			// The requested type is compared with the type resolved at startup; any other type
			// gets null.
			bool flag = serviceType == SalesforceProviderFactory.dbProviderServicesType;
			object result;
			if (flag)
			{
				// The provider-services assembly is loaded by full name only on demand. If it
				// cannot be found, Assembly.Load throws and the exception leaves GetService.
				Assembly assembly = Assembly.Load("System.Data.CData.Salesforce.Entities.EF6, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076");
				Type type = assembly.GetType("System.Data.CData.Salesforce.SalesforceProviderServices");
				flag = (type != null);
				if (flag)
				{
					// Instance is read as a public static field, so GetValue receives null. A
					// missing type or field falls through to return null.
					FieldInfo field = type.GetField("Instance");
					flag = (field != null);
					if (flag)
					{
						result = field.GetValue(null);
						return result;
					}
				}
			}
			result = null;
			return result;
		}

		static SalesforceProviderFactory()
		{
			SalesforceProviderFactory.Instance = new SalesforceProviderFactory();
			SalesforceProviderFactory.dbProviderServicesType = Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", false);
		}
	}
}
