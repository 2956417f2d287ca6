/*
 * Builds the Columns catalog table. DefineColumns declares eighteen output columns, and
 * BuildColumnRow turns the current row of an IResultReader into one output row, but only when its
 * catalog, schema and table names pass the caller's patterns. The source type code is mapped from
 * the Internal to the Odbc binding kind through AttributeMapper, which also derives the size,
 * precision, scale and buffer figures. The ODBC version and match mode given to the constructor
 * steer both the type mapping and the pattern comparison. Rows collect in the MetadataTable base,
 * which later serves them through ExecuteQuery.
 */
using System;

namespace Compression
{
  internal sealed class ColumnsTable : MetadataTable
  {
    private DriverKeywords keywords;
    private int odbcVersion = 3;
    private int matchMode = 0;
    /// <summary>
    /// These are the source names that DefineColumns passes for the derived columns.
    /// ColumnSizeColumnKey holds the same text as SpecialColumnsTable.ColumnSizeKey.
    /// </summary>
    public static string DataTypeKey = "ODBC_COLUMN_TYPE_DATA_TYPE";
    public static string SqlDataTypeKey = "ODBC_COLUMN_TYPE_SQL_DATA_TYPE";
    public static string NullableKey = "ODBC_COLUMN_TYPE_NULLABLE";
    public static string IsNullableKey = "ODBC_COLUMN_TYPE_IS_NULLABLE";
    public static string OrdinalPositionKey = "ODBC_COLUMN_TYPE_ORDINAL_POSITION";
    public static string ColumnSizeColumnKey = "ODBC_COLUMN_TYPE_COLUMN_SIZE";
    public ColumnsTable(DriverKeywords keywords, int odbcVersion, int matchMode)
    {
      this.keywords = keywords;
      this.odbcVersion = odbcVersion;
      this.matchMode = matchMode;
    }
    public override string GetTableName()
    {
      string str = "Columns";
      return str;
    }
    public override void DefineColumns()
    {
      // The order of these calls fixes the column order, and BuildColumnRow adds its eighteen
      // values in that same order.
      this.AddColumn(1, "TABLE_CAT", imc.N, "CatalogName");
      this.AddColumn(2, "TABLE_SCHEM", imc.N, "SchemaName");
      this.AddColumn(3, "TABLE_NAME", imc.N, "TableName");
      this.AddColumn(4, "COLUMN_NAME", imc.N, "ColumnName");
      this.AddColumn(5, "DATA_TYPE", imc.M, ColumnsTable.DataTypeKey);
      this.AddColumn(6, "TYPE_NAME", imc.N, "TYPE_NAME");
      this.AddColumn(7, "COLUMN_SIZE", imc.A, ColumnsTable.ColumnSizeColumnKey);
      this.AddColumn(8, "BUFFER_LENGTH", imc.A, "BUFFER_LENGTH");
      this.AddColumn(9, "DECIMAL_DIGITS", imc.M, "DECIMAL_DIGITS");
      this.AddColumn(10, "NUM_PREC_RADIX", imc.M, "");
      this.AddColumn(11, "NULLABLE", imc.M, ColumnsTable.NullableKey);
      this.AddColumn(12, "REMARKS", imc.N, "Description");
      this.AddColumn(13, "COLUMN_DEF", imc.N, "");
      this.AddColumn(14, "SQL_DATA_TYPE", imc.M, ColumnsTable.SqlDataTypeKey);
      this.AddColumn(15, "SQL_DATETIME_SUB", imc.M, "");
      this.AddColumn(16, "CHAR_OCTET_LENGTH", imc.A, "CHAR_OCTET_LENGTH");
      this.AddColumn(17, "ORDINAL_POSITION", imc.A, ColumnsTable.OrdinalPositionKey);
      this.AddColumn(18, "IS_NULLABLE", imc.N, ColumnsTable.IsNullableKey);
      this.EnsureRows();
    }
    public void BuildColumnRow(IResultReader reader, string catalogPattern, string schemaPattern, string tablePattern, bool includeCatalog, bool includeSchema, bool useSourceTypeName, ColumnFilter columns, ColumnInfo4 typeInfo)
    {
      BatchPartList row = new BatchPartList();
      // Catalog and schema stay null when their include flag is false. MatchesPattern then
      // compares the pattern with an empty string.
      string catalog = includeCatalog ? (string) reader.GetValue(columns.Q("CatalogName", null)) : null;
      string schema = includeSchema ? (string) reader.GetValue(columns.Q("SchemaName", null)) : null;
      string table = (string) reader.GetValue(columns.Q("TableName", null));
      string column = (string) reader.GetValue(columns.Q("ColumnName", null));
      // Filtering happens before the remaining fields are read. A rejected row therefore never
      // reaches the type mapping or its exception.
      bool flag1 = this.MatchesPattern(catalogPattern, catalog, true) && this.MatchesPattern(schemaPattern, schema, false) && this.MatchesPattern(tablePattern, table, false);
      if (!flag1)
        return;
      bool isKey = Convert.ToBoolean(reader.GetValue(columns.Q("IsKey", null)));
      bool isNullable = Convert.ToBoolean(reader.GetValue(columns.Q("IsNullable", null)));
      // Adds one to the reader's value, so a source ordinal of 0 is reported as ORDINAL_POSITION
      // 1.
      int ordinal = Convert.ToInt32(reader.GetValue(columns.Q("Ordinal", null))) + 1;
      long length = Convert.ToInt64(reader.GetValue(columns.Q("Length", null)));
      int precision = Convert.ToInt32(reader.GetValue(columns.Q("NumericPrecision", null)));
      int scale = Convert.ToInt32(reader.GetValue(columns.Q("NumericScale", null)));
      int sourceType = (int) reader.GetValue(columns.Q("DataType", null));
      string typeName = (string) reader.GetValue(columns.Q("DataTypeName", null));
      // Mapping takes two steps: G converts the source type to the Odbc kind, then D picks the
      // reported type from that code, the ODBC version, the length and the keywords. A zero from D
      // aborts before any value is added to the row.
      int typeCode = AttributeMapper.G(BindKind.Internal, BindKind.Odbc, sourceType, 0);
      int odbcType = AttributeMapper.D(typeCode, this.odbcVersion, (int) length, this.keywords);
      if (0 == odbcType)
        throw new SystemException(ResourceFormatter.a("Invalid data type", new object[0]));
      // Q fills typeInfo for the chosen type. TYPE_NAME, NUM_PREC_RADIX and SQL_DATETIME_SUB below
      // are all read from it.
      AttributeMapper.Q(odbcType, ref typeInfo);
      // Each step feeds the next. The size from j is first adjusted under the intermediate code,
      // but only if it differs from the final type. It is then adjusted under the final type, and
      // o may change it again based on isKey and the keywords.
      long columnSize = AttributeMapper.j(typeCode, length, precision);
      if (odbcType != typeCode)
        columnSize = AttributeMapper.a(imP.ColumnSize, typeCode, columnSize, precision, scale);
      columnSize = AttributeMapper.a(imP.ColumnSize, odbcType, columnSize, precision, scale);
      columnSize = AttributeMapper.o(odbcType, columnSize, isKey, this.keywords);
      // Precision, decimal digits and buffer length are all derived from the final column size.
      // Scale uses the derived precision, not the reader's.
      int columnPrecision = (int) AttributeMapper.a(imP.Precision, odbcType, columnSize, precision, scale);
      short decimalDigits = (short) AttributeMapper.a(imP.Scale, odbcType, columnSize, columnPrecision, scale);
      long bufferLength = AttributeMapper.a(imP.BufferLength, odbcType, columnSize, columnPrecision, (int) decimalDigits);
      bufferLength = AttributeMapper.y(odbcType, bufferLength);
      // CHAR_OCTET_LENGTH reuses the buffer length only when i, T or X holds for the type;
      // otherwise it is 0.
      long octetLength = AttributeMapper.i(odbcType) || AttributeMapper.T(odbcType) || AttributeMapper.X(odbcType) ? bufferLength : 0L;
      row.Add((object) catalog);
      row.Add((object) schema);
      row.Add((object) table);
      row.Add((object) column);
      row.Add((object) odbcType);
      // Uses the source's own type name when useSourceTypeName is set, otherwise the name held in
      // typeInfo.
      row.Add((object) (useSourceTypeName ? typeName : typeInfo.e()));
      // The mask keeps the low 31 bits so the int is never negative. For example, -1 becomes
      // 2147483647 and 0x100000005 becomes 5.
      row.Add((object) (int) (0x7FFFFFFFL & columnSize));
      row.Add((object) (int) (0x7FFFFFFFL & bufferLength));
      row.Add((object) decimalDigits);
      row.Add((object) typeInfo.Vc());
      row.Add((object) (isNullable ? 1 : 0));
      row.Add(reader.GetValue(columns.Q("Description", null)));
      row.Add((object) null);
      // SQL_DATA_TYPE repeats the DATA_TYPE value.
      row.Add((object) odbcType);
      row.Add((object) typeInfo.Vr());
      row.Add((object) (int) (0x7FFFFFFFL & octetLength));
      row.Add((object) ordinal);
      row.Add((object) (isNullable ? "YES" : "NO"));
      this.AddRow(row);
    }

    /// <summary>
    /// A null pattern matches everything. Otherwise both strings lose surrounding single quotes,
    /// and a null value is compared as an empty string.
    /// </summary>
    private bool MatchesPattern(string pattern, string value, bool isCatalog)
    {
      bool exactMatch;
      bool result;
      if (pattern == null)
      {
        result = true;
      }
      else
      {
        pattern = pattern.Trim('\'');
        value = value == null ? string.Empty : value.Trim('\'');
        exactMatch = false;
        // Only match mode 0 selects SqlFactory.P: always for schema and table, and for the catalog
        // only under ODBC version 3. Every other case goes to StringUtil.HV.
        if (this.matchMode == 0)
        {
          if (isCatalog)
            exactMatch = this.odbcVersion == 3;
          else
            exactMatch = true;
        }
        if (exactMatch)
          result = SqlFactory.P(pattern, value);
        else
          result = StringUtil.HV(pattern, value);
      }
      return result;
    }
  }
}
