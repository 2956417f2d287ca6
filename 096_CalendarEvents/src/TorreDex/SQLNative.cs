/*
 * Mirrors the ODBC C headers as C# compile-time constants: handle types, return codes, attribute
 * identifiers and their values, SQL and C type codes, and the SQLGetInfo values and bitmasks. A
 * few constants are defined from others (the SQL_C_* codes, the SQL_ATTR_* statement attributes,
 * the SQL_DESC_* column fields), so changing a base value also moves every constant built on it.
 * Apart from the constants there is one routine, ToNativeSql, which scans SQL text once, character
 * by character, using a flag and two StringBuilders. It rewrites brace-delimited escape clauses
 * into plain text and keeps no state between calls. Four "%" pattern strings at the end supply
 * match-all arguments for catalog lookups.
 */
using System;
using System.Text;


namespace TorreDex
{
    /// <summary>
    /// Static holder, so nothing is instantiated and no member needs setup before use. Being
    /// internal, these names are visible only inside this assembly.
    /// </summary>
    internal static class SqlNative
	{
    	///////////////////////////////////////////////////////////////////////
    	//
    	//  Enumerations used by ODBC
    	//
    	///////////////////////////////////////////////////////////////////////

    	// Handle types
    	public const int SQL_HANDLE_ENV = 1;
    	/// <summary>
    	/// SQLAllocHandle builds handles in a fixed order. An environment handle comes first, a
    	/// connection handle is allocated from it, and a statement handle is allocated from the
    	/// connection.
    	/// </summary>
    	public const int SQL_HANDLE_DBC = 2;
    	/// <summary>
    	/// A statement handle always belongs to one connection handle, which has to stay allocated
    	/// for as long as the statement is used.
    	/// </summary>
    	public const int SQL_HANDLE_STMT = 3;
    	/// <summary>
    	/// Descriptor handles describe bound parameters or columns and are tied to a connection.
    	/// </summary>
    	public const int SQL_HANDLE_DESC = 4;

    	// Return codes
    	public const int SQL_SUCCESS = 0;
    	/// <summary>
    	/// SQL_SUCCESS_WITH_INFO also means the call worked, but diagnostics wait to be read. The
    	/// usual success test is (rc &amp; ~1) == 0: 0 and 1 pass, while -1, -2 and 100 fail.
    	/// </summary>
    	public const int SQL_SUCCESS_WITH_INFO = 1;
    	/// <summary>
    	/// SQL_NO_DATA is not an error. A fetch returns it when no rows remain, and it fails the
    	/// success test above.
    	/// </summary>
    	public const int SQL_NO_DATA = 100;
    	/// <summary>
    	/// After SQL_ERROR the diagnostic records on the same handle explain the failure.
    	/// SQL_INVALID_HANDLE gives no diagnostics because the handle itself is bad.
    	/// </summary>
    	public const int SQL_ERROR = -1;
    	/// <summary>
    	/// A negative return code means the call did not succeed.
    	/// </summary>
    	public const int SQL_INVALID_HANDLE = -2;

    	/// <summary>
    	/// SQL_STILL_EXECUTING comes back only when asynchronous execution is enabled. The same
    	/// call is then repeated until it returns something else.
    	/// </summary>
    	public const int SQL_STILL_EXECUTING = 2;
    	/// <summary>
    	/// SQL_NEED_DATA asks the caller to supply data-at-execution parameter values before the
    	/// statement can finish.
    	/// </summary>
    	public const int SQL_NEED_DATA = 99;

    	// Length constant value.
    	public const int SQL_MAX_OPTION_STRING_LENGTH = 256;

    	// SQLParamOptions driver arguments.
    	public const int SQL_SETPARAM_VALUE_MAX = (-1);

    	// Special length and indicator values
    	public const int
			SQL_NULL_DATA = (-1),
    		SQL_DATA_AT_EXEC = (-2);

    	/// <summary>
    	/// The length for a data-at-execution value is this offset minus the real length. Example:
    	/// a 500-byte value is sent as -100 - 500 = -600.
    	/// </summary>
    	public const int SQL_LEN_DATA_AT_EXEC_OFFSET = (-100);

    	/// <summary>
    	/// These are values of the TYPE column in SQLStatistics results. Type 0 marks the row that
    	/// carries table statistics rather than an index.
    	/// </summary>
    	public const int SQL_TABLE_STAT = 0;
    	/// <summary>
    	/// Index type 3 covers indexes that are neither clustered nor hashed.
    	/// </summary>
    	public const int SQL_INDEX_OTHER = 3;

    	/// <summary>
    	/// An indicator of -6 makes a bulk or positioned operation skip that column instead of
    	/// writing it.
    	/// </summary>
    	public const int SQL_IGNORE = (-6);
    	/// <summary>
    	/// Same value as SQL_IGNORE, under the column-oriented name.
    	/// </summary>
    	public const int SQL_COLUMN_IGNORE = SQL_IGNORE;

    	/// <summary>
    	/// Plain ODBC boolean values, 0 and 1.
    	/// </summary>
    	public const int SQL_FALSE = 0;
    	/// <summary>
    	/// Code that tests these against a returned value should compare with the exact number,
    	/// since any nonzero is not guaranteed to equal SQL_TRUE.
    	/// </summary>
    	public const int SQL_TRUE = 1;

    	/// <summary>
    	/// A length argument of -3 tells the driver that the string ends at its terminating null,
    	/// so it measures the length itself.
    	/// </summary>
    	public const int SQL_NTS = (-3);
    	public const int SQL_NTS_DOUBLE = (-1003);

    	/* SQLColumns defines */

    	public const int
			SQL_NO_NULLS = 0,
			SQL_NULLABLE = 1,
    		SQL_NULLABLE_UNKNOWN = 2;

    	// Data source types
    	public const int
			ODBC_BOTH_DSN = 0,
    		ODBC_USER_DSN = 1,
    		ODBC_SYSTEM_DSN = 2;

    	// SQLDriverConnect options
    	public const int
			SQL_DRIVER_NOPROMPT = 0,
    		SQL_DRIVER_COMPLETE = 1,
    		SQL_DRIVER_PROMPT = 2,
    		SQL_DRIVER_COMPLETE_REQUIRED = 3;

    	// SQLBulkOperations operations
    	public const int
			SQL_ADD = 4,
    		SQL_SETPOS_MAX_OPTION_VALUE = SQL_ADD,
    		SQL_UPDATE_BY_BOOKMARK = 5,
    		SQL_DELETE_BY_BOOKMARK = 6,
    		SQL_FETCH_BY_BOOKMARK = 7;

    	// Row status values
    	public const short
			SQL_ROW_SUCCESS = 0,
    		SQL_ROW_DELETED = 1,
    		SQL_ROW_UPDATED = 2,
    		SQL_ROW_NOROW = 3,
    		SQL_ROW_ADDED = 4,
    		SQL_ROW_ERROR = 5;

    	// SQLGetConnectAttr Attributes
    	// SQLGetEnvAttr Attributes
    	// SQLSetConnectAttr Attributes

    	// SQLGetConnectOption,SQLSetConnectOption,
    	public const int
			SQL_ATTR_ACCESS_MODE = 101,
    		SQL_ATTR_ASYNC_ENABLE = 4,
    		SQL_ATTR_AUTO_IPD = 10001,
    		SQL_ATTR_AUTOCOMMIT = 102,
    		SQL_ATTR_CONNECTION_DEAD = 1209,
    		SQL_ATTR_CONNECTION_TIMEOUT = 113,
    		SQL_ATTR_CURRENT_CATALOG = 109,
    		SQL_ATTR_METADATA_ID = 10014;

    	/// <summary>
    	/// Connection attributes for SQLSetConnectAttr and SQLGetConnectAttr. SQL_ATTR_CUSTOM_RTK
    	/// is numbered outside the standard attribute numbers, so it means something only to a
    	/// driver that defines attribute 20000.
    	/// </summary>
    	public const int
			SQL_ATTR_DISCONNECT_BEHAVIOR = 114,
    		SQL_ATTR_ENLIST_IN_DTC = 1207,
    		SQL_ATTR_ENLIST_IN_XA = 1208,
    		SQL_ATTR_LOGIN_TIMEOUT = 103,
    		SQL_ATTR_ODBC_CURSORS = 110,
    		SQL_ATTR_PACKET_SIZE = 112,
    		SQL_ATTR_QUIET_MODE = 111,
    		SQL_ATTR_TRACE = 104,
    		SQL_ATTR_TRACEFILE = 105,
    		SQL_ATTR_TRANSLATE_LIB = 106,
    		SQL_ATTR_TRANSLATE_OPTION = 107,

    		// Value range reported by driver
    		SQL_ATTR_TXN_ISOLATION = 108,

    		// Driver-specific: >= SQL_ATTR_DRIVER_START
    		SQL_ATTR_CUSTOM_RTK = (20000) /* 0x4E20 */;

    	/// <summary>
    	/// Connection attribute 115, kept apart from the block above and passed like any other
    	/// connection attribute number.
    	/// </summary>
    	public const int SQL_ATTR_ANSI_APP = 115;

    	/// <summary>
    	/// Reading these statement attributes returns the statement's four descriptor handles:
    	/// application row and parameter, and implementation row and parameter.
    	/// </summary>
    	public const int
			SQL_ATTR_APP_ROW_DESC = 10010,
    		SQL_ATTR_APP_PARAM_DESC = 10011,
    		SQL_ATTR_IMP_ROW_DESC = 10012,
    		SQL_ATTR_IMP_PARAM_DESC = 10013;

    	/// <summary>
    	/// These statement attributes are negative numbers, so a range check that assumes positive
    	/// attribute ids would exclude them.
    	/// </summary>
    	public const int
			SQL_ATTR_CURSOR_SCROLLABLE = (-1),
    		SQL_ATTR_CURSOR_SENSITIVITY = (-2);


    	// SQLGetStmtOption/SQLSetStmtOption arguments.
    	public const int
			SQL_QUERY_TIMEOUT = 0,
    		SQL_MAX_ROWS = 1,
    		SQL_NOSCAN = 2,
    		SQL_MAX_LENGTH = 3,
    		SQL_ASYNC_ENABLE = 4,
    		SQL_BIND_TYPE = 5,
    		SQL_CURSOR_TYPE = 6,
    		SQL_CONCURRENCY = 7,
    		SQL_KEYSET_SIZE = 8,
    		SQL_ROWSET_SIZE = 9,
    		SQL_SIMULATE_CURSOR = 10,
    		SQL_RETRIEVE_DATA = 11,
    		SQL_USE_BOOKMARKS = 12,
    		SQL_GET_BOOKMARK = 13,
    		SQL_ROW_NUMBER = 14;	//  GetStmtOption Only


    	// SQLSetStmtAttr Attributes
    	// SQLGetStmtAttr Attributes

    	// SQLSetStmtOption,SQLGetStmtOption,
    	// ODBC statement attributes

    	public const int
			SQL_ATTR_CONCURRENCY = SQL_CONCURRENCY,
    		SQL_ATTR_CURSOR_TYPE = SQL_CURSOR_TYPE,
    		SQL_ATTR_ENABLE_AUTO_IPD = 15,
    		SQL_ATTR_FETCH_BOOKMARK_PTR = 16,
    		SQL_ATTR_KEYSET_SIZE = SQL_KEYSET_SIZE,
    		SQL_ATTR_MAX_LENGTH = SQL_MAX_LENGTH,
    		SQL_ATTR_MAX_ROWS = SQL_MAX_ROWS,
    		SQL_ATTR_NOSCAN = SQL_NOSCAN,
    		SQL_ATTR_PARAM_BIND_OFFSET_PTR = 17,
    		SQL_ATTR_PARAM_BIND_TYPE = 18,
    		SQL_ATTR_PARAM_OPERATION_PTR = 19,
    		SQL_ATTR_PARAM_STATUS_PTR = 20,
    		SQL_ATTR_PARAMS_PROCESSED_PTR = 21,
    		SQL_ATTR_PARAMSET_SIZE = 22,
    		SQL_ATTR_QUERY_TIMEOUT = SQL_QUERY_TIMEOUT,
    		SQL_ATTR_RETRIEVE_DATA = SQL_RETRIEVE_DATA,
    		SQL_ATTR_ROW_BIND_OFFSET_PTR = 23,
    		SQL_ATTR_ROW_BIND_TYPE = SQL_BIND_TYPE,
    		SQL_ATTR_ROW_NUMBER = SQL_ROW_NUMBER /*GetStmtAttr*/,
    		SQL_ATTR_ROW_OPERATION_PTR = 24,
    		SQL_ATTR_ROW_STATUS_PTR = 25,
    		SQL_ATTR_ROWS_FETCHED_PTR = 26,
    		SQL_ATTR_ROW_ARRAY_SIZE = 27,
    		SQL_ATTR_SIMULATE_CURSOR = SQL_SIMULATE_CURSOR,
    		SQL_ATTR_USE_BOOKMARKS = SQL_USE_BOOKMARKS;


    	// SQLColAttributes defines

    	public const int
			// FieldIdentifier descriptor values
			SQL_DESC_COUNT = 1001,
    		SQL_DESC_TYPE = 1002,
    		SQL_DESC_LENGTH = 1003,
    		SQL_DESC_OCTET_LENGTH_PTR = 1004,
    		SQL_DESC_PRECISION = 1005,
    		SQL_DESC_SCALE = 1006,
    		SQL_DESC_DATETIME_INTERVAL_CODE = 1007,
    		SQL_DESC_NULLABLE = 1008,
    		SQL_DESC_INDICATOR_PTR = 1009,
    		SQL_DESC_DATA_PTR = 1010,
    		SQL_DESC_NAME = 1011,
    		SQL_DESC_UNNAMED = 1012,
    		SQL_DESC_OCTET_LENGTH = 1013,
    		SQL_DESC_ALLOC_TYPE = 1099;


    	/// <summary>
    	/// Values for the ODBC interface conformance level reported by SQLGetInfo. The value is a
    	/// single level, compared with ==, not a bitmask.
    	/// </summary>
    	public const int
			SQL_OIC_CORE = 1,
    		SQL_OIC_LEVEL1 = 2,
    		SQL_OIC_LEVEL2 = 3;
    	/*
	 * Special length values
	 */
    	public const int SQL_NO_ROW_NUMBER = (-1);
    	/// <summary>
    	/// Values of the row and column number diagnostic fields when a record is not tied to a
    	/// particular row or column.
    	/// </summary>
    	public const int SQL_NO_COLUMN_NUMBER = (-1);
    	/// <summary>
    	/// -2 means the driver cannot tell which row the diagnostic concerns, unlike -1, which
    	/// means it concerns no row.
    	/// </summary>
    	public const int SQL_ROW_NUMBER_UNKNOWN = (-2);
    	/// <summary>
    	/// The column counterpart of the value above: -2 means the column cannot be determined.
    	/// </summary>
    	public const int SQL_COLUMN_NUMBER_UNKNOWN = (-2);

    	/* Values for SQLColAttributes for returning character strings */
    	/* in rgbDesc and numeric values in pfDesc.  Note that the SQL_COLUMN_ defines are ODBC 1.0 only.          */
    	public const int
			SQL_COLUMN_COUNT = 0,
    		SQL_COLUMN_NAME = 1,
    		SQL_COLUMN_TYPE = 2,
    		SQL_COLUMN_LENGTH = 3,
    		SQL_COLUMN_PRECISION = 4,
    		SQL_COLUMN_SCALE = 5,
    		SQL_COLUMN_DISPLAY_SIZE = 6,
    		SQL_COLUMN_NULLABLE = 7,
    		SQL_COLUMN_UNSIGNED = 8,
    		SQL_COLUMN_MONEY = 9,
    		SQL_COLUMN_UPDATABLE = 10,
    		SQL_COLUMN_AUTO_INCREMENT = 11,
    		SQL_COLUMN_CASE_SENSITIVE = 12,
    		SQL_COLUMN_SEARCHABLE = 13,
    		SQL_COLUMN_TYPE_NAME = 14,
    		SQL_COLUMN_TABLE_NAME = 15,
    		SQL_COLUMN_OWNER_NAME = 16,
    		SQL_COLUMN_QUALIFIER_NAME = 17,
    		SQL_COLUMN_LABEL = 18,
    		SQL_COLATT_OPT_MAX = SQL_COLUMN_LABEL;

    	/*
	 * FreeStmt defines
	 */
    	public const int
			SQL_CLOSE = 0,
    		SQL_DROP = 1,
    		SQL_UNBIND = 2,
    		SQL_RESET_PARAMS = 3;

    	/* Column types for SQLSpecialColumns.   */
    	public const int
			SQL_BEST_ROWID = 1,
    		SQL_ROWVER = 2;

    	/* Scope values for SQLSpecialColumns.   */
    	public const int
			SQL_SCOPE_CURROW = 0,
    		SQL_SCOPE_TRANSACTION = 1,
    		SQL_SCOPE_SESSION = 2;

    	/// <summary>
    	/// Values of the PSEUDO_COLUMN column that SQLSpecialColumns returns for each row.
    	/// </summary>
    	public const int
			SQL_PC_UNKNOWN = 0,
    		SQL_PC_NON_PSEUDO = 1,
    		SQL_PC_PSEUDO = 2;

    	// For SQLGetInfo
    	// ODBC = 3.0
    	public const int SQL_ALL_TYPES = (0);

    	// SQLGetTypeInfo values
    	// ODBC = 3.0
    	public const int
			SQL_UNKNOWN_TYPE = 0,
    		SQL_CHAR = 1,
    		SQL_NUMERIC = 2,
    		SQL_DECIMAL = 3,
    		SQL_INTEGER = 4,
    		SQL_SMALLINT = 5,
    		SQL_FLOAT = 6,
    		SQL_REAL = 7,
    		SQL_DOUBLE = 8,
    		SQL_DATETIME = 9,
    		SQL_VARCHAR = 12,
    		SQL_TYPE_DATE = 91,
    		SQL_TYPE_TIME = 92,
    		SQL_TYPE_TIMESTAMP = 93,
    		SQL_DATE = 9,
    		SQL_INTERVAL = 10,
    		SQL_TIME = 10,
    		SQL_TIMESTAMP = 11,
    		SQL_LONGVARCHAR =	    (-1),
    		SQL_BINARY = 			(-2),
    		SQL_VARBINARY = 		(-3),
    		SQL_LONGVARBINARY = 	(-4),
    		SQL_BIGINT = 			(-5),
    		SQL_TINYINT = 	    	(-6),
    		SQL_BIT = 		    	(-7),
    		SQL_GUID = 			    (-11);

    	// Offsets for signed and unsigned C types
    	public const int
			SQL_SIGNED_OFFSET = (-20),
    		SQL_UNSIGNED_OFFSET = (-22);

    	// Defines for SQLGetTypeInfo
    	// ODBC = 3.0
    	public const int
			SQL_CODE_DATE = 1,
    		SQL_CODE_TIME = 2,
    		SQL_CODE_TIMESTAMP = 3;

    	// Interval code values
    	// ODBC 3.x
    	public const int
			SQL_CODE_YEAR = 1,
    		SQL_CODE_MONTH = 2,
    		SQL_CODE_DAY = 3,
    		SQL_CODE_HOUR = 4,
    		SQL_CODE_MINUTE = 5,
    		SQL_CODE_SECOND = 6,
    		SQL_CODE_YEAR_TO_MONTH = 7,
    		SQL_CODE_DAY_TO_HOUR = 8,
    		SQL_CODE_DAY_TO_MINUTE = 9,
    		SQL_CODE_DAY_TO_SECOND = 10,
    		SQL_CODE_HOUR_TO_MINUTE = 11,
    		SQL_CODE_HOUR_TO_SECOND = 12,
    		SQL_CODE_MINUTE_TO_SECOND = 13;

    	// SQL extended data types
    	// ODBC = 3.0
    	public const int
			SQL_INTERVAL_YEAR = 101,
    		SQL_INTERVAL_MONTH = 102,
    		SQL_INTERVAL_DAY = 103,
    		SQL_INTERVAL_HOUR = 104,
    		SQL_INTERVAL_MINUTE = 105,
    		SQL_INTERVAL_SECOND = 106,
    		SQL_INTERVAL_YEAR_TO_MONTH = 107,
    		SQL_INTERVAL_DAY_TO_HOUR = 108,
    		SQL_INTERVAL_DAY_TO_MINUTE = 109,
    		SQL_INTERVAL_DAY_TO_SECOND = 110,
    		SQL_INTERVAL_HOUR_TO_MINUTE = 111,
    		SQL_INTERVAL_HOUR_TO_SECOND = 112,
    		SQL_INTERVAL_MINUTE_TO_SECOND = 113;

    	// This define was named SQL_UNICODE before Unicode support.
    	public const int SQL_WCHAR = (-8);
    	/// <summary>
    	/// Wide (UTF-16) variable-length character type, the Unicode counterpart of SQL_VARCHAR.
    	/// </summary>
    	public const int SQL_WVARCHAR = (-9);
    	/// <summary>
    	/// Wide long character type, the Unicode counterpart of SQL_LONGVARCHAR at -1.
    	/// </summary>
    	public const int SQL_WLONGVARCHAR = (-10);

    	// C datatype to SQL datatype mapping      SQL types
    	public const int
			SQL_C_UNKNOWN_TYPE = 0,
    		SQL_C_CHAR = SQL_CHAR, // CHAR, VARCHAR, DECIMAL, NUMERIC
    		SQL_C_LONG = SQL_INTEGER,   // INTEGER
    		SQL_C_SHORT = SQL_SMALLINT,  // SMALLINT
    		SQL_C_FLOAT = SQL_REAL,    // FLOAT, REAL
    		SQL_C_DOUBLE = SQL_DOUBLE,  // FLOAT, REAL, DOUBLE
    		SQL_C_NUMERIC = SQL_NUMERIC,
    		SQL_C_DEFAULT = 99;


    	/// <summary>
    	/// Signed and unsigned C codes are formed by adding the offsets to the SQL type. For
    	/// example, SQL_C_SLONG = 4 + -20 = -16, SQL_C_ULONG = 4 + -22 = -18, SQL_C_SBIGINT = -5 +
    	/// -20 = -25 and SQL_C_UTINYINT = -6 + -22 = -28. SQL_C_DATE equals 9, the same as
    	/// SQL_DATETIME, and SQL_C_TIME equals 10, the same as SQL_INTERVAL. A switch cannot give
    	/// each pair separate case labels.
    	/// </summary>
    	public const int
			SQL_C_DATE = SQL_DATE,   // DATE
    		SQL_C_TIME = SQL_TIME,   // TIME
    		SQL_C_TIMESTAMP = SQL_TIMESTAMP,  // TIMESTAMP
    		SQL_C_TYPE_DATE = SQL_TYPE_DATE,
    		SQL_C_TYPE_TIME = SQL_TYPE_TIME,
    		SQL_C_TYPE_TIMESTAMP = SQL_TYPE_TIMESTAMP,
    		SQL_C_INTERVAL_YEAR = SQL_INTERVAL_YEAR,
    		SQL_C_INTERVAL_MONTH = SQL_INTERVAL_MONTH,
    		SQL_C_INTERVAL_DAY = SQL_INTERVAL_DAY,
    		SQL_C_INTERVAL_HOUR = SQL_INTERVAL_HOUR,
    		SQL_C_INTERVAL_MINUTE = SQL_INTERVAL_MINUTE,
    		SQL_C_INTERVAL_SECOND = SQL_INTERVAL_SECOND,
    		SQL_C_INTERVAL_YEAR_TO_MONTH = SQL_INTERVAL_YEAR_TO_MONTH,
    		SQL_C_INTERVAL_DAY_TO_HOUR = SQL_INTERVAL_DAY_TO_HOUR,
    		SQL_C_INTERVAL_DAY_TO_MINUTE = SQL_INTERVAL_DAY_TO_MINUTE,
    		SQL_C_INTERVAL_DAY_TO_SECOND = SQL_INTERVAL_DAY_TO_SECOND,
    		SQL_C_INTERVAL_HOUR_TO_MINUTE = SQL_INTERVAL_HOUR_TO_MINUTE,
    		SQL_C_INTERVAL_HOUR_TO_SECOND = SQL_INTERVAL_HOUR_TO_SECOND,
    		SQL_C_INTERVAL_MINUTE_TO_SECOND = SQL_INTERVAL_MINUTE_TO_SECOND,
    		SQL_C_BINARY = SQL_BINARY,
    		SQL_C_BIT = SQL_BIT,
    		SQL_C_SBIGINT = (SQL_BIGINT + SQL_SIGNED_OFFSET),     /* SIGNED BIGINT     */
    		SQL_C_UBIGINT = (SQL_BIGINT + SQL_UNSIGNED_OFFSET),   /* UNSIGNED BIGINT   */
    		SQL_C_TINYINT = SQL_TINYINT,
    		SQL_C_SLONG = (SQL_C_LONG + SQL_SIGNED_OFFSET),    /* SIGNED INTEGER  */
    		SQL_C_SSHORT = (SQL_C_SHORT + SQL_SIGNED_OFFSET),   /* SIGNED SMALLINT */
    		SQL_C_STINYINT = (SQL_TINYINT + SQL_SIGNED_OFFSET),  /* SIGNED TINYINT  */
    		SQL_C_ULONG = (SQL_C_LONG + SQL_UNSIGNED_OFFSET),    /* UNSIGNED INTEGER  */
    		SQL_C_USHORT = (SQL_C_SHORT + SQL_UNSIGNED_OFFSET),   /* UNSIGNED SMALLINT */
    		SQL_C_UTINYINT = (SQL_TINYINT + SQL_UNSIGNED_OFFSET),  /* UNSIGNED TINYINT  */
    		SQL_C_WCHAR = SQL_WCHAR,
    		SQL_C_GUID = SQL_GUID;

    	// SQL_ALTER_TABLE bitmasks
    	// Note that the following are in a different column of SQLGetInfo than the
    	// previous bitmasks. This is new for ODBC 2.0.
    	public const int
			SQL_AT_ADD_COLUMN = 0x00000001,
    		SQL_AT_DROP_COLUMN = 0x00000002,
    		SQL_AT_ADD_CONSTRAINT = 0x00000008,

    		// The following bitmasks are ODBC 3.0
    		SQL_AT_ADD_COLUMN_SINGLE = 0x00000020,
    		SQL_AT_ADD_COLUMN_DEFAULT = 0x00000040,
    		SQL_AT_ADD_COLUMN_COLLATION = 0x00000080,
    		SQL_AT_SET_COLUMN_DEFAULT = 0x00000100,
    		SQL_AT_DROP_COLUMN_DEFAULT = 0x00000200,
    		SQL_AT_DROP_COLUMN_CASCADE = 0x00000400,
    		SQL_AT_DROP_COLUMN_RESTRICT = 0x00000800,
    		SQL_AT_ADD_TABLE_CONSTRAINT = 0x00001000,
    		SQL_AT_DROP_TABLE_CONSTRAINT_CASCADE = 0x00002000,
    		SQL_AT_DROP_TABLE_CONSTRAINT_RESTRICT = 0x00004000,
    		SQL_AT_CONSTRAINT_NAME_DEFINITION = 0x00008000,
    		SQL_AT_CONSTRAINT_INITIALLY_DEFERRED = 0x00010000,
    		SQL_AT_CONSTRAINT_INITIALLY_IMMEDIATE = 0x00020000,
    		SQL_AT_CONSTRAINT_DEFERRABLE = 0x00040000,
    		SQL_AT_CONSTRAINT_NON_DEFERRABLE = 0x00080000;

    	// SQL_CREATE_TABLE bitmasks
    	// ODBC 2.0
    	public const int
			SQL_CT_CREATE_TABLE = 0x00000001,
    		SQL_CT_COMMIT_PRESERVE = 0x00000002,
    		SQL_CT_COMMIT_DELETE = 0x00000004,
    		SQL_CT_GLOBAL_TEMPORARY = 0x00000008,
    		SQL_CT_LOCAL_TEMPORARY = 0x00000010,

    		// The following bitmasks are ODBC 3.0
    		SQL_CT_CONSTRAINT_INITIALLY_DEFERRED = 0x00000020,
    		SQL_CT_CONSTRAINT_INITIALLY_IMMEDIATE = 0x00000040,
    		SQL_CT_CONSTRAINT_DEFERRABLE = 0x00000080,
    		SQL_CT_CONSTRAINT_NON_DEFERRABLE = 0x00000100,
    		SQL_CT_COLUMN_CONSTRAINT = 0x00000200,
    		SQL_CT_COLUMN_DEFAULT = 0x00000400,
    		SQL_CT_COLUMN_COLLATION = 0x00000800,
    		SQL_CT_TABLE_CONSTRAINT = 0x00001000,
    		SQL_CT_CONSTRAINT_NAME_DEFINITION = 0x00002000;

    	// SQL_DROP_TABLE bitmasks
    	// ODBC 2.0
    	public const int SQL_DT_DROP_TABLE = 0x00000001,
    		SQL_DT_RESTRICT = 0x00000002,   // 2.0
    		SQL_DT_CASCADE = 0x00000004;    // 2.0

    	//  SQL_DROP_VIEW bitmasks
    	// ODBC 3.0
    	public const int SQL_DV_DROP_VIEW = 0x00000001,
    		SQL_DV_RESTRICT = 0x00000002,   // 2.0
    		SQL_DV_CASCADE = 0x00000004;    // 2.0

    	/// <summary>
    	/// SQLGetInfo returns one of these GROUP BY values, not a combination, so it is compared
    	/// with ==. The bitmask groups nearby are tested with &amp;.
    	/// </summary>
    	public const int
			SQL_GB_NOT_SUPPORTED = 0,           // GROUP BY not supported
    		SQL_GB_GROUP_BY_EQUALS_SELECT = 1,  // GROUP BY must be SELECTed -- no addtl cols
    		SQL_GB_GROUP_BY_CONTAINS_SELECT = 2,// GROUP BY can contain more cols than SELECT
    		SQL_GB_NO_RELATION = 3,             // columns in GROUP BY not in SELECT -- 2.0
    		SQL_GB_COLLATE = 4;                 // COLLATE clause can follow each grouping col

    	/// <summary>
    	/// Identifier case reported by SQLGetInfo, as a single value: upper, lower, case-sensitive,
    	/// or mixed and stored case-insensitively.
    	/// </summary>
    	public const int SQL_IC_UPPER = 1,
    		SQL_IC_LOWER = 2,
    		SQL_IC_SENSITIVE = 3,
    		SQL_IC_MIXED = 4;

    	/// <summary>
    	/// Bits describing which INSERT forms a data source supports. Several can be set together.
    	/// </summary>
    	public const int SQL_IS_INSERT_LITERALS = 0x00000001,
    		SQL_IS_INSERT_SEARCHED = 0x00000002,
    		SQL_IS_SELECT_INTO = 0x00000004;

    	// SQL_SQL_CONFORMANCE bit masks
    	public const int SQL_SC_SQL92_ENTRY = 0x00000001,
    		SQL_SC_FIPS127_2_TRANSITIONAL = 0x00000002,
    		SQL_SC_SQL92_INTERMEDIATE = 0x00000004,
    		SQL_SC_SQL92_FULL = 0x00000008;

    	//      SQL_OWNER_USAGE and SQL_QUALIFIER_USAGE bitmasks
    	// ODBC 2.0

    	public const int
			SQL_OU_DML_STATEMENTS = 0x00000001,
    		SQL_SU_DML_STATEMENTS = 0x00000001,

    		SQL_OU_PROCEDURE_INVOCATION = 0x00000002,
    		SQL_SU_PROCEDURE_INVOCATION = 0x00000002,

    		SQL_OU_TABLE_DEFINITION = 0x00000004,
    		SQL_SU_TABLE_DEFINITION = 0x00000004,

    		SQL_OU_INDEX_DEFINITION = 0x00000008,
    		SQL_SU_INDEX_DEFINITION = 0x00000008,

    		SQL_OU_PRIVILEGE_DEFINITION = 0x00000010,
    		SQL_SU_PRIVILEGE_DEFINITION = 0x00000010;

    	/// <summary>
    	/// SQL_FILE_QUALIFIER and SQL_FILE_CATALOG share 2, and the SQL_QU_* and SQL_CU_* bits
    	/// match the SQL_OU_* and SQL_SU_* bits above. A returned mask decodes the same way under
    	/// either name set.
    	/// </summary>
    	public const int
			SQL_FILE_NOT_SUPPORTED = 0x00000000,
    		SQL_FILE_TABLE = 0x00000001,
    		SQL_FILE_QUALIFIER = 0x00000002,
    		SQL_FILE_CATALOG = 0x00000002,       // ODBC 3.0
    		SQL_QU_DML_STATEMENTS = 0x00000001,
    		SQL_QU_PROCEDURE_INVOCATION = 0x00000002,
    		SQL_QU_TABLE_DEFINITION = 0x00000004,
    		SQL_QU_INDEX_DEFINITION = 0x00000008,
    		SQL_QU_PRIVILEGE_DEFINITION = 0x00000010,

    		SQL_CU_DML_STATEMENTS = 0x00000001,
    		SQL_CU_PROCEDURE_INVOCATION = 0x00000002,
    		SQL_CU_TABLE_DEFINITION = 0x00000004,
    		SQL_CU_INDEX_DEFINITION = 0x00000008,
    		SQL_CU_PRIVILEGE_DEFINITION = 0x00000010;

    	// SQL_SCROLL_OPTIONS masks
    	public const int
			SQL_SO_FORWARD_ONLY = 0x00000001,
    		SQL_SO_KEYSET_DRIVEN = 0x00000002,
    		SQL_SO_DYNAMIC = 0x00000004,
    		SQL_SO_MIXED = 0x00000008,
    		SQL_SO_STATIC = 0x00000010;

    	//      SQL_FETCH_DIRECTION masks
    	public const int SQL_FD_FETCH_NEXT = 0x00000001,
    		SQL_FD_FETCH_FIRST = 0x00000002,
    		SQL_FD_FETCH_LAST = 0x00000004,
    		SQL_FD_FETCH_PRIOR = 0x00000008,
    		SQL_FD_FETCH_ABSOLUTE = 0x00000010,
    		SQL_FD_FETCH_RELATIVE = 0x00000020;

    	/// <summary>
    	/// Older API conformance levels, one value per data source rather than flags.
    	/// </summary>
    	public const int
			SQL_OAC_NONE = 0x0000,
    		SQL_OAC_LEVEL1 = 0x0001,
    		SQL_OAC_LEVEL2 = 0x0002;

    	/// <summary>
    	/// Older SQL grammar conformance levels, compared as single values.
    	/// </summary>
    	public const int
			SQL_OSC_MINIMUM = 0x0000,
    		SQL_OSC_CORE = 0x0001,
    		SQL_OSC_EXTENDED = 0x0002;

    	//      SQL_SCROLL_CONCURRENCY bitmasks
    	public const int
			SQL_SCCO_READ_ONLY = 0x00000001,
    		SQL_SCCO_LOCK = 0x00000002,
    		SQL_SCCO_OPT_ROWVER = 0x00000004,
    		SQL_SCCO_OPT_VALUES = 0x00000008;

    	//      SQL_STATIC_SENSITIVITY bitmasks      ODBC 2.0
    	public const int
			SQL_SS_ADDITIONS = 0x00000001,
    		SQL_SS_DELETIONS = 0x00000002,
    		SQL_SS_UPDATES = 0x00000004;

    	// SQL_ATTR_CURSOR_SCROLLABLE values
    	public const int
			SQL_NONSCROLLABLE = 0,
    		SQL_SCROLLABLE = 1;

    	//      Cursor attributes 1 bitmasks
    	public const int
			SQL_CA1_NEXT = 0x00000001,
    		SQL_CA1_ABSOLUTE = 0x00000002,
    		SQL_CA1_RELATIVE = 0x00000004,
    		SQL_CA1_BOOKMARK = 0x00000008,

    		SQL_CA1_LOCK_NO_CHANGE = 0x00000040,
    		SQL_CA1_LOCK_EXCLUSIVE = 0x00000080,
    		SQL_CA1_LOCK_UNLOCK = 0x00000100,

    		SQL_CA1_POS_POSITION = 0x00000200,
    		SQL_CA1_POS_UPDATE = 0x00000400,
    		SQL_CA1_POS_DELETE = 0x00000800,
    		SQL_CA1_POS_REFRESH = 0x00001000,

    		SQL_CA1_POSITIONED_UPDATE = 0x00002000,
    		SQL_CA1_POSITIONED_DELETE = 0x00004000,
    		SQL_CA1_SELECT_FOR_UPDATE = 0x00008000,

    		SQL_CA1_BULK_ADD = 0x00010000,
    		SQL_CA1_BULK_UPDATE_BY_BOOKMARK = 0x00020000,
    		SQL_CA1_BULK_DELETE_BY_BOOKMARK = 0x00040000,
    		SQL_CA1_BULK_FETCH_BY_BOOKMARK = 0x00080000;

    	// New defines for SQL3 and SQL-92

    	public const int
			SQL_SRJO_CORRESPONDING_CLAUSE = 0x00000001,
    		SQL_SRJO_CROSS_JOIN = 0x00000002,
    		SQL_SRJO_EXCEPT_JOIN = 0x00000004,
    		SQL_SRJO_FULL_OUTER_JOIN = 0x00000008,
    		SQL_SRJO_INNER_JOIN = 0x00000010,
    		SQL_SRJO_INTERSECT_JOIN = 0x00000020,
    		SQL_SRJO_LEFT_OUTER_JOIN = 0x00000040,
    		SQL_SRJO_NATURAL_JOIN = 0x00000080,
    		SQL_SRJO_RIGHT_OUTER_JOIN = 0x00000100,
    		SQL_SRJO_UNION_JOIN = 0x00000200;

    	// SQL_OJ_CAPABILITIES bitmasks
    	// NB: this means 'outer join', not what 'oj' means in {oj ...}
    	public const int
			SQL_OJ_LEFT = 0x00000001,
    		SQL_OJ_RIGHT = 0x00000002,
    		SQL_OJ_FULL = 0x00000004,
    		SQL_OJ_NESTED = 0x00000008,
    		SQL_OJ_NOT_ORDERED = 0x00000010,
    		SQL_OJ_INNER = 0x00000020,
    		SQL_OJ_ALL_COMPARISON_OPS = 0x00000040;

    	/// <summary>
    	/// Values for the use-bookmarks statement attribute. Bookmarks are off unless a caller sets
    	/// SQL_UB_ON.
    	/// </summary>
    	public const int
			SQL_UB_OFF = 0,
    		SQL_UB_ON = 1,
    		SQL_UB_DEFAULT = SQL_UB_OFF;

    	/// <summary>
    	/// Values read back from the SQL_DESC_ALLOC_TYPE field (1099). A descriptor is either
    	/// created along with its statement (1) or allocated explicitly by the application (2).
    	/// </summary>
    	public const int SQL_DESC_ALLOC_AUTO = 1,
    		SQL_DESC_ALLOC_USER = 2;

    	// SQL_ASYNC_MODE values

    	public const int SQL_AM_NONE = 0;
    	/// <summary>
    	/// In this async mode, asynchronous execution is set once for the connection.
    	/// </summary>
    	public const int SQL_AM_CONNECTION = 1;
    	/// <summary>
    	/// In this async mode, asynchronous execution can be enabled per statement.
    	/// </summary>
    	public const int SQL_AM_STATEMENT = 2;

    	// SQLColAttributes defines
    	public const int
			// FieldIdentifier descriptor values
			SQL_DESC_ARRAY_SIZE = 20,
    		SQL_DESC_ARRAY_STATUS_PTR = 21,
    		SQL_DESC_AUTO_UNIQUE_VALUE = SQL_COLUMN_AUTO_INCREMENT,
    		SQL_DESC_BASE_COLUMN_NAME = 22,
    		SQL_DESC_BASE_TABLE_NAME = 23,
    		SQL_DESC_BIND_OFFSET_PTR = 24,
    		SQL_DESC_BIND_TYPE = 25,
    		SQL_DESC_CASE_SENSITIVE = SQL_COLUMN_CASE_SENSITIVE,
    		SQL_DESC_CATALOG_NAME = SQL_COLUMN_QUALIFIER_NAME,
    		SQL_DESC_CONCISE_TYPE = SQL_COLUMN_TYPE,
    		SQL_DESC_DATETIME_INTERVAL_PRECISION = 26,
    		SQL_DESC_DISPLAY_SIZE = SQL_COLUMN_DISPLAY_SIZE,
    		SQL_DESC_FIXED_PREC_SCALE = SQL_COLUMN_MONEY,
    		SQL_DESC_LABEL = SQL_COLUMN_LABEL,
    		SQL_DESC_LITERAL_PREFIX = 27,
    		SQL_DESC_LITERAL_SUFFIX = 28,
    		SQL_DESC_LOCAL_TYPE_NAME = 29,
    		SQL_DESC_MAXIMUM_SCALE = 30,
    		SQL_DESC_MINIMUM_SCALE = 31,
    		SQL_DESC_NUM_PREC_RADIX = 32,
    		SQL_DESC_PARAMETER_TYPE = 33,
    		SQL_DESC_ROWS_PROCESSED_PTR = 34,
    		SQL_DESC_ROWVER = 35,
    		SQL_DESC_SCHEMA_NAME = SQL_COLUMN_OWNER_NAME,
    		SQL_DESC_SEARCHABLE = SQL_COLUMN_SEARCHABLE,
    		SQL_DESC_TYPE_NAME = SQL_COLUMN_TYPE_NAME,
    		SQL_DESC_TABLE_NAME = SQL_COLUMN_TABLE_NAME,
    		SQL_DESC_UNSIGNED = SQL_COLUMN_UNSIGNED,
    		SQL_DESC_UPDATABLE = SQL_COLUMN_UPDATABLE;

    	/// <summary>
    	/// Values of the auto-unique-value column field: 1 when the column fills itself in, 0
    	/// otherwise.
    	/// </summary>
    	public const int
			SQL_AA_TRUE = 1,
    		SQL_AA_FALSE = 0;

    	/* SQLBindParameter extensions */

    	public const int SQL_PARAM_TYPE_UNKNOWN = 0;
    	/// <summary>
    	/// Direction of a bound parameter, passed to SQLBindParameter. An input parameter is read
    	/// by the driver only.
    	/// </summary>
    	public const int SQL_PARAM_INPUT = 1;
    	/// <summary>
    	/// The driver reads the buffer on execute and writes it back afterwards, so it has to stay
    	/// valid until the statement completes.
    	/// </summary>
    	public const int SQL_PARAM_INPUT_OUTPUT = 2;
    	/// <summary>
    	/// Marks a result-set column in procedure column metadata rather than a parameter.
    	/// </summary>
    	public const int SQL_RESULT_COL = 3;
    	/// <summary>
    	/// The driver only writes this buffer, and its contents before execution are ignored.
    	/// </summary>
    	public const int SQL_PARAM_OUTPUT = 4;
    	/// <summary>
    	/// Identifies the procedure's return value in procedure column metadata.
    	/// </summary>
    	public const int SQL_RETURN_VALUE = 5;

    	// SQLGetEnvAttr/SQLSetEnvAttr Attributes

    	public const int SQL_ATTR_ODBC_VERSION = 200;
    	/// <summary>
    	/// Environment attribute that turns connection pooling on or off. SQL_CP_OFF below turns it
    	/// off.
    	/// </summary>
    	public const int SQL_ATTR_CONNECTION_POOLING = 201;
    	/// <summary>
    	/// Environment attribute that controls how a pooled connection is matched to a request.
    	/// </summary>
    	public const int SQL_ATTR_CP_MATCH = 202;
    	/// <summary>
    	/// Shares 10001 with SQL_ATTR_AUTO_IPD. The two are told apart only by the handle type they
    	/// are used with, environment or connection.
    	/// </summary>
    	public const int SQL_ATTR_OUTPUT_NTS = 10001;

    	/// <summary>
    	/// Declared uint, unlike most neighbours, so passing it where an int is expected needs an
    	/// explicit cast.
    	/// </summary>
    	public const uint SQL_CP_OFF = 0;
    	/// <summary>
    	/// Also 0 as a uint, so it compares equal to SQL_CP_OFF even though it belongs to a
    	/// different attribute.
    	/// </summary>
    	public const uint SQL_CP_STRICT_MATCH = 0;

    	/// <summary>
    	/// Value for SQL_ATTR_ODBC_VERSION. ODBC requires this attribute to be set on the
    	/// environment handle before a connection handle is allocated from it.
    	/// </summary>
    	public const int SQL_OV_ODBC2 = 2;
    	/// <summary>
    	/// Choosing 3 makes the driver manager use ODBC 3 behaviour, such as SQLSTATE codes and
    	/// date type numbers 91 to 93.
    	/// </summary>
    	public const int SQL_OV_ODBC3 = 3;

    	/// <summary>
    	/// Values for SQL_ATTR_ACCESS_MODE. Read-write is 0.
    	/// </summary>
    	public const int SQL_MODE_READ_WRITE = 0;
    	/// <summary>
    	/// Read-only access is a hint, and a driver may still allow writes.
    	/// </summary>
    	public const int SQL_MODE_READ_ONLY = 1;

    	/// <summary>
    	/// Value for the async-enable attributes, which keeps calls synchronous.
    	/// </summary>
    	public const int SQL_ASYNC_ENABLE_OFF = 0;

    	/// <summary>
    	/// With autocommit off, changes stay pending until the transaction is ended explicitly.
    	/// </summary>
    	public const int SQL_AUTOCOMMIT_OFF = 0;
    	/// <summary>
    	/// With autocommit on, each statement is committed as soon as it completes.
    	/// </summary>
    	public const int SQL_AUTOCOMMIT_ON = 1;

    	/// <summary>
    	/// Unsigned values read from SQL_ATTR_CONNECTION_DEAD. False means the connection was still
    	/// alive at the last check.
    	/// </summary>
    	public const uint SQL_CD_FALSE = 0;
    	/// <summary>
    	/// True means the connection is known to be lost and has to be reopened.
    	/// </summary>
    	public const uint SQL_CD_TRUE = 1;

    	/// <summary>
    	/// Values for SQL_ATTR_ODBC_CURSORS, which choose whether the ODBC cursor library is used.
    	/// With this value it is used only when the driver lacks the needed support.
    	/// </summary>
    	public const int SQL_CUR_USE_IF_NEEDED	= 0;
    	/// <summary>
    	/// With this value the cursor library is always used.
    	/// </summary>
    	public const int SQL_CUR_USE_ODBC		= 1;
    	/// <summary>
    	/// With this value the driver's own cursors are used.
    	/// </summary>
    	public const int SQL_CUR_USE_DRIVER		= 2;

    	/// <summary>
    	/// Values for the no-scan attribute. With scanning off, the driver looks for escape clauses
    	/// itself. ToNativeSql below rewrites some of those clauses in managed code.
    	/// </summary>
    	public const int SQL_NOSCAN_OFF = 0;
    	/// <summary>
    	/// With scanning on, the driver sends the SQL without looking for escape clauses.
    	/// </summary>
    	public const int SQL_NOSCAN_ON = 1;
    	/// <summary>
    	/// By default the driver scans for escape clauses.
    	/// </summary>
    	public const int SQL_NOSCAN_DEFAULT = SQL_NOSCAN_OFF;

    	// SQLBindCol Defines
    	public const int SQL_BIND_BY_COLUMN = 0;

    	/// <summary>
    	/// Column-wise binding is the default. A nonzero SQL_ATTR_ROW_BIND_TYPE gives the size of
    	/// one row's structure for row-wise binding.
    	/// </summary>
    	public const int SQL_BIND_TYPE_DEFAULT = SQL_BIND_BY_COLUMN;




    	// Cursor orientations:
    	// SQLFetchScroll FetchOrientations
    	public const int SQL_FETCH_NEXT = 1;
    	/// <summary>
    	/// Orientations for SQLFetchScroll. Fetch-first moves the cursor to the first rowset.
    	/// </summary>
    	public const int SQL_FETCH_FIRST = 2;
    	/// <summary>
    	/// Fetch-last moves the cursor to the last rowset.
    	/// </summary>
    	public const int SQL_FETCH_LAST = 3;
    	/// <summary>
    	/// Fetch-prior moves the cursor back one rowset.
    	/// </summary>
    	public const int SQL_FETCH_PRIOR = 4;
    	/// <summary>
    	/// For an absolute fetch, the FetchOffset argument holds the row number to move to.
    	/// </summary>
    	public const int SQL_FETCH_ABSOLUTE = 5;
    	/// <summary>
    	/// For a relative fetch, FetchOffset counts rows forward or back from the current rowset.
    	/// </summary>
    	public const int SQL_FETCH_RELATIVE = 6;

    	// SQLDataSources directions

    	public const int SQL_FETCH_FIRST_USER = 31;
    	/// <summary>
    	/// Starting directions for SQLDataSources, which list user or system data sources only.
    	/// Later calls continue the listing with SQL_FETCH_NEXT.
    	/// </summary>
    	public const int SQL_FETCH_FIRST_SYSTEM = 32;




    	/// <summary>
    	/// Older scroll-option codes use 0 and negative numbers, unlike the SQL_CURSOR_* values
    	/// below. The two sets cannot be swapped.
    	/// </summary>
    	public const int SQL_SCROLL_FORWARD_ONLY = (0);
    	/// <summary>
    	/// Keyset-driven is -1 here but 1 in SQL_CURSOR_KEYSET_DRIVEN.
    	/// </summary>
    	public const int SQL_SCROLL_KEYSET_DRIVEN = (-1);
    	/// <summary>
    	/// Dynamic is -2 here but 2 in SQL_CURSOR_DYNAMIC.
    	/// </summary>
    	public const int SQL_SCROLL_DYNAMIC = (-2);
    	/// <summary>
    	/// Static is -3 here but 3 in SQL_CURSOR_STATIC.
    	/// </summary>
    	public const int SQL_SCROLL_STATIC = (-3);

    	// ODBC = 3.0 
    	public const int
			// Forward-only cursor attributes 2
			SQL_FORWARD_ONLY_CURSOR_ATTRIBUTES2 = 147,

    		// Static cursor attributes 2
    		SQL_STATIC_CURSOR_ATTRIBUTES2 = 168,

    		//Keyset-driven cursor attributes 2
    		SQL_KEYSET_CURSOR_ATTRIBUTES2 = 151,

    		// Dynamic cursor attributes 2
    		SQL_DYNAMIC_CURSOR_ATTRIBUTES2 = 145;

    	/// <summary>
    	/// Values for SQL_ATTR_CONCURRENCY. Read-only forbids updates through the cursor.
    	/// </summary>
    	public const int SQL_CONCUR_READ_ONLY = 1;
    	/// <summary>
    	/// This level locks rows so an update through the cursor can succeed.
    	/// </summary>
    	public const int SQL_CONCUR_LOCK = 2;
    	/// <summary>
    	/// Optimistic concurrency that compares row versions.
    	/// </summary>
    	public const int SQL_CONCUR_ROWVER = 3;
    	/// <summary>
    	/// Optimistic concurrency that compares column values.
    	/// </summary>
    	public const int SQL_CONCUR_VALUES = 4;
    	/// <summary>
    	/// Read-only is the default, so updates need a different value set first.
    	/// </summary>
    	public const int SQL_CONCUR_DEFAULT = SQL_CONCUR_READ_ONLY;

    	// Cursor attributes 2 concurrency bitmasks
    	public const int SQL_CA2_READ_ONLY_CONCURRENCY = 0x00000001;
    	/// <summary>
    	/// These are bit flags, while SQL_CONCUR_* are counting values. Lock is 2 in both, but
    	/// row-version is 3 as a setting and 0x4 as a flag, so a setting cannot be tested against a
    	/// mask directly.
    	/// </summary>
    	public const int SQL_CA2_LOCK_CONCURRENCY = 0x00000002;
    	/// <summary>
    	/// Bit 0x4 reports support for row-version optimistic concurrency.
    	/// </summary>
    	public const int SQL_CA2_OPT_ROWVER_CONCURRENCY = 0x00000004;
    	/// <summary>
    	/// Bit 0x8 reports support for value-comparison optimistic concurrency.
    	/// </summary>
    	public const int SQL_CA2_OPT_VALUES_CONCURRENCY = 0x00000008;





    	// CLI Option Value
    	public const int SQL_CURSOR_FORWARD_ONLY = (0);
    	/// <summary>
    	/// Values for SQL_ATTR_CURSOR_TYPE, counting up from forward-only at 0.
    	/// </summary>
    	public const int SQL_CURSOR_KEYSET_DRIVEN = (1);
    	/// <summary>
    	/// Dynamic cursors see changes made by others while scrolling.
    	/// </summary>
    	public const int SQL_CURSOR_DYNAMIC = (2);
    	/// <summary>
    	/// Static cursors show a fixed copy of the result set.
    	/// </summary>
    	public const int SQL_CURSOR_STATIC = (3);
    	/// <summary>
    	/// Forward-only is the default cursor type.
    	/// </summary>
    	public const int SQL_CURSOR_TYPE_DEFAULT = SQL_CURSOR_FORWARD_ONLY;

    	// SQL_CURSOR_COMMIT_BEHAVIOR values
    	public const int SQL_CB_DELETE = 0, SQL_CB_CLOSE = 1, SQL_CB_PRESERVE = 2;

    	// SQL_CORRELATION_NAME values
    	public const int SQL_CN_NONE = 0,
    		SQL_CN_DIFFERENT = 1,
    		SQL_CN_ANY = 2;

    	// SQL_NON_NULLABLE_COLUMNS values
    	public const int SQL_NNC_NULL = 0,
    		SQL_NNC_NON_NULL = 1;

    	// SQL_PARAM_ARRAY_ROW_COUNTS values
    	public const int SQL_PARC_BATCH = 1,
    		SQL_PARC_NO_BATCH = 2;

    	// SQL_PARAM_ARRAY_SELECTS values
    	public const int SQL_PAS_BATCH = 1,
    		SQL_PAS_NO_BATCH = 2,
    		SQL_PAS_NO_SELECT = 3;

    	// Values of Attributes

    	//      SQL_AGGREGATE_FUNCTIONS bitmasks
    	public const int SQL_AF_AVG = 0x00000001,
    		SQL_AF_COUNT = 0x00000002,
    		SQL_AF_MAX = 0x00000004,
    		SQL_AF_MIN = 0x00000008,
    		SQL_AF_SUM = 0x00000010,
    		SQL_AF_DISTINCT = 0x00000020,
    		SQL_AF_ALL = 0x00000040;

    	//      SQL_CONCAT_NULL_BEHAVIOR values
    	public const int SQL_CB_NULL = 0x0000,
    		SQL_CB_NON_NULL = 0x0001;

    	//      SQL_NULL_COLLATION values
    	public const int SQL_NC_HIGH = 0,
    		SQL_NC_LOW = 1,
    		SQL_NC_START = 0x0002,
    		SQL_NC_END = 0x0004;

    	//      Values for SQL_GETDATA_EXTENSIONS bitmask
    	public const int SQL_GD_ANY_COLUMN = 0x00000001,        //  1
    		SQL_GD_ANY_ORDER = 0x00000002,        //  2
    		SQL_GD_BLOCK = 0x00000004,            //  4
    		SQL_GD_BOUND = 0x00000008;            //  8

    	//      SQL_POS_OPERATIONS masks
    	public const int SQL_POS_POSITION = 0x00000001,
    		SQL_POS_REFRESH = 0x00000002,
    		SQL_POS_UPDATE = 0x00000004,
    		SQL_POS_DELETE = 0x00000008,
    		SQL_POS_ADD = 0x00000010;

    	// SQL_QUALIFIER_LOCATION values
    	public const int SQL_QL_START = 0x0001,
    		SQL_QL_END = 0x0002;

    	// SQL_CATALOG_LOCATION values
    	public const int SQL_CL_START = SQL_QL_START,
    		SQL_CL_END = SQL_QL_END;

    	// Searchable predicate values
    	public const int SQL_PRED_NONE = 0,
    		SQL_PRED_CHAR = 1,
    		SQL_PRED_BASIC = 2;

    	// Column updatability values
    	public const int SQL_ATTR_READONLY = 0,
    		SQL_ATTR_WRITE = 1,
    		SQL_ATTR_READWRITE_UNKNOWN = 2;

    	// SQL_COLUMN_SEARCHABLE values
    	public const int SQL_UNSEARCHABLE = 0,
    		SQL_LIKE_ONLY = 1,
    		SQL_ALL_EXCEPT_LIKE = 2,
    		SQL_SEARCHABLE = 3,
    		SQL_PRED_SEARCHABLE = SQL_SEARCHABLE;

    	// SQL_DESC_UNNAMED values
    	public const int SQL_NAMED = 0,
    		SQL_UNNAMED = 1;

    	// SQL_RETRIEVE_DATA values
    	public const int SQL_RD_OFF = 0,
    		SQL_RD_ON = 1,
    		SQL_RD_DEFAULT = SQL_RD_ON;

    	// SQLStatistics index types
    	public const int SQL_INDEX_UNIQUE = 0,
    		SQL_INDEX_ALL = 1;

    	// SQL_SQL92_PREDICATES bitmasks
    	public const int SQL_SP_EXISTS = 0x00000001,
    		SQL_SP_ISNOTNULL = 0x00000002,
    		SQL_SP_ISNULL = 0x00000004,
    		SQL_SP_MATCH_FULL = 0x00000008,
    		SQL_SP_MATCH_PARTIAL = 0x00000010,
    		SQL_SP_MATCH_UNIQUE_FULL = 0x00000020,
    		SQL_SP_MATCH_UNIQUE_PARTIAL = 0x00000040,
    		SQL_SP_OVERLAPS = 0x00000080,
    		SQL_SP_UNIQUE = 0x00000100,
    		SQL_SP_LIKE = 0x00000200,
    		SQL_SP_IN = 0x00000400,
    		SQL_SP_BETWEEN = 0x00000800,
    		SQL_SP_COMPARISON = 0x00001000,
    		SQL_SP_QUANTIFIED_COMPARISON = 0x00002000;

    	// Diagnostic fields
    	public const int SQL_DIAG_CURSOR_ROW_COUNT = (-1249),
    		SQL_DIAG_ROW_NUMBER = (-1248),
    		SQL_DIAG_COLUMN_NUMBER = (-1247),
    		SQL_DIAG_RETURNCODE = 1,
    		SQL_DIAG_NUMBER = 2,
    		SQL_DIAG_ROW_COUNT = 3,
    		SQL_DIAG_SQLSTATE = 4,
    		SQL_DIAG_NATIVE = 5,
    		SQL_DIAG_MESSAGE_TEXT = 6,
    		SQL_DIAG_DYNAMIC_FUNCTION = 7,
    		SQL_DIAG_CLASS_ORIGIN = 8,
    		SQL_DIAG_SUBCLASS_ORIGIN = 9,
    		SQL_DIAG_CONNECTION_NAME = 10,
    		SQL_DIAG_SERVER_NAME = 11,
    		SQL_DIAG_DYNAMIC_FUNCTION_CODE = 12;

    	// SQL_SUBQUERIES bitmasks
    	public const int SQL_SQ_COMPARISON = 0x00000001,
    		SQL_SQ_EXISTS = 0x00000002,
    		SQL_SQ_IN = 0x00000004,
    		SQL_SQ_QUANTIFIED = 0x00000008,
    		SQL_SQ_CORRELATED_SUBQUERIES = 0x00000010;

    	// SQL_UNION bitmasks
    	public const int SQL_U_UNION = 0x00000001,
    		SQL_U_UNION_ALL = 0x00000002;

    	// SQL_STRING_FUNCTIONS bitmasks
    	public const int SQL_FN_STR_CONCAT = 0x00000001,
    		SQL_FN_STR_INSERT = 0x00000002,
    		SQL_FN_STR_LEFT = 0x00000004,
    		SQL_FN_STR_LTRIM = 0x00000008,
    		SQL_FN_STR_LENGTH = 0x00000010,
    		SQL_FN_STR_LOCATE = 0x00000020,
    		SQL_FN_STR_LCASE = 0x00000040,
    		SQL_FN_STR_REPEAT = 0x00000080,
    		SQL_FN_STR_REPLACE = 0x00000100,
    		SQL_FN_STR_RIGHT = 0x00000200,
    		SQL_FN_STR_RTRIM = 0x00000400,
    		SQL_FN_STR_SUBSTRING = 0x00000800,
    		SQL_FN_STR_UCASE = 0x00001000,
    		SQL_FN_STR_ASCII = 0x00002000,
    		SQL_FN_STR_CHAR = 0x00004000,
    		SQL_FN_STR_DIFFERENCE = 0x00008000,
    		SQL_FN_STR_LOCATE_2 = 0x00010000,
    		SQL_FN_STR_SOUNDEX = 0x00020000,
    		SQL_FN_STR_SPACE = 0x00040000,
    		SQL_FN_STR_BIT_LENGTH = 0x00080000,
    		SQL_FN_STR_CHAR_LENGTH = 0x00100000,
    		SQL_FN_STR_CHARACTER_LENGTH = 0x00200000,
    		SQL_FN_STR_OCTET_LENGTH = 0x00400000,
    		SQL_FN_STR_POSITION = 0x00800000;

    	// SQL_NUMERIC_FUNCTIONS bitmasks
    	public const int SQL_FN_NUM_ABS = 0x00000001,
    		SQL_FN_NUM_ACOS = 0x00000002,
    		SQL_FN_NUM_ASIN = 0x00000004,
    		SQL_FN_NUM_ATAN = 0x00000008,
    		SQL_FN_NUM_ATAN2 = 0x00000010,
    		SQL_FN_NUM_CEILING = 0x00000020,
    		SQL_FN_NUM_COS = 0x00000040,
    		SQL_FN_NUM_COT = 0x00000080,
    		SQL_FN_NUM_EXP = 0x00000100,
    		SQL_FN_NUM_FLOOR = 0x00000200,
    		SQL_FN_NUM_LOG = 0x00000400,
    		SQL_FN_NUM_MOD = 0x00000800,
    		SQL_FN_NUM_SIGN = 0x00001000,
    		SQL_FN_NUM_SIN = 0x00002000,
    		SQL_FN_NUM_SQRT = 0x00004000,
    		SQL_FN_NUM_TAN = 0x00008000,
    		SQL_FN_NUM_PI = 0x00010000,
    		SQL_FN_NUM_RAND = 0x00020000,
    		SQL_FN_NUM_DEGREES = 0x00040000,
    		SQL_FN_NUM_LOG10 = 0x00080000,
    		SQL_FN_NUM_POWER = 0x00100000,
    		SQL_FN_NUM_RADIANS = 0x00200000,
    		SQL_FN_NUM_ROUND = 0x00400000,
    		SQL_FN_NUM_TRUNCATE = 0x00800000;

    	// SQL_TIMEDATE_FUNCTIONS bitmasks
    	public const int SQL_FN_TD_NOW = 0x00000001,
    		SQL_FN_TD_CURDATE = 0x00000002,
    		SQL_FN_TD_DAYOFMONTH = 0x00000004,
    		SQL_FN_TD_DAYOFWEEK = 0x00000008,
    		SQL_FN_TD_DAYOFYEAR = 0x00000010,
    		SQL_FN_TD_MONTH = 0x00000020,
    		SQL_FN_TD_QUARTER = 0x00000040,
    		SQL_FN_TD_WEEK = 0x00000080,
    		SQL_FN_TD_YEAR = 0x00000100,
    		SQL_FN_TD_CURTIME = 0x00000200,
    		SQL_FN_TD_HOUR = 0x00000400,
    		SQL_FN_TD_MINUTE = 0x00000800,
    		SQL_FN_TD_SECOND = 0x00001000,
    		SQL_FN_TD_TIMESTAMPADD = 0x00002000,
    		SQL_FN_TD_TIMESTAMPDIFF = 0x00004000,
    		SQL_FN_TD_DAYNAME = 0x00008000,
    		SQL_FN_TD_MONTHNAME = 0x00010000,
    		SQL_FN_TD_CURRENT_DATE = 0x00020000,
    		SQL_FN_TD_CURRENT_TIME = 0x00040000,
    		SQL_FN_TD_CURRENT_TIMESTAMP = 0x00080000,
    		SQL_FN_TD_EXTRACT = 0x00100000;

    	/// <summary>
    	/// Convert any escape sequences in the Odbc-sql to have native SQL calls
    	/// </summary>
    	/// <param name="sql"></param>
    	/// <returns></returns>
    	public static string ToNativeSql(string sql)
    	{
            // A statement whose first non-blank character is '{', such as "{call p(?)}", comes
            // back unchanged, and no clause inside it is rewritten. Only ' ' is trimmed here, so a
            // leading tab or newline before '{' lets the scan run. Null and "" are returned as
            // passed.
            if (string.IsNullOrEmpty(sql) || sql.TrimStart(' ').StartsWith("{")) return sql;

            // readEvt is true between an opening '{' and its '}'. ret gathers the output, and arg
            // gathers the body of the current clause without its braces.
            bool readEvt = false;
            var ret = new StringBuilder();
            var arg = new StringBuilder();

            // Each character goes either to ret (outside a clause) or to arg (inside one). The
            // braces that open and close a clause are never copied. Braces inside quoted literals
            // count too, because quoting is not tracked.
            for (int i = 0; i < sql.Length; i++)
            {
                // Characters are UTF-16 code units. Braces are single units, so surrogate pairs
                // pass through intact in either buffer.
                var ch = sql[i];

                // Only a '{' met outside a clause opens one; a '{' inside falls to the arg branch,
                // so braces do not nest. Example: "{fn A({x})}" closes at the first '}', leaving
                // body "fn A({x". The ")}" left over goes to ret as plain text, giving " A({x )}".
                if (!readEvt && ch == '{')
                {
                    readEvt = true;
                    // Skipping the rest of the loop body keeps the opening brace out of both
                    // buffers.
                    continue;
                }
                else if (readEvt && ch == '}')
                {
                    // The flag is cleared before the body is examined. Whatever branch runs, the
                    // next '{' starts a new clause.
                    readEvt = false;

                    // The body is trimmed of spaces only and split on single spaces, so sa[0] is
                    // the keyword ("fn", "oj", "d", "t", "ts"). String.Split never returns an
                    // empty array, so the Length check always holds; an empty body "{}" gives one
                    // empty token that matches no keyword and is written back as read.
                    var trimmed = arg.ToString().Trim(' ');
                    // Split(' ') keeps empty entries, so "fn  UCASE(x)" with two spaces gives
                    // ["fn", "", "UCASE(x)"]. Only sa[0] and the count are read, so the extra
                    // entry does no harm.
                    var sa = trimmed.Split(' ');

                    if (sa.Length > 0)
                    {
                        // trimmed begins with exactly this token, so cutting token.Length
                        // characters from it below removes the keyword and nothing else.
                        var token = sa[0];

                        // NT is called with the literal keyword and the token, and its answer
                        // picks the branch. The checks run in order: fn, then oj, then d, t and
                        // ts.
                        if (CalendarEvents.StringUtil2.NT("fn", token))
                        {                            
                            // Example: "{fn UCASE(name)}" gives body "fn UCASE(name)".
                            // Substring(2) leaves " UCASE(name)", TrimStart drops the blank, and "
                            // UCASE(name) " is written. The function itself is not translated;
                            // only the braces and keyword go. When the body is just "fn", the raw
                            // body is written back in braces with a blank on each side.
                            if (sa.Length > 1)
                                ret.Append(" ").Append(trimmed.Substring(token.Length).TrimStart(' ')).Append(" ");  // because we find that some lex'er wont enclose escape seq in blanks
                            else 
                                ret.Append(" {").Append(arg.ToString()).Append("} ");  // leave it alone
                        }
                        else if (CalendarEvents.StringUtil2.NT("oj", token))
                        {
                            // Here the space-trimmed body is used, so the keyword sits at its
                            // start and Substring(2) cuts exactly "oj", even with a leading blank
                            // as in "{ oj a LEFT OUTER JOIN b ...}". Example: "oj a
                            // LEFT OUTER JOIN b ON a.x=b.x" gives " a LEFT OUTER JOIN b ON
                            // a.x=b.x". No blanks are added around the result.
                            var escseq = trimmed.Trim('{', '}');
                            // No blank follows the result either, so text right after the '}'
                            // touches it. Example: "{oj a LEFT OUTER JOIN b ON a.x=b.x}WHERE"
                            // yields "...a.x=b.xWHERE".
                            ret.Append(escseq.Substring(2));
                        }
                        else if (CalendarEvents.StringUtil2.NT("d", token) || CalendarEvents.StringUtil2.NT("t", token) || CalendarEvents.StringUtil2.NT("ts", token))
                        {
                            // Date, Time, TimeStamp
                            var escseq = trimmed.Substring(token.Length).TrimStart(' ');
                            // Example: "{d 'v'}" gives body "d 'v'", escseq "'v'", and " 'v' " is
                            // written. "{ts 'v'}" cuts two characters instead of one. The literal
                            // is kept exactly as written and is not converted to another format.
                            ret.Append(" ").Append(escseq).Append(" ");

                            // Create a new buffer for the next string
                            arg = new StringBuilder();
                            // arg has to be renewed before the next '{'. Otherwise the next
                            // clause's body would start with this clause's text.
                            continue;
                        }                        
                        else
                            ret.Append("{").Append(arg.ToString()).Append("}");
                    }

                    // Create a new buffer for the next string
                    arg = new StringBuilder();
                    // Every closed clause ends here or just above. A keyword that is not handled,
                    // such as "call" or "escape", is written back in braces as it was read.
                    continue;
                }
                else if (readEvt)
                    arg.Append(ch);
                else
                    ret.Append(ch);
            }

            // If the text ends while a clause is still open, the last '{' and the characters read
            // since it are written back to the result as they were read.
            if (readEvt)
                ret.Append('{').Append(arg.ToString());
            // Characters outside clauses, including any stray '}', are copied unchanged. Each
            // rewritten clause may lengthen or shorten the text by the blanks added and the
            // keyword and braces removed.
            return ret.ToString();
    	}

    	// Used by rowbasedquery
    	public static string SQL_ALL_CATALOGS = "%";
    	/// <summary>
    	/// "%" is the ODBC search-pattern wildcard for any run of characters, so passing it as the
    	/// catalog pattern matches every catalog.
    	/// </summary>
    	public static string SQL_ALL_SCHEMAS = "%";
    	/// <summary>
    	/// Used as a schema or table pattern, "%" matches all names. These are static fields, not
    	/// const, so an assignment anywhere changes what every later reader gets.
    	/// </summary>
    	public static string SQL_ALL_TABLES = "%";
    	/// <summary>
    	/// Passed as the table-type argument, "%" asks for tables of every type.
    	/// </summary>
    	public static string SQL_ALL_TABLE_TYPES = "%";

    }
}
