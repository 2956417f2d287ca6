/*
 * Lists table columns from the PostgreSQL catalog and turns each result row into a column
 * description. The constructor builds one query from a schema, a table and an optional
 * composite-type oid, and hands it to Bon. k reads the rows by position and passes each one to D.
 * D derives size, precision and scale from typname, typlen and atttypmod through the K table,
 * which the static constructor unpacks into four name-keyed maps read by the M and R overloads.
 * When BhC.A is set, the query also unions external-table and late-binding-view columns, and D
 * splits their type text itself.
 */
using System;

namespace fpp220m {
    internal sealed class Bor : Bon {
        /// <summary>
        /// Each row holds a type name, its type code, then an optional length, precision and scale.
        /// Negative values are markers, not sizes: M and R turn -1, -2 and -3 into values computed
        /// from the column's type modifier, so rows that share a marker also share its decoding
        /// rule.
        /// </summary>
        public static object[] K = {
            new object[] {
                "text",
                16,
                -1
            },
            new object[] {
                "character varying",
                16,
                -1
            },
            new object[] {
                "varchar",
                16,
                -1
            },
            new object[] {
                "char",
                16,
                -1
            },
            new object[] {
                "character",
                16,
                -1
            },
            new object[] {
                "bpchar",
                16,
                -1
            },
            new object[] {
                "nvarchar",
                16,
                -1
            },
			new object[] {
                "json",
                16,
                -1
            },
			new object[] {
                "jsonb",
                16,
                -1
            },
			new object[] {
                "xml",
                16,
                -1
            },
			new object[] {
                "tsquery",
                16,
                -1
            },
			new object[] {
                "tsvector",
                16,
                -1
            },
			new object[] {
                "txid_snapshot",
                16,
                -1
            },
			new object[] {
                "geometry",
                16,
                -1
            },
            new object[] {
                "super",
                16,
                -1
            },
            new object[] {
                "point",
                16
            },
            new object[] {
                "line",
                16
            },
            new object[] {
                "lseg",
                16
            },
            new object[] {
                "box",
                16
            },
            new object[] {
                "path",
                16,
                -1
            },
            new object[] {
                "polygon",
                16,
                -1
            },
            new object[] {
                "circle",
                16
            },
            new object[] {
                "macaddr",
                16,
                17
            },
            new object[] {
                "refcursor",
                16,
                64
            },
            new object[] {
                "name",
                16,
                64
            },
            new object[] {
                "cidr",
                16,
                50
            },
            new object[] {
                "inet",
                16,
                50
            },
            new object[] {
                "bit",
                16,
                -3
            },
            new object[] {
                "bit varying",
                16,
                -3
            },
            new object[] {
                "varbit",
                16,
                -3
            },
            new object[] {
                "uuid",
                9
            },
            new object[] {
                "smallint",
                10,
                2,
                5
            },
            new object[] {
                "int2",
                10,
                2,
                5
            },
            new object[] {
                "smallserial",
                10,
                2,
                5
            },
            new object[] {
                "serial2",
                10,
                2,
                5
            },
            new object[] {
                "integer",
                11,
                4,
                10
            },
            new object[] {
                "int",
                11,
                4,
                10
            },
            new object[] {
                "int4",
                11,
                4,
                10
            },
            new object[] {
                "serial",
                11,
                4,
                10
            },
            new object[] {
                "serial4",
                11,
                4,
                10
            },
            new object[] {
                "bigint",
                12,
                8,
                19
            },
            new object[] {
                "int8",
                12,
                8,
                19
            },
            new object[] {
                "bigserial",
                12,
                8,
                19
            },
            new object[] {
                "serial8",
                12,
                8,
                19
            },
            new object[] {
                "bytea",
                1,
                -1
            },
            new object[] {
                "varbyte",
                1,
                -1
            },
            new object[] {
                "boolean",
                3,
                1
            },
            new object[] {
                "bool",
                3,
                1
            },
            new object[] {
                "interval",
                16
            },
            new object[] {
                "time",
                17,
                0,
                0,
                -2
            },
            new object[] {
                "timetz",
                17,
                0,
                0,
                -2
            },
            new object[] {
                "timestamp",
                6,
                29,
                0,
                -2
            },
            new object[] {
                "timestamptz",
                6,
                35,
                0,
                -2
            },
            new object[] {
                "date",
                5,
                4
            },
            new object[] {
                "real",
                15,
                4,
                7
            },
            new object[] {
                "float4",
                15,
                4,
                7
            },
            new object[] {
                "double",
                8,
                8,
                15
            },
            new object[] {
                "double precision",
                8,
                8,
                15
            },
            new object[] {
                "float8",
                8,
                8,
                15
            },
            new object[] {
                "numeric",
                7,
                -2,
                -1,
                -1
            },
            new object[] {
                "decimal",
                7,
                -2,
                -1,
                -1
            },
            new object[] {
                "money",
                7,
                8,
                19,
                -3
            }
        };
        /// <summary>
        /// These maps are keyed by type name and built from K. typeMap gives the type code used by
        /// j, and the other three feed the size, precision and scale overloads.
        /// </summary>
        private static XKu<string, int> typeMap;
        private static XKu<string, int> lengthMap;
        private static XKu<string, int> precisionMap;
        private static XKu<string, int> scaleMap;

        static Bor() {
            typeMap = new XKu<string, int>();
            lengthMap = new XKu<string, int>();
            precisionMap = new XKu<string, int>();
            scaleMap = new XKu<string, int>();

            object[] entries = K;

            for (int index = 0; index < entries.Length; index++) {
                object entry = entries[index];

                object[] row = (object[])entry;

                typeMap.qS((string)row[0], (int)row[1]);

                // Short rows, such as point with two entries, fall back to 0, so every name in K
                // gets an entry in all four maps.
                if (row.Length > 2) {
                    lengthMap.qS((string)row[0], (int)row[2]);
                } else { //  0 as default values
                    lengthMap.qS((string)row[0], 0);
                }

                if (row.Length > 3) {
                    precisionMap.qS((string)row[0], (int)row[3]);
                } else { // 0 as default values
                    precisionMap.qS((string)row[0], 0);
                }

                if (row.Length > 4) {
                    scaleMap.qS((string)row[0], (int)row[4]);
                }
                else { // 0 as default values
                    scaleMap.qS((string)row[0], 0);
                }
            }
        }

        /// <summary>
        /// Returns SQL with sixteen output columns that k reads by position: name, table, schema,
        /// attnum, nullable, typname, typlen, atttypmod, a NULL slot, database, description,
        /// relation oid, primary-key flag, referenced oid, auto-increment flag and constraint name.
        /// Every UNION ALL branch must keep this order and count.
        /// </summary>
        private static string BuildColumnsQuery(string schemaName, string tableName, string typeOid) {
            Xrd xrd = new Xrd();

            // Enum types report a length of 63 instead of typlen. The auto-increment flag is '1'
            // when the default depends on a sequence through the pg_depend join below, or when the
            // default expression starts with "identity"(.
            xrd.Nx("( SELECT a.attname,\nc.relname,\nn.nspname,\na.attnum,\ncase a.attnotnull OR (t.typtype = 'd' AND t.typnotnull) WHEN 'false' THEN 'YES' ELSE 'NO' END,\nt.typname,\nCASE WHEN t.typtype IN"+"('e') THEN " + "63" + " ELSE t.typlen END,\na.atttypmod,\nNULL,\ncurrent_database(),\ndsc.description,\na.attrelid,\nCASE con.contype WHEN 'p' THEN 'YES' ELSE 'NO' END,\ncon.confrelid,"+
				"\nCASE WHEN sqs.sqname IS NULL THEN CASE WHEN pg_get_expr(def.adbin, def.adrelid) like '\"identity\"(%' THEN '1' ELSE '0' END ELSE '1' END,\ncon.conname\nFROM pg_catalog.pg_namespace n \n");
            // With a type oid, the columns come from the composite type's backing relation and
            // tableName is ignored; without one, a non-empty tableName filters pg_class by
            // relname.
            if (typeOid != null) {
                xrd.Nx(" JOIN (SELECT r.oid, r.relname, pt.typnamespace FROM pg_catalog.pg_class r, pg_catalog.pg_type pt WHERE r.oid = pt.typrelid AND pt.typtype='c' AND pt.oid =");
                xrd.Nx(typeOid);
                xrd.Nx(" ) c");
                xrd.Nx(" ON (c.typnamespace = n.oid) \n");
            } else {
                xrd.Nx("  JOIN pg_catalog.pg_class c ON (c.relnamespace = n.oid ");
                if (!ve.gF(tableName)) {
                    Q(xrd.Nx("AND "), "relname", tableName, "c.");
                }
                xrd.Nx(")\n");
            }
            xrd.Nx("JOIN pg_catalog.pg_attribute a ON (a.attrelid=c.oid)\nJOIN pg_catalog.pg_type t ON (a.atttypid = t.oid)\nLEFT JOIN pg_catalog.pg_attrdef def ON (a.attrelid=def.adrelid AND a.attnum = def.adnum)\nLEFT JOIN pg_catalog.pg_description dsc ON (c.oid=dsc.objoid AND a.attnum = dsc.objsubid)\nLEFT JOIN pg_catalog.pg_class dc ON (dc.oid=dsc.classoid AND dc.relname='pg_class')\nLEFT JOIN pg_catalog.pg_namespace dn ON (dc.relnamespace=dn.oid AND dn.nspname='pg_catalog')\n");
			// Matches attnum against the primary key's conkey as text, padding both with spaces.
			// For example, conkey {1,12} becomes " 1 12 " and attnum 2 becomes " 2 ", so strpos
			// finds no false match inside 12.
			xrd.Nx("LEFT JOIN pg_catalog.pg_constraint con ON (con.contype IN ('p') AND a.attrelid = con.conrelid \n           AND strpos(rpad(lpad(array_to_String(con.conkey, ' '),length(array_to_String(con.conkey, ' '))+1),length(array_to_String(con.conkey, ' '))+2), rpad(lpad(a.attnum::text,length(a.attnum::text)+1),length(a.attnum::text)+2))>0)\n");
			xrd.Nx("LEFT JOIN pg_depend dps on def.oid = dps.objid and dps.deptype = 'n'\n");
			xrd.Nx("LEFT JOIN (SELECT oid, relname AS sqname FROM pg_catalog.pg_class WHERE relkind = 'S') AS sqs on dps.refobjid = sqs.oid\n"+
				"WHERE a.attnum > 0 AND NOT a.attisdropped ");
            // A named schema is matched exactly; without one, B limits results to ordinary schemas
            // and the session's own temp schemas.
            if (!ve.gF(schemaName))
            {
                Q(xrd.Nx("AND "), "nspname", schemaName, "n.");
            } else
            {
                B(xrd.Nx("AND "), "n.nspname");
            }
            xrd.Nx(" AND attname LIKE '%' ORDER BY 3, 2, 4)");
            // Appends external-table and late-binding-view columns with fixed placeholders of
            // typlen -1 and atttypmod 0, and D parses their type text later. An external column
            // with part_key 0 reports nullable YES. The parentheses opened here close on the last
            // ORDER BY.
            if (BhC.A) {
                xrd.Nx("\nUNION ALL ((\n");
                xrd.Nx("SELECT columnname, tablename, schemaname, columnnum, ");
                xrd.Nx("CASE part_key WHEN 0 THEN 'YES' ELSE 'NO' END, ");
                xrd.Nx("external_type, -1, 0, -1, ");
                xrd.Nx("current_database(), NULL, NULL, 'NO', NULL, '0', ''\n");
                xrd.Nx("FROM SVV_EXTERNAL_COLUMNS WHERE 1=1\n");
				if (!ve.gF(schemaName))
				{
					Q(xrd.Nx(" AND "), "schemaname", schemaName, "");
				}
				if (!ve.gF(tableName))
				{
					Q(xrd.Nx(" AND "), "tablename", tableName, "");
				}
                xrd.Nx(" ORDER BY 3, 2, 4)");
                xrd.Nx("\nUNION ALL (\n");
                xrd.Nx("SELECT col_name, view_name, view_schema, col_num, ");
                xrd.Nx("'NO', ");
                xrd.Nx("col_type, -1, 0, -1, ");
                xrd.Nx("current_database(), NULL, NULL, 'NO', NULL, '0', ''\n");
                xrd.Nx("FROM pg_get_late_binding_view_cols() cols(view_schema name, view_name name, col_name name, col_type text, col_num int)\n" +
                    "WHERE 1=1\n");
				if (!ve.gF(schemaName))
				{
					Q(xrd.Nx(" AND "), "view_schema", schemaName, "");
				}
				if (!ve.gF(tableName))
				{
					Q(xrd.Nx(" AND "), "view_name", tableName, "");
				}
                xrd.Nx(" ORDER BY 3, 2, 4))");
            }
            string result = xrd.ToString();
            return result;
        }

        /// <summary>
        /// Looks up only the first space-separated word of the lowercased name, so "double
        /// precision" resolves through "double" and "timestamp with time zone" through "timestamp".
        /// Unknown or empty names get code 16, the code K gives to text-like types.
        /// </summary>
        public static int j(string b, int g) {
            int result;
            if (!ve.gF(b)) {
                string[] words = XzF.I(b.ToLower(), " ");
                if (typeMap.ContainsKey(words[0])) {
                    result = typeMap.G(words[0]);
                } else {
                    result = 16;
                }
            } else {
                result = 16;
            }
            return result;
        }

        /// <summary>
        /// Fixed-length types (l &gt; 0, from typlen) keep l. Otherwise the modifier o is decoded
        /// by the K marker: -1 gives o - 4, so varchar(20) with modifier 24 yields 20. -2 gives (o
        /// - 4) &gt;&gt; 16, so numeric(10,2) with modifier 655366 yields 10. -3 returns o itself
        /// when it is positive, as for bit(n). Names not in K keep o.
        /// </summary>
        public static int M(string b, string g, int l, int o) {
            if (l <= 0) {
                l = o;
                if (lengthMap.ContainsKey(b)) {
                    int num = lengthMap.G(b);
                    if (num >= 0) {
                        l = num;
                    } else if (num == -1) {
                        l = o - 4;
                    }
                    else if (num == -2) {
                        l = o - 4 >> 16;
                    } else if (num == -3 && o > 0) {
                        return o;
                    }
                }
                // A negative result reports -1, such as text with modifier -1, which decodes to
                // -5. Any array, where g is the element type, also reports -1.
                return (l < 0 || g != null) ? -1 : l;
            }
            return l;
        }

        /// <summary>
        /// Non-negative K precisions are returned as they are. The negative marker used by numeric
        /// and decimal takes bits 16 to 31 of g - 4, so 655366 gives 10, and a modifier of -1 stays
        /// -1. Names outside K give 0.
        /// </summary>
        public static int M(string b, string c, int g) {
            if (precisionMap.ContainsKey(b)) {
                int result = precisionMap.G(b);
                if (result < 0) {
                    result = ((g == -1) ? (-1) : (g - 4 >> 16 & 65535));
                }
                return result;
            }
            return 0;
        }

        /// <summary>
        /// The -1 marker takes the low 16 bits of g - 4, so 655366 gives scale 2. The -2 marker of
        /// time and timestamp types takes the low three bits of g, or 6 when the modifier is -1.
        /// The -3 marker applies only to money and gives (g - 4) &amp; 7, or 2 when the modifier is
        /// -1. Everything else gives 0.
        /// </summary>
        public static int R(string b, string c, int g) {
            if (scaleMap.ContainsKey(b)) {
                int num = scaleMap.G(b);
                if (num == -1) {
                    return (g == -1) ? -1 : (g - 4 & 65535);
                }

                if (num == -2) {
                    return (g == -1) ? 6 : (g & 7);
                }

                if (num == -3 && b != null && b.Equals("money")) {
                    return (g == -1) ? 2 : (g - 4 & 7);
                }
            }
            return 0;
        }

        /// <summary>
        /// Builds the query from schema b, table g and optional type oid l before handing it to
        /// Bon.
        /// </summary>
        public Bor(string b, string g, string l, Bdn o) : base(BuildColumnsQuery(b, g, l), o) {
        }

        /// <summary>
        /// xe(-1) is called before the xh() loop, and each pass reads one row by the column
        /// positions fixed in BuildColumnsQuery, so any change there must be mirrored here.
        /// </summary>
        public JyP[] k() {
            xe(-1);
            JhP<JyP> columns = new JhP<JyP>();
            while (!xh()) {
                string tableOid = Convert.ToString(I(11));
                string columnName = (string)I(0);
                string catalogName = (string)I(9);
                string schemaName = (string)I(2);
                string tableName = (string)I(1);
                string ordinalText = Convert.ToString(I(3));
                string primaryKeyText = Convert.ToString(I(12));
                bool isPrimaryKey = Bon.j(primaryKeyText, false);
                string keyName = isPrimaryKey ? ((string)I(15)) : "";
                string nullableText = Convert.ToString(I(4));
                string description = Convert.ToString(I(10));
                string typeName = Convert.ToString(I(5));
                string typeLengthText = Convert.ToString(I(6));
                string typeModifierText = Convert.ToString(I(7));
                bool isAutoIncrement = Bon.j(Convert.ToString(I(14)), false);
                // If the text is "null", the modifier and the length fall back to -1, which the
                // size decoders treat as unset.
                int typeModifier = Bon.M(typeModifierText, -1);
                int typeLength = Bon.M(typeLengthText, -1);
                // attnum is 1-based, so the ordinal passed to D is zero-based. A description that
                // reads "null" becomes null.
                JyP column = D(H(), catalogName, schemaName, tableName, columnName, Bon.M(ordinalText, 0) - 1, description != null && Xrg.v(description, "null") ? null : description, typeName, typeLength, typeModifier, tableOid, isPrimaryKey, keyName, Bon.j(nullableText, false), isAutoIncrement);
                columns.Add(column);
            }
            JyP[] result = columns.v();
            return result;
        }

        /// <summary>
        /// Lowercases a declared type and splits it at its first "(". "numeric(10, 2)" gives
        /// numeric, 10 and 2, and "varchar(256)" gives varchar and 256. Text with no "(", or text
        /// starting with one, comes back whole. Only the first comma splits, so any further
        /// argument stays in the last part.
        /// </summary>
        private static string[] SplitTypeName(string b) {
            b = b.ToLower();
            int startIndex = b.IndexOf("(");
            if (startIndex > 0) {
                string typeName = Xrg.j(b, 0, startIndex);
				string arguments = Xrg.Q(b, startIndex);
				if (arguments.StartsWith("("))
				{
					arguments = Xrg.Q(arguments, 1);
				}
				if (arguments.EndsWith(")"))
				{
					arguments = Xrg.j(arguments, 0, arguments.Length - 1);
				}
				int commaIndex = arguments.IndexOf(",");
                if (commaIndex == -1) {
                    return new string[] {
                        typeName,
                        arguments.Trim()
                    };
                }
                return new string[3] {
                    typeName,
                    Xrg.j(arguments, 0, commaIndex).Trim(),
                    Xrg.j(arguments, commaIndex + 1, arguments.Length).Trim()
                };
            }
            return new string[1] {
                b
            };
        }

        protected internal static JaK D(Bdn b, string g, string l, string o, string z, int ab, string ac, string ak, int ap, int @as, string at, bool ax, string ba, bool bb, bool bc) {
            bool enabledFlag = true;
            bool disabledFlag = false;
            string lengthText = null;
            string precisionText = null;
            string scaleText = null;
            if (BhC.A) {
                string[] typeParts = SplitTypeName(ak);
                ak = typeParts[0];
                bool isDecimal = ve.kR(ak, "decimal") || ve.kR(ak, "numeric");
                if (typeParts.Length > 1) {
                    if (isDecimal) {
                        precisionText = typeParts[1];
                        lengthText = "38";
                    } else {
                        lengthText = typeParts[1];
                    }
                }
                if (typeParts.Length > 2 && isDecimal) {
                    scaleText = typeParts[2];
                }
            }
            // A leading underscore marks an array type, and the rest of the name is its element
            // type. Names such as "_int4" are not in K, so the size decoder reports -1 for them.
            string elementType = ((ak != null && ak.StartsWith("_")) ? Xrg.Q(ak, 1) : null);
            int size = ((lengthText == null) ? M(ak, elementType, ap, @as) : M(lengthText, -1));
            int precision = ((precisionText == null) ? M(ak, elementType, @as) : M(precisionText, -1));
            int scale = ((scaleText == null) ? R(ak, elementType, @as) : M(scaleText, -1));
            // The type code also uses the full array name, which typeMap does not contain, so
            // arrays map to 16.
            int dataType = j(ak, size);
            JoS columnType = ((uF)(object)b.yE()).qN().s(dataType, size, precision, scale);
            // When b.yC() is true, text or bytea columns with a negative size get int.MaxValue
            // instead of the mapper's size.
            int columnSize = (b.yC() ? AdjustUnboundedSize(ak, elementType, size, columnType.h) : columnType.h);
            int columnPrecision = columnType.O;
            int columnScale = columnType.R;
            bool autoIncrementFlag = bc;
            bool autoIncrementCopy = bc;
            // Properties are flat name/value pairs: the native type name is always added, and the
            // key name is added only for primary-key columns with a non-empty name.
            JhP<string> properties = new JhP<string>();
            properties.Add("native type");
            properties.Add(ak);
            if (ax && !ve.gF(ba)) {
                properties.Add("PrimaryKeyName");
				properties.Add(ba);
            }
            JaK column = new JaK(ab, g, l, o, o, z, z, dataType, 0, columnSize, columnPrecision, columnScale, autoIncrementFlag, enabledFlag, disabledFlag, bb, autoIncrementCopy, ax, bc, ac, null, properties);
            JaK result = column;
            return result;
        }

        /// <summary>
        /// Arrays are judged by their element type. Only a negative size on text or bytea is
        /// widened: text with no modifier decodes to -1 and becomes int.MaxValue, and all other
        /// cases keep defaultSize.
        /// </summary>
        private static int AdjustUnboundedSize(string typeName, string elementType, int size, int defaultSize) {
            if (elementType != null) {
                typeName = elementType;
            }
            if (size >= 0 || (!ve.kR(typeName, "text") && !ve.kR(typeName, "bytea"))) {
                return defaultSize;
            }
            return int.MaxValue;
        }
    }
}
