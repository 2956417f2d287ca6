using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Reflection;
using System.Web;

using System.Windows.Forms;

#if ADO
using System.Data.Common;
#endif

using Microsoft.Win32;

using System.Net.NetworkInformation;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;


namespace QueryEngine
{
    internal sealed class ProviderInfo
    {
		public static string BuildNumber = "8570";

		public static string DataSourceName = "Amazon DynamoDB";
		public static string ProductCode = "DDRJA";

		public static string ProviderTypeName = "System.Data.CData.AmazonDynamoDB";
		public static string EditionName = "Fire Provider .NET 4.0";
		public static string VersionString = "23.0.8570.0";

		public static string ProductName = "CData ODBC Driver for Amazon DynamoDB 2023";
		public static string GetSupportedCommands()
        {
			lock (syncRoot)
			{
				return (supportedCommands = supportedCommands ?? "assignedid,like,jsonextract,xmlextract,select,insert,update,delete,bulkinsert,bulkupdate,bulkdelete,count,");
			}
		}

		private static string[] passwordKeys = { "FirewallPassword" , "OdaPassword" , "Password" , "ProxyPassword" , "PWD"  };

		private static string[] secretKeys = { "AccessKey" , "AWSAccessKey" , "AWSSecretKey" , "AWSSessionToken" , "AWSUserPoolClientAppSecret" , "MFAToken" , "OAuthEncryptKey" , "OEMKey" , "PLI" , "SecretKey"  };

		private static string[] ignoredKeys = { };

		private static string[] hiddenKeys = { };

		public static string[] GetSqlOperators() { if (sqlOperators == null) { List<string> operators = new List<string>(); operators.Add("="); operators.Add("!="); operators.Add(">"); operators.Add("<"); operators.Add(">="); operators.Add("<="); operators.Add("IS NULL"); operators.Add("IS NOT NULL"); operators.Add("CONTAINS"); operators.Add("NOT CONTAINS"); operators.Add("BETWEEN"); operators.Add("IN"); operators.Add("NOT IN"); operators.Add("LIKE"); operators.Add("NOT LIKE"); operators.Add("AND"); operators.Add("OR"); sqlOperators = operators.ToArray(); } return sqlOperators; }

private static string[] sqlOperators = null;
private static object syncRoot = new object();
private static string supportedCommands = null;

		public static ConnectorHandle GetConnector(string alias) { ConnectorHandle handle = ConnectorLookup.FindConnector(alias); return handle; }

		public static string[] GetSecretKeys() { return secretKeys; }

public static string[] GetPasswordKeys() { return passwordKeys; }

public static string[] GetAllSensitiveKeys() {
	string[] keys = new string[secretKeys.Length + passwordKeys.Length];
	Array.Copy(secretKeys, 0, keys, 0, secretKeys.Length); Array.Copy(passwordKeys, 0, keys, secretKeys.Length, passwordKeys.Length);
	return keys;
}

public static string[] GetIgnoredKeys() { return ignoredKeys; }

		private static string GetDefaultSchemaLocation() { return "%APPDATA%\\CData\\AmazonDynamoDB Data Provider\\Schema"; }

		public static string[] GetHiddenKeys() { return hiddenKeys; }

		public static bool IsEnabled = true;
		public static void EnableFipsCompliance() { new ProviderSettings().Y("UseFIPSCompliantAPI=true"); }

public static string GetProductSetting(string key) {
	if (StringUtil.Ay("Product", key)) { return ProductName; }
	if (StringUtil.Ay("Edition", key)) { return EditionName; }
	if (StringUtil.Ay("Version", key)) { return "23.0.8570.0"; }
	if (StringUtil.Ay("Datasource", key)) { return DataSourceName; }
	if (StringUtil.Ay("NodeId", key)) { return GAP.F(); }
	if (StringUtil.Ay("HelpURL", key)) { return "https://help.example/DDJ/fire/default.htm"; }
	if (StringUtil.Ay("SKU", key)) { return "DDJ"; }
	if (StringUtil.Ay("Lang", key)) { return "en"; }
	if (StringUtil.Ay("License", key)) { return ""; }
	if (StringUtil.Ay("Location", key)) { return Assembly.GetExecutingAssembly().Location; }
	if (StringUtil.Ay("Environment", key)) { return Environment.Version.ToString(); }
	if (StringUtil.Ay("DataSyncVersion", key)) { return "Standard"; }
	if (StringUtil.Ay("DataSyncCategory", key)) { return "Source"; }
	if (StringUtil.Ay("AppCfg", key)) { return ""; }
	if (StringUtil.Ay("DefaultLocation", key)) { return GetDefaultSchemaLocation(); }
	if (StringUtil.Ay("RealDB", key)) { return "false"; }
	if (StringUtil.Ay("MarketingCategory", key)) { return "database"; }
	if (StringUtil.Ay("WhiteLabel", key)) { return "false"; }
	if (StringUtil.Ay("SNO", key)) { return null; }
	return null;
}

public static SchemaDescriptor GetDefaultSettings() {
	SchemaDescriptor descriptor = null;
	return descriptor;
}
}

    internal class ConnectorLookup
	{
		public static readonly string[] ConnectorAliases = new string[] {"ado","cloudhub","apiserver","sync","arcesb","xls","rssis","bt"};
		private static readonly string[] connectorTypes = new string[] {"ado","datahubh","odatah","synch","connector","xls","rssis","bt"};


		public static ConnectorHandle FindConnector(string alias)
		{
			int i = -1;
			for (int j = 0; j < ConnectorLookup.ConnectorAliases.Length; j++)
			{
				if (ConnectorLookup.ConnectorAliases[j].Equals(alias, StringComparison.CurrentCultureIgnoreCase)) { i = j; break; }
			}
			if (i == -1) { return null; }
			Connector connector = ConnectorLookup.CreateConnector(connectorTypes[i]);
			if (connector == null) { return null; }
			return new ConnectorHandle(connector);
		}

		private static Connector CreateConnector(string type)
		{
			if ("ado".Equals(type, StringComparison.CurrentCultureIgnoreCase)) { return new ConnectionPropertyCatalog4(); }
			if ("datahubh".Equals(type, StringComparison.CurrentCultureIgnoreCase)) { return new ConnectionPropertyCatalog(); }
			if ("odatah".Equals(type, StringComparison.CurrentCultureIgnoreCase)) { return new ConnectionPropertyCatalog2(); }
			if ("synch".Equals(type, StringComparison.CurrentCultureIgnoreCase)) { return new ConnectionPropertyCatalog3(); }
			if ("connector".Equals(type, StringComparison.CurrentCultureIgnoreCase)) { return new ConnectionSettingsCatalog(); }
			if ("xls".Equals(type, StringComparison.CurrentCultureIgnoreCase)) { return new PropertyCatalog(); }
			if ("rssis".Equals(type, StringComparison.CurrentCultureIgnoreCase)) { return new ProviderSettingsCatalog(); }
			if ("bt".Equals(type, StringComparison.CurrentCultureIgnoreCase)) { return new ConnectionSettingsCatalog2(); }
			return null;
		}

	}
}
