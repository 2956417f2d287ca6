/*
 * Fills the type-information catalog result with one row per data type. DescribeType reads a
 * type's description from TypeRegistry, appends a 19-cell row and returns a message for each type;
 * for code 0 it recurses over a fixed list of 26 codes. AddTypeRows instead appends rows for the
 * TypeInfo entries that SqlTypeTable selects. Both methods cap COLUMN_SIZE at the connection's
 * maximum column size when that maximum is positive. DefineColumns must run first so the rows line
 * up with the 19 columns.
 */
using System;

using System.Text;

namespace QueryEngine
{
    internal sealed class TypeInfoSchema : SchemaTableBase {
        /// <summary>
        /// Supplies the maximum column size that both row builders use to cap COLUMN_SIZE.
        /// </summary>
        private OdbcConnectionSettings settings;
        public override string TableName {
            get {
                return "TypeInfo";
            }
        }
        public TypeInfoSchema(OdbcConnectionSettings connectionSettings) {
            settings = connectionSettings;
        }
        public override void DefineColumns() {
            AddColumn(1, "TYPE_NAME", SchemaColumnType.Text, "TYPE_NAME");
            AddColumn(2, "DATA_TYPE", SchemaColumnType.SmallInt, "DATA_TYPE");
            AddColumn(3, "COLUMN_SIZE", SchemaColumnType.Integer, "COLUMN_SIZE");
            AddColumn(4, "LITERAL_PREFIX", SchemaColumnType.Text, "LITERAL_PREFIX");
            AddColumn(5, "LITERAL_SUFFIX", SchemaColumnType.Text, "LITERAL_SUFFIX");
            AddColumn(6, "CREATE_PARAMS", SchemaColumnType.Text, "CREATE_PARAMS");
            AddColumn(7, "NULLABLE", SchemaColumnType.SmallInt, "NULLABLE");
            AddColumn(8, "CASE_SENSITIVE", SchemaColumnType.SmallInt, "CASE_SENSITIVE");
            AddColumn(9, "SEARCHABLE", SchemaColumnType.SmallInt, "SEARCHABLE");
            AddColumn(10, "UNSIGNED_ATTRIBUTE", SchemaColumnType.SmallInt, "UNSIGNED_ATTRIBUTE");
            AddColumn(11, "FIXED_PREC_SCALE", SchemaColumnType.SmallInt, "FIXED_PREC_SCALE");
            AddColumn(12, "AUTO_UNIQUE_VALUE", SchemaColumnType.SmallInt, "AUTO_UNIQUE_VALUE");
            AddColumn(13, "LOCAL_TYPE_NAME", SchemaColumnType.Text, "LOCAL_TYPE_NAME");
            AddColumn(14, "MINIMUM_SCALE", SchemaColumnType.SmallInt, "MINIMUM_SCALE");
            AddColumn(15, "MAXIMUM_SCALE", SchemaColumnType.SmallInt, "MAXIMUM_SCALE");
            AddColumn(16, "SQL_DATA_TYPE", SchemaColumnType.SmallInt, "SQL_DATA_TYPE");
            AddColumn(17, "SQL_DATETIME_SUB", SchemaColumnType.SmallInt, "SQL_DATETIME_SUB");
            AddColumn(18, "NUM_PREC_RADIX", SchemaColumnType.Integer, "NUM_PREC_RADIX");
            AddColumn(19, "INTERVAL_PRECISION", SchemaColumnType.SmallInt, "INTERVAL_PRECISION");
            this.EnsureRows();
        }
        public string DescribeType(int dataType) {
            System.Text.StringBuilder report = new System.Text.StringBuilder();
            Segment<DataType> entry;
            CellBatch row;
            // Code 0 describes every listed type in turn. Each recursive call adds its own row,
            // and the messages are joined with no separator, so the report holds up to 26
            // sentences.
            if (dataType == 0) {
                report.Append(this.DescribeType(1));
                report.Append(this.DescribeType(12));
                report.Append(this.DescribeType(-1));
                report.Append(this.DescribeType(-8));
                report.Append(this.DescribeType(-9));
                report.Append(this.DescribeType(-10));
                report.Append(this.DescribeType(5));
                report.Append(this.DescribeType(-6));
                report.Append(this.DescribeType(4));
                report.Append(this.DescribeType(-5));
                report.Append(this.DescribeType(7));
                report.Append(this.DescribeType(6));
                report.Append(this.DescribeType(3));
                report.Append(this.DescribeType(8));
                report.Append(this.DescribeType(-7));
                report.Append(this.DescribeType(-2));
                report.Append(this.DescribeType(-3));
                report.Append(this.DescribeType(-4));
                report.Append(this.DescribeType(2));
                report.Append(this.DescribeType(-11));
                report.Append(this.DescribeType(91));
                report.Append(this.DescribeType(92));
                report.Append(this.DescribeType(93));
                report.Append(this.DescribeType(9));
                report.Append(this.DescribeType(10));
                report.Append(this.DescribeType(11));
            } else {
                // A code with no registry entry, or an entry with no source description, adds no
                // row and produces the not-supported message.
                entry = TypeRegistry.Find((DataType)dataType);
                if (entry != null && entry.GetSource() != null) {
                    row = new CellBatch();
                    row.Add((object)entry.GetSource().TypeName);
                    row.Add((object)entry.GetSource().DataType);
                    // A positive maximum caps the size: with a maximum of 8000, a size of
                    // 2147483647 becomes 8000. A maximum of 0 or less leaves the size unchanged.
                    if (settings.GetMaximumColumnSize() > 0 && entry.GetSource().ColumnSize > settings.GetMaximumColumnSize()) {
                        row.Add((object)settings.GetMaximumColumnSize());
                    } else {
                        row.Add((object)entry.GetSource().ColumnSize);
                    }
                    row.Add((object)entry.GetSource().LiteralPrefix);
                    row.Add((object)entry.GetSource().LiteralSuffix);
                    row.Add((object)entry.GetSource().CreateParams);
                    row.Add((object)entry.GetSource().Nullable);
                    row.Add((object)entry.GetSource().CaseSensitive);
                    row.Add((object)entry.GetSource().Searchable);
                    // Optional attributes without a value are written as 0, so the row still has
                    // one cell per column.
                    if (entry.GetSource().UnsignedAttribute.HasValue) {
                        row.Add((object)entry.GetSource().UnsignedAttribute.Value);
                    } else {
                        row.Add((object)0);
                    }
                    row.Add((object)entry.GetSource().FixedPrecScale);
                    if (entry.GetSource().AutoUniqueValue.HasValue) {
                        row.Add((object)entry.GetSource().AutoUniqueValue.Value);
                    } else {
                        row.Add((object)0);
                    }
                    row.Add((object)entry.GetSource().LocalTypeName);
                    if (entry.GetSource().MinimumScale.HasValue) {
                        row.Add((object)entry.GetSource().MinimumScale.Value);
                    } else {
                        row.Add((object)0);
                    }
                    if (entry.GetSource().MaximumScale.HasValue) {
                        row.Add((object)entry.GetSource().MaximumScale.Value);
                    } else {
                        row.Add((object)0);
                    }
                    row.Add((object)entry.GetSource().SqlDataType);
                    if (entry.GetSource().SqlDatetimeSub.HasValue) {
                        row.Add((object)entry.GetSource().SqlDatetimeSub.Value);
                    } else {
                        row.Add((object)0);
                    }
                    if (entry.GetSource().NumPrecRadix.HasValue) {
                        row.Add((object)entry.GetSource().NumPrecRadix.Value);
                    } else {
                        row.Add((object)0);
                    }
                    if (entry.GetSource().IntervalPrecision.HasValue) {
                        row.Add((object)entry.GetSource().IntervalPrecision.Value);
                    } else {
                        row.Add((object)0);
                    }
                    // The row is stored before the message is built, so an added message always
                    // means a row was appended.
                    this.AddRow(row);
                    // The message shows the numeric code, not the type name.
                    report.Append(string.Format("The type '{0}' is added.", (object)dataType));
                } else {
                    report.Append(string.Format("The type '{0}' is not supported.", (object)dataType));
                }
            }
            return report.ToString();
        }
        /// <summary>
        /// Appends one row for each TypeInfo that SqlTypeTable selects for the given code, ODBC
        /// version and connection settings. An empty selection adds no rows. The COLUMN_SIZE cap
        /// uses the settings passed to the constructor, not the connectionSettings argument.
        /// </summary>
        public void AddTypeRows(int typeCode, DataTypeInfo[] types, int odbcVersion, OdbcConnectionSettings connectionSettings) {
            TypeInfo[] selected = SqlTypeTable.SelectTypesByCode(types, typeCode, odbcVersion, connectionSettings);
            CellBatch row;
            int columnSize;
            short searchable;
            foreach (TypeInfo info in selected) {
                row = new CellBatch();
                columnSize = info.GetColumnSize();
                // Same cap rule as DescribeType: it applies only when the maximum is positive and
                // the type's size exceeds it.
                if (settings.GetMaximumColumnSize() > 0 && info.GetColumnSize() > settings.GetMaximumColumnSize()) {
                    columnSize = settings.GetMaximumColumnSize();
                }
                // The ninth cell takes GetMaximumScale, except for data types -1 and -10, where it
                // is 3.
                searchable = info.GetMaximumScale();
                if (info.GetDataType() == -1 || info.GetDataType() == -10) {
                    searchable = 3;
                }
                // Nineteen cells are added in a fixed order to match the columns from
                // DefineColumns. Moving one cell shifts every later column.
                row.Add((object)info.GetTypeName());
                row.Add((object)info.GetDataType());
                row.Add((object)columnSize);
                row.Add((object)info.GetPrefix());
                row.Add((object)info.GetSuffix());
                row.Add((object)info.GetCreateParams());
                row.Add((object)info.GetMinimumScale());
                row.Add((object)info.GetSearchable());
                row.Add((object)searchable);
                row.Add((object)info.GetOptionalScale());
                row.Add((object)info.GetNumericRadix());
                row.Add((object)info.GetOptionalPrecision());
                row.Add((object)info.GetLocalTypeName());
                row.Add((object)info.GetOptionalMinScale());
                row.Add((object)info.GetOptionalMaxScale());
                row.Add((object)info.GetSqlType());
                row.Add((object)info.GetOptionalDisplaySize());
                row.Add((object)info.GetOptionalFixedScale());
                row.Add((object)info.GetOptionalRadix());
                this.AddRow(row);
            }
        }
    }
}
