/*
 * Static lookup tables and conversions between CLR types, cpZ type entries and cMA type entries,
 * all described by signed integer codes. The static constructor fills a CLR-type-to-code table
 * first, then the cpZ and cMA dictionaries, so GetCType and GetSqlType work as soon as the class
 * is first touched. ResolveSqlType chains the pieces: GetSqlTypeForDataType turns a data-type code
 * into a CLR type, GetSqlTypeForClrType turns that into a code adjusted for version and flags, and
 * the cMA dictionary supplies a type name. The remaining methods are pure switches that give sizes
 * and default codes for a given code.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace eo160w
{
	internal static class OdbcTypeInfo
	{
		/// <summary>
		/// Keyed by cpZ and filled only by InitCTypes through AddCType, which creates the
		/// dictionary on first use.
		/// </summary>
		private static Dictionary<cpZ, cMd<cpZ>> cTypes;

		/// <summary>
		/// Keyed by cMA and filled by InitSqlTypes through both AddSqlType overloads.
		/// </summary>
		private static Dictionary<cMA, cMd<cMA>> sqlTypes;

		/// <summary>
		/// Rows of Type and int code, scanned in order by GetSqlTypeForClrType. Both string and
		/// System.Type map to 12.
		/// </summary>
		private static object[,] clrTypeMap;

		/// <summary>
		/// clrTypeMap must be assigned before any lookup. No dictionary is allocated here because
		/// the Add helpers create them lazily.
		/// </summary>
		static OdbcTypeInfo() {
			object[,] map = new object[13, 2];
			map[0, 0] = typeof(string);
			map[0, 1] = 12;
			map[1, 0] = typeof(byte[]);
			map[1, 1] = -3;
			map[2, 0] = typeof(byte);
			map[2, 1] = -6;
			map[3, 0] = typeof(short);
			map[3, 1] = 5;
			map[4, 0] = typeof(int);
			map[4, 1] = 4;
			map[5, 0] = typeof(long);
			map[5, 1] = -5;
			map[6, 0] = typeof(float);
			map[6, 1] = 7;
			map[7, 0] = typeof(double);
			map[7, 1] = 8;
			map[8, 0] = typeof(decimal);
			map[8, 1] = 3;
			map[9, 0] = typeof(bool);
			map[9, 1] = -7;
			map[10, 0] = typeof(DateTime);
			map[10, 1] = 93;
			map[11, 0] = typeof(TimeSpan);
			map[11, 1] = 92;
			map[12, 0] = typeof(Type);
			map[12, 1] = 12;
			clrTypeMap = map;
			InitCTypes();
			InitSqlTypes();
		}

		/// <summary>
		/// Each cpZ entry gets a code and a sub-code. Plain types use sub-code 0, the date and time
		/// group shares code 9 with sub-codes 1 to 3, and the interval group shares code 10 with
		/// sub-codes 1 to 13.
		/// </summary>
		private static void InitCTypes() {
			AddCType(cpZ.Default, 99, 0);
			AddCType(cpZ.Char, 1, 0);
			AddCType(cpZ.WChar, -8, 0);
			AddCType(cpZ.SShort, -15, 0);
			AddCType(cpZ.UShort, -17, 0);
			AddCType(cpZ.SLong, -16, 0);
			AddCType(cpZ.ULong, -18, 0);
			AddCType(cpZ.Float, 7, 0);
			AddCType(cpZ.Double, 8, 0);
			AddCType(cpZ.Bit, -7, 0);
			AddCType(cpZ.STinyInt, -26, 0);
			AddCType(cpZ.UTinyInt, -28, 0);
			AddCType(cpZ.SBigInt, -25, 0);
			AddCType(cpZ.UBigInt, -27, 0);
			AddCType(cpZ.Binary, -2, 0);
			AddCType(cpZ.Numeric, 2, 0);
			AddCType(cpZ.Guid, -11, 0);
			AddCType(cpZ.TypeDate, 9, 1);
			AddCType(cpZ.TypeTime, 9, 2);
			AddCType(cpZ.TypeTimestamp, 9, 3);
			AddCType(cpZ.IntervalYear, 10, 1);
			AddCType(cpZ.IntervalMonth, 10, 2);
			AddCType(cpZ.IntervalDay, 10, 3);
			AddCType(cpZ.IntervalHour, 10, 4);
			AddCType(cpZ.IntervalMinute, 10, 5);
			AddCType(cpZ.IntervalSecond, 10, 6);
			AddCType(cpZ.IntervalYearToMonth, 10, 7);
			AddCType(cpZ.IntervalDayToHour, 10, 8);
			AddCType(cpZ.IntervalDayToMinute, 10, 9);
			AddCType(cpZ.IntervalDayToSecond, 10, 10);
			AddCType(cpZ.IntervalHourToMinute, 10, 11);
			AddCType(cpZ.IntervalHourToSecond, 10, 12);
			AddCType(cpZ.IntervalMinuteToSecond, 10, 13);
			AddCType(cpZ.Short, 5, 0);
			AddCType(cpZ.Long, 4, 0);
			AddCType(cpZ.TinyInt, -6, 0);
			// Date, Time and Timestamp repeat the (9, 1), (9, 2) and (9, 3) pairs of TypeDate,
			// TypeTime and TypeTimestamp. The keys are different cpZ members, so Add does not
			// throw.
			AddCType(cpZ.Date, 9, 1);
			AddCType(cpZ.Time, 9, 2);
			AddCType(cpZ.Timestamp, 9, 3);
		}

		/// <summary>
		/// Most entries store a full cMr record. The interval types at the end use the code and
		/// sub-code overload with the same code 10 and sub-codes 1 to 13 as in InitCTypes.
		/// </summary>
		private static void InitSqlTypes() {
			AddSqlType(cMA.Char, new cMr {
				s = "char",
				P = 1,
				G = 2000,
				l = 3,
				w = "'",
				L = "'",
				C = "length",
				d = null,
				egs = 1,
				egr = "char"
			});
			AddSqlType(cMA.VarChar, new cMr {
				s = "varchar",
				P = 12,
				G = 2000,
				l = 3,
				w = "'",
				L = "'",
				C = "length",
				d = null,
				egs = 12,
				egr = "varchar"
			});
			AddSqlType(cMA.LongVarChar, new cMr {
				s = "text",
				P = -1,
				l = 1,
				w = "'",
				L = "'",
				G = -1,
				d = null,
				egs = -1,
				egr = "text"
			});
			AddSqlType(cMA.WChar, new cMr {
				s = "nchar",
				P = -8,
				G = 1000,
				l = 3,
				w = "'",
				L = "'",
				C = "length",
				d = null,
				egs = -8,
				egr = "nchar"
			});
			AddSqlType(cMA.WVarChar, new cMr {
				s = "nvarchar",
				P = -9,
				G = 1000,
				l = 3,
				w = "'",
				L = "'",
				C = "length",
				d = null,
				egs = -9,
				egr = "nvarchar"
			});
			AddSqlType(cMA.WLongVarChar, new cMr {
				s = "ntext",
				P = -10,
				l = 1,
				w = "'",
				L = "'",
				G = -1,
				d = null,
				egs = -10,
				egr = "ntext"
			});
			AddSqlType(cMA.SmallInt, new cMr {
				s = "smallint",
				P = 5,
				G = 5,
				A = 0,
				d = 0,
				egs = 5,
				egr = "smallint",
				r = 0,
				c = 0
			});
			AddSqlType(cMA.TinyInt, new cMr {
				s = "tinyint",
				P = -6,
				G = 3,
				A = 1,
				d = 0,
				egs = -6,
				egr = "tinyint",
				r = 0,
				c = 0
			});
			AddSqlType(cMA.Integer, new cMr {
				s = "int",
				P = 4,
				G = 10,
				A = 0,
				d = 0,
				egs = 4,
				egr = "int",
				r = 0,
				c = 0
			});
			AddSqlType(cMA.BigInt, new cMr {
				s = "bigint",
				P = -5,
				G = 19,
				A = 0,
				d = 0,
				egs = -5,
				egr = "bigint",
				r = 0,
				c = 0
			});
			AddSqlType(cMA.Real, new cMr {
				s = "real",
				P = 7,
				G = 24,
				A = 0,
				egt = 10,
				egs = 7,
				egr = "real"
			});
			AddSqlType(cMA.Float, new cMr {
				s = "float",
				P = 6,
				G = 53,
				A = 0,
				egt = 10,
				egs = 6,
				egr = "float"
			});
			AddSqlType(cMA.Decimal, new cMr {
				s = "decimal",
				P = 3,
				l = 2,
				C = "precision,scale",
				G = 38,
				A = 0,
				c = 0,
				r = 38,
				egt = 10,
				egs = 3,
				egr = "decimal"
			});
			// Double reuses the s value "float" of cMA.Float, so both produce the same type name
			// in ResolveSqlType even though their P values differ, 8 against 6.
			AddSqlType(cMA.Double, new cMr {
				s = "float",
				P = 8,
				G = 53,
				A = 0,
				egt = 10,
				egs = 8,
				egr = "float"
			});
			AddSqlType(cMA.Bit, new cMr {
				s = "bit",
				P = -7,
				G = 1,
				d = null,
				egs = -7,
				egr = "bit",
				r = 0,
				c = 0
			});
			AddSqlType(cMA.Binary, new cMr {
				s = "binary",
				P = -2,
				G = 2000,
				l = 0,
				w = "0x",
				C = "length",
				d = null,
				egs = -2,
				egr = "binary"
			});
			AddSqlType(cMA.VarBinary, new cMr {
				s = "varbinary",
				P = -3,
				G = 2000,
				l = 0,
				w = "0x",
				C = "length",
				d = null,
				egs = -3,
				egr = "varbinary"
			});
			AddSqlType(cMA.LongVarBinary, new cMr {
				s = "long varbinary",
				P = -4,
				G = -1,
				l = 0,
				w = "0x",
				d = null,
				egs = -4,
				egr = "varbinary"
			});
			AddSqlType(cMA.Numeric, new cMr {
				s = "numeric",
				P = 2,
				l = 2,
				C = "precision,scale",
				G = 38,
				A = 0,
				c = 0,
				r = 38,
				egt = 10,
				egs = 2,
				egr = "numeric"
			});
			AddSqlType(cMA.Guid, new cMr {
				s = "uniqueidentifier",
				P = -11,
				l = 2,
				w = "'",
				L = "'",
				G = 36,
				egs = -11,
				d = null,
				egr = "uniqueidentifier"
			});
			AddSqlType(cMA.TypeDate, new cMr {
				s = "date",
				P = 91,
				l = 3,
				G = 10,
				w = "'",
				L = "'",
				egs = 9,
				i = 1,
				egr = "date"
			});
			AddSqlType(cMA.TypeTime, new cMr {
				s = "time",
				P = 92,
				l = 3,
				G = 16,
				w = "'",
				L = "'",
				egs = 9,
				i = 2,
				egr = "time"
			});
			AddSqlType(cMA.TypeTimestamp, new cMr {
				s = "datetime",
				P = 93,
				l = 3,
				G = 23,
				w = "'",
				L = "'",
				c = 3,
				r = 3,
				egu = 12,
				egs = 9,
				i = 3,
				d = null,
				egr = "datetime"
			});
			// Date and TypeDate share s "date" but have P values 9 and 91. Time and TypeTime pair
			// up the same way with 10 and 92, and Timestamp and TypeTimestamp with 11 and 93.
			AddSqlType(cMA.Date, new cMr {
				s = "date",
				P = 9,
				l = 3,
				G = 10,
				w = "'",
				L = "'",
				egs = 9,
				i = 1,
				egr = "date"
			});
			AddSqlType(cMA.Time, new cMr {
				s = "time",
				P = 10,
				l = 3,
				G = 8,
				w = "'",
				L = "'",
				egs = 9,
				i = 2,
				egr = "time"
			});
			AddSqlType(cMA.Timestamp, new cMr {
				s = "datetime",
				P = 11,
				l = 3,
				G = 23,
				w = "'",
				L = "'",
				c = 3,
				r = 3,
				egu = 12,
				egs = 9,
				i = 3,
				egr = "datetime"
			});
			// Intervals carry no cMr record, only code 10 and a sub-code.
			AddSqlType(cMA.IntervalMonth, 10, 2);
			AddSqlType(cMA.IntervalYear, 10, 1);
			AddSqlType(cMA.IntervalYearToMonth, 10, 7);
			AddSqlType(cMA.IntervalDay, 10, 3);
			AddSqlType(cMA.IntervalHour, 10, 4);
			AddSqlType(cMA.IntervalMinute, 10, 5);
			AddSqlType(cMA.IntervalSecond, 10, 6);
			AddSqlType(cMA.IntervalDayToHour, 10, 8);
			AddSqlType(cMA.IntervalDayToMinute, 10, 9);
			AddSqlType(cMA.IntervalDayToSecond, 10, 10);
			AddSqlType(cMA.IntervalHourToMinute, 10, 11);
			AddSqlType(cMA.IntervalHourToSecond, 10, 12);
			AddSqlType(cMA.IntervalMinuteToSecond, 10, 13);
		}

		/// <summary>
		/// A second registration of the same cpZ makes Dictionary.Add throw ArgumentException.
		/// Inside the static constructor that would surface as a TypeInitializationException on
		/// first use of the class.
		/// </summary>
		private static void AddCType(cpZ cType, short code, short subCode) {
			if (cTypes == null) {
				cTypes = new Dictionary<cpZ, cMd<cpZ>>();
			}
			cTypes.Add(cType, new cMd<cpZ>(cType, code, subCode));
		}

		/// <summary>
		/// Overload for entries that have only a code and a sub-code.
		/// </summary>
		private static void AddSqlType(cMA sqlType, short code, short subCode) {
			if (sqlTypes == null) {
				sqlTypes = new Dictionary<cMA, cMd<cMA>>();
			}
			sqlTypes.Add(sqlType, new cMd<cMA>(sqlType, code, subCode));
		}

		/// <summary>
		/// Overload that keeps a full cMr record with the entry. A duplicate cMA key throws here as
		/// well.
		/// </summary>
		private static void AddSqlType(cMA sqlType, cMr info) {
			if (sqlTypes == null) {
				sqlTypes = new Dictionary<cMA, cMd<cMA>>();
			}
			sqlTypes.Add(sqlType, new cMd<cMA>(sqlType, info));
		}

		/// <summary>
		/// Returns null instead of throwing for a cpZ that InitCTypes never registered, such as
		/// cpZ.Unknown.
		/// </summary>
		public static cMd<cpZ> GetCType(cpZ cType) {
			if (cTypes.TryGetValue(cType, out var value)) {
				return value;
			}
			return null;
		}

		/// <summary>
		/// Returns null on a miss. ResolveSqlType casts any int to cMA before calling here, so a
		/// code of 0 from an unmatched CLR type ends up here and returns null unless some
		/// registered cMA member has the value 0.
		/// </summary>
		public static cMd<cMA> GetSqlType(cMA sqlType) {
			if (sqlTypes.TryGetValue(sqlType, out var value)) {
				return value;
			}
			return null;
		}

		/// <summary>
		/// Byte length for a code. The six codes that InitSqlTypes gives to the char, varchar and
		/// text types and their wide variants return length, doubled when wide is set, so length 10
		/// wide gives 20. Fixed-size codes return their size. Code 3, given to cMA.Decimal, returns
		/// length + 2, so 10 gives 12. Every other code returns 0, including 2 (cMA.Numeric), the
		/// binary codes and 91 (TypeDate).
		/// </summary>
		public static int GetOctetLength(int sqlType, int length, bool wide) {
			if (sqlType == 1 || sqlType == 12 || sqlType == -1 || sqlType == -8 || sqlType == -9 || sqlType == -10) {
				if (!wide) {
					return length;
				}
				return length * 2;
			}
			if (sqlType == 5) {
				return 2;
			}
			if (sqlType == 4) {
				return 4;
			}
			if (sqlType == -5) {
				return 8;
			}
			if (sqlType == 7) {
				return 4;
			}
			if (sqlType == 8) {
				return 8;
			}
			if (sqlType == 3) {
				return length + 2;
			}
			if (sqlType == -7) {
				return 1;
			}
			// 93 and 92 are the P values of TypeTimestamp and TypeTime.
			if (sqlType == 93) {
				return 16;
			}
			if (sqlType == 92) {
				return 6;
			}
			return 0;
		}

		/// <summary>
		/// Chooses a cpZ-side code for a cMA-side code. Character, decimal and numeric codes all
		/// give 1, the code of cpZ.Char. The three wide codes give -8 (cpZ.WChar) only when unicode
		/// is set, otherwise 1. Integers give the signed codes of STinyInt, SShort, SLong and
		/// SBigInt (-26, -15, -16, -25), binary codes give -2 (cpZ.Binary), and codes 9 to 11, 91
		/// to 93 and 101 to 113 come back unchanged.
		/// </summary>
		public static int GetDefaultCType(int sqlType, bool unicode) {
			switch (sqlType) {
			case -1:
				return 1;
			case 1:
				return 1;
			case 2:
				return 1;
			case 3:
				return 1;
			case 12:
				return 1;
			case -8:
				if (!unicode) {
					return 1;
				}
				return -8;
			case -9:
				if (!unicode) {
					return 1;
				}
				return -8;
			case -10:
				if (!unicode) {
					return 1;
				}
				return -8;
			case -7:
				return -7;
			case -6:
				return -26;
			case 5:
				return -15;
			case 4:
				return -16;
			case -5:
				return -25;
			case 7:
				return 7;
			case 6:
				return 8;
			case 8:
				return 8;
			case -4:
				return -2;
			case -3:
				return -2;
			case -2:
				return -2;
			case 91:
				return 91;
			case 92:
				return 92;
			case 93:
				return 93;
			case 101:
				return 101;
			case 102:
				return 102;
			case 103:
				return 103;
			case 104:
				return 104;
			case 105:
				return 105;
			case 106:
				return 106;
			case 107:
				return 107;
			case 108:
				return 108;
			case 109:
				return 109;
			case 110:
				return 110;
			case 111:
				return 111;
			case 112:
				return 112;
			case 113:
				return 113;
			case 9:
				return 9;
			case 10:
				return 10;
			case 11:
				return 11;
			// -30000 is not among the codes registered in InitCTypes, so a caller can use it to
			// recognise an unmapped input.
			default:
				return -30000;
			}
		}

		/// <summary>
		/// Maps a code to a data-type code in the numbering that GetSqlTypeForDataType reads. Text
		/// and binary codes give 16, date, time and interval codes give 5, and unknown codes also
		/// give 16. The round trip can change the code: 5 gives 11, which comes back as 4 through
		/// int. 7 and 6 give 8, which comes back as 8 through double. A binary code such as -3
		/// gives 16, which comes back as 12 through string, or -9 when unicode is set.
		/// </summary>
		public static int GetDataTypeCode(int sqlType) {
			switch (sqlType) {
			case -1:
				return 16;
			case 1:
				return 16;
			case 2:
				return 16;
			case 3:
				return 16;
			case 12:
				return 16;
			case -10:
				return 16;
			case -9:
				return 16;
			case -8:
				return 16;
			case -7:
				return 3;
			case -6:
				return 2;
			case 5:
				return 11;
			case 4:
				return 11;
			case -5:
				return 12;
			case 7:
				return 8;
			case 6:
				return 8;
			case 8:
				return 8;
			case -4:
				return 16;
			case -3:
				return 16;
			case -2:
				return 16;
			case 91:
				return 5;
			case 92:
				return 5;
			case 93:
				return 5;
			case 9:
				return 5;
			case 10:
				return 5;
			case 11:
				return 5;
			case 101:
				return 5;
			case 102:
				return 5;
			case 103:
				return 5;
			case 104:
				return 5;
			case 105:
				return 5;
			case 106:
				return 5;
			case 107:
				return 5;
			case 108:
				return 5;
			case 109:
				return 5;
			case 110:
				return 5;
			case 111:
				return 5;
			case 112:
				return 5;
			case 113:
				return 5;
			default:
				return 16;
			}
		}

		/// <summary>
		/// Both reference arguments are in and out. sqlType arrives as a data-type code and leaves
		/// as a code from GetSqlTypeForDataType, so an unknown input throws SystemException before
		/// any lookup. The code is then cast directly to cMA, so the dictionary entry is found only
		/// if a registered cMA member has that numeric value. typeName is overwritten with the
		/// record's s value only when the entry exists and K() is non-null, otherwise the caller's
		/// name is kept.
		/// </summary>
		public static void ResolveSqlType(ref int sqlType, ref string typeName, int odbcVersion, bool unicode, bool narrowLong) {
			sqlType = GetSqlTypeForDataType(sqlType, odbcVersion, unicode, narrowLong);
			cMd<cMA> info = GetSqlType((cMA)sqlType);
			if (info != null && info.K() != null) {
				typeName = info.K().s;
			}
		}

		/// <summary>
		/// Turns a data-type code into a CLR type and delegates. 5 and 6 both give DateTime, and 16
		/// and -1 both give string, so each pair produces the same result. 17 gives TimeSpan, which
		/// clrTypeMap maps to 92. Any code not listed throws SystemException.
		/// </summary>
		public static int GetSqlTypeForDataType(int dataType, int odbcVersion, bool unicode, bool narrowLong) {
			Type type = null;
			switch (dataType) {
			case 17:
				type = typeof(TimeSpan);
				break;
			case 3:
				type = typeof(bool);
				break;
			case 2:
				type = typeof(byte);
				break;
			case 10:
				type = typeof(short);
				break;
			case 11:
				type = typeof(int);
				break;
			case 12:
				type = typeof(long);
				break;
			case 15:
				type = typeof(float);
				break;
			case 8:
				type = typeof(double);
				break;
			case 7:
				type = typeof(decimal);
				break;
			case 6:
				type = typeof(DateTime);
				break;
			case 16:
				type = typeof(string);
				break;
			case 1:
				type = typeof(byte[]);
				break;
			case 5:
				type = typeof(DateTime);
				break;
			case -1:
				type = typeof(string);
				break;
			default:
				throw new SystemException(dAG.D("Invalid data type"));
			}
			return GetSqlTypeForClrType(type, odbcVersion, unicode, narrowLong);
		}

		/// <summary>
		/// Finds the first clrTypeMap row whose Type equals clrType exactly. An unlisted or derived
		/// type leaves the result at 0, and none of the adjustments below apply to 0.
		/// </summary>
		public static int GetSqlTypeForClrType(Type clrType, int odbcVersion, bool unicode, bool narrowLong) {
			int sqlType = 0;
			int count = clrTypeMap.GetLength(0);
			for (int index = 0; index < count; index++) {
				Type type = clrTypeMap[index, 0] as Type;
				if (type == clrType) {
					sqlType = (int)clrTypeMap[index, 1];
					break;
				}
			}
			// At most one adjustment applies. With odbcVersion 2, 93 becomes 11 and 92 becomes 10,
			// the P values of cMA.Timestamp and cMA.Time. With unicode, 12 becomes -9, the P of
			// WVarChar. With narrowLong, -5 becomes 4. For example, typeof(long) with narrowLong
			// gives -5, then 4.
			if (sqlType == 93) {
				if (odbcVersion == 2) {
					sqlType = 11;
				}
			}
			else if (sqlType == 92) {
				if (odbcVersion == 2) {
					sqlType = 10;
				}
			}
			else if (unicode && sqlType == 12) {
				sqlType = -9;
			}
			else if (narrowLong && sqlType == -5) {
				sqlType = 4;
			}
			return sqlType;
		}

		/// <summary>
		/// Fixed column sizes per cMA member, hard-coded here and not read from the cMr records.
		/// Text, binary, interval and any other members give -1.
		/// </summary>
		public static int GetColumnSize(cMA sqlType) {
			switch (sqlType) {
			case cMA.Numeric:
			case cMA.Decimal:
				return 10;
			case cMA.Bit:
				return 1;
			case cMA.TinyInt:
				return 3;
			case cMA.SmallInt:
				return 5;
			case cMA.Integer:
				return 10;
			case cMA.BigInt:
				return 20;
			case cMA.Real:
				return 7;
			case cMA.Float:
				return 15;
			case cMA.Double:
				return 15;
			case cMA.Date:
			case cMA.TypeDate:
				return 10;
			case cMA.Time:
			case cMA.TypeTime:
				return 8;
			case cMA.Timestamp:
			case cMA.TypeTimestamp:
				return 20;
			case cMA.Guid:
				return 36;
			default:
				return -1;
			}
		}

		/// <summary>
		/// Byte size of a cpZ buffer. Default, Binary, Char and WChar give 0, and scalars give 1,
		/// 2, 4 or 8. Numeric and the date, time and timestamp pairs use the unmanaged size of cpt,
		/// cpk, cpw and TimestampStruct. Unknown, the intervals and anything unlisted give -1.
		/// </summary>
		public static int GetCTypeSize(cpZ cType) {
			switch (cType) {
			case cpZ.Default:
			case cpZ.Binary:
			case cpZ.Char:
			case cpZ.WChar:
				return 0;
			case cpZ.Short:
			case cpZ.SShort:
				return 2;
			case cpZ.UShort:
				return 2;
			case cpZ.SLong:
			case cpZ.Long:
				return 4;
			case cpZ.ULong:
				return 4;
			case cpZ.Float:
				return 4;
			case cpZ.Double:
				return 8;
			case cpZ.STinyInt:
			case cpZ.TinyInt:
				return 1;
			case cpZ.Bit:
				return 1;
			case cpZ.UTinyInt:
				return 1;
			case cpZ.SBigInt:
				return 8;
			case cpZ.UBigInt:
				return 8;
			case cpZ.Numeric:
				return Marshal.SizeOf(typeof(cpt));
			case cpZ.Date:
			case cpZ.TypeDate:
				return Marshal.SizeOf(typeof(cpk));
			case cpZ.Time:
			case cpZ.TypeTime:
				return Marshal.SizeOf(typeof(cpw));
			case cpZ.Timestamp:
			case cpZ.TypeTimestamp:
				// Under default sequential layout this is 16 bytes: the short and five ushorts
				// take 12 bytes, and the uint at offset 12 adds 4. That matches the 16
				// GetOctetLength returns for code 93.
				return Marshal.SizeOf(typeof(TimestampStruct));
			case cpZ.Unknown:
			case cpZ.IntervalYear:
			case cpZ.IntervalMonth:
			case cpZ.IntervalDay:
			case cpZ.IntervalHour:
			case cpZ.IntervalMinute:
			case cpZ.IntervalSecond:
			case cpZ.IntervalYearToMonth:
			case cpZ.IntervalDayToHour:
			case cpZ.IntervalDayToMinute:
			case cpZ.IntervalDayToSecond:
			case cpZ.IntervalHourToMinute:
			case cpZ.IntervalHourToSecond:
			case cpZ.IntervalMinuteToSecond:
				return -1;
			default:
				return -1;
			}
		}
	}
}
