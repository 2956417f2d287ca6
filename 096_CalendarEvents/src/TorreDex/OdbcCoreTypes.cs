/*
 * Declares enums named after ODBC constants for C buffer types, SQL column types and connection
 * info keys, plain structs for date, time, numeric and interval values, and two interfaces through
 * which a settings page and its host exchange driver, DSN and connection-string data. Nothing here
 * has behaviour, so the meaning lies in the numeric values and field order, not in the order the
 * names are listed.
 */
namespace TorreDex
{
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	/// <summary>
	/// Members are out of numeric order and include negatives, so compare by value, never by
	/// position. default(C_Type) reads as SQL_C_UNKNOWN_TYPE, the member with value 0, while
	/// SQL_C_DEFAULT is 99.
	/// </summary>
	internal enum C_Type
	{
		SQL_C_DEFAULT = 99,
		SQL_C_UNKNOWN_TYPE = 0,
		SQL_C_CHAR = 1,
		/// <summary>
		/// Shares -8 with SQL_Type.SQL_WCHAR, and many members share values with same-named
		/// SQL_Type members (SQL_C_CHAR and SQL_CHAR are both 1), so casting between the enums
		/// keeps those pairs aligned; signed and unsigned forms such as SQL_C_SSHORT -15 and
		/// SQL_C_USHORT -17 have no SQL_Type counterpart.
		/// </summary>
		SQL_C_WCHAR = -8,
		SQL_C_SSHORT = -15,
		SQL_C_USHORT = -17,
		SQL_C_SLONG = -16,
		SQL_C_ULONG = -18,
		SQL_C_FLOAT = 7,
		SQL_C_DOUBLE = 8,
		SQL_C_BIT = -7,
		SQL_C_STINYINT = -26,
		SQL_C_UTINYINT = -28,
		SQL_C_SBIGINT = -25,
		SQL_C_UBIGINT = -27,
		SQL_C_BINARY = -2,
		SQL_C_NUMERIC = 2,
		SQL_C_GUID = -11,
		SQL_C_TYPE_DATE = 91,
		SQL_C_TYPE_TIME = 92,
		SQL_C_TYPE_TIMESTAMP = 93,
		SQL_C_INTERVAL_YEAR = 101,
		SQL_C_INTERVAL_MONTH = 102,
		SQL_C_INTERVAL_DAY = 103,
		SQL_C_INTERVAL_HOUR = 104,
		SQL_C_INTERVAL_MINUTE = 105,
		SQL_C_INTERVAL_SECOND = 106,
		SQL_C_INTERVAL_YEAR_TO_MONTH = 107,
		SQL_C_INTERVAL_DAY_TO_HOUR = 108,
		SQL_C_INTERVAL_DAY_TO_MINUTE = 109,
		SQL_C_INTERVAL_DAY_TO_SECOND = 110,
		SQL_C_INTERVAL_HOUR_TO_MINUTE = 111,
		SQL_C_INTERVAL_HOUR_TO_SECOND = 112,
		SQL_C_INTERVAL_MINUTE_TO_SECOND = 113,
		/// <summary>
		/// These forms without a sign prefix reuse the values of SQL_Type.SQL_SMALLINT (5),
		/// SQL_INTEGER (4) and SQL_TINYINT (-6), and differ from the signed forms -15, -16 and -26.
		/// </summary>
		SQL_C_SHORT = 5,
		SQL_C_LONG = 4,
		SQL_C_TINYINT = -6,
		/// <summary>
		/// Both the 9 to 11 and the 91 to 93 sets are present, so a check for a date, time or
		/// timestamp buffer must test both values to catch either spelling.
		/// </summary>
		SQL_C_DATE = 9,
		SQL_C_TIME = 10,
		SQL_C_TIMESTAMP = 11,
	}

	/// <summary>
	/// Four column kinds numbered 0 to 3; default(ColumnType) is Varchar.
	/// </summary>
	internal enum ColumnType
	{
		Varchar = 0,
		Integer = 1,
		Smallint = 2,
		Datetime = 3,
	}

	/// <summary>
	/// Passed to ICustomDSNPage.Apply; its zero value, and so the default, is CONNECTIONSTRING.
	/// </summary>
	public enum ConfigType
	{
		CONNECTIONSTRING = 0,
		DSN = 1,
		FILEDSN = 2,
		DSNWITHCONNSTR = 3,
	}

	/// <summary>
	/// Several names alias one value: SQL_QUALIFIER_TERM and SQL_CATALOG_TERM are both 42, and the
	/// OWNER/SCHEMA and QUALIFIER/CATALOG pairs likewise share 39, 41, 91, 92 and 114. ToString on
	/// such a value yields only one of the names, and a switch cannot list both aliases as separate
	/// cases because the labels would collide.
	/// </summary>
	internal enum ConnInfoType
	{
		SQL_DTC_TRANSITION_COST = 1750,
		SQL_ACTIVE_ENVIRONMENTS = 116,
		SQL_ASYNC_MODE = 10021,
		SQL_BATCH_ROW_COUNT = 120,
		SQL_BATCH_SUPPORT = 121,
		SQL_DATA_SOURCE_NAME = 2,
		SQL_DRIVER_HDBC = 3,
		SQL_DRIVER_HDESC = 135,
		SQL_DRIVER_HENV = 4,
		SQL_DRIVER_HLIB = 76,
		SQL_DRIVER_HSTMT = 5,
		SQL_DRIVER_NAME = 6,
		SQL_DRIVER_ODBC_VER = 77,
		SQL_DRIVER_VER = 7,
		SQL_DYNAMIC_CURSOR_ATTRIBUTES1 = 144,
		SQL_DYNAMIC_CURSOR_ATTRIBUTES2 = 145,
		SQL_FORWARD_ONLY_CURSOR_ATTRIBUTES1 = 146,
		SQL_FORWARD_ONLY_CURSOR_ATTRIBUTES2 = 147,
		SQL_FILE_USAGE = 84,
		SQL_GETDATA_EXTENSIONS = 81,
		SQL_INFO_SCHEMA_VIEWS = 149,
		SQL_KEYSET_CURSOR_ATTRIBUTES1 = 150,
		SQL_KEYSET_CURSOR_ATTRIBUTES2 = 151,
		SQL_MAX_ASYNC_CONCURRENT_STATEMENTS = 10022,
		SQL_MAX_CONCURRENT_ACTIVITIES = 1,
		/// <summary>
		/// Value 0, so an uninitialized ConnInfoType reads as this member.
		/// </summary>
		SQL_MAX_DRIVER_CONNECTIONS = 0,
		SQL_ODBC_INTERFACE_CONFORMANCE = 152,
		SQL_STANDARD_CLI_CONFORMANCE = 166,
		SQL_ODBC_VER = 10,
		SQL_PARAM_ARRAY_ROW_COUNTS = 153,
		SQL_PARAM_ARRAY_SELECTS = 154,
		SQL_ROW_UPDATES = 11,
		SQL_SEARCH_PATTERN_ESCAPE = 14,
		SQL_SERVER_NAME = 13,
		SQL_STATIC_CURSOR_ATTRIBUTES1 = 167,
		SQL_STATIC_CURSOR_ATTRIBUTES2 = 168,
		SQL_DATABASE_NAME = 16,
		SQL_DBMS_NAME = 17,
		SQL_DBMS_VER = 18,
		SQL_ACCESSIBLE_PROCEDURES = 20,
		SQL_ACCESSIBLE_TABLES = 19,
		SQL_BOOKMARK_PERSISTENCE = 82,
		SQL_QUALIFIER_TERM = 42,
		SQL_CATALOG_TERM = 42,
		SQL_COLLATION_SEQ = 10004,
		SQL_CONCAT_NULL_BEHAVIOR = 22,
		SQL_CURSOR_COMMIT_BEHAVIOR = 23,
		SQL_CURSOR_ROLLBACK_BEHAVIOR = 24,
		SQL_CURSOR_SENSITIVITY = 10001,
		SQL_DATA_SOURCE_READ_ONLY = 25,
		SQL_DEFAULT_TXN_ISOLATION = 26,
		SQL_DESCRIBE_PARAMETER = 10002,
		SQL_MULT_RESULT_SETS = 36,
		SQL_MULTIPLE_ACTIVE_TXN = 37,
		SQL_NEED_LONG_DATA_LEN = 111,
		SQL_NULL_COLLATION = 85,
		SQL_PROCEDURE_TERM = 40,
		SQL_OWNER_TERM = 39,
		SQL_SCHEMA_TERM = 39,
		SQL_SCROLL_OPTIONS = 44,
		SQL_TABLE_TERM = 45,
		SQL_TXN_CAPABLE = 46,
		SQL_TXN_ISOLATION_OPTION = 72,
		SQL_USER_NAME = 47,
		SQL_AGGREGATE_FUNCTIONS = 169,
		SQL_ALTER_DOMAIN = 117,
		SQL_ALTER_TABLE = 86,
		SQL_SQL_DATETIME_LITERALS = 119,
		SQL_QUALIFIER_LOCATION = 114,
		SQL_CATALOG_LOCATION = 114,
		SQL_CATALOG_NAME = 10003,
		SQL_QUALIFIER_NAME_SEPARATOR = 41,
		SQL_CATALOG_NAME_SEPARATOR = 41,
		SQL_QUALIFIER_USAGE = 92,
		SQL_CATALOG_USAGE = 92,
		SQL_COLUMN_ALIAS = 87,
		SQL_CORRELATION_NAME = 74,
		SQL_CREATE_ASSERTION = 127,
		SQL_CREATE_CHARACTER_SET = 128,
		SQL_CREATE_COLLATION = 129,
		SQL_CREATE_DOMAIN = 130,
		SQL_CREATE_SCHEMA = 131,
		SQL_CREATE_TABLE = 132,
		SQL_CREATE_TRANSLATION = 133,
		SQL_DDL_INDEX = 170,
		SQL_DROP_ASSERTION = 136,
		SQL_DROP_CHARACTER_SET = 137,
		SQL_DROP_COLLATION = 138,
		SQL_DROP_DOMAIN = 139,
		SQL_DROP_SCHEMA = 140,
		SQL_DROP_TABLE = 141,
		SQL_DROP_TRANSLATION = 142,
		SQL_DROP_VIEW = 143,
		SQL_EXPRESSIONS_IN_ORDERBY = 27,
		SQL_GROUP_BY = 88,
		SQL_IDENTIFIER_CASE = 28,
		SQL_IDENTIFIER_QUOTE_CHAR = 29,
		SQL_INDEX_KEYWORDS = 148,
		SQL_INSERT_STATEMENT = 172,
		SQL_INTEGRITY = 73,
		SQL_KEYWORDS = 89,
		SQL_LIKE_ESCAPE_CLAUSE = 113,
		SQL_NON_NULLABLE_COLUMNS = 75,
		SQL_SQL_CONFORMANCE = 118,
		SQL_OJ_CAPABILITIES = 115,
		SQL_OJ_CAPABILITIES_OLD = 65003,
		SQL_ORDER_BY_COLUMNS_IN_SELECT = 90,
		SQL_OUTER_JOINS = 38,
		SQL_PROCEDURES = 21,
		SQL_QUOTED_IDENTIFIER_CASE = 93,
		SQL_OWNER_USAGE = 91,
		SQL_SCHEMA_USAGE = 91,
		SQL_SPECIAL_CHARACTERS = 94,
		SQL_SUBQUERIES = 95,
		SQL_UNION = 96,
		SQL_MAX_BINARY_LITERAL_LEN = 112,
		SQL_MAX_CATALOG_NAME_LEN = 34,
		SQL_MAX_CHAR_LITERAL_LEN = 108,
		SQL_MAX_COLUMN_NAME_LEN = 30,
		SQL_MAX_COLUMNS_IN_GROUP_BY = 97,
		SQL_MAX_COLUMNS_IN_INDEX = 98,
		SQL_MAX_COLUMNS_IN_ORDER_BY = 99,
		SQL_MAX_COLUMNS_IN_SELECT = 100,
		SQL_MAX_COLUMNS_IN_TABLE = 101,
		SQL_MAX_CURSOR_NAME_LEN = 31,
		SQL_MAX_IDENTIFIER_LEN = 10005,
		SQL_MAX_INDEX_SIZE = 102,
		SQL_MAX_PROCEDURE_NAME_LEN = 33,
		SQL_MAX_ROW_SIZE = 104,
		SQL_MAX_ROW_SIZE_INCLUDES_LONG = 103,
		SQL_MAX_SCHEMA_NAME_LEN = 32,
		SQL_MAX_STATEMENT_LEN = 105,
		SQL_MAX_TABLE_NAME_LEN = 35,
		SQL_MAX_TABLES_IN_SELECT = 106,
		SQL_MAX_USER_NAME_LEN = 107,
		SQL_CONVERT_FUNCTIONS = 48,
		SQL_NUMERIC_FUNCTIONS = 49,
		SQL_STRING_FUNCTIONS = 50,
		SQL_SYSTEM_FUNCTIONS = 51,
		SQL_TIMEDATE_ADD_INTERVALS = 109,
		SQL_TIMEDATE_DIFF_INTERVALS = 110,
		SQL_TIMEDATE_FUNCTIONS = 52,
		SQL_CONVERT_BIGINT = 53,
		SQL_CONVERT_BINARY = 54,
		SQL_CONVERT_BIT = 55,
		SQL_CONVERT_CHAR = 56,
		SQL_CONVERT_DATE = 57,
		SQL_CONVERT_DECIMAL = 58,
		SQL_CONVERT_DOUBLE = 59,
		SQL_CONVERT_FLOAT = 60,
		SQL_CONVERT_INTEGER = 61,
		SQL_CONVERT_INTERVAL_YEAR_MONTH = 124,
		SQL_CONVERT_INTERVAL_DAY_TIME = 123,
		SQL_CONVERT_LONGVARBINARY = 71,
		SQL_CONVERT_LONGVARCHAR = 62,
		SQL_CONVERT_NUMERIC = 63,
		SQL_CONVERT_REAL = 64,
		SQL_CONVERT_SMALLINT = 65,
		SQL_CONVERT_TIME = 66,
		SQL_CONVERT_TIMESTAMP = 67,
		SQL_CONVERT_TINYINT = 68,
		SQL_CONVERT_VARBINARY = 69,
		SQL_CONVERT_VARCHAR = 70,
		SQL_CONVERT_GUID = 173,
		SQL_DM_VER = 171,
		SQL_XOPEN_CLI_YEAR = 10000,
		SQL_FETCH_DIRECTION = 8,
		SQL_LOCK_TYPES = 78,
		SQL_ODBC_API_CONFORMANCE = 9,
		SQL_ODBC_SQL_CONFORMANCE = 15,
		SQL_POS_OPERATIONS = 79,
		SQL_POSITIONED_STATEMENTS = 80,
		SQL_SCROLL_CONCURRENCY = 43,
		SQL_STATIC_SENSITIVITY = 83,
		SQL_SQL92_DATETIME_FUNCTIONS = 155,
		SQL_SQL92_FOREIGN_KEY_DELETE_RULE = 156,
		SQL_SQL92_FOREIGN_KEY_UPDATE_RULE = 157,
		SQL_SQL92_GRANT = 158,
		SQL_SQL92_NUMERIC_VALUE_FUNCTIONS = 159,
		SQL_SQL92_PREDICATES = 160,
		SQL_SQL92_RELATIONAL_JOIN_OPERATORS = 161,
		SQL_SQL92_REVOKE = 162,
		SQL_SQL92_ROW_VALUE_CONSTRUCTOR = 163,
		SQL_SQL92_STRING_FUNCTIONS = 164,
		SQL_SQL92_VALUE_EXPRESSIONS = 165,
		EVDEFEN_LIMIT_TOP = 31001,
	}

	/// <summary>
	/// Three 2-byte fields, so with the default sequential layout an instance is 6 bytes; year is
	/// signed while month and day are unsigned, and nothing checks ranges, so month 0 or day 31 in
	/// February is stored as given.
	/// </summary>
	internal struct DATE_STRUCT
	{
		public short year;
		public ushort month;
		public ushort day;
	}

	/// <summary>
	/// Initialize receives the host that reports driver, DSN name and platform; GetContent and
	/// GetTitle supply the control and caption to show; Apply takes the chosen ConfigType and
	/// returns a bool; ConnectionString exposes text; Disable takes a reason string.
	/// </summary>
	public interface ICustomDSNPage
	{
		string ConnectionString { get; }
		bool Apply(ConfigType type);
		void Initialize(IDSNPageHost host);
		Control GetContent();
		string GetTitle();
		void Disable(string reason);
	}

	/// <summary>
	/// All three members are getters only, so a page can read the driver, DSN name and platform
	/// through this view but cannot change them.
	/// </summary>
	public interface IDSNPageHost
	{
		string Driver { get; }
		string DSNName { get; }
		string Platform { get; }
	}

	/// <summary>
	/// One struct serves every interval kind: yearorday and monthorhour each hold one of two units
	/// depending on the interval, and minute, second and fraction are unsigned, so a negative
	/// interval cannot be held in the magnitudes and must be carried by interval_sign.
	/// </summary>
	internal struct SQL_INTERVAL_STRUCT
	{
		public SQLINTERVAL interval_type;
		public SQLINTERVAL interval_sign;
		public uint yearorday;
		public uint monthorhour;
		public uint minute;
		public uint second;
		public uint fraction;
	}

	/// <summary>
	/// precision, scale and sign are single bytes, and val is marshaled inline as exactly 16 bytes,
	/// so the native form is 3 + 16 = 19 bytes with no padding; a default instance leaves val null,
	/// so allocate a 16-byte array before passing one to native code.
	/// </summary>
	internal struct SQL_NUMERIC_STRUCT
	{
		public byte precision;
		public byte scale;
		public byte sign;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] val;
	}

	/// <summary>
	/// No member has value 0, so a zero-initialized SQL_Type matches no name and ToString prints
	/// "0".
	/// </summary>
	internal enum SQL_Type
	{
		SQL_CHAR = 1,
		SQL_VARCHAR = 12,
		SQL_LONGVARCHAR = -1,
		SQL_WCHAR = -8,
		SQL_WVARCHAR = -9,
		SQL_WLONGVARCHAR = -10,
		SQL_SMALLINT = 5,
		SQL_TINYINT = -6,
		SQL_INTEGER = 4,
		SQL_BIGINT = -5,
		SQL_REAL = 7,
		SQL_FLOAT = 6,
		SQL_DECIMAL = 3,
		SQL_DOUBLE = 8,
		SQL_BIT = -7,
		SQL_BINARY = -2,
		SQL_VARBINARY = -3,
		SQL_LONGVARBINARY = -4,
		SQL_NUMERIC = 2,
		SQL_GUID = -11,
		SQL_TYPE_DATE = 91,
		SQL_TYPE_TIME = 92,
		SQL_TYPE_TIMESTAMP = 93,
		SQL_DATE = 9,
		SQL_TIME = 10,
		SQL_TIMESTAMP = 11,
		SQL_INTERVAL_MONTH = 102,
		SQL_INTERVAL_YEAR = 101,
		SQL_INTERVAL_YEAR_TO_MONTH = 107,
		SQL_INTERVAL_DAY = 103,
		SQL_INTERVAL_HOUR = 104,
		SQL_INTERVAL_MINUTE = 105,
		SQL_INTERVAL_SECOND = 106,
		SQL_INTERVAL_DAY_TO_HOUR = 108,
		SQL_INTERVAL_DAY_TO_MINUTE = 109,
		SQL_INTERVAL_DAY_TO_SECOND = 110,
		SQL_INTERVAL_HOUR_TO_MINUTE = 111,
		SQL_INTERVAL_HOUR_TO_SECOND = 112,
		SQL_INTERVAL_MINUTE_TO_SECOND = 113,
	}

	/// <summary>
	/// Like DATE_STRUCT, three 2-byte fields make 6 bytes; there is no fractional-second field, so
	/// sub-second time cannot be held in this form.
	/// </summary>
	internal struct TIME_STRUCT
	{
		public ushort hour;
		public ushort minute;
		public ushort second;
	}

	/// <summary>
	/// Its values 9 and 10 equal SQL_Type.SQL_DATE and SQL_TIME and C_Type.SQL_C_DATE and
	/// SQL_C_TIME, so a bare int alone does not say which enum it came from.
	/// </summary>
	internal enum VerboseType
	{
		SQL_DATETIME = 9,
		SQL_INTERVAL = 10,
	}
}
