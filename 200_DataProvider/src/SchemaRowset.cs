/*
 * Builds the fixed-shape metadata result sets (tables, statistics, special columns, procedures,
 * foreign and primary keys, procedure columns, columns, type info) and two cursor types. Each
 * SchemaRowset subclass names itself through RowsetName and declares its columns in DefineColumns
 * via AddColumn. It then receives rows through AddRow or InsertRow, whose values must follow that
 * column order. Execute turns the collected columns and rows into a ResultSet by querying a
 * derived table. ColumnsRowset and TypeInfoRowset compute row values from type-mapping helpers and
 * connection settings. CursorWrapper adds a before-first position on top of an inner ResultSet,
 * and ByteCursor tracks a read position in a byte array.
 */
using System;
using System.Text;

namespace DataProvider
{
    internal abstract class SchemaRowset
    {
        protected SchemaRowset()
        {
        }

        /// <summary>
        /// The name is used as both table names of every column that AddColumn declares, so it must
        /// be stable before DefineColumns runs.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public abstract string RowsetName();

        /// <summary>
        /// Implementations call AddColumn with ordinals from 1 upward and finish with EnsureRows.
        /// The column order they set is the value order each added row must follow.
        /// </summary>
        public abstract void DefineColumns();

        public void SetConnection(IDatabaseEx database)
        {
            this.connection = database;
        }

        /// <summary>
        /// Creates the row list lazily, so a rowset with no rows still hands Execute a non-null
        /// empty list.
        /// </summary>
        protected void EnsureRows()
        {
            if (result_table == null)
            {
                result_table = new ResultList<TypeMappingList>();
            }
        }

        /// <summary>
        /// The 1-based ordinal is stored 0-based, so ordinal 1 becomes 0. The Wpf kind picks the
        /// type code and flags: brh gives 11 with flag 4, bru gives 10 with 2, brN gives 16 with
        /// 512, and brm gives 5 with none. Any other kind falls back to 16 with no flags. The
        /// column is recorded under name for both its names and RowsetName() for both table names.
        /// </summary>
        protected void AddColumn(int ordinal, string name, Wpf type, string orignal_name)
        {
            int bd_type;
            int bd_flags = 0;
            switch (type)
            {
                case Wpf.brh:
                    bd_type = 11;
                    bd_flags = 4;
                    break;
                case Wpf.bru:
                    bd_type = 10;
                    bd_flags = 2;
                    break;
                case Wpf.brN:
                    bd_type = 16;
                    bd_flags = 512;
                    break;
                case Wpf.brm:
                    bd_type = 5;
                    break;
                default:
                    bd_type = 16;
                    break;
            }
            ExtendedSettings c = new ExtendedSettings(
                    ordinal - 1,
                    string.Empty,
                    string.Empty,
                    RowsetName(),
                    RowsetName(),
                    name,
                    name,
                    bd_type,
                    0,
                    bd_flags,
                    bd_flags,
                    0,
                    false,
                    false,
                    false,
                    true,
                    true,
                    false,
                    false,
                    string.Empty,
                    string.Empty,
                    new RecordList2<string>()
            );
            // Columns are appended in call order, so DefineColumns must call AddColumn in ordinal
            // order for rows to line up.
            column_info.r(c);
        }

        /// <summary>
        /// Each row's values must match the declared columns one to one and in order.
        /// </summary>
        public void AddRow(TypeMappingList row)
        {
            if (result_table == null)
            {
                EnsureRows();
            }
            result_table.Add(row);
        }

        /// <summary>
        /// Places the row at index instead of appending it. The index is handed to ResultList.U
        /// unchecked.
        /// </summary>
        public void InsertRow(TypeMappingList row, int index)
        {
            if (result_table == null)
            {
                EnsureRows();
            }
            result_table.U(row, index);
        }

        /// <summary>
        /// Requires DefineColumns to have run, since column_info is filled only through AddColumn.
        /// Each column contributes a ColumnExpression built from its GetPassword() value. These
        /// become the select list of a derived table named "__DUMMY_TABLE__", and QueryBuilder runs
        /// it against the given database with the collected rows as data.
        /// </summary>
        public ResultSet Execute(IDatabaseEx database)
        {
            ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
            foreach (ConnectionSettings5 column in column_info.H().I())
            {
                columns.Add(new ColumnExpression(column.GetPassword()));
            }
            DerivedTable table = new DerivedTable((SqlDialect)null);
            table.ac(columns);
            table.yu(QualifiedName.Begin("__DUMMY_TABLE__").U());
            QueryBuilder query = new QueryBuilder(database, null).W(column_info.ToArray(), result_table).r(null, new WCW(column_info), table, false);
            ResultSet result = query.U();
            return result;
        }

        /// <summary>
        /// Filled by AddColumn in call order and read by Execute. It is never cleared, so calling
        /// DefineColumns twice declares every column twice.
        /// </summary>
        private ColumnInfoCollection column_info = new ColumnInfoCollection();
        private ResultList<TypeMappingList> result_table = null;
        private IDatabaseEx connection = null;
    }

    internal sealed class TablesRowset : SchemaRowset
    {
        [System.Runtime.CompilerServices.SpecialName]
        public override string RowsetName()
        {
            string r = "Tables";
            return r;
        }

        public override void DefineColumns()
        {
            AddColumn(1, "TABLE_CAT", Wpf.brN, "catalogname");
            AddColumn(2, "TABLE_SCHEM", Wpf.brN, "schemaname");
            AddColumn(3, "TABLE_NAME", Wpf.brN, "tablename");
            // The TABLE_TYPE column is declared with TableTypeKey as its last argument instead of
            // a literal, so that public value is what this call receives.
            AddColumn(4, "TABLE_TYPE", Wpf.brN, TableTypeKey);
            AddColumn(5, "REMARKS", Wpf.brN, "");
            EnsureRows();
        }

        /// <summary>
        /// Public mutable statics. A change made elsewhere affects every later DefineColumns call.
        /// </summary>
        public static string TableTypeKey = "ODBC_TABLE_TYPE";
        public static string TableType = "TABLE";
        public static string ViewType = "VIEW";
    }

    internal sealed class StatisticsRowset : SchemaRowset
    {
        [System.Runtime.CompilerServices.SpecialName]
        public override string RowsetName()
        {
            string r = "Statistics";
            return r;
        }

        public override void DefineColumns()
        {
            AddColumn(1, "TABLE_CAT", Wpf.brN, "CatalogName");
            AddColumn(2, "TABLE_SCHEM", Wpf.brN, "SchemaName");
            AddColumn(3, "TABLE_NAME", Wpf.brN, "TableName");
            AddColumn(4, "NON_UNIQUE", Wpf.bru, "NON_UNIQUE");
            AddColumn(5, "INDEX_QUALIFIER", Wpf.brN, "");
            AddColumn(6, "INDEX_NAME", Wpf.brN, "INDEX_NAME");
            AddColumn(7, "TYPE", Wpf.bru, "TYPE");
            AddColumn(8, "ORDINAL_POSITION", Wpf.bru, "Ordinal");
            AddColumn(9, "COLUMN_NAME", Wpf.brN, "ColumnName");
            AddColumn(10, "ASC_OR_DESC", Wpf.brN, "");
            AddColumn(11, "CARDINALITY", Wpf.brh, "CARDINALITY");
            AddColumn(12, "PAGES", Wpf.brh, "PAGES");
            AddColumn(13, "FILTER_CONDITION", Wpf.brN, "FILTER_CONDITION");
            EnsureRows();
        }
    }

    internal sealed class SpecialColumnsRowset : SchemaRowset
    {
        [System.Runtime.CompilerServices.SpecialName]
        public override string RowsetName()
        {
            string r = "SpecialColumns";
            return r;
        }

        public override void DefineColumns()
        {
            AddColumn(1, "SCOPE", Wpf.bru, "SCOPE");
            AddColumn(2, "COLUMN_NAME", Wpf.brN, "ColumnName");
            AddColumn(3, "DATA_TYPE", Wpf.bru, "DataType");
            AddColumn(4, "TYPE_NAME", Wpf.brN, "DataTypeName");
            // COLUMN_SIZE receives the shared ColumnSizeKey value, which matches
            // ColumnsRowset.ColumnSizeKeyName.
            AddColumn(5, "COLUMN_SIZE", Wpf.brh, ColumnSizeKey);
            AddColumn(6, "BUFFER_LENGTH", Wpf.brh, "BUFFER_LENGTH");
            AddColumn(7, "DECIMAL_DIGITS", Wpf.bru, "NumericScale");
            AddColumn(8, "PSEUDO_COLUMN", Wpf.bru, "PSEUDO_COLUMN");
            EnsureRows();
        }

        public static string ColumnSizeKey = "ODBC_COLUMN_TYPE_COLUMN_SIZE";
    }

    internal sealed class ProceduresRowset : SchemaRowset
    {
        [System.Runtime.CompilerServices.SpecialName]
        public override string RowsetName()
        {
            string r = "Procedures";
            return r;
        }

        public override void DefineColumns()
        {
            AddColumn(1, "PROCEDURE_CAT", Wpf.brN, "PROCEDURE_CAT");
            AddColumn(2, "PROCEDURE_SCHEM", Wpf.brN, "PROCEDURE_SCHEM");
            AddColumn(3, "PROCEDURE_NAME", Wpf.brN, "PROCEDURE_NAME");
            AddColumn(4, "NUM_INPUT_PARAMS", Wpf.brN, "");
            AddColumn(5, "NUM_OUTPUT_PARAMS", Wpf.brN, "");
            AddColumn(6, "NUM_RESULT_SETS", Wpf.brN, "");
            AddColumn(7, "REMARKS", Wpf.brN, "");
            AddColumn(8, "PROCEDURE_TYPE", Wpf.bru, "PROCEDURE_TYPE");
            EnsureRows();
        }
    }

    internal sealed class ForeignKeysRowset : SchemaRowset
    {
        [System.Runtime.CompilerServices.SpecialName]
        public override string RowsetName()
        {
            string r = "ForeignKeys";
            return r;
        }

        public override void DefineColumns()
        {
            AddColumn(1, "PKTABLE_CAT", Wpf.brN, "PKTABLE_CAT");
            AddColumn(2, "PKTABLE_SCHEM", Wpf.brN, "PKTABLE_SCHEM");
            AddColumn(3, "PKTABLE_NAME", Wpf.brN, "PKTABLE_NAME");
            AddColumn(4, "PKCOLUMN_NAME", Wpf.brN, "PKCOLUMN_NAME");
            AddColumn(5, "FKTABLE_CAT", Wpf.brN, "FKTABLE_CAT");
            AddColumn(6, "FKTABLE_SCHEM", Wpf.brN, "FKTABLE_SCHEM");
            AddColumn(7, "FKTABLE_NAME", Wpf.brN, "FKTABLE_NAME");
            AddColumn(8, "FKCOLUMN_NAME", Wpf.brN, "FKCOLUMN_NAME");
            AddColumn(9, "KEY_SEQ", Wpf.bru, "KEY_SEQ");
            AddColumn(10, "UPDATE_RULE", Wpf.bru, "UPDATE_RULE");
            AddColumn(11, "DELETE_RULE", Wpf.bru, "DELETE_RULE");
            AddColumn(12, "FK_NAME", Wpf.brN, "FK_NAME");
            AddColumn(13, "PK_NAME", Wpf.brN, "PK_NAME");
            AddColumn(14, "DEFERRABILITY", Wpf.bru, "DEFERRABILITY");
            EnsureRows();
        }
    }

    internal sealed class PrimaryKeysRowset : SchemaRowset
    {
        [System.Runtime.CompilerServices.SpecialName]
        public override string RowsetName()
        {
            string r = "PrimaryKeys";
            return r;
        }

        public override void DefineColumns()
        {
            AddColumn(1, "TABLE_CAT", Wpf.brN, "CatalogName");
            AddColumn(2, "TABLE_SCHEM", Wpf.brN, "SchemaName");
            AddColumn(3, "TABLE_NAME", Wpf.brN, "TableName");
            AddColumn(4, "COLUMN_NAME", Wpf.brN, "ColumnName");
            AddColumn(5, "KEY_SEQ", Wpf.bru, "KEY_SEQ");
            AddColumn(6, "PK_NAME", Wpf.brN, "PK_NAME");
            EnsureRows();
        }
    }

    internal sealed class ProcedureColumnsRowset : SchemaRowset
    {
        [System.Runtime.CompilerServices.SpecialName]
        public override string RowsetName()
        {
            string r = "ProcedureColumns";
            return r;
        }

        public override void DefineColumns()
        {
            AddColumn(1, "PROCEDURE_CAT", Wpf.brN, "PROCEDURE_CAT");
            AddColumn(2, "PROCEDURE_SCHEM", Wpf.brN, "PROCEDURE_SCHEM");
            AddColumn(3, "PROCEDURE_NAME", Wpf.brN, "PROCEDURE_NAME");
            AddColumn(4, "COLUMN_NAME", Wpf.brN, "COLUMN_NAME");
            AddColumn(5, "COLUMN_TYPE", Wpf.bru, "COLUMN_TYPE");
            AddColumn(6, "DATA_TYPE", Wpf.bru, "DATA_TYPE");
            AddColumn(7, "TYPE_NAME", Wpf.brN, "TYPE_NAME");
            AddColumn(8, "COLUMN_SIZE", Wpf.brh, "COLUMN_SIZE");
            AddColumn(9, "BUFFER_LENGTH", Wpf.brh, "BUFFER_LENGTH");
            AddColumn(10, "DECIMAL_DIGITS", Wpf.bru, "scale");
            AddColumn(11, "NUM_PREC_RADIX", Wpf.bru, "");
            AddColumn(12, "NULLABLE", Wpf.bru, "NULLABLE");
            AddColumn(13, "REMARKS", Wpf.brN, "description");
            AddColumn(14, "COLUMN_DEF", Wpf.brN, "");
            AddColumn(15, "SQL_DATA_TYPE", Wpf.bru, "SQL_DATA_TYPE");
            AddColumn(16, "SQL_DATETIME_SUB", Wpf.bru, "");
            AddColumn(17, "CHAR_OCTET_LENGTH", Wpf.brh, "");
            AddColumn(18, "ORDINAL_POSITION", Wpf.brh, "ORDINAL_POSITION");
            AddColumn(19, "IS_NULLABLE", Wpf.brN, "IS_NULLABLE");
            EnsureRows();
        }
    }

    internal sealed class ColumnsRowset : SchemaRowset
    {
        private ConnectionSettings3 settings;
        private int odbc_version = 3;
        private int metadata_id = 0;
        /// <summary>
        /// odbc_version and metadata_id only steer DoWildcardMatch, and settings feeds the
        /// type-mapping calls in AddColumnRow.
        /// </summary>
        public ColumnsRowset(ConnectionSettings3 settings, int odbc_version, int metadata_id)
        {
            this.settings = settings;
            this.odbc_version = odbc_version;
            this.metadata_id = metadata_id;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public override string RowsetName()
        {
            string r = "Columns";
            return r;
        }

        public override void DefineColumns()
        {
            AddColumn(1, "TABLE_CAT", Wpf.brN, "CatalogName");
            AddColumn(2, "TABLE_SCHEM", Wpf.brN, "SchemaName");
            AddColumn(3, "TABLE_NAME", Wpf.brN, "TableName");
            AddColumn(4, "COLUMN_NAME", Wpf.brN, "ColumnName");
            AddColumn(5, "DATA_TYPE", Wpf.bru, DataTypeKey);
            AddColumn(6, "TYPE_NAME", Wpf.brN, "TYPE_NAME");
            AddColumn(7, "COLUMN_SIZE", Wpf.brh, ColumnSizeKeyName);
            AddColumn(8, "BUFFER_LENGTH", Wpf.brh, "BUFFER_LENGTH");
            AddColumn(9, "DECIMAL_DIGITS", Wpf.bru, "DECIMAL_DIGITS");
            AddColumn(10, "NUM_PREC_RADIX", Wpf.bru, "");
            AddColumn(11, "NULLABLE", Wpf.bru, NullableKey);
            AddColumn(12, "REMARKS", Wpf.brN, "Description");
            AddColumn(13, "COLUMN_DEF", Wpf.brN, "");
            AddColumn(14, "SQL_DATA_TYPE", Wpf.bru, SqlDataTypeKey);
            AddColumn(15, "SQL_DATETIME_SUB", Wpf.bru, "");
            AddColumn(16, "CHAR_OCTET_LENGTH", Wpf.brh, "CHAR_OCTET_LENGTH");
            AddColumn(17, "ORDINAL_POSITION", Wpf.brh, OrdinalPositionKey);
            AddColumn(18, "IS_NULLABLE", Wpf.brN, IsNullableKey);
            EnsureRows();
        }

        /// <summary>
        /// Reads the current row of result_set by looking each source column up by name in
        /// column_info. It appends one 18-value row, in DefineColumns order, only when catalog,
        /// schema and table all pass DoWildcardMatch. type_info is replaced by reference with the
        /// entry for the mapped type. Its values supply the type name, NUM_PREC_RADIX and
        /// SQL_DATETIME_SUB.
        /// </summary>
        public void AddColumnRow(ResultSet result_set, string catalog, string schema, string table, bool has_catalog, bool has_schema, bool use_native_type_name, ColumnInfoCollection column_info, WSZ type_info)
        {
            TypeMappingList row = new TypeMappingList();
            // Without catalog or schema support the value is null. DoWildcardMatch then matches it
            // as an empty string, so a non-null pattern other than a wildcard form fails.
            string table_catalog = has_catalog ? (string)result_set.GetValue(column_info.FindOrdinal("CatalogName", null)) : null;
            string table_schema = has_schema ? (string)result_set.GetValue(column_info.FindOrdinal("SchemaName", null)) : null;
            // These casts throw InvalidCastException when the source column holds a non-string
            // that is not null.
            string table_name = (string)result_set.GetValue(column_info.FindOrdinal("TableName", null));
            string column_name = (string)result_set.GetValue(column_info.FindOrdinal("ColumnName", null));

            if (DoWildcardMatch(catalog, table_catalog, true))
            {
                if (DoWildcardMatch(schema, table_schema, false))
                {
                    if (DoWildcardMatch(table, table_name, false))
                    {
                        bool is_key = Convert.ToBoolean(result_set.GetValue(column_info.FindOrdinal("IsKey", null)));
                        bool is_nullable = Convert.ToBoolean(result_set.GetValue(column_info.FindOrdinal("IsNullable", null)));
                        // The source ordinal is 0-based and ORDINAL_POSITION is 1-based, so 0
                        // becomes 1.
                        int ordinal = Convert.ToInt32(result_set.GetValue(column_info.FindOrdinal("Ordinal", null))) + 1;
                        long length = Convert.ToInt64(result_set.GetValue(column_info.FindOrdinal("Length", null)));
                        int numeric_precision = Convert.ToInt32(result_set.GetValue(column_info.FindOrdinal("NumericPrecision", null)));
                        int numeric_scale = Convert.ToInt32(result_set.GetValue(column_info.FindOrdinal("NumericScale", null)));
                        // A direct unbox, which throws unless the stored value is a boxed int
                        // exactly.
                        int ov_type = (int)result_set.GetValue(column_info.FindOrdinal("DataType", null));
                        string ov_type_name = (string)result_set.GetValue(column_info.FindOrdinal("DataTypeName", null));
                        int sr_type = TypeMapper.U(WSm.Provider, WSm.Odbc, ov_type, 0);
                        // The provider type code is mapped first with TypeMapper.U, then narrowed
                        // through TypeMapper.C by ODBC version, length and settings. A result of 0
                        // aborts the whole row with a SystemException.
                        int dst_type = TypeMapper.C(sr_type, odbc_version, (int)length, settings);
                        if (0 == dst_type)
                        {
                            throw new System.SystemException(ErrorFactory5.q("Invalid data type", new object[0]));
                        }
                        TypeMapper.U(dst_type, ref type_info);
                        // The size is derived in stages: TypeMapper.g from the source type, length
                        // and precision, then TypeMapper.U with WSy.ColumnSize for the source type
                        // (only when it differs from the target), then for the target type, then
                        // TypeMapper.g with is_key and settings.
                        long column_size = TypeMapper.g(sr_type, length, numeric_precision);
                        if (dst_type != sr_type)
                        {
                            column_size = TypeMapper.U(
                                    WSy.ColumnSize,
                                    sr_type,
                                    column_size,
                                    numeric_precision,
                                    numeric_scale);
                        }
                        column_size = TypeMapper.U(
                                WSy.ColumnSize,
                                dst_type,
                                column_size,
                                numeric_precision,
                                numeric_scale);
                        column_size = TypeMapper.g(dst_type, column_size, is_key, settings);
                        // Precision, scale and buffer length each come from TypeMapper.U with a
                        // different WSy selector. Each step feeds on the previous result, so their
                        // order matters.
                        int column_length = (int)TypeMapper.U(
                                WSy.Precision,
                                dst_type,
                                column_size,
                                numeric_precision,
                                numeric_scale);
                        short decimal_digits = (short)TypeMapper.U(
                                WSy.Scale,
                                dst_type,
                                column_size,
                                column_length,
                                numeric_scale);
                        long buffer_length = TypeMapper.U(
                                WSy.BufferLength,
                                dst_type,
                                column_size,
                                column_length,
                                decimal_digits);
                        buffer_length = TypeMapper.r(dst_type, buffer_length);
                        // CHAR_OCTET_LENGTH repeats buffer_length when any of the three TypeMapper
                        // tests holds for the target type, and is 0 otherwise.
                        long char_octet_length = TypeMapper.U(dst_type) ||
                            TypeMapper.r(dst_type) ||
                            TypeMapper.C(dst_type) ? buffer_length : 0;
                        row.Add(table_catalog);
                        row.Add(table_schema);
                        row.Add(table_name);
                        row.Add(column_name);
                        row.Add(dst_type);
                        row.Add(
                                use_native_type_name ? ov_type_name : type_info.r()
                        );
                        // The mask clears the sign bit and keeps the low 31 bits. A long -1
                        // becomes 2147483647, and 0x100000005 becomes 5.
                        row.Add((int)(0x7fffffff & column_size));
                        row.Add((int)(0x7fffffff & buffer_length));
                        row.Add(decimal_digits);
                        row.Add(type_info.rd());
                        row.Add(is_nullable ? 1 : 0);
                        row.Add(result_set.GetValue(column_info.FindOrdinal("Description", null)));
                        // COLUMN_DEF is always null in this rowset.
                        row.Add(null);
                        // SQL_DATA_TYPE repeats the mapped DATA_TYPE value.
                        row.Add(dst_type);
                        row.Add(type_info.rP());
                        row.Add((int)(0x7fffffff & char_octet_length));
                        row.Add(ordinal);
                        row.Add(is_nullable ? "YES" : "NO");
                        AddRow(row);
                    }
                }
            }
        }

        /// <summary>
        /// A null pattern matches everything. Both strings lose leading and trailing single quotes,
        /// so "'dbo'" becomes "dbo", and a null value is compared as empty. When metadata_id is 0,
        /// CommandFactory.H is used, except that catalogs use it only under ODBC version 3. All
        /// other cases use StringUtil.tA.
        /// </summary>
        private bool DoWildcardMatch(string pattern, string value, bool is_catalog)
        {
            bool r;
            if (pattern == null)
            {
                r = true;
            }
            else
            {
                string wildcard = pattern.Trim(new char[] { '\'' });
                string string_1 = value != null ? value.Trim(new char[] { '\'' }) : string.Empty;
                bool with_properformting = false;
                if (metadata_id == 0)
                {
                    if (is_catalog)
                    {
                        with_properformting = odbc_version == 3;
                    }
                    else
                    {
                        with_properformting = true;
                    }
                }
                if (with_properformting)
                {
                    r = CommandFactory.H(wildcard, string_1);
                }
                else
                {
                    r = StringUtil.tA(wildcard, string_1);
                }
            }
            return r;
        }

        /// <summary>
        /// Public mutable statics passed as the last AddColumn argument for their columns. Changing
        /// one changes what every later DefineColumns call receives.
        /// </summary>
        public static string DataTypeKey = "ODBC_COLUMN_TYPE_DATA_TYPE";
        public static string SqlDataTypeKey = "ODBC_COLUMN_TYPE_SQL_DATA_TYPE";
        public static string NullableKey = "ODBC_COLUMN_TYPE_NULLABLE";
        public static string IsNullableKey = "ODBC_COLUMN_TYPE_IS_NULLABLE";
        public static string OrdinalPositionKey = "ODBC_COLUMN_TYPE_ORDINAL_POSITION";
        public static string ColumnSizeKeyName = "ODBC_COLUMN_TYPE_COLUMN_SIZE";
    }

    internal sealed class TypeInfoRowset : SchemaRowset
    {
        private ConnectionSettings3 settings;
        [System.Runtime.CompilerServices.SpecialName]
        public override string RowsetName()
        {
            string r = "TypeInfo";
            return r;
        }

        public TypeInfoRowset(ConnectionSettings3 settings)
        {
            this.settings = settings;
        }

        public override void DefineColumns()
        {
            AddColumn(1, "TYPE_NAME", Wpf.brN, "TYPE_NAME");
            AddColumn(2, "DATA_TYPE", Wpf.bru, "DATA_TYPE");
            AddColumn(3, "COLUMN_SIZE", Wpf.brh, "COLUMN_SIZE");
            AddColumn(4, "LITERAL_PREFIX", Wpf.brN, "LITERAL_PREFIX");
            AddColumn(5, "LITERAL_SUFFIX", Wpf.brN, "LITERAL_SUFFIX");
            AddColumn(6, "CREATE_PARAMS", Wpf.brN, "CREATE_PARAMS");
            AddColumn(7, "NULLABLE", Wpf.bru, "NULLABLE");
            AddColumn(8, "CASE_SENSITIVE", Wpf.bru, "CASE_SENSITIVE");
            AddColumn(9, "SEARCHABLE", Wpf.bru, "SEARCHABLE");
            AddColumn(10, "UNSIGNED_ATTRIBUTE", Wpf.bru, "UNSIGNED_ATTRIBUTE");
            AddColumn(11, "FIXED_PREC_SCALE", Wpf.bru, "FIXED_PREC_SCALE");
            AddColumn(12, "AUTO_UNIQUE_VALUE", Wpf.bru, "AUTO_UNIQUE_VALUE");
            AddColumn(13, "LOCAL_TYPE_NAME", Wpf.brN, "LOCAL_TYPE_NAME");
            AddColumn(14, "MINIMUM_SCALE", Wpf.bru, "MINIMUM_SCALE");
            AddColumn(15, "MAXIMUM_SCALE", Wpf.bru, "MAXIMUM_SCALE");
            AddColumn(16, "SQL_DATA_TYPE", Wpf.bru, "SQL_DATA_TYPE");
            AddColumn(17, "SQL_DATETIME_SUB", Wpf.bru, "SQL_DATETIME_SUB");
            AddColumn(18, "NUM_PREC_RADIX", Wpf.brh, "NUM_PREC_RADIX");
            AddColumn(19, "INTERVAL_PRECISION", Wpf.bru, "INTERVAL_PRECISION");
            EnsureRows();
        }

        /// <summary>
        /// Adds one 19-value row for data_type and returns a message saying whether the type was
        /// added or is not supported. A code of 0 recurses over a fixed list of 26 codes. Their
        /// messages are joined with no separator, and a row is added for each code that WCk.r
        /// knows.
        /// </summary>
        public string DescribeType(int data_type)
        {
            StringBuilder sb = new StringBuilder();
            TypedParameter<WCG> info;
            TypeMappingList row;
            string r;
            if (data_type == 0)
            {
                sb.Append(DescribeType(1));
                sb.Append(DescribeType(12));
                sb.Append(DescribeType(-1));
                sb.Append(DescribeType(-8));
                sb.Append(DescribeType(-9));
                sb.Append(DescribeType(-10));
                sb.Append(DescribeType(5));
                sb.Append(DescribeType(-6));
                sb.Append(DescribeType(4));
                sb.Append(DescribeType(-5));
                sb.Append(DescribeType(7));
                sb.Append(DescribeType(6));
                sb.Append(DescribeType(3));
                sb.Append(DescribeType(8));
                sb.Append(DescribeType(-7));
                sb.Append(DescribeType(-2));
                sb.Append(DescribeType(-3));
                sb.Append(DescribeType(-4));
                sb.Append(DescribeType(2));
                sb.Append(DescribeType(-11));
                sb.Append(DescribeType(91));
                sb.Append(DescribeType(92));
                sb.Append(DescribeType(93));
                sb.Append(DescribeType(9));
                sb.Append(DescribeType(10));
                sb.Append(DescribeType(11));
            }
            else
            {
                info = WCk.r((WCG)data_type);
                if (info != null && info.GetSettings() != null)
                {
                    row = new TypeMappingList();
                    row.Add(info.GetSettings().P);
                    row.Add(info.GetSettings().u);
                    // COLUMN_SIZE is capped at settings.d() when that is positive. A type
                    // reporting 8000 under a cap of 4000 gives 4000.
                    if (settings.d() > 0 && info.GetSettings().c > settings.d())
                    {
                        row.Add(settings.d());
                    }
                    else
                    {
                        row.Add(info.GetSettings().c);
                    }
                    row.Add(info.GetSettings().t);
                    row.Add(info.GetSettings().U);
                    row.Add(info.GetSettings().r);
                    row.Add(info.GetSettings().b);
                    row.Add(info.GetSettings().e);
                    row.Add(info.GetSettings().D);
                    // Each nullable setting is written as 0 when it has no value, so no cell in
                    // the row is null.
                    if (info.GetSettings().loe.HasValue)
                    {
                        row.Add(info.GetSettings().loe.Value);
                    }
                    else
                    {
                        row.Add(0);
                    }
                    row.Add(info.GetSettings().R);
                    if (info.GetSettings().q.HasValue)
                    {
                        row.Add(info.GetSettings().q.Value);
                    }
                    else
                    {
                        row.Add(0);
                    }
                    row.Add(info.GetSettings().C);
                    if (info.GetSettings().l.HasValue)
                    {
                        row.Add(info.GetSettings().l.Value);
                    }
                    else
                    {
                        row.Add(0);
                    }
                    if (info.GetSettings().f.HasValue)
                    {
                        row.Add(info.GetSettings().f.Value);
                    }
                    else
                    {
                        row.Add(0);
                    }
                    row.Add(info.GetSettings().V);
                    if (info.GetSettings().lof.HasValue)
                    {
                        row.Add(info.GetSettings().lof.Value);
                    }
                    else
                    {
                        row.Add(0);
                    }
                    if (info.GetSettings().log.HasValue)
                    {
                        row.Add(info.GetSettings().log.Value);
                    }
                    else
                    {
                        row.Add(0);
                    }
                    if (info.GetSettings().w.HasValue)
                    {
                        row.Add(info.GetSettings().w.Value);
                    }
                    else
                    {
                        row.Add(0);
                    }
                    AddRow(row);
                    sb.Append(string.Format("The type '{0}' is added.", data_type));
                }
                else
                {
                    sb.Append(string.Format("The type '{0}' is not supported.", data_type));
                }
            }
            r = sb.ToString();
            return r;
        }

        /// <summary>
        /// Adds one 19-value row per entry that TypeMapper.r returns for data_type. The list may be
        /// empty, and then no rows are added.
        /// </summary>
        public void AddTypeRows(int data_type, PoolSettings[] types, int odbc_version, ConnectionSettings3 connection_settings)
        {
            WSZ[] type_infos = TypeMapper.r(types, data_type, odbc_version, connection_settings);
            foreach (WSZ type in type_infos)
            {
                TypeMappingList row = new TypeMappingList();
                int column_size = type.d();
                // The same positive-cap rule as DescribeType applies to COLUMN_SIZE.
                if (settings.d() > 0 && type.d() > settings.d())
                {
                    column_size = settings.d();
                }
                short searchable = type.Y();
                // Types -1 and -10 always report SEARCHABLE as 3, whatever type.Y() gives.
                if (type.x() == -1 || type.x() == (-10))
                {
                    searchable = 3;
                }
                row.Add(type.r());
                row.Add(type.x());
                row.Add(column_size);
                row.Add(type.U());
                row.Add(type.H());
                row.Add(type.j());
                row.Add(type.s());
                row.Add(type.W());
                row.Add(searchable);
                row.Add(type.v());
                row.Add(type.T());
                row.Add(type.rQ());
                row.Add(type.rr());
                row.Add(type.ra());
                row.Add(type.rc());
                row.Add(type.rx());
                row.Add(type.rP());
                row.Add(type.rd());
                row.Add(type.rU());
                AddRow(row);
            }
        }
    }

    /// <summary>
    /// Delegates to an inner ResultSet but tracks its own position. Position -1 means not yet
    /// moved, and -2 is a before-first state entered without moving inner. Members other than
    /// SeekRow and MoveNext use inner without a null check, so they require a non-null inner.
    /// </summary>
    internal sealed class CursorWrapper : ResultSet
    {
        public CursorWrapper(ResultSet inner)
        {
            this.inner = inner;
            this.position = -1;
        }

        /// <summary>
        /// Seeking to -1 from row 0 only sets the -2 state, and inner stays on row 0. Any other
        /// seek goes to inner, and the position is taken only when inner succeeds.
        /// </summary>
        public bool SeekRow(int row)
        {
            bool r;
            if (row == -1 && position == 0)
            {
                position = -2;
                r = true;
                return r;
            }
            if (inner != null && inner.SeekRow(row))
            {
                position = row;
                r = true;
            }
            else
            {
                r = false;
            }
            return r;
        }

        public void Attach(IConnectionHandler handler)
        {
            inner.Attach(handler);
        }

        public void Close()
        {
            inner.Close();
        }

        public int RowCount()
        {
            int r = inner.RowCount();
            return r;
        }

        public ConnectionSettings5[] GetColumns()
        {
            ConnectionSettings5[] r = inner.GetColumns();
            return r;
        }

        public int ColumnCount()
        {
            int r = inner.ColumnCount();
            return r;
        }

        public object GetValue(int ordinal)
        {
            object r = inner.GetValue(ordinal);
            return r;
        }

        public object GetTypedValue(int ordinal, int type)
        {
            object r = inner.GetTypedValue(ordinal, type);
            return r;
        }

        /// <summary>
        /// Leaving -2 returns to 0 without calling inner, which is still on row 0. After
        /// SeekRow(-1) from row 0, MoveNext therefore yields row 0 again. From -1, the first
        /// successful inner move makes the position 0.
        /// </summary>
        public bool MoveNext()
        {
            bool r;
            if (position == -2)
            {
                position = 0;
                r = true;
            }
            else
            {
                if (inner != null && inner.MoveNext())
                {
                    position++;
                    r = true;
                }
                else
                {
                    r = false;
                }
            }
            return r;
        }

        /// <summary>
        /// From row 0, the wrapper enters -2 on its own instead of asking inner. Otherwise the
        /// position drops only when inner moves back.
        /// </summary>
        public bool MovePrevious()
        {
            bool r;
            if (position == 0)
            {
                position = -2;
                r = true;
            }
            else
            {
                if (inner.MovePrevious())
                {
                    position--;
                    r = true;
                }
                else
                {
                    r = false;
                }
            }
            return r;
        }

        private int position;
        private ResultSet inner;
    }

    /// <summary>
    /// Read position over a byte array, plus formatting fields for the value being read.
    /// </summary>
    internal sealed class ByteCursor
    {
        /// <summary>
        /// The comparison is by reference to the shared EmptyBuffer, and any other array counts as
        /// data while Position is below its length. Buffer must be assigned first: a null Buffer is
        /// not EmptyBuffer, so the Length read is reached.
        /// </summary>
        public bool HasData()
        {
            bool r;
            if (this.Buffer == EmptyBuffer)
            {
                r = false;
            }
            else
            {
                if (Position < this.Buffer.Length)
                {
                    r = true;
                }
                else
                {
                    r = false;
                }
            }
            return r;
        }

        /// <summary>
        /// Shared zero-length sentinel. Assign this instance itself, not a new empty array, to mark
        /// "no buffer". A new empty array still reports no data through the Position check.
        /// </summary>
        public static readonly byte[] EmptyBuffer = new byte[0];
        public int Position = 0;
        public ByteCursor()
        {
        }

        public int Flags;
        public int Digits;
        public short Variant;
        public ConnectionSettings5 Column;
        public int Limit;
        public int Offset;
        public byte[] Buffer = null;
    }
}
