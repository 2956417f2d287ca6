/*
 * Holds the connector's shared static configuration: the static constructor runs once before any
 * static member is used and fills ProviderSettings with option values and OperationTypes with a
 * map from upper-case operation names to handler types. It then hands a new ProviderFeatures to
 * QueryStatement. CreateHandlerChain builds a stack of record sources in which each one wraps the
 * one built before it. The connection mode decides whether a MappingSource layer is added, and
 * IsRestOnline decides whether a ResultSource goes on top.
 */
using System;

namespace SharePointConnector
{
	internal class ConnectorRegistry
	{
		public static StringMap<string, Type> ConnectorTypes;

		/// <summary>
		/// Filled entirely by the static constructor, first with the base values from
		/// RegisterProviderSettings and then with the connector-specific values that follow.
		/// </summary>
		public static OptionBag ProviderSettings;

		/// <summary>
		/// Keys fall under two prefixes: fourteen SHAREPOINTADOOPS names and ten
		/// SHAREPOINTRESTADOOPS names.
		/// </summary>
		public static StringMap<string, Type> OperationTypes;

		/// <summary>
		/// Each source takes the previously built one as its inner source, and the outermost is
		/// returned. For example, with mode n on a REST Online context the result is
		/// ResultSource(ValidatingSource(MappingSource(ExpandSource(RootSource)))).
		/// </summary>
		public static IRecordSource CreateHandlerChain(IDataContext context, ConnectionMode mode)
		{
			// Only ConnectionMode.n inserts the MappingSource between ExpandSource and
			// ValidatingSource. Every other mode skips it.
			bool useMapping = mode == ConnectionMode.n;
			IRecordSource result;
			IRecordSource validating;
			if (useMapping)
			{
				// RootSource is the innermost layer, so it receives null as its inner source.
				var root = new RootSource(context, null);
				var expand = new ExpandSource(context, root);
				var mapping = new MappingSource(context, expand);
				validating = new ValidatingSource(context, mapping);
			}
			else
			{
				var root = new RootSource(context, null);
				var expand = new ExpandSource(context, root);
				validating = new ValidatingSource(context, expand);
			}
			// The extra ResultSource layer is added only when IsRestOnline holds. Otherwise the
			// ValidatingSource is returned directly.
			bool odata = ConnectorRegistry.IsRestOnline(context);
			if (odata)
			{
				result = new ResultSource(context, validating);
			}
			else
			{
				result = validating;
			}
			return result;
		}

		/// <summary>
		/// Writes the base provider options into the given bag through L(flag, value). It also
		/// registers SUBSTRINGOF in the shared SchemaRegistry, so the effect reaches beyond the bag
		/// passed in.
		/// </summary>
		public static void RegisterProviderSettings(OptionBag settings)
		{
			settings.L(ExpandFlag.ProviderDefaults, DefaultValues.r);
			settings.L(ExpandFlag.UseMetadataCache, true);
			settings.L(ExpandFlag.DataSourceType, typeof(SharePointRestDataSource));
			settings.L(ExpandFlag.ModifiedColumns, new string[]
			{
				"Modified",
				"item_modified",
				"TimeLastModified",
				"LastItemModifiedDate"
			});
			// Insert and update ignore the same two attribute names.
			settings.L(ExpandFlag.IgnoredInsertAttributes, new string[]
			{
				"ReadOnly",
				"NotExists"
			});
			settings.L(ExpandFlag.IgnoredUpdateAttributes, new string[]
			{
				"ReadOnly",
				"NotExists"
			});
			settings.L(ExpandFlag.SupportsSubstringOf, true);
			// Registers the SUBSTRINGOF function definition that goes with the SupportsSubstringOf
			// option set just above.
			SchemaRegistry.B(new FunctionDefinition("SUBSTRINGOF", 3, 2, 2, false));
		}

		/// <summary>
		/// The order is fixed: the fields are created first, then the base options are applied,
		/// then the connector-specific options and operation handlers, and QueryStatement receives
		/// the features last. An exception here would leave the type unusable, because the runtime
		/// does not rerun a static constructor.
		/// </summary>
		static ConnectorRegistry()
		{
			ConnectorTypes = null;
			ProviderSettings = new OptionBag();
			OperationTypes = new StringMap<string, Type>();
			ConnectorRegistry.RegisterProviderSettings(ConnectorRegistry.ProviderSettings);
			ConnectorRegistry.ProviderSettings.L(ExpandFlag.DateTimeFormats, new string[]
			{
				"yyyyMMdd HH:mm:ss",
				"dd.MM.yyyy HH:mm",
				"dd/MM/yyyy HH:mm aa"
			});
			// Fourteen names that are treated as pseudo columns rather than list fields.
			ConnectorRegistry.ProviderSettings.L(ExpandFlag.PseudoColumns, new string[]
			{
				"Subfolder",
				"CAMLQuery",
				"QueryOptions",
				"ViewId",
				"UserName",
				"GroupName",
				"RoleName",
				"Group",
				"Role",
				"ObjectName",
				"ObjectType",
				"ItemID",
				"IgnoreFilter",
				"FullClientFilter"
			});
			// Sorting and grouping are both turned off on the client side.
			ConnectorRegistry.ProviderSettings.L(ExpandFlag.ClientSideSorting, false);
			ConnectorRegistry.ProviderSettings.L(ExpandFlag.ClientSideGrouping, false);
			ConnectorRegistry.ProviderSettings.L(ExpandFlag.FilterType, typeof(ListViewFilter));
			ConnectorRegistry.ProviderSettings.L(ExpandFlag.SupportedOperators, new string[]
			{
				"BEGINSWITH"
			});
			ConnectorRegistry.ProviderSettings.L(ExpandFlag.HiddenTables, new string[]
			{
				"Access Requests"
			});
			// URL, User and SharePointEdition are listed as required connection properties.
			ConnectorRegistry.ProviderSettings.L(ExpandFlag.RequiredProperties, new string[]
			{
				"URL",
				"User",
				"SharePointEdition"
			});
			ConnectorRegistry.ProviderSettings.L(ExpandFlag.UseDisplayNames, true);
			ConnectorRegistry.ProviderSettings.L(ExpandFlag.ExcludedScripts, new string[]
			{
				"CreateSchema.RSB"
			});
			ConnectorRegistry.ProviderSettings.L(ExpandFlag.QueryMode, QueryConstants.brf);
			ConnectorRegistry.ProviderSettings.L(ExpandFlag.QueryRewriterType, typeof(ListItemQueryRewriter));
			ConnectorRegistry.ProviderSettings.L(ExpandFlag.BulkOperationType, typeof(BulkOperationCatalog));
			// The first fourteen entries use the SHAREPOINTADOOPS prefix, and each maps an
			// operation name to the type that handles it.
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTADOOPS.EXECUTEOPERATION", typeof(SharePointRequestHandler));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTADOOPS.CREATESCHEMA", typeof(ListSchemaGenerator));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTADOOPS.GETVALIDTERMS", typeof(ValidTermsLookup));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTADOOPS.MOVEDOCUMENTORATTACHMENT", typeof(DocumentMover));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTADOOPS.EXECUTESELECT", typeof(ListQueryRouter));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTADOOPS.EXECUTEINSERT", typeof(InsertBulkOperation));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTADOOPS.EXECUTEUPDATE", typeof(ListItemUpdater));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTADOOPS.EXECUTEDELETE", typeof(DeleteBulkOperation));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTADOOPS.SYSCOLUMNS", typeof(ListColumnsCommand));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTADOOPS.SYSTABLES", typeof(ListTablesCommand));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTADOOPS.EXECUTEVIEWOP", typeof(ListViewOperation));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTADOOPS.UPLOADDOCUMENT", typeof(UploadDocumentCommand));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTADOOPS.DOWNLOADDOCUMENT", typeof(DocumentDownloader));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTADOOPS.LISTMEMBERS", typeof(RoleAssignmentReader));
			// The last ten entries use the SHAREPOINTRESTADOOPS prefix.
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTRESTADOOPS.EXECUTEOPERATION", typeof(OperationDispatcher));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTRESTADOOPS.TESTCONNECTION", typeof(ServerPingOperation));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTRESTADOOPS.LISTTABLES", typeof(ListTablesSchema));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTRESTADOOPS.LISTVIEWS", typeof(WebViewsSchema));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTRESTADOOPS.LISTCOLUMNS", typeof(ColumnMetadataReader));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTRESTADOOPS.EXECUTESEARCH", typeof(SharePointListQuery));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTRESTADOOPS.EXECUTEINSERT", typeof(InsertCommand));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTRESTADOOPS.EXECUTEUPDATE", typeof(BatchQueryBuilder));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTRESTADOOPS.EXECUTEDELETE", typeof(DocumentLibraryCommand));
			ConnectorRegistry.OperationTypes.S("MELMETRO.SHAREPOINTRESTADOOPS.GETADMINOAUTHAUTHORIZATIONURL", typeof(AdminAuthUrlProvider));
			QueryStatement.H(new ProviderFeatures());
		}

		/// <summary>
		/// True only when three checks pass: the schema property matches "REST" under Ko, the
		/// SharepointEdition value passed through PJ with a space and an empty string matches
		/// "SharepointOnline", and UsesFederatedSso reports false.
		/// </summary>
		private static bool IsRestOnline(IDataContext context)
		{
			bool salida = StringHelper.Ko("REST", context.wR("schema")) &&
				StringHelper.Ko(StringHelper.PJ(context.wR("SharepointEdition"), " ", ""), "SharepointOnline") && !SharePointConnectionBuilder.UsesFederatedSso(context);
			return salida;
		}
	}
}
