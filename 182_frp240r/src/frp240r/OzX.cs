/*
 * Builds a PostgreSQL query listing each column of every index on ordinary tables, with its key
 * ordinal, unique and primary flags and sort direction, and reads the rows into TTl records. The
 * schema and table arguments are written into the SQL as escaped literals, and the rows are sorted
 * by catalog, schema, table and index name.
 */
using System;

namespace frp240r
{
internal sealed class OzX : frp240r.OzV
{
	public OzX(string schema, string table, frp240r.OGV conn) : base(frp240r.OzX.BuildQuery(conn, schema, table), conn)
	{
	}

	private static string BuildQuery(frp240r.OGV conn, string schema, string table)
	{
		frp240r.OKc sql = new frp240r.OKc("SELECT DISTINCT\n");
		sql.NH("current_database() AS catalog,\n");
		sql.NH("n.nspname AS schema,\n");
		sql.NH("c.relname AS tablename,\n");
		sql.NH("ix.iname AS indexname,\n");
		sql.NH("a.attname AS columnname, \n");
		sql.NH("ix.key_pos AS keyordinal,\n"); //5
		sql.NH("ix.isprimary,\n");
		sql.NH("ix.isunique,\n");
		// indoption is zero-based while key_pos counts from 1 here, so key_pos-1 reads the option bit; bit 1
		// set means descending.
		sql.NH("CASE WHEN ix.indoption[ix.key_pos-1] & 1 = 1 THEN 'D' ELSE 'A' END AS descflag\nFROM\n(\n"); //8
		sql.NH("  SELECT \n");
		sql.NH("    ic.relname iname, \n");
		sql.NH("    i.indrelid toid, \n");
		sql.NH("    i.indoption,\n");
		sql.NH("    i.indisunique isunique,\n");
		sql.NH("    i.indisprimary isprimary,\n");
		// The two set-returning functions run side by side, so row n pairs the nth indkey entry
		// with key_pos n. Rows past the last key carry a null k, and the join below drops them.
		sql.NH("    unnest(i.indkey) as k,\n");
		sql.NH("    generate_series(1, 32) key_pos\n");
		sql.NH("  FROM pg_index i\n");
		sql.NH("  JOIN pg_class ic ON i.indexrelid = ic.oid\n");
		sql.NH(") ix\n");
		// An expression column is stored as 0 in indkey, matches no pg_attribute row and so drops
		// out here.
		sql.NH("JOIN pg_attribute a ON ix.toid = a.attrelid AND ix.k is not null AND a.attnum = ix.k\n");
		sql.NH("JOIN pg_class c ON c.oid = ix.toid AND c.relkind = 'r'\n");
		sql.NH("JOIN pg_namespace n ON n.oid = c.relnamespace\n");
		sql.NH("LEFT JOIN pg_constraint p ON p.conrelid = c.oid AND a.attnum = ANY (p.conkey)\n");
		// Each of the two names is added to the WHERE clause only when it passes the cJ.vm test.
		// With neither name, no WHERE is written.
		if ((!frp240r.cJ.vm(table)) && (!frp240r.cJ.vm(schema))) sql.NH(" WHERE c.relname='").NH(EscapeLiteral(table)).NH("' AND n.nspname='").NH(EscapeLiteral(schema)).NH("'");
		else if (!frp240r.cJ.vm(schema)) sql.NH(" WHERE n.nspname='").NH(EscapeLiteral(schema)).NH("'");
		else if (!frp240r.cJ.vm(table)) sql.NH(" WHERE c.relname='").NH(EscapeLiteral(table)).NH("'");
		sql.NH("ORDER BY 1,2,3,4");
		return sql.ToString();
	}

	private static string EscapeLiteral(string value)
	{
		if (value == null) return value;
		// Doubles backslashes and single quotes, so O'Brien becomes O''Brien. A null value is
		// returned as it is.
		return value.Replace("\\", "\\\\").Replace("'", "''");
	}

	public frp240r.TTl[] j()
	{
		FJ(-1);
		frp240r.JTE result = new frp240r.JTE();
		while(Jv())
		{
			string catalog = System.Convert.ToString(d(0));
			string schema = System.Convert.ToString(d(1));
			string table = System.Convert.ToString(d(2));
			string indexName = System.Convert.ToString(d(3));
			string column = System.Convert.ToString(d(4));
			string keyOrdinal = System.Convert.ToString(d(5));
			string isPrimary = System.Convert.ToString(d(6));
			string isUnique = System.Convert.ToString(d(7));
			string descFlag = System.Convert.ToString(d(8));
			bool unique = frp240r.OzV.a(isUnique, false);
			bool uniqueOrPrimary = unique || frp240r.OzV.a(isPrimary, false);
			// The 1-based key_pos becomes 0-based here, so key_pos 1 gives 0. The flag before
			// unique is true when the index is either unique or primary.
			frp240r.TTl info = new frp240r.TTl(catalog, schema, table, indexName, column, uniqueOrPrimary, unique, 3, descFlag, frp240r.OzV.I(keyOrdinal, 1)-1, null);
			result.Y(info);
		}
		return result.s();
	}
}
}
