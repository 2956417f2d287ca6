/*
 * Maps between CLR types and store type names for an Entity Framework Core relational provider.
 * One set of mapping instances, created by field initializers, is registered by the constructor in
 * two dictionaries: one keyed by CLR type and one keyed case-insensitively by store type name.
 * FindMapping uses the store name when the request has one and the CLR type otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace Annotations
{
	public class SqlTypeMappingSource : RelationalTypeMappingSource
	{
		/// <summary>
		/// Keyed by exact Type, so typeof(int?) is a different key from typeof(int) and isn't
		/// present.
		/// </summary>
		readonly Dictionary<Type, RelationalTypeMapping> clrTypeMappings;

		/// <summary>
		/// Case-insensitive, so "varchar" finds the VARCHAR entry; several names share one mapping,
		/// e.g. CHAR, TEXT and CLOB all give stringMapping.
		/// </summary>
		readonly Dictionary<string, RelationalTypeMapping> storeTypeMappings;

		public SqlTypeMappingSource()
			: this(null, null)
		{
		}

		/// <summary>
		/// Field initializers run before the base constructor, so these exist when the constructor
		/// body fills both dictionaries, and both dictionaries point at the same instances.
		/// </summary>
		readonly BoolTypeMapping boolMapping = new BoolTypeMapping("BIT", DbType.Boolean);
		readonly ByteTypeMapping byteMapping = new ByteTypeMapping("TINYINT", DbType.Byte);
		readonly SByteTypeMapping sbyteMapping = new SByteTypeMapping("SMALLINT", DbType.SByte);
		readonly CharTypeMapping charMapping = new CharTypeMapping("CHAR", DbType.String);
		readonly ShortTypeMapping shortMapping = new ShortTypeMapping("SMALLINT", DbType.Int16);
		/// <summary>
		/// Unsigned types widen to a larger signed store type: ushort's maximum 65535 exceeds
		/// SMALLINT's 32767, so it uses INT; ulong's maximum has 20 digits, hence DECIMAL(21).
		/// </summary>
		readonly UShortTypeMapping ushortMapping = new UShortTypeMapping("INT", DbType.UInt16);
		readonly IntTypeMapping intMapping = new IntTypeMapping("INT", DbType.Int32);
		readonly UIntTypeMapping uintMapping = new UIntTypeMapping("BIGINT", DbType.UInt32);
		readonly LongTypeMapping longMapping = new LongTypeMapping("BIGINT", DbType.Int64);
		readonly ULongTypeMapping ulongMapping = new ULongTypeMapping("DECIMAL(21)", DbType.Decimal);
		readonly DecimalTypeMapping decimalMapping = new DecimalTypeMapping("DECIMAL(18,2)", DbType.Decimal, null, null);
		readonly GuidTypeMapping guidMapping = new GuidTypeMapping("VARCHAR", DbType.Guid);
		readonly DoubleTypeMapping doubleMapping = new DoubleTypeMapping("DOUBLE", DbType.Double);
		readonly FloatTypeMapping floatMapping = new FloatTypeMapping("FLOAT", null);
		readonly DateTimeTypeMapping dateTimeMapping = new DateTimeTypeMapping("TIMESTAMP", DbType.DateTime);
		readonly DateTimeOffsetTypeMapping dateTimeOffsetMapping = new DateTimeOffsetTypeMapping("TIMESTAMP", DbType.DateTimeOffset);
		/// <summary>
		/// Reachable only through the DATE store name; a DateTime CLR lookup gets dateTimeMapping
		/// (TIMESTAMP).
		/// </summary>
		readonly DateTimeTypeMapping dateMapping = new DateTimeTypeMapping("DATE", DbType.Date);
		readonly TimeSpanTypeMapping timeSpanMapping = new TimeSpanTypeMapping("TIME", DbType.Time);
		readonly ByteArrayTypeMapping byteArrayMapping = new ByteArrayTypeMapping("VARBINARY", DbType.Binary, null);
		readonly StringTypeMapping stringMapping = new StringTypeMapping("VARCHAR", DbType.String, false, null);

		public SqlTypeMappingSource(TypeMappingSourceDependencies dependencies, RelationalTypeMappingSourceDependencies relationalDependencies)
			: base(dependencies, relationalDependencies)
		{
			clrTypeMappings = new Dictionary<Type, RelationalTypeMapping>
			{
				{
					typeof(bool),
					boolMapping
				},
				{
					typeof(byte),
					byteMapping
				},
				{
					typeof(sbyte),
					sbyteMapping
				},
				{
					typeof(short),
					shortMapping
				},
				{
					typeof(ushort),
					ushortMapping
				},
				{
					typeof(int),
					intMapping
				},
				{
					typeof(uint),
					uintMapping
				},
				{
					typeof(long),
					longMapping
				},
				{
					typeof(ulong),
					ulongMapping
				},
				{
					typeof(decimal),
					decimalMapping
				},
				{
					typeof(Guid),
					guidMapping
				},
				{
					typeof(double),
					doubleMapping
				},
				{
					typeof(float),
					floatMapping
				},
				{
					typeof(string),
					stringMapping
				},
				{
					typeof(DateTime),
					dateTimeMapping
				},
				{
					typeof(TimeSpan),
					timeSpanMapping
				},
				{
					typeof(byte[]),
					byteArrayMapping
				},
				{
					typeof(char),
					charMapping
				},
				{
					typeof(DateTimeOffset),
					dateTimeOffsetMapping
				}
			};
			storeTypeMappings = new Dictionary<string, RelationalTypeMapping>(StringComparer.InvariantCultureIgnoreCase)
			{
				{
					"BOOL",
					boolMapping
				},
				{
					"BOOLEAN",
					boolMapping
				},
				{
					"SMALLINT",
					shortMapping
				},
				{
					"INT",
					intMapping
				},
				{
					"BIGINT",
					longMapping
				},
				{
					"DECIMAL",
					decimalMapping
				},
				{
					"NUMERIC",
					decimalMapping
				},
				{
					"DOUBLE",
					doubleMapping
				},
				{
					"FLOAT",
					floatMapping
				},
				{
					"REAL",
					floatMapping
				},
				{
					"DATETIME",
					dateTimeMapping
				},
				{
					"DATE",
					dateMapping
				},
				{
					"TIME",
					timeSpanMapping
				},
				{
					"BINARY",
					byteArrayMapping
				},
				{
					"VARBINARY",
					byteArrayMapping
				},
				{
					"CHAR",
					stringMapping
				},
				{
					"VARCHAR",
					stringMapping
				},
				{
					"NCHAR",
					stringMapping
				},
				{
					"NVARCHAR",
					stringMapping
				},
				{
					"STRING",
					stringMapping
				},
				{
					"TEXT",
					stringMapping
				},
				{
					"BLOB",
					byteArrayMapping
				},
				{
					"CLOB",
					stringMapping
				},
				{
					"NCLOB",
					stringMapping
				}
			};
			// TINYINT is added outside the initializer because its target depends on this flag,
			// read once per instance: set means TINYINT maps to sbyte, otherwise to byte.
			if (OptionsExtensions.USESBYTE)
			{
				storeTypeMappings.Add("TINYINT", sbyteMapping);
			}
			else
			{
				storeTypeMappings.Add("TINYINT", byteMapping);
			}
		}

		/// <summary>
		/// With a store name the CLR type only filters the result; without one the CLR type alone
		/// decides. Null means this source has no mapping.
		/// </summary>
		protected override RelationalTypeMapping FindMapping(in RelationalTypeMappingInfo mappingInfo)
		{
			RelationalTypeMapping result = null;
			Type clrType = mappingInfo.ClrType;
			string text = mappingInfo.StoreTypeName;
			string storeTypeNameBase = mappingInfo.StoreTypeNameBase;
			if (text != null)
			{
				// An exact name hit returns the shared instance, but only if no CLR type was
				// requested or it equals the mapping's ClrType; "INT" requested as long gives
				// null.
				if (storeTypeMappings.TryGetValue(text, out result))
				{
					if (clrType != null && result.ClrType != clrType)
					{
						return null;
					}
					return result;
				}
				// Otherwise the base name is tried, e.g. "VARCHAR(100)" with base "VARCHAR"; the
				// hit is cloned from mappingInfo, so request details land on a copy, not the
				// shared instance.
				if (storeTypeMappings.TryGetValue(storeTypeNameBase, out result))
				{
					if (result != null)
					{
						result = result.Clone(in mappingInfo);
					}
					if (clrType != null && result.ClrType != clrType)
					{
						return null;
					}
					return result;
				}
				// Any unrecognised store type is treated as a string column, unless a non-string CLR
				// type was requested.
				if (clrType != null && clrType != typeof(string))
				{
					return null;
				}
				// The full requested name is kept as the store type, e.g. "GEOMETRY" becomes a
				// string mapping named GEOMETRY.
				return new StringTypeMapping(text, DbType.String, false, null);
			}
			// No store name: only an exact CLR type key produces a mapping.
			if (clrType == null || !clrTypeMappings.TryGetValue(clrType, out result))
			{
				return null;
			}
			return result;
		}
	}
}
