/*
 * Builds the Columns catalog result by reading source rows, keeping those whose catalog, schema
 * and table pass the filters, and rewriting each into the 18 columns that DefineColumns declares.
 * Type, size, nullability and ordinal values are normalized on the way, using the limits and flags
 * fixed at construction. MatchesFilter decides, for each value, between pattern matching through
 * CatalogPattern and a yM.bR comparison.
 */
namespace eo160p
{
    using System;
    using System.Runtime.CompilerServices;

    internal sealed class ColumnsMetadata : MetadataTable
    {
        /// <summary>
        /// useWideCharTypes is passed to BTJ.F and BTJ.g; convertTypes is passed only to BTJ.F.
        /// </summary>
        private bool useWideCharTypes = false;
        private bool convertTypes = false;
        /// <summary>
        /// Zero lets MatchesFilter use pattern matching; any other value sends all three filters to
        /// yM.bR.
        /// </summary>
        private int metadataId = 0;
        /// <summary>
        /// dynamicSizeLimit and maxColumnSize are ignored when zero or negative; longTextThreshold
        /// is ignored when negative.
        /// </summary>
        private int dynamicSizeLimit = 0;
        private int maxColumnSize = 0;
        private int longTextThreshold = -1;
        /// <summary>
        /// For the catalog filter, pattern matching applies only when this is 3.
        /// </summary>
        private int odbcVersion = 3;
        /// <summary>
        /// These keys are passed as the last AddColumn argument for DATA_TYPE, COLUMN_SIZE,
        /// NULLABLE, IS_NULLABLE, SQL_DATA_TYPE and ORDINAL_POSITION in DefineColumns.
        /// </summary>
        public static string OrdinalPositionKey = "ODBC_COLUMN_TYPE_ORDINAL_POSITION";
        public static string DataTypeKey = "ODBC_COLUMN_TYPE_DATA_TYPE";
        public static string ColumnSizeKey = "ODBC_COLUMN_TYPE_COLUMN_SIZE";
        public static string NullableKey = "ODBC_COLUMN_TYPE_NULLABLE";
        public static string IsNullableKey = "ODBC_COLUMN_TYPE_IS_NULLABLE";
        public static string SqlDataTypeKey = "ODBC_COLUMN_TYPE_SQL_DATA_TYPE";

        public ColumnsMetadata(int dynamicSizeLimit, int maxColumnSize, int longTextThreshold, bool useWideCharTypes, bool convertTypes, int odbcVersion, int metadataId)
        {
            this.dynamicSizeLimit = dynamicSizeLimit;
            this.maxColumnSize = maxColumnSize;
            this.longTextThreshold = longTextThreshold;
            this.useWideCharTypes = useWideCharTypes;
            this.convertTypes = convertTypes;
            this.odbcVersion = odbcVersion;
            this.metadataId = metadataId;
        }

        public void AddColumns(ip reader, string catalog, string schema, string table)
        {
            // Reads until GJ() returns false. Reader positions 0, 1 and 2 are tested against
            // catalog, schema and table, and a null filter accepts any value.
            while (reader.GJ())
            {
                if (this.MatchesFilter(catalog, (string) reader.Gi(0), true) && (this.MatchesFilter(schema, (string) reader.Gi(1), false) && this.MatchesFilter(table, (string) reader.Gi(2), false)))
                {
                    int bufferLength = 0;
                    int precision = 0;
                    int scale = 0;
                    int octetLength = 0;
                    int nullable = 0;
                    string isNullableText = "";
                    int dataType = (int) reader.Gi(4);
                    string typeName = Convert.ToString(reader.Gi(5));
                    // dataType and typeName are passed by ref, so BTJ.F may replace both before
                    // any of the size rules below reads them.
                    BTJ.F(ref dataType, ref typeName, this.odbcVersion, this.useWideCharTypes, this.convertTypes);
                    bool isNullable = true;
                    // If reader position 10 cannot be converted to bool, the column is reported as
                    // nullable ("YES", 1).
                    try
                    {
                        isNullable = Convert.ToBoolean(reader.Gi(10));
                    }
                    catch
                    {
                    }
                    if (isNullable)
                    {
                        isNullableText = "YES";
                        nullable = 1;
                    }
                    else
                    {
                        isNullableText = "NO";
                        nullable = 0;
                    }
                    int columnSize = 0;
                    // A size from BTJ.Q takes precedence. Reader position 6 is used only when that
                    // size is zero or less, and a value there that cannot be converted falls back
                    // to 0x7d0.
                    BTO<BTS> typeInfo = BTJ.H((BTS) dataType);
                    if (typeInfo != null)
                    {
                        columnSize = BTJ.Q(typeInfo.l());
                    }
                    if (columnSize <= 0)
                    {
                        try
                        {
                            columnSize = Convert.ToInt32(reader.Gi(6));
                        }
                        catch
                        {
                            columnSize = 0x7d0;
                        }
                    }
                    // The caps apply in order: maxColumnSize first, then dynamicSizeLimit when
                    // reader position 0x19 is true or unreadable. Example: a size of 10000 with
                    // maxColumnSize 8000 and dynamicSizeLimit 4000 becomes 8000, then 4000.
                    if ((this.maxColumnSize > 0) && (columnSize > this.maxColumnSize))
                    {
                        columnSize = this.maxColumnSize;
                    }
                    bool sizeLimited = true;
                    try
                    {
                        sizeLimited = Convert.ToBoolean(reader.Gi(0x19));
                    }
                    catch
                    {
                    }
                    if ((sizeLimited && (this.dynamicSizeLimit > 0)) && (columnSize > this.dynamicSizeLimit))
                    {
                        columnSize = this.dynamicSizeLimit;
                    }
                    // With longTextThreshold 255, a type-0x10 column of size 4000 is reported as
                    // type -1 named "text". Because this runs before the octet-length check, such
                    // a column keeps octetLength 0.
                    if (((this.longTextThreshold >= 0) && (columnSize > this.longTextThreshold)) && (dataType == 0x10))
                    {
                        dataType = -1;
                        typeName = "text";
                    }
                    // Buffer length is taken from the size at this point, so the precision
                    // increase for type 3 below does not change it.
                    bufferLength = BTJ.g(dataType, columnSize, this.useWideCharTypes);
                    if (dataType == 0x10)
                    {
                        octetLength = bufferLength;
                    }
                    if (dataType == 3)
                    {
                        try
                        {
                            precision = Convert.ToInt32(reader.Gi(0x1a));
                        }
                        catch
                        {
                        }
                        // For type 3 the size is raised to the reported precision when that is
                        // larger; precision or scale that cannot be read stay 0.
                        if (precision > columnSize)
                        {
                            columnSize = precision;
                        }
                        try
                        {
                            scale = Convert.ToInt32(reader.Gi(0x1b));
                        }
                        catch
                        {
                        }
                    }
                    int ordinalPosition = 1;
                    try
                    {
                        // Takes reader position 0x10 plus one, and keeps 1 if it cannot be read.
                        ordinalPosition = Convert.ToInt32(reader.Gi(0x10)) + 1;
                    }
                    catch
                    {
                    }
                    // Values are added in DefineColumns order. dataType fills both DATA_TYPE and
                    // SQL_DATA_TYPE, NUM_PREC_RADIX is always 0, and reader positions 11, 12 and
                    // 14 are passed through unchanged.
                    BvS row = new BvS();
                    row.Add(reader.Gi(0));
                    row.Add(reader.Gi(1));
                    row.Add(reader.Gi(2));
                    row.Add(reader.Gi(3));
                    row.Add(dataType);
                    row.Add(typeName);
                    row.Add(columnSize);
                    row.Add(bufferLength);
                    row.Add(scale);
                    row.Add(0);
                    row.Add(nullable);
                    row.Add(reader.Gi(11));
                    row.Add(reader.Gi(12));
                    row.Add(dataType);
                    row.Add(reader.Gi(14));
                    row.Add(octetLength);
                    row.Add(ordinalPosition);
                    row.Add(isNullableText);
                    this.AddRow(row);
                }
            }
        }

        private bool MatchesFilter(string pattern, string value, bool isCatalog)
        {
            if (pattern == null)
            {
                return true;
            }
            // Single quotes are trimmed from both ends of the pattern and the value; a null value
            // compares as the empty string.
            pattern = pattern.Trim(new char[] { '\'' });
            value = ((value != null) ? value.Trim(new char[] { '\'' }) : string.Empty);
            bool usePattern = false;
            // Example: metadataId 0 with odbcVersion 2 compares the catalog through yM.bR but
            // still pattern-matches schema and table.
            if (this.metadataId == 0)
            {
                if (isCatalog)
                {
                    usePattern = this.odbcVersion == 3;
                }
                else
                {
                    usePattern = true;
                }
            }
            if (usePattern)
            {
                return CatalogPattern.MatchesPattern(pattern, value);
            }
            return yM.bR(pattern, value);
        }

        /// <summary>
        /// Declares the 18 output columns and then creates the row store; AddColumns appends its
        /// values in exactly this order.
        /// </summary>
        public override void DefineColumns()
        {
            this.AddColumn(1, "TABLE_CAT", Bqq.N, "TABLE_CAT");
            this.AddColumn(2, "TABLE_SCHEM", Bqq.N, "TABLE_SCHEM");
            this.AddColumn(3, "TABLE_NAME", Bqq.N, "TABLE_NAME");
            this.AddColumn(4, "COLUMN_NAME", Bqq.N, "COLUMN_NAME");
            this.AddColumn(5, "DATA_TYPE", Bqq.e, DataTypeKey);
            this.AddColumn(6, "TYPE_NAME", Bqq.N, "TYPE_NAME");
            this.AddColumn(7, "COLUMN_SIZE", Bqq.D, ColumnSizeKey);
            this.AddColumn(8, "BUFFER_LENGTH", Bqq.D, "BUFFER_LENGTH");
            this.AddColumn(9, "DECIMAL_DIGITS", Bqq.e, "DECIMAL_DIGITS");
            this.AddColumn(10, "NUM_PREC_RADIX", Bqq.e, "");
            this.AddColumn(11, "NULLABLE", Bqq.e, NullableKey);
            this.AddColumn(12, "REMARKS", Bqq.N, "REMARKS");
            this.AddColumn(13, "COLUMN_DEF", Bqq.N, "");
            this.AddColumn(14, "SQL_DATA_TYPE", Bqq.e, SqlDataTypeKey);
            this.AddColumn(15, "SQL_DATETIME_SUB", Bqq.e, "");
            this.AddColumn(0x10, "CHAR_OCTET_LENGTH", Bqq.D, "CHAR_OCTET_LENGTH");
            this.AddColumn(0x11, "ORDINAL_POSITION", Bqq.D, OrdinalPositionKey);
            this.AddColumn(0x12, "IS_NULLABLE", Bqq.N, IsNullableKey);
            this.InitializeRows();
        }

        [SpecialName]
        public override string GetName()
        {
            // AddColumn also uses this name as the table name for every column.
            return "Columns";
        }
    }
}
