/*
 * Provides shared helpers and the abstract contract for metadata lookups against one connection.
 * The constructor stores a provider, a connection and a state, and fetches K once from
 * provider.wo(), so each subclass starts with all four fields set. The static helpers turn fetched
 * column metadata into udi entries, test a column array for any lK() column and convert objects to
 * strings. The nested NU class builds quoted dotted identifiers and maps type names to small
 * integer codes. Subclasses implement the eight abstract lookups, which take catalog, schema and
 * name filters.
 */
using System;
namespace ruo200u
{
    // WYE.cs
    using System;

    abstract class WYE
    {

        public WYE(nE provider, WEl connection, WWR state)
        {
            this.v = provider;
            this.g = connection;
            this.E = state;
            // K is read from provider.wo() only here, and because it is readonly it cannot be
            // reassigned after construction.
            this.K = provider.wo();
        }
        /// <summary>
        /// Fetches the table's metadata through SH.m and returns one udi for each column whose lp()
        /// is true, in the order M() yields them. With renumber set, kept columns are numbered 0,
        /// 1, 2 in order, so skipped columns leave no gaps. Without renumber, each column keeps the
        /// position from column.S(). Example: columns A, B and C with only A and C kept give
        /// positions 0 and 1 when renumbering.
        /// </summary>
        internal static udi[] S(iC source, string catalog, string schema, string table, bool renumber)
        {
            da metadata = SH.m(source, catalog, schema, table);
            uCt[] columns = metadata.M();
            uYH<udi> result = new uYH<udi>();
            int ordinal = 0;
            for (int i = 0; i < columns.Length; i++)
            {
                uCt column = columns[i];
                if (column.lp())
                {
                    int position;
                    if (renumber)
                    {
                        position = ordinal;
                        ordinal++;
                    }
                    else
                    {
                        position = column.S();
                    }
                    result.Add(udi.d(position, column.F(), column.AX(), column.N(), column.Ao(), column));
                }
            }
            return result.F();
        }
        /// <summary>
        /// Returns true at the first column whose lK() is true and false for an empty array; a null
        /// array throws NullReferenceException.
        /// </summary>
        internal static bool p(uCt[] columns)
        {
            for (int i = 0; i < columns.Length; i++)
            {
                uCt column = columns[i];
                if (column.lK())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Null is passed through as null rather than converted, so callers can tell a missing
        /// value from a present one.
        /// </summary>
        internal static string S(object value)
        {
            if (value == null)
            {
                return null;
            }
            else
            {
                return value.ToString();
            }
        }
        internal static class NU
        {

            /// <summary>
            /// Joins whichever of the four parts are non-null, wrapping each in double quotes and
            /// doubling any quote inside it. A dot goes before a part only when builder.M() is
            /// already positive, so leading parts that are null leave no stray dots. Example:
            /// catalog null, schema dbo and table a"b give "dbo"."a""b".
            /// </summary>
            public static string S(string catalog, string schema, string table, string column)
            {
                FdK builder = new FdK();
                if (catalog != null)
                {
                    builder.lg("\"").lg(catalog.Replace("\"", "\"\"")).lg("\"");
                }
                if (schema != null)
                {
                    if (builder.M() > 0)
                    {
                        builder.lg(".");
                    }
                    builder.lg("\"").lg(schema.Replace("\"", "\"\"")).lg("\"");
                }
                if (table != null)
                {
                    if (builder.M() > 0)
                    {
                        builder.lg(".");
                    }
                    builder.lg("\"").lg(table.Replace("\"", "\"\"")).lg("\"");
                }
                if (column != null)
                {
                    if (builder.M() > 0)
                    {
                        builder.lg(".");
                    }
                    builder.lg("\"").lg(column.Replace("\"", "\"\"")).lg("\"");
                }
                return builder.ToString();
            }
            /// <summary>
            /// Tests the name against a fixed sequence and the first test that passes picks the
            /// code, so reordering the branches can change results. Several names share a code:
            /// numeric, decimal, money and smallmoney all give 7, the character types, xml and
            /// table give 16, and each identity form gives the same code as its base name, for
            /// example bigint identity gives 12.
            /// </summary>
            public static int S(string typeName)
            {
                if (Xz.vf("bigint", typeName) || Xz.vf("bigint identity", typeName))
                {
                    return 12;
                }
                else if (Xz.vf("numeric", typeName) || Xz.vf("numeric identity", typeName))
                {
                    return 7;
                }
                else if (Xz.vf("bit", typeName))
                {
                    return 3;
                }
                else if (Xz.vf("smallint", typeName) || Xz.vf("smallint identity", typeName))
                {
                    return 10;
                }
                else if (Xz.vf("decimal", typeName) || Xz.vf("decimal identity", typeName))
                {
                    return 7;
                }
                else if (Xz.vf("smallmoney", typeName))
                {
                    return 7;
                }
                else if (Xz.vf("money", typeName))
                {
                    return 7;
                }
                else if (Xz.vf("int", typeName) || Xz.vf("int identity", typeName))
                {
                    return 11;
                }
                else if (Xz.vf("tinyint", typeName) || Xz.vf("tinyint identity", typeName))
                {
                    return 2;
                }
                else if (Xz.vf("UniqueIdentifier", typeName))
                {
                    return 9;
                }
                else if (Xz.vf("float", typeName))
                {
                    return 15;
                }
                else if (Xz.vf("real", typeName))
                {
                    return 15;
                }
                else if (Xz.vf("date", typeName))
                {
                    return 5;
                }
                else if (Xz.vf("datetimeoffset", typeName))
                {
                    return 6;
                }
                else if (Xz.vf("datetime2", typeName))
                {
                    return 6;
                }
                else if (Xz.vf("smalldatetime", typeName))
                {
                    return 6;
                }
                else if (Xz.vf("datetime", typeName))
                {
                    return 6;
                }
                else if (Xz.vf("time", typeName))
                {
                    return 17;
                }
                else if (Xz.vf("char", typeName))
                {
                    return 16;
                }
                else if (Xz.vf("varchar", typeName))
                {
                    return 16;
                }
                else if (Xz.vf("text", typeName))
                {
                    return 16;
                }
                else if (Xz.vf("nchar", typeName))
                {
                    return 16;
                }
                else if (Xz.vf("nvarchar", typeName))
                {
                    return 16;
                }
                else if (Xz.vf("ntext", typeName))
                {
                    return 16;
                }
                else if (Xz.vf("binary", typeName))
                {
                    return 1;
                }
                else if (Xz.vf("varbinary", typeName))
                {
                    return 1;
                }
                else if (Xz.vf("image", typeName))
                {
                    return 1;
                }
                else if (Xz.vf("timestamp", typeName) || Xz.vf("rowversion", typeName))
                {
                    return 1;
                }
                else if (Xz.vf("xml", typeName))
                {
                    return 16;
                }
                else if (Xz.vf("table", typeName))
                {
                    return 16;
                }
                else if (Xz.vf("hierarchyid", typeName))
                {
                    return 1;
                }
                else if (Xz.vf("geography", typeName) || Xz.vf("geometry", typeName))
                {
                    return 1;
                }
                else if (Xz.vf("sql_variant", typeName))
                {
                    return 1;
                }
                else if (Xz.vf("table type", typeName))
                {
                    return 13;
                }
                else if (Xz.vf("cursor", typeName))
                {
                    // Cursor is the only listed name that is rejected: it throws through WRn.x
                    // instead of returning a code.
                    throw WRn.x(null, "The data type '{0}' is not supportted.", typeName);
                }
                else
                {
                    // -99 is returned for any name not listed, so callers have to treat it as an
                    // unknown type.
                    return -99;
                }
            }
        }
        protected internal readonly WEl g;
        protected internal readonly nE v;
        protected internal readonly WWR E;
        protected internal readonly vE K;
        /// <summary>
        /// d is readonly and is assigned only by this initialiser, so it is always -1.
        /// </summary>
        protected internal readonly int d = -1;
        /// <summary>
        /// hX adds an options value and ho adds a types array to the common catalog, schema and
        /// name filters; Xd takes only a catalog and or() takes nothing.
        /// </summary>
        internal abstract udE[] wU(string catalog, string schema, string name);
        internal abstract udu[] hX(string catalog, string schema, string name, int options);
        internal abstract uCt[] ws(string catalog, string schema, string name);
        internal abstract udt[] Ps(string catalog, string schema);
        internal abstract udg[] wk(string catalog, string schema, string name);
        internal abstract udO[] ho(string catalog, string schema, string name, string[] types);
        internal abstract udM[] Xd(string catalog);
        internal abstract uCj[] @or();
    }
}
