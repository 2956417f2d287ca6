/*
 * Builds three ODBC catalog result sets: procedure parameters, table columns and the supported
 * type list. Each result class registers its output columns in Initialize. For parameters and
 * columns, AddResult takes an attribute item describing one entry, maps its .NET system data type
 * to an ODBC SQL type code through ConnectionStringCodec and TypeIdentity, and writes the
 * ODBC-named attributes the column definitions read before handing the item to the base class. The
 * type list is built by Fill, which creates its own rows. OdbcRSBItem stores those attributes by
 * lowercased name, and OdbcCValue pairs a C type code with a value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Text;

using CalendarEvents;
using Microsoft.Win32.SafeHandles;
using System.Reflection;

namespace TorreDex {
    /// <summary>
    /// Result set for procedure parameters. AddResult turns each parameter item into one
    /// ProcedureColumns row, using the catalog, schema and procedure name given once at
    /// construction.
    /// </summary>
    internal sealed class OdbcProcedureColumnsResult : OdbcRSBResult {
        /// <summary>
        /// One-based positions of the nineteen result columns, in output order. Initialize passes
        /// each one to AddColumnDefine together with the column's name.
        /// </summary>
        private static readonly Int32 PROCEDURE_CAT = 1;
        private static readonly Int32 PROCEDURE_SCHEM = 2;
        private static readonly Int32 PROCEDURE_NAME = 3;
        private static readonly Int32 COLUMN_NAME = 4;
        private static readonly Int32 COLUMN_TYPE = 5;
        private static readonly Int32 DATA_TYPE = 6;
        private static readonly Int32 TYPE_NAME = 7;
        private static readonly Int32 COLUMN_SIZE = 8;
        private static readonly Int32 BUFFER_LENGTH = 9;
        private static readonly Int32 DECIMAL_DIGITS = 10;
        private static readonly Int32 NUM_PREC_RADIX = 11;
        private static readonly Int32 NULLABLE = 12;
        private static readonly Int32 REMARKS = 13;
        private static readonly Int32 COLUMN_DEF = 14;
        private static readonly Int32 SQL_DATA_TYPE = 15;
        private static readonly Int32 SQL_DATETIME_SUB = 16;
        private static readonly Int32 CHAR_OCTET_LENGTH = 17;
        private static readonly Int32 ORDINAL_POSITION = 18;
        private static readonly Int32 IS_NULLABLE = 19;

        /// <summary>
        /// Catalog, schema and procedure name copied into every row, because the parameter items do
        /// not carry them.
        /// </summary>
        private String catalog;
        private String schema;
        private String procname;

        /// <summary>
        /// The ODBC version and the two mapping flags are passed unchanged to
        /// TypeIdentity.TypeNETToSql, so they decide which SQL type code each parameter gets.
        /// </summary>
        private Int32 envOdbcVer = OdbcCommon.SQL_OV_ODBC3;
        /// <summary>
        /// Also picks BUFFER_LENGTH in AddResult: 200 when true, 100 when false.
        /// </summary>
        private Boolean mapToWVarchar = true;
        private Boolean mapToInt = false;

        public OdbcProcedureColumnsResult(Int32 envOdbcVer, Boolean mapToWVarchar, Boolean mapToInt, String catalog, String schema, String procname) : base() {
            this.envOdbcVer = envOdbcVer;
            this.mapToWVarchar = mapToWVarchar;
            this.mapToInt = mapToInt;
            this.catalog = catalog;
            this.schema = schema;
            this.procname = procname;
        }

        public override String TableName {
            get {
                String value = "ProcedureColumns";
                return value;
            }
        }

        /// <summary>
        /// The last argument names the item attribute each column is filled from. DECIMAL_DIGITS
        /// reads "scale" and REMARKS reads "description", which is why AddResult writes "scale"
        /// rather than DECIMAL_DIGITS.
        /// </summary>
        public override void Initialize() {
            AddColumnDefine(PROCEDURE_CAT, "PROCEDURE_CAT", ColumnType.Varchar, "PROCEDURE_CAT");
            AddColumnDefine(PROCEDURE_SCHEM, "PROCEDURE_SCHEM", ColumnType.Varchar, "PROCEDURE_SCHEM");
            AddColumnDefine(PROCEDURE_NAME, "PROCEDURE_NAME", ColumnType.Varchar, "PROCEDURE_NAME");
            AddColumnDefine(COLUMN_NAME, "COLUMN_NAME", ColumnType.Varchar, "COLUMN_NAME");
            AddColumnDefine(COLUMN_TYPE, "COLUMN_TYPE", ColumnType.Smallint, "COLUMN_TYPE");
            AddColumnDefine(DATA_TYPE, "DATA_TYPE", ColumnType.Smallint, "DATA_TYPE");
            AddColumnDefine(TYPE_NAME, "TYPE_NAME", ColumnType.Varchar, "TYPE_NAME");
            AddColumnDefine(COLUMN_SIZE, "COLUMN_SIZE", ColumnType.Integer, "COLUMN_SIZE");
            AddColumnDefine(BUFFER_LENGTH, "BUFFER_LENGTH", ColumnType.Integer, "BUFFER_LENGTH");
            AddColumnDefine(DECIMAL_DIGITS, "DECIMAL_DIGITS", ColumnType.Smallint, "scale");
            AddColumnDefine(NUM_PREC_RADIX, "NUM_PREC_RADIX", ColumnType.Smallint, "");
            AddColumnDefine(NULLABLE, "NULLABLE", ColumnType.Smallint, "NULLABLE");
            AddColumnDefine(REMARKS, "REMARKS", ColumnType.Varchar, "description");
            AddColumnDefine(COLUMN_DEF, "COLUMN_DEF", ColumnType.Varchar, "");
            AddColumnDefine(SQL_DATA_TYPE, "SQL_DATA_TYPE", ColumnType.Smallint, "SQL_DATA_TYPE");
            AddColumnDefine(SQL_DATETIME_SUB, "SQL_DATETIME_SUB", ColumnType.Smallint, "");
            AddColumnDefine(CHAR_OCTET_LENGTH, "CHAR_OCTET_LENGTH", ColumnType.Integer, "");
            AddColumnDefine(ORDINAL_POSITION, "ORDINAL_POSITION", ColumnType.Integer, "ORDINAL_POSITION");
            AddColumnDefine(IS_NULLABLE, "IS_NULLABLE", ColumnType.Varchar, "IS_NULLABLE");
        }

        /// <summary>
        /// Rewrites one parameter item into ODBC form and then adds it through the base class.
        /// Every value is stored as a string.
        /// </summary>
        public override void AddResult(AttributeItemBase item) {
            item.SetAttr("PROCEDURE_CAT", catalog);
            item.SetAttr("PROCEDURE_SCHEM", schema);
            item.SetAttr("PROCEDURE_NAME", procname);

            String direction = item.GetAttr("direction");
            // Only a direction equal to "IN", in any letter case, counts as input. Any other
            // value, including a missing or empty one, is reported as output.
            if ("IN".Equals(direction, StringComparison.InvariantCultureIgnoreCase)) {
                item.SetAttr("COLUMN_TYPE", "" + OdbcCommon.SQL_PARAM_INPUT);
            } else {
                item.SetAttr("COLUMN_TYPE", "" + OdbcCommon.SQL_PARAM_OUTPUT);
            }

            String columnName = item.GetAttr("parametername");
            // TrimStart removes every leading '@', so both "@id" and "@@id" become "id". A name
            // without '@' is kept as it is.
            if (columnName != null && columnName.StartsWith("@")) {
                columnName = columnName.TrimStart('@');
            }
            item.SetAttr("COLUMN_NAME", columnName);
            // The size is a fixed 100 whatever the parameter type. The buffer length of 200 for
            // the wide mapping is twice that size.
            item.SetAttr("COLUMN_SIZE", "100");
            if (mapToWVarchar) {
                item.SetAttr("BUFFER_LENGTH", "200");
            } else {
                item.SetAttr("BUFFER_LENGTH", "100"); 
            }
            String datatype = item.GetAttr("systemdatatype");
            // Resolves the system data type name to a .NET type, then asks TypeIdentity for the
            // matching SQL type code. The same code fills both DATA_TYPE and SQL_DATA_TYPE.
            Type bindClass = ConnectionStringCodec.c(datatype);
            Int32 typeDataType = TypeIdentity.TypeNETToSql(bindClass, envOdbcVer, mapToWVarchar, mapToInt);
            item.SetAttr("DATA_TYPE", "" + typeDataType);
            item.SetAttr("SQL_DATA_TYPE", "" + typeDataType);
            // Repeats the same lookup with the same inputs, so sqlType always equals typeDataType.
            // It is the value used for the type name and the decimal check below.
            Type netType = ConnectionStringCodec.c(datatype);
            Int32 sqlType = TypeIdentity.TypeNETToSql(netType, envOdbcVer, mapToWVarchar, mapToInt);
            TypeIdentityItem<SQL_Type> typeIdentity = TypeIdentity.FindSQLTypeIdentity((SQL_Type)sqlType);
            // Uses the registered SQL type name when TypeIdentity knows the code. Otherwise the
            // raw system data type name is written.
            if (typeIdentity != null && typeIdentity.TypeInfo != null) {
                item.SetAttr("TYPE_NAME", typeIdentity.TypeInfo.type_name ?? "");
            } else {
                item.SetAttr("TYPE_NAME", datatype);
            }
            // For decimals only, the scale comes from NumericScale. Convert.ToInt32 gives 0 for a
            // null string, and a value that does not parse, such as "", throws and leaves the
            // scale at 0.
            if (sqlType == OdbcCommon.SQL_DECIMAL) {
                Int32 decimalDigits = 0;
                try {
                    decimalDigits = Convert.ToInt32(item.GetAttr("NumericScale"));
                } catch {
                }
                item.SetAttr("scale", "" + decimalDigits);
            }

            String ordinal = item.GetAttr("ordinal");
            Int32 ordinalInt;
            // Ordinals are shifted up by one: "0" becomes ORDINAL_POSITION 1 and "2" becomes 3. If
            // the ordinal does not parse, ORDINAL_POSITION is not written at all.
            if (Int32.TryParse(ordinal, out ordinalInt)) {
                item.SetAttr("ORDINAL_POSITION", "" + (++ordinalInt));
            }

            // Every parameter is reported as not nullable, whatever the item says.
            item.SetAttr("NULLABLE", "0");
            item.SetAttr("IS_NULLABLE", "NO");

            base.AddResult(item);
        }
    }

    /// <summary>
    /// Result set for table columns. Each item describing a column is converted into one Columns
    /// row, with its size clamped and its type possibly widened according to the settings given at
    /// construction.
    /// </summary>
    internal sealed class OdbcColumnsResult : OdbcRSBResult {
        private static readonly Int32 TABLE_CAT = 1;
        private static readonly Int32 TABLE_SCHEM = 2;
        private static readonly Int32 TABLE_NAME = 3;
        private static readonly Int32 COLUMN_NAME = 4;
        private static readonly Int32 DATA_TYPE = 5;
        private static readonly Int32 TYPE_NAME = 6;
        private static readonly Int32 COLUMN_SIZE = 7;
        private static readonly Int32 BUFFER_LENGTH = 8;
        private static readonly Int32 DECIMAL_DIGITS = 9;
        private static readonly Int32 NUM_PREC_RADIX = 10;
        private static readonly Int32 NULLABLE = 11;
        private static readonly Int32 REMARKS = 12;
        private static readonly Int32 COLUMN_DEF = 13;
        private static readonly Int32 SQL_DATA_TYPE = 14;
        private static readonly Int32 SQL_DATETIME_SUB = 15;
        private static readonly Int32 CHAR_OCTET_LENGTH = 16;
        private static readonly Int32 ORDINAL_POSITION = 17;
        private static readonly Int32 IS_NULLABLE = 18;

        /// <summary>
        /// A size limit for key columns. It applies only when it is above 0, so the default 0
        /// disables it.
        /// </summary>
        private Int32 limitKeySize = 0;
        /// <summary>
        /// An overall cap on column size. It applies only when it is above 0.
        /// </summary>
        private Int32 maxColumnSize = 0;
        /// <summary>
        /// A string column whose size is above this threshold is reported as SQL_LONGVARCHAR. The
        /// check runs only when the value is 0 or more, so the default -1 switches it off.
        /// </summary>
        private Int32 mapToLongVarchar = -1;
        private Boolean mapToWVarchar = false;
        private Boolean mapToInt = false;
        private Int32 envOdbcVer = OdbcCommon.SQL_OV_ODBC3;
        /// <summary>
        /// Names of the attributes AddResult writes with its computed values. Initialize maps the
        /// matching output columns to these names, so the computed values stay separate from the
        /// incoming attributes the method reads, such as ColumnSize, IsNullable and Ordinal.
        /// </summary>
        public static String ODBC_COLUMN_TYPE_DATA_TYPE = "ODBC_COLUMN_TYPE_DATA_TYPE";
        public static String ODBC_COLUMN_TYPE_SQL_DATA_TYPE = "ODBC_COLUMN_TYPE_SQL_DATA_TYPE";
        public static String ODBC_COLUMN_TYPE_NULLABLE = "ODBC_COLUMN_TYPE_NULLABLE";
        public static String ODBC_COLUMN_TYPE_IS_NULLABLE = "ODBC_COLUMN_TYPE_IS_NULLABLE";
        public static String ODBC_COLUMN_TYPE_ORDINAL_POSITION = "ODBC_COLUMN_TYPE_ORDINAL_POSITION";
        public static String ODBC_COLUMN_TYPE_COLUMN_SIZE = "ODBC_COLUMN_TYPE_COLUMN_SIZE";

        public OdbcColumnsResult(Int32 limitKeySize, Int32 maxColumnSize, Int32 mapToLongVarchar, Boolean mapToWVarchar, Boolean mapToInt, Int32 envOdbcVer) : base() {
            this.limitKeySize = limitKeySize;
            this.maxColumnSize = maxColumnSize;
            this.mapToLongVarchar = mapToLongVarchar;
            this.mapToWVarchar = mapToWVarchar;
            this.mapToInt = mapToInt;
            this.envOdbcVer = envOdbcVer;
        }

        public override String TableName {
            get {
                String value = "Columns";
                return value;
            }
        }

        /// <summary>
        /// The last argument is the item attribute each column is read from. Some columns read the
        /// raw metadata names (BaseTableName, ColumnName, Description), others read the computed
        /// ODBC_COLUMN_TYPE_* keys.
        /// </summary>
        public override void Initialize() {
            AddColumnDefine(TABLE_CAT, "TABLE_CAT", ColumnType.Varchar, "BaseCatalogName");
            AddColumnDefine(TABLE_SCHEM, "TABLE_SCHEM", ColumnType.Varchar, "BaseSchemaName");
            AddColumnDefine(TABLE_NAME, "TABLE_NAME", ColumnType.Varchar, "BaseTableName");
            AddColumnDefine(COLUMN_NAME, "COLUMN_NAME", ColumnType.Varchar, "ColumnName");
            AddColumnDefine(DATA_TYPE, "DATA_TYPE", ColumnType.Smallint, ODBC_COLUMN_TYPE_DATA_TYPE);
            AddColumnDefine(TYPE_NAME, "TYPE_NAME", ColumnType.Varchar, "TYPE_NAME");
            AddColumnDefine(COLUMN_SIZE, "COLUMN_SIZE", ColumnType.Integer, ODBC_COLUMN_TYPE_COLUMN_SIZE);
            AddColumnDefine(BUFFER_LENGTH, "BUFFER_LENGTH", ColumnType.Integer, "BUFFER_LENGTH");
            AddColumnDefine(DECIMAL_DIGITS, "DECIMAL_DIGITS", ColumnType.Smallint, "DECIMAL_DIGITS");
            AddColumnDefine(NUM_PREC_RADIX, "NUM_PREC_RADIX", ColumnType.Smallint, "");
            AddColumnDefine(NULLABLE, "NULLABLE", ColumnType.Smallint, ODBC_COLUMN_TYPE_NULLABLE);
            AddColumnDefine(REMARKS, "REMARKS", ColumnType.Varchar, "Description");
            AddColumnDefine(COLUMN_DEF, "COLUMN_DEF", ColumnType.Varchar, "");
            AddColumnDefine(SQL_DATA_TYPE, "SQL_DATA_TYPE", ColumnType.Smallint, ODBC_COLUMN_TYPE_SQL_DATA_TYPE);
            AddColumnDefine(SQL_DATETIME_SUB, "SQL_DATETIME_SUB", ColumnType.Smallint, "");
            AddColumnDefine(CHAR_OCTET_LENGTH, "CHAR_OCTET_LENGTH", ColumnType.Integer, "CHAR_OCTET_LENGTH");
            AddColumnDefine(ORDINAL_POSITION, "ORDINAL_POSITION", ColumnType.Integer, ODBC_COLUMN_TYPE_ORDINAL_POSITION);
            AddColumnDefine(IS_NULLABLE, "IS_NULLABLE", ColumnType.Varchar, ODBC_COLUMN_TYPE_IS_NULLABLE);
        }

        /// <summary>
        /// Derives the ODBC type, nullability, size, buffer length, decimal digits and ordinal from
        /// the incoming attributes. The steps run in a fixed order because each later step reads
        /// the size left by the earlier ones.
        /// </summary>
        public override void AddResult(AttributeItemBase item) {
            String dataType = item.GetAttr("SystemDataType");
            Type bindClass = ConnectionStringCodec.c(dataType);
            Int32 typeDataType = TypeIdentity.TypeNETToSql(bindClass, envOdbcVer, mapToWVarchar, mapToInt);
            // DATA_TYPE and SQL_DATA_TYPE start out equal. The long-varchar step below may
            // overwrite both.
            item.SetAttr(ODBC_COLUMN_TYPE_DATA_TYPE, "" + typeDataType);
            item.SetAttr(ODBC_COLUMN_TYPE_SQL_DATA_TYPE, "" + typeDataType);
            TypeIdentityItem<SQL_Type> typeIdentity = TypeIdentity.FindSQLTypeIdentity((SQL_Type)typeDataType);
            if (typeIdentity != null && typeIdentity.TypeInfo != null) {
                item.SetAttr("TYPE_NAME", typeIdentity.TypeInfo.type_name ?? "");
            } else {
                item.SetAttr("TYPE_NAME", dataType);
            }

            // Nullability defaults to true only when the value fails to parse, for example an
            // empty string. Convert.ToBoolean returns false for a null string, so a null value
            // counts as not nullable.
            Boolean isNullable = true;
            try {
                isNullable = Convert.ToBoolean(item.GetAttr("IsNullable"));
            } catch {
            }
            if (isNullable) {
                item.SetAttr(ODBC_COLUMN_TYPE_IS_NULLABLE, "YES");
                item.SetAttr(ODBC_COLUMN_TYPE_NULLABLE, "" + OdbcCommon.SQL_NULLABLE);
            } else {
                item.SetAttr(ODBC_COLUMN_TYPE_IS_NULLABLE, "NO");
                item.SetAttr(ODBC_COLUMN_TYPE_NULLABLE, "" + OdbcCommon.SQL_NO_NULLS);
            }

            // Convert.ToInt32 returns 0 for a null string. A value that does not parse throws, is
            // caught, and also leaves 0, which the next step treats as unknown.
            Int32 columnSize = 0;
            try {
                columnSize = Convert.ToInt32(item.GetAttr("ColumnSize"));
            } catch {
            }

            if (columnSize == 0 && typeIdentity != null) {
                // A column size of zero, whether reported or left at zero because ColumnSize was
                // missing or did not convert, is replaced by the default size TypeIdentity gives
                // for the type's concise C type. Without a type entry the size stays at zero.
                columnSize = TypeIdentity.GetDefaultTypeSize((C_Type)typeIdentity.ConciseType);
            }

            // The overall cap is applied before the key limit. With maxColumnSize 8000 and a
            // reported size of 10000, the size becomes 8000.
            if (maxColumnSize > 0 && columnSize > maxColumnSize) {
                columnSize = maxColumnSize;
            }

            // Like nullability, the key flag stays true when IsKey does not parse, but becomes
            // false for a null string.
            Boolean isKey = true;
            try {
                isKey = Convert.ToBoolean(item.GetAttr("IsKey"));
            } catch {
            }
            // Example: with limitKeySize 900, a key column of size 4000 is reported as 900.
            // Non-key columns keep their size.
            if (isKey && limitKeySize > 0 && columnSize > limitKeySize) {
                columnSize = limitKeySize;
            }

            // This compares the size after both clamps. With a threshold of 255, a String column
            // of size 1000 is reported as SQL_LONGVARCHAR with type name "text", while a
            // non-string column of the same size keeps its type.
            if (mapToLongVarchar >= 0 && columnSize > mapToLongVarchar) {
                if (bindClass == typeof(String)) {
                    typeDataType = OdbcCommon.SQL_LONGVARCHAR;
                    item.SetAttr(ODBC_COLUMN_TYPE_DATA_TYPE, "" + typeDataType);
                    item.SetAttr(ODBC_COLUMN_TYPE_SQL_DATA_TYPE, "" + typeDataType);
                    item.SetAttr("TYPE_NAME", "text");
                }
            }

            // The buffer length is computed from the clamped size and the wide-character flag. For
            // string columns the same number is also written as CHAR_OCTET_LENGTH.
            Int32 bufferSize = TypeIdentity.GetTypeBufferSize(bindClass, columnSize, mapToWVarchar);
            item.SetAttr("BUFFER_LENGTH", "" + bufferSize);

            if (bindClass == typeof(String)) {
                item.SetAttr("CHAR_OCTET_LENGTH", "" + bufferSize);
            }

            // This checks the type code after the long-varchar step. Here the size can only grow:
            // a precision of 18 with a current size of 10 reports COLUMN_SIZE 18. The buffer
            // length was already computed above and is not updated.
            if (typeDataType == OdbcCommon.SQL_DECIMAL) {
                Int32 precDigits = 0;
                try {
                    precDigits = Convert.ToInt32(item.GetAttr("NumericPrecision"));
                } catch {
                }

                if (precDigits > columnSize) {
                    columnSize = precDigits;
                }

                // The scale defaults to 0 when NumericScale is null or does not parse. Only
                // decimal columns get a DECIMAL_DIGITS value.
                Int32 decimalDigits = 0;
                try {
                    decimalDigits = Convert.ToInt32(item.GetAttr("NumericScale"));
                } catch {
                }
                item.SetAttr("DECIMAL_DIGITS", "" + decimalDigits);

            }

            // The ordinal is shifted up by one: an Ordinal of "0" gives position 1. A value that
            // does not parse leaves the default 1, giving position 2.
            Int32 ordinal = 1;
            try {
                ordinal = Convert.ToInt32(item.GetAttr("Ordinal"));
            } catch {
            }
            // The final size is written only here, after every clamp and the decimal precision
            // adjustment.
            item.SetAttr(ODBC_COLUMN_TYPE_COLUMN_SIZE, columnSize.ToString());
            item.SetAttr(ODBC_COLUMN_TYPE_ORDINAL_POSITION, (1 + ordinal).ToString());

            base.AddResult(item);
        }
    }

    /// <summary>
    /// Result set listing the supported SQL types. Rows come from TypeIdentity's type information
    /// through Fill, not from AddResult calls with outside items.
    /// </summary>
    internal sealed class OdbcTypeInfoResult : OdbcRSBResult {
        private static readonly Int32 TYPE_NAME = 1;
        private static readonly Int32 DATA_TYPE = 2;
        private static readonly Int32 COLUMN_SIZE = 3;
        private static readonly Int32 LITERAL_PREFIX = 4;
        private static readonly Int32 LITERAL_SUFFIX = 5;
        private static readonly Int32 CREATE_PARAMS = 6;
        private static readonly Int32 NULLABLE = 7;
        private static readonly Int32 CASE_SENSITIVE = 8;
        private static readonly Int32 SEARCHABLE = 9;
        private static readonly Int32 UNSIGNED_ATTRIBUTE = 10;
        private static readonly Int32 FIXED_PREC_SCALE = 11;
        private static readonly Int32 AUTO_UNIQUE_VALUE = 12;
        private static readonly Int32 LOCAL_TYPE_NAME = 13;
        private static readonly Int32 MINIMUM_SCALE = 14;
        private static readonly Int32 MAXIMUM_SCALE = 15;
        private static readonly Int32 SQL_DATA_TYPE = 16;
        private static readonly Int32 SQL_DATETIME_SUB = 17;
        private static readonly Int32 NUM_PREC_RADIX = 18;
        private static readonly Int32 INTERVAL_PRECISION = 19;

        public override String TableName {
            get {
                String value = "TypeInfo";
                return value;
            }
        }

        public override void Initialize() {
            AddColumnDefine(TYPE_NAME, "TYPE_NAME", ColumnType.Varchar, "TYPE_NAME");
            AddColumnDefine(DATA_TYPE, "DATA_TYPE", ColumnType.Smallint, "DATA_TYPE");
            AddColumnDefine(COLUMN_SIZE, "COLUMN_SIZE", ColumnType.Integer, "COLUMN_SIZE");
            AddColumnDefine(LITERAL_PREFIX, "LITERAL_PREFIX", ColumnType.Varchar, "LITERAL_PREFIX");
            AddColumnDefine(LITERAL_SUFFIX, "LITERAL_SUFFIX", ColumnType.Varchar, "LITERAL_SUFFIX");
            AddColumnDefine(CREATE_PARAMS, "CREATE_PARAMS", ColumnType.Varchar, "CREATE_PARAMS");
            AddColumnDefine(NULLABLE, "NULLABLE", ColumnType.Smallint, "NULLABLE");
            AddColumnDefine(CASE_SENSITIVE, "CASE_SENSITIVE", ColumnType.Smallint, "CASE_SENSITIVE");
            AddColumnDefine(SEARCHABLE, "SEARCHABLE", ColumnType.Smallint, "SEARCHABLE");
            AddColumnDefine(UNSIGNED_ATTRIBUTE, "UNSIGNED_ATTRIBUTE", ColumnType.Smallint, "UNSIGNED_ATTRIBUTE");
            AddColumnDefine(FIXED_PREC_SCALE, "FIXED_PREC_SCALE", ColumnType.Smallint, "FIXED_PREC_SCALE");
            AddColumnDefine(AUTO_UNIQUE_VALUE, "AUTO_UNIQUE_VALUE", ColumnType.Smallint, "AUTO_UNIQUE_VALUE");
            AddColumnDefine(LOCAL_TYPE_NAME, "LOCAL_TYPE_NAME", ColumnType.Varchar, "LOCAL_TYPE_NAME");
            AddColumnDefine(MINIMUM_SCALE, "MINIMUM_SCALE", ColumnType.Smallint, "MINIMUM_SCALE");
            AddColumnDefine(MAXIMUM_SCALE, "MAXIMUM_SCALE", ColumnType.Smallint, "MAXIMUM_SCALE");
            AddColumnDefine(SQL_DATA_TYPE, "SQL_DATA_TYPE", ColumnType.Smallint, "SQL_DATA_TYPE");
            AddColumnDefine(SQL_DATETIME_SUB, "SQL_DATETIME_SUB", ColumnType.Smallint, "SQL_DATETIME_SUB");
            AddColumnDefine(NUM_PREC_RADIX, "NUM_PREC_RADIX", ColumnType.Integer, "NUM_PREC_RADIX");
            AddColumnDefine(INTERVAL_PRECISION, "INTERVAL_PRECISION", ColumnType.Smallint, "INTERVAL_PRECISION");
        }

        /// <summary>
        /// A data type of 0 fills every listed type by calling Fill once per code. Any other code
        /// adds at most one row. The return value is the status messages joined with no separator,
        /// such as "The type '1' is added.".
        /// </summary>
        public String Fill(Int32 dataType) {
            StringBuilder sbResult = new StringBuilder();
            if (dataType == 0) {  // fill all types
                // The 26 codes are filled in this order, so rows are added in this order, and a
                // code with no type information adds a "not supported" message instead of a row.
                sbResult.Append(Fill(OdbcCommon.SQL_CHAR));
                sbResult.Append(Fill(OdbcCommon.SQL_VARCHAR));
                sbResult.Append(Fill(OdbcCommon.SQL_LONGVARCHAR));
                sbResult.Append(Fill(OdbcCommon.SQL_WCHAR));
                sbResult.Append(Fill(OdbcCommon.SQL_WVARCHAR));
                sbResult.Append(Fill(OdbcCommon.SQL_WLONGVARCHAR));
                sbResult.Append(Fill(OdbcCommon.SQL_SMALLINT));
                sbResult.Append(Fill(OdbcCommon.SQL_TINYINT));
                sbResult.Append(Fill(OdbcCommon.SQL_INTEGER));
                sbResult.Append(Fill(OdbcCommon.SQL_BIGINT));
                sbResult.Append(Fill(OdbcCommon.SQL_REAL));
                sbResult.Append(Fill(OdbcCommon.SQL_FLOAT));
                sbResult.Append(Fill(OdbcCommon.SQL_DECIMAL));
                sbResult.Append(Fill(OdbcCommon.SQL_DOUBLE));
                sbResult.Append(Fill(OdbcCommon.SQL_BIT));
                sbResult.Append(Fill(OdbcCommon.SQL_BINARY));
                sbResult.Append(Fill(OdbcCommon.SQL_VARBINARY));
                sbResult.Append(Fill(OdbcCommon.SQL_LONGVARBINARY));
                sbResult.Append(Fill(OdbcCommon.SQL_NUMERIC));
                sbResult.Append(Fill(OdbcCommon.SQL_GUID));
                sbResult.Append(Fill(OdbcCommon.SQL_TYPE_DATE));
                sbResult.Append(Fill(OdbcCommon.SQL_TYPE_TIME));
                sbResult.Append(Fill(OdbcCommon.SQL_TYPE_TIMESTAMP));
                sbResult.Append(Fill(OdbcCommon.SQL_DATE));
                sbResult.Append(Fill(OdbcCommon.SQL_TIME));
                sbResult.Append(Fill(OdbcCommon.SQL_TIMESTAMP));

            } else {
                TypeIdentityItem<SQL_Type> typeIdentity = TypeIdentity.FindSQLTypeIdentity((SQL_Type)dataType);
                // A row is added only when the code has an entry with type information. Otherwise
                // nothing is added and only the message is returned.
                if (typeIdentity != null && typeIdentity.TypeInfo != null) {
                    // The row item is created here as an OdbcRSBItem, so its attribute names are
                    // stored lowercased.
                    OdbcRSBItem item = new OdbcRSBItem();                    
                    item.SetAttr("TYPE_NAME", typeIdentity.TypeInfo.type_name);
                    item.SetAttr("DATA_TYPE", "" + typeIdentity.TypeInfo.data_type);
                    item.SetAttr("COLUMN_SIZE", "" + typeIdentity.TypeInfo.column_size);
                    item.SetAttr("LITERAL_PREFIX", typeIdentity.TypeInfo.literal_prefix);
                    item.SetAttr("LITERAL_SUFFIX", typeIdentity.TypeInfo.literal_suffix);
                    item.SetAttr("CREATE_PARAMS", typeIdentity.TypeInfo.create_params);
                    item.SetAttr("NULLABLE", "" + typeIdentity.TypeInfo.nullable);
                    item.SetAttr("CASE_SENSITIVE", "" + typeIdentity.TypeInfo.case_sensitive);
                    item.SetAttr("SEARCHABLE", "" + typeIdentity.TypeInfo.searchable);
                    // Optional values that have no value are left unset instead of being written
                    // as empty strings, so those columns read whatever an unset attribute gives.
                    if (typeIdentity.TypeInfo.unsigned_attribute.HasValue) {
                        item.SetAttr("UNSIGNED_ATTRIBUTE", "" + typeIdentity.TypeInfo.unsigned_attribute.Value);
                    }
                    item.SetAttr("FIXED_PREC_SCALE", "" + typeIdentity.TypeInfo.fixed_prec_scale);
                    if (typeIdentity.TypeInfo.auto_unique_value.HasValue) {
                        item.SetAttr("AUTO_UNIQUE_VALUE", "" + typeIdentity.TypeInfo.auto_unique_value.Value);
                    }
                    item.SetAttr("LOCAL_TYPE_NAME", typeIdentity.TypeInfo.local_type_name);
                    if (typeIdentity.TypeInfo.minimum_scale.HasValue) {
                        item.SetAttr("MINIMUM_SCALE", "" + typeIdentity.TypeInfo.minimum_scale.Value);
                    }
                    if (typeIdentity.TypeInfo.maximum_scale.HasValue) {
                        item.SetAttr("MAXIMUM_SCALE", "" + typeIdentity.TypeInfo.maximum_scale.Value);
                    }
                    item.SetAttr("SQL_DATA_TYPE", "" + typeIdentity.TypeInfo.sql_data_type);
                    if (typeIdentity.TypeInfo.sql_datetime_sub.HasValue) {
                        item.SetAttr("SQL_DATETIME_SUB", "" + typeIdentity.TypeInfo.sql_datetime_sub.Value);
                    }
                    if (typeIdentity.TypeInfo.num_prec_radix.HasValue) {
                        item.SetAttr("NUM_PREC_RADIX", "" + typeIdentity.TypeInfo.num_prec_radix.Value);
                    }
                    if (typeIdentity.TypeInfo.interval_precision.HasValue) {
                        item.SetAttr("INTERVAL_PRECISION", "" + typeIdentity.TypeInfo.interval_precision.Value);
                    }
                    base.AddResult(item);

                    sbResult.Append(String.Format("The type '{0}' is added.", dataType.ToString()));
                } else {
                    sbResult.Append(String.Format("The type '{0}' is not supported.", dataType.ToString()));
                }
            }
            String resultString = sbResult.ToString();
            return resultString;
        }
    }

    /// <summary>
    /// Attribute item kept as a dictionary from lowercased name to a list of string values. Only
    /// the name-based get, set, list, clear and copy members do any work.
    /// </summary>
    internal sealed class OdbcRSBItem : AttributeItemBase {
        /// <summary>
        /// Keys are stored as name.ToLower(), so "ColumnSize" and "COLUMNSIZE" refer to the same
        /// entry. ToLower uses the current culture.
        /// </summary>
        private Dictionary<String, List<String>> attrs = new Dictionary<String, List<String>>();
        /// <summary>
        /// Namespaces are not kept: GetNamespace always returns String.Empty and SetNamespace does
        /// nothing.
        /// </summary>
        public String GetNamespace(String prefix) {
            String value = String.Empty;
            return value;
        }

        public void SetNamespace(String prefix, String ns) {
        }

        public String GetAttr(String attr) {
            String value = GetAttr(attr, 0);
            return value;
        }

        /// <summary>
        /// Returns String.Empty when the name is absent or its list is empty. An index beyond the
        /// stored values makes the List indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public String GetAttr(String attr, Int32 index) {
            attr = attr.ToLower();
            if (attrs.ContainsKey(attr)) {
                List<String> attrValues = attrs[attr];
                if (attrValues != null && attrValues.Count > 0) {
                    String value = attrValues[index];
                    return value;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Counts the values stored under the lowercased name, or 0 when there are none.
        /// </summary>
        public Int32 GetAttrCount(String attr) {
            attr = attr.ToLower();
            Int32 value = (attrs.ContainsKey(attr) && attrs[attr] != null) ? attrs[attr].Count : 0;
            return value;
        }

        public String[] ListAttrs() {
            String[] result = ListAttrs(String.Empty);
            return result;
        }

        /// <summary>
        /// The prefix is ignored. All keys are returned in their lowercased form.
        /// </summary>
        public String[] ListAttrs(String prefix) {
            String[] result = new String[attrs.Keys.Count];
            attrs.Keys.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Index 0 replaces the first value when one exists. This is why repeated SetAttr calls in
        /// AddResult overwrite a value instead of adding another.
        /// </summary>
        public void SetAttr(String name, String value) {
            SetAttr(name, value, 0);
        }

        /// <summary>
        /// Creates the list on first use. An index inside the list replaces that slot. Any other
        /// index, whether negative or too large, appends, so SetAttr(name, v, 5) on a one-value
        /// list stores v at position 1.
        /// </summary>
        public void SetAttr(String name, String value, Int32 index) {
            name = name.ToLower();

            List<String> attrValues = null;
            if (attrs.ContainsKey(name)) {
                attrValues = attrs[name];
            }
            if (attrValues == null) {
                attrValues = new List<String>();
                attrs[name] = attrValues;
            }
            if (index > -1 && index < attrValues.Count) {
                attrValues[index] = value;
            } else {
                attrValues.Add(value);
            }
        }

        /// <summary>
        /// The prefix is ignored, and all attributes are removed.
        /// </summary>
        public void ClearAttrs(String prefix) {
            attrs.Clear();
        }

        /// <summary>
        /// Always clears this item first. Values are copied only when the source is an OdbcRSBItem,
        /// so any other source leaves this item empty. Each list is copied into a new List, so
        /// later changes to one item do not show in the other.
        /// </summary>
        public void CopyFrom(AttributeItemBase item) {
            ClearAttrs(String.Empty);
            OdbcRSBItem typeItem = item as OdbcRSBItem;
            if (typeItem != null) {
                foreach (String key in typeItem.attrs.Keys) {
                    String[] values = typeItem.attrs[key].ToArray();
                    attrs.Add(key, new List<String>(values));
                }
            }
        }


        public void UseVectorItem(Boolean type) {
            throw new NotSupportedException();
        }

        public void SetAttrValues(String name, ArrayList v) {
            throw new NotSupportedException();
        }

        public void AppendAttr(string name, string value) {
            throw new NotSupportedException();
        }

        public Boolean IsVectorItem() {
            throw new NotSupportedException();
        }

        public Hashtable GetKeyIndex() {
            throw new NotSupportedException();
        }

        public void SetKeyIndex(Hashtable h) {
            throw new NotSupportedException();
        }

        public int GetAttrIndex(string attr) {
            throw new NotSupportedException();
        }

        public ArrayList GetValues() {
            throw new NotSupportedException();
        }

        public void SetValues(ArrayList v) {
            throw new NotSupportedException();
        }

        public string GetAttr(int keyIndex) {
            throw new NotSupportedException();
        }

        public string GetAttr(int keyIndex, int index) {
            throw new NotSupportedException();
        }

        public int GetAttrCount(int keyIndex) {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Pairs a C type code with a value. Both are fixed at construction and exposed through
    /// read-only properties.
    /// </summary>
    internal sealed class OdbcCValue {
        private C_Type cType;
        private Object cValue;
        public OdbcCValue(C_Type cType, Object cValue) {
            this.cType = cType;
            this.cValue = cValue;
        }

        public C_Type CType {
            get {
                C_Type value = cType;
                return value;
            }
        }

        public Object CValue {
            get {
                Object value = cValue;
                return value;
            }
        }
    }
}
