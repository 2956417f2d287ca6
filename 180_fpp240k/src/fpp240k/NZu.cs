/*
 * Builds a catalog query that returns one row per index key column of ordinary tables, and turns
 * the rows into eNs entries. The query can be narrowed to an exact schema name, table name or
 * both. The constructor passes the built SQL and the connection to the base NZf, and J then walks
 * the result rows in catalog, schema, table and index order.
 */
using System;

namespace fpp240k {
	internal sealed class NZu : NZf {
		/// <summary>
		/// Doubles each single quote so that a name can sit inside a SQL literal; for example,
		/// O'Brien becomes O''Brien.
		/// </summary>
		static private String Quote(String value) {
			return value.Replace("'", "''");
		}

		static private String BuildQuery(NBq connection, String schemaPattern, String tablePattern) {
			// key_pos is 1-based. descflag is D when the low bit of indoption at that key position
			// is set, and A otherwise.
			NpD query = new NpD("SELECT\ncurrent_database() AS catalog,\nn.nspname AS schema,\nc.relname AS tablename,\nix.iname AS indexname,\na.attname AS columnname, \nix.key_pos AS keyordinal,\nix.isprimary,\nix.isunique,\nCASE WHEN ix.indoption[ix.key_pos-1] & 1 = 1 THEN 'D' ELSE 'A' END AS descflag\nFROM\n(\n  SELECT \n    ic.relname iname, \n    i.indrelid toid, \n    i.indoption,\n    i.indisunique isunique,\n    i.indisprimary isprimary,\n    unnest(i.indkey) as k,\n    generate_series(1, ");
			query.bY(32);
			query.bY(") key_pos\n  FROM pg_index i\n  JOIN pg_class ic ON i.indexrelid = ic.oid\n) ix\nJOIN pg_attribute a ON ix.toid = a.attrelid AND ix.k is not null AND a.attnum = ix.k\nJOIN pg_class c ON c.oid = ix.toid AND c.relkind = 'r'\nJOIN pg_namespace n ON n.oid = c.relnamespace\nLEFT JOIN pg_constraint p ON p.conrelid = c.oid AND a.attnum = ANY (p.conkey)\n");

			// When both names are given, both are filtered on. Otherwise only the name that is
			// given is used, and when neither is given no WHERE clause is added.
			if (!vG.nv(tablePattern) && !vG.nv(schemaPattern)) {
				query.bY(" WHERE c.relname='").bY(Quote(tablePattern)).bY("' AND n.nspname='").bY(Quote(schemaPattern)).bY("'");
			} else {

				if (!vG.nv(schemaPattern)) {
					query.bY(" WHERE n.nspname='").bY(Quote(schemaPattern)).bY("'");
				} else {

					if (!vG.nv(tablePattern)) {
						query.bY(" WHERE c.relname='").bY(Quote(tablePattern)).bY("'");
					}
				}
			}

			query.bY("ORDER BY 1,2,3,4");
			String sql = query.ToString();
			return sql;
		}

		public eNs[] J() {
			this.Mv(-1);
			LNp indexes = new LNp();

			while (this.vr()) {
				String catalog = Convert.ToString(O(0));
				String schema = Convert.ToString(O(1));
				String table = Convert.ToString(O(2));
				String indexName = Convert.ToString(O(3));
				String column = Convert.ToString(O(4));
				String ordinal = Convert.ToString(O(5));
				String isPrimary = Convert.ToString(O(6));
				String isUnique = Convert.ToString(O(7));
				String descFlag = Convert.ToString(O(8));
				Boolean unique = NZf.q(isUnique, false);
				// A primary index also counts as unique for this argument, while the separate
				// unique argument keeps only the index's own uniqueness flag.
				Boolean uniqueOrPrimary = unique || NZf.q(isPrimary, false);
				// Subtracting 1 from the NZf.R result turns the 1-based key position from the
				// query into a 0-based ordinal.
				eNs index = new eNs(catalog, schema, table, indexName, column, uniqueOrPrimary, unique, 3, descFlag, NZf.R(ordinal, 1) - 1, null);
				indexes.I(index);
			}
			eNs[] result = indexes.f();
			return result;
		}

		public NZu(String schema, String table, NBq connection) : base(BuildQuery(connection, schema, table), connection) {
		}
	}
}
