/*
 * Translates between CLR types and store type names for Entity Framework Core's relational type
 * mapping lookups. One set of mapping instances is built as fields, and the constructor indexes
 * them twice: by CLR type, and by store type name ignoring case. The TINYINT entry is picked from
 * a static option flag at construction time. FindMapping answers a request by store name first: it
 * tries the exact name, then the base name with the request's details applied, then falls back to
 * a string mapping. It looks up the CLR type only when no store name is given, and a mapping found
 * by name is rejected when a different CLR type was also requested.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System.Data.CData.ExcelServices;

namespace Dto.TypeMappings
{
    public class MySqlTypeMappingSource : RelationalTypeMappingSource
    {
        /// <summary>
        /// Keyed by exact Type and consulted only when the request carries no store type name;
        /// nineteen types are listed.
        /// </summary>
        private readonly Dictionary<Type, RelationalTypeMapping> clrTypeMappings;
        /// <summary>
        /// Several names share one instance. For example, BOOL and BOOLEAN both give boolMapping,
        /// and TEXT, CLOB and NVARCHAR all give stringMapping.
        /// </summary>
        private readonly Dictionary<string, RelationalTypeMapping> storeTypeMappings;
        internal static byte[] sharedBuffer;
        /// <summary>
        /// Each mapping is created once per source, and the same instance is handed out from both
        /// dictionaries. Only the base-name path in FindMapping returns a clone. These store names
        /// are what a CLR-type lookup yields: a ulong property maps to DECIMAL(21) and a decimal to
        /// DECIMAL(18,2).
        /// </summary>
        private readonly BoolTypeMapping boolMapping = new BoolTypeMapping("BIT", dbType: DbType.Boolean);
        private readonly ByteTypeMapping byteMapping = new ByteTypeMapping("TINYINT", dbType: DbType.Byte);
        /// <summary>
        /// No store name key points at this instance: "SMALLINT" resolves to shortMapping.
        /// sbyteMapping is therefore reached only through a CLR lookup for SByte, or through
        /// TINYINT when the option flag is set.
        /// </summary>
        private readonly SByteTypeMapping sbyteMapping = new SByteTypeMapping("SMALLINT", dbType: DbType.SByte);
        private readonly CharTypeMapping charMapping = new CharTypeMapping("CHAR", dbType: DbType.String);
        private readonly ShortTypeMapping shortMapping = new ShortTypeMapping("SMALLINT", dbType: DbType.Int16);
        private readonly UShortTypeMapping ushortMapping = new UShortTypeMapping("INT", dbType: DbType.UInt16);
        private readonly IntTypeMapping intMapping = new IntTypeMapping("INT", dbType: DbType.Int32);
        private readonly UIntTypeMapping uintMapping = new UIntTypeMapping("BIGINT", dbType: DbType.UInt32);
        private readonly LongTypeMapping longMapping = new LongTypeMapping("BIGINT", dbType: DbType.Int64);
        private readonly ULongTypeMapping ulongMapping = new ULongTypeMapping("DECIMAL(21)", dbType: DbType.Decimal);
        private readonly DecimalTypeMapping decimalMapping = new DecimalTypeMapping("DECIMAL(18,2)", dbType: DbType.Decimal);
        private readonly GuidTypeMapping guidMapping = new GuidTypeMapping("VARCHAR", dbType: DbType.Guid);
        private readonly DoubleTypeMapping doubleMapping = new DoubleTypeMapping("DOUBLE", dbType: DbType.Double);
        private readonly FloatTypeMapping floatMapping = new FloatTypeMapping("FLOAT");
        private readonly DateTimeTypeMapping dateTimeMapping = new DateTimeTypeMapping("TIMESTAMP", dbType: DbType.DateTime);
        private readonly DateTimeOffsetTypeMapping dateTimeOffsetMapping = new DateTimeOffsetTypeMapping("TIMESTAMP", dbType: DbType.DateTimeOffset);
        private readonly DateTimeTypeMapping dateMapping = new DateTimeTypeMapping("DATE", dbType: DbType.Date);
        private readonly TimeSpanTypeMapping timeSpanMapping = new TimeSpanTypeMapping("TIME", dbType: DbType.Time);
        private readonly ByteArrayTypeMapping byteArrayMapping = new ByteArrayTypeMapping("VARBINARY", dbType: DbType.Binary);
        private readonly StringTypeMapping stringMapping = new StringTypeMapping("VARCHAR", DbType.String);

        /// <summary>
        /// Chains to the full constructor with both dependency objects null.
        /// </summary>
        public MySqlTypeMappingSource()
            : this((TypeMappingSourceDependencies)null, (RelationalTypeMappingSourceDependencies)null)
        {
        }

        public MySqlTypeMappingSource(TypeMappingSourceDependencies dependencies, RelationalTypeMappingSourceDependencies relationalDependencies)
            : base(dependencies, relationalDependencies)
        {
            this.clrTypeMappings = new Dictionary<Type, RelationalTypeMapping>()
            {
                {
                typeof (Boolean),
                    (RelationalTypeMapping) this.boolMapping  },
                {
                typeof (Byte),
                    byteMapping  },
                {
                typeof (SByte),
                    (RelationalTypeMapping) this.sbyteMapping  },
                {
                typeof (Int16),
                    shortMapping  },
                {
                typeof (UInt16),
                    (RelationalTypeMapping) this.ushortMapping  },
                {
                typeof (Int32),
                    intMapping  },
                {
                typeof (UInt32),
                    uintMapping  },
                {
                typeof (Int64),
                    longMapping  },
                {
                typeof (UInt64),
                    ulongMapping  },
                {
                typeof (Decimal),
                    (RelationalTypeMapping) this.decimalMapping  },
                {
                typeof (Guid),
                    (RelationalTypeMapping) this.guidMapping  },
                {
                typeof (Double),
                    doubleMapping  },
                {
                typeof (Single),
                    floatMapping  },
                {
                typeof (string),
                    stringMapping  },
                {
                typeof (DateTime),
                    (RelationalTypeMapping) this.dateTimeMapping  },
                {
                typeof (TimeSpan),
                    timeSpanMapping  },
                {
                typeof (Byte[]),
                    byteArrayMapping  },
                {
                typeof (Char),
                    charMapping  },
                {
                typeof (DateTimeOffset),
                    (RelationalTypeMapping) this.dateTimeOffsetMapping }
            };
            // InvariantCultureIgnoreCase lets "varchar", "VarChar" and "VARCHAR" all find the same
            // entry. Keys must stay unique, because the collection initializer calls Add, which
            // throws on a duplicate key.
            this.storeTypeMappings = new Dictionary<string, RelationalTypeMapping>((IEqualityComparer<string>)StringComparer.InvariantCultureIgnoreCase)
            {
                {
                    "BOOL",
                    (RelationalTypeMapping) this.boolMapping
                },
                {
                    "BOOLEAN",
                    (RelationalTypeMapping) this.boolMapping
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
                    (RelationalTypeMapping) this.decimalMapping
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
                    (RelationalTypeMapping) this.dateTimeMapping
                },
                {
                    "DATE",
                    (RelationalTypeMapping) this.dateMapping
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
                    "CHAR",
                    charMapping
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
            // TINYINT is added after the initializer so that exactly one of the two byte mappings
            // owns the key. With the flag set, a TINYINT column reads as sbyte; otherwise it reads
            // as byte. The flag is read once, so changing it later does not affect an existing
            // source.
            if (OptionsExtensions.USESBYTE)
                this.storeTypeMappings.Add("TINYINT", this.sbyteMapping);
            else
                this.storeTypeMappings.Add("TINYINT", byteMapping);
        }

        /// <summary>
        /// Store name takes priority over CLR type. A request for "DATE" with no CLR type returns
        /// dateMapping, and a request for DateTime with no store name returns dateTimeMapping
        /// (TIMESTAMP).
        /// </summary>
        protected override RelationalTypeMapping FindMapping(in RelationalTypeMappingInfo mappingInfo)
        {
            RelationalTypeMapping relationalTypeMapping = (RelationalTypeMapping)null;
            Type clrType = mappingInfo.ClrType;
            string storeTypeName = mappingInfo.StoreTypeName;
            if (storeTypeName != null)
            {
                // An exact match returns the shared instance. A request for "INT" together with
                // UInt16 returns null, because intMapping's ClrType is Int32, not UInt16.
                if (this.storeTypeMappings.TryGetValue(storeTypeName, out relationalTypeMapping))
                {
                    if (!(clrType == (Type)null) && !(relationalTypeMapping.ClrType == clrType))
                        return (RelationalTypeMapping)null;
                    return relationalTypeMapping;
                }
                // Reached when the full name such as "VARCHAR(255)" is not a key. Its base name
                // "VARCHAR" is then tried.
                if (this.storeTypeMappings.TryGetValue(mappingInfo.StoreTypeNameBase, out relationalTypeMapping))
                {
                    if ((object)relationalTypeMapping != null)
                    {
                        RelationalTypeMapping relationalTypeMapping1 = relationalTypeMapping;
                        
                        RelationalTypeMappingInfo? nullable = new RelationalTypeMappingInfo?(mappingInfo);
                        // Cloning with the request's mappingInfo gives a new mapping built from
                        // the request. A "VARCHAR(255)" request keeps that name instead of the
                        // plain VARCHAR template, and the shared instance in the dictionary is not
                        // changed.
                        relationalTypeMapping = (RelationalTypeMapping)relationalTypeMapping1.Clone(ref nullable, (Type)null, (ValueConverter)null, (ValueComparer)null, (ValueComparer)null, (ValueComparer)null, (CoreTypeMapping)null, (Microsoft.EntityFrameworkCore.Storage.Json.JsonValueReaderWriter)null, new StoreTypePostfix?());
                    }
                    // The same CLR-type check as the exact-match path is applied to the cloned
                    // result.
                    if (!(clrType == (Type)null) && !(relationalTypeMapping.ClrType == clrType))
                        return (RelationalTypeMapping)null;
                    return relationalTypeMapping;
                }
                // An unknown store type becomes a string mapping that keeps the declared name,
                // unless a non-string CLR type was requested.
                if (!(clrType == (Type)null) && !(clrType == typeof(string)))
                    return (RelationalTypeMapping)null;
                // For example, "TIMESTAMP" with no CLR type ends here as a string mapping named
                // TIMESTAMP. DATETIME, DATE and TIME are the only date or time keys, even though
                // dateTimeMapping itself emits TIMESTAMP.
                return (RelationalTypeMapping)new StringTypeMapping(storeTypeName, DbType.String);
            }
            // Without a store name, a null CLR type or a type that is not one of the nineteen keys
            // returns null.
            if (clrType == (Type)null || !this.clrTypeMappings.TryGetValue(clrType, out relationalTypeMapping))
                return (RelationalTypeMapping)null;
            return relationalTypeMapping;
        }
    }
}
