/*
 * Builds a PostgreSQL catalog query that pairs each column of every foreign key with the column it
 * references in the referenced table, and converts the rows into TTq records. Each row also
 * carries the referenced table's primary key name, a deferrability code and the referential update
 * and delete rules from information_schema. The foreignSide flag decides whether the schema and
 * table arguments filter the referencing side or the referenced side. The include, exclude and
 * table-oid lists from the connection are applied to both sides.
 */
using System;

namespace frp240r
{
internal sealed class OzE : frp240r.OzV
{
	public OzE(string schema, string table, bool foreignSide, frp240r.OGV conn)
	: base(OzE.BuildQuery(conn, schema, table, foreignSide), conn)
	{

	}

	private static string BuildQuery(frp240r.OGV conn, string schema, string table, bool foreignSide)
	{
		frp240r.OKc sql = new frp240r.OKc("SELECT current_database(), "); //0
		sql.NH("pkschema, pktable, pkcolumn, fkschema, fktable, fkcolumn, fkname, pkname, deff, ");
		// Converts the character position key_pos into a 1-based key sequence by counting the
		// spaces up to and including it. Example: padded " 3 5 " with column 5 at key_pos 3 has two spaces in
		// substr(...,1,3), giving sequence 2.
		sql.NH("(length(substr(fconkey, 1, key_pos)) - length(replace(substr(fconkey, 1, key_pos), ' ', ''))), "); 
		sql.NH("update_rule, delete_rule ");
		sql.NH("FROM (SELECT ");
		sql.NH("pkns.nspname pkschema, pkc.relname pktable, pkcol.attname pkcolumn, ");
		sql.NH("fkns.nspname fkschema, fkc.relname fktable, fkcol.attname fkcolumn, ");
		sql.NH("fkcnstr.conname fkname, pkcnstr.conname pkname, ");
		// Deferrable and initially deferred gives 5, deferrable only gives 6, and anything else
		// gives 7. eX reads this value back at position 9.
		sql.NH("CASE WHEN fkcnstr.condeferrable AND fkcnstr.condeferred THEN 5 WHEN fkcnstr.condeferrable THEN 6 ELSE 7 END deff, ");
		sql.NH("key_pos, ");
		sql.NH("rpad(lpad(array_to_String(fkcnstr.conkey, ' '),length(array_to_String(fkcnstr.conkey, ' '))+1),length(array_to_String(fkcnstr.conkey, ' '))+2) fconkey, ");
		sql.NH("rc.update_rule, rc.delete_rule ");
		sql.NH("FROM pg_constraint fkcnstr ");
		sql.NH("JOIN pg_class pkc ON fkcnstr.confrelid = pkc.oid ");
		sql.NH("JOIN pg_namespace pkns ON pkns.oid = pkc.relnamespace ");
		sql.NH("JOIN pg_attribute  pkcol ON pkcol.attrelid = pkc.oid ");
		sql.NH("JOIN pg_class fkc  ON (fkcnstr.conrelid = fkc.oid AND fkcnstr.contype='f') ");
		sql.NH("JOIN pg_namespace  fkns ON fkns.oid = fkc.relnamespace ");
		sql.NH("JOIN pg_attribute  fkcol ON fkcol.attrelid = fkc.oid ");
		// Both strpos tests must equal the same key_pos, so a referencing column and a referenced
		// column are paired only when their padded numbers start at the same character position.
		// For example, conkey {3,5} and confkey {1,2} pad to ' 3 5 ' and ' 1 2 ', which puts
		// column 5 and column 2 together at position 3.
		sql.NH("JOIN pg_catalog.generate_series(1, 32) key_pos ON ");
		sql.NH("     strpos(rpad(lpad(array_to_String(fkcnstr.conkey, ' '),length(array_to_String(fkcnstr.conkey, ' '))+1),length(array_to_String(fkcnstr.conkey, ' '))+2), rpad(lpad(fkcol.attnum::text,length(fkcol.attnum::text)+1),length(fkcol.attnum::text)+2))=key_pos ");
		sql.NH(" AND strpos(rpad(lpad(array_to_String(fkcnstr.confkey, ' '),length(array_to_String(fkcnstr.confkey, ' '))+1),length(array_to_String(fkcnstr.confkey, ' '))+2), rpad(lpad(pkcol.attnum::text,length(pkcol.attnum::text)+1),length(pkcol.attnum::text)+2))=key_pos ");
		sql.NH(" JOIN pg_constraint pkcnstr ON pkcnstr.conrelid = pkc.oid AND pkcnstr.contype IN ('p') ");
		// A LEFT JOIN keeps the row when no matching referential_constraints entry exists. In that
		// case update_rule and delete_rule come back null.
		sql.NH(" LEFT JOIN information_schema.referential_constraints rc ON rc.constraint_catalog = current_database() AND rc.constraint_schema = fkns.nspname AND rc.constraint_name = fkcnstr.conname ");
		sql.NH("WHERE pkc.relkind IN ('r', 'f') AND fkc.relkind IN ('r', 'f') ");
		// The parentheses wrap each output of OzV.u, so it joins the surrounding AND chain as a
		// single term for each side.
		sql.NH(" AND (");
		sql = frp240r.OzV.u(sql, "pkns.nspname", conn.eS());
		sql.NH(") AND (");
		sql = frp240r.OzV.u(sql, "fkns.nspname", conn.eS());
		sql.NH(") ");
		if (!frp240r.cJ.vm(schema))
		{
			// A true foreignSide matches the schema against the referencing table, and a false one
			// matches it against the referenced table.
			frp240r.OzV.q(sql.NH(" AND "), foreignSide ? "fkns.nspname" : "pkns.nspname", schema, "");
		}
		string[] includeFilter = conn.eo();		
		if (includeFilter != null)
		{
			// Both schemas are tested, so a row survives only if the referenced and the
			// referencing table each pass the filter.
			frp240r.OzV.B(sql.NH(" AND "), "pkns.", includeFilter, true);
			frp240r.OzV.B(sql.NH(" AND "), "fkns.", includeFilter, true);
		}
		string[] excludeFilter = conn.eS();		
		if (excludeFilter != null)
		{
			frp240r.OzV.B(sql.NH(" AND "), "pkns.", excludeFilter, false);
			frp240r.OzV.B(sql.NH(" AND "), "fkns.", excludeFilter, false);
		}

		if (!frp240r.cJ.vm(table))
		{
			frp240r.OzV.q(sql.NH(" AND "), foreignSide ? "fkc.relname" : "pkc.relname", table, "");
		}
		else
		{
			string[] tableIds = conn.eU();			
			if (tableIds != null && tableIds.Length > 0)
			{
				// The same oid list is applied to both tables of the pair.
				frp240r.OzV.B(sql, "pkc.oid", tableIds);
				frp240r.OzV.B(sql, "fkc.oid", tableIds);
			}
		}		

		sql.NH(") T");

		return sql.ToString();
	}	

	public frp240r.TTq[] eX()
	{
		FJ(-1);
		frp240r.Jdc result = new frp240r.Jdc();
		while(Jv())
		{
			string catalog = (string)d(0);
			string pkSchema = (string)d(1);
			string pkTable = (string)d(2);
			string pkColumn = (string)d(3);
			string fkSchema = (string)d(4);
			string fkTable = (string)d(5);
			string fkColumn = (string)d(6);
			string fkName = (string)d(7);
			string pkName = (string)d(8);
			int deferrability = frp240r.OzV.I(System.Convert.ToString(d(9)), 0);
			int keySeq = frp240r.OzV.I(System.Convert.ToString(d(10)), 1);
			string updateRule = (string)d(11);
			string deleteRule = (string)d(12);

			// When update_rule is null the list stays null, and deleteRule is not examined either.
			frp240r.JMJ<string> rules = null;
			if (updateRule != null)
			{
				rules = new frp240r.JMJ<string>();
				rules.Add("UpdateRule");
				// The list alternates label and code, for example ['UpdateRule', '0',
				// 'DeleteRule', '2'] for CASCADE on update and SET NULL on delete. A rule text
				// that matches none of the five cJ.DE tests falls back to code 3, the same as NO
				// ACTION.
				if (frp240r.cJ.DE(updateRule, "NO ACTION")) rules.Add(System.Convert.ToString(3));
				else if (frp240r.cJ.DE(updateRule, "RESTRICT")) rules.Add(System.Convert.ToString(1));
				else if (frp240r.cJ.DE(updateRule, "CASCADE")) rules.Add(System.Convert.ToString(0));
				else if (frp240r.cJ.DE(updateRule, "SET NULL")) rules.Add(System.Convert.ToString(2));
				else if (frp240r.cJ.DE(updateRule, "SET DEFAULT")) rules.Add(System.Convert.ToString(4));
				else rules.Add(System.Convert.ToString(3));

				rules.Add("DeleteRule");
				if (frp240r.cJ.DE(deleteRule, "NO ACTION")) rules.Add(System.Convert.ToString(3));
				else if (frp240r.cJ.DE(deleteRule, "RESTRICT")) rules.Add(System.Convert.ToString(1));
				else if (frp240r.cJ.DE(deleteRule, "CASCADE")) rules.Add(System.Convert.ToString(0));
				else if (frp240r.cJ.DE(deleteRule, "SET NULL")) rules.Add(System.Convert.ToString(2));
				else if (frp240r.cJ.DE(deleteRule, "SET DEFAULT")) rules.Add(System.Convert.ToString(4));
				else rules.Add(System.Convert.ToString(3));
				
			}

			// catalog is passed for both sides because both tables come from current_database().
			result.Y(new frp240r.TTq((short)keySeq, catalog, pkSchema, pkTable, pkColumn, catalog, fkSchema, fkTable, fkColumn, pkName, fkName, deferrability, rules));
		}
		return result.a();
	}
}
}
