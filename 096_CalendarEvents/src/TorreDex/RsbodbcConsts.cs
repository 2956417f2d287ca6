/*
 * Builds static lookup tables that relate ODBC C types and SQL types to a verbose type and an
 * interval code, plus a full type-information row for most SQL types, and offers conversions among
 * SQL codes, C codes, .NET types and buffer sizes. The static constructor fills both dictionaries
 * once, C types first, before any member of TypeIdentity can run, so the Find methods never see an
 * unset dictionary. Lookups return null for unregistered types, while the conversion methods fall
 * back to sentinels: TYPE_IDENTITY_ERROR, 0, -1 or the name "string". The dictionaries are private
 * and written only by the Init methods, which only the static constructor calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace TorreDex
{
	#region Enum

	/// <summary>
	/// Kinds of attribute values, numbered 0 through 5; Unknow is 0, so a default-initialized
	/// AttrValType reads as Unknow.
	/// </summary>
	enum AttrValType
	{
		Unknow = 0,
		String = 1,
		Char = 2,
		Short = 3,
		Long = 4,
		Pointer = 5,
	}

	#endregion

	#region Type Identity

	/// <summary>
	/// Define four type datas for every difference type of C or SQL
	/// 1) Generic type.
	///  For C_type include SQL_C_TIMESTAMP, SQL_C_DATE, SQL_C_TIME in V3.0
	///  For SQL_type include SQL_TYPE_TIMESTAMP, SQL_TYPE_DATE,SQL_TYPE_TIME in V3.0
	/// 2) Verbose type.
	///  Use the type to describe generic type. In V3.0, some SQL types are in the Data_Type
	///  field of the result set for SQLGetTypeInfo. The verbose type is in Data_Type, and 
	///  the generic type is in the SQL_DATA_TYPE field.
	///  For example, in ODBC V2.0
	///  SQL_TYPE_DATE, SQL_DATA_TYPE = SQL_DATETIME, SQL_DATETIME_SUB = SQL_CODE_DATE
	///  In V3.0 ODBC driver returns:
	///  SQL_TYPE_DATE, SQL_DATA_TYPE = SQL_DATETIME, SQL_DATETIME_SUB = null
	///  For C_Type, SQL_C_DATE, SQL_C_TYPE_DATE and SQL_C_INTERVAL_YEAR has the same verbose types
	///  For SQL_Type, TypeInfo and VerboseType are identical.
	/// 3) Interval code.
	///  As we know, In V3.0 ODBC driver, all intervals and date/time have same generic type, but 
	///  different verbose types. Some function need a intervalCode parameter that specifies the 
	///  verbose type, such as DescribeCol. So we need to store an intervalCode for any types.
	///  For C_Type, SQL_C_TIME is also a verbose type of SQL_C_TYPE_TIME, so that
	///  both name:
	///  SQL_C_TYPE_TIME, verboseType is SQL_C_TIME, intervalCode is SQLD_CODE_TIME
	///  SQL_C_TIME, verboseType is SQL_C_TIME, intervalCode is SQLD_CODE_TIME
	///  However, SQL_C_DATE, SQL_C_TIME, SQL_C_TIMESTAMP are generic type, other date/time
	///  type use SQL_C_TYPE_DATE, SQL_C_TYPE_TIME, SQL_C_TYPE_TIMESTAMP
	/// 4) typeInfo, only for SQL types. Type information for DATA_TYPE of SQLGetTypeInfo.
	/// </summary>
	internal static class TypeIdentity
	{
		/// <summary>
		/// Sentinel that TypeSqlToC returns for a SQL code it does not map, including Guid; callers
		/// must compare the result against it before treating it as a C type code.
		/// </summary>
		public const int TYPE_IDENTITY_ERROR = -30000;
		/// <summary>
		/// Keyed by C type; created by the first InitIdentifier(C_Type, ...) call and filled
		/// entirely in InitCTypeIdentifier.
		/// </summary>
		private static Dictionary<C_Type, TypeIdentityItem<C_Type>> c_type_identifiers;
		/// <summary>
		/// Keyed by SQL type; holds entries built from a TypeInfo row for the types a
		/// type-information query lists, and entries with only a verbose type and interval code for
		/// the interval types.
		/// </summary>
		private static Dictionary<SQL_Type, TypeIdentityItem<SQL_Type>> sql_type_identifiers;
		/// <summary>
		/// Rows of [Type, boxed int] pairing each supported .NET type with a SqlDataType code;
		/// TypeNETToSql scans them in order and takes the first match, so a type absent here, such
		/// as char or Guid, yields 0.
		/// </summary>
		private static object[,] NET_TYPE_IDENTIFIERS = new object[,]
		{
			{typeof(string), (int)SqlDataType.Varchar},
			{typeof(byte[]), (int)SqlDataType.VarBinary},
			{typeof(byte), (int)SqlDataType.TinyInt},
			{typeof(short), (int)SqlDataType.SmallInt},
			{typeof(int), (int)SqlDataType.Integer},
			{typeof(Int64), (int)SqlDataType.BigInt},
			{typeof(float), (int)SqlDataType.Real},
			{typeof(double), (int)SqlDataType.Double},
			{typeof(decimal), (int)SqlDataType.Decimal},
			{typeof(bool), (int)SqlDataType.Bit},
			{typeof(System.DateTime), (int)SqlDataType.TypeTimestamp},
			{typeof(System.TimeSpan), (int)SqlDataType.TypeTime},
		};

		/// <summary>
		/// Runs once, before the first use of TypeIdentity; if any InitIdentifier call throws, for
		/// example on a duplicate key, the type fails to initialize and every later access throws
		/// TypeInitializationException.
		/// </summary>
		static TypeIdentity()
		{
			// Each initializer creates its own dictionary on its first InitIdentifier call, so
			// once both have run neither dictionary is null.
			InitCTypeIdentifier();
			InitSQLTypeIdentifier();
		}

		#region Init
		/// <summary>
		/// Registers each C type with its verbose type and interval code. Plain scalar types carry
		/// interval code 0; date, time and timestamp share the Datetime verbose type and differ
		/// only by their SqlDatetime sub-code; intervals share the Interval verbose type and are
		/// numbered 1 to 13.
		/// </summary>
		private static void InitCTypeIdentifier()
		{
			InitIdentifier(C_Type.SQL_C_DEFAULT, (short)SqlDataType.Default, (short)0);

			InitIdentifier(C_Type.SQL_C_CHAR, (short)SqlDataType.Char, (short)0);
			InitIdentifier(C_Type.SQL_C_WCHAR, (short)SqlDataType.WChar, (short)0);

			InitIdentifier(C_Type.SQL_C_SSHORT, (short)SqlDataType.SShort, (short)0);

			InitIdentifier(C_Type.SQL_C_USHORT, (short)SqlDataType.UShort, (short)0);

			InitIdentifier(C_Type.SQL_C_SLONG, (short)SqlDataType.SLong, (short)0);

			InitIdentifier(C_Type.SQL_C_ULONG, (short)SqlDataType.ULong, (short)0);

			InitIdentifier(C_Type.SQL_C_FLOAT, (short)SqlDataType.Real, (short)0);

			InitIdentifier(C_Type.SQL_C_DOUBLE, (short)SqlDataType.Double, (short)0);

			InitIdentifier(C_Type.SQL_C_BIT, (short)SqlDataType.Bit, (short)0);

			InitIdentifier(C_Type.SQL_C_STINYINT, (short)SqlDataType.STinyInt, (short)0);

			InitIdentifier(C_Type.SQL_C_UTINYINT, (short)SqlDataType.UTinyInt, (short)0);

			InitIdentifier(C_Type.SQL_C_SBIGINT, (short)SqlDataType.SBigInt, (short)0);

			InitIdentifier(C_Type.SQL_C_UBIGINT, (short)SqlDataType.UBigInt, (short)0);

			InitIdentifier(C_Type.SQL_C_BINARY, (short)SqlDataType.Binary, (short)0);

			InitIdentifier(C_Type.SQL_C_NUMERIC, (short)SqlDataType.Numeric, (short)0);

			InitIdentifier(C_Type.SQL_C_GUID, (short)SqlDataType.Guid, (short)0);

			// The TYPE_ date/time forms here and the legacy SQL_C_DATE, SQL_C_TIME and
			// SQL_C_TIMESTAMP further down get identical identities, so looking up either name
			// yields the same verbose type and sub-code.
			InitIdentifier(C_Type.SQL_C_TYPE_DATE, (short)SqlDataType.Datetime, (short)(int)SqlDatetime.Date);

			InitIdentifier(C_Type.SQL_C_TYPE_TIME, (short)SqlDataType.Datetime, (short)(int)SqlDatetime.Time);

			InitIdentifier(C_Type.SQL_C_TYPE_TIMESTAMP, 
				(short)SqlDataType.Datetime, (short)(int)SqlDatetime.Timestamp);

			// Interval type
			InitIdentifier(C_Type.SQL_C_INTERVAL_YEAR, (short)SqlDataType.Interval,
				(short)1);

			// Interval codes run from 1 for year to 13 for minute-to-second and match the codes
			// InitSQLTypeIdentifier gives the SQL interval types; month is 2 on both sides, for
			// example, so a C interval and its SQL interval can be paired by intervalCode.
			InitIdentifier(C_Type.SQL_C_INTERVAL_MONTH, (short)SqlDataType.Interval,
				(short)2);

			InitIdentifier(C_Type.SQL_C_INTERVAL_DAY, (short)SqlDataType.Interval,
				(short)3);

			InitIdentifier(C_Type.SQL_C_INTERVAL_HOUR, (short)SqlDataType.Interval,
				(short)4);

			InitIdentifier(C_Type.SQL_C_INTERVAL_MINUTE, (short)SqlDataType.Interval,
				(short)5);

			InitIdentifier(C_Type.SQL_C_INTERVAL_SECOND, (short)SqlDataType.Interval,
				(short)6);

			InitIdentifier(C_Type.SQL_C_INTERVAL_YEAR_TO_MONTH, (short)SqlDataType.Interval,
				(short)7);

			InitIdentifier(C_Type.SQL_C_INTERVAL_DAY_TO_HOUR, (short)SqlDataType.Interval,
				(short)8);

			InitIdentifier(C_Type.SQL_C_INTERVAL_DAY_TO_MINUTE, (short)SqlDataType.Interval,
				(short)9);

			InitIdentifier(C_Type.SQL_C_INTERVAL_DAY_TO_SECOND, (short)SqlDataType.Interval,
				(short)10);

			InitIdentifier(C_Type.SQL_C_INTERVAL_HOUR_TO_MINUTE, (short)SqlDataType.Interval,
				(short)11);

			InitIdentifier(C_Type.SQL_C_INTERVAL_HOUR_TO_SECOND, (short)SqlDataType.Interval,
				(short)12);

			InitIdentifier(C_Type.SQL_C_INTERVAL_MINUTE_TO_SECOND, (short)SqlDataType.Interval,
				(short)13);

			// The legacy sign-less names reuse the plain SQL verbose types, SmallInt, Integer and
			// TinyInt, whereas SQL_C_SSHORT, SQL_C_SLONG and SQL_C_STINYINT above use the signed
			// SShort, SLong and STinyInt codes.
			InitIdentifier(C_Type.SQL_C_SHORT, (short)SqlDataType.SmallInt, (short)0);
			InitIdentifier(C_Type.SQL_C_LONG, (short)SqlDataType.Integer, (short)0);
			InitIdentifier(C_Type.SQL_C_TINYINT, (short)SqlDataType.TinyInt, (short)0);
			InitIdentifier(C_Type.SQL_C_DATE, (short)SqlDataType.Datetime, (short)(int)SqlDatetime.Date);
			InitIdentifier(C_Type.SQL_C_TIME, (short)SqlDataType.Datetime, (short)(int)SqlDatetime.Time);
			InitIdentifier(C_Type.SQL_C_TIMESTAMP, (short)SqlDataType.Datetime, (short)(int)SqlDatetime.Timestamp);
		}

		/// <summary>
		/// Registers SQL types. Types a type-information query can report get a full TypeInfo row,
		/// in which data_type and sql_data_type are equal for plain types, while the date/time rows
		/// keep Datetime in sql_data_type and tell date, time and timestamp apart through
		/// sql_datetime_sub.
		/// </summary>
		private static void InitSQLTypeIdentifier()
		{
			// init for GetTypeInfo
			InitIdentifier(SQL_Type.SQL_CHAR, new TypeInfo()
			{
				type_name = "char",
				data_type = (int)SqlDataType.Char,
				column_size = 2000,
				searchable = 3,
				literal_prefix = "'",
				literal_suffix = "'",
				create_params = "length",
				auto_unique_value = null,
				sql_data_type = (int)SqlDataType.Char,
				local_type_name = "char"
			});

			InitIdentifier(SQL_Type.SQL_VARCHAR, new TypeInfo()
			{
				type_name = "varchar",
				data_type = (int)SqlDataType.Varchar,
				column_size = 2000,
				searchable = 3,
				literal_prefix = "'",
				literal_suffix = "'",
				create_params = "length",
				auto_unique_value = null,
				sql_data_type = (int)SqlDataType.Varchar,
				local_type_name = "varchar"
			});

			// Long text rows use searchable 1 rather than the 3 given to char and varchar, and
			// have no create_params, so no length is offered when declaring them.
			InitIdentifier(SQL_Type.SQL_LONGVARCHAR, new TypeInfo()
			{
				type_name = "text",
				data_type = (int)SqlDataType.LongVarchar,
				searchable = 1,
				literal_prefix = "'",
				literal_suffix = "'",
				column_size = -1, //disallow it as default
				auto_unique_value = null,
				sql_data_type = (int)SqlDataType.LongVarchar,
				local_type_name = "text"
			});

			// Wide character rows advertise 1000 as column_size, half the 2000 given to the narrow
			// char and varchar forms.
			InitIdentifier(SQL_Type.SQL_WCHAR, new TypeInfo()
			{
				type_name = "nchar",
				data_type = (int)SqlDataType.WChar,
				column_size = 1000,
				searchable = 3,
				literal_prefix = "'",
				literal_suffix = "'",
				create_params = "length",
				auto_unique_value = null,
				sql_data_type = (int)SqlDataType.WChar,
				local_type_name = "nchar"
			});

			InitIdentifier(SQL_Type.SQL_WVARCHAR, new TypeInfo()
			{
				type_name = "nvarchar",
				data_type = (int)SqlDataType.WVarchar,
				column_size = 1000,
				searchable = 3,
				literal_prefix = "'",
				literal_suffix = "'",
				create_params = "length",
				auto_unique_value = null,
				sql_data_type = (int)SqlDataType.WVarchar,
				local_type_name = "nvarchar"
			});

			InitIdentifier(SQL_Type.SQL_WLONGVARCHAR, new TypeInfo()
			{
				type_name = "ntext",
				data_type = (int)SqlDataType.WLongVarchar,
				searchable = 1,
				literal_prefix = "'",
				literal_suffix = "'",
				column_size = -1, //disallow it as default
				auto_unique_value = null,
				sql_data_type = (int)SqlDataType.WLongVarchar,
				local_type_name = "ntext"
			});

			// Integer rows give column_size as a count of decimal digits: 5 for smallint, 3 for
			// tinyint, 10 for int and 19 for bigint; unsigned_attribute is 1 only for tinyint, and
			// all four fix scale at 0.
			InitIdentifier(SQL_Type.SQL_SMALLINT, new TypeInfo()
			{
				type_name = "smallint",
				data_type = (int)SqlDataType.SmallInt,
				column_size = 5,
				unsigned_attribute = 0,
				auto_unique_value = 0,
				sql_data_type = (int)SqlDataType.SmallInt,
				local_type_name = "smallint",
				maximum_scale = 0,
				minimum_scale = 0
			});

			InitIdentifier(SQL_Type.SQL_TINYINT, new TypeInfo()
			{
				type_name = "tinyint",
				data_type = (int)SqlDataType.TinyInt,
				column_size = 3,
				unsigned_attribute = 1,
				auto_unique_value = 0,
				sql_data_type = (int)SqlDataType.TinyInt,
				local_type_name = "tinyint",
				maximum_scale = 0,
				minimum_scale = 0
			});

			InitIdentifier(SQL_Type.SQL_INTEGER, new TypeInfo()
			{
				type_name = "int",
				data_type = (int)SqlDataType.Integer,
				column_size = 10,
				unsigned_attribute = 0,
				auto_unique_value = 0,
				sql_data_type = (int)SqlDataType.Integer,
				local_type_name = "int",
				maximum_scale = 0,
				minimum_scale = 0
			});

			InitIdentifier(SQL_Type.SQL_BIGINT, new TypeInfo()
			{
				type_name = "bigint",
				data_type = (int)SqlDataType.BigInt,
				column_size = 19,
				unsigned_attribute = 0,
				auto_unique_value = 0,
				sql_data_type = (int)SqlDataType.BigInt,
				local_type_name = "bigint",
				maximum_scale = 0,
				minimum_scale = 0
			});

			// Floating rows use num_prec_radix 10, with column_size 24 for real and 53 for float
			// and double; the SQL_FLOAT and SQL_DOUBLE rows both report the type name float.
			InitIdentifier(SQL_Type.SQL_REAL, new TypeInfo()
			{
				type_name = "real",
				data_type = (int)SqlDataType.Real,
				column_size = 24,
				unsigned_attribute = 0,
				num_prec_radix = 10,
				sql_data_type = (int)SqlDataType.Real,
				local_type_name = "real"
			});

			InitIdentifier(SQL_Type.SQL_FLOAT, new TypeInfo()
			{
				type_name = "float",
				data_type = (int)SqlDataType.Float,
				column_size = 53,
				unsigned_attribute = 0,
				num_prec_radix = 10,
				sql_data_type = (int)SqlDataType.Float,
				local_type_name = "float"
			});

			// Exact numeric rows accept precision and scale when declared, allow a scale from 0 to
			// 38, and use searchable 2; the numeric row below repeats these values.
			InitIdentifier(SQL_Type.SQL_DECIMAL, new TypeInfo()
			{
				type_name = "decimal",
				data_type = (int)SqlDataType.Decimal,
				searchable = 2,
				create_params = "precision,scale",
				column_size = 38,
				unsigned_attribute = 0,
				minimum_scale = 0,
				maximum_scale = 38,
				num_prec_radix = 10,
				sql_data_type = (int)SqlDataType.Decimal,
				local_type_name = "decimal"
			});

			InitIdentifier(SQL_Type.SQL_DOUBLE, new TypeInfo()
			{
				type_name = "float",
				data_type = (int)SqlDataType.Double,
				column_size = 53,
				unsigned_attribute = 0,
				num_prec_radix = 10,
				sql_data_type = (int)SqlDataType.Double,
				local_type_name = "float"
			});

			InitIdentifier(SQL_Type.SQL_BIT, new TypeInfo()
			{
				type_name = "bit",
				data_type = (int)SqlDataType.Bit,
				column_size = 1,
				auto_unique_value = null,
				sql_data_type = (int)SqlDataType.Bit,
				local_type_name = "bit",
				maximum_scale = 0,
				minimum_scale = 0
			});

			// Binary rows take the 0x literal prefix and no suffix, and mark themselves with
			// SqlSearch.None for searchable.
			InitIdentifier(SQL_Type.SQL_BINARY, new TypeInfo()
			{
				type_name = "binary",
				data_type = (int)SqlDataType.Binary,
				column_size = 2000,
				searchable = (int)SqlSearch.None,
				literal_prefix = "0x",
				create_params = "length",
				auto_unique_value = null,
				sql_data_type = (int)SqlDataType.Binary,
				local_type_name = "binary"
			});

			InitIdentifier(SQL_Type.SQL_VARBINARY, new TypeInfo()
			{
				type_name = "varbinary",
				data_type = (int)SqlDataType.VarBinary,
				column_size = 2000,
				searchable = (int)SqlSearch.None,
				literal_prefix = "0x",
				create_params = "length",
				auto_unique_value = null,
				sql_data_type = (int)SqlDataType.VarBinary,
				local_type_name = "varbinary"
			});

			// long varbinary reports -1 for column_size and has no create_params; its
			// local_type_name is varbinary rather than its own type_name.
			InitIdentifier(SQL_Type.SQL_LONGVARBINARY, new TypeInfo()
			{
				type_name = "long varbinary",
				data_type = (int)SqlDataType.LongVarBinary,
				column_size = -1,
				searchable = (int)SqlSearch.None,
				literal_prefix = "0x",
				auto_unique_value = null,
				sql_data_type = (int)SqlDataType.LongVarBinary,
				local_type_name = "varbinary"
			});

			InitIdentifier(SQL_Type.SQL_NUMERIC, new TypeInfo()
			{
				type_name = "numeric",
				data_type = (int)SqlDataType.Numeric,
				searchable = 2,
				create_params = "precision,scale",
				column_size = 38,
				unsigned_attribute = 0,
				minimum_scale = 0,
				maximum_scale = 38,
				num_prec_radix = 10,
				sql_data_type = (int)SqlDataType.Numeric,
				local_type_name = "numeric"
			});

			// column_size 36 is the length of a GUID in its hyphenated text form, which is why it
			// takes quote delimiters like a string.
			InitIdentifier(SQL_Type.SQL_GUID, new TypeInfo()
			{
				type_name = "uniqueidentifier",
				data_type = (int)SqlDataType.Guid,
				searchable = 2,
				literal_prefix = "'",
				literal_suffix = "'",
				column_size = 36,
				sql_data_type = (int)SqlDataType.Guid,
				auto_unique_value = null,
				local_type_name = "uniqueidentifier",
			});

			// sql_datetime_sub values 1, 2 and 3 separate date, time and timestamp under the
			// shared Datetime sql_data_type; data_type holds the verbose TypeDate code.
			InitIdentifier(SQL_Type.SQL_TYPE_DATE, new TypeInfo()
			{
				type_name = "date",
				data_type = (int)SqlType.TypeDate,
				searchable = 3,
				column_size = 10,
				literal_prefix = "'",
				literal_suffix = "'",
				sql_data_type = (int)SqlDataType.Datetime,
				sql_datetime_sub = 1,
				local_type_name = "date"
			});

			InitIdentifier(SQL_Type.SQL_TYPE_TIME, new TypeInfo()
			{
				type_name = "time",
				data_type = (int)SqlType.TypeTime,
				searchable = 3,
				column_size = 16,
				literal_prefix = "'",
				literal_suffix = "'",
				sql_data_type = (int)SqlDataType.Datetime,
				sql_datetime_sub = 2,
				local_type_name = "time"
			});

			// column_size 23 is the width of a timestamp literal with three fractional digits: 19
			// characters for date and time, one for the point and 3 for the fraction, matching the
			// fixed scale of 3.
			InitIdentifier(SQL_Type.SQL_TYPE_TIMESTAMP, new TypeInfo()
			{
				type_name = "datetime",
				data_type = (int)SqlType.TypeTimestamp,
				searchable = 3,
				column_size = 23,
				literal_prefix = "'",
				literal_suffix = "'",
				minimum_scale = 3,
				maximum_scale = 3,
				interval_precision = 12,
				sql_data_type = (int)SqlDataType.Datetime,
				sql_datetime_sub = 3,
				auto_unique_value = null,
				local_type_name = "datetime"
			});

			// The v2 name SQL_DATE gets its own row beside SQL_TYPE_DATE; it repeats that row
			// except that data_type holds the generic Datetime code.
			InitIdentifier(SQL_Type.SQL_DATE, new TypeInfo()
			{
				type_name = "date",
				data_type = (int)SqlDataType.Datetime,
				searchable = 3,
				column_size = 10,
				literal_prefix = "'",
				literal_suffix = "'",
				sql_data_type = (int)SqlDataType.Datetime,
				sql_datetime_sub = 1,
				local_type_name = "date"
			});

			// SQL_TIME reports column_size 8, the width of hh:mm:ss, against 16 for SQL_TYPE_TIME,
			// and its data_type is the SQL_TIME code itself.
			InitIdentifier(SQL_Type.SQL_TIME, new TypeInfo()
			{
				type_name = "time",
				data_type = (int)SQL_Type.SQL_TIME,
				searchable = 3,
				column_size = 8,
				literal_prefix = "'",
				literal_suffix = "'",
				sql_data_type = (int)SqlDataType.Datetime,
				sql_datetime_sub = 2,
				local_type_name = "time"
			});

			InitIdentifier(SQL_Type.SQL_TIMESTAMP, new TypeInfo()
			{
				type_name = "datetime",
				data_type = (int)SQL_Type.SQL_TIMESTAMP,
				searchable = 3,
				column_size = 23,
				literal_prefix = "'",
				literal_suffix = "'",
				minimum_scale = 3,
				maximum_scale = 3,
				interval_precision = 12,
				sql_data_type = (int)SqlDataType.Datetime,
				sql_datetime_sub = 3,
				local_type_name = "datetime"
			});

			// Destail information is unknown, because it depend on the data source
			InitIdentifier(SQL_Type.SQL_INTERVAL_MONTH, (short)SqlDataType.Interval, (short)2);
			// The interval types are registered through the short-form overload with no TypeInfo
			// row, using the same interval codes 1 to 13 as the C interval entries.
			InitIdentifier(SQL_Type.SQL_INTERVAL_YEAR, (short)SqlDataType.Interval, (short)1);
			InitIdentifier(SQL_Type.SQL_INTERVAL_YEAR_TO_MONTH, (short)SqlDataType.Interval, (short)7);
			InitIdentifier(SQL_Type.SQL_INTERVAL_DAY, (short)SqlDataType.Interval, (short)3);
			InitIdentifier(SQL_Type.SQL_INTERVAL_HOUR, (short)SqlDataType.Interval, (short)4);
			InitIdentifier(SQL_Type.SQL_INTERVAL_MINUTE, (short)SqlDataType.Interval, (short)5);
			InitIdentifier(SQL_Type.SQL_INTERVAL_SECOND, (short)SqlDataType.Interval, (short)6);
			InitIdentifier(SQL_Type.SQL_INTERVAL_DAY_TO_HOUR, (short)SqlDataType.Interval, (short)8);
			InitIdentifier(SQL_Type.SQL_INTERVAL_DAY_TO_MINUTE, (short)SqlDataType.Interval, (short)9);
			InitIdentifier(SQL_Type.SQL_INTERVAL_DAY_TO_SECOND, (short)SqlDataType.Interval, (short)10);
			InitIdentifier(SQL_Type.SQL_INTERVAL_HOUR_TO_MINUTE, (short)SqlDataType.Interval, (short)11);
			InitIdentifier(SQL_Type.SQL_INTERVAL_HOUR_TO_SECOND, (short)SqlDataType.Interval, (short)12);
			InitIdentifier(SQL_Type.SQL_INTERVAL_MINUTE_TO_SECOND, (short)SqlDataType.Interval, (short)13);
		}

		/// <summary>
		/// Adds one C type entry, creating the dictionary on the first call; Dictionary.Add throws
		/// ArgumentException if the same C type is registered twice, which inside the static
		/// constructor fails the whole type.
		/// </summary>
		private static void InitIdentifier(C_Type type, short verboseType, short intervalCode)
		{
			if (c_type_identifiers == null)
				c_type_identifiers = new Dictionary<C_Type, TypeIdentityItem<C_Type>>();
			c_type_identifiers.Add(type, new TypeIdentityItem<C_Type>(type, verboseType, intervalCode));
		}

		/// <summary>
		/// Short-form SQL registration used for interval types; same lazy creation and
		/// duplicate-key behavior as the C overload.
		/// </summary>
		private static void InitIdentifier(SQL_Type type, short verboseType, short intervalCode)
		{
			if (sql_type_identifiers == null)
				sql_type_identifiers = new Dictionary<SQL_Type, TypeIdentityItem<SQL_Type>>();
			sql_type_identifiers.Add(type, new TypeIdentityItem<SQL_Type>(type, verboseType, intervalCode));
		}

		/// <summary>
		/// Full SQL registration carrying a TypeInfo row; it shares the dictionary with the short
		/// form, so any SQL type can be registered through only one of the two.
		/// </summary>
		private static void InitIdentifier(SQL_Type type, TypeInfo typeInfo)
		{
			if (sql_type_identifiers == null)
				sql_type_identifiers = new Dictionary<SQL_Type, TypeIdentityItem<SQL_Type>>();
			sql_type_identifiers.Add(type, new TypeIdentityItem<SQL_Type>(type, typeInfo));
		}
		#endregion

		#region Type Identity

		/// <summary>
		/// Returns the registered identity for a C type, or null when it was never registered, as
		/// with SQL_C_UNKNOWN_TYPE; callers must check for null.
		/// </summary>
		public static TypeIdentityItem<C_Type> FindCTypeIdentity(C_Type type)
		{
			TypeIdentityItem<C_Type> item;
			if (c_type_identifiers.TryGetValue(type, out item))
				return item;
			else
				return null;
		}

		/// <summary>
		/// Returns the registered identity for a SQL type, or null for a type not added in
		/// InitSQLTypeIdentifier.
		/// </summary>
		public static TypeIdentityItem<SQL_Type> FindSQLTypeIdentity(SQL_Type type)
		{
			TypeIdentityItem<SQL_Type> item;
			if (sql_type_identifiers.TryGetValue(type, out item))
				return item;
			else
				return null;
		}

		/// <summary>
		/// Get byte cnt per instance for any data types. When data type has multi-instance in 
		/// one buffer, it returns bytes per instance.
		/// Same as BinaryDataItem.ByteCnt. Here it is for intgarte managed type.
		/// </summary>
		public static int GetTypeBufferSize(Type type, int columnSize, bool unicode)
		{
			// Strings are sized by character count, doubled when unicode: columnSize 50 gives 50
			// bytes narrow and 100 wide, with no extra room for a terminator. Decimal takes
			// columnSize plus 2, so precision 38 gives 40 bytes; DateTime takes 16 bytes and
			// TimeSpan 6.
			if (type == typeof(string))
				return unicode ? columnSize * 2 : columnSize;
			else if (type == typeof(short))
				return 2;
			else if (type == typeof(int))
				return 4;
			else if (type == typeof(Int64))
				return 8;
			else if (type == typeof(float))
				return 4;
			else if (type == typeof(double))
				return 8;
			else if (type == typeof(decimal))
				return columnSize + 2;
			else if (type == typeof(bool))
				return 1;
			else if (type == typeof(System.DateTime))
				return 16;
			else if (type == typeof(System.TimeSpan))
				return 6;

			// Any other type, including byte and byte[] although NET_TYPE_IDENTIFIERS lists them,
			// yields 0, the same value a string with columnSize 0 gives.
			return 0;
		}

		/// <summary>
		/// Convert type identity code from SQL to C
		/// </summary>
		public static int TypeSqlToC(int sqlType, bool unicode)
		{
			// The int is cast straight to SqlType without validation; a value with no case falls
			// to default and returns TYPE_IDENTITY_ERROR rather than throwing.
			SqlType type = (SqlType)sqlType;

			switch (type)
			{
				// Decimal and Numeric come back as SQL_C_CHAR, so exact numbers are transferred as
				// character data.
				case SqlType.Char:
				case SqlType.Varchar:
				case SqlType.LongVarchar:
				case SqlType.Decimal:
				case SqlType.Numeric:
					return (int)C_Type.SQL_C_CHAR;

				// Wide types map to SQL_C_WCHAR only when unicode is true; otherwise they are read
				// as narrow SQL_C_CHAR.
				case SqlType.WChar:
				case SqlType.WVarchar:
				case SqlType.WLongVarchar:
					return unicode ? (int)C_Type.SQL_C_WCHAR : (int)C_Type.SQL_C_CHAR;

				case SqlType.Bit:
					return (int)C_Type.SQL_C_BIT;

				// TinyInt is read as unsigned, matching the unsigned_attribute of 1 in the tinyint
				// TypeInfo row.
				case SqlType.TinyInt:
					return (int)C_Type.SQL_C_UTINYINT;

				case SqlType.SmallInt:
					return (int)C_Type.SQL_C_SSHORT;

				case SqlType.Integer:
					return (int)C_Type.SQL_C_SLONG;

				case SqlType.BigInt:
					return (int)C_Type.SQL_C_SBIGINT;

				case SqlType.Real:
					return (int)C_Type.SQL_C_FLOAT;

				case SqlType.Float:
				case SqlType.Double:
					return (int)C_Type.SQL_C_DOUBLE;

				case SqlType.Binary:
				case SqlType.VarBinary:
				case SqlType.LongVarBinary:
					return (int)C_Type.SQL_C_BINARY;

				case SqlType.TypeDate:
					return (int)C_Type.SQL_C_TYPE_DATE;

				case SqlType.TypeTime:
					return (int)C_Type.SQL_C_TYPE_TIME;

				case SqlType.TypeTimestamp:
					return (int)C_Type.SQL_C_TYPE_TIMESTAMP;

				case SqlType.IntervalYear:
					return (int)C_Type.SQL_C_INTERVAL_YEAR;

				case SqlType.IntervalMonth:
					return (int)C_Type.SQL_C_INTERVAL_MONTH;

				case SqlType.IntervalDay:
					return (int)C_Type.SQL_C_INTERVAL_DAY;

				case SqlType.IntervalHour:
					return (int)C_Type.SQL_C_INTERVAL_HOUR;

				case SqlType.IntervalMinute:
					return (int)C_Type.SQL_C_INTERVAL_MINUTE;

				case SqlType.IntervalSecond:
					return (int)C_Type.SQL_C_INTERVAL_SECOND;

				case SqlType.IntervalYearToMonth:
					return (int)C_Type.SQL_C_INTERVAL_YEAR_TO_MONTH;

				case SqlType.IntervalDayToHour:
					return (int)C_Type.SQL_C_INTERVAL_DAY_TO_HOUR;

				case SqlType.IntervalDayToMinute:
					return (int)C_Type.SQL_C_INTERVAL_DAY_TO_MINUTE;

				case SqlType.IntervalDayToSecond:
					return (int)C_Type.SQL_C_INTERVAL_DAY_TO_SECOND;

				case SqlType.IntervalHourToMinute:
					return (int)C_Type.SQL_C_INTERVAL_HOUR_TO_MINUTE;

				case SqlType.IntervalHourToSecond:
					return (int)C_Type.SQL_C_INTERVAL_HOUR_TO_SECOND;

				case SqlType.IntervalMinuteToSecond:
					return (int)C_Type.SQL_C_INTERVAL_MINUTE_TO_SECOND;

				// The generic Datetime, Interval and Timestamp codes map to the legacy C names
				// SQL_C_DATE, SQL_C_TIME and SQL_C_TIMESTAMP respectively.
				case SqlType.Datetime:
					return (int)C_Type.SQL_C_DATE;

				case SqlType.Interval:
					return (int)C_Type.SQL_C_TIME;

				case SqlType.Timestamp:
					return (int)C_Type.SQL_C_TIMESTAMP;

				// Guid has no C mapping here and returns the same error sentinel as unknown codes.
				case SqlType.Guid:
				default:
					return TYPE_IDENTITY_ERROR;
			}
		}

		/// <summary>
		/// Convert type identity code to general name:
		/// string, boolean, int, long, double, datetime
		/// </summary>
		public static string TypeSqlToName(int sqlType)
		{
			// Collapses SQL codes into six coarse names; anything unlisted, including unknown
			// codes, reads as string, so the result is never null.
			switch ((SqlType)sqlType)
			{
				case SqlType.Char:
				case SqlType.Varchar:
				case SqlType.LongVarchar:
				case SqlType.WChar:
				case SqlType.WVarchar:
				case SqlType.WLongVarchar:
				case SqlType.Binary:
				case SqlType.VarBinary:
				case SqlType.LongVarBinary:
				case SqlType.Guid:
				// Exact numerics are named string, in line with TypeSqlToC transferring them as
				// characters.
				case SqlType.Numeric:
				case SqlType.Decimal:
					return "string";

				// Bit and TinyInt both read as boolean, so a tinyint column holding 5 is still
				// named boolean.
				case SqlType.Bit:
				case SqlType.TinyInt:
					return "boolean";

				case SqlType.SmallInt:
				case SqlType.Integer:
					return "int";

				case SqlType.BigInt:
					return "long";

				case SqlType.Float:
				case SqlType.Real:
				case SqlType.Double:
					return "double";

				// Every date, time, timestamp and interval code is named datetime.
				case SqlType.Datetime:
				case SqlType.Interval:
				case SqlType.Timestamp:
				case SqlType.TypeDate:
				case SqlType.TypeTime:
				case SqlType.TypeTimestamp:
				case SqlType.IntervalYear:
				case SqlType.IntervalMonth:
				case SqlType.IntervalDay:
				case SqlType.IntervalHour:
				case SqlType.IntervalMinute:
				case SqlType.IntervalSecond:
				case SqlType.IntervalYearToMonth:
				case SqlType.IntervalDayToHour:
				case SqlType.IntervalDayToMinute:
				case SqlType.IntervalDayToSecond:
				case SqlType.IntervalHourToMinute:
				case SqlType.IntervalHourToSecond:
				case SqlType.IntervalMinuteToSecond:
					return "datetime";

				default:
					return "string";
			}
		}

		/// <summary>
		/// Convert NET type to SQL type
		/// </summary>
		public static int TypeNETToSql(Type type, int odbcVer, bool unicode, bool toInt)
		{
			// Stays 0 when no row in NET_TYPE_IDENTIFIERS matches type.
			int sqlType = 0;
			int typeCount = NET_TYPE_IDENTIFIERS.GetLength(0);
			int index = 0;
			// Linear scan comparing Type objects with ==, so typeof(int) matches while a nullable
			// int does not.
			while (index < typeCount)
			{
				Type netType = NET_TYPE_IDENTIFIERS[index, 0] as Type;
				if (netType == type)
				{
					sqlType = (int)NET_TYPE_IDENTIFIERS[index, 1];
					break;
				}
				index++;
			}

			// At most one adjustment applies because the branches are chained with else. Example:
			// DateTime maps to TypeTimestamp and, with odbcVer 2, becomes SqlType.Timestamp; with
			// any other odbcVer it stays TypeTimestamp.
			if (sqlType == (int)SqlDataType.TypeTimestamp)
			{
				// v2 for Timestamp
				if (odbcVer == 2)
				{
					sqlType = (int)SqlType.Timestamp;
				}
			}
			else if (sqlType == (int)SqlDataType.TypeTime)
			{
				// v2 for Time
				if (odbcVer == 2)
				{
					// TimeSpan maps to TypeTime and is swapped for the v2 SQL_TIME code only when
					// odbcVer is 2.
					sqlType = (int)SQL_Type.SQL_TIME;
				}
			}
			else if (unicode && sqlType == (int)SqlDataType.Varchar)
			{
				// With unicode true, string maps to WVarchar instead of Varchar.
				sqlType = (int)SqlType.WVarchar;
			}
			else if (toInt && sqlType == (int)SqlDataType.BigInt)
			{
				// With toInt true, Int64 comes back as Integer instead of BigInt; the other types
				// are unaffected.
				sqlType = (int)SqlDataType.Integer;
			}

			return sqlType;
		}

		/// <summary>
		/// Get default type size
		/// </summary>
		public static int GetDefaultTypeSize(C_Type cType)
		{
			// Variable-length types get 2000, the same column_size the char, varchar, binary and
			// varbinary TypeInfo rows report; every other type defers to GetTypeSize.
			switch (cType)
			{
				case C_Type.SQL_C_CHAR:
				case C_Type.SQL_C_WCHAR:
				case C_Type.SQL_C_BINARY:
				case C_Type.SQL_C_DEFAULT:
					return 2000;

				default:
					return GetTypeSize(cType);
			}
		}

		/// <summary>
		/// Returns the byte size of one value of a C type: 0 for variable-length types, fixed
		/// widths for scalars, the marshaled struct size for numeric and date/time structs, and -1
		/// for intervals, the unknown type and anything unlisted.
		/// </summary>
		public static int GetTypeSize(C_Type cType)
		{
			switch (cType)
			{
				case C_Type.SQL_C_CHAR:
				case C_Type.SQL_C_WCHAR:
				case C_Type.SQL_C_BINARY:
				case C_Type.SQL_C_DEFAULT:
					// 0 means the size depends on the column rather than the type;
					// GetDefaultTypeSize replaces it with 2000.
					return 0;	

				case C_Type.SQL_C_SSHORT:
				case C_Type.SQL_C_SHORT:
					return 2;

				case C_Type.SQL_C_USHORT:
					return 2;

				case C_Type.SQL_C_SLONG:
				case C_Type.SQL_C_LONG:
					return 4;

				case C_Type.SQL_C_ULONG:
					return 4;

				case C_Type.SQL_C_FLOAT:
					return 4;

				case C_Type.SQL_C_DOUBLE:
					return 8;

				case C_Type.SQL_C_STINYINT:
				case C_Type.SQL_C_TINYINT:
					return 1;

				case C_Type.SQL_C_BIT:
					return 1;

				case C_Type.SQL_C_UTINYINT:
					return 1;

				case C_Type.SQL_C_SBIGINT:
					return 8;

				case C_Type.SQL_C_UBIGINT:
					return 8;

				case C_Type.SQL_C_NUMERIC:
					// Struct sizes come from Marshal.SizeOf, so they follow each struct's
					// marshaling layout rather than a fixed number.
					return Marshal.SizeOf(typeof(SQL_NUMERIC_STRUCT));

				case C_Type.SQL_C_DATE:
				case C_Type.SQL_C_TYPE_DATE:
					return Marshal.SizeOf(typeof(DATE_STRUCT));

				case C_Type.SQL_C_TIME:
				case C_Type.SQL_C_TYPE_TIME:
					return Marshal.SizeOf(typeof(TIME_STRUCT));

				case C_Type.SQL_C_TIMESTAMP:
				case C_Type.SQL_C_TYPE_TIMESTAMP:
					return Marshal.SizeOf(typeof(TIMESTAMP_STRUCT));

				// -1 signals that no size is known here for the type.
				case C_Type.SQL_C_UNKNOWN_TYPE:
				case C_Type.SQL_C_INTERVAL_YEAR:
				case C_Type.SQL_C_INTERVAL_MONTH:
				case C_Type.SQL_C_INTERVAL_DAY:
				case C_Type.SQL_C_INTERVAL_HOUR:
				case C_Type.SQL_C_INTERVAL_MINUTE:
				case C_Type.SQL_C_INTERVAL_SECOND:
				case C_Type.SQL_C_INTERVAL_YEAR_TO_MONTH:
				case C_Type.SQL_C_INTERVAL_DAY_TO_HOUR:
				case C_Type.SQL_C_INTERVAL_DAY_TO_MINUTE:
				case C_Type.SQL_C_INTERVAL_DAY_TO_SECOND:
				case C_Type.SQL_C_INTERVAL_HOUR_TO_MINUTE:
				case C_Type.SQL_C_INTERVAL_HOUR_TO_SECOND:
				case C_Type.SQL_C_INTERVAL_MINUTE_TO_SECOND:
					return -1;

				default:
					return -1;
			}
		}
		#endregion
	}

	#endregion
}
