/*
 * Holds the provider's static registration. It maps operation names to their implementing types,
 * case-insensitively. It fixes the provider settings: date formats, pseudo and incremental
 * columns, cached and uncached tables, metadata provider types, and the required and sensitive
 * connection properties. It also builds the query handler chain for each pipeline mode. The static
 * constructor fills Operations and Settings before any member is first used. CustomOperations
 * stays null.
 */
using System;

using melmetro.jiraado.src.metadata;
using melmetro.jiraado.src.util;
using melmetro.odbcm.src.ie;
using melmetro.util.src;

namespace melmetro.jiraado.src.data
{
	internal class JIRAData
	{
		public static CaseInsensitiveMap<string, Type> Operations;
		public static CaseInsensitiveMap<string, Type> CustomOperations;
		public static ProviderSettings Settings;

		/// <summary>
		/// Each handler wraps the one built before it, and the last one built is returned as the
		/// outermost. Select queries get a join stage between projection and filter, plus a
		/// JIRAQueryHandler on top of logging. All other modes use base, projection, filter and
		/// logging only.
		/// </summary>
		public static QueryHandler CreateQueryHandler(ProviderContext context, PipelineMode mode)
		{
			QueryHandler handler;
			// The mode is compared by reference, so only the PipelineMode.Select instance itself
			// selects the longer chain.
			if (ReferenceEquals(mode, PipelineMode.Select))
			{
				QueryHandler baseHandler = new BaseQueryHandler(context, null);
				QueryHandler projectionHandler = new ProjectionQueryHandler(context, baseHandler);
				QueryHandler joinHandler = new JoinQueryHandler(context, projectionHandler);
				QueryHandler filterHandler = new FilterQueryHandler(context, joinHandler);
				QueryHandler loggingHandler = new LoggingQueryHandler(context, filterHandler);
				handler = new JIRAQueryHandler(context, loggingHandler);
			}
			else
			{
				QueryHandler baseHandler = new BaseQueryHandler(context, null);
				QueryHandler projectionHandler = new ProjectionQueryHandler(context, baseHandler);
				QueryHandler filterHandler = new FilterQueryHandler(context, projectionHandler);
				handler = new LoggingQueryHandler(context, filterHandler);
			}
			return handler;
		}

		static JIRAData()
		{
			Operations = new CaseInsensitiveMap<string, Type>();
			CustomOperations = null;
			Settings = new ProviderSettings();

			Settings.Set(ProviderSetting.CachedTables, "*");
			Settings.Set(ProviderSetting.SupportsStoredProcedures, true);
			Settings.Set(ProviderSetting.CaseSensitiveNames, false);
			Settings.Set(ProviderSetting.SupportsBatchUpdates, true);
			Settings.Set(ProviderSetting.HiddenProcedures, new string[] { "CreateSchema.RSB" });
			// These connection properties are listed as sensitive; User and URL are separately
			// marked required further down.
			Settings.Set(ProviderSetting.SensitiveProperties, "User,ApiToken,Password");
			Settings.Set(ProviderSetting.DateFormat, "yyyy-MM-dd");
			// Dates are written as yyyy-MM-dd, and input such as "05/Mar/24" is also accepted
			// through the dd/MMM/yy pattern.
			Settings.Set(ProviderSetting.InputDateFormats, new string[] { "dd/MMM/yy" });
			// Plain names apply to every table, and "Table=Column" entries apply to one table
			// only, such as Name on Attachments.
			Settings.Set(ProviderSetting.PseudoColumns, new string[]
			{
				"JQL",
				"Attachments",
				"Comment",
				"Category",
				"SprintName",
				"SprintId",
				"Filter",
				"FilePath",
				"ContentEncoded",
				"Attachments=Name",
				"Watchers=IssueID",
				"Projects=Recent"
			});
			// Each entry pairs a table with the column used to detect changed rows; most child
			// tables of issues use the parent issue's updated date.
			Settings.Set(ProviderSetting.IncrementalCheckColumns, new string[]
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
			// Incremental checking is turned off by default even though the check columns above
			// are defined.
			Settings.Set(ProviderSetting.IncrementalCheckEnabled, false);
			Settings.Set(ProviderSetting.UncachedTables, new string[] { "ProjectRoles", "Roles" });
			Settings.Set(ProviderSetting.SqlDialect, SqlDialects.Standard);
			Settings.Set(ProviderSetting.SchemaSource, SchemaSources.Jira);
			Settings.Set(ProviderSetting.MetadataProviderType, typeof(PseudoMetadataProvider));
			Settings.Set(ProviderSetting.SelectMetadataProviderType, typeof(JIRASelectMetadataProvider));
			Settings.Set(ProviderSetting.RequiredProperties, new string[] { "User", "URL" });
			Settings.Set(ProviderSetting.TypeConverter, TypeConverters.Json);
			Settings.Set(ProviderSetting.SupportsConnectionPooling, true);

			// Keys are matched case-insensitively, so any casing of these operation names resolves
			// to the same type.
			Operations.Put("MELMETRO.JIRAADOOPS.SELECT", typeof(JIRASelectOperation));
			Operations.Put("MELMETRO.JIRAADOOPS.INSERT", typeof(JIRAInsertOperation));
			Operations.Put("MELMETRO.JIRAADOOPS.UPDATE", typeof(JIRAUpdateOperation));
			Operations.Put("MELMETRO.JIRAADOOPS.DELETE", typeof(JIRADeleteOperation));
			Operations.Put("MELMETRO.JIRAADOOPS.LISTTABLES", typeof(JIRAListTablesOperation));
			Operations.Put("MELMETRO.JIRAADOOPS.LISTVIEWS", typeof(JIRAListViewsOperation));
			Operations.Put("MELMETRO.JIRAADOOPS.LISTCOLUMNS", typeof(JIRAListColumnsOperation));
			Operations.Put("MELMETRO.JIRAADOOPS.TESTCONNECTION", typeof(JIRATestConnectionOperation));
			Operations.Put("MELMETRO.JIRAADOOPS.EXECUTEOPERATION", typeof(JIRAExecuteOperation));
			Operations.Put("COREOPS.CREATESCHEMA", typeof(CreateSchemaOperation));
		}
	}
}
