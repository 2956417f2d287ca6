/*
 * Reads Firebird column metadata over ODBC directly from the rdb$ system tables. GetColumns first
 * collects the table's primary-key column names with GetKeyColumnSet. It then runs one catalog
 * query whose FIELD_TYPE expression turns Firebird's numeric field type and subtype into a type
 * name. Each row goes through the inherited ReadColumns to CreateColumnInfo, which maps that name
 * with GetTypeCode and marks key columns by looking them up in the collected set. Names from the
 * system tables are trimmed on both sides, so key names and column names compare equal.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace QueryEngine {
internal class FirebirdSchemaProvider : OdbcSchemaProvider {
   public FirebirdSchemaProvider(AdapterOptions apiBase) : base(apiBase) {
   }
   public override ColumnMetadata[] GetColumns(String catalog, String schemaName, String tableName) {
      // The connection must be open before either query below runs.
      this.EnsureOpened();
      this.LogInfo(StringUtil.FormatMessage("Invoking getColumns({0}, {1}, {2})", catalog, schemaName, tableName), RealDbConnectionBase.InfoLogLevel);
      // Primary-key names are read before the column query so that CreateColumnInfo can test each
      // column against them.
      TypedList<String> hashSet = this.GetKeyColumnSet(catalog, schemaName, tableName);
      // The CASE expression yields names that GetTypeCode understands. Field type 7 with subtype 1
      // becomes 'NUMERIC', 261 becomes 'BLOB SUB_TYPE ' plus the subtype, and an unlisted type
      // becomes 'RDB$FIELD_TYPE: n?'. COLUMN_NULLABLE prefers the domain's null flag over the
      // relation field's. The rdb$types join is limited to its RDB$FIELD_TYPE entries by a
      // space-padded literal. Quotes in the table name are doubled.
      DataReaderWrapper reader = this.ExecuteSimpleQuery(new TextBuilder().Append("SELECT ").Append("  null AS TABLE_CATALOG, ").Append("  null AS TABLE_SCHEMA, ").Append("  rfr.rdb$relation_name AS TABLE_NAME, ").Append("  rfr.rdb$field_name AS COLUMN_NAME, ").Append("  null AS COLUMN_DATA_TYPE, ").Append("  fld.rdb$field_sub_type AS COLUMN_SUB_TYPE, ").Append("  CAST(fld.rdb$field_length AS integer) AS COLUMN_SIZE, ").Append("  CAST(fld.rdb$field_precision AS integer) AS NUMERIC_PRECISION, ").Append("  CAST(fld.rdb$field_scale AS integer) AS NUMERIC_SCALE, ").Append("  CAST(fld.rdb$character_length AS integer) AS CHARACTER_MAX_LENGTH, ").Append("  CAST(fld.rdb$field_length AS integer) AS CHARACTER_OCTET_LENGTH, ").Append("  rfr.rdb$field_position AS ORDINAL_POSITION, ").Append("  null AS DOMAIN_CATALOG, ").Append("  null AS DOMAIN_SCHEMA, ").Append("  rfr.rdb$field_source AS DOMAIN_NAME, ").Append("  null AS SYSTEM_DATA_TYPE, ").Append("  rfr.rdb$default_source AS COLUMN_DEFAULT, ").Append("  fld.rdb$computed_source AS COMPUTED_SOURCE, ").Append("  fld.rdb$dimensions AS COLUMN_ARRAY, ").Append("  coalesce(fld.rdb$null_flag, rfr.rdb$null_flag) AS COLUMN_NULLABLE, ").Append("  0 AS IS_READONLY, ").Append("  CASE fld.RDB$FIELD_TYPE ").Append("    WHEN 7 THEN ").Append("      CASE fld.RDB$FIELD_SUB_TYPE ").Append("        WHEN 0 THEN 'SMALLINT' ").Append("        WHEN 1 THEN 'NUMERIC' ").Append("        WHEN 2 THEN 'DECIMAL' ").Append("      END ").Append("    WHEN 8 THEN ").Append("      CASE fld.RDB$FIELD_SUB_TYPE ").Append("        WHEN 0 THEN 'INTEGER' ").Append("        WHEN 1 THEN 'NUMERIC' ").Append("        WHEN 2 THEN 'DECIMAL' ").Append("      END ").Append("    WHEN 9 THEN 'QUAD' ").Append("    WHEN 10 THEN 'FLOAT' ").Append("    WHEN 12 THEN 'DATE' ").Append("    WHEN 13 THEN 'TIME' ").Append("    WHEN 14 THEN 'CHAR' ").Append("    WHEN 16 THEN ").Append("      CASE fld.RDB$FIELD_SUB_TYPE ").Append("        WHEN 0 THEN 'BIGINT' ").Append("        WHEN 1 THEN 'NUMERIC' ").Append("        WHEN 2 THEN 'DECIMAL' ").Append("      END ").Append("    WHEN 27 THEN 'DOUBLE' ").Append("    WHEN 35 THEN 'TIMESTAMP' ").Append("    WHEN 37 THEN 'VARCHAR' ").Append("    WHEN 40 THEN 'CSTRING' ").Append("    WHEN 45 THEN 'BLOB_ID' ").Append("    WHEN 261 THEN 'BLOB SUB_TYPE ' || fld.RDB$FIELD_SUB_TYPE ").Append("    ELSE 'RDB$FIELD_TYPE: ' || fld.RDB$FIELD_TYPE || '?' ").Append("  END FIELD_TYPE, ").Append("  null AS CHARACTER_SET_CATALOG, ").Append("  null AS CHARACTER_SET_SCHEMA, ").Append("  cs.rdb$character_set_name AS CHARACTER_SET_NAME, ").Append("  null AS COLLATION_CATALOG, ").Append("  null AS COLLATION_SCHEMA, ").Append("  coll.rdb$collation_name AS COLLATION_NAME, ").Append("  rfr.rdb$description AS DESCRIPTION, ").Append("  rfr.rdb$identity_type AS IDENTITY_TYPE ").Append("FROM rdb$relation_fields rfr ").Append("  LEFT JOIN rdb$fields fld ON rfr.rdb$field_source = fld.rdb$field_name ").Append("  LEFT JOIN rdb$character_sets cs ON cs.rdb$character_set_id = fld.rdb$character_set_id ").Append("  LEFT JOIN rdb$collations coll ON (coll.rdb$collation_id = fld.rdb$collation_id AND coll.rdb$character_set_id = fld.rdb$character_set_id) ").Append("  LEFT JOIN rdb$types rt ON (rt.RDB$TYPE  = fld.rdb$field_type) ").Append("WHERE rt.rdb$field_name = 'RDB$FIELD_TYPE                 ' AND rfr.rdb$relation_name = '").Append(tableName == null ? null : tableName.Replace("'", "''")).Append("'").ToString(), null);
      return ReadColumns(reader, hashSet, catalog, schemaName, tableName);
   }
   /// <summary>
   /// Returns the columns of the table's PRIMARY KEY constraint, taken from its index segments. A
   /// table without one gives an empty set.
   /// </summary>
   internal override TypedList<String> GetKeyColumnSet(String str1, String str2, String str3) {
      StringBuilder stringBuilder = new StringBuilder();
      TypedList<String> hashSet = new TypedList<String>();
      stringBuilder.Append("SELECT sg.rdb$field_name AS field_name FROM rdb$indices ix ");
      stringBuilder.Append("LEFT JOIN rdb$index_segments sg ON ix.rdb$index_name = sg.rdb$index_name ");
      stringBuilder.Append("LEFT JOIN rdb$relation_constraints rc ON rc.rdb$index_name = ix.rdb$index_name ");
      stringBuilder.Append("WHERE rc.rdb$constraint_type = 'PRIMARY KEY' AND rc.rdb$relation_name = '").Append(str3 == null ? null : str3.Replace("'", "''")).Append("'");
      DataReaderWrapper reader = this.ExecuteSimpleQuery(stringBuilder.ToString(), null);
      while( reader.Read() ) {
         // Field names come space-padded from the system tables, so they are trimmed to match the
         // trimmed column names built in CreateColumnInfo.
         hashSet.Add(StringUtil.TrimValue(reader.GetString("FIELD_NAME")));
      }
      return hashSet;
   }
   protected internal override ColumnMetadata CreateColumnInfo(DataReaderWrapper reader, TypedList<String> hashSet, String str1, String str2, String str3) {
      String str4 = StringUtil.TrimValue(reader.GetStringOrDefault("TABLE_CATALOG", str1));
      String str5 = StringUtil.TrimValue(reader.GetStringOrDefault("TABLE_SCHEMA", str2));
      String str6 = StringUtil.TrimValue(reader.GetStringOrDefault("TABLE_NAME", str3));
      String str7 = StringUtil.TrimValue(reader.GetString("COLUMN_NAME"));
      String str8 = StringUtil.TrimValue(reader.GetString("FIELD_TYPE"));
      int num = GetTypeCode(str8);
      // IDENTITY_TYPE is 0 (ALWAYS) or 1 (BY DEFAULT) for identity columns, null (read as -1) otherwise.
      bool flag = reader.GetInt("IDENTITY_TYPE") >= 0;
      // COLUMN_SIZE falls back to 2000. A type code of 3 then sets it to 1.
      int num2 = reader.GetIntOrDefault("COLUMN_SIZE", 2000);
      String text = "true";
      // The key/value pairs are SystemDataType with the trimmed Firebird type name, and
      // isSearchable, always "true".
      TypedList<String> hashSet2 = new TypedList<String>();
      hashSet2.Add("SystemDataType");
      hashSet2.Add(str8);
      hashSet2.Add("isSearchable");
      hashSet2.Add(text);
      if( num == 3 ) num2 = 1;
      // Unlike the generic ODBC provider, precision and scale come straight from the catalog, with
      // 0 when null. A column is nullable unless its effective null flag is 1. IS_READONLY is
      // always 0 from the query, so no column is read-only.
      return new ColumnMetadata(reader.GetInt("ORDINAL_POSITION"), str4, str5, str6, str7, num, 0, num2, reader.GetIntOrDefault("NUMERIC_PRECISION", 0), reader.GetIntOrDefault("NUMERIC_SCALE", 0), false, true, false, reader.GetInt("COLUMN_NULLABLE") != 1, reader.GetInt("IS_READONLY") == 1, hashSet.Contains(str7), flag, StringUtil.TrimValue(reader.GetString("DESCRIPTION")), null, (IList<String>)hashSet2);
   }
   protected internal override String GetProviderName() {
      return "FireBird";
   }
   protected internal override DataProviderBase CreateDriver(String str1, String str2, SynchronizedTable<String, String> hashtable) {
      return new OdbcStandardDialect();
   }
   /// <summary>
   /// Maps the names produced by the column query to type codes, checked in order. Prefix tests
   /// catch names with a suffix: 'BLOB SUB_TYPE 1' gives 1 and 'CSTRING' gives 16. 'QUAD', the
   /// 'RDB$FIELD_TYPE' fallback text and any other name also give 16.
   /// </summary>
   protected internal override int GetTypeCode(String str) {
      if( StringUtil.StartsWith(str, "SMALLINT", true) ) return 10;
      if( StringUtil.EqualsIgnoreCase("INTEGER", str) ) return 11;
      if( StringUtil.EqualsIgnoreCase("BIGINT", str) ) return 12;
      if( StringUtil.StartsWith(str, "NUMERIC", true) ) return 21;
      if( StringUtil.EqualsIgnoreCase("DECIMAL", str) ) return 7;
      if( StringUtil.EqualsIgnoreCase("FLOAT", str) ) return 15;
      if( StringUtil.EqualsIgnoreCase("DOUBLE", str) ) return 8;
      if( StringUtil.EqualsIgnoreCase("DATE", str) ) return 5;
      if( StringUtil.EqualsIgnoreCase("TIME", str) ) return 17;
      if( StringUtil.EqualsIgnoreCase("TIMESTAMP", str) ) return 6;
      if( StringUtil.StartsWith(str, "VARCHAR", true) || StringUtil.StartsWith(str, "CHAR", true) || StringUtil.StartsWith(str, "CSTRING", true) ) return 16;
      if( StringUtil.EqualsIgnoreCase("BLOB_ID", str) || StringUtil.StartsWith(str, "BLOB SUB_TYPE ", true) ) return 1;
      return 16;
   }
   public static Boolean IsFirebirdProvider(String text) {
      // Only the "System.Data.Odbc:FireBird" prefix is accepted, compared without case. Null or
      // empty text gives false.
      Boolean result = !StringUtil.IsNullOrEmpty(text) && StringUtil.StartsWithIgnoreCase(text, "System.Data.Odbc:FireBird");
      return result;
   }
}
}
