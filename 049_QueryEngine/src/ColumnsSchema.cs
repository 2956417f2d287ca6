/*
 * Builds the catalog result that describes table columns. DefineColumns lays out 18 output
 * columns. Each AddColumnRow call reads the reader's current row, checks it against the catalog,
 * schema and table filters, and derives the ODBC type, size, precision and lengths through
 * SqlTypeTable. It then appends one row whose cells follow the declared column order.
 * MatchesFilter chooses between pattern matching and case-insensitive equality from the ODBC
 * version and metadata-id mode given to the constructor. DefineColumns must run before rows are
 * added so each cell lines up with its column.
 */
using System;

namespace QueryEngine
{
    internal sealed class ColumnsSchema : SchemaTableBase {
        private OdbcConnectionSettings settings;
        /// <summary>
        /// ODBC behaviour version, passed to NormalizeType. When it is 3, MatchesFilter
        /// pattern-matches catalog filters.
        /// </summary>
        private int odbcVersion = 3;
        /// <summary>
        /// Zero turns on pattern matching for filters in MatchesFilter. Any other value forces
        /// case-insensitive equality for every filter.
        /// </summary>
        private int metadataId = 0;
        public ColumnsSchema(OdbcConnectionSettings connectionSettings, int version, int metadataIdMode) {
            settings = connectionSettings;
            odbcVersion = version;
            metadataId = metadataIdMode;
        }
        /// <summary>
        /// Ordinals 1 to 18 fix the order in which AddColumnRow must append cells. EnsureRows then
        /// creates the row list if none exists yet.
        /// </summary>
        public override void DefineColumns() {
            AddColumn(1, "TABLE_CAT", SchemaColumnType.Text, "CatalogName");
            AddColumn(2, "TABLE_SCHEM", SchemaColumnType.Text, "SchemaName");
            AddColumn(3, "TABLE_NAME", SchemaColumnType.Text, "TableName");
            AddColumn(4, "COLUMN_NAME", SchemaColumnType.Text, "ColumnName");
            AddColumn(5, "DATA_TYPE", SchemaColumnType.SmallInt, DataTypeKey);
            AddColumn(6, "TYPE_NAME", SchemaColumnType.Text, "TYPE_NAME");
            AddColumn(7, "COLUMN_SIZE", SchemaColumnType.Integer, ColumnSizeKeyName);
            AddColumn(8, "BUFFER_LENGTH", SchemaColumnType.Integer, "BUFFER_LENGTH");
            AddColumn(9, "DECIMAL_DIGITS", SchemaColumnType.SmallInt, "DECIMAL_DIGITS");
            AddColumn(10, "NUM_PREC_RADIX", SchemaColumnType.SmallInt, "");
            AddColumn(11, "NULLABLE", SchemaColumnType.SmallInt, NullableKey);
            AddColumn(12, "REMARKS", SchemaColumnType.Text, "Description");
            AddColumn(13, "COLUMN_DEF", SchemaColumnType.Text, "");
            AddColumn(14, "SQL_DATA_TYPE", SchemaColumnType.SmallInt, SqlDataTypeKey);
            AddColumn(15, "SQL_DATETIME_SUB", SchemaColumnType.SmallInt, "");
            AddColumn(16, "CHAR_OCTET_LENGTH", SchemaColumnType.Integer, "CHAR_OCTET_LENGTH");
            AddColumn(17, "ORDINAL_POSITION", SchemaColumnType.Integer, OrdinalPositionKey);
            AddColumn(18, "IS_NULLABLE", SchemaColumnType.Text, IsNullableKey);
            this.EnsureRows();
        }
        public void AddColumnRow(DbConnection2 reader, string catalogFilter, string schemaFilter, string tableFilter, bool includeCatalog, bool includeSchema, bool useSourceTypeName, ColumnCollection2 columns, TypeInfo typeInfo) {
            CellBatch row = new CellBatch();
            // Catalog and schema stay null when they are not requested. MatchesFilter treats a
            // null value as an empty string.
            string catalog = includeCatalog ? (string)reader.GetValue(columns.IndexOfColumn("CatalogName", null)) : null;
            string schema = includeSchema ? (string)reader.GetValue(columns.IndexOfColumn("SchemaName", null)) : null;
            string table = (string)reader.GetValue(columns.IndexOfColumn("TableName", null));
            string column = (string)reader.GetValue(columns.IndexOfColumn("ColumnName", null));
            bool isKey, isNullable;
            int ordinal;
            long length;
            int precision, scale, sourceType;
            string sourceTypeName;
            int internalType, odbcType;
            long columnSize;
            int decimalPrecision;
            short decimalDigits;
            long bufferLength, octetLength;
            // The row is skipped when any non-null filter fails to match. A null filter matches
            // everything.
            bool skip = !this.MatchesFilter(catalogFilter, catalog, true) || !this.MatchesFilter(schemaFilter, schema, false) || !this.MatchesFilter(tableFilter, table, false);
            if (!skip) {
                isKey = System.Convert.ToBoolean(reader.GetValue(columns.IndexOfColumn("IsKey", null)));
                isNullable = System.Convert.ToBoolean(reader.GetValue(columns.IndexOfColumn("IsNullable", null)));
                // The reader's ordinal is zero-based and ORDINAL_POSITION is one-based, so a
                // reader ordinal of 0 is reported as 1.
                ordinal = System.Convert.ToInt32(reader.GetValue(columns.IndexOfColumn("Ordinal", null))) + 1;
                length = System.Convert.ToInt64(reader.GetValue(columns.IndexOfColumn("Length", null)));
                precision = System.Convert.ToInt32(reader.GetValue(columns.IndexOfColumn("NumericPrecision", null)));
                scale = System.Convert.ToInt32(reader.GetValue(columns.IndexOfColumn("NumericScale", null)));
                sourceType = (int)reader.GetValue(columns.IndexOfColumn("DataType", null));
                sourceTypeName = (string)reader.GetValue(columns.IndexOfColumn("DataTypeName", null));
                // The source type code is first mapped to an internal code, then normalized for
                // the ODBC version and length. A normalized result of 0 means there is no mapping,
                // and the whole call fails with an exception.
                internalType = SqlTypeTable.LookupRank(CodeKind.Native, CodeKind.Odbc, sourceType, 0);
                odbcType = SqlTypeTable.NormalizeType(internalType, odbcVersion, (int)length, settings);
                if (0 == odbcType) {
                    throw new System.SystemException(ErrorFactory.Format("Invalid data type", new object[0]));
                }
                // Fills the caller-supplied TypeInfo for the normalized type. Its type name,
                // fixed-scale and display-size getters supply cells 6, 10 and 15.
                SqlTypeTable.TryFindType(odbcType, ref typeInfo);
                // Column size starts from either the length or the precision. If normalization
                // changed the type, the size is first computed in terms of the internal type. It
                // is then always recomputed for the ODBC type and finally clamped using the key
                // flag and the settings.
                columnSize = SqlTypeTable.SelectSize(internalType, length, precision);
                if (odbcType != internalType) {
                    columnSize = SqlTypeTable.ComputeLength(NumberType.ColumnSize, internalType, columnSize, precision, scale);
                }
                columnSize = SqlTypeTable.ComputeLength(NumberType.ColumnSize, odbcType, columnSize, precision, scale);
                columnSize = SqlTypeTable.ClampLength(odbcType, columnSize, isKey, settings);
                // Precision and scale are derived from the final column size. Buffer length is
                // derived from size, precision and digits, and ScaleForSize then adjusts it per
                // type.
                decimalPrecision = (int)SqlTypeTable.ComputeLength(NumberType.Precision, odbcType, columnSize, precision, scale);
                decimalDigits = (short)SqlTypeTable.ComputeLength(NumberType.Scale, odbcType, columnSize, decimalPrecision, scale);
                bufferLength = SqlTypeTable.ComputeLength(NumberType.OctetLength, odbcType, columnSize, decimalPrecision, (int)decimalDigits);
                bufferLength = SqlTypeTable.ScaleForSize(odbcType, bufferLength);
                // CHAR_OCTET_LENGTH takes the buffer length only for character, Unicode and binary
                // types. Every other type reports 0.
                octetLength = SqlTypeTable.IsCharType(odbcType) || SqlTypeTable.IsUnicodeType(odbcType) || SqlTypeTable.IsBinaryType(odbcType) ? bufferLength : 0L;
                // Cells are appended in the ordinal order set by DefineColumns. Adding, removing
                // or reordering one cell shifts every later column.
                row.Add((object)catalog);
                row.Add((object)schema);
                row.Add((object)table);
                row.Add((object)column);
                row.Add((object)odbcType);
                row.Add((object)(useSourceTypeName ? sourceTypeName : typeInfo.GetTypeName()));
                // Masking with 2147483647 keeps only the low 31 bits, so the int cast is never
                // negative. For example, 4294967295 becomes 2147483647.
                row.Add((object)(int)(2147483647L & columnSize));
                row.Add((object)(int)(2147483647L & bufferLength));
                row.Add((object)decimalDigits);
                row.Add((object)typeInfo.GetOptionalFixedScale());
                row.Add((object)(isNullable ? 1 : 0));
                row.Add(reader.GetValue(columns.IndexOfColumn("Description", null)));
                row.Add((object)null);
                row.Add((object)odbcType);
                row.Add((object)typeInfo.GetOptionalDisplaySize());
                row.Add((object)(int)(2147483647L & octetLength));
                row.Add((object)ordinal);
                // IS_NULLABLE repeats NULLABLE as text: a nullable column gives 1 and YES, any
                // other gives 0 and NO.
                row.Add((object)(isNullable ? "YES" : "NO"));
                this.AddRow(row);
            }
        }
        /// <summary>
        /// Returns true for a null filter. Otherwise it strips leading and trailing single quotes
        /// from both filter and value. SqlPattern matching is used only in metadata-id mode 0, and
        /// for the catalog only when the ODBC version is 3. For example, under version 2 a catalog
        /// filter 'db' is compared with DB by case-insensitive equality, and it matches.
        /// </summary>
        private bool MatchesFilter(string filter, string value, bool isCatalog) {
            bool usePattern;
            if (filter == null) {
                return true;
            }
            filter = filter.Trim('\'');
            value = value != null ? value.Trim('\'') : string.Empty;
            usePattern = false;
            if (metadataId == 0) {
                if (isCatalog) {
                    usePattern = odbcVersion == 3;
                } else {
                    usePattern = true;
                }
            }
            return usePattern ? SqlPattern.IsMatch(filter, value) : StringUtil.EqualsIgnoreCase(filter, value);
        }
        public override string TableName {
            get {
                return "Columns";
            }
        }
        /// <summary>
        /// These keys are passed as source names to AddColumn for columns whose cell values
        /// AddColumnRow computes rather than reads directly.
        /// </summary>
        public static string DataTypeKey = "ODBC_COLUMN_TYPE_DATA_TYPE";
        public static string SqlDataTypeKey = "ODBC_COLUMN_TYPE_SQL_DATA_TYPE";
        public static string NullableKey = "ODBC_COLUMN_TYPE_NULLABLE";
        public static string IsNullableKey = "ODBC_COLUMN_TYPE_IS_NULLABLE";
        public static string OrdinalPositionKey = "ODBC_COLUMN_TYPE_ORDINAL_POSITION";
        public static string ColumnSizeKeyName = "ODBC_COLUMN_TYPE_COLUMN_SIZE";
    }
}
