/*
 * Fills two static lookup tables the first time the class is touched, one keyed by Pet and one by
 * Peq, and offers pure functions that map between integer type codes. The static constructor has
 * to fill both dictionaries before any lookup, because GetCType and GetSqlType use them without a
 * null check. The integer codes in the switch statements match codes registered here, for example
 * 12 for SQL_VARCHAR and -25 for SQL_C_SBIGINT. ResolveSqlType is the one method that chains
 * steps: ToSqlType converts the incoming code, then the registry supplies the type name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace fn220P
{
	internal static class SqlTypeRegistry
	{
		/// <summary>
		/// Each registered Pet maps to a Pez built from that Pet with its code and sub-code; only
		/// AddCType writes here.
		/// </summary>
		private static Dictionary<Pet, Pez<Pet>> cTypes;

		private static Dictionary<Peq, Pez<Peq>> sqlTypes;

		/// <summary>
		/// Runs once, before first use of any member. An exception here, such as a duplicate key
		/// from Dictionary.Add, makes every later use of the class throw
		/// TypeInitializationException.
		/// </summary>
		static SqlTypeRegistry()
		{
			RegisterCTypes();
			RegisterSqlTypes();
		}

		/// <summary>
		/// Datetime C types share code 9 and interval C types share code 10, and the sub-code tells
		/// them apart: SQL_C_TYPE_DATE is (9, 1) and SQL_C_INTERVAL_DAY_TO_SECOND is (10, 10).
		/// </summary>
		private static void RegisterCTypes()
		{
			AddCType(Pet.SQL_C_DEFAULT, 99, 0);
			AddCType(Pet.SQL_C_CHAR, 1, 0);
			AddCType(Pet.SQL_C_WCHAR, -8, 0);
			AddCType(Pet.SQL_C_SSHORT, -15, 0);
			AddCType(Pet.SQL_C_USHORT, -17, 0);
			AddCType(Pet.SQL_C_SLONG, -16, 0);
			AddCType(Pet.SQL_C_ULONG, -18, 0);
			AddCType(Pet.SQL_C_FLOAT, 7, 0);
			AddCType(Pet.SQL_C_DOUBLE, 8, 0);
			AddCType(Pet.SQL_C_BIT, -7, 0);
			AddCType(Pet.SQL_C_STINYINT, -26, 0);
			AddCType(Pet.SQL_C_UTINYINT, -28, 0);
			AddCType(Pet.SQL_C_SBIGINT, -25, 0);
			AddCType(Pet.SQL_C_UBIGINT, -27, 0);
			AddCType(Pet.SQL_C_BINARY, -2, 0);
			AddCType(Pet.SQL_C_NUMERIC, 2, 0);
			AddCType(Pet.SQL_C_GUID, -11, 0);
			AddCType(Pet.SQL_C_TYPE_DATE, 9, 1);
			AddCType(Pet.SQL_C_TYPE_TIME, 9, 2);
			AddCType(Pet.SQL_C_TYPE_TIMESTAMP, 9, 3);
			AddCType(Pet.SQL_C_INTERVAL_YEAR, 10, 1);
			AddCType(Pet.SQL_C_INTERVAL_MONTH, 10, 2);
			AddCType(Pet.SQL_C_INTERVAL_DAY, 10, 3);
			AddCType(Pet.SQL_C_INTERVAL_HOUR, 10, 4);
			AddCType(Pet.SQL_C_INTERVAL_MINUTE, 10, 5);
			AddCType(Pet.SQL_C_INTERVAL_SECOND, 10, 6);
			AddCType(Pet.SQL_C_INTERVAL_YEAR_TO_MONTH, 10, 7);
			AddCType(Pet.SQL_C_INTERVAL_DAY_TO_HOUR, 10, 8);
			AddCType(Pet.SQL_C_INTERVAL_DAY_TO_MINUTE, 10, 9);
			AddCType(Pet.SQL_C_INTERVAL_DAY_TO_SECOND, 10, 10);
			AddCType(Pet.SQL_C_INTERVAL_HOUR_TO_MINUTE, 10, 11);
			AddCType(Pet.SQL_C_INTERVAL_HOUR_TO_SECOND, 10, 12);
			AddCType(Pet.SQL_C_INTERVAL_MINUTE_TO_SECOND, 10, 13);
			// SQL_C_SHORT (5) and SQL_C_LONG (4) are separate keys from SQL_C_SSHORT (-15) and
			// SQL_C_SLONG (-16), each with its own code.
			AddCType(Pet.SQL_C_SHORT, 5, 0);
			AddCType(Pet.SQL_C_LONG, 4, 0);
			AddCType(Pet.SQL_C_TINYINT, -6, 0);
			// SQL_C_DATE, SQL_C_TIME and SQL_C_TIMESTAMP reuse the (9, 1..3) pairs of the
			// SQL_C_TYPE_ entries above, so two keys yield equal code pairs.
			AddCType(Pet.SQL_C_DATE, 9, 1);
			AddCType(Pet.SQL_C_TIME, 9, 2);
			AddCType(Pet.SQL_C_TIMESTAMP, 9, 3);
		}

		/// <summary>
		/// Scalar SQL types get a full PdN descriptor, and the interval types at the end get only a
		/// code and sub-code. The date, time and timestamp descriptors all set s to 9 with fsk 1, 2
		/// or 3, the same sub-codes used for the C datetime types.
		/// </summary>
		private static void RegisterSqlTypes()
		{
			AddSqlType(Peq.SQL_CHAR, new PdN { t = "char", k = 1, x = 2000, T = 3, m = "'", b = "'", P = "length", fsh = null, s = 1, h = "char" });
			AddSqlType(Peq.SQL_VARCHAR, new PdN { t = "varchar", k = 12, x = 2000, T = 3, m = "'", b = "'", P = "length", fsh = null, s = 12, h = "varchar" });
			AddSqlType(Peq.SQL_LONGVARCHAR, new PdN { t = "text", k = -1, T = 1, m = "'", b = "'", x = int.MaxValue, fsh = null, s = -1, h = "text" });
			AddSqlType(Peq.SQL_WCHAR, new PdN { t = "nchar", k = -8, x = 4000, T = 3, m = "'", b = "'", P = "length", fsh = null, s = -8, h = "nchar" });
			AddSqlType(Peq.SQL_WVARCHAR, new PdN { t = "nvarchar", k = -9, x = 4000, T = 3, m = "'", b = "'", P = "length", fsh = null, s = -9, h = "nvarchar" });
			AddSqlType(Peq.SQL_WLONGVARCHAR, new PdN { t = "ntext", k = -10, T = 1, m = "'", b = "'", x = 1073741823, fsh = null, s = -10, h = "ntext" });
			AddSqlType(Peq.SQL_SMALLINT, new PdN { t = "smallint", k = 5, x = 5, fsg = 0, fsh = 0, s = 5, h = "smallint", fsj = 0, fsi = 0 });
			AddSqlType(Peq.SQL_TINYINT, new PdN { t = "tinyint", k = -6, x = 3, fsg = 1, fsh = 0, s = -6, h = "tinyint", fsj = 0, fsi = 0 });
			AddSqlType(Peq.SQL_INTEGER, new PdN { t = "int", k = 4, x = 10, fsg = 0, fsh = 0, s = 4, h = "int", fsj = 0, fsi = 0 });
			AddSqlType(Peq.SQL_BIGINT, new PdN { t = "bigint", k = -5, x = 19, fsg = 0, fsh = 0, s = -5, h = "bigint", fsj = 0, fsi = 0 });
			AddSqlType(Peq.SQL_REAL, new PdN { t = "real", k = 7, x = 24, fsg = 0, Q = 10, s = 7, h = "real" });
			AddSqlType(Peq.SQL_FLOAT, new PdN { t = "float", k = 6, x = 53, fsg = 0, Q = 10, s = 6, h = "float" });
			AddSqlType(Peq.SQL_DECIMAL, new PdN { t = "decimal", k = 3, T = 2, P = "precision,scale", x = 38, fsg = 0, fsi = 0, fsj = 38, Q = 10, s = 3, h = "decimal" });
			AddSqlType(Peq.SQL_DOUBLE, new PdN { t = "double", k = 8, x = 53, fsg = 0, Q = 10, s = 8, h = "double" });
			AddSqlType(Peq.SQL_BIT, new PdN { t = "bit", k = -7, x = 1, fsh = null, s = -7, h = "bit", fsj = 0, fsi = 0 });
			AddSqlType(Peq.SQL_BINARY, new PdN { t = "binary", k = -2, x = 2000, T = 0, m = "0x", P = "length", fsh = null, s = -2, h = "binary" });
			AddSqlType(Peq.SQL_VARBINARY, new PdN { t = "varbinary", k = -3, x = 2000, T = 0, m = "0x", P = "length", fsh = null, s = -3, h = "varbinary" });
			// Here t is "long varbinary" while h is "varbinary"; ResolveSqlType copies out the t
			// value.
			AddSqlType(Peq.SQL_LONGVARBINARY, new PdN { t = "long varbinary", k = -4, x = int.MaxValue, T = 0, m = "0x", fsh = null, s = -4, h = "varbinary" });
			AddSqlType(Peq.SQL_NUMERIC, new PdN { t = "numeric", k = 2, T = 2, P = "precision,scale", x = 38, fsg = 0, fsi = 0, fsj = 38, Q = 10, s = 2, h = "numeric" });
			AddSqlType(Peq.SQL_GUID, new PdN { t = "uniqueidentifier", k = -11, T = 2, m = "'", b = "'", x = 36, s = -11, fsh = null, h = "uniqueidentifier" });
			AddSqlType(Peq.SQL_TYPE_DATE, new PdN { t = "date", k = 91, T = 3, x = 10, m = "'", b = "'", s = 9, fsk = 1, h = "date" });
			AddSqlType(Peq.SQL_TYPE_TIME, new PdN { t = "time", k = 92, T = 3, x = 16, m = "'", b = "'", s = 9, fsk = 2, h = "time" });
			AddSqlType(Peq.SQL_TYPE_TIMESTAMP, new PdN { t = "datetime", k = 93, T = 3, x = 23, m = "'", b = "'", fsi = 3, fsj = 3, fsl = 12, s = 9, fsk = 3, fsh = null, h = "datetime" });
			AddSqlType(Peq.SQL_DATE, new PdN { t = "date", k = 9, T = 3, x = 10, m = "'", b = "'", s = 9, fsk = 1, h = "date" });
			AddSqlType(Peq.SQL_TIME, new PdN { t = "time", k = 10, T = 3, x = 8, m = "'", b = "'", s = 9, fsk = 2, h = "time" });
			AddSqlType(Peq.SQL_TIMESTAMP, new PdN { t = "datetime", k = 11, T = 3, x = 23, m = "'", b = "'", fsi = 3, fsj = 3, fsl = 12, s = 9, fsk = 3, h = "datetime" });
			// Interval entries use the same (10, sub-code) pairs as their C counterparts. For
			// example, SQL_INTERVAL_MONTH is (10, 2), like SQL_C_INTERVAL_MONTH.
			AddSqlType(Peq.SQL_INTERVAL_MONTH, 10, 2);
			AddSqlType(Peq.SQL_INTERVAL_YEAR, 10, 1);
			AddSqlType(Peq.SQL_INTERVAL_YEAR_TO_MONTH, 10, 7);
			AddSqlType(Peq.SQL_INTERVAL_DAY, 10, 3);
			AddSqlType(Peq.SQL_INTERVAL_HOUR, 10, 4);
			AddSqlType(Peq.SQL_INTERVAL_MINUTE, 10, 5);
			AddSqlType(Peq.SQL_INTERVAL_SECOND, 10, 6);
			AddSqlType(Peq.SQL_INTERVAL_DAY_TO_HOUR, 10, 8);
			AddSqlType(Peq.SQL_INTERVAL_DAY_TO_MINUTE, 10, 9);
			AddSqlType(Peq.SQL_INTERVAL_DAY_TO_SECOND, 10, 10);
			AddSqlType(Peq.SQL_INTERVAL_HOUR_TO_MINUTE, 10, 11);
			AddSqlType(Peq.SQL_INTERVAL_HOUR_TO_SECOND, 10, 12);
			AddSqlType(Peq.SQL_INTERVAL_MINUTE_TO_SECOND, 10, 13);
		}

		/// <summary>
		/// Creates the dictionary on the first call. Dictionary.Add throws on a repeated Pet, so
		/// each Pet can be registered only once.
		/// </summary>
		private static void AddCType(Pet type, short code, short subCode)
		{
			if (cTypes == null)
			{
				cTypes = new Dictionary<Pet, Pez<Pet>>();
			}
			cTypes.Add(type, new Pez<Pet>(type, code, subCode));
		}

		private static void AddSqlType(Peq type, short code, short subCode)
		{
			if (sqlTypes == null)
			{
				sqlTypes = new Dictionary<Peq, Pez<Peq>>();
			}
			sqlTypes.Add(type, new Pez<Peq>(type, code, subCode));
		}

		/// <summary>
		/// Writes into the same sqlTypes table as the other overload, so one Peq cannot be added
		/// through both.
		/// </summary>
		private static void AddSqlType(Peq type, PdN descriptor)
		{
			if (sqlTypes == null)
			{
				sqlTypes = new Dictionary<Peq, Pez<Peq>>();
			}
			sqlTypes.Add(type, new Pez<Peq>(type, descriptor));
		}

		/// <summary>
		/// Returns null for a Pet that RegisterCTypes never added, so callers must test the result.
		/// </summary>
		public static Pez<Pet> GetCType(Pet type)
		{
			Pez<Pet> entry;
			if (cTypes.TryGetValue(type, out entry))
			{
				return entry;
			}
			return null;
		}

		public static Pez<Peq> GetSqlType(Peq type)
		{
			Pez<Peq> entry;
			if (sqlTypes.TryGetValue(type, out entry))
			{
				return entry;
			}
			return null;
		}

		/// <summary>
		/// Character codes (1, 12, -1, -8, -9, -10) return length unchanged. Code 3 adds two bytes,
		/// so length 10 gives 12. Fixed-width codes give their size, such as 8 for -5, and any
		/// other code, including 2 and 91, gives 0.
		/// </summary>
		public static uint GetBufferLength(int sqlType, uint length)
		{
			uint result;
			if (sqlType == 1 || sqlType == 12 || sqlType == -1 || sqlType == -8 || sqlType == -9 || sqlType == -10)
			{
				result = length;
			}
			else if (sqlType == 5)
			{
				result = 2U;
			}
			else if (sqlType == 4)
			{
				result = 4U;
			}
			else if (sqlType == -5)
			{
				result = 8U;
			}
			else if (sqlType == 7)
			{
				result = 4U;
			}
			else if (sqlType == 8)
			{
				result = 8U;
			}
			else if (sqlType == 3)
			{
				result = length + 2U;
			}
			else if (sqlType == -7)
			{
				result = 1U;
			}
			else if (sqlType == 93)
			{
				result = 16U;
			}
			else if (sqlType == 92)
			{
				result = 6U;
			}
			else
			{
				result = 0U;
			}
			return result;
		}

		/// <summary>
		/// Codes 2 and 3 join the character codes and bind as 1. Codes 6 and 8 both give 8, and
		/// binary codes -4, -3 and -2 give -2. Datetime and interval codes come back unchanged, and
		/// anything unlisted returns -30000.
		/// </summary>
		public static int GetDefaultCType(int sqlType, int odbcVersion)
		{
			int result;
			switch (sqlType)
			{
			case -1:
			case 1:
			case 2:
			case 3:
			case 12:
				result = 1;
				break;
			case -10:
			case -9:
			case -8:
				result = -8;
				break;
			case -7:
				result = -7;
				break;
			case -6:
				result = -6;
				break;
			case 5:
				result = 5;
				break;
			case 4:
				result = 4;
				break;
			case -5:
				// Only this case depends on odbcVersion. Version 3 or higher gives -25
				// (SQL_C_SBIGINT), and anything below gives 4 (SQL_C_LONG).
				result = odbcVersion >= 3 ? -25 : 4;
				break;
			case 7:
				result = 7;
				break;
			case 6:
			case 8:
				result = 8;
				break;
			case -4:
			case -3:
			case -2:
				result = -2;
				break;
			case 91:
			case 92:
			case 93:
			case 101:
			case 102:
			case 103:
			case 104:
			case 105:
			case 106:
			case 107:
			case 108:
			case 109:
			case 110:
			case 111:
			case 112:
			case 113:
			case 9:
			case 10:
			case 11:
				result = sqlType;
				break;
			default:
				result = -30000;
				break;
			}
			return result;
		}

		/// <summary>
		/// If ToSqlType throws, neither ref argument changes, because the assignment happens only
		/// after the call returns. A converted code with no registry entry leaves typeName as
		/// passed in.
		/// </summary>
		public static void ResolveSqlType(ref int dataType, ref string typeName, int mode, bool unicode, bool narrowBigInt)
		{
			dataType = ToSqlType(dataType, mode, unicode, narrowBigInt);
			Pez<Peq> entry = GetSqlType((Peq)dataType);
			if (entry != null && entry.L() != null)
			{
				typeName = entry.L().t;
			}
		}

		/// <summary>
		/// Mode 2 selects the older date and time codes (9, 10, 11 instead of 91, 92, 93) and turns
		/// inputs 9 and 12 into string types. For inputs 9, 12 and 16, unicode picks -9 over 12
		/// when the result is a string, while -99 and 13 always give 12. Unlisted inputs throw
		/// SystemException.
		/// </summary>
		public static int ToSqlType(int dataType, int mode, bool unicode, bool narrowBigInt)
		{
			int result;
			switch (dataType)
			{
			case -99:
			case 13:
				result = 12;
				break;
			case 17:
				result = 92;
				if (mode == 2)
				{
					result = 10;
				}
				break;
			case 3:
				result = -7;
				break;
			case 2:
				result = -6;
				break;
			case 10:
				result = 5;
				break;
			case 11:
				result = 4;
				break;
			// narrowBigInt is tested first, so when it is set this input gives 4 whatever the
			// mode. Otherwise mode 2 gives 12, or -9 with unicode, and any other mode gives -5.
			case 12:
				result = -5;
				if (narrowBigInt)
				{
					result = 4;
				}
				else if (mode == 2)
				{
					result = 12;
					if (unicode)
					{
						result = -9;
					}
				}
				break;
			case 15:
				result = 7;
				break;
			case 8:
				result = 8;
				break;
			case 7:
				result = 3;
				break;
			case 6:
				result = 93;
				if (mode == 2)
				{
					result = 11;
				}
				break;
			case 16:
				result = 12;
				if (unicode)
				{
					result = -9;
				}
				break;
			case 1:
				result = -3;
				break;
			case 5:
				result = 91;
				if (mode == 2)
				{
					result = 9;
				}
				break;
			case 9:
				result = -11;
				if (mode == 2)
				{
					result = 12;
					if (unicode)
					{
						result = -9;
					}
				}
				break;
			default:
				throw new SystemException(ck.U("Invalid data type", new object[0]));
			}
			return result;
		}

		/// <summary>
		/// Numeric and decimal report a fixed 10 regardless of precision. Unlisted types, including
		/// character, binary and interval types, return -1.
		/// </summary>
		public static int GetDisplaySize(Peq type)
		{
			int result;
			switch (type)
			{
			case Peq.SQL_NUMERIC:
			case Peq.SQL_DECIMAL:
				result = 10;
				break;
			case Peq.SQL_BIT:
				result = 1;
				break;
			case Peq.SQL_TINYINT:
				result = 3;
				break;
			case Peq.SQL_SMALLINT:
				result = 5;
				break;
			case Peq.SQL_INTEGER:
				result = 10;
				break;
			case Peq.SQL_BIGINT:
				result = 20;
				break;
			case Peq.SQL_REAL:
				result = 7;
				break;
			case Peq.SQL_FLOAT:
				result = 15;
				break;
			case Peq.SQL_DOUBLE:
				result = 15;
				break;
			case Peq.SQL_DATE:
			case Peq.SQL_TYPE_DATE:
				result = 10;
				break;
			case Peq.SQL_TIME:
			case Peq.SQL_TYPE_TIME:
				result = 12;
				break;
			case Peq.SQL_TIMESTAMP:
			case Peq.SQL_TYPE_TIMESTAMP:
				result = 23;
				break;
			case Peq.SQL_GUID:
				result = 36;
				break;
			default:
				result = -1;
				break;
			}
			return result;
		}

		/// <summary>
		/// Variable-length types (character, binary and default) return 0, while unlisted types
		/// such as the intervals return -1, so 0 and -1 mark different cases. Struct-backed types
		/// return Marshal.SizeOf of their native struct, so those sizes follow the structs'
		/// layouts.
		/// </summary>
		public static int GetCTypeSize(Pet type)
		{
			int result;
			switch (type)
			{
			case Pet.SQL_C_WCHAR:
			case Pet.SQL_C_BINARY:
			case Pet.SQL_C_CHAR:
			case Pet.SQL_C_DEFAULT:
				result = 0;
				break;
			case Pet.SQL_C_SSHORT:
			case Pet.SQL_C_SHORT:
				result = 2;
				break;
			case Pet.SQL_C_USHORT:
				result = 2;
				break;
			case Pet.SQL_C_SLONG:
			case Pet.SQL_C_LONG:
				result = 4;
				break;
			case Pet.SQL_C_ULONG:
				result = 4;
				break;
			case Pet.SQL_C_FLOAT:
				result = 4;
				break;
			case Pet.SQL_C_DOUBLE:
				result = 8;
				break;
			case Pet.SQL_C_STINYINT:
			case Pet.SQL_C_TINYINT:
				result = 1;
				break;
			case Pet.SQL_C_BIT:
				result = 1;
				break;
			case Pet.SQL_C_UTINYINT:
				result = 1;
				break;
			case Pet.SQL_C_SBIGINT:
				result = 8;
				break;
			case Pet.SQL_C_UBIGINT:
				result = 8;
				break;
			case Pet.SQL_C_NUMERIC:
				result = Marshal.SizeOf(typeof(Pew));
				break;
			case Pet.SQL_C_DATE:
			case Pet.SQL_C_TYPE_DATE:
				result = Marshal.SizeOf(typeof(PeS));
				break;
			case Pet.SQL_C_TIME:
			case Pet.SQL_C_TYPE_TIME:
				result = Marshal.SizeOf(typeof(Pee));
				break;
			case Pet.SQL_C_TIMESTAMP:
			case Pet.SQL_C_TYPE_TIMESTAMP:
				result = Marshal.SizeOf(typeof(Ped));
				break;
			case Pet.SQL_C_GUID:
				result = Marshal.SizeOf(typeof(Pev));
				break;
			default:
				result = -1;
				break;
			}
			return result;
		}
	}
}
