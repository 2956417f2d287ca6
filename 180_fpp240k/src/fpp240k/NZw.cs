/*
 * Builds a catalog query that returns the primary key columns of relations of kind 'r' or 'f',
 * each with its position in the key, and maps the rows to eHe entries. BuildQuery wraps a derived
 * table T and adds filters taken from the arguments and from NBq connection values. The
 * constructor passes the SQL to the base NZf, and H reads the result rows.
 */
using System;

namespace fpp240k {
	internal sealed class NZw : NZf {
		static private String BuildQuery(NBq connection, String schema, String table) {
			NpD query = new NpD("SELECT current_database(), ");
			query.bY("pkschema, pktable, pkcolumn, pkname, ");
			// The column ordinal is the count of spaces up to and including key_pos in pconkey; for
			// pconkey " 3 7 " and column 7 at position 3, substr(...,1,3) holds 2 spaces, giving 2.
			query.bY("(length(substr(pconkey, 1, key_pos)) - length(replace(substr(pconkey, 1, key_pos), ' ', ''))) ");
			query.bY("FROM (SELECT ");
			query.bY("pkns.nspname pkschema, pkc.relname pktable, pkcol.attname pkcolumn, pkcnstr.conname pkname, ");
			query.bY("key_pos, ");
			// conkey is joined with spaces and padded with one space on each side, so {3,7}
			// becomes " 3 7 ".
			query.bY("rpad(lpad(array_to_String(pkcnstr.conkey, ' '),length(array_to_String(pkcnstr.conkey, ' '))+1),length(array_to_String(pkcnstr.conkey, ' '))+2) pconkey ");
			query.bY("FROM pg_class pkc ");
			query.bY("JOIN pg_namespace pkns ON pkns.oid = pkc.relnamespace ");
			query.bY("JOIN pg_attribute  pkcol ON pkcol.attrelid = pkc.oid AND pkcol.attnum > 0 ");
			query.bY("JOIN pg_constraint pkcnstr ON pkcnstr.conrelid = pkc.oid AND pkcnstr.contype IN ('p') AND pkc.relkind IN ('r', 'f') ");
			query.bY("JOIN pg_catalog.generate_series(1, 156) key_pos ON ");
			// The attribute number is padded the same way, as " 7 ", so that 7 cannot match inside
			// 17. key_pos is the character offset where that match starts.
			query.bY("     strpos(rpad(lpad(array_to_String(pkcnstr.conkey, ' '),length(array_to_String(pkcnstr.conkey, ' '))+1),length(array_to_String(pkcnstr.conkey, ' '))+2), rpad(lpad(pkcol.attnum::text,length(pkcol.attnum::text)+1),length(pkcol.attnum::text)+2))=key_pos ");

			query.bY("WHERE ");
			query = n(query, "pkns.nspname", connection.OZ());

			if (!vG.nv(schema)) {
				n(query.bY(" AND "), "pkns.nspname", schema, "");
			}

			String[] schemaNameParts = connection.OM();

			if (schemaNameParts != null) {
				B(query.bY(" AND "), "pkns.", schemaNameParts, true);
			}

			String[] catalogNameParts = connection.OZ();

			if (catalogNameParts != null) {
				B(query.bY(" AND "), "pkns.", catalogNameParts, false);
			}

			// An exact table name takes precedence. Only when no table name is given are the
			// relation parts from connection.Op applied to pkc.oid.
			if (!vG.nv(table)) {
				n(query.bY(" AND "), "pkc.relname", table, "");
			} else {
				String[] relationNotSuperParts = connection.Op();

				if (relationNotSuperParts != null && relationNotSuperParts.Length > 0) {
					B(query, "pkc.oid", relationNotSuperParts);
				}
			}

			// Closes the derived table that was opened after FROM, aliased T, which the outer
			// SELECT reads from.
			query.bY(") T");
			String sql = query.ToString();
			return sql;
		}

		public eHe[] H() {
			this.Mv(-1);
			LpZ<eHe> keys = new LpZ<eHe>();

			while (this.vr()) {
				String key_catalog = (String)O(0);
				String key_schema = (String)O(1);
				String key_table = (String)O(2);
				String key_schema_column = (String)O(3);
				String key_schema_name = (String)O(4);
				// Unlike the string casts above, column 5 goes through Convert.ToString and NZf.R,
				// and the resulting int is narrowed to Int16 for eHe.
				int key_sequence = NZf.R(Convert.ToString(O(5)), 1);
				keys.Add(new eHe((Int16)key_sequence, key_schema_name, key_catalog, key_schema, key_table, key_schema_column, null));
			}

			eHe[] result = keys.K(typeof(eHe));
			return result;
		}

		public NZw(String schema, String table, NBq connection) : base(BuildQuery(connection, schema, table), connection) {
		}
	}
}
