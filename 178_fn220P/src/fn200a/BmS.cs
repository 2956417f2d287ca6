/*
 * Builds static lookup tables when the type loads and offers mapping functions between numeric
 * type codes. The static constructor fills clrTypes, then the C-type and SQL-type descriptor
 * dictionaries through the Add helpers. e and J(Bmp) read those dictionaries and return null when
 * a key is missing. The remaining methods are switch-based and read no fields: N converts a data
 * type code to a SQL code, G runs N and then looks up the type name, and the rest derive default C
 * types, lengths, column sizes and marshalled C sizes from the codes alone.
 */
using System;
using System.Collections.Generic;

namespace fn200a
{
    /// <summary>Driver utilities.</summary>
    internal static class BmS
    {
        /// <summary>C type to descriptor map.</summary>
        static Dictionary<BmW, BmB<BmW>> cTypes;

        /// <summary>SQL type to descriptor map.</summary>
        static Dictionary<Bmp, BmB<Bmp>> sqlTypes;

        /// <summary>Mapping from .Net to SQL types.</summary>
        static object[,] clrTypes;

        /// <summary>Module constructor.</summary>
        static BmS()
        {
            // Each row pairs a CLR Type with an int code, and every code here equals the U of a
            // SQL descriptor registered below; for example, string and Type both give 12, the
            // varchar U, DateTime gives 93, the datetime U, and TimeSpan gives 92, the time U.
            object[,] map = new object[,]
            {
                { typeof(string), 12 },
                { typeof(byte[]), -3 },
                { typeof(byte), -6 },
                { typeof(Int16), 5 },
                { typeof(Int32), 4 },
                { typeof(Int64), -5 },
                { typeof(Single), 7 },
                { typeof(Double), 8 },
                { typeof(Decimal), 3 },
                { typeof(Boolean), -7 },
                { typeof(DateTime), 93 },
                { typeof(TimeSpan), 92 },
                { typeof(Type), 12 }
            };
            clrTypes = map;
            // A duplicate key in either registration makes Dictionary.Add throw inside this static
            // constructor. The type then fails to initialize, so every later use of BmS throws
            // TypeInitializationException, and if RegisterCTypes fails, RegisterSqlTypes never
            // runs.
            RegisterCTypes();
            RegisterSqlTypes();
        }

        /// <summary>Creates C type descriptor map.</summary>
        static void RegisterCTypes()
        {
            // Each call stores a descriptor built from the enum member, a verbose code and a
            // subcode. Date, time and timestamp use verbose 9 with subcodes 1 to 3, intervals use
            // verbose 10 with subcodes 1 to 13, and all other types use subcode 0.
            AddCType(BmW.Default,                99,  0);
            AddCType(BmW.Char,                   1,   0);
            AddCType(BmW.WChar,                  -8,  0);
            AddCType(BmW.SShort,                 -15, 0);
            AddCType(BmW.UShort,                 -17, 0);
            AddCType(BmW.SLong,                  -16, 0);
            AddCType(BmW.ULong,                  -18, 0);
            AddCType(BmW.Float,                  7,   0);
            AddCType(BmW.Double,                 8,   0);
            AddCType(BmW.Bit,                    -7,  0);
            AddCType(BmW.STinyInt,               -26, 0);
            AddCType(BmW.UTinyInt,               -28, 0);
            AddCType(BmW.SBigInt,                -25, 0);
            AddCType(BmW.UBigInt,                -27, 0);
            AddCType(BmW.Binary,                 -2,  0);
            AddCType(BmW.Numeric,                2,   0);
            AddCType(BmW.Guid,                   -11, 0);
            AddCType(BmW.TypeDate,               9,   1);
            AddCType(BmW.TypeTime,               9,   2);
            AddCType(BmW.TypeTimestamp,          9,   3);
            AddCType(BmW.IntervalYear,           10,  1);
            AddCType(BmW.IntervalMonth,          10,  2);
            AddCType(BmW.IntervalDay,            10,  3);
            AddCType(BmW.IntervalHour,           10,  4);
            AddCType(BmW.IntervalMinute,         10,  5);
            AddCType(BmW.IntervalSecond,         10,  6);
            AddCType(BmW.IntervalYearToMonth,    10,  7);
            AddCType(BmW.IntervalDayToHour,      10,  8);
            AddCType(BmW.IntervalDayToMinute,    10,  9);
            AddCType(BmW.IntervalDayToSecond,    10,  10);
            AddCType(BmW.IntervalHourToMinute,   10,  11);
            AddCType(BmW.IntervalHourToSecond,   10,  12);
            AddCType(BmW.IntervalMinuteToSecond, 10,  13);
            // Short, Long and TinyInt repeat the codes 5, 4 and -6, and Date, Time and Timestamp
            // below repeat the (9, 1..3) pairs of the Type* members; the dictionary needs distinct
            // enum keys, not distinct codes.
            AddCType(BmW.Short,                  5,   0);
            AddCType(BmW.Long,                   4,   0);
            AddCType(BmW.TinyInt,                -6,  0);
            AddCType(BmW.Date,                   9,   1);
            AddCType(BmW.Time,                   9,   2);
            AddCType(BmW.Timestamp,              9,   3);
        }

        /// <summary>Creates SQL type descriptor map.</summary>
        static void RegisterSqlTypes()
        {
            // Each DataTypeInfo starts from the constructor defaults (G 1, Y 0, h 2, n 0, D 0, the
            // other nullables null), and the initializer overwrites only the fields it names; the
            // integer types, for example, keep h at 2.
            AddSqlType(Bmp.Char, new DataTypeInfo
            {
                m = "char", U = 1, N = 2000, h = 3, v = "'", J = "'",
                p = "length", D = null, t = 1, r = "char"
            });
            AddSqlType(Bmp.VarChar, new DataTypeInfo
            {
                m = "varchar", U = 12, N = 2000, h = 3, v = "'", J = "'",
                p = "length", D = null, t = 12, r = "varchar"
            });
            // text sets no p, so its create parameters stay null, and it reports N as int.MaxValue
            // while ntext below uses 1073741823.
            AddSqlType(Bmp.LongVarChar, new DataTypeInfo
            {
                m = "text", U = -1, h = 1, v = "'", J = "'",
                N = int.MaxValue, D = null, t = -1, r = "text"
            });
            AddSqlType(Bmp.WChar, new DataTypeInfo
            {
                m = "nchar", U = -8, N = 4000, h = 3, v = "'", J = "'",
                p = "length", D = null, t = -8, r = "nchar"
            });
            AddSqlType(Bmp.WVarChar, new DataTypeInfo
            {
                m = "nvarchar", U = -9, N = 4000, h = 3, v = "'", J = "'",
                p = "length", D = null, t = -9, r = "nvarchar"
            });
            AddSqlType(Bmp.WLongVarChar, new DataTypeInfo
            {
                m = "ntext", U = -10, h = 1, v = "'", J = "'",
                N = 1073741823, D = null, t = -10, r = "ntext"
            });
            // Only TinyInt sets i to 1; the other integer types set it to 0, and all four set D,
            // fuc and x to 0.
            AddSqlType(Bmp.SmallInt, new DataTypeInfo
            {
                m = "smallint", U = 5, N = 5, i = 0, D = 0,
                t = 5, r = "smallint", x = 0, fuc = 0
            });
            AddSqlType(Bmp.TinyInt, new DataTypeInfo
            {
                m = "tinyint", U = -6, N = 3, i = 1, D = 0,
                t = -6, r = "tinyint", x = 0, fuc = 0
            });
            AddSqlType(Bmp.Integer, new DataTypeInfo
            {
                m = "int", U = 4, N = 10, i = 0, D = 0,
                t = 4, r = "int", x = 0, fuc = 0
            });
            AddSqlType(Bmp.BigInt, new DataTypeInfo
            {
                m = "bigint", U = -5, N = 19, i = 0, D = 0,
                t = -5, r = "bigint", x = 0, fuc = 0
            });
            // Real, Float and Double do not write D, so they keep the constructor's 0 rather than
            // null, unlike the character and binary entries that set D = null.
            AddSqlType(Bmp.Real, new DataTypeInfo
            {
                m = "real", U = 7, N = 24, i = 0, a = 10, t = 7, r = "real"
            });
            AddSqlType(Bmp.Float, new DataTypeInfo
            {
                m = "float", U = 6, N = 53, i = 0, a = 10, t = 6, r = "float"
            });
            // Decimal and Numeric are the only entries with p set to "precision,scale", and their
            // x of 38 matches their N of 38.
            AddSqlType(Bmp.Decimal, new DataTypeInfo
            {
                m = "decimal", U = 3, h = 2, p = "precision,scale", N = 38, i = 0,
                fuc = 0, x = 38, a = 10, t = 3, r = "decimal"
            });
            AddSqlType(Bmp.Double, new DataTypeInfo
            {
                m = "double", U = 8, N = 53, i = 0, a = 10, t = 8, r = "double"
            });
            AddSqlType(Bmp.Bit, new DataTypeInfo
            {
                m = "bit", U = -7, N = 1, D = null, t = -7, r = "bit", x = 0, fuc = 0
            });
            AddSqlType(Bmp.Binary, new DataTypeInfo
            {
                m = "binary", U = -2, N = 2000, h = 0, v = "0x",
                p = "length", D = null, t = -2, r = "binary"
            });
            AddSqlType(Bmp.VarBinary, new DataTypeInfo
            {
                m = "varbinary", U = -3, N = 2000, h = 0, v = "0x",
                p = "length", D = null, t = -3, r = "varbinary"
            });
            // Here m is "long varbinary" while the local name r is "varbinary", the same r as
            // VarBinary.
            AddSqlType(Bmp.LongVarBinary, new DataTypeInfo
            {
                m = "long varbinary", U = -4, N = int.MaxValue, h = 0, v = "0x",
                D = null, t = -4, r = "varbinary"
            });
            AddSqlType(Bmp.Numeric, new DataTypeInfo
            {
                m = "numeric", U = 2, h = 2, p = "precision,scale", N = 38, i = 0,
                fuc = 0, x = 38, a = 10, t = 2, r = "numeric"
            });
            AddSqlType(Bmp.Guid, new DataTypeInfo
            {
                m = "uniqueidentifier", U = -11, h = 2, v = "'", J = "'",
                N = 36, t = -11, D = null, r = "uniqueidentifier"
            });
            // TypeDate/Date, TypeTime/Time and TypeTimestamp/Timestamp share m and r but differ in
            // U (91 vs 9, 92 vs 10, 93 vs 11). All six use t 9 with H 1 to 3, the same pairs
            // RegisterCTypes gives the matching C types, and TypeTime reports N 16 against Time's
            // 8.
            AddSqlType(Bmp.TypeDate, new DataTypeInfo
            {
                m = "date", U = 91, h = 3, N = 10, v = "'", J = "'",
                t = 9, H = 1, r = "date"
            });
            AddSqlType(Bmp.TypeTime, new DataTypeInfo
            {
                m = "time", U = 92, h = 3, N = 16, v = "'", J = "'",
                t = 9, H = 2, r = "time"
            });
            // Only the two timestamp entries set fuc and x to 3 and fud to 12; TypeTimestamp also
            // writes D = null, while Timestamp keeps D at 0.
            AddSqlType(Bmp.TypeTimestamp, new DataTypeInfo
            {
                m = "datetime", U = 93, h = 3, N = 23, v = "'", J = "'",
                fuc = 3, x = 3, fud = 12, t = 9, H = 3, D = null, r = "datetime"
            });
            AddSqlType(Bmp.Date, new DataTypeInfo
            {
                m = "date", U = 9, h = 3, N = 10, v = "'", J = "'",
                t = 9, H = 1, r = "date"
            });
            AddSqlType(Bmp.Time, new DataTypeInfo
            {
                m = "time", U = 10, h = 3, N = 8, v = "'", J = "'",
                t = 9, H = 2, r = "time"
            });
            AddSqlType(Bmp.Timestamp, new DataTypeInfo
            {
                m = "datetime", U = 11, h = 3, N = 23, v = "'", J = "'",
                fuc = 3, x = 3, fud = 12, t = 9, H = 3, r = "datetime"
            });
            // Intervals get only verbose type and subcode, with no DataTypeInfo, so G leaves the type name
            // unchanged for them.
            AddSqlType(Bmp.IntervalMonth,          10, 2);
            AddSqlType(Bmp.IntervalYear,           10, 1);
            AddSqlType(Bmp.IntervalYearToMonth,    10, 7);
            AddSqlType(Bmp.IntervalDay,            10, 3);
            AddSqlType(Bmp.IntervalHour,           10, 4);
            AddSqlType(Bmp.IntervalMinute,         10, 5);
            AddSqlType(Bmp.IntervalSecond,         10, 6);
            AddSqlType(Bmp.IntervalDayToHour,      10, 8);
            AddSqlType(Bmp.IntervalDayToMinute,    10, 9);
            AddSqlType(Bmp.IntervalDayToSecond,    10, 10);
            AddSqlType(Bmp.IntervalHourToMinute,   10, 11);
            AddSqlType(Bmp.IntervalHourToSecond,   10, 12);
            AddSqlType(Bmp.IntervalMinuteToSecond, 10, 13);
        }

        /// <summary>Registers C type descriptor.</summary>
        /// <param name="cType">C data type.</param>
        /// <param name="verboseType">Verbose type.</param>
        /// <param name="subCode">Date/time or interval subcode.</param>
        static void AddCType(BmW cType, short verboseType, short subCode)
        {
            // cTypes has no initializer, so the first call creates the dictionary and later calls
            // reuse it.
            if (cTypes == null)
            {
                cTypes = new Dictionary<BmW, BmB<BmW>>();
            }
            // Dictionary.Add throws ArgumentException when the key is already present, so
            // registering one BmW member twice fails the static constructor.
            cTypes.Add(cType, new BmB<BmW>(cType, verboseType, subCode));
        }

        /// <summary>Registers SQL type descriptor.</summary>
        /// <param name="sqlType">SQL type.</param>
        /// <param name="verboseType">Verbose type.</param>
        /// <param name="subCode">Date/time or interval subcode.</param>
        static void AddSqlType(Bmp sqlType, short verboseType, short subCode)
        {
            // Both AddSqlType overloads use the same lazy creation, so whichever runs first
            // creates sqlTypes.
            if (sqlTypes == null)
            {
                sqlTypes = new Dictionary<Bmp, BmB<Bmp>>();
            }
            sqlTypes.Add(sqlType, new BmB<Bmp>(sqlType, verboseType, subCode));
        }

        /// <summary>Registers SQL type descriptor.</summary>
        /// <param name="sqlType">SQL type.</param>
        /// <param name="info">Type information descriptor.</param>
        static void AddSqlType(Bmp sqlType, DataTypeInfo info)
        {
            if (sqlTypes == null)
            {
                sqlTypes = new Dictionary<Bmp, BmB<Bmp>>();
            }
            sqlTypes.Add(sqlType, new BmB<Bmp>(sqlType, info));
        }

        /// <summary>Retrieves descriptor mapped to the C type.</summary>
        /// <param name="cType">C type.</param>
        /// <returns>Descriptor.</returns>
        public static BmB<BmW> e(BmW cType)
        {
            BmB<BmW> descriptor;
            // Both registration methods add entries, so the dictionary is non-null after the
            // static constructor; a member that was never registered returns null, not an
            // exception.
            if (cTypes.TryGetValue(cType, out descriptor))
            {
                return descriptor;
            }
            return null;
        }

        /// <summary>Retrieves descriptor mapped to the SQL type.</summary>
        /// <param name="sqlType">SQL type.</param>
        /// <returns>Descriptor.</returns>
        public static BmB<Bmp> J(Bmp sqlType)
        {
            BmB<Bmp> descriptor;
            // As in e, a Bmp value that was never registered, including any int cast to Bmp,
            // returns null.
            if (sqlTypes.TryGetValue(sqlType, out descriptor))
            {
                return descriptor;
            }
            return null;
        }

        /// <summary>Computes octet length for a given SQL type.</summary>
        /// <param name="sqlType">SQL type.</param>
        /// <param name="length">Length.</param>
        /// <returns>Octet length.</returns>
        public static uint f(int sqlType, uint length)
        {
            // These six codes are the U values of char, varchar, text, nchar, nvarchar and ntext,
            // and for all of them the caller's length is returned unchanged.
            if ((sqlType == 1) || (sqlType == 12) || (sqlType == -1) || (sqlType == -8) || (sqlType == -9) || (sqlType == -10))
            {
                return length;
            }
            if (sqlType == 5)
            {
                return 2;
            }
            if (sqlType == 4)
            {
                return 4;
            }
            if (sqlType == -5)
            {
                return 8;
            }
            else if (sqlType == 7)
            {
                return 4;
            }
            else if (sqlType == 8)
            {
                return 8;
            }
            else if (sqlType == 3)
            {
                // Decimal adds 2 to the given length, so 10 gives 12; arithmetic is unchecked by
                // default, so uint.MaxValue wraps to 1.
                return length + 2;
            }
            else if (sqlType == -7)
            {
                return 1;
            }
            else if (sqlType == 93)
            {
                // The 16 and 6 returned for codes 93 and 92 equal the marshalled sizes of
                // TimestampStruct and TimeStruct that v measures.
                return 16;
            }
            else if (sqlType == 92)
            {
                return 6;
            }
            // Any other code, including numeric (2), tinyint (-6), the binary codes and 91, falls
            // through to 0.
            return 0;
        }

        /// <summary>Retrieves the default C type for a SQL type.</summary>
        /// <param name="sqlType">SQL type.</param>
        /// <param name="odbcVersion">ODBC version.</param>
        /// <returns>Type code.</returns>
        public static int o(int sqlType, int odbcVersion)
        {
            // The character codes and the numeric codes 2 and 3 all map to 1, the verbose code
            // registered for BmW.Char, and the wide codes map to -8, the BmW.WChar code.
            switch (sqlType)
            {
                case 1:
                case 2:
                case 3:
                case 12:
                case -1:
                    return 1;
                case -8:
                case -9:
                case -10:
                    return -8;
                case -7:
                    return -7;
                case -6:
                    return -6;
                case 5:
                    return 5;
                case 4:
                    return 4;
                case -5:
                    // Only the bigint code depends on the version: o(-5, 2) gives 4, the int code,
                    // while o(-5, 3) gives -25, the code registered for BmW.SBigInt.
                    if (odbcVersion < 3) return 4;
                    else return -25;
                case 7:
                    return 7;
                // Float (6) and double (8) both map to 8, while real (7) stays 7.
                case 6:
                case 8:
                    return 8;
                // All three binary codes collapse to -2, the BmW.Binary code.
                case -2:
                case -3:
                case -4:
                    return -2;
                // The date, time, timestamp and interval codes 91 to 93, 101 to 113 and 9 to 11
                // are returned unchanged.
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
                default:
                    // An unknown code yields -30000 instead of throwing, unlike N.
                    return -30000;
            }
        }

        /// <summary>Computes a length value for a given SQL type.</summary>
        /// <param name="sqlType">SQL type.</param>
        /// <param name="length">Length.</param>
        /// <param name="variant">Variant selecting the value for date/time types.</param>
        /// <returns>Length value.</returns>
        public static int J(int sqlType, int length, int variant)
        {
            // sqlType alone picks the result, except in the date group where variant decides;
            // every character, binary and numeric code gives 16, the same as the default.
            switch (sqlType)
            {
                case -10:
                case -9:
                case -8:
                case -4:
                case -3:
                case -2:
                case -1:
                case 1:
                case 2:
                case 3:
                case 12:
                    return 16;
                case -7:
                    return 3;
                case -6:
                    return 2;
                case 4:
                case 5:
                    return 11;
                case -5:
                    return 12;
                case 6:
                case 7:
                case 8:
                    return 8;
                case 9:
                case 91:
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
                    // Variant 3 gives 6, variant 2 gives 17 and anything else gives 5, so J(91, 0,
                    // 2) returns 17; the interval codes 101 to 113 share this branch with the date
                    // codes 9 and 91.
                    switch (variant)
                    {
                        case 3:
                            return 6;
                        case 2:
                            return 17;
                        default:
                            return 5;
                    }
                // Time codes 10 and 92 always give 17 and timestamp codes 11 and 93 always give 6,
                // the same values that variants 2 and 3 yield above.
                case 10:
                case 92:
                    return 17;
                case 11:
                case 93:
                    return 6;
                default:
                    return 16;
            }
        }

        /// <summary>Retrieves a SQL type and its type name.</summary>
        /// <param name="type">Data type on input, SQL type on output.</param>
        /// <param name="typeName">Type name.</param>
        /// <param name="odbcVersion">ODBC version.</param>
        /// <param name="useUnicode">Indicates whether strings are mapped to unicode types.</param>
        /// <param name="mapInt64ToInt32">Indicates whether 64-bit integers are mapped to integer.</param>
        public static void G(ref int type, ref string typeName, int odbcVersion, bool useUnicode, bool mapInt64ToInt32)
        {
            // N runs first and may throw for an unknown data type; the assignment happens only
            // after it returns, so in that case type keeps its input value and typeName is
            // untouched.
            type = N(type, odbcVersion, useUnicode, mapInt64ToInt32);
            // The cast accepts any int, so a SQL code with no registered Bmp member gives a null
            // descriptor rather than an error.
            BmB<Bmp> descriptor = J((Bmp)type);
            // Interval descriptors carry no DataTypeInfo, so v() can be null even when the descriptor
            // exists.
            if (descriptor != null && descriptor.v() != null)
            {
                // On a miss the caller's typeName comes back as passed, so its initial value
                // serves as the fallback name.
                typeName = descriptor.v().m;
            }
        }

        /// <summary>Computes SQL type for a given data type.</summary>
        /// <param name="dataType">Data type.</param>
        /// <param name="odbcVersion">ODBC version.</param>
        /// <param name="useUnicode">Indicates whether strings are mapped to unicode types.</param>
        /// <param name="mapInt64ToInt32">Indicates whether 64-bit integers are mapped to integer.</param>
        /// <returns>SQL type.</returns>
        public static int N(int dataType, int odbcVersion, bool useUnicode, bool mapInt64ToInt32)
        {
            // The 0 is never returned, because every case assigns sqlType and the default throws.
            int sqlType = 0;
            switch (dataType)
            {
                // -99 and 13 always give 12 and ignore useUnicode, unlike data type 16 below.
                case -99:
                case 13:
                    sqlType = 12;
                    break;
                case 17:
                    sqlType = 92;
                    // Only an odbcVersion of exactly 2 selects the older codes, here and in cases
                    // 12, 6, 5 and 9, so version 1 behaves like version 3.
                    if (odbcVersion == 2)
                    {
                        sqlType = 10;
                    }
                    break;
                case 3:
                    sqlType = -7;
                    break;
                case 2:
                    sqlType = -6;
                    break;
                case 10:
                    sqlType = 5;
                    break;
                case 11:
                    sqlType = 4;
                    break;
                case 12:
                    sqlType = -5;
                    // mapInt64ToInt32 takes priority over the version, so N(12, 2, true, true)
                    // gives 4. With that flag false, version 2 gives 12, or -9 with useUnicode,
                    // and any other version gives -5.
                    if (mapInt64ToInt32)
                    {
                        sqlType = 4;
                    }
                    else if (odbcVersion == 2)
                    {
                        sqlType = 12;
                        if (useUnicode)
                        {
                            sqlType = -9;
                        }
                    }
                    break;
                case 15:
                    sqlType = 7;
                    break;
                case 8:
                    sqlType = 8;
                    break;
                case 7:
                    sqlType = 3;
                    break;
                case 6:
                    sqlType = 93;
                    if (odbcVersion == 2)
                    {
                        sqlType = 11;
                    }
                    break;
                case 16:
                    sqlType = 12;
                    // Data type 16 honours useUnicode under every version: it gives 12 normally
                    // and -9 when the flag is set.
                    if (useUnicode)
                    {
                        sqlType = -9;
                    }
                    break;
                case 1:
                    sqlType = -3;
                    break;
                case 5:
                    sqlType = 91;
                    if (odbcVersion == 2)
                    {
                        sqlType = 9;
                    }
                    break;
                case 9:
                    // Data type 9 gives -11, the uniqueidentifier U, except under version 2, where
                    // it becomes 12 or -9 exactly as case 12 does.
                    sqlType = -11;
                    if (odbcVersion == 2)
                    {
                        sqlType = 12;
                        if (useUnicode)
                        {
                            sqlType = -9;
                        }
                    }
                    break;
                default:
                    // An unknown data type throws SystemException, and G does not catch it.
                    throw new System.SystemException(Ct.y("Invalid data type"));
            }
            int result = sqlType;
            return result;
        }

        /// <summary>Retrieves the column size for a given SQL type.</summary>
        /// <param name="sqlType">SQL type.</param>
        /// <returns>Column size or -1.</returns>
        public static int f(Bmp sqlType)
        {
            // These are display-style precisions, different from DataTypeInfo.N: BigInt gives 20 here
            // against 19 there, and Float 15 against 53.
            switch (sqlType)
            {
                // Numeric and Decimal report 10 here, although their descriptors list N 38.
                case Bmp.Numeric:
                case Bmp.Decimal:
                    return 10;
                case Bmp.Bit:
                    return 1;
                case Bmp.TinyInt:
                    return 3;
                case Bmp.SmallInt:
                    return 5;
                case Bmp.Integer:
                    return 10;
                case Bmp.BigInt:
                    return 20;
                case Bmp.Real:
                    return 7;
                case Bmp.Float:
                    return 15;
                case Bmp.Double:
                    return 15;
                case Bmp.Date:
                case Bmp.TypeDate:
                    return 10;
                case Bmp.Time:
                case Bmp.TypeTime:
                    return 12;
                case Bmp.Timestamp:
                case Bmp.TypeTimestamp:
                    return 23;
                case Bmp.Guid:
                    return 36;
                // The character, binary and interval types are not listed and give -1.
                default:
                    return -1;
            }
        }

        /// <summary>Retrieves C type size.</summary>
        /// <param name="cType">C type.</param>
        /// <returns>Size, 0 for character and binary types, or -1.</returns>
        public static int v(BmW cType)
        {
            // Character, binary and default C types give 0, and the signed and unsigned variants
            // of one width give the same size. Interval members are not listed and reach the final
            // -1.
            switch (cType)
            {
                case BmW.WChar:
                case BmW.Binary:
                case BmW.Char:
                case BmW.Default:
                    return 0;
                case BmW.SShort:
                case BmW.Short:
                    return 2;
                case BmW.UShort:
                    return 2;
                case BmW.SLong:
                case BmW.Long:
                    return 4;
                case BmW.ULong:
                    return 4;
                case BmW.Float:
                    return 4;
                case BmW.Double:
                    return 8;
                case BmW.STinyInt:
                case BmW.TinyInt:
                    return 1;
                case BmW.Bit:
                    return 1;
                case BmW.UTinyInt:
                    return 1;
                case BmW.SBigInt:
                    return 8;
                case BmW.UBigInt:
                    return 8;
                case BmW.Numeric:
                    // Struct sizes come from the marshalled layout; NumericStruct is 3 bytes plus a 16-byte
                    // array, so 19 with byte packing.
                    return System.Runtime.InteropServices.Marshal.SizeOf(typeof(NumericStruct));
                case BmW.Date:
                case BmW.TypeDate:
                    // DateStruct is a short and two ushorts, so Marshal.SizeOf gives 6; TimeStruct
                    // is three ushorts and also gives 6.
                    return System.Runtime.InteropServices.Marshal.SizeOf(typeof(DateStruct));
                case BmW.Time:
                case BmW.TypeTime:
                    return System.Runtime.InteropServices.Marshal.SizeOf(typeof(TimeStruct));
                case BmW.Timestamp:
                case BmW.TypeTimestamp:
                    // TimestampStruct gives 16: its six 2-byte fields make 12, and the 4-byte
                    // fraction, already 4-aligned, adds 4.
                    return System.Runtime.InteropServices.Marshal.SizeOf(typeof(TimestampStruct));
                case BmW.Guid:
                    // GuidStruct gives 16, made up of 4 + 2 + 2 bytes plus the 8-byte inline
                    // array.
                    return System.Runtime.InteropServices.Marshal.SizeOf(typeof(GuidStruct));
            }
            return -1;
        }
    }
}
