/*
 * Translates integer type codes and answers size questions about them from three static tables:
 * conversionMap (three-column rows in which Int32.MaxValue marks an empty cell), typeGraph
 * (six-column rows keyed by code) and typeInfo (19-column rows read through TypeInfoRow). Each
 * typeGraph cell holds a fixed size, a caller-overridable default packed by EncodeDefault, or -2
 * for a size computed in ComputeDerivedSize. Each of the three overrides first translates a code
 * from the Source to the Target column with LookupTypeCode, then reads one typeGraph column with
 * ResolveSize. AdjustTypeCode, ClampLength and ScaleLength rewrite a code or a length by
 * connection options or the environment's encoding.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;

namespace DataProviderSettings
{
	sealed class SqlTypeMap : TypeMapBase
	{
		#region Member Variables

		#region Const static member variables

		/** Type code conversion rows, three columns each **/
		private static readonly int[] conversionMap = {
			16,             12,             1,
			Int32.MaxValue, 1,              Int32.MaxValue,
			Int32.MaxValue, -1,             Int32.MaxValue,
			Int32.MaxValue, -9,             -8,
			Int32.MaxValue, -8,             Int32.MaxValue,
			Int32.MaxValue, -10,            Int32.MaxValue,
			3,              -7,             -7,
			2,              -6,             -6,
			Int32.MaxValue, Int32.MaxValue, -26,
			Int32.MaxValue, Int32.MaxValue, -28,
			10,             5,              5,
			Int32.MaxValue, Int32.MaxValue, -15,
			Int32.MaxValue, Int32.MaxValue, -17,
			11,             4,              4,
			Int32.MaxValue, Int32.MaxValue, -16,
			Int32.MaxValue, Int32.MaxValue, -18,
			12,             -5,             -25,
			Int32.MaxValue, Int32.MaxValue, -27,
			15,             7,              7,
			8,              8,              8,
			Int32.MaxValue, 6,              Int32.MaxValue,
			21,             2,              2,
			7,              3,              Int32.MaxValue,
			1,              -3,             -2,
			1,              Int32.MaxValue, Int32.MaxValue,
			1,              -3,             Int32.MaxValue,
			1,              -4,             Int32.MaxValue,
			17,             92,             92,
			Int32.MaxValue, 10,             10,
			5,              91,             91,
			Int32.MaxValue, 9,              9,
			6,              93,             93,
			Int32.MaxValue, 11,             11,
			9,              -11,            -11,
			-99,            -8,             -8,
			13,             -8,             -8,
		};

		/** Size rows: tag, column size, precision, scale, display size, octet length.
		 *  EncodeDefault marks a value taken from the caller with the given default,
		 *  -2 marks a value derived from the type. **/
		private static readonly int[] typeGraph = {
			-8,   EncodeDefault(2000), EncodeDefault(0),    EncodeDefault(0),    EncodeDefault(2000), -2,
			-9,   EncodeDefault(2000), EncodeDefault(0),    EncodeDefault(0),    EncodeDefault(2000), -2,
			-10,  EncodeDefault(2000), EncodeDefault(0),    EncodeDefault(0),    EncodeDefault(2000), -2,
			1,    EncodeDefault(2000), EncodeDefault(0),    EncodeDefault(0),    EncodeDefault(2000), EncodeDefault(2000),
			12,   EncodeDefault(2000), EncodeDefault(0),    EncodeDefault(0),    EncodeDefault(2000), EncodeDefault(2000),
			-1,   EncodeDefault(2000), EncodeDefault(0),    EncodeDefault(0),    EncodeDefault(2000), EncodeDefault(2000),
			-7,   1,                   EncodeDefault(1),    EncodeDefault(0),    1,                   1,
			-6,   3,                   EncodeDefault(3),    EncodeDefault(0),    3,                   1,
			5,    5,                   EncodeDefault(5),    EncodeDefault(0),    6,                   2,
			4,    10,                  EncodeDefault(10),   EncodeDefault(0),    11,                  4,
			-5,   19,                  EncodeDefault(19),   EncodeDefault(0),    20,                  8,
			7,    7,                   EncodeDefault(24),   EncodeDefault(0),    14,                  4,
			6,    15,                  EncodeDefault(53),   EncodeDefault(0),    24,                  8,
			8,    15,                  EncodeDefault(53),   EncodeDefault(0),    24,                  8,
			2,    EncodeDefault(28),   EncodeDefault(28),   EncodeDefault(6),    -2,                  -2,
			3,    EncodeDefault(28),   EncodeDefault(28),   EncodeDefault(6),    -2,                  -2,
			-2,   EncodeDefault(2000), EncodeDefault(0),    EncodeDefault(0),    -2,                  EncodeDefault(2000),
			-3,   EncodeDefault(2000), EncodeDefault(0),    EncodeDefault(0),    -2,                  EncodeDefault(2000),
			-4,   EncodeDefault(2000), EncodeDefault(0),    EncodeDefault(0),    -2,                  EncodeDefault(2000),
			10,   16,                  EncodeDefault(7),    EncodeDefault(7),    16,                  6,
			92,   16,                  EncodeDefault(7),    EncodeDefault(7),    16,                  6,
			9,    10,                  EncodeDefault(0),    EncodeDefault(0),    10,                  6,
			91,   10,                  EncodeDefault(0),    EncodeDefault(0),    10,                  6,
			11,   27,                  EncodeDefault(7),    EncodeDefault(7),    27,                  16,
			93,   27,                  EncodeDefault(7),    EncodeDefault(7),    27,                  16,
			-11,  36,                  EncodeDefault(36),   EncodeDefault(0),    36,                  16,
		};

		/** Type info rows, 19 columns each **/
		private static readonly object[] typeInfo = {
			1,   "char",             2000,           "'",  "'",  "length",          1, 0, 3, null, null, null, "char",             null, null, 1,   null, null, null,
			12,  "varchar",          2000,           "'",  "'",  "length",          1, 0, 3, null, null, null, "varchar",          null, null, 12,  null, null, null,
			-1,  "text",             Int32.MaxValue, "'",  "'",  null,              1, 0, 1, null, null, null, "text",             null, null, -1,  null, null, null,
			-8,  "nchar",            2000,           "'",  "'",  "length",          1, 0, 3, null, null, null, "nchar",            null, null, -8,  null, null, null,
			-9,  "nvarchar",         2000,           "'",  "'",  "length",          1, 0, 3, null, null, null, "nvarchar",         null, null, -9,  null, null, null,
			-10, "ntext",            1073741823,     "'",  "'",  null,              1, 0, 1, null, null, null, "ntext",            null, null, -10, null, null, null,
			-7,  "bit",              1,              null, null, null,              1, 0, 2, null, null, null, "bit",              0,    0,    -7,  null, null, null,
			-6,  "tinyint",          3,              null, null, null,              1, 0, 2, 0,    null, 0,    "tinyint",          0,    0,    -6,  null, 10,   null,
			5,   "smallint",         5,              null, null, null,              1, 0, 2, 0,    null, 0,    "smallint",         0,    0,    5,   null, 10,   null,
			4,   "int",              10,             null, null, null,              1, 0, 2, 0,    null, 0,    "int",              0,    0,    4,   null, 10,   null,
			-5,  "bigint",           19,             null, null, null,              1, 0, 2, 0,    null, 0,    "bigint",           0,    0,    -5,  null, 10,   null,
			7,   "real",             7,              null, null, null,              1, 0, 2, 0,    null, 0,    "real",             0,    0,    7,   null, 2,    null,
			6,   "float",            53,             null, null, null,              1, 0, 2, 0,    null, 0,    "float",            0,    0,    6,   null, 2,    null,
			8,   "double",           53,             null, null, null,              1, 0, 2, 0,    null, 0,    "double",           0,    0,    8,   null, 2,    null,
			3,   "decimal",          38,             null, null, "precision,scale", 1, 0, 2, 0,    1,    0,    "decimal",          0,    38,   3,   null, 10,   null,
			2,   "numeric",          38,             null, null, "precision,scale", 1, 0, 2, 0,    1,    0,    "numeric",          0,    38,   2,   null, 10,   null,
			-2,  "binary",           2000,           "0x", null, "length",          1, 0, 0, null, null, null, "binary",           null, null, -2,  null, null, null,
			-3,  "varbinary",        2000,           "0x", null, "length",          1, 0, 0, null, null, null, "varbinary",        null, null, -3,  null, null, null,
			-4,  "long varbinary",   Int32.MaxValue, "0x", null, "length",          1, 0, 0, null, null, null, "long varbinary",   null, null, -4,  null, null, null,
			-11, "uniqueidentifier", 36,             "'",  "'",  null,              1, 0, 2, null, null, null, "uniqueidentifier", null, null, -11, null, null, null,
			10,  "time",             16,             "'",  "'",  null,              1, 0, 3, null, null, 0,    "time",             null, null, 10,  null, null, null,
			92,  "time",             16,             "'",  "'",  null,              1, 0, 3, null, null, 0,    "time",             null, null, 9,   2,    null, null,
			9,   "date",             10,             "'",  "'",  null,              1, 0, 3, null, null, 0,    "date",             null, null, 9,   null, null, null,
			91,  "date",             10,             "'",  "'",  null,              1, 0, 3, null, null, 0,    "date",             null, null, 9,   1,    null, null,
			11,  "datetime",         23,             "'",  "'",  null,              1, 0, 3, null, null, 0,    "datetime",         3,    7,    11,  null, null, 12,
			93,  "datetime",         23,             "'",  "'",  null,              1, 0, 3, null, null, 0,    "datetime",         3,    7,    9,   3,    null, 12,
		};
		#endregion

		#endregion Member Variables


		#region Constructors and Destructors

		/// <summary>
		/// Runs once, after the table initializers, on the first use of SqlTypeMap itself, so
		/// TypeMapBase.Instance is assigned here only when some SqlTypeMap member or instance is
		/// first touched.
		/// </summary>
		static SqlTypeMap()
		{
			TypeMapBase.Instance = new SqlTypeMap(null);
		}

		public SqlTypeMap(SageConnection pDataSource) : base(pDataSource)
		{
		}

		#endregion

		#region Static methods

		/// <summary>
		/// Finds pDataType in the pVersion column of conversionMap and returns the value that
		/// applies in the pSearchCapability column. Both enum values serve as column offsets, so
		/// they must be 0, 1 or 2 to stay inside a row. Equal directions return the code unchanged,
		/// and a code absent from the key column returns pDefaultTypeIndex.
		/// </summary>
		public static int LookupTypeCode(
			MapDirection pVersion,
			MapDirection pSearchCapability,
			int pDataType,
			int pDefaultTypeIndex)
		{
			int i;
			int lVersionOffset, lSearchCapOffset;
			int returnVal;
			bool cond1 = (pVersion == pSearchCapability);
            if (cond1)

			{
				returnVal = pDataType;
			}
			else
			{
				lVersionOffset = (int)pVersion;
				lSearchCapOffset = (int)pSearchCapability;

				returnVal = Int32.MaxValue;
                i = 0;
			int cond2 = conversionMap.Length;
				while (cond2 > i)
				{
					// Rows without a value in the search column keep the last value seen

					int value = conversionMap[i + lSearchCapOffset];

					// The result is updated before the key test, so a matching row's own filled
					// cell beats an inherited one.
					if (value != Int32.MaxValue)
					{
						returnVal = value;
					}
				// With key offset 1 and result offset 2, looking up 1: the first row sets the
				// result to 1 and its key 12 misses; the second row's result cell is empty but its
				// key 1 matches, so 1 is returned.
				int cond3 = conversionMap[i + lVersionOffset];
                    if (cond3 == pDataType)

					{
						// The first matching row wins; a match reached before any filled result
						// cell returns Int32.MaxValue.
						return returnVal;
					}

					i += 3;
				}
				// The overrides pass 0 here, and no typeGraph row has tag 0, so an unmapped code
				// gives them a size of 0.
				returnVal = pDefaultTypeIndex;
			}

			return returnVal;
		}

		/// <summary>
		/// Reads one size for pTagId from the first typeGraph row whose column 0 matches, using the
		/// NumericOp value as the column index, which must fall within the six-column row. An
		/// encoded default is replaced by the caller's value, -2 defers to ComputeDerivedSize, any
		/// other cell is returned as is, and an unknown tag gives 0.
		/// </summary>
		public static long ResolveSize(
			NumericOp pTypeGraph,
			int pTagId,
			long pLength,
			int pPrecision,
			int pScale)
		{
			int lCgraphPointer = (int)pTypeGraph;

			int i = 0;

			while(i < typeGraph.Length)
			{
				if (typeGraph[i] == pTagId )
				{
					int lNext = typeGraph[i + lCgraphPointer];
					long n;
					// For an encoded default, Precision reads pPrecision, Scale reads pScale and
					// every other column reads pLength.
					if (Convert_InProgress(lNext))
					{
						if (NumericOp.Precision == pTypeGraph)
						{
							n = pPrecision;
						}
						else if (NumericOp.Scale == pTypeGraph)
						{
							n = pScale;
						}
						else 
						{
							n = pLength;
						}
						// Only -1 selects the default; any other caller value, 0 included, is
						// returned as given. For varchar's column size EncodeDefault(2000) is
						// -2100, and -100 - (-2100) restores 2000.
						if (n == -1)
						{
							n = -100 - lNext;
						}
					}
					else if (lNext == -2 )
					{
						n = ComputeDerivedSize( pTypeGraph, pTagId, pLength, pPrecision, pScale);
					}
					else 
					{
						n = lNext;
					}

					return n;
				}

				i += 6;
			}

			// No-data
			return 0;
		}

		/// <summary>
		/// Binds pRow to the first 19-column typeInfo row whose column 0 equals pDataType. pRow
		/// must be non-null because Bind is called on it, and it is left untouched when no row
		/// matches.
		/// </summary>
		public static bool TryLoadRow(int pDataType, ref TypeInfoRow pRow)
		{
			for (int i = 0; i < typeInfo.Length; i += 19)
			{
				if (pDataType == (int)typeInfo[i])
				{
					pRow.Bind(typeInfo, i);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns pDecimalValue for codes 2 and 3 and pValue for every other code.
		/// </summary>
		public static long PickByTypeFamily(int pDataType, long pValue, int pDecimalValue)
		{
			long result;
			bool notDecimal = !IsDecimalType(pDataType);
			if (!notDecimal)
			{
				result = pDecimalValue;
			}
			else
			{
				result = pValue;
			}
			return result;
		}

		/// <summary>
		/// Rewrites a code in two stages: the switch substitutes codes by pOdbcVersion and options,
		/// then MapToWVarchar moves the result into or out of the national family. Because the
		/// switch runs first, its outputs (for example -1 from the long-length rule) still get the
		/// family swap. pOptions must be non-null, since MapToWVarchar is read unconditionally.
		/// </summary>
		public static int AdjustTypeCode(int pDataType, int pOdbcVersion, int pLength, ConnectionOptions pOptions)
		{
			int result;

			switch (pDataType)
			{
				case -11:
					{
						if (2 == pOdbcVersion)
						{
							pDataType = 12;
						}
					}
					break;

				case 1:
				case 12:
					{
						// A MapToLongVarchar of 0 or less disables this; with 8000, a length of
						// 9000 turns 12 into -1, while exactly 8000 keeps 12.
						if (pOptions.MapToLongVarchar > 0 && pLength > pOptions.MapToLongVarchar)
						{
							pDataType = -1;
						}
					}
					break;

				case -8:
				case -9:
					{
						if (pOptions.MapToLongVarchar > 0 && pLength > pOptions.MapToLongVarchar)
						{
							pDataType = -10;
						}
					}
					break;

				// MapToInt is tested first, so with it set -5 becomes 4 whatever pOdbcVersion is.
				case -5:
					{
						if (pOptions.MapToInt)
						{
							pDataType = 4;
						}
						else if (2 == pOdbcVersion)
						{
							pDataType = 12;
						}
					}
					break;

				// Codes 92, 91 and 93 drop to 10, 9 and 11 below version 3.
				case 92:
					{
						if (pOdbcVersion < 3)
						{
							pDataType = 10;
						}
					}
					break;

				case 91:
					{
						if (pOdbcVersion < 3)
						{
							pDataType = 9;
						}
					}
					break;

				case 93:
					{
						if (pOdbcVersion < 3)
						{
							pDataType = 11;
						}
					}
					break;
			}

			// Exactly one direction applies: with MapToWVarchar set, 1, 12 and -1 become -8, -9
			// and -10; otherwise those national codes revert. So -11 under version 2 ends up as -9
			// when the flag is set.
			if (pOptions.MapToWVarchar)
			{
				if (1 == pDataType)
				{
					pDataType = -8;
				}
				else if (12 == pDataType) 
				{
					pDataType = -9;
				}
				else if (-1 == pDataType) 
				{
          pDataType = -10;
				}
			}
			else
			{
				if (-8 == pDataType)
				{
					pDataType = 1;
				}
				else if (-9 == pDataType) 
				{
					pDataType = 12;
				}
				else if (-10 == pDataType) 
				{
          pDataType = -1;
				}
			}


			result = pDataType;

			return result;
		}

		/// <summary>
		/// Caps lengths of char, national, decimal and binary codes; other codes, or a null
		/// pOptions, return pLength unchanged. MaximumColumnSize is applied first, then
		/// LimitKeySize for keys, so the smaller positive limit wins, and a limit of 0 or less is
		/// ignored. For example, 10000 with a maximum of 8000 and a key limit of 900 gives 900 for
		/// a key and 8000 otherwise.
		/// </summary>
		public static long ClampLength(
			int pDataType,
			long pLength,
			bool pIsKey,
			ConnectionOptions pOptions)
		{
			long result;
			bool s = (
                                                    !IsCharType(pDataType) &&
							 !IsNationalType(pDataType) &&
							 !IsDecimalType(pDataType) &&
							 !IsBinaryType(pDataType) );
			if (!s)
			{
				s = pOptions != null;
				if (!s)
				{
				}
				else
				{
					s = pOptions.MaximumColumnSize > 0 && pLength > pOptions.MaximumColumnSize;
					if (!s)
					{
					}
					else
					{
						pLength = pOptions.MaximumColumnSize;
					}
					s = pIsKey;
					if (!s)
					{
					}
					else
					{
						s = pOptions.LimitKeySize > 0 && pLength > pOptions.LimitKeySize;
						if (!s)
						{
						}
						else
						{
							pLength = pOptions.LimitKeySize;
						}
					}
				}
			}

			result = pLength;

			return result;
		}

		/// <summary>
		/// Multiplies a national code's length by 2, 4 or 3 when OdbcEnvironment.initialEncoding is
		/// -1, -2 or -4. Any other value, and every non-national code, leaves the length unchanged;
		/// for example, 50 under -2 gives 200.
		/// </summary>
		public static long ScaleLength(
			int pDataType,
			long pLength)
		{
			long result;
			bool j = !IsNationalType(pDataType);
			if (!j)
			{
				j = -1 == OdbcEnvironment.initialEncoding;
				if (!j)
				{
				}
				else
				{
					pLength *= 2;
				}
				j = -2 == OdbcEnvironment.initialEncoding;
				if (!j)
				{
				}
				else
				{
					pLength *= 4;
				}
				j = -4 == OdbcEnvironment.initialEncoding;
				if (!j)
				{
				}
				else
				{
					pLength *= 3;
				}
			}
			result = pLength;


			return result;
		}


		/// <summary>
		/// Codes 1, 12 and -1, listed in typeInfo as char, varchar and text.
		/// </summary>
		public static bool IsCharType(int pDataType)
		{
			bool result;

			result = ((1 == pDataType) ||
				 (12 == pDataType) ||
				 (-1 == pDataType) );

			return result;
		}

		/// <summary>
		/// Codes -8, -9 and -10, which typeInfo lists as nchar, nvarchar and ntext.
		/// </summary>
		public static bool IsNationalType(int pDataType)
		{
			bool result;

			result = ((-8 == pDataType) ||
				 (-9 == pDataType) ||
				 (-10 == pDataType) );

			return result;
		}

		/// <summary>
		/// Codes -2, -3 and -4, listed in typeInfo as binary, varbinary and long varbinary.
		/// </summary>
		public static bool IsBinaryType(int pDataType)
		{
			bool result;

			result = ((-2 == pDataType) ||
				 (-3 == pDataType) ||
				 (-4 == pDataType) );

			return result;
		}

		/// <summary>
		/// Codes 2 and 3, numeric and decimal in typeInfo, whose display and octet sizes are
		/// derived from precision.
		/// </summary>
		public static bool IsDecimalType(int pDataType)
		{
			bool result;

			result = ((2 == pDataType) ||
				 (3 == pDataType) );

			return result;
		}

		#endregion

		#region Virtual Methods

		/***********************************************************
		 * Purpose :  Returns the display size of the mapped data type.
		 */
		override public int MapColumnType(int pDataType, int pScale, bool pTranslate)
		{
			int k = LookupTypeCode(
				MapDirection.Source,
				MapDirection.Target,
				pDataType,
				0);

			// Non-decimal codes pass pScale as the length, so a varchar result gives 50 for a
			// scale of 50 and the default 2000 for -1. Decimal codes pass -1, and with precision
			// also -1 their derived display size is 30.
			long lLength = PickByTypeFamily( k, pScale, -1 );

			int l = (int)ResolveSize(
				NumericOp.DisplaySize,
				k,
				lLength, -1, -1);

			return l;
		}

		/// <summary>
		/// Reads the precision column with every caller value -1, so encoded defaults decode to
		/// their defaults: a mapped code 4 gives 10 and a mapped code 7 gives 24.
		/// </summary>
		override protected internal int MapDbType(int pTypeName)
		{
			int n = (int)ResolveSize(
				NumericOp.Precision,
				LookupTypeCode(
					MapDirection.Source,
				MapDirection.Target,
				pTypeName,
				0),
				-1, -1, -1);

			return n;
		}

		/// <summary>
		/// Takes the same path for the scale column: 2 and 3 give 6, the codes 10, 92, 11 and 93
		/// give 7, and every other listed or unmapped code gives 0.
		/// </summary>
		override protected internal int MapParameterType(int pType)
		{
			int cs = (int)ResolveSize(
				NumericOp.Scale,
				LookupTypeCode(MapDirection.Source, MapDirection.Target, pType, 0),
				-1, -1, -1);

			return cs;
		}

		#endregion Virtual Methods
    
		#region Static methods

		/// <summary>
		/// Fills the cells that typeGraph marks -2, and only for display size and octet length; any
		/// other column gives 0. Decimal codes give precision + 2 (30 when precision is -1). Binary
		/// display size is twice the length (4000 when the length is -1), and a national octet
		/// length is pLength as given.
		/// </summary>
		private static long ComputeDerivedSize(NumericOp pTypeGraph, int pTagId, long pLength, int pPrecision, int pScale)
		{
			long result;

			switch (pTypeGraph)
			{
				case NumericOp.DisplaySize:
					if (IsDecimalType(pTagId))
					{
						if (-1 == pPrecision)
						{
							result = 30;
						}
						else
						{
							result = pPrecision + 2;
						}
					}
					else if (IsBinaryType(pTagId))
					{
						if (-1L == pLength)
						{
							result = 4000;
						}
						else
						{
							result = pLength * 2;
						}

					}
					else
					{
						result = 0;
					}
					break;

				case NumericOp.OctetLength:
					if (IsNationalType(pTagId))
					{
						// A -1 length comes back as -1, since no default is substituted here.
						result = pLength;
					}
					else if (IsDecimalType(pTagId))
					{
						if (-1 == pPrecision)
						{
							result = 30;
						}
							else
						{
							result = pPrecision + 2;
						}
					}
					else 
					{
						result = 0;
					}
					break;

					default:
						result = 0;
					return result;
			}
			return result;
		}

		/// <summary>
		/// EncodeDefault maps every non-negative default to -100 or below, a range that no fixed
		/// size and not the -2 marker reach.
		/// </summary>
		private static bool Convert_InProgress(int pNextTag)
		{
			return (pNextTag <= -100);
		}

		/// <summary>
		/// Reversed by -100 - x in ResolveSize, so 2000 encodes to -2100 and back; defaults must be
		/// 0 or more to stay inside Convert_InProgress's range.
		/// </summary>
		private static int EncodeDefault(int dataType)
		{
			int data_type_tag;

			data_type_tag = -100 - dataType;

			return data_type_tag;
		}
		#endregion

	}
}
