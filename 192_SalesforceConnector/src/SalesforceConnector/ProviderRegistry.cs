/*
 * Holds the provider's static registration data: the default RequestOptions, the command types by
 * command name, the supported and date-part function names, and the query pipeline factory. The
 * static constructor configures DefaultSettings, registers the command types and adds the
 * Salesforce functions to FunctionRegistry, so these are in place before any static member is
 * used. BuildPipeline wires IdLimitAwareExecutor between validation and the outermost retry or
 * default stage.
 */
using System;

namespace SalesforceConnector {
    internal class ProviderRegistry {
        /// <summary>
        /// Keyed by fully qualified command name and filled in the static constructor.
        /// </summary>
        public static LookupMap<string, Type> CommandTypes = new LookupMap<string, Type>();
        public static LookupMap<string, Type> ExtensionTypes = null;
        public static RequestOptions DefaultSettings = new RequestOptions();
        /// <summary>
        /// Published as the SupportedFunctions setting. It includes COUNT_DISTINCT, the name
        /// CountDistinctNormalizer produces.
        /// </summary>
        public static string[] AggregateFunctionNames = new string[] {"CONVERTCURRENCY", "CALENDAR_MONTH", "CALENDAR_QUARTER", "CALENDAR_YEAR", "DAY_IN_MONTH", "DAY_IN_WEEK", "DAY_IN_YEAR", "DAY_ONLY", "FISCAL_MONTH", "FISCAL_QUARTER", "FISCAL_YEAR", "HOUR_IN_DAY", "WEEK_IN_MONTH", "WEEK_IN_YEAR", "SUM", "AVG", "MIN", "MINDATE", "MAX", "COUNT", "COUNT_DISTINCT", "TOLABEL", "DISTINCT"};
        public static string[] CalendarFunctionNames = new string[] {"CALENDAR_MONTH", "CALENDAR_QUARTER", "CALENDAR_YEAR", "DAY_IN_MONTH", "DAY_IN_WEEK", "DAY_IN_YEAR", "DAY_ONLY", "FISCAL_MONTH", "FISCAL_QUARTER", "FISCAL_YEAR", "HOUR_IN_DAY", "WEEK_IN_MONTH", "WEEK_IN_YEAR"};

        /// <summary>
        /// Builds the stages innermost first, each constructor taking the previously built stage.
        /// The order is NameResolver, CacheResolver, an optional SessionStage, ValidationStage,
        /// IdLimitAwareExecutor, and finally RetryStage or DefaultStage, which is returned.
        /// </summary>
        public static IPipelineStage BuildPipeline(ConnectionSettings settings, RuntimeMode mode) {
            IPipelineStage nameResolver = new NameResolver(settings, null);
            IPipelineStage cacheResolver = new CacheResolver(settings, nameResolver);
            IPipelineStage validation = null;
            // Only session mode adds a SessionStage, configured from PipelineOptions.cqx.DK() with
            // A(true).
            if (mode == RuntimeMode.Session) {
                PipelineOptions options = PipelineOptions.cqx.DK();
                options.A(true);
                IPipelineStage session = new SessionStage(settings, cacheResolver, options);
                validation = new ValidationStage(settings, session);
            } else {
                validation = new ValidationStage(settings, cacheResolver);
            }
            IPipelineStage executor = new IdLimitAwareExecutor(settings, validation);
            // When IsOktaMfaRequired holds, the executor is wrapped in a RetryStage with a
            // SessionAuthHandler instead of a DefaultStage.
            if (SoapRequestBase.IsOktaMfaRequired(settings)) {
                IPipelineStage retry = new RetryStage(settings, executor, new SessionAuthHandler());
                return retry;
            } else {
                IPipelineStage stage = new DefaultStage(settings, executor);
                return stage;
            }
        }

        /// <summary>
        /// Applies the provider's capability and metadata settings to the given options.
        /// DefaultSettings receives them in the static constructor.
        /// </summary>
        public static void ConfigureSettings(RequestOptions options) {
            options.B(InfoKey.SupportsBulkOperations, (object)true);
            // Bulk table results use BulkTableDefinition, whose columns depend on the connection's
            // usebulkapi option.
            options.B(InfoKey.BulkTableType, (object)typeof(BulkTableDefinition));
            options.B(InfoKey.VirtualTableProviderType, (object)typeof(PhantomTableProvider));
            options.B(InfoKey.PseudoColumns, (object)new string[] {"SOQL", "ExternalIdColumn", "SFRealtionshipType", "JobId", "RecordType", "ColumnDelimiter", "FilterScope", "UserRecordAccess.UserId"});
            options.B(InfoKey.WildcardColumnPattern, (object)"*");
            options.B(InfoKey.SupportsJoins, (object)true);
            options.B(InfoKey.CredentialProperties, (object)"User,Password");
            options.B(InfoKey.ExcludedScripts, (object)new string[] {"CreateSchema.RSB"});
            options.B(InfoKey.DateTimeFormats, (object)new string[] {"yyyy-MM-dd'T'HH:mm:ss.fffZ", "yyyy-MM-dd'T'HH:mm:ss.fffzzz"});
            options.B(InfoKey.SupportsAggregateQueries, (object)true);
            // Each entry pairs a property name with a metadata key in Name=key form.
            options.B(InfoKey.ColumnMetadataMappings, (object)new string[] {"DisplayName=label", "InternalName=internal", "SalesforceType=sf_type", "IsExternalId=externalId", "IsPolymorphic=isPolymorphic", "IsIdLookup=idLookup", "InlineHelpText=inlineHelpText", "IsUpdateable=isupdateable", "IsCreateable=iscreateable", "DefaultedOnCreate=defaultedOnCreate"});
            options.B(InfoKey.TableMetadataMappings, (object)new string[] {"DisplayName=label", "DisplayNamePlural=labelPlural", "InternalName=internal", "SupportGetDeleted=SupportGetDeleted", "IsQueryable=queryable", "IsReport=isReport"});
            options.B(InfoKey.IncrementalCheckColumns, (object)new string[] {"SystemModstamp", "LastModifiedDate", "CreatedDate", "LoginTime"});
            options.B(InfoKey.SupportsIncrementalCheck, (object)true);
            options.B(InfoKey.SupportsBulkTable, (object)true);
            options.B(InfoKey.SupportedFunctions, (object)AggregateFunctionNames);
            options.B(InfoKey.SupportsNormalization, (object)true);
            options.B(InfoKey.OptimizerOptions, (object)OptionParser.O("RightJoin,RemoveDistinctIfColumnUnique,UniqueAlias"));
            options.B(InfoKey.SupportsGroupBy, (object)true);
            // Each call creates one BulkApiDispatcher and stores it on these options.
            options.B(InfoKey.BulkCommandExecutor, (object)new BulkApiDispatcher());
            options.B(InfoKey.Catalog, (object)ServiceCatalog.s);
            options.B(InfoKey.CustomQueryHandlerType, (object)typeof(OrderItemsQueryHandler));
            options.B(InfoKey.ReservedTableNames, (object)new string[] {"User"});
            options.B(InfoKey.SupportsWildcardSelect, (object)true);
            options.B(InfoKey.IgnoredProperties, (object)new string[] {"ReadOnly"});
            options.B(InfoKey.RequiresPrimaryKey, (object)false);
            options.B(InfoKey.SupportsPassthrough, (object)true);
        }

        static ProviderRegistry() {
            // Static field initializers run before this body, so DefaultSettings and the name
            // arrays already exist here. ConfigurationType is set before the shared settings are
            // applied.
            DefaultSettings.B(InfoKey.ConfigurationType, (object)typeof(SoqlConfiguration));
            ConfigureSettings(DefaultSettings);
            // Command names map to the types that run them. UPLOADATTACHMENT and UPLOADDOCUMENT
            // share DocumentAttachmentUploader.
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.CREATETABLE", typeof(CreateTableCommand));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.ALTERTABLE", typeof(MetadataFieldDdl));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.DROPTABLE", typeof(DeleteTableOperation));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.EXECUTEOPERATION", typeof(SalesforceAuthOperation));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.CREATESCHEMA", typeof(CreateSchemaCommand));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.LISTCOLUMNS", typeof(OrderItemsRestReader));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.TESTCONNECTION", typeof(PassthroughQueryStep));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.SELECT", typeof(QueryStatementExecutor));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.ADD", typeof(RowUpsertOperation));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.UPDATE", typeof(UpdateRowOperation));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.GETDELETED", typeof(GetDeletedOperationSelector));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.DELETE", typeof(DeleteRowCommand));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.LISTTABLES", typeof(TablesReader));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.LISTVIEWS", typeof(ConceptualEntitiesReader));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.UPLOADATTACHMENT", typeof(DocumentAttachmentUploader));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.UPLOADDOCUMENT", typeof(DocumentAttachmentUploader));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.UPLOADCONTENTDOCUMENT", typeof(ContentVersionUploader));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.DOWNLOADCLASSICOBJECT", typeof(DocumentDownloadOperation));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.DOWNLOADCONTENTDOCUMENT", typeof(ContentDocumentDownloadOperation));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.GETFORMULAS", typeof(FormulaFieldsReader));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.QUERYBATCH", typeof(QueryBatchHandler));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.RETRIEVE", typeof(MetadataRetriever));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.DEPLOY", typeof(DeployOperation));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.DEPLOYDETAILS", typeof(DeployDetailsOperation));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.LISTINDEXES", typeof(IndexesReader));
            CommandTypes.aS("MELMETRO.SALESFORCEADOOPS.PICKLISTVALUES", typeof(PicklistFieldSync));
            // Registers the Salesforce-specific functions. CONVERTCURRENCY and TOLABEL differ only
            // in their second argument, and the date-part registrations below all share the same
            // numeric settings.
            FunctionRegistry.A(new FunctionDefinition("CONVERTCURRENCY", 7, 1, 1, false));
            FunctionRegistry.A(new FunctionDefinition("TOLABEL", 16, 1, 1, false));
            FunctionRegistry.A(new FunctionDefinition("CALENDAR_MONTH", 11, 1, 1, false));
            FunctionRegistry.A(new FunctionDefinition("CALENDAR_QUARTER", 11, 1, 1, false));
            FunctionRegistry.A(new FunctionDefinition("CALENDAR_YEAR", 11, 1, 1, false));
            FunctionRegistry.A(new FunctionDefinition("DAY_IN_MONTH", 11, 1, 1, false));
            FunctionRegistry.A(new FunctionDefinition("DAY_IN_WEEK", 11, 1, 1, false));
            FunctionRegistry.A(new FunctionDefinition("DAY_IN_YEAR", 11, 1, 1, false));
            FunctionRegistry.A(new FunctionDefinition("FISCAL_MONTH", 11, 1, 1, false));
            FunctionRegistry.A(new FunctionDefinition("FISCAL_QUARTER", 11, 1, 1, false));
            FunctionRegistry.A(new FunctionDefinition("FISCAL_YEAR", 11, 1, 1, false));
            FunctionRegistry.A(new FunctionDefinition("HOUR_IN_DAY", 11, 1, 1, false));
            FunctionRegistry.A(new FunctionDefinition("WEEK_IN_MONTH", 11, 1, 1, false));
            FunctionRegistry.A(new FunctionDefinition("WEEK_IN_YEAR", 11, 1, 1, false));
            // INTERNAL_JOBID and INTERNAL_BATCHID use numeric settings different from the
            // functions above and are not listed in AggregateFunctionNames.
            FunctionRegistry.A(new FunctionDefinition("INTERNAL_JOBID", 16, 0, 0, false));
            FunctionRegistry.A(new FunctionDefinition("INTERNAL_BATCHID", 16, 0, 0, false));
        }
    }
}
