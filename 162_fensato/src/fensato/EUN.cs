/*
 * Serves as the base for keyspace schema readers and holds what they share: the connection, the
 * catalog and keyspace names, an optional preset result reader and a type mapper. The factory a
 * picks one of three subclasses from a value in the connection's c() result, and the subclasses
 * fill in the abstract listing methods. V maps a type name, given either as a fully qualified
 * marshal class or as a CQL keyword, to an integer type code through ordered prefix tests. The
 * protected a sorts column definitions by their Y value, highest first. The string constants serve
 * as column kinds and property names.
 */
using evdefen.tds;
using System;

namespace fensato
{
    internal abstract class EUN
    {
        /// <summary>
        /// Connection that subclasses query; its c() result also selects the subclass in a.
        /// </summary>
        protected internal EUW dgr;
        protected internal string Y = null;
        // KeySpace
        protected internal string h = null;
        /// <summary>
        /// When set, EUX reads rows from this reader instead of issuing its own query.
        /// </summary>
        protected internal EUS dgs = null;

        /// <summary>
        /// Listing operations each subclass supplies; in EUX the string arguments of yv and yC take
        /// a table name.
        /// </summary>
        public abstract OWC[] xt();
        public abstract OWC[] xW();
        public abstract Vzb[] yv(string p0);
        public abstract UserType[] xN();
        public abstract ColumnDefinition[] yC(string p0);
        public abstract string[] xJ();

        /// <summary>
        /// Starts as a Ch built with null and is replaced through K. Subclasses ask it for the
        /// size, precision and scale of each data type.
        /// </summary>
        protected internal Cy dgt = new Ch(null);

        /// <summary>
        /// Stores the three values as given; a null catalog or keyspace is accepted here.
        /// </summary>
        protected internal EUN(EUW connection, string catalog, string keyspace)
        {
            this.dgr = connection;
            this.Y = catalog;
            this.h = keyspace;
        }
        /// <summary>
        /// Replaces the type mapper; only listing calls made after this use the new mapper.
        /// </summary>
        public void K(Cy typeMapper)
        {
            this.dgt = typeMapper;
        }
        /// <summary>
        /// Tests run in a fixed order and the first matching prefix wins, so each longer name must
        /// be tested before any shorter name it starts with. A null typeName throws
        /// NullReferenceException from StartsWith.
        /// </summary>
        public static int V(string typeName)
        {
            int code;
            // Both spellings are accepted because a type may arrive as a marshal class name or as
            // a CQL keyword. Matching by prefix lets parameterised names such as 'map<text, int>'
            // still reach their branch.
            if (typeName.StartsWith("org.apache.cassandra.db.marshal.AsciiType") || typeName.StartsWith("ascii"))
            {
                code = 1;
            }
            else
            {
                if (typeName.StartsWith("org.apache.cassandra.db.marshal.LongType") || typeName.StartsWith("bigint"))
                {
                    code = 2;
                }
                else
                {
                    // Counter and smallint are recognised only by their keyword, not by a marshal
                    // class name.
                    if (typeName.StartsWith("counter"))
                    {
                        code = 5;
                    }
                    else
                    {
                        if (typeName.StartsWith("smallint"))
                        {
                            code = 19;
                        }
                        else
                        {
                            if (typeName.StartsWith("org.apache.cassandra.db.marshal.BytesType") || typeName.StartsWith("blob"))
                            {
                                code = 3;
                            }
                            else
                            {
                                if (typeName.StartsWith("org.apache.cassandra.db.marshal.BooleanType") || typeName.StartsWith("boolean"))
                                {
                                    code = 4;
                                }
                                else
                                {
                                    if (typeName.StartsWith("org.apache.cassandra.db.marshal.DecimalType") || typeName.StartsWith("decimal"))
                                    {
                                        code = 6;
                                    }
                                    else
                                    {
                                        if (typeName.StartsWith("org.apache.cassandra.db.marshal.DoubleType") || typeName.StartsWith("double"))
                                        {
                                            code = 7;
                                        }
                                        else
                                        {
                                            if (typeName.StartsWith("org.apache.cassandra.db.marshal.FloatType") || typeName.StartsWith("float"))
                                            {
                                                code = 8;
                                            }
                                            else
                                            {
                                                if (typeName.StartsWith("org.apache.cassandra.db.marshal.InetAddressType") || typeName.StartsWith("inet"))
                                                {
                                                    code = 16;
                                                }
                                                else
                                                {
                                                    // Any name starting with 'int' lands here. 'tinyint'
                                                    // and 'smallint' start with other letters, so they
                                                    // never reach this branch and keep their own codes.
                                                    if (typeName.StartsWith("org.apache.cassandra.db.marshal.Int32Type") || typeName.StartsWith("int"))
                                                    {
                                                        code = 9;
                                                    }
                                                    else
                                                    {
                                                        // Text arrives as 'text' or UTF8Type and gets 13,
                                                        // the same code the fallback gives, so an unknown
                                                        // name cannot be told apart from text by its code
                                                        // alone.
                                                        if (typeName.StartsWith("org.apache.cassandra.db.marshal.UTF8Type") || typeName.StartsWith("text"))
                                                        {
                                                            code = 13;
                                                        }
                                                        else
                                                        {
                                                            // timestamp must be tested before time; otherwise
                                                            // 'timestamp' would match the prefix 'time' and get
                                                            // 18 instead of 11.
                                                            if (typeName.StartsWith("org.apache.cassandra.db.marshal.TimestampType") || typeName.StartsWith("timestamp"))
                                                            {
                                                                code = 11;
                                                            }
                                                            else
                                                            {
                                                                // date matches only by keyword, so a DateType class
                                                                // name goes on to the fallback and gets 13.
                                                                if (typeName.StartsWith("date"))
                                                                {
                                                                    code = 17;
                                                                }
                                                                else
                                                                {
                                                                    // timeuuid comes before time for the same reason:
                                                                    // 'timeuuid' starts with 'time' and would otherwise
                                                                    // map to 18.
                                                                    if (typeName.StartsWith("org.apache.cassandra.db.marshal.TimeUUIDType") || typeName.StartsWith("timeuuid"))
                                                                    {
                                                                        code = 15;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (typeName.StartsWith("time"))
                                                                        {
                                                                            code = 18;
                                                                        }
                                                                        else
                                                                        {
                                                                            if (typeName.StartsWith("org.apache.cassandra.db.marshal.UUIDType") || typeName.StartsWith("uuid"))
                                                                            {
                                                                                code = 12;
                                                                            }
                                                                            else
                                                                            {
                                                                                // varint gets 14; EUX later maps this code to data
                                                                                // type 16 when the connection's dge setting is on.
                                                                                if (typeName.StartsWith("org.apache.cassandra.db.marshal.IntegerType") || typeName.StartsWith("varint"))
                                                                                {
                                                                                    code = 14;
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Only map matches on its bare prefix; list and set
                                                                                    // need the opening '<' right after the keyword.
                                                                                    if (typeName.StartsWith("org.apache.cassandra.db.marshal.MapType") || typeName.StartsWith("map"))
                                                                                    {
                                                                                        code = 33;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (typeName.StartsWith("org.apache.cassandra.db.marshal.ListType") || typeName.StartsWith("list<"))
                                                                                        {
                                                                                            code = 32;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (typeName.StartsWith("org.apache.cassandra.db.marshal.SetType") || typeName.StartsWith("set<"))
                                                                                            {
                                                                                                code = 34;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // frozen<tuple must come before the general frozen<
                                                                                                // test: 'frozen<tuple<int, text>>' gives 49, while
                                                                                                // any other frozen type such as 'frozen<address>'
                                                                                                // gives 48.
                                                                                                if (typeName.StartsWith("org.apache.cassandra.db.marshal.TupleType") || typeName.StartsWith("frozen<tuple"))
                                                                                                {
                                                                                                    code = 49;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    if (typeName.StartsWith("org.apache.cassandra.db.marshal.UserType") || typeName.StartsWith("frozen<"))
                                                                                                    {
                                                                                                        code = 48;
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        // tinyint is tested late, but no earlier prefix
                                                                                                        // matches it, so its place in the chain does not
                                                                                                        // change the result.
                                                                                                        if (typeName.StartsWith("tinyint"))
                                                                                                        {
                                                                                                            code = 20;
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            // duration yields 0 instead of falling through to
                                                                                                            // the text code.
                                                                                                            if (typeName.StartsWith("duration"))
                                                                                                            {
                                                                                                                code = 0;
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                // Anything unrecognised, including a DateType class
                                                                                                                // name or an empty string, is treated like text and
                                                                                                                // gets 13.
                                                                                                                code = 13;
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return code;
        }
        /// <summary>
        /// The subclass depends only on the u value of connection.c(): 2 yields EUz, 1 yields EUA
        /// and any other value yields EUX. All three receive the same arguments.
        /// </summary>
        public static EUN a(EUW connection, string catalog, string keyspace)
        {
            EUN schema;
            if (connection.c().u == (EUh)2)
            {
                schema = new EUz(connection, catalog, keyspace);
            }
            else
            {
                if (connection.c().u == (EUh)1)
                {
                    schema = new EUA(connection, catalog, keyspace);
                }
                else
                {
                    schema = new EUX(connection, catalog, keyspace);
                }
            }

            return schema;
        }

        /// <summary>
        /// Bubble sort in place by descending Y. Each pass walks from the end toward index pass and
        /// swaps a pair when the later item has the larger Y; the sort stops early once a pass
        /// makes no swap. For Y values 1, 3, 2 the first pass gives 3, 1, 2 and the second gives 3,
        /// 2, 1. Equal Y values are never swapped, so they keep their relative order, and an empty
        /// or one-item array is left as it is.
        /// </summary>
        protected internal void a(ColumnDefinition[] items)
        {
            for (int pass = 0; pass < items.Length - 1; pass++)
            {
                int start = pass;
                bool swapped = false;
                for (int k = items.Length - 1; start < k; k--)
                {
                    if (items[k].Y > items[k - 1].Y)
                    {
                        ColumnDefinition temp = items[k];
                        items[k] = items[k - 1];
                        items[k - 1] = temp;
                        swapped = true;
                    }
                }

                if (!swapped)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// EUX stores this string as both property name and value on each column it recognises as a
        /// clustering column.
        /// </summary>
        public static readonly string i = "CLUSTERING COLUMN";

        public static readonly string S = "DURATION COLUMN";

        /// <summary>
        /// Kind value that EUX compares against a column's kind field to flag a partition key
        /// column.
        /// </summary>
        public static readonly string U = "partition_key";

        /// <summary>
        /// Kind value for a clustering column; EUX treats such a column as both clustering and key.
        /// </summary>
        public static readonly string B = "clustering";

        public static readonly string o = "duration";

        public static readonly string D = "CQL_COLUMN_NAME";

        // 原始类型
        public static readonly string e = "NativeDataType";
    }
}
