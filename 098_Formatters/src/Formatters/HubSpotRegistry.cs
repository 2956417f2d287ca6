/*
 * Holds static settings for the HubSpot connector: flags, a schema file list, connection settings
 * and a map from operation names to the classes that run them. The static constructor runs once,
 * before any member is first used. It registers a provider factory, fixes four connection
 * properties and fills OperationTypes, leaving ExcludedNames and FallbackTypes null.
 */
using System;

namespace Formatters
{
	internal class HubSpotRegistry
	{
        public static bool IsDebug;
        public static bool IsEnabled;
        public static string[] ExcludedNames;
        public static string[] SchemaFiles;
        public static KeyValueStore<string, Type> OperationTypes;
        public static KeyValueStore<string, Type> FallbackTypes;
        public static ConnectionSettings ConnectionProperties;

		static HubSpotRegistry()
		{
            IsDebug = false;
            IsEnabled = true;
            ExcludedNames = null;
            SchemaFiles = new string[] { "CreateInsightSchema.RSB" };
            OperationTypes = new KeyValueStore<string, Type>();
            FallbackTypes = null;
            ConnectionProperties = new ConnectionSettings();

            FactoryRegistry.Register(new ProviderFactory());

			// Explicitly set these properties
            ConnectionProperties.add("UseOAuth=*");
            ConnectionProperties.add("UseOAuthForSchemaQuery=true");
            ConnectionProperties.add("HasEmbeddedOAuthToken=True");
            ConnectionProperties.add("ReplicationTimeCheckColumn=TimeModified");

            // Each operation name maps to one type; INSERT, LISTCOLUMNS, LISTTABLES and
            // REFRESHOAUTHACCESSTOKEN resolve to HubSpotInsert, ListColumns, ListTables and
            // RefreshAccessToken.
            OperationTypes.put("MELMETRO.HUBSPOTADOOPS.SELECT", typeof(QueryExecutor));
            OperationTypes.put("MELMETRO.HUBSPOTADOOPS.INSERT", typeof(HubSpotInsert));
            OperationTypes.put("MELMETRO.HUBSPOTADOOPS.UPDATE", typeof(UpdateExecutor));
            OperationTypes.put("MELMETRO.HUBSPOTADOOPS.DELETE", typeof(HubSpotRequestOperation));
            OperationTypes.put("MELMETRO.HUBSPOTADOOPS.GETOAUTHACCESSTOKEN", typeof(HubSpotGetAccessTokenOperation));
            OperationTypes.put("MELMETRO.HUBSPOTADOOPS.GETOAUTHAUTHORIZATIONURL", typeof(HubSpotGetAuthorizationUrlOperation));
            OperationTypes.put("MELMETRO.HUBSPOTADOOPS.REFRESHOAUTHACCESSTOKEN", typeof(RefreshAccessToken));
            OperationTypes.put("MELMETRO.HUBSPOTADOOPS.TESTCONNECTION", typeof(ConnectionTester));
            OperationTypes.put("MELMETRO.HUBSPOTADOOPS.LISTCOLUMNS", typeof(ListColumns));
            OperationTypes.put("MELMETRO.HUBSPOTADOOPS.LISTTABLES", typeof(ListTables));
		}
	}
}
