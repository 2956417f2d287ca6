/*
 * Builds a PostgreSQL catalog query returning one row per column of each primary key on ordinary
 * and foreign tables, then reads those rows into TOY records. The constructor hands the built SQL
 * and the connection to the OzV base, and eX reads the results. The connection also supplies the
 * schema, include, exclude and table-oid lists that narrow the WHERE clause.
 */
using System;

namespace frp240r
{
/// <summary>
/// Columns of primary key constraints
/// </summary>
internal sealed class OzA : frp240r.OzV
{
	public OzA(string schema, string table, frp240r.OGV conn) : base(frp240r.OzA.BuildQuery(conn, schema, table), conn)
	{
	}

	private static string BuildQuery(frp240r.OGV conn, string schema, string table)
	{
		frp240r.OKc sql = new frp240r.OKc("SELECT current_database(), "); //0
		sql.NH("pkschema, pktable, pkcolumn, pkname, ");
		// Gives the 1-based position of the column in the key by counting the spaces up to and
		// including key_pos.
		sql.NH("(length(substr(pconkey, 1, key_pos)) - length(replace(substr(pconkey, 1, key_pos), ' ', ''))) ");
		sql.NH("FROM (SELECT ");
		sql.NH("pkns.nspname pkschema, pkc.relname pktable, pkcol.attname pkcolumn, pkcnstr.conname pkname, ");
		sql.NH("key_pos, ");
		// Padding the space-joined key list with one space at each end lets strpos match whole
		// numbers only. For example, conkey {3,5} becomes ' 3 5 ', attnum 5 padded to ' 5 ' is
		// found at position 3, and ' 5 ' never matches inside ' 15 '.
		sql.NH("rpad(lpad(array_to_String(pkcnstr.conkey, ' '),length(array_to_String(pkcnstr.conkey, ' '))+1),length(array_to_String(pkcnstr.conkey, ' '))+2) pconkey ");
		sql.NH("FROM pg_class pkc ");
		sql.NH("JOIN pg_namespace pkns ON pkns.oid = pkc.relnamespace ");
		sql.NH("JOIN pg_attribute  pkcol ON pkcol.attrelid = pkc.oid AND pkcol.attnum > 0 ");
		sql.NH("JOIN pg_constraint pkcnstr ON pkcnstr.conrelid = pkc.oid AND pkcnstr.contype IN ('p') AND pkc.relkind IN ('r', 'f') ");
		// key_pos only runs from 1 to 156, so a column is returned only when its padded number
		// starts within that character range.
		sql.NH("JOIN pg_catalog.generate_series(1, 156) key_pos ON ");
		sql.NH("     strpos(rpad(lpad(array_to_String(pkcnstr.conkey, ' '),length(array_to_String(pkcnstr.conkey, ' '))+1),length(array_to_String(pkcnstr.conkey, ' '))+2), rpad(lpad(pkcol.attnum::text,length(pkcol.attnum::text)+1),length(pkcol.attnum::text)+2))=key_pos ");
		sql.NH("WHERE ");
		sql = frp240r.OzV.u(sql, "pkns.nspname", conn.eS());
		if (!frp240r.cJ.vm(schema)) frp240r.OzV.q(sql.NH(" AND "), "pkns.nspname", schema, "");
		string[] includeFilter = conn.eo();		
		if (includeFilter != null) frp240r.OzV.B(sql.NH(" AND "), "pkns.", includeFilter, true);
		string[] excludeFilter = conn.eS();		
		if (excludeFilter != null) frp240r.OzV.B(sql.NH(" AND "), "pkns.", excludeFilter, false);

		// The oid list from conn.eU() is consulted only on the branch that adds no table-name
		// condition, so the two filters never combine.
		if (!frp240r.cJ.vm(table)) frp240r.OzV.q(sql.NH(" AND "), "pkc.relname", table, "");
		else
		{
			string[] tableIds = conn.eU();			
			if (tableIds != null && tableIds.Length > 0) frp240r.OzV.B(sql, "pkc.oid", tableIds);
		}
	
		// Closes the derived table T opened by the outer FROM.
		sql.NH(") T");

		return sql.ToString();
	}

	public frp240r.TOY[] eX()
	{
		FJ(-1);
		frp240r.JMJ<frp240r.TOY> result = new frp240r.JMJ<frp240r.TOY>();
		while(Jv())
		{
			string catalog = (string)d(0);
			string schema = (string)d(1);
			string table = (string)d(2);
			string column = (string)d(3);
			string keyName = (string)d(4);
			// Position 5 is the space count computed in the outer select, and it is narrowed to
			// short for the TOY constructor.
			int keySeq = frp240r.OzV.I(System.Convert.ToString(d(5)), 1);
			result.Add(new frp240r.TOY((short)keySeq, keyName, catalog, schema, table, column, null));
		}
		return result.t(typeof(frp240r.TOY));
	}
}
}
