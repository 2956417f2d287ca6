/*
 * Turns PostgreSQL catalog data into column descriptions. A static table maps each native type
 * name to a type code, a column size, a precision and a scale rule, and the static constructor
 * copies it into four lookups. BuildQuery assembles the catalog query that the constructor hands
 * to the Tpd base, and p reads each result row. For each row, C combines the lookups with the
 * column's typlen and atttypmod to compute length, precision, scale and type code, then asks the
 * connection to map them. TpH reuses C and OidLiteral for its single-table query.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;

namespace frp230P
{
    internal sealed class TpM : Tpd
    {
        static TpM()
        {
            unboundedTypes = new HashSet<string>();
            // Each row is name, type code, column size, precision, scale; trailing values may be
            // left out. Negative entries are codes read by d, F and N: size -1 means modifier
            // minus 4, -2 means the modifier's high half, and -3 means the modifier itself.
            // Precision -1 means the value is taken from the modifier. Scale -1, -2 and -3 select
            // the numeric, time and money rules.
            l = new object[]
            {
                new object[]
                {
                    "text",
                    16,
                    -1
                },
                new object[]
                {
                    "character varying",
                    16,
                    -1
                },
                new object[]
                {
                    "varchar",
                    16,
                    -1
                },
                new object[]
                {
                    "char",
                    23,
                    -1
                },
                new object[]
                {
                    "character",
                    23,
                    -1
                },
                new object[]
                {
                    "bpchar",
                    23,
                    -1
                },
                new object[]
                {
                    "nvarchar",
                    16,
                    -1
                },
                new object[]
                {
                    "json",
                    16,
                    -1
                },
                new object[]
                {
                    "jsonb",
                    16,
                    -1
                },
                new object[]
                {
                    "xml",
                    16,
                    -1
                },
                new object[]
                {
                    "tsquery",
                    16,
                    -1
                },
                new object[]
                {
                    "tsvector",
                    16,
                    -1
                },
                new object[]
                {
                    "vector",
                    16,
                    -1
                },
                new object[]
                {
                    "txid_snapshot",
                    16,
                    -1
                },
                new object[]
                {
                    "geometry",
                    16,
                    -1
                },
                new object[]
                {
                    "super",
                    16,
                    -1
                },
                new object[]
                {
                    "point",
                    16
                },
                new object[]
                {
                    "line",
                    16
                },
                new object[]
                {
                    "lseg",
                    16
                },
                new object[]
                {
                    "box",
                    16
                },
                new object[]
                {
                    "path",
                    16,
                    -1
                },
                new object[]
                {
                    "polygon",
                    16,
                    -1
                },
                new object[]
                {
                    "circle",
                    16
                },
                new object[]
                {
                    "macaddr",
                    16,
                    17
                },
                new object[]
                {
                    "refcursor",
                    16,
                    64
                },
                new object[]
                {
                    "name",
                    16,
                    64
                },
                new object[]
                {
                    "cidr",
                    16,
                    50
                },
                new object[]
                {
                    "inet",
                    16,
                    50
                },
                new object[]
                {
                    "bit",
                    16,
                    -3
                },
                new object[]
                {
                    "bit varying",
                    16,
                    -3
                },
                new object[]
                {
                    "varbit",
                    16,
                    -3
                },
                new object[]
                {
                    "uuid",
                    9
                },
                new object[]
                {
                    "smallint",
                    10,
                    2,
                    5
                },
                new object[]
                {
                    "int2",
                    10,
                    2,
                    5
                },
                new object[]
                {
                    "smallserial",
                    10,
                    2,
                    5
                },
                new object[]
                {
                    "serial2",
                    10,
                    2,
                    5
                },
                new object[]
                {
                    "integer",
                    11,
                    4,
                    10
                },
                new object[]
                {
                    "int",
                    11,
                    4,
                    10
                },
                new object[]
                {
                    "int4",
                    11,
                    4,
                    10
                },
                new object[]
                {
                    "serial",
                    11,
                    4,
                    10
                },
                new object[]
                {
                    "serial4",
                    11,
                    4,
                    10
                },
                new object[]
                {
                    "bigint",
                    12,
                    8,
                    19
                },
                new object[]
                {
                    "int8",
                    12,
                    8,
                    19
                },
                new object[]
                {
                    "bigserial",
                    12,
                    8,
                    19
                },
                new object[]
                {
                    "serial8",
                    12,
                    8,
                    19
                },
                new object[]
                {
                    "bytea",
                    1,
                    -1
                },
                new object[]
                {
                    "varbyte",
                    1,
                    -1
                },
                new object[]
                {
                    "boolean",
                    3,
                    1
                },
                new object[]
                {
                    "bool",
                    3,
                    1
                },
                new object[]
                {
                    "interval",
                    16
                },
                new object[]
                {
                    "time",
                    17,
                    0,
                    0,
                    -2
                },
                new object[]
                {
                    "timetz",
                    17,
                    0,
                    0,
                    -2
                },
                new object[]
                {
                    "timestamp",
                    6,
                    29,
                    0,
                    -2
                },
                new object[]
                {
                    "timestamptz",
                    6,
                    35,
                    0,
                    -2
                },
                new object[]
                {
                    "date",
                    5,
                    4
                },
                new object[]
                {
                    "real",
                    15,
                    4,
                    7
                },
                new object[]
                {
                    "float4",
                    15,
                    4,
                    7
                },
                new object[]
                {
                    "double",
                    8,
                    8,
                    15
                },
                new object[]
                {
                    "double precision",
                    8,
                    8,
                    15
                },
                new object[]
                {
                    "float8",
                    8,
                    8,
                    15
                },
                new object[]
                {
                    "numeric",
                    7,
                    -2,
                    -1,
                    -1
                },
                new object[]
                {
                    "decimal",
                    7,
                    -2,
                    -1,
                    -1
                },
                new object[]
                {
                    "money",
                    7,
                    8,
                    19,
                    -3
                }
            };
            sqlTypes = new Idc<string, int>();
            columnSizes = new Idc<string, int>();
            precisions = new Idc<string, int>();
            scales = new Idc<string, int>();
            object[] array = l;
            int j = 0;
            while (j < array.Length)
            {
                object obj = array[j];
                object[] row = (object[])obj;
                sqlTypes.Kq((string)row[0], (int)row[1]);
                // Missing trailing values become 0, so "uuid" (two values) gets size, precision
                // and scale 0, and "date" gets precision and scale 0.
                columnSizes.Kq((string)row[0], (row.Length > 2) ? ((int)row[2]) : 0);
                precisions.Kq((string)row[0], (row.Length > 3) ? ((int)row[3]) : 0);
                scales.Kq((string)row[0], (row.Length > 4) ? ((int)row[4]) : 0);
                j++;
            }
            // Only these four names count as unbounded in ResolveColumnSize; they are lower case
            // because that method lowercases the name before the lookup.
            unboundedTypes.Add("text");
            unboundedTypes.Add("bytea");
            unboundedTypes.Add("bpchar");
            unboundedTypes.Add("vector");
        }

        /// <summary>
        /// Keeps only the ASCII digits of the value so it can be pasted into SQL as a number:
        /// "16384" is unchanged, "12;x" becomes "12", and null stays null.
        /// </summary>
        internal static string OidLiteral(string value)
        {
            if (value == null)
            {
                return null;
            }

            StringBuilder digits = new StringBuilder();
            foreach (char c in value)
            {
                if (c >= '0' && c <= '9')
                {
                    digits.Append(c);
                }
            }

            return digits.ToString();
        }

        /// <summary>
        /// Builds a query with sixteen result columns that p reads by index. The indexes are: name
        /// 0, table 1, schema 2, attnum 3, nullable 4, type 5, typlen 6, atttypmod 7, database 9,
        /// description 10, relation id 11, primary-key flag 12, identity flag 14 and constraint
        /// name 15. A type oid selects the attributes of that composite type's relation instead of
        /// filtering by table name.
        /// </summary>
        private static string BuildQuery(string schema, string table, string typeOid)
        {
            TTK query = new TTK();
            // A column counts as nullable only when neither the attribute nor, for a domain type,
            // the domain is declared not null. The identity flag is '1' when a sequence depends on
            // the column default or the default expression begins with "identity"(.
            query.tA("( SELECT " + "a.attname,\n" + "c.relname,\n"
            + "n.nspname,\n" + "a.attnum,\n"
            + "case a.attnotnull OR (t.typtype = 'd' AND t.typnotnull) WHEN 'false' THEN 'YES' ELSE 'NO' END,\n"
            + "t.typname,\n" + "CASE WHEN t.typtype IN('e') THEN 63 ELSE t.typlen END,\n" + "a.atttypmod,\n" + "NULL,\n"
            + "current_database(),\n" + "dsc.description,\n" + "a.attrelid,\n"
            + "CASE con.contype WHEN 'p' THEN 'YES' ELSE 'NO' END,\n" + "con.confrelid,\n"
            + "CASE WHEN sqs.sqname IS NULL THEN CASE WHEN pg_get_expr(def.adbin, def.adrelid) like '\"identity\"(%' THEN '1' ELSE '0' END ELSE '1' END,\n"
            + "con.conname\n" + "FROM pg_catalog.pg_namespace n \n");
            string result;
            if (typeOid != null)
            {
                // The subquery finds the relation behind the composite type with this oid and
                // exposes its namespace as typnamespace, so the join to n keeps working; the oid
                // is reduced to its digits first.
                query.tA(" JOIN (SELECT r.oid, r.relname, pt.typnamespace FROM pg_catalog.pg_class r, pg_catalog.pg_type pt WHERE r.oid = pt.typrelid AND pt.typtype='c' AND pt.oid =").tA(OidLiteral(typeOid)).tA(" ) c");
                query.tA(" ON (c.typnamespace = n.oid) \n");
            }
            else
            {
                query.tA("  JOIN pg_catalog.pg_class c ON (c.relnamespace = n.oid ");
                // An empty table name adds no condition, so every relation in the matching schemas
                // is read.
                if (!NW.CL(table))
                {
                    Tpd.J(query.tA("AND "), "relname", table, "c.");
                }

                query.tA(")\n");
            }

            query.tA("JOIN pg_catalog.pg_attribute a ON (a.attrelid=c.oid)\n" + "JOIN pg_catalog.pg_type t ON (a.atttypid = t.oid)\n"
            + "LEFT JOIN pg_catalog.pg_attrdef def ON (a.attrelid=def.adrelid AND a.attnum = def.adnum)\n"
            + "LEFT JOIN pg_catalog.pg_description dsc ON (c.oid=dsc.objoid AND a.attnum = dsc.objsubid)\n");
            // The key list and attnum are padded with spaces as in TpH, so column 2 is not found
            // inside key "1 12". The sqs join finds sequences (relkind 'S') that depend on the
            // column default, which drives the identity flag.
            query.tA("LEFT JOIN pg_catalog.pg_constraint con ON (con.contype IN ('p') AND a.attrelid = con.conrelid \n" 
            + "AND strpos(rpad(lpad(array_to_String(con.conkey, ' '),length(array_to_String(con.conkey, ' '))+1),length(array_to_String(con.conkey, ' '))+2), rpad(lpad(a.attnum::text,length(a.attnum::text)+1),length(a.attnum::text)+2))>0)\n"
            + "LEFT JOIN \n"
            + "(SELECT sq.relname AS sqname, dps.objid as depobj  FROM pg_depend dps JOIN pg_catalog.pg_class sq on (dps.refobjid = sq.oid and sq.relkind = 'S')) AS sqs ON sqs.depobj = def.oid\n"
            + "WHERE a.attnum > 0 AND NOT a.attisdropped ");

            // With no schema filter, Tpd.r excludes other sessions' temp and TOAST schemas.
            if (!NW.CL(schema))
            {
                Tpd.J(query.tA("AND "), "nspname", schema,"n.");
            }
            else
            {
                Tpd.r(query.tA("AND "), "n.nspname");
            }
            // Rows of this branch are ordered by schema, table, then column number.
            query.tA(" AND attname LIKE '%' ORDER BY 3, 2, 4)");
            
            // When THH.N is set, two more branches add external-table columns and late-binding
            // view columns. Each fills the same sixteen positions, using literals where those
            // sources have no value, so the UNION ALL lines up with the indexes p reads.
            if (THH.N)
            {
                query.tA("\nUNION ALL ((\n");
                query.tA("SELECT columnname, tablename, schemaname, columnnum, ");
                // An external column with part_key 0 is reported as nullable; all others as not
                // nullable.
                query.tA("CASE part_key WHEN 0 THEN 'YES' ELSE 'NO' END, ");
                // Typlen -1 and modifier 0 leave C to take length, precision and scale from the
                // argument text inside the type name, such as "varchar(256)".
                query.tA("external_type, -1, 0, -1, ");
                query.tA("current_database(), NULL, NULL, 'NO', NULL, '0', ''\n");
                query.tA("FROM SVV_EXTERNAL_COLUMNS WHERE 1=1\n");
                if (!NW.CL(schema))
                {
                    // These branches filter on the source's own column names, so no table prefix
                    // is passed.
                    Tpd.J(query.tA(" AND "), "schemaname", schema, "");
                }
                if (!NW.CL(table))
                {
                    Tpd.J(query.tA(" AND "), "tablename", table, "");
                }
                query.tA(" ORDER BY 3, 2, 4)");
                
                query.tA("\nUNION ALL (\n");
                query.tA("SELECT col_name, view_name, view_schema, col_num, ");
                // 'NO' fills the nullable position for every late-binding view column.
                query.tA("'NO', ");
                query.tA("col_type, -1, 0, -1, ");
                query.tA("current_database(), NULL, NULL, 'NO', NULL, '0', ''\n");
                // The function returns untyped records, so the column definition list supplies
                // their names and types.
                query.tA("FROM pg_get_late_binding_view_cols() cols(view_schema name, view_name name, col_name name, col_type text, col_num int)\nWHERE 1=1\n");
                if (!NW.CL(schema))
                {
                    Tpd.J(query.tA(" AND "), "view_schema", schema, "");
                }
                
                if (!NW.CL(table))
                {
                    Tpd.J(query.tA(" AND "), "view_name", table, "");
                }
                
                query.tA(" ORDER BY 3, 2, 4))");
            }
            result = query.ToString();
            return result;
        }

        /// <summary>
        /// Returns the type code for a native type name. The fallback is 16 for null or empty
        /// names, for unknown names, and for uuid or time types when the connection renders them as
        /// strings. For example, "timestamp with time zone" is not in the table, so its first word
        /// "timestamp" gives 6.
        /// </summary>
        public static int B(string typeName, bool uuidAsString, bool timeAsString)
        {
            int sqlType;
            if (NW.CL(typeName))
            {
                sqlType = 16;
            }
            else
            {
                if (uuidAsString && NW.ub(typeName, "uuid"))
                {
                    sqlType = 16;
                }
                else
                {
                    if (timeAsString && (NW.ub(typeName, "time") || NW.ub(typeName, "timetz")))
                    {
                        sqlType = 16;
                    }
                    else
                    {
                        // The whole name is looked up first, then only the first word, so
                        // "character varying" resolves as itself before falling back to "character".
                        string lowerName = typeName.ToLower();
                        string[] parts = TaI.I(lowerName, " ");
                        if (sqlTypes.ContainsKey(lowerName))
                        {
                            sqlType = sqlTypes.l(lowerName);
                        }
                        else if (sqlTypes.ContainsKey(parts[0]))
                        {
                            sqlType = sqlTypes.l(parts[0]);
                        }
                        else
                        {
                            // Unknown names, including array names starting with "_", fall back to
                            // 16.
                            sqlType = 16;
                        }

                    }
                }
            }

            return sqlType;
        }

        /// <summary>
        /// Gives the display length when a uuid or time value is rendered as a string and passes
        /// length through otherwise. A uuid gives 36. With scale 3, time gives 8 + 1 + 3 = 12 and
        /// timetz 14 + 1 + 3 = 18; with scale 0 they give 8 and 14.
        /// </summary>
        public static int xx(bool uuidAsString, bool timeAsString, string typeName, int length, int scale)
        {
            int result;
            if (uuidAsString && NW.ub(typeName, "uuid"))
            {
                result = 36;
            }
            else if (timeAsString && NW.ub(typeName, "time"))
            {
                result = 8 + ((scale > 0) ? 1 : 0) + scale;
            }
            else if (timeAsString && NW.ub(typeName, "timetz"))
            {
                result = 14 + ((scale > 0) ? 1 : 0) + scale;
            }
            else
            {
                result = length;
            }

            return result;
        }

        /// <summary>
        /// Computes a column length: a positive typlen is returned as is, otherwise the type's size
        /// code reworks the modifier. With size -1, modifier 14 gives 10. With size -2, modifier
        /// 655366 gives (655366 - 4) &gt;&gt; 16 = 10.
        /// </summary>
        public static int d(string typeName, string elementType, int length, int typeMod)
        {
            int size, result;
            if (length > 0)
            {
                result = length;
            }
            else
            {
                // Types missing from the size table keep the raw modifier, so a modifier of -1
                // ends as -1 below.
                length = typeMod;
                if (columnSizes.ContainsKey(typeName))
                {
                    size = columnSizes.l(typeName);
                    if (size >= 0)
                    {
                        length = size;
                    }
                    else
                    {
                        if (size == -1)
                        {
                            length = typeMod - 4;
                        }
                        else
                        {
                            if (size == -2)
                            {
                                // Subtraction binds tighter than the shift, so this is (typeMod -
                                // 4) >> 16.
                                length = typeMod - 4 >> 16;
                            }
                            else
                            {
                                // For the -3 code a positive modifier is already the length, e.g.
                                // 8 gives 8, and it is returned before the array check below.
                                if (size == -3 && typeMod > 0)
                                {
                                    return typeMod;
                                }
                            }
                        }
                    }
                }

                // Any negative result, such as modifier -1 under size -1 becoming -5, and any
                // array type report -1.
                result = (length < 0) || elementType != null ? -1 : length;
            }
            return result;
        }

        /// <summary>
        /// Under the numeric scale rule, a low half of the modifier between 1025 and 2047 is read
        /// as a negative scale, and the precision grows by its size. For example, low half 2046
        /// gives scale -2, so precision 5 becomes 7. Other types and a modifier of -1 return the
        /// precision unchanged.
        /// </summary>
        private static int AdjustPrecision(string typeName, int precision, int typeMod)
        {
            int kind, scale;
            if (scales.ContainsKey(typeName))
            {
                kind = scales.l(typeName);
                if (kind == -1)
                {
                    if (typeMod == -1)
                    {
                        return precision;
                    }

                    scale = (typeMod - 4) & 0xFFFF;
                    if (scale > 1024 && scale < 2048)
                    {
                        scale -= 2048;
                        precision -= scale;
                    }
                }
            }

            return precision;
        }

        /// <summary>
        /// Precision is fixed per type, or taken from the modifier's high half under the numeric
        /// rule. Unknown types and entries without a precision give 0. For modifier 655366 the high
        /// half is 10; a modifier of -1 gives -1.
        /// </summary>
        public static int F(string typeName, string elementType, int typeMod)
        {
            int kind, precision;
            if (precisions.ContainsKey(typeName))
            {
                kind = precisions.l(typeName);
                if (kind < 0)
                {
                    // Shift binds tighter than &, so this is ((typeMod - 4) >> 16) & 0xFFFF.
                    precision = (typeMod == -1) ? (-1) : AdjustPrecision(typeName, (typeMod - 4) >> 16 & 0xFFFF, typeMod);
                }
                else
                {
                    precision = kind;
                }
            }
            else
            {
                precision = 0;
            }
            return precision;
        }

        /// <summary>
        /// Values above 1024 encode a negative scale, as AdjustPrecision reads them, and are
        /// reported as 0 here.
        /// </summary>
        private static int ClampScale(int scale)
        {
            int result;
            result = ((scale > 1024) ? 0 : scale);
            return result;
        }

        /// <summary>
        /// Scale follows the type's rule. Numeric takes the modifier's low half (2 for 655366, -1
        /// without a modifier). Time types take the low three bits (6 without a modifier). Money
        /// takes the low three bits of modifier minus 4 (2 without one). Every other type gives 0.
        /// </summary>
        public static int N(string typeName, string elementType, int typeMod)
        {
            int kind;
            if (scales.ContainsKey(typeName))
            {
                kind = scales.l(typeName);
                if (kind == -1)
                {
                    return typeMod == -1 ? (-1) : ClampScale(typeMod - 4 & 0xFFFF);
                }

                if (kind == -2)
                {
                    return typeMod == -1 ? (6) : typeMod & 7;
                }

                if (kind == -3 && typeName != null && typeName.Equals("money"))
                {
                    return (typeMod == -1) ? (2) : (typeMod - 4 & 7);
                }
            }

            return 0;
        }

        public TpM(string schema, string table, string typeOid, TSN connection) : base(BuildQuery(schema, table, typeOid), connection)
        {
        }

        /// <summary>
        /// Reads every query row, in row order, into a column description and returns them as an
        /// array.
        /// </summary>
        public xZo[] p()
        {
            HK(-1);
            xdq<xZo> columns = new xdq<xZo>();
            while (Hj())
            {
                string relationId = System.Convert.ToString(e(11));
                string column = (string)e(0);
                string catalog = (string)e(9);
                string schema = (string)e(2);
                string table = (string)e(1);

                string ordinal = System.Convert.ToString(e(3));
                string primaryKey = System.Convert.ToString(e(12));
                bool isKey = Tpd.k(primaryKey, false);
                // The constraint name is read only for key columns; other columns get an empty
                // name.
                string keyName = isKey ? (string)e(15) : "";
                string nullable = System.Convert.ToString(e(4));
                string description = System.Convert.ToString(e(10));
                string typeName = System.Convert.ToString(e(5));
                string typeLength = System.Convert.ToString(e(6));
                string typeMod = System.Convert.ToString(e(7));
                bool identity = Tpd.k(System.Convert.ToString(e(14)), false);

                int mod = Tpd.T(typeMod, -1);
                int length = Tpd.T(typeLength, -1);
                // The ordinal falls back to 0 before the minus one. A description that TTa.T
                // matches against the text "null" is replaced by a real null.
                xZo info = C(m(), catalog, schema, table, column, Tpd.T(ordinal, 0) - 1, ((description != null) && TTa.T(description, "null")) ? null : description, typeName, length, mod, relationId, isKey, keyName, Tpd.k(nullable, false), identity);
                columns.Add(info);
            }

            xZo[] result = columns.X();
            return result;
        }


        /// <summary>
        /// Splits a lowercased type name written with arguments into base name and arguments.
        /// "varchar(256)" gives ["varchar", "256"] and "numeric(18, 4)" gives ["numeric", "18",
        /// "4"]. A name without "(", or one starting with array&lt; or struct&lt;, comes back
        /// whole.
        /// </summary>
        private static string[] SplitTypeName(string typeName)
        {
            typeName = typeName.ToLower();
            if (typeName.StartsWith("array<") || typeName.StartsWith("struct<"))
            {
                string[] whole = new string[1];
                whole[0] = typeName;
                return whole;
            }

            int open = typeName.IndexOf("(");
            // A "(" at index 0 is not treated as the start of an argument list.
            if (open > 0)
            {
                string baseName = TTa.N(typeName, 0, open);
                string args = TTa.F(typeName, open);
                if (args.StartsWith("("))
                {
                    args = TTa.F(args, 1);
                }

                if (args.EndsWith(")"))
                {
                    args = TTa.N(args, 0, args.Length - 1);
                }

                // Only the first comma splits; anything after it stays in the third part.
                int comma = args.IndexOf(",");
                if (comma == -1)
                {
                    string[] withLength = new string[2];
                    withLength[0] = baseName;
                    withLength[1] = args.Trim();
                    return withLength;
                }

                string[] withScale = new string[3];
                withScale[0] = baseName;
                withScale[1] = TTa.N(args, 0, comma).Trim();
                withScale[2] = TTa.N(args, comma + 1, args.Length).Trim();
                return withScale;
            }

            string[] plain = new string[1];
            plain[0] = typeName;
            return plain;
        }

        /// <summary>
        /// Builds one column description. When THH.N is set, the type text is split first, and any
        /// length, precision or scale written in it overrides the values derived from typlen and
        /// the modifier. The resulting length, precision and scale go to the connection's mapper,
        /// whose size, precision and scale end up in the description.
        /// </summary>
        protected internal static xZv C(TSN connection, string catalog, string schema, string table, string column, int ordinal, string description, string typeName,
            int typeLength, int typeMod, string relationId, bool isKey, string keyName, bool nullable, bool identity)
        {
            bool searchable = true;
            bool readOnly = false;
            string lengthText = null;
            string precisionText = null;
            string scaleText = null;
            if (THH.N)
            {
                string[] parts = SplitTypeName(typeName);
                typeName = parts[0];
                // For decimal and numeric the first argument is the precision and the length is
                // fixed at 38; for other types the first argument is the length.
                bool isDecimal = NW.ub(typeName, "decimal") || NW.ub(typeName, "numeric");
                if (parts.Length > 1)
                {
                    if (isDecimal)
                    {
                        precisionText = parts[1];
                        lengthText = "38";
                    }
                    else
                    {
                        lengthText = parts[1];
                    }
                }

                if (parts.Length > 2)
                {
                    if (isDecimal)
                    {
                        scaleText = parts[2];
                    }
                }
            }

            // A leading underscore marks an array type, and the rest is the element type: "_int4"
            // gives "int4". This makes d report -1 and ResolveColumnSize judge by the element.
            string elementType = (typeName != null && typeName.StartsWith("_")) ? TTa.F(typeName, 1) : null;
            int length = (lengthText == null) ? d(typeName, elementType, typeLength, typeMod) : Tpd.T(lengthText, -1);
            int precision = (precisionText == null) ? F(typeName, elementType, typeMod) : Tpd.T(precisionText, -1);
            int scale = (scaleText == null) ? N(typeName, elementType, typeMod) : Tpd.T(scaleText, -1);
            // Length is adjusted only after scale is known, because string-rendered time lengths
            // depend on it.
            length = xx(connection.IY(), connection.Ik(), typeName, length, scale);
            int sqlType = B(typeName, connection.IY(), connection.Ik());
            xSo mapped = connection.a().w(sqlType, length, precision, scale);
            // Unbounded types can get int.MaxValue only when connection.Ie() is true; otherwise
            // the mapper's size is used as is.
            int columnSize = connection.Ie() ? ResolveColumnSize(typeName, elementType, length, mapped.S) : mapped.S;
            int mappedPrecision = mapped.t;
            int mappedScale = mapped.u;
            bool autoIncrement = identity;
            bool generated = identity;
            // Properties form a flat list of name/value pairs: the native type always, the key
            // name for keys that have one, and an unlimited-scale marker when scale is negative,
            // such as numeric without a modifier.
            xdq<string> properties = new xdq<string>();
            properties.Add(("native type"));
            properties.Add(typeName);
            if (isKey && !NW.CL(keyName))
            {
                properties.Add(("PrimaryKeyName"));
                properties.Add(keyName);
            }

            if (scale < 0)
            {
                properties.Add(("native scale"));
                properties.Add(("unlimited"));
            }

            xZv info = new xZv(ordinal, catalog, schema, table, table, column, column, sqlType, 0, columnSize, mappedPrecision, mappedScale, autoIncrement, searchable, readOnly, nullable, generated, isKey, identity, description, null, properties);
            xZv result = info;
            return result;
        }

        /// <summary>
        /// Arrays are judged by their element type. An "_text" column with length -1 checks "text"
        /// and gets int.MaxValue, while varchar, which is not in the unbounded set, keeps the
        /// mapper's size.
        /// </summary>
        private static int ResolveColumnSize(string typeName, string elementType, int length, int mappedSize)
        {
            if (elementType != null)
            {
                typeName = elementType;
            }

            int size;
            if (length < 0 && typeName != null && unboundedTypes.Contains(typeName.ToLower()))
            {
                size = int.MaxValue;
            }
            else
            {
                size = mappedSize;
            }

            return size;
        }


        private static HashSet<string> unboundedTypes;

        /// <summary>
        /// Raw type table from which the static constructor fills the four lookups below.
        /// </summary>
        public static object[] l;

        /// <summary>
        /// Type name to type code, read by B.
        /// </summary>
        private static Idc<string, int> sqlTypes;

        /// <summary>
        /// Type name to column size or size code, read by d.
        /// </summary>
        private static Idc<string, int> columnSizes;

        /// <summary>
        /// Type name to fixed precision or precision code, read by F.
        /// </summary>
        private static Idc<string, int> precisions;

        /// <summary>
        /// Type name to scale rule code, read by N and AdjustPrecision.
        /// </summary>
        private static Idc<string, int> scales;
    }
}
