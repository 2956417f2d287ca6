/*
 * Holds the connector's static configuration: a settings bag of capabilities, formats and special
 * columns, and a map from operation names to the types that handle them. The static constructor
 * fills both before first use. CreateDataChain builds the data access chain and can wrap it in a
 * metadata cache.
 */
namespace JiraConnector
{
	internal class OperationRegistry
	{
		public static RouteMap<string, System.Type> typeRegistry;

		public static RouteMap<string, System.Type> alternateTypeRegistry;

		public static PropertyBag settingsMap;

		public static DataAccessChain CreateDataChain(ConnectionInfo a, ClrTypeMapping b)
		{
			DataAccessChain chain = ConnectionChainFactory.CreateChain(a, b, new QueryRelationBuilder(a, null));
			// The wrapper is added only when __INCLUDE_IN_DATA_ACCESS_CHAIN parses as true;
			// otherwise the plain chain is returned.
			if (ConnectionStringParser.tn(a.MM("__INCLUDE_IN_DATA_ACCESS_CHAIN"), false))
			{
				return new CachedMetadataProvider(a, chain);
			}
			return chain;
		}

		static OperationRegistry()
		{
			OperationRegistry.typeRegistry = new RouteMap<string, System.Type>();

			// No alternate registry is set; only typeRegistry receives entries.
			OperationRegistry.alternateTypeRegistry = null;

			OperationRegistry.settingsMap = new PropertyBag();
			OperationRegistry.settingsMap.SetValue(ConfigKey.IncludedSchemas, "*");
			OperationRegistry.settingsMap.SetValue(ConfigKey.SupportsPaging, true);
			OperationRegistry.settingsMap.SetValue(ConfigKey.CaseSensitive, false);
			OperationRegistry.settingsMap.SetValue(ConfigKey.SchemaScripts, new string[]
			{
				"CreateSchema.RSB"
			});
			OperationRegistry.settingsMap.SetValue(ConfigKey.SupportsBatchOperations, true);
			// Given as one comma-separated string, unlike the array-valued settings.
			OperationRegistry.settingsMap.SetValue(ConfigKey.SensitiveProperties, "User,ApiToken,Password");
			OperationRegistry.settingsMap.SetValue(ConfigKey.DateFormat, "yyyy-MM-dd");
			OperationRegistry.settingsMap.SetValue(ConfigKey.AlternateDateFormats, new string[]
			{
				"dd/MMM/yy",
				"UNIXMILIS"
			});
			// Table.Column entries name columns used only as filters; JQL carries no table prefix.
			OperationRegistry.settingsMap.SetValue(ConfigKey.FilterOnlyColumns, new string[]
			{
				"JQL",
				"Issues.Attachments",
				"Issues.Comment",
				"Issues.Category",
				"Issues.SprintName",
				"Issues.SprintId",
				"Issues.Filter",
				"Dashboards.Filter",
				"Audit.Filter",
				"Attachments.FilePath",
				"Attachments.ContentEncoded",
				"Attachments.Name",
				"Projects.Recent",
				"MyPermissions.IssueKey",
				"Users.IssueKey",
				"Users.ProjectKey"
			});
			// Each entry is Table=Column and names the incremental column for that table; Issues
			// uses Updated, and every other table here uses IssueUpdatedDate.
			OperationRegistry.settingsMap.SetValue(ConfigKey.IncrementalColumns, new string[]
			{
				"Issues=Updated",
				"Worklogs=IssueUpdatedDate",
				"Comments=IssueUpdatedDate",
				"Attachments=IssueUpdatedDate",
				"IssueAffectedVersions=IssueUpdatedDate",
				"IssueChangelogs=IssueUpdatedDate",
				"IssueComponents=IssueUpdatedDate",
				"IssueFixVersions=IssueUpdatedDate",
				"IssueLinks=IssueUpdatedDate",
				"IssueSubtasks=IssueUpdatedDate",
				"IssueTransitions=IssueUpdatedDate"
			});
			OperationRegistry.settingsMap.SetValue(ConfigKey.SupportsIncrementalQueries, true);
			OperationRegistry.settingsMap.SetValue(ConfigKey.HiddenTables, new string[]
			{
				"ProjectRoles",
				"Roles"
			});
			OperationRegistry.settingsMap.SetValue(ConfigKey.ColumnSet, ColumnSet.bzh);
			OperationRegistry.settingsMap.SetValue(ConfigKey.Settings, SettingsSet.blv);
			OperationRegistry.settingsMap.SetValue(ConfigKey.RequiredColumnErrorProviderType, typeof(RequiredColumnErrorProvider));
			OperationRegistry.settingsMap.SetValue(ConfigKey.RequiredColumnsProviderType, typeof(RequiredColumnsProvider));
			OperationRegistry.settingsMap.SetValue(ConfigKey.SearchCriteriaProviderType, typeof(SearchCriteriaProvider));
			OperationRegistry.settingsMap.SetValue(ConfigKey.ListOperationType, typeof(ListOperation));
			OperationRegistry.settingsMap.SetValue(ConfigKey.ColumnKeyRegistryType, typeof(ColumnKeyRegistry));
			OperationRegistry.settingsMap.SetValue(ConfigKey.RequiredConnectionProperties, new string[]
			{
				"User",
				"URL"
			});
			OperationRegistry.settingsMap.SetValue(ConfigKey.ColumnMapping, ColumnMapping.p);
			OperationRegistry.settingsMap.SetValue(ConfigKey.SupportsItemUrls, true);
			// Each operation name resolves to its handler type, for example SELECT to
			// IssueSelectOperation and UPDATE to IssueUpdateOperation.
			OperationRegistry.typeRegistry.R("MELMETRO.JIRAADOOPS.SELECT", typeof(IssueSelectOperation));
			OperationRegistry.typeRegistry.R("MELMETRO.JIRAADOOPS.INSERT", typeof(BulkIssueUpdateRequest));
			OperationRegistry.typeRegistry.R("MELMETRO.JIRAADOOPS.UPDATE", typeof(IssueUpdateOperation));
			OperationRegistry.typeRegistry.R("MELMETRO.JIRAADOOPS.DELETE", typeof(ProjectRoleActorsRequest));
			OperationRegistry.typeRegistry.R("MELMETRO.JIRAADOOPS.GETDELETED", typeof(DeletedWorklogsRequest));
			OperationRegistry.typeRegistry.R("MELMETRO.JIRAADOOPS.LISTTABLES", typeof(JiraCoreTables));
			OperationRegistry.typeRegistry.R("MELMETRO.JIRAADOOPS.LISTVIEWS", typeof(JiraExtendedTables));
			OperationRegistry.typeRegistry.R("MELMETRO.JIRAADOOPS.LISTCOLUMNS", typeof(JiraResourceProvider));
			OperationRegistry.typeRegistry.R("MELMETRO.JIRAADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));
			OperationRegistry.typeRegistry.R("MELMETRO.JIRAADOOPS.EXECUTEOPERATION", typeof(OperationDispatcher));
			OperationRegistry.typeRegistry.R("MELMETRO.JIRAADOOPS.LISTPROCEDURES", typeof(ArchiveProcedureCatalog));
			OperationRegistry.typeRegistry.R("MELMETRO.JIRAADOOPS.LISTPROCEDUREPARAMETERS", typeof(ArchiveProcedureParameters));
			// This key lacks the prefix shared by the other entries.
			OperationRegistry.typeRegistry.R("COREOPS.CREATESCHEMA", typeof(SchemaOperation));
		}
	}
}
