/*
 * Converts numeric type codes between several numbering schemes and describes each SQL type's
 * sizes and catalog row, using three static tables. LookupRank scans CodeMap in rows of three to
 * carry a code from one column's scheme to another's. ComputeLength reads per-type size values
 * from NumberMap in rows of six; some of these are encoded defaults that give way to
 * caller-supplied values. TypeRows holds 19-slot rows that TypeInfo reads by offset, and
 * CreateTypeInfos builds rows in the same layout by running LookupRank, NormalizeType and
 * LookupRank again. The static constructor finishes NumberMap and builds TypeRows before it sets
 * the base class's Default instance.
 */
namespace QueryEngine
{
	internal sealed class SqlTypeTable : DataTypeMapper2
	{
		/// <summary>
		/// Rows of six ints: a SQL type code in slot 0, then one cell per NumberType column, read
		/// at i + (int)kind. A cell holds a literal value, -2 meaning compute via ComputeDerived,
		/// or (after the static constructor) a value of -100 or less made by Reference. The literal
		/// 0s at those positions are placeholders that the constructor overwrites. Only slot 0 is
		/// ever compared with a type code, so -2 as a data cell never clashes with -2 as a row's
		/// type code.
		/// </summary>
		private static readonly int[] NumberMap = new int[] {
			-8,
			0,
			0,
			0,
			0,
			-2,
			-9,
			0,
			0,
			0,
			0,
			-2,
			-10,
			0,
			0,
			0,
			0,
			-2,
			1,
			0,
			0,
			0,
			0,
			0,
			12,
			0,
			0,
			0,
			0,
			0,
			-1,
			0,
			0,
			0,
			0,
			0,
			-7,
			1,
			0,
			0,
			1,
			1,
			-6,
			3,
			0,
			0,
			3,
			1,
			5,
			5,
			0,
			0,
			6,
			2,
			4,
			10,
			0,
			0,
			11,
			4,
			-5,
			19,
			0,
			0,
			20,
			8,
			7,
			7,
			0,
			0,
			14,
			4,
			6,
			15,
			0,
			0,
			24,
			8,
			8,
			15,
			0,
			0,
			24,
			8,
			2,
			0,
			0,
			0,
			-2,
			-2,
			3,
			0,
			0,
			0,
			-2,
			-2,
			-2,
			0,
			0,
			0,
			-2,
			0,
			-3,
			0,
			0,
			0,
			-2,
			0,
			-4,
			0,
			0,
			0,
			-2,
			0,
			10,
			16,
			0,
			0,
			16,
			6,
			92,
			16,
			0,
			0,
			16,
			6,
			9,
			10,
			0,
			0,
			10,
			6,
			91,
			10,
			0,
			0,
			10,
			6,
			11,
			27,
			0,
			0,
			27,
			16,
			93,
			27,
			0,
			0,
			27,
			16,
			-11,
			36,
			0,
			0,
			36,
			16
		};

		/// <summary>
		/// Rows of three codes, one per CodeKind column, searched by LookupRank. An int.MaxValue
		/// cell means this row has no value in that scheme: as a target it inherits the nearest
		/// earlier row's value, and as a source it never equals an ordinary code. Where a code
		/// repeats in one column, such as -8 in the second column, only its first row can be
		/// matched.
		/// </summary>
		private static readonly int[] CodeMap = new int[] {
			16,
			12,
			1,
			int.MaxValue,
			1,
			int.MaxValue,
			int.MaxValue,
			-1,
			int.MaxValue,
			int.MaxValue,
			-9,
			-8,
			int.MaxValue,
			-8,
			int.MaxValue,
			int.MaxValue,
			-10,
			int.MaxValue,
			3,
			-7,
			-7,
			2,
			-6,
			-6,
			int.MaxValue,
			int.MaxValue,
			-26,
			int.MaxValue,
			int.MaxValue,
			-28,
			10,
			5,
			5,
			int.MaxValue,
			int.MaxValue,
			-15,
			int.MaxValue,
			int.MaxValue,
			-17,
			11,
			4,
			4,
			int.MaxValue,
			int.MaxValue,
			-16,
			int.MaxValue,
			int.MaxValue,
			-18,
			12,
			-5,
			-25,
			int.MaxValue,
			int.MaxValue,
			-27,
			15,
			7,
			7,
			8,
			8,
			8,
			int.MaxValue,
			6,
			int.MaxValue,
			21,
			2,
			2,
			7,
			3,
			int.MaxValue,
			1,
			-3,
			-2,
			1,
			int.MaxValue,
			int.MaxValue,
			1,
			-3,
			int.MaxValue,
			1,
			-4,
			int.MaxValue,
			17,
			92,
			92,
			int.MaxValue,
			10,
			10,
			5,
			91,
			91,
			int.MaxValue,
			9,
			9,
			6,
			93,
			93,
			int.MaxValue,
			11,
			11,
			9,
			-11,
			-11,
			-99,
			-8,
			-8,
			13,
			-8,
			-8
		};

		/// <summary>
		/// Consecutive 19-slot rows in the same layout CreateTypeInfos produces, so TypeInfo can
		/// read either kind of row through Bind with an offset that is a multiple of 19.
		/// </summary>
		private static readonly object[] TypeRows;

		static SqlTypeTable()
		{
			// Reference(d) stores -100 - d, so Reference(2000) = -2100 and Reference(0) = -100.
			// Indices are row * 6 + column: 1 to 4 are the first row's columns 1 to 4, and 152 and
			// 153 fall in the last row, which starts at 150.
			SqlTypeTable.NumberMap[1] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[2] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[3] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[4] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[7] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[8] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[9] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[10] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[13] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[14] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[15] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[16] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[19] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[20] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[21] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[22] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[23] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[25] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[26] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[27] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[28] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[29] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[31] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[32] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[33] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[34] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[35] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[38] = SqlTypeTable.Reference(1);
			SqlTypeTable.NumberMap[39] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[44] = SqlTypeTable.Reference(3);
			SqlTypeTable.NumberMap[45] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[50] = SqlTypeTable.Reference(5);
			SqlTypeTable.NumberMap[51] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[56] = SqlTypeTable.Reference(10);
			SqlTypeTable.NumberMap[57] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[62] = SqlTypeTable.Reference(19);
			SqlTypeTable.NumberMap[63] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[68] = SqlTypeTable.Reference(24);
			SqlTypeTable.NumberMap[69] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[74] = SqlTypeTable.Reference(53);
			SqlTypeTable.NumberMap[75] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[80] = SqlTypeTable.Reference(53);
			SqlTypeTable.NumberMap[81] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[85] = SqlTypeTable.Reference(28);
			SqlTypeTable.NumberMap[86] = SqlTypeTable.Reference(28);
			SqlTypeTable.NumberMap[87] = SqlTypeTable.Reference(6);
			SqlTypeTable.NumberMap[91] = SqlTypeTable.Reference(28);
			SqlTypeTable.NumberMap[92] = SqlTypeTable.Reference(28);
			SqlTypeTable.NumberMap[93] = SqlTypeTable.Reference(6);
			SqlTypeTable.NumberMap[97] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[98] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[99] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[101] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[103] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[104] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[105] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[107] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[109] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[110] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[111] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[113] = SqlTypeTable.Reference(2000);
			SqlTypeTable.NumberMap[116] = SqlTypeTable.Reference(7);
			SqlTypeTable.NumberMap[117] = SqlTypeTable.Reference(7);
			SqlTypeTable.NumberMap[122] = SqlTypeTable.Reference(7);
			SqlTypeTable.NumberMap[123] = SqlTypeTable.Reference(7);
			SqlTypeTable.NumberMap[128] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[129] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[134] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[135] = SqlTypeTable.Reference(0);
			SqlTypeTable.NumberMap[140] = SqlTypeTable.Reference(7);
			SqlTypeTable.NumberMap[141] = SqlTypeTable.Reference(7);
			SqlTypeTable.NumberMap[146] = SqlTypeTable.Reference(7);
			SqlTypeTable.NumberMap[147] = SqlTypeTable.Reference(7);
			SqlTypeTable.NumberMap[152] = SqlTypeTable.Reference(36);
			SqlTypeTable.NumberMap[153] = SqlTypeTable.Reference(0);
			// Slot 0 of each row is the key TryFindType matches, and slot 15 holds a separate
			// code: the rows keyed 92, 91 and 93 carry 9 there.
			SqlTypeTable.TypeRows = new object[]
			{
				1,
				"char",
				2000,
				"'",
				"'",
				"length",
				1,
				0,
				3,
				null,
				0,
				null,
				"char",
				null,
				null,
				1,
				null,
				null,
				null,
				12,
				"varchar",
				2000,
				"'",
				"'",
				"length",
				1,
				0,
				3,
				null,
				0,
				null,
				"varchar",
				null,
				null,
				12,
				null,
				null,
				null,
				-1,
				"text",
				int.MaxValue,
				"'",
				"'",
				null,
				1,
				0,
				1,
				null,
				0,
				null,
				"text",
				null,
				null,
				-1,
				null,
				null,
				null,
				-8,
				"nchar",
				2000,
				"'",
				"'",
				"length",
				1,
				0,
				3,
				null,
				0,
				null,
				"nchar",
				null,
				null,
				-8,
				null,
				null,
				null,
				-9,
				"nvarchar",
				2000,
				"'",
				"'",
				"length",
				1,
				0,
				3,
				null,
				0,
				null,
				"nvarchar",
				null,
				null,
				-9,
				null,
				null,
				null,
				-10,
				"ntext",
				1073741823,
				"'",
				"'",
				null,
				1,
				0,
				1,
				null,
				0,
				null,
				"ntext",
				null,
				null,
				-10,
				null,
				null,
				null,
				-7,
				"bit",
				1,
				null,
				null,
				null,
				1,
				0,
				2,
				null,
				0,
				null,
				"bit",
				0,
				0,
				-7,
				null,
				null,
				null,
				-6,
				"tinyint",
				3,
				null,
				null,
				null,
				1,
				0,
				2,
				0,
				0,
				0,
				"tinyint",
				0,
				0,
				-6,
				null,
				10,
				null,
				5,
				"smallint",
				5,
				null,
				null,
				null,
				1,
				0,
				2,
				0,
				0,
				0,
				"smallint",
				0,
				0,
				5,
				null,
				10,
				null,
				4,
				"int",
				10,
				null,
				null,
				null,
				1,
				0,
				2,
				0,
				0,
				0,
				"int",
				0,
				0,
				4,
				null,
				10,
				null,
				-5,
				"bigint",
				19,
				null,
				null,
				null,
				1,
				0,
				2,
				0,
				0,
				0,
				"bigint",
				0,
				0,
				-5,
				null,
				10,
				null,
				7,
				"real",
				7,
				null,
				null,
				null,
				1,
				0,
				2,
				0,
				0,
				0,
				"real",
				0,
				0,
				7,
				null,
				2,
				null,
				6,
				"float",
				15,
				null,
				null,
				null,
				1,
				0,
				2,
				0,
				0,
				0,
				"float",
				0,
				0,
				6,
				null,
				2,
				null,
				8,
				"double",
				15,
				null,
				null,
				null,
				1,
				0,
				2,
				0,
				0,
				0,
				"double",
				0,
				0,
				8,
				null,
				2,
				null,
				3,
				"decimal",
				28,
				null,
				null,
				"precision,scale",
				1,
				0,
				2,
				0,
				1,
				0,
				"decimal",
				0,
				28,
				3,
				null,
				10,
				null,
				2,
				"numeric",
				28,
				null,
				null,
				"precision,scale",
				1,
				0,
				2,
				0,
				1,
				0,
				"numeric",
				0,
				28,
				2,
				null,
				10,
				null,
				-2,
				"binary",
				2000,
				"0x",
				null,
				"length",
				1,
				0,
				0,
				null,
				0,
				null,
				"binary",
				null,
				null,
				-2,
				null,
				null,
				null,
				-3,
				"varbinary",
				2000,
				"0x",
				null,
				"length",
				1,
				0,
				0,
				null,
				0,
				null,
				"varbinary",
				null,
				null,
				-3,
				null,
				null,
				null,
				-4,
				"long varbinary",
				int.MaxValue,
				"0x",
				null,
				"length",
				1,
				0,
				0,
				null,
				0,
				null,
				"long varbinary",
				null,
				null,
				-4,
				null,
				null,
				null,
				-11,
				"uniqueidentifier",
				36,
				"'",
				"'",
				null,
				1,
				0,
				2,
				null,
				0,
				null,
				"uniqueidentifier",
				null,
				null,
				-11,
				null,
				null,
				null,
				10,
				"time",
				16,
				"'",
				"'",
				null,
				1,
				0,
				3,
				null,
				0,
				0,
				"time",
				null,
				null,
				10,
				null,
				null,
				null,
				92,
				"time",
				16,
				"'",
				"'",
				null,
				1,
				0,
				3,
				null,
				0,
				0,
				"time",
				null,
				null,
				9,
				2,
				null,
				null,
				9,
				"date",
				10,
				"'",
				"'",
				null,
				1,
				0,
				3,
				null,
				0,
				0,
				"date",
				null,
				null,
				9,
				null,
				null,
				null,
				91,
				"date",
				10,
				"'",
				"'",
				null,
				1,
				0,
				3,
				null,
				0,
				0,
				"date",
				null,
				null,
				9,
				1,
				null,
				null,
				11,
				"datetime",
				23,
				"'",
				"'",
				null,
				1,
				0,
				3,
				null,
				0,
				0,
				"datetime",
				3,
				7,
				11,
				null,
				null,
				12,
				93,
				"datetime",
				23,
				"'",
				"'",
				null,
				1,
				0,
				3,
				null,
				0,
				0,
				"datetime",
				3,
				7,
				9,
				3,
				null,
				12
			};
			// Runs last, so the shared Default instance (created with no connection) is set only
			// after both tables are complete.
			DataTypeMapper2.Default = new SqlTypeTable(null);
		}

		public SqlTypeTable(DataConnection connection) : base(connection)
		{
		}

		/// <summary>
		/// Scans CodeMap row by row, carrying the latest target cell that is not int.MaxValue, and
		/// returns that carried value at the first row whose from cell equals code. Example with
		/// from column 1 and to column 0: code -1 matches the third row, whose column 0 is
		/// int.MaxValue, so the 16 carried from the first row is returned. A code absent from the
		/// from column returns defaultValue.
		/// </summary>
		public static int LookupRank(CodeKind from, CodeKind to, int code, int defaultValue)
		{
			// Equal schemes return code unchanged, even when it appears nowhere in CodeMap.
			if (from == to)
			{
				return code;
			}
			int fromColumn = (int)from;
			int toColumn = (int)to;
			// The first row has no int.MaxValue cell, so this starting value is replaced before
			// any match can return it.
			int current = int.MaxValue;
			for (int i = 0; i < SqlTypeTable.CodeMap.Length; i += 3)
			{
				// The target is updated before the source test, so a matching row returns its own
				// target when it has one.
				int target = SqlTypeTable.CodeMap[i + toColumn];
				if (target != int.MaxValue)
				{
					current = target;
				}
				int source = SqlTypeTable.CodeMap[i + fromColumn];
				if (source == code)
				{
					return current;
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Finds the NumberMap row whose slot 0 equals sqlType and interprets the cell in column
		/// (int)kind. A reference cell yields a caller value, a -2 cell delegates to
		/// ComputeDerived, and any other cell is returned as it stands. An unknown sqlType gives 0.
		/// </summary>
		public static long ComputeLength(NumberType kind, int sqlType, long size, int precision, int scale)
		{
			int column = (int)kind;
			int i = 0;
			int length = SqlTypeTable.NumberMap.Length;
			while (i < length)
			{
				int code = SqlTypeTable.NumberMap[i];
				if (code == sqlType)
				{
					int entry = SqlTypeTable.NumberMap[i + column];
					long result;
					if (SqlTypeTable.IsReference(entry))
					{
						// Only Precision and Scale take their own argument; every other kind takes
						// size, whichever column the reference sits in.
						if (NumberType.Precision == kind)
						{
							result = (long)precision;
						}
						else if (NumberType.Scale == kind)
						{
							result = (long)scale;
						}
						else
						{
							result = size;
						}
						// -1 means the caller gave no value, so the default encoded in the cell is
						// decoded: a cell built as Reference(28) is -128, giving -100 - (-128) =
						// 28.
						if (-1L == result)
						{
							result = (long)(-100 - entry);
						}
					}
					else if (-2 == entry)
					{
						result = SqlTypeTable.ComputeDerived(kind, sqlType, size, precision, scale);
					}
					else
					{
						result = (long)entry;
					}
					return result;
				}
				// Steps a whole row at a time, so only slot 0 values are compared with sqlType.
				i += 6;
			}
			return 0L;
		}

		/// <summary>
		/// Checks slot 0 of each 19-slot row and, when info is non-null, binds it to the matching
		/// row of the shared static array; passing null only tests whether the code is present. The
		/// first match wins, and info is never replaced through ref.
		/// </summary>
		public static bool TryFindType(int dataType, ref TypeInfo info)
		{
			for (int i = 0; i < SqlTypeTable.TypeRows.Length; i += 19)
			{
				if (dataType == (int)SqlTypeTable.TypeRows[i])
				{
					if (info != null)
					{
						info.Bind(SqlTypeTable.TypeRows, i);
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// nativeType 0 means no filter, so every item is converted. Otherwise only the first item
		/// whose R equals nativeType is converted, as a one-element array. No match, or null or
		/// empty input, gives null.
		/// </summary>
		public static TypeInfo[] SelectTypesByCode(DataTypeInfo[] types, int nativeType, int odbcVersion, OdbcConnectionSettings settings)
		{
			if (types == null || types.Length == 0)
			{
				return null;
			}
			if (nativeType == 0)
			{
				return SqlTypeTable.CreateTypeInfos(types, odbcVersion, settings);
			}
			DataTypeInfo[] array = types;
			for (int i = 0; i < array.Length; i++)
			{
				DataTypeInfo item = array[i];
				if (nativeType == item.R)
				{
					DataTypeInfo[] single = new DataTypeInfo[]
					{
						item
					};
					return SqlTypeTable.CreateTypeInfos(single, odbcVersion, settings);
				}
			}
			return null;
		}

		/// <summary>
		/// Decimal codes are sized by precision and all others by size. CreateDescriptor passes -1
		/// as precision, so decimal codes reach ComputeLength with both size and precision at -1.
		/// </summary>
		public static long SelectSize(int sqlType, long size, int precision)
		{
			long result;
			if (SqlTypeTable.IsDecimalType(sqlType))
			{
				result = (long)precision;
			}
			else
			{
				result = size;
			}
			return result;
		}

		/// <summary>
		/// Rewrites a SQL code in two stages; settings must be non-null because it is always
		/// dereferenced. The switch widens narrow and Unicode codes to their long forms when
		/// MaxLongVarcharSize is positive and columnSize exceeds it. It also redirects -5 to 4 or
		/// 12, with MapToInt taking priority, turns -11 into 12 only when odbcVersion is exactly 2,
		/// and maps 91, 92 and 93 to 9, 10 and 11 below version 3.
		/// </summary>
		public static int NormalizeType(int sqlType, int odbcVersion, int columnSize, OdbcConnectionSettings settings)
		{
			switch (sqlType)
			{
			case 1:
			case 12:
				if (settings.GetMaxLongVarcharSize() > 0 && columnSize > settings.GetMaxLongVarcharSize())
				{
					sqlType = -1;
				}
				break;
			case -8:
			case -9:
				if (settings.GetMaxLongVarcharSize() > 0 && columnSize > settings.GetMaxLongVarcharSize())
				{
					sqlType = -10;
				}
				break;
			case -5:
				if (settings.GetMapToInt())
				{
					sqlType = 4;
				}
				else if (settings.GetMapBigintToVarchar())
				{
					sqlType = 12;
				}
				break;
			case -11:
				if (2 == odbcVersion)
				{
					sqlType = 12;
				}
				break;
			case 91:
				if (odbcVersion < 3)
				{
					sqlType = 9;
				}
				break;
			case 92:
				if (odbcVersion < 3)
				{
					sqlType = 10;
				}
				break;
			case 93:
				if (odbcVersion < 3)
				{
					sqlType = 11;
				}
				break;
			}
			// This stage runs on the switch's output, so a code can change twice: -5 mapped to 12
			// becomes -9 when MapToWvarchar is set. Without that setting every Unicode code is
			// narrowed: -8 whose columnSize exceeded the limit becomes -10 above and then -1 here.
			if (settings.GetMapToWvarchar())
			{
				if (1 == sqlType)
				{
					sqlType = -8;
				}
				else if (12 == sqlType)
				{
					sqlType = -9;
				}
				else if (-1 == sqlType)
				{
					sqlType = -10;
				}
			}
			else if (-8 == sqlType)
			{
				sqlType = 1;
			}
			else if (-9 == sqlType)
			{
				sqlType = 12;
			}
			else if (-10 == sqlType)
			{
				sqlType = -1;
			}
			return sqlType;
		}

		/// <summary>
		/// Only character, Unicode, decimal and binary codes are limited, and only when settings is
		/// non-null; otherwise length is returned unchanged. The column maximum applies first and
		/// the key limit second, each only when positive: length 8000 with maximum 4000, isKey true
		/// and key limit 900 becomes 4000, then 900.
		/// </summary>
		public static long ClampLength(int sqlType, long length, bool isKey, OdbcConnectionSettings settings)
		{
			if ((SqlTypeTable.IsCharType(sqlType) || SqlTypeTable.IsUnicodeType(sqlType) || SqlTypeTable.IsDecimalType(sqlType) || SqlTypeTable.IsBinaryType(sqlType)) && settings != null)
			{
				if (settings.GetMaximumColumnSize() > 0 && length > settings.GetMaximumColumnSize())
				{
					length = settings.GetMaximumColumnSize();
				}
				if (isKey && settings.GetLimitKeySize() > 0 && length > settings.GetLimitKeySize())
				{
					length = settings.GetLimitKeySize();
				}
			}
			return length;
		}

		public static long ScaleForSize(int sqlType, long size)
		{
			// Unicode sizes are multiplied by 2, 4 or 3 when InitialEncoding is -1, -2 or -4;
			// other values leave size as it is. Size 10 with -2 gives 40.
			if (SqlTypeTable.IsUnicodeType(sqlType))
			{
				if (-1 == EnvironmentHandle.InitialEncoding)
				{
					size *= 2L;
				}
				else if (-2 == EnvironmentHandle.InitialEncoding)
				{
					size *= 4L;
				}
				else if (-4 == EnvironmentHandle.InitialEncoding)
				{
					size *= 3L;
				}
			}
			return size;
		}

		/// <summary>
		/// The four groups tested by these predicates are disjoint; the other methods branch on
		/// them.
		/// </summary>
		public static bool IsCharType(int sqlType)
		{
			return 1 == sqlType || 12 == sqlType || -1 == sqlType;
		}

		public static bool IsUnicodeType(int sqlType)
		{
			return -8 == sqlType || -9 == sqlType || -10 == sqlType;
		}

		public static bool IsBinaryType(int sqlType)
		{
			return -2 == sqlType || -3 == sqlType || -4 == sqlType;
		}

		public static bool IsDecimalType(int sqlType)
		{
			return 2 == sqlType || 3 == sqlType;
		}

		/// <summary>
		/// An unknown nativeType becomes 0, which has no NumberMap row, so the result is 0.
		/// Otherwise the DisplaySize column is returned, narrowed to int.
		/// </summary>
		public override int CreateDescriptor(int nativeType, int size, bool flag)
		{
			int sqlType = SqlTypeTable.LookupRank(CodeKind.Native, CodeKind.Sql, nativeType, 0);
			long length = SqlTypeTable.SelectSize(sqlType, (long)size, -1);
			return (int)SqlTypeTable.ComputeLength(NumberType.DisplaySize, sqlType, length, -1, -1);
		}

		/// <summary>
		/// Passing -1 for size, precision and scale makes a reference cell in the Precision column
		/// yield its encoded default, while a literal cell yields its own value.
		/// </summary>
		protected internal override int GetDefaultPrecision(int nativeType)
		{
			int result = (int)SqlTypeTable.ComputeLength(NumberType.Precision, SqlTypeTable.LookupRank(CodeKind.Native, CodeKind.Sql, nativeType, 0), -1L, -1, -1);
			return result;
		}

		/// <summary>
		/// Same path as GetDefaultPrecision but reads the Scale column; an unknown native code
		/// gives 0.
		/// </summary>
		protected internal override int GetDefaultScale(int nativeType)
		{
			int result = (int)SqlTypeTable.ComputeLength(NumberType.Scale, SqlTypeTable.LookupRank(CodeKind.Native, CodeKind.Sql, nativeType, 0), -1L, -1, -1);
			return result;
		}

		/// <summary>
		/// These four codes appear in CodeMap only in its third column.
		/// </summary>
		public static bool IsTemporalType(int cType)
		{
			return -28 == cType || -17 == cType || -18 == cType || -27 == cType;
		}

		/// <summary>
		/// Builds one fresh 19-slot row per item and binds a new TypeInfo to it at offset 0, so the
		/// results never share storage with TypeRows or with each other. Slot 0 gets nativeType
		/// mapped to the Sql scheme, normalized, then mapped to the CType scheme, and slot 15 keeps
		/// the normalized code. Null or empty input returns null.
		/// </summary>
		public static TypeInfo[] CreateTypeInfos(DataTypeInfo[] types, int odbcVersion, OdbcConnectionSettings settings)
		{
			if (types == null || types.Length == 0)
			{
				return null;
			}
			TypeInfo[] array = new TypeInfo[types.Length];
			for (int i = 0; i < types.Length; i++)
			{
				DataTypeInfo item = types[i];
				string typeName = item.C;
				int columnSize = item.q;
				int nativeType = item.R;
				// An unknown native code becomes 0. NormalizeType passes 0 through, and the second
				// lookup also yields 0 because no CodeMap cell holds 0.
				int sqlType = SqlTypeTable.LookupRank(CodeKind.Native, CodeKind.Sql, nativeType, 0);
				sqlType = SqlTypeTable.NormalizeType(sqlType, odbcVersion, columnSize, settings);
				int cType = SqlTypeTable.LookupRank(CodeKind.Sql, CodeKind.CType, sqlType, 0);
				string prefix = item.B;
				string suffix = item.d;
				string createParams = item.p;
				int nullable = item.v;
				int caseSensitive;
				// Here and for fixedPrecScale a null flag counts as 0, while unsigned and
				// autoUnique keep null as null.
				if (item.J != null && item.J.Value)
				{
					caseSensitive = 1;
				}
				else
				{
					caseSensitive = 0;
				}
				int searchable = item.j;
				int? unsigned;
				if (item.e != null)
				{
					unsigned = new int?(item.e.Value ? 1 : 0);
				}
				else
				{
					unsigned = null;
				}
				int? fixedPrecScale;
				if (item.b != null && item.b.Value)
				{
					fixedPrecScale = new int?(1);
				}
				else
				{
					fixedPrecScale = new int?(0);
				}
				int? autoUnique;
				if (item.T != null)
				{
					autoUnique = new int?(item.T.Value ? 1 : 0);
				}
				else
				{
					autoUnique = null;
				}
				string localName = item.w;
				int? minScale = item.F;
				int? maxScale = item.fij;
				int? dateTimeSub = item.fik;
				int? radix = item.A;
				int? intervalPrecision = item.fil;
				// Slots are positional: TypeInfo reads each one at a fixed offset, so reordering
				// these entries changes what every getter returns.
				object[] row = new object[]
				{
					cType,
					typeName,
					columnSize,
					prefix,
					suffix,
					createParams,
					nullable,
					caseSensitive,
					searchable,
					unsigned,
					fixedPrecScale,
					autoUnique,
					localName,
					minScale,
					maxScale,
					sqlType,
					dateTimeSub,
					radix,
					intervalPrecision
				};
				array[i] = new TypeInfo();
				array[i].Bind(row, 0);
			}
			return array;
		}

		/// <summary>
		/// Maps the values produced by GetFlagFromSize back to 1, 2, 4 or 8, so
		/// GetPrecisionLimit(GetFlagFromSize(n)) == n for those four n. 16777216 also gives 8,
		/// while -1, 16 and any unlisted size give 0.
		/// </summary>
		public static int GetPrecisionLimit(int size)
		{
			if (size == -1 || size == 16)
			{
				return 0;
			}
			if (size == 256)
			{
				return 1;
			}
			if (size == 4096)
			{
				return 2;
			}
			if (size == 65536)
			{
				return 4;
			}
			if (size != 1048576 && size != 16777216)
			{
				return 0;
			}
			return 8;
		}

		/// <summary>
		/// Returns 256, 4096, 65536 or 1048576 for 1, 2, 4 or 8, and 0 otherwise. Case 4 leaves the
		/// switch by break and reaches the final return.
		/// </summary>
		public static int GetFlagFromSize(int size)
		{
			switch (size)
			{
			case 1:
				return 256;
			case 2:
				return 4096;
			default:
				if (size != 4)
				{
					if (size != 8)
					{
						return 0;
					}
					return 1048576;
				}
				break;
			}
			return 65536;
		}

		/// <summary>
		/// Resolves NumberMap's -2 cells for two kinds only. For OctetLength a Unicode code returns
		/// size unscaled, and a decimal code returns precision + 2 (30 when precision is -1). For
		/// DisplaySize a decimal code does the same, and a binary code returns twice size (4000
		/// when size is -1), so size 8 gives 16. Every other combination returns 0.
		/// </summary>
		private static long ComputeDerived(NumberType kind, int sqlType, long size, int precision, int scale)
		{
			if (kind == NumberType.OctetLength)
			{
				if (SqlTypeTable.IsUnicodeType(sqlType))
				{
					return size;
				}
				if (SqlTypeTable.IsDecimalType(sqlType))
				{
					if (-1 == precision)
					{
						return 30L;
					}
					return (long)(precision + 2);
				}
			}
			else if (kind == NumberType.DisplaySize)
			{
				if (SqlTypeTable.IsDecimalType(sqlType))
				{
					if (-1 == precision)
					{
						return 30L;
					}
					return (long)(precision + 2);
				}
				else if (SqlTypeTable.IsBinaryType(sqlType))
				{
					if (-1L == size)
					{
						return 4000L;
					}
					return size * 2L;
				}
			}
			return 0L;
		}

		private static bool IsReference(int entry)
		{
			return entry <= -100;
		}

		/// <summary>
		/// Because Reference(d) = -100 - d, any d of 0 or more lands at -100 or below, out of reach
		/// of the -2 marker and every literal cell; ComputeLength recovers d as -100 - entry.
		/// </summary>
		private static int Reference(int defaultValue)
		{
			return -100 - defaultValue;
		}
	}
}
