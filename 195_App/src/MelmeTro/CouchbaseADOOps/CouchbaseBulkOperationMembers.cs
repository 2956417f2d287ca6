/*
 * Reports which bulk operations a table supports: insert and upsert by default. It returns insert
 * and delete instead when NewChildJoinsMode is on and CouchbaseSchemaReader finds a key column for
 * the first table matching the catalog, schema and table arguments. Any failure while looking up
 * or reading that table falls back to the default pair. The returned arrays are the shared static
 * instances.
 */
using System;

namespace MelmeTro.CouchbaseADOOps
{
	internal sealed class CouchbaseBulkOperationMembers : IDRBulkOperationMember, IDRExtendedSchemaMember
	{
		private static string[] DEFAULT_OPERATIONS = { "BULK_INSERT", "BULK_UPSERT" };
		private static string[] CHILD_JOIN_OPERATIONS = { "BULK_INSERT", "BULK_DELETE" };

		private DRConnection config;
		public void Init(DRConnection config) {
			this.config = config;
		}

		public DRConnection getConfig() {
			DRConnection temp = this.config;
			return temp;
		}

		public String[] GetSupportedBulkOperations(String catalog, String schema, String table)
		{
			bool newChildJoins = StaticHelper.isTrue(config.GetConfig("NewChildJoinsMode"), false);
			if (!newChildJoins)
			{
				return DEFAULT_OPERATIONS;
			}

			bool useAnalytics = StaticHelper.stringEquals(config.GetConfig("CouchbaseService"), "Analytics");
			try
			{
				DRTable[] tables = config.getTables(catalog, schema, table);
				if (tables.Length == 0)
				{
					return DEFAULT_OPERATIONS;
				}

				CouchbaseSchemaReader reader = new CouchbaseSchemaReader(useAnalytics, config.getHTTPCredentials());
				reader.Read(tables[0]);
				if (StaticHelper.isNullOrEmpty(reader.GetKeyColumn(tables[0].getTableName())))
				{
					return DEFAULT_OPERATIONS;
				}

				return CHILD_JOIN_OPERATIONS;
			}
			catch (Exception)
			{
				return DEFAULT_OPERATIONS;
			}
		}
	}
}
