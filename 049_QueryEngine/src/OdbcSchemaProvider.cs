/*
 * Provides the generic ODBC flavour of the database layer. It describes tables, views, procedures
 * and columns from ODBC metadata, prints queries with standard OFFSET/FETCH paging, wraps
 * procedure calls in ODBC call escapes, and lists the column types offered for new tables. The
 * FileMaker and Firebird providers derive from it and override the column and type mapping.
 * GetTypeCode turns type names into the numeric codes shared by CreateColumnInfo,
 * CreateProcedureParameterInfo and the type table. CreateDataTypeTable picks its type list by the
 * server's major version.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace QueryEngine {
internal class OdbcSchemaProvider : RealDbConnectionBase {

   public OdbcSchemaProvider(AdapterOptions apiBase) : base(apiBase) {
   }
   public override QueryOptions GetConnectionOptions() {
      // The options are built once and cached in parserOptions, so later calls return the same
      // object.
      if (this.parserOptions == null ) {
         this.parserOptions = new QueryOptions();
         this.parserOptions.Aliases = new String[]{"Database", "Server"};
         this.parserOptions.Verbose = true;
      }
      return this.parserOptions;
   }
   public override TypeNameKey[] GetCatalogs() {
      // Catalogs and schemas are not enumerated here; both lists are always empty.
      TypeNameKey[] cRB = new TypeNameKey[0];
      return cRB;
   }
   public override NamedDescriptor[] GetSchemas(String str) {
      NamedDescriptor[] cRB = new NamedDescriptor[0];
      return cRB;
   }
   protected internal override CacheKey[] GetTablesByType(String str1, String str2, Boolean z) {
      DataReaderWrapper reader;
      // z selects the "Tables" schema collection, otherwise "Views". The restriction array filters
      // by catalog and schema and leaves the object name unrestricted.
      if( z ) reader = new DataReaderWrapper(Connection.GetSchema("Tables", new String[]{str1, str2, null}));
      else reader = new DataReaderWrapper(Connection.GetSchema("Views", new String[]{str1, str2, null}));
      return ReadTables(reader, str1, str2, z);
   }
   public override String GetQueryString(IQueryNode node) {
      String str = null;
      if( node is QueryBlock ) {
         QueryBlock block = (QueryBlock)node;
         // The block is printed with the driver's dialect and the identifier settings from
         // CreateIdentifierCase. Paging is then appended as plain text.
         FormulaPrinter printer = FormulaPrinter.Create(driver.GetSqlDialectOptions());
         printer.SetIdentifierCase(identifierCase);
         printer.Visit(block);
         str = printer.GetText();
         // Offset 10 with fetch 5 gives "<select> OFFSET 10 ROWS FETCH FIRST 5 ROWS ONLY". A fetch
         // alone gives "FETCH FIRST 5 ROWS ONLY", and an offset alone gives "OFFSET 10 ROWS".
         if( block.GetFetchClause() != null && block.GetOffsetClause() != null ) {
            str = StringUtil.FormatMessage("{0} OFFSET {1} ROWS FETCH FIRST {2} ROWS ONLY", str, block.GetOffsetValue().ToString(), ((ColumnSource)block).GetFetchValue().ToString());
         }
         else if( block.GetFetchClause() != null ) {
            str = StringUtil.FormatMessage("{0} FETCH FIRST {1} ROWS ONLY", str, ((ColumnSource)block).GetFetchValue().ToString());
         }
         else if( block.GetOffsetClause() != null ) {
            str = StringUtil.FormatMessage("{0} OFFSET {1} ROWS", str, block.GetOffsetValue().ToString());
         }
      }
      else {
         // Nodes other than query blocks are printed by the base class without these paging
         // clauses.
         str = base.GetQueryString(node);
      }
      return str;
   }
   protected internal override String GetSpecificCatalog(DataReaderWrapper reader) {
      String str = reader.GetString("PROCEDURE_CAT");
      return str;
   }
   protected internal override String GetCatalogName(DataReaderWrapper reader) {
      String str = reader.GetString("TABLE_CAT");
      return str;
   }
   protected internal override String GetSchemaName(DataReaderWrapper reader) {
      String str = reader.GetString("TABLE_SCHEM");
      return str;
   }
   protected internal override ModuleDescriptor CreateProcedureInfo(DataReaderWrapper reader, String str1, String str2) {
      String str3 = reader.GetStringOrDefault("PROCEDURE_SCHEM", str2);
      // Procedures in the sys schema, matched without case, are left out by returning null.
      if( StringUtil.EqualsIgnoreCase("sys", str3) ) return null;
      String str4 = reader.GetString("PROCEDURE_NAME");
      // The last two characters of the name are cut off. The length comes from the trimmed name,
      // and a name shorter than two characters throws.
      return new ModuleDescriptor(str1, str3, str4.Trim().Substring(0, str4.Trim().Length - 2), (String)null, (String)null, (IList<String>)null);
   }
   protected internal override ScanSettings CreateProcedureParameterInfo(DataReaderWrapper reader, String str1, String str2, String str3) {
      String str4 = reader.GetString("PROCEDURE_NAME");
      // As in CreateProcedureInfo, the name is trimmed and its last two characters cut. This
      // happens before the sys check, so it runs for every row.
      str4 = str4.Trim().Substring(0, str4.Trim().Length - 2);
      String str5 = reader.GetStringOrDefault("PROCEDURE_SCHEM", str2);
      if( StringUtil.EqualsIgnoreCase("sys", str5) ) return null;
      String str6 = reader.GetString("COLUMN_NAME");
      int num = GetTypeCode(reader.GetString("TYPE_NAME"));
      int num2 = reader.GetInt("COLUMN_SIZE");
      // Type code 3 always gets size 1, the same rule applied to table columns.
      if( num == 3 ) num2 = 1;
      int num3 = reader.GetInt("COLUMN_TYPE");
      // A COLUMN_TYPE of 5 is recorded as 3, and the first character of the parameter name is
      // removed.
      if( num3 == 5 ) {
         num3 = 3;
         str6 = str6.Substring(1);
      }
      int num4  = reader.GetInt("ORDINAL_POSITION");
      // The qualified name brackets each part and puts "@" before the parameter. Catalog db,
      // schema s, procedure p and parameter x give "[db].[s].[p].[@x]".
      return new ScanSettings(num4, StringUtil.FormatMessage("[{0}].[{1}].[{2}].[@{3}]", str1, str5, str4, str6), str1, str5, str4, str6, num3, num, num2, ColumnTypeMapper.GetPrecision(num, num2), reader.GetInt("NUM_PREC_RADIX"), false, false, RealDbConnectionBase.GetTypeNameForCode(num), null, null);
   }
   protected internal override ColumnMetadata CreateColumnInfo(DataReaderWrapper reader, TypedList<String> hashSet, String str1, String str2, String str3) {
      String str4 = reader.GetStringOrDefault("TABLE_CAT", str1);
      String str5 = reader.GetStringOrDefault("TABLE_SCHEM", str2);
      String str6 = reader.GetStringOrDefault("TABLE_NAME", str3);
      String str7 = reader.GetString("COLUMN_NAME");
      String str8 = reader.GetString("TYPE_NAME");
      int num = GetTypeCode(str8);
      // A column counts as an identity column only when SS_IS_IDENTITY is present and greater than
      // 0.
      bool flag = reader.GetIntOrDefault("SS_IS_IDENTITY", 0) > 0;
      int num2 = reader.GetIntOrDefault("COLUMN_SIZE", 2000);
      String str9 = GetIsSearchable(-99, reader.GetString("data_type"));
      TypedList<String> hashSet2 = new TypedList<String>();
      hashSet2.Add("SystemDataType");
      hashSet2.Add(str8);
      hashSet2.Add("isSearchable");
      hashSet2.Add(str9);
      // Columns with type code 3 get size 1 whatever COLUMN_SIZE says.
      if( num == 3 ) num2 = 1;
      // Precision is derived from the type code and size by ColumnTypeMapper. Nullability parses
      // IS_NULLABLE and falls back to false when it cannot be parsed.
      return new ColumnMetadata(reader.GetInt("ORDINAL_POSITION"), str4, str5, str6, str7, num, 0, num2, ColumnTypeMapper.GetPrecision(num, num2), reader.GetInt("NUM_PREC_RADIX"), false, true, false, StringUtil.ParseBoolean(reader.GetString("IS_NULLABLE"), false), reader.GetBoolean("ISREADONLY"), hashSet.Contains(str7), flag, null, null, hashSet2);
   }
   /// <summary>
   /// Builds the list of types offered for new columns. Each entry's Length holds the same number
   /// GetTypeCode returns for that name (varchar 16, bit 3, int 11, date 5). DefaultValue is the
   /// DDL text, with {0} and {1} filled by the values named in Caption.
   /// </summary>
   protected internal override CellBatch CreateDataTypeTable() {
      CellBatch result = new CellBatch();
      int num = 0;
      try {
         num = GetServerVersion().Major;
      }
      catch( Exception ex ) {
         // On failure num stays 0, which selects the older type set in every version branch below.
         this.LogFormatted(RealDbConnectionBase.WarningLogLevel, "[ODBC] Retrieveing server version is failed. Error:{0}", new String[]{StringUtil.GetErrorMessage(ex)});
      }
      ConnectionOptions varcharType = new ConnectionOptions();
      varcharType.Name = "varchar";
      varcharType.Length = 16;
      varcharType.Scale = 4000;
      varcharType.DefaultValue = "varchar({0})";
      varcharType.Caption = "length";
      varcharType.Description = "VARCHAR";
      varcharType.IsEnabled = false;
      varcharType.IsVisible = true;
      varcharType.Format = null;
      varcharType.Category = null;
      result.Add(varcharType);
      // A major version above 8 adds an unbounded varchar next to varchar(4000), offers binary and
      // varbinary instead of image, and offers separate date and time instead of datetime. Version
      // 9 yields 14 entries; version 8 or a failed lookup yields 12.
      if( num > 8 ) {
         ConnectionOptions varcharMaxType = new ConnectionOptions();
         varcharMaxType.Name = "varchar";
         varcharMaxType.Length = 16;
         varcharMaxType.Scale = 2147483647;
         varcharMaxType.DefaultValue = "varchar";
         varcharMaxType.Caption = "max length";
         varcharMaxType.Description = "VARCHAR";
         varcharMaxType.IsEnabled = true;
         varcharMaxType.IsVisible = true;
         varcharMaxType.Format = null;
         varcharMaxType.Category = null;
         result.Add(varcharMaxType);
      }
      ConnectionOptions bitType = new ConnectionOptions();
      bitType.Name = "bit";
      bitType.Length = 3;
      bitType.Scale = 1;
      bitType.DefaultValue = "bit";
      bitType.Caption = null;
      bitType.Description = "BIT";
      bitType.IsEnabled = true;
      bitType.IsVisible = true;
      bitType.Format = null;
      bitType.Category = null;
      result.Add(bitType);
      if( num > 8 ) {
         ConnectionOptions binaryType = new ConnectionOptions();
         binaryType.Name = "binary";
         binaryType.Length = 1;
         binaryType.Scale = 1000;
         binaryType.DefaultValue = "binary({0})";
         binaryType.Caption = "length";
         binaryType.Description = "BINARY";
         binaryType.IsEnabled = false;
         binaryType.IsVisible = true;
         binaryType.Format = null;
         binaryType.Category = null;
         result.Add(binaryType);
         ConnectionOptions blobType = new ConnectionOptions();
         blobType.Name = "varbinary";
         blobType.Length = 1;
         blobType.Scale = 2147483647;
         blobType.DefaultValue = "varbinary";
         blobType.Caption = "length";
         blobType.Description = "BINARY";
         blobType.IsEnabled = true;
         blobType.IsVisible = true;
         blobType.Format = null;
         blobType.Category = null;
         result.Add(blobType);
      }
      else {
         ConnectionOptions blobType = new ConnectionOptions();
         blobType.Name = "image";
         blobType.Length = 1;
         blobType.Scale = 2147483647;
         blobType.DefaultValue = "image";
         blobType.Caption = null;
         blobType.Description = "BINARY";
         blobType.IsEnabled = true;
         blobType.IsVisible = true;
         blobType.Format = null;
         blobType.Category = null;
         result.Add(blobType);
      }
      ConnectionOptions bigintType = new ConnectionOptions();
      bigintType.Name = "bigint";
      bigintType.Length = 12;
      bigintType.Scale = 19;
      bigintType.DefaultValue = "bigint";
      bigintType.Caption = null;
      bigintType.Description = "BIGINT";
      bigintType.IsEnabled = true;
      bigintType.IsVisible = true;
      bigintType.Format = null;
      bigintType.Category = null;
      result.Add(bigintType);
      ConnectionOptions intType = new ConnectionOptions();
      intType.Name = "int";
      intType.Length = 11;
      intType.Scale = 10;
      intType.DefaultValue = "int";
      intType.Caption = null;
      intType.Description = "INTEGER";
      intType.IsEnabled = true;
      intType.IsVisible = true;
      intType.Format = null;
      intType.Category = null;
      result.Add(intType);
      ConnectionOptions smallintType = new ConnectionOptions();
      smallintType.Name = "smallint";
      smallintType.Length = 10;
      smallintType.Scale = 5;
      smallintType.DefaultValue = "smallint";
      smallintType.Caption = null;
      smallintType.Description = "SMALLINT";
      smallintType.IsEnabled = true;
      smallintType.IsVisible = true;
      smallintType.Format = null;
      smallintType.Category = null;
      result.Add(smallintType);
      ConnectionOptions floatType = new ConnectionOptions();
      floatType.Name = "float";
      floatType.Length = 15;
      floatType.Scale = 24;
      floatType.DefaultValue = "float({0})";
      floatType.Caption = "precision";
      floatType.Description = "FLOAT";
      floatType.IsEnabled = true;
      floatType.IsVisible = true;
      floatType.Format = null;
      floatType.Category = null;
      result.Add(floatType);
      ConnectionOptions doubleType = new ConnectionOptions();
      // The DOUBLE entry is also written as float. It differs from FLOAT only in its code and its
      // precision bound, 53 against 24.
      doubleType.Name = "float";
      doubleType.Length = 8;
      doubleType.Scale = 53;
      doubleType.DefaultValue = "float({0})";
      doubleType.Caption = "precision";
      doubleType.Description = "DOUBLE";
      doubleType.IsEnabled = true;
      doubleType.IsVisible = true;
      doubleType.Format = null;
      doubleType.Category = null;
      result.Add(doubleType);
      ConnectionOptions decimalType = new ConnectionOptions();
      decimalType.Name = "decimal";
      decimalType.Length = 7;
      decimalType.Scale = 38;
      decimalType.DefaultValue = "decimal({0},{1})";
      decimalType.Caption = "precision, scale";
      decimalType.Description = "DECIMAL";
      decimalType.IsEnabled = true;
      decimalType.IsVisible = false;
      // Only the decimal entry sets Format and Category, and it is the only entry marked not
      // visible.
      decimalType.Format = "38";
      decimalType.Category = "0";
      result.Add(decimalType);
      if( num > 8 ) {
         ConnectionOptions dateType = new ConnectionOptions();
         dateType.Name = "date";
         dateType.Length = 5;
         dateType.Scale = 3;
         dateType.DefaultValue = "date";
         dateType.Caption = null;
         dateType.Description = "DATE";
         dateType.IsEnabled = true;
         dateType.IsVisible = true;
         dateType.Format = null;
         dateType.Category = null;
         result.Add(dateType);
         ConnectionOptions timeType = new ConnectionOptions();
         timeType.Name = "time";
         timeType.Length = 17;
         timeType.Scale = 5;
         timeType.DefaultValue = "time";
         timeType.Caption = null;
         timeType.Description = "TIME";
         timeType.IsEnabled = true;
         timeType.IsVisible = true;
         timeType.Format = null;
         timeType.Category = null;
         result.Add(timeType);
      }
      else {
         ConnectionOptions dateType = new ConnectionOptions();
         dateType.Name = "datetime";
         dateType.Length = 5;
         dateType.Scale = 3;
         dateType.DefaultValue = "datetime";
         dateType.Caption = null;
         dateType.Description = "DATE";
         dateType.IsEnabled = true;
         dateType.IsVisible = true;
         dateType.Format = null;
         dateType.Category = null;
         result.Add(dateType);
         ConnectionOptions timeType = new ConnectionOptions();
         timeType.Name = "datetime";
         timeType.Length = 17;
         timeType.Scale = 5;
         timeType.DefaultValue = "datetime";
         timeType.Caption = null;
         timeType.Description = "TIME";
         timeType.IsEnabled = true;
         timeType.IsVisible = true;
         timeType.Format = null;
         timeType.Category = null;
         result.Add(timeType);
      }
      ConnectionOptions timestampType = new ConnectionOptions();
      timestampType.Name = "timestamp";
      timestampType.Length = 6;
      timestampType.Scale = 8;
      timestampType.DefaultValue = "timestamp";
      timestampType.Caption = null;
      timestampType.Description = "TIMESTAMP";
      timestampType.IsEnabled = true;
      timestampType.IsVisible = true;
      timestampType.Format = null;
      timestampType.Category = null;
      result.Add(timestampType);
      return result;
   }
   /// <summary>
   /// Wraps the text in ODBC escape braces. Text already starting with "?" or "call", ignoring case
   /// and leading spaces, is only wrapped. Anything else is taken as a procedure name and turned
   /// into a CALL.
   /// </summary>
   protected internal override String PrepareQueryText(String text, DataValueCollection parameterCollection) {
      String text2 = null;
      String lowered = StringUtil.ToLower(text.Trim());
      if( !lowered.StartsWith("?") && !lowered.StartsWith("call") ) {
         String text3 = "";
         String text4 = "";
         if( parameterCollection != null ) {
            for( int i = 0; i < parameterCollection.GetCount(); i++ ) {
               // A parameter named RETURN_VALUE with scale 3 becomes the "? = " prefix, and every
               // other parameter adds one "?". With RETURN_VALUE plus two others and text "proc",
               // the result is "{? = CALL proc(?,?)}".
               if( parameterCollection.GetAt(i).GetScale() == 3 && StringUtil.EqualsIgnoreCase(parameterCollection.GetAt(i).GetName(), "RETURN_VALUE") ) {
                  text3 = "? = ";
               }
               else {
                  text4 += "?,";
               }
            }
            // The trailing comma is cut and the list is put in parentheses. With no other
            // parameters no parentheses are written, giving "{CALL proc}".
            if( !StringUtil.IsNullOrEmpty(text4) ) {
               text4 = "(" + StringUtil2.Substring(text4, 0, text4.Length - 1) + ")";
            }
         }
         text2 = text3 + "CALL " + text + text4;
      }
      else {
         text2 = text;
      }
      String text5 = "{" + text2 + "}";
      return text5;
   }
   protected internal override String GetProviderName() {
      return "ODBC";
   }
   protected internal override String BuildConnectionString(SynchronizedTable<String, String> hashtable) {
      return null;
   }
   protected internal override DataProviderBase CreateDriver(String str1, String str2, SynchronizedTable<String, String> hashtable) {
      return new SqlStandardDialect2(str1);
   }
   protected internal override DdlTypeRewriter CreateMetaDataFormat() {
      return new DdlTypeRewriter(this, false, false);
   }
   /// <summary>
   /// Values read from the reader are passed through without conversion.
   /// </summary>
   protected internal override Object ConvertValue(Object obj, int i, int i2) {
      return obj;
   }
   /// <summary>
   /// Names are matched without case, and "varchar" is matched as a prefix. "binary" and
   /// "container" both give 1, and any unlisted name gives 16, the same code as varchar.
   /// </summary>
   protected internal override int GetTypeCode(String str) {
      if( StringUtil.StartsWith(str, "varchar", true) ) return 16;
      if( StringUtil.EqualsIgnoreCase("decimal", str) ) return 7;
      if( StringUtil.EqualsIgnoreCase("date", str) ) return 5;
      if( StringUtil.EqualsIgnoreCase("time", str) ) return 17;
      if( StringUtil.EqualsIgnoreCase("timestamp", str) ) return 6;
      if( StringUtil.EqualsIgnoreCase("binary", str) || StringUtil.EqualsIgnoreCase("container", str) ) return 1;
      if( StringUtil.EqualsIgnoreCase("int", str) ) return 11;
      if( StringUtil.EqualsIgnoreCase("bigint", str) ) return 12;
      if( StringUtil.EqualsIgnoreCase("bit", str) ) return 3;
      return 16;
   }


   /// <summary>
   /// True for any text starting with "System.Data.Odbc", ignoring case. This also covers the
   /// FileMaker and FireBird prefixes checked by the derived providers.
   /// </summary>
   public static Boolean CreateException(String text) {
      Boolean result = !StringUtil.IsNullOrEmpty(text) && StringUtil.StartsWithIgnoreCase(text, "System.Data.Odbc");
      return result;
   }


   protected internal override ReplacementTemplate CreateIdentifierCase() {
      ReplacementTemplate template = base.CreateIdentifierCase();
      // Same settings as the FileMaker provider: "?" parameter markers, unquoted identifiers and
      // no catalog prefix.
      template.SetParameterMarker("?");
      template.SetQuoteIdentifiers(false);
      template.SetUseCatalog(false);
      return template;
   }
}
}
