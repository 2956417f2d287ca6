/*
 * Reads column and primary-key metadata for one Firebird table by querying the rdb$ system tables,
 * and turns each result row into a ConnectionSettings5 entry. GetColumns first collects the
 * table's primary-key column names, then runs a single catalog query whose FIELD_TYPE expression
 * converts numeric field type codes into type names. ReadColumnInfo turns one row of that query
 * into an entry, using GetDbTypeCode to map the type name to a numeric code. The table name goes
 * into both queries as a quoted literal after EscapeLiteral doubles its single quotes.
 */
using System;
using DataProvider;

namespace DataProvider {
internal class FirebirdSchemaReader : DialectProviderE
{
	public FirebirdSchemaReader(IDatabase database) : base(database)
	{
	}

	public override ConnectionSettings5[] GetColumns(string catalog, string schema, string table, string column)
	{
		DQ();
		x(StringUtil.rb("Invoking getColumns({0}, {1}, {2})", new string[] {catalog, schema, table}), DataAccessBase.auw);
		// The key names are fetched before the column query; ReadColumnInfo receives such a list
		// and flags a column as key when its exact name is in it.
		RecordList2<string> primaryKeys = GetPrimaryKeyNames(catalog, schema, table);
		SqlBuilder sql = new SqlBuilder();
		sql.NM("SELECT ");
		sql.NM("  null AS TABLE_CATALOG, ");
		sql.NM("  null AS TABLE_SCHEMA, ");
		sql.NM("  rfr.rdb$relation_name AS TABLE_NAME, ");
		sql.NM("  rfr.rdb$field_name AS COLUMN_NAME, ");
		sql.NM("  null AS COLUMN_DATA_TYPE, ");
		sql.NM("  fld.rdb$field_sub_type AS COLUMN_SUB_TYPE, ");
		sql.NM("  CAST(fld.rdb$field_length AS integer) AS COLUMN_SIZE, ");
		sql.NM("  CAST(fld.rdb$field_precision AS integer) AS NUMERIC_PRECISION, ");
		sql.NM("  CAST(fld.rdb$field_scale AS integer) AS NUMERIC_SCALE, ");
		sql.NM("  CAST(fld.rdb$character_length AS integer) AS CHARACTER_MAX_LENGTH, ");
		sql.NM("  CAST(fld.rdb$field_length AS integer) AS CHARACTER_OCTET_LENGTH, ");
		sql.NM("  rfr.rdb$field_position AS ORDINAL_POSITION, ");
		sql.NM("  null AS DOMAIN_CATALOG, ");
		sql.NM("  null AS DOMAIN_SCHEMA, ");
		sql.NM("  rfr.rdb$field_source AS DOMAIN_NAME, ");
		sql.NM("  null AS SYSTEM_DATA_TYPE, ");
		sql.NM("  rfr.rdb$default_source AS COLUMN_DEFAULT, ");
		sql.NM("  fld.rdb$computed_source AS COMPUTED_SOURCE, ");
		sql.NM("  fld.rdb$dimensions AS COLUMN_ARRAY, ");
		// The domain's null flag wins over the relation field's own flag; ReadColumnInfo treats
		// the value 1 as NOT NULL.
		sql.NM("  coalesce(fld.rdb$null_flag, rfr.rdb$null_flag) AS COLUMN_NULLABLE, ");
		sql.NM("  0 AS IS_READONLY, ");
		// The type names produced here are the strings GetDbTypeCode matches. Codes 7, 8 and 16
		// are split by sub type, so code 8 with sub type 2 yields 'DECIMAL', which GetDbTypeCode
		// maps to 7. A code not listed yields a descriptive text rather than NULL.
		sql.NM("  CASE fld.RDB$FIELD_TYPE ");
		sql.NM("    WHEN 7 THEN ");
		sql.NM("      CASE fld.RDB$FIELD_SUB_TYPE ");
		sql.NM("        WHEN 0 THEN 'SMALLINT' ");
		sql.NM("        WHEN 1 THEN 'NUMERIC' ");
		sql.NM("        WHEN 2 THEN 'DECIMAL' ");
		sql.NM("      END ");
		sql.NM("    WHEN 8 THEN ");
		sql.NM("      CASE fld.RDB$FIELD_SUB_TYPE ");
		sql.NM("        WHEN 0 THEN 'INTEGER' ");
		sql.NM("        WHEN 1 THEN 'NUMERIC' ");
		sql.NM("        WHEN 2 THEN 'DECIMAL' ");
		sql.NM("      END ");
		sql.NM("    WHEN 9 THEN 'QUAD' ");
		sql.NM("    WHEN 10 THEN 'FLOAT' ");
		sql.NM("    WHEN 12 THEN 'DATE' ");
		sql.NM("    WHEN 13 THEN 'TIME' ");
		sql.NM("    WHEN 14 THEN 'CHAR' ");
		sql.NM("    WHEN 16 THEN ");
		sql.NM("      CASE fld.RDB$FIELD_SUB_TYPE ");
		sql.NM("        WHEN 0 THEN 'BIGINT' ");
		sql.NM("        WHEN 1 THEN 'NUMERIC' ");
		sql.NM("        WHEN 2 THEN 'DECIMAL' ");
		sql.NM("      END ");
		sql.NM("    WHEN 27 THEN 'DOUBLE' ");
		sql.NM("    WHEN 35 THEN 'TIMESTAMP' ");
		sql.NM("    WHEN 37 THEN 'VARCHAR' ");
		sql.NM("    WHEN 40 THEN 'CSTRING' ");
		sql.NM("    WHEN 45 THEN 'BLOB_ID' ");
		sql.NM("    WHEN 261 THEN 'BLOB SUB_TYPE ' || fld.RDB$FIELD_SUB_TYPE ");
		sql.NM("    ELSE 'RDB$FIELD_TYPE: ' || fld.RDB$FIELD_TYPE || '?' ");
		sql.NM("  END FIELD_TYPE, ");
		sql.NM("  null AS CHARACTER_SET_CATALOG, ");
		sql.NM("  null AS CHARACTER_SET_SCHEMA, ");
		sql.NM("  cs.rdb$character_set_name AS CHARACTER_SET_NAME, ");
		sql.NM("  null AS COLLATION_CATALOG, ");
		sql.NM("  null AS COLLATION_SCHEMA, ");
		sql.NM("  coll.rdb$collation_name AS COLLATION_NAME, ");
		sql.NM("  rfr.rdb$description AS DESCRIPTION, ");
		sql.NM("  rfr.rdb$identity_type AS IDENTITY_TYPE ");
		sql.NM("FROM rdb$relation_fields rfr ");
		sql.NM("  LEFT JOIN rdb$fields fld ON rfr.rdb$field_source = fld.rdb$field_name ");
		sql.NM("  LEFT JOIN rdb$character_sets cs ON cs.rdb$character_set_id = fld.rdb$character_set_id ");
		sql.NM("  LEFT JOIN rdb$collations coll ON (coll.rdb$collation_id = fld.rdb$collation_id AND coll.rdb$character_set_id = fld.rdb$character_set_id) ");
		sql.NM("  LEFT JOIN rdb$types rt ON (rt.RDB$TYPE  = fld.rdb$field_type) ");
		// The rdb$types join is restricted to its field-type entries, and only the table name
		// filters the relation fields.
		sql.NM("WHERE rt.rdb$field_name = 'RDB$FIELD_TYPE                 ' AND rfr.rdb$relation_name = '").NM(EscapeLiteral(table)).NM("'");
		ResultSetReader reader = W(sql.ToString(), null);
		ConnectionSettings5[] columns = q(reader, primaryKeys, catalog, schema, table);
		return columns;
	}

	internal override RecordList2<string> GetPrimaryKeyNames(string catalog, string schema, string table)
	{
		System.Text.StringBuilder sql = new System.Text.StringBuilder();
		RecordList2<string> keys = new RecordList2<string>();
		sql.Append("SELECT sg.rdb$field_name AS field_name FROM rdb$indices ix ");
		sql.Append("LEFT JOIN rdb$index_segments sg ON ix.rdb$index_name = sg.rdb$index_name ");
		sql.Append("LEFT JOIN rdb$relation_constraints rc ON rc.rdb$index_name = ix.rdb$index_name ");
		// Only PRIMARY KEY constraints on the table are kept, and each index segment yields one
		// row, so a composite key returns one name per column.
		sql.Append("WHERE rc.rdb$constraint_type = 'PRIMARY KEY' AND rc.rdb$relation_name = '").Append(EscapeLiteral(table)).Append("'");
		ResultSetReader reader = W(sql.ToString(), null);
		while (reader.Read())
		{
			keys.Add(StringUtil.IA(reader.GetString("FIELD_NAME")));
		}

		return keys;
	}

	protected internal override ConnectionSettings5 ReadColumnInfo(ResultSetReader reader, RecordList2<string> primaryKeys, string catalog, string schema, string table)
	{
		// The query selects null for TABLE_CATALOG and TABLE_SCHEMA, and the caller's catalog and
		// schema are passed to GetStringOr as the alternative.
		string tableCatalog = StringUtil.IA(reader.GetStringOr("TABLE_CATALOG", catalog));
		string tableSchema = StringUtil.IA(reader.GetStringOr("TABLE_SCHEMA", schema));
		string tableName = StringUtil.IA(reader.GetStringOr("TABLE_NAME", table));
		string columnName = StringUtil.IA(reader.GetString("COLUMN_NAME"));
		string fieldType = StringUtil.IA(reader.GetString("FIELD_TYPE"));
		int typeCode = GetDbTypeCode(fieldType);
		// IDENTITY_TYPE is 0 (ALWAYS) or 1 (BY DEFAULT) for identity columns, null (read as -1) otherwise.
		bool isIdentity = (reader.GetInt("IDENTITY_TYPE") >= 0);
		// The value 2000 is passed as the alternative when COLUMN_SIZE cannot be read.
		int columnSize = reader.GetIntOr("COLUMN_SIZE", 2000);
		string searchable = "true";

		// The list holds alternating name and value entries: SystemDataType with the FIELD_TYPE
		// text, then isSearchable with "true".
		RecordList2<string> properties = new RecordList2<string>();
		properties.Add("SystemDataType");
		properties.Add(fieldType);
		properties.Add("isSearchable");
		properties.Add(searchable);

		if (typeCode == 3)
		{
			columnSize = 1;
		}

		// Nullable is true unless COLUMN_NULLABLE is 1, so a NOT NULL column (flag 1) gives false.
		// Read-only comes from IS_READONLY, which the query always selects as 0. The key flag is
		// an exact Contains test of the column name against the fetched key names.
		ConnectionSettings5 column = new ConnectionSettings5(reader.GetInt("ORDINAL_POSITION"), tableCatalog, tableSchema, tableName, columnName, typeCode, 0, columnSize, reader.GetIntOr("NUMERIC_PRECISION", 0), reader.GetIntOr("NUMERIC_SCALE", 0), false, true, false, reader.GetInt("COLUMN_NULLABLE") != 1, reader.GetInt("IS_READONLY") == 1, primaryKeys.Contains(columnName), isIdentity, StringUtil.IA(reader.GetString("DESCRIPTION")), null, properties);
		return column;
	}

	public override string GetProviderName()
	{
		string name = "FireBird";
		return name;
	}

	/// <summary>
	/// The arguments are ignored, and each call returns a new qJx.
	/// </summary>
	protected internal override ConnectionFactory CreateIdentifier(string catalog, string schema, ConnectionProperties<string, string> properties)
	{
		ConnectionFactory factory = new qJx();
		return factory;
	}

	/// <summary>
	/// Maps a FIELD_TYPE name from the column query to a numeric type code. The tests run in order
	/// and the first match wins, so reordering them can change results. VARCHAR, CHAR, CSTRING and
	/// any unmatched name all give 16, and both blob forms give 1.
	/// </summary>
	protected internal override int GetDbTypeCode(string typeName)
	{
		int code;
		if (StringUtil.tC(typeName, "SMALLINT", true))
		{
			code = 10;
		}
		else if (StringUtil.tA("INTEGER", typeName))
		{
			code = 11;
		}
		else if (StringUtil.tA("BIGINT", typeName))
		{
			code = 12;
		}
		else if (StringUtil.tC(typeName, "NUMERIC", true))
		{
			code = 21;
		}
		else if (StringUtil.tA("DECIMAL", typeName))
		{
			code = 7;
		}
		else if (StringUtil.tA("FLOAT", typeName))
		{
			code = 15;
		}
		else if (StringUtil.tA("DOUBLE", typeName))
		{
			code = 8;
		}
		else if (StringUtil.tA("DATE", typeName))
		{
			code = 5;
		}
		else if (StringUtil.tA("TIME", typeName))
		{
			code = 17;
		}
		else if (StringUtil.tA("TIMESTAMP", typeName))
		{
			code = 6;
		}
		else if (StringUtil.tC(typeName, "VARCHAR", true))
		{
			code = 16;
		}
		else if (StringUtil.tC(typeName, "CHAR", true))
		{
			code = 16;
		}
		else if (StringUtil.tC(typeName, "CSTRING", true))
		{
			code = 16;
		}
		else if (StringUtil.tA("BLOB_ID", typeName))
		{
			code = 1;
		}
		else if (StringUtil.tC(typeName, "BLOB SUB_TYPE ", true))
		{
			code = 1;
		}
		else
		{
			code = 16;
		}

		return code;
	}

	/// <summary>
	/// The vO check runs first, so tN is only evaluated for a provider string that vO does not
	/// reject.
	/// </summary>
	public static bool IsFirebirdProvider(string provider)
	{
		bool result = !StringUtil.vO(provider) && StringUtil.tN(provider, "System.Data.Odbc:FireBird");
		return result;
	}

	/// <summary>
	/// Doubling each quote lets the value sit inside a single-quoted SQL literal: O'Neil becomes
	/// O''Neil. A null input returns null.
	/// </summary>
	private static string EscapeLiteral(string value)
	{
		return value == null ? null : value.Replace("'", "''");
	}
}

}
