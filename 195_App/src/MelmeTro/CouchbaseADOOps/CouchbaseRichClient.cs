/*
 * Outermost gateway layer, which shapes table listings by service. With CouchbaseService n1ql
 * every entry is reported as TABLE, otherwise as VIEW, and a type filter lacking that type yields
 * no tables. Listings are built by asking the inner layers for views and for tables separately and
 * merging the results.
 */
using System;
using System.Collections.Generic;

namespace MelmeTro.CouchbaseADOOps
{
	internal class CouchbaseRichClient : DotRosGateway
	{
		private static DRTable[] NO_TABLES               = new DRTable[0];
		private static string[]  TABLES                  = {"TABLE"};
		private static string[]  VIEWS                   = {"VIEW"};

		private bool       useN1QL;

		public CouchbaseRichClient(DRConnection config, Gateway transformer)
			:base(config, transformer)
		{
			String service = config.GetConfig("CouchbaseService");
			this.useN1QL = StaticHelper.stringEquals(service,"n1ql");

		}

		/// <summary>
		/// A null filter accepts every type, here and in isFeasibleBucket.
		/// </summary>
		private Boolean isFeasibleView(String[] filter)
		{
			if (filter == null)
				return true;

			foreach (String str in filter)
			{
				if (StaticHelper.stringEquals(str, "VIEW"))
					return true;
			}

			return false;
		}
		private Boolean isFeasibleBucket(String[] filter)
		{
			if (filter == null)
				return true;

			foreach (String str in filter)
			{
				if (StaticHelper.stringEquals(str, "TABLE"))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the table itself when the type already matches; otherwise returns a copy derived
		/// with the new type and all other metadata kept.
		/// </summary>
		private DRTable replaceType(DRTable table, String __type)
		{
			if (StaticHelper.stringEquals(table.getTableType(), __type))
				return table;

			DRTable newTable = DRTable.Derive(table, table.getCatalogName(), table.getSchemaName(), table.getTableName(), __type, table.getSchemaForeignKeys(), table.getTableForeignKeys(), table.getRemarks());

			return newTable;
		}

		/// <summary>
		/// Views are listed first, then tables. Duplicates are detected case-insensitively on table
		/// name and the first occurrence is kept, so a view named Beer hides a table named beer.
		/// </summary>
		private DRTable[] getTablesRemoveDupes(String db, String pattern, String tableNamePattern, String __type)
		{
			DRTable[] viewResults = base.GetTables(db, pattern, tableNamePattern, CouchbaseRichClient.VIEWS);
			DRTable[] bucketResults = base.GetTables(db, pattern, tableNamePattern, CouchbaseRichClient.TABLES);

			Dictionary<string, DRTable> dict = new Dictionary<string, DRTable>();
			Collection<DRTable> tables = new Collection<DRTable>();

			foreach (DRTable table in viewResults)
			{
				String key = table.getTableName().ToLower();

				if (dict.ContainsKey(key))
				{
					continue;
				}
				else
				{
					dict.Add(key, table);
					tables.Add(replaceType(table, __type));
				}
			}
			foreach (DRTable table in bucketResults)
			{
				String key = table.getTableName().ToLower();

				if (dict.ContainsKey(key))
				{
					continue;
				}
				else
				{
					dict.Add(key, table);
					tables.Add(replaceType(table, __type));
				}
			}

			DRTable[] result = tables.ToArray();
			return result;
		}

		public override DRTable[] GetTables(string dbName, string schemaPattern, string tableNamePattern, string[] tableTypeFilter)
		{
			// Only the type matching the service is checked, so with n1ql a filter of {VIEW}
			// returns nothing, even though views are part of the merged listing.
			if (this.useN1QL && !isFeasibleBucket(tableTypeFilter))
			{
				return CouchbaseRichClient.NO_TABLES;
			}
			if (!this.useN1QL && !isFeasibleView(tableTypeFilter))
			{
				return CouchbaseRichClient.NO_TABLES;
			}

			if (this.useN1QL)
			{
				return this.getTablesRemoveDupes(dbName, schemaPattern, tableNamePattern,"TABLE");
			}
			else
			{
				return this.getTablesRemoveDupes(dbName, schemaPattern, tableNamePattern, "VIEW");
			}
		}
	}
}
