/*
 * Sets up the provider in one static pass. Field initializers run first; then the static
 * constructor stores a dialect type in DefaultSettings, fills DefaultSettings through
 * ConfigureDefaults, maps upper-case operation names to the types that handle them, and registers
 * fourteen functions with FunctionRegistry. ConfigureDefaults is public and also fills each
 * dialect's settings in SoqlDialectProvider, so an edit there changes both. BuildQueryPipeline
 * stands apart and chains query stages for a given connection.
 */
using SalesforceConnector;
using System;

namespace SalesforceConnector
{
    internal class SalesforceProviderSetup
    {
        /// <summary>
        /// Keyed by upper-case operation name and filled by the static constructor.
        /// </summary>
        public static ConnectorTypeMap<string, Type> ConnectorTypes = new ConnectorTypeMap<string, Type>();
        public static ConnectorTypeMap<string, Type> FallbackConnectorTypes = null;
        /// <summary>
        /// Each stage wraps the one passed to it, so the chain is built inside out from
        /// BaseQueryStage, and each stage receives the connection. Both branches build two
        /// candidate heads and return one of them: the SchemaValidationStage head when
        /// IsMfaRequired is true, otherwise the PaginationStage head.
        /// </summary>
        public static IQueryStage BuildQueryPipeline(IConnection connection, ExecutionMode mode)
        {
            if (mode == ExecutionMode.L)
            {
                IQueryStage baseStage = new BaseQueryStage(connection, null);
                IQueryStage shapingStage = new ResultShapingStage(connection, baseStage);
                // Only mode L puts FilterStage between result shaping and the data source, so its
                // chain runs pagination, data source, filter, shaping, then base.
                IQueryStage filterStage = new FilterStage(connection, shapingStage);
                IQueryStage dataSourceStage = new DataSourceStage(connection, filterStage);
                IQueryStage paginationStage = new PaginationStage(connection, dataSourceStage);
                // Wraps the data source stage directly, so the validation head leaves out
                // PaginationStage.
                IQueryStage validationStage = new SchemaValidationStage(connection, dataSourceStage, new CredentialSaverFactory());
                return (SalesforceSoapClient.IsMfaRequired(connection)) ? validationStage : paginationStage;
            }
            else
            {
                IQueryStage baseStage = new BaseQueryStage(connection, null);
                IQueryStage shapingStage = new ResultShapingStage(connection, baseStage);
                IQueryStage dataSourceStage = new DataSourceStage(connection, shapingStage);
                IQueryStage paginationStage = new PaginationStage(connection, dataSourceStage);
                IQueryStage validationStage = new SchemaValidationStage(connection, dataSourceStage, new CredentialSaverFactory());
                return (SalesforceSoapClient.IsMfaRequired(connection)) ? validationStage : paginationStage;
            }
        }

        /// <summary>
        /// Filled by the static constructor, which runs before the first access to any static
        /// member of this class.
        /// </summary>
        public static ProviderSettings2 DefaultSettings = new ProviderSettings2();
        /// <summary>
        /// All field initializers, including AggregateFunctionNames declared further down, have run
        /// before this body, so ConfigureDefaults can read that array here.
        /// </summary>
        static SalesforceProviderSetup()
        {
            // Set before ConfigureDefaults, which writes no value for this key, so the value
            // survives; the dialect settings built in SoqlDialectProvider lack this key.
            DefaultSettings.L((SettingKey)86, typeof(SoqlDialectProvider));
            SalesforceProviderSetup.ConfigureDefaults(DefaultSettings);
            // Each of the 28 entries maps a prefixed, upper-case operation name to a type rather
            // than to an instance.
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.CREATETABLE", typeof(CreateTableOperation));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.ALTERTABLE", typeof(CustomFieldDdlOperation));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.DROPTABLE", typeof(DeleteTableOperation));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.EXECUTEOPERATION", typeof(OperationDispatcher));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.CREATESCHEMA", typeof(SchemaCreator));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.LISTCOLUMNS", typeof(OrderItemsMetadataTable));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.TESTCONNECTION", typeof(SalesforceRequestHandler));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.SELECT", typeof(SoqlQueryCommand));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.ADD", typeof(RowWriteOperation));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.UPDATE", typeof(UpdateRowRequest));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.GETDELETED", typeof(DeletedRecordsQuery2));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.DELETE", typeof(DeleteRowOperation));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.LISTTABLES", typeof(TableMetadataReader));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.LISTVIEWS", typeof(RecordTypeViewReader));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.UPLOADATTACHMENT", typeof(AttachmentUploader));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.UPLOADDOCUMENT", typeof(DocumentUploader));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.UPLOADCONTENTDOCUMENT", typeof(ContentDocumentUploader));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.DOWNLOADATTACHMENT", typeof(DownloadAttachmentOperation));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.DOWNLOADDOCUMENT", typeof(DownloadDocumentOperation));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.DOWNLOADCONTENTDOCUMENT", typeof(DownloadContentDocumentOperation));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.GETFORMULAS", typeof(FormulaFieldsExporter));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.QUERYBATCH", typeof(QueryBatchExecutor));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.RETRIEVE", typeof(MetadataRetriever));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.DEPLOY", typeof(DeployOperation));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.DEPLOYDETAILS", typeof(DeployDetailsOperation));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.CREATEREPORTSCHEMA", typeof(ReportSchemaBuilder));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.LISTINDEXES", typeof(IndexMetadataReader));
            SalesforceProviderSetup.ConnectorTypes.hA("MELMETRO.SALESFORCEADOOPS.PICKLISTVALUES", typeof(PicklistValueReader));
            // These 14 registrations cover CONVERTCURRENCY, TOLABEL and every
            // CalendarFunctionNames entry except DAY_ONLY.
            FunctionRegistry.m(new FunctionDescriptor("CONVERTCURRENCY", 7, 1, 1, false));
            FunctionRegistry.m(new FunctionDescriptor("TOLABEL", 16, 1, 1, false));
            FunctionRegistry.m(new FunctionDescriptor("CALENDAR_MONTH", 11, 1, 1, false));
            FunctionRegistry.m(new FunctionDescriptor("CALENDAR_QUARTER", 11, 1, 1, false));
            FunctionRegistry.m(new FunctionDescriptor("CALENDAR_YEAR", 11, 1, 1, false));
            FunctionRegistry.m(new FunctionDescriptor("DAY_IN_MONTH", 11, 1, 1, false));
            FunctionRegistry.m(new FunctionDescriptor("DAY_IN_WEEK", 11, 1, 1, false));
            FunctionRegistry.m(new FunctionDescriptor("DAY_IN_YEAR", 11, 1, 1, false));
            FunctionRegistry.m(new FunctionDescriptor("FISCAL_MONTH", 11, 1, 1, false));
            FunctionRegistry.m(new FunctionDescriptor("FISCAL_QUARTER", 11, 1, 1, false));
            FunctionRegistry.m(new FunctionDescriptor("FISCAL_YEAR", 11, 1, 1, false));
            FunctionRegistry.m(new FunctionDescriptor("HOUR_IN_DAY", 11, 1, 1, false));
            FunctionRegistry.m(new FunctionDescriptor("WEEK_IN_MONTH", 11, 1, 1, false));
            FunctionRegistry.m(new FunctionDescriptor("WEEK_IN_YEAR", 11, 1, 1, false));
        }

        /// <summary>
        /// ConfigureDefaults stores this array under key 116; the same array object is shared by
        /// every settings instance it fills.
        /// </summary>
        public static string[] AggregateFunctionNames = new string[]
        {
            "CONVERTCURRENCY",
            "CALENDAR_MONTH",
            "CALENDAR_QUARTER",
            "CALENDAR_YEAR",
            "DAY_IN_MONTH",
            "DAY_IN_WEEK",
            "DAY_IN_YEAR",
            "DAY_ONLY",
            "FISCAL_MONTH",
            "FISCAL_QUARTER",
            "FISCAL_YEAR",
            "HOUR_IN_DAY",
            "WEEK_IN_MONTH",
            "WEEK_IN_YEAR",
            "SUM",
            "AVG",
            "MIN",
            "MINDATE",
            "MAX",
            "COUNT",
            "COUNT_DISTINCT",
            "TOLABEL",
            "DISTINCT"
        };

        /// <summary>
        /// Every entry here also appears in AggregateFunctionNames.
        /// </summary>
        public static string[] CalendarFunctionNames = new string[]
        {
            "CALENDAR_MONTH",
            "CALENDAR_QUARTER",
            "CALENDAR_YEAR",
            "DAY_IN_MONTH",
            "DAY_IN_WEEK",
            "DAY_IN_YEAR",
            "DAY_ONLY",
            "FISCAL_MONTH",
            "FISCAL_QUARTER",
            "FISCAL_YEAR",
            "HOUR_IN_DAY",
            "WEEK_IN_MONTH",
            "WEEK_IN_YEAR"
        };

        /// <summary>
        /// Writes a fixed set of keys into the given settings, with each number cast to SettingKey
        /// as it stands. The local aliases below refer to the same settings object, and value
        /// points to a fresh array before each call, so arrays stored earlier are not altered.
        /// </summary>
        public static void ConfigureDefaults(ProviderSettings2 settings)
        {
            settings.L((SettingKey)123, (object)true);
            // Stores the JobColumnSchema and PhantomTableProvider types, not instances.
            settings.L((SettingKey)52, (object)typeof(JobColumnSchema));
            settings.L((SettingKey)89, (object)typeof(PhantomTableProvider));
            settings.L((SettingKey)63, (object)true);
            ProviderSettings2 pseudoColumnSettings = settings;
            SettingKey pseudoColumnKey = (SettingKey)87;
            object value = new string[]
            {
                "SOQL",
                "ExternalIdColumn",
                "SFRealtionshipType",
                "JobId",
                "RecordType",
                "ColumnDelimiter",
                "FilterScope"
            };
            pseudoColumnSettings.L(pseudoColumnKey, value);
            settings.L((SettingKey)161, (object)"*");
            settings.L((SettingKey)58, (object)true);
            // A single comma-separated string, unlike the name arrays stored under other keys.
            settings.L((SettingKey)169, (object)"User,Password");
            ProviderSettings2 scriptSettings = settings;
            SettingKey scriptKey = (SettingKey)41;
            value = new string[]
            {
                "CreateReportSchema.RSB",
                "CreateSchema.RSB"
            };
            scriptSettings.L(scriptKey, value);
            ProviderSettings2 dateFormatSettings = settings;
            SettingKey dateFormatKey = (SettingKey)84;
            value = new string[]
            {
                "yyyy-MM-dd'T'HH:mm:ss.fffZ",
                "yyyy-MM-dd'T'HH:mm:ss.fffzzz"
            };
            dateFormatSettings.L(dateFormatKey, value);
            settings.L((SettingKey)132, (object)true);
            ProviderSettings2 columnAttributeSettings = settings;
            SettingKey columnAttributeKey = (SettingKey)30;
            // Entries take the form left=right; for example, DisplayName is paired with label.
            value = new string[]
            {
                "DisplayName=label",
                "InternalName=internal",
                "SalesforceType=sf_type",
                "IsExternalId=externalId",
                "IsPolymorphic=isPolymorphic",
                "IsIdLookup=idLookup"
            };
            columnAttributeSettings.L(columnAttributeKey, value);
            ProviderSettings2 tableAttributeSettings = settings;
            SettingKey tableAttributeKey = (SettingKey)32;
            value = new string[]
            {
                "DisplayName=label",
                "DisplayNamePlural=labelPlural",
                "InternalName=internal",
                "SupportGetDeleted=SupportGetDeleted",
                "IsQueryable=queryable"
            };
            tableAttributeSettings.L(tableAttributeKey, value);
            ProviderSettings2 timestampSettings = settings;
            SettingKey timestampKey = (SettingKey)105;
            // The same four names also appear in PhantomTableProvider.SystemColumnNames.
            value = new string[]
            {
                "SystemModstamp",
                "LastModifiedDate",
                "CreatedDate",
                "LoginTime"
            };
            timestampSettings.L(timestampKey, value);
            settings.L((SettingKey)104, (object)true);
            settings.L((SettingKey)51, (object)true);
            settings.L((SettingKey)116, (object)SalesforceProviderSetup.AggregateFunctionNames);
            settings.L((SettingKey)1, (object)true);
            settings.L((SettingKey)71, (object)CommaListParser.y("RightJoin,RemoveDistinctIfColumnUnique,UniqueAlias"));
            settings.L((SettingKey)131, (object)true);
            // Each call creates its own BulkApiConnectionHandler, so DefaultSettings and every
            // dialect settings object hold separate handlers, and each handler keeps its own Bulk
            // API v1 flag across requests.
            settings.L((SettingKey)90, (object)new BulkApiConnectionHandler());
            settings.L((SettingKey)127, (object)ProviderDefaults.eax);
            settings.L((SettingKey)92, (object)typeof(ReportQueryValidator));
            ProviderSettings2 userSettings = settings;
            SettingKey userKey = (SettingKey)65;
            // A one-element array, unlike the comma-separated string stored under key 169.
            value = new string[]
            {
                "User"
            };
            userSettings.L(userKey, value);
            settings.L((SettingKey)159, (object)true);
            settings.L((SettingKey)167, (object)true);
            settings.L((SettingKey)164, (object)false);
            settings.L((SettingKey)162, (object)true);
        }
    }
}
