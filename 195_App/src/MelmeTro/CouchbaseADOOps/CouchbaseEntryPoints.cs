/*
 * Wires the Couchbase protocol into the framework. CreateGateway stacks gateways around
 * DefaultGateway. The static constructor runs once before the class is first used; it fills the
 * protocol configuration, registers schema helpers and maps action names to their implementing
 * types.
 */
using System;
using System.Collections.Generic;


namespace MelmeTro.CouchbaseADOOps
{
	internal class CouchbaseEntryPoints
	{
		public static Dictionary<String, Type> TRANSFORMATIONS;
		public static Dictionary<String, Type> ADDITIONAL_TRANSFORMATIONS;
		public static DRProtocolConfiguration configuration;

		/// <summary>
		/// Each gateway receives the one built before it. CouchbaseCloudConnection therefore sits
		/// directly above DefaultGateway, SQLHelperGateway is added only for SQL connections, and
		/// CouchbaseRichClient is the gateway returned.
		/// </summary>
		public static Gateway CreateGateway(DRConnection config, DRConnectionType connectionType) {
			//root
			Gateway ro = new DefaultGateway(config, null);

			//protocol dependent
			ro = new CouchbaseCloudConnection(config, ro);

			//other stuff
			ro = new DefaultHelperSchemaGateway(config, ro);
			if (connectionType == DRConnectionType.SQL)
			{
				ro = new SQLHelperGateway(config, ro);
			}
			ro = new DefaultHelperProcedureGateway(config, ro);

			ro = new CouchbaseRichClient(config, ro);

			return ro;
		}

		static CouchbaseEntryPoints()
		{
			TRANSFORMATIONS = new Dictionary<String, Type>();
			// ADDITIONAL_TRANSFORMATIONS stays null, so readers of it must handle a null map.
			ADDITIONAL_TRANSFORMATIONS = null;
			
			configuration = new DRProtocolConfiguration();
			configuration.Set(DRProtocolOption.Dialect, DRDialects.Couchbase);
			configuration.Set(DRProtocolOption.SupportsLimit, true);
			configuration.Set(DRProtocolOption.SupportsOffset, true);
			configuration.Set(DRProtocolOption.UnknownFunctionName, "UnregisteredFunction");
			configuration.Set(DRProtocolOption.SupportedAggregates, new String[]{ "AVG", "COUNT", "COUNT_DISTINCT", "DISTINCT", "MAX", "MIN", "SUM", "CAST" });
			configuration.Set(DRProtocolOption.SchemaScripts, new String[]{ "CreateSchema.RSB" });
			configuration.Set(DRProtocolOption.NullFunction, "IFNULL");
			configuration.Set(DRProtocolOption.SupportsGroupBy, true);
			configuration.Set(DRProtocolOption.SupportsOrderBy, true);
			configuration.Set(DRProtocolOption.SupportsAlias, true);
			// Expression translation, the synthetic columns and bulk operation support are
			// supplied by type: CouchbaseExpressionTransformer, CouchbaseDocumentMembers and
			// CouchbaseBulkOperationMembers.
			configuration.Set(DRProtocolOption.ExpressionTransformer, typeof(CouchbaseExpressionTransformer));
			configuration.Set(DRProtocolOption.SupportsJoins, true);
			configuration.Set(DRProtocolOption.IdentifierQuoteOpen, "`");
			configuration.Set(DRProtocolOption.IdentifierQuoteClose, "`");
			configuration.Set(DRProtocolOption.SupportsDistinct, true);
			configuration.Set(DRProtocolOption.ConnectionKeyProperties, new String[]{ "Server", "User" });
			configuration.Set(DRProtocolOption.SupportsSubqueries, true);
			configuration.Set(DRProtocolOption.SyntheticColumnsProvider, typeof(CouchbaseDocumentMembers));
			configuration.Set(DRProtocolOption.BulkOperationsProvider, typeof(CouchbaseBulkOperationMembers));
			
			// Schema helpers are registered before the action table is filled. SetupMemberMetadata
			// adds one helper per entry of CouchbasePaths.Definitions.
			DRSchemaRegistry.Register(new DRExtendedSchemaHelper("DOCUMENT", 16, 1, 1));
			SetupMemberMetadata();
			
			// Keys are upper-case, namespaced action names. Dictionary.Add throws on a repeated
			// key, so each name may appear only once, and a throw here makes the type initializer
			// fail.
			TRANSFORMATIONS.Add("MELMETRO.COUCHBASEADOOPS.TESTCONNECTION", typeof(CouchbaseAction_TestConnection));
			TRANSFORMATIONS.Add("MELMETRO.COUCHBASEADOOPS.EXECUTEREQUEST", typeof(CouchbaseAction_ExecuteRequest));
			TRANSFORMATIONS.Add("MELMETRO.COUCHBASEADOOPS.EXECUTETRANSACTION", typeof(CouchbaseAction_ExecuteTransaction));
			TRANSFORMATIONS.Add("MELMETRO.COUCHBASEADOOPS.LISTTABLES", typeof(CouchbaseGetBucketsAndViews));
			TRANSFORMATIONS.Add("MELMETRO.COUCHBASEADOOPS.LISTCOLUMNS", typeof(CouchbaseGetProperties));
			TRANSFORMATIONS.Add("MELMETRO.COUCHBASEADOOPS.CREATESCHEMA", typeof(CouchbaseAction_CreateSchema));
			TRANSFORMATIONS.Add("MELMETRO.COUCHBASEADOOPS.EXECUTEOPERATION", typeof(CouchbaseAction_ExecuteN1QL));
			TRANSFORMATIONS.Add("MELMETRO.COUCHBASEADOOPS.CREATETABLE", typeof(CouchbaseAction_CreateBucket));
			TRANSFORMATIONS.Add("MELMETRO.COUCHBASEADOOPS.DROPTABLE", typeof(CouchbaseAction_DropBucket));
		}

		/// <summary>
		/// Copies each path definition's name, number, child-table flag and array flag into a
		/// registered schema helper.
		/// </summary>
		private static void SetupMemberMetadata()
		{
			foreach (String pathName in CouchbasePaths.Definitions.getKeys())
			{
				PathData pp = CouchbasePaths.Definitions.get(pathName);
				DRSchemaRegistry.Register(new DRExtendedSchemaHelper(pp.name, pp.number, pp.isChildTable, pp.isArray));
			}
		}
	}
}
