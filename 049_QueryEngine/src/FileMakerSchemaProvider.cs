/*
 * Describes FileMaker tables and result sets over ODBC by specializing the generic ODBC provider.
 * GetColumns reads the FileMaker_Fields catalog and passes each row through the inherited
 * ReadColumns to CreateColumnInfo, which builds the column record. GetSchemaColumns describes
 * query results from the reader itself. ReadValue pulls binary values in chunks. The driver choice
 * and identifier settings decide how SQL is written for this source.
 */
using System;
using System.Data;
using System.IO;
namespace QueryEngine {
internal class FileMakerSchemaProvider : OdbcSchemaProvider {

   public FileMakerSchemaProvider(AdapterOptions apiBase) : base(apiBase) {
   }
   public override ColumnMetadata[] GetColumns(String catalog, String schemaName, String tableName) {
      // Summary and Calculated fields are flagged read-only by the query itself (ISREADONLY 1).
      // Every other field class gives 0.
      String text = "SELECT ROWID, TableName as TABLE_NAME, FieldName as COLUMN_NAME, FieldType as DATA_TYPE, CASE FieldClass WHEN 'Summary' THEN 1 WHEN 'Calculated' THEN 1 ELSE 0 END AS ISREADONLY FROM FileMaker_Fields";
      if( tableName != null ) {
         // Single quotes are doubled, so O'Hara becomes 'O''Hara' inside the literal. With a null
         // table name no filter is added and fields of every table are listed.
         text = text + " WHERE TableName = '" + tableName.Replace("'", "''") + "'";
      }
      DataReaderWrapper reader = this.ExecuteSimpleQuery(text, new DataValueCollection());
      // An empty key set is passed, so no column is marked as a key.
      return ReadColumns(reader, new TypedList<String>(), catalog, schemaName, tableName);
   }
   /// <summary>
   /// Catalog and schema are passed as null, and ROWID stands in as the column ordinal.
   /// </summary>
   protected internal override ColumnMetadata CreateColumnInfo(DataReaderWrapper reader, TypedList<String> hashSet, String str1, String str2, String str3) {
      String str4 = reader.GetStringOrDefault("TABLE_NAME", str3);
      String str5 = reader.GetString("COLUMN_NAME");
      String str6 = reader.GetString("DATA_TYPE");
      int num = GetTypeCode(str6);
      // COLUMN_SIZE falls back to 2000 when the row has none. A type code of 3 then forces the
      // size to 1.
      int num2 = reader.GetIntOrDefault("COLUMN_SIZE", 2000);
      // The property list holds key/value pairs in order: SystemDataType with the raw FileMaker
      // type name, then isSearchable, which is fixed to true.
      TypedList<String> hashSet2 = new TypedList<String>();
      hashSet2.Add("SystemDataType");
      hashSet2.Add(str6);
      hashSet2.Add("isSearchable");
      hashSet2.Add("true");
      if( num == 3 ) num2 = 1;
      return new ColumnMetadata(reader.GetInt("ROWID"), null, null, str4, str5, num, 0, num2, ColumnTypeMapper.GetPrecision(num, num2), reader.GetInt("NUM_PREC_RADIX"), false, true, false, StringUtil.ParseBoolean(reader.GetString("IS_NULLABLE"), false), reader.GetBoolean("ISREADONLY"), hashSet.Contains(str5), false, null, null, hashSet2);
   }
   protected internal override TypedList<ExtendedDescriptor> GetSchemaColumns(IDataReader iDataReader, IQueryNode node) {
      int num = iDataReader.FieldCount;
      TypedList<ExtendedDescriptor> descriptors = new TypedList<ExtendedDescriptor>();
      for( int i = 0; i < num; i++ ) {
         int num2 = i;
         String text = null;
         String text2 = null;
         String text3 = null;
         String text4 = null;
         // Table, schema and column names come from the query node only when it has exactly one
         // table source per result field. Otherwise they stay null.
         if( node != null && node.GetTableSources() != null && node.GetTableSources().GetCount() == num ) {
            QueryField field = RealDbConnectionBase.GetTableAt(node, i);
            if( field != null ) {
               text = field.GetSchemaName();
               text2 = field.GetTableName();
               text3 = field.GetColumnName();
               text4 = text3;
            }
         }
         String name = iDataReader.GetName(num2);
         int num3;
         try {
            Type fieldType = iDataReader.GetFieldType(num2);
            num3 = (int)ColumnBinder.ToTypeCode(fieldType);
         }
         catch( Exception ) {
            // A field whose .NET type cannot be read or mapped gets type code 1.
            num3 = 1;
         }
         // Every result column gets ordinal -1 and size 2000, and uses the reader's field name as
         // both its name and its label.
         descriptors.Add(new ExtendedDescriptor(-1, "", "", text3, text4, name, name, num3, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null));
      } 
      return descriptors;
   }
   public static Boolean GetParameterDirection(String text) {
      // True when the text starts, ignoring case, with "System.Data.Odbc:FileMaker" or
      // "FileMaker". Null or empty text gives false.
      Boolean result = !StringUtil.IsNullOrEmpty(text) && (StringUtil.StartsWithIgnoreCase(text, "System.Data.Odbc:FileMaker") || StringUtil.StartsWithIgnoreCase(text, "FileMaker"));
      return result;
   }
   protected internal override String GetProviderName() {
      return "FileMaker";
   }
   protected internal override Object ReadValue(IDataReader iDataReader, int num, int num2) {
      // Type code 1 values are copied 4096 bytes at a time, each GetBytes call starting at the
      // running offset, until a call returns 0. A 10000-byte value takes reads of 4096, 4096 and
      // 1808, then a final 0.
      if( num2 == 1 ) {
         try {
            using( MemoryStream memoryStream = new MemoryStream() ) {
               Byte[] array = new Byte[4096];
               long num3 = 0L;
               long num4 = 0L;
               num4 = iDataReader.GetBytes(num, num3, array, 0, 4096);
               while( num4 > 0L ) {
                  memoryStream.Write(array, 0, (int)num4);
                  num3 += num4;
                  num4 = iDataReader.GetBytes(num, num3, array, 0, 4096);
               }
               return memoryStream.ToArray();
            }
         }
         catch( Exception ) {
            // If the chunked read fails on a database null, null is returned. Any other failure
            // falls through to the base reader.
            if( iDataReader.IsDBNull(num) ) {
               return null;
            }
         }
      }
      return base.ReadValue(iDataReader, num, num2);
   }
   protected internal override DataProviderBase CreateDriver(String str1, String str2, SynchronizedTable<String, String> hashtable) {
      return new OdbcStandardDialectVariant();
   }
   protected internal override ReplacementTemplate CreateIdentifierCase() {
      ReplacementTemplate template = base.CreateIdentifierCase();
      // Parameters are written as "?", identifiers are left unquoted, and no catalog prefix is
      // emitted.
      template.SetParameterMarker("?");
      template.SetQuoteIdentifiers(false);
      template.SetUseCatalog(false);
      return template;
   }
}
}
