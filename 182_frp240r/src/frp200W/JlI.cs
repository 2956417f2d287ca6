namespace frp200W
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    internal sealed class JlI : JlM
    {
        /// <summary>
        /// Each row holds a name, a type code, then optional size, precision and scale codes. The
        /// constructor turns missing trailing entries into 0, so "uuid" gets size, precision and
        /// scale 0.
        /// </summary>
        private static object[] TypeDefinitions;

        /// <summary>
        /// These four maps share the row names as keys. Negative values are codes interpreted by s,
        /// m and n rather than literal sizes.
        /// </summary>
        private static PUT<string, int> SqlTypes;

        /// <summary>
        /// -1 makes s use atttypmod minus 4 (varchar(20) has typmod 24, giving 20). -2 takes the
        /// bits above the low 16 of that value. -3 leaves the raw atttypmod, as for bit(n).
        /// </summary>
        private static PUT<string, int> ColumnSizes;

        /// <summary>
        /// A negative precision makes m decode bits 16 to 31 of atttypmod minus 4. Non-negative
        /// values are returned as they are.
        /// </summary>
        private static PUT<string, int> Precisions;

        /// <summary>
        /// -1 takes the low 16 bits of atttypmod minus 4. -2 takes the low 3 bits of atttypmod,
        /// defaulting to 6. -3 is honoured only for "money".
        /// </summary>
        private static PUT<string, int> Scales;

        private static PUT<string, object> SerialTypes;

        static JlI()
        {
            object[] definitions = new object[52];
            definitions[0] = new object[] { "text", 16, -1 };
            definitions[1] = new object[] { "character varying", 16, -1 };
            definitions[2] = new object[] { "varchar", 16, -1 };
            definitions[3] = new object[] { "char", 16, -1 };
            definitions[4] = new object[] { "character", 16, -1 };
            definitions[5] = new object[] { "bpchar", 16, -1 };
            definitions[6] = new object[] { "nvarchar", 16, -1 };
            definitions[7] = new object[] { "json", 16 };
            definitions[8] = new object[] { "jsonb", 16 };
            definitions[9] = new object[] { "xml", 16 };
            definitions[10] = new object[] { "tsquery", 16 };
            definitions[11] = new object[] { "tsvector", 16 };
            definitions[12] = new object[] { "txid_snapshot", 16 };
            definitions[13] = new object[] { "macaddr", 16, 17 };
            definitions[14] = new object[] { "refcursor", 16, 64 };
            definitions[15] = new object[] { "name", 16, 64 };
            definitions[16] = new object[] { "cidr", 16, 50 };
            definitions[17] = new object[] { "inet", 16, 50 };
            definitions[18] = new object[] { "bit", 16, -3 };
            definitions[19] = new object[] { "bit varying", 16 };
            definitions[20] = new object[] { "varbit", 16 };
            definitions[21] = new object[] { "uuid", 9 };
            definitions[22] = new object[] { "smallint", 10, 2, 5 };
            definitions[23] = new object[] { "int2", 10, 2, 5 };
            definitions[24] = new object[] { "smallserial", 10, 2, 5 };
            definitions[25] = new object[] { "serial2", 10, 2, 5 };
            definitions[26] = new object[] { "integer", 11, 4, 10 };
            definitions[27] = new object[] { "int", 11, 4, 10 };
            definitions[28] = new object[] { "int4", 11, 4, 10 };
            definitions[29] = new object[] { "serial", 11, 4, 10 };
            definitions[30] = new object[] { "serial4", 11, 4, 10 };
            definitions[31] = new object[] { "bigint", 12, 8, 19 };
            definitions[32] = new object[] { "int8", 12, 8, 19 };
            definitions[33] = new object[] { "bigserial", 12, 8, 19 };
            definitions[34] = new object[] { "serial8", 12, 8, 19 };
            definitions[35] = new object[] { "bytea", 1, int.MaxValue };
            definitions[36] = new object[] { "boolean", 3, 1 };
            definitions[37] = new object[] { "bool", 3, 1 };
            definitions[38] = new object[] { "interval", 16 };
            definitions[39] = new object[] { "time", 17, 0, 0, -2 };
            definitions[40] = new object[] { "timetz", 16 };
            definitions[41] = new object[] { "timestamp", 6, 29, 0, -2 };
            definitions[42] = new object[] { "timestamptz", 6, 35, 0, -2 };
            definitions[43] = new object[] { "date", 5, 4 };
            definitions[44] = new object[] { "real", 15, 4, 7 };
            definitions[45] = new object[] { "float4", 15, 4, 7 };
            definitions[46] = new object[] { "double", 8, 8, 15 };
            definitions[47] = new object[] { "double precision", 8, 8, 15 };
            definitions[48] = new object[] { "float8", 8, 8, 15 };
            definitions[49] = new object[] { "numeric", 7, -2, -1, -1 };
            definitions[50] = new object[] { "decimal", 7, -2, -1, -1 };
            definitions[51] = new object[] { "money", 7, 8, 19, -3 };
            TypeDefinitions = definitions;
            SqlTypes = new PUT<string, int>();
            ColumnSizes = new PUT<string, int>();
            Precisions = new PUT<string, int>();
            Scales = new PUT<string, int>();
            SerialTypes = new PUT<string, object>();
            object[] all = TypeDefinitions;
            for (int index = 0; index < all.Length; index++)
            {
                object entry = all[index];
                object[] definition = (object[])entry;
                SqlTypes.Y((string)definition[0], (int)definition[1]);
                ColumnSizes.Y((string)definition[0], definition.Length > 2 ? (int)definition[2] : 0);
                Precisions.Y((string)definition[0], definition.Length > 3 ? (int)definition[3] : 0);
                Scales.Y((string)definition[0], definition.Length > 4 ? (int)definition[4] : 0);
            }

            SerialTypes.Y("smallserial", new object());
            SerialTypes.Y("serial", new object());
            SerialTypes.Y("bigserial", new object());
            SerialTypes.Y("serial2", new object());
            SerialTypes.Y("serial4", new object());
            SerialTypes.Y("serial8", new object());
        }

        private static string BuildColumnsQuery(string schema, string table, string typeOid)
        {
            PHR query = new PHR();
            // Enum types report 63 instead of typlen. Column 4 is 'NO' when the column or its
            // domain is NOT NULL. Column 14 is '1' when the default depends on a sequence or its
            // expression starts with "identity"(.
            query.vR("( SELECT a.attname,\nc.relname,\nn.nspname,\na.attnum,\ncase a.attnotnull OR (t.typtype = 'd' AND t.typnotnull) WHEN 'false' THEN 'YES' ELSE 'NO' END,\nt.typname,\nCASE WHEN t.typtype IN('e') THEN 63 ELSE t.typlen END,\na.atttypmod,\nNULL,\ncurrent_database(),\ndsc.description,\na.attrelid,\nCASE con.contype WHEN 'p' THEN 'YES' ELSE 'NO' END,\ncon.confrelid,\nCASE WHEN sqs.sqname IS NULL THEN CASE WHEN pg_get_expr(def.adbin, def.adrelid) like '\"identity\"(%' THEN '1' ELSE '0' END ELSE '1' END\nFROM pg_catalog.pg_namespace n \n");
            // With a type OID, only relations backing composite types (typtype 'c') with that type
            // OID are listed, and table is ignored.
            if (typeOid != null)
            {
                JlM.V(query.vR(" JOIN (SELECT r.oid, r.relname, pt.typnamespace FROM pg_catalog.pg_class r, pg_catalog.pg_type pt WHERE r.oid = pt.typrelid AND pt.typtype='c' AND "), "oid", typeOid, "pt.").vR(" ) c");
                query.vR(" ON (c.typnamespace = n.oid) \n");
            }
            else
            {
                // Otherwise every relation in the namespace is joined, narrowed by relname only
                // when table is non-empty per bV.yb.
                query.vR("  JOIN pg_catalog.pg_class c ON (c.relnamespace = n.oid ");
                if (!bV.yb(table))
                {
                    JlM.V(query.vR("AND "), "relname", table, "c.");
                }

                query.vR(")\n");
            }

            query.vR("JOIN pg_catalog.pg_attribute a ON (a.attrelid=c.oid)\nJOIN pg_catalog.pg_type t ON (a.atttypid = t.oid)\nLEFT JOIN pg_catalog.pg_attrdef def ON (a.attrelid=def.adrelid AND a.attnum = def.adnum)\nLEFT JOIN pg_catalog.pg_description dsc ON (c.oid=dsc.objoid AND a.attnum = dsc.objsubid)\nLEFT JOIN pg_catalog.pg_class dc ON (dc.oid=dsc.classoid AND dc.relname='pg_class')\nLEFT JOIN pg_catalog.pg_namespace dn ON (dc.relnamespace=dn.oid AND dn.nspname='pg_catalog')\n");
            // Key columns are found by padding both the space-joined conkey list and attnum with
            // spaces, so attnum 2 does not match inside conkey {1,12}: " 2 " is not in " 1 12 ".
            // The pg_depend and sequence joins feed the auto-increment column. Dropped columns and
            // system columns (attnum <= 0) are excluded.
            query.vR("LEFT JOIN pg_catalog.pg_constraint con ON (con.contype IN ('p') AND a.attrelid = con.conrelid \n           AND strpos(rpad(lpad(array_to_String(con.conkey, ' '),length(array_to_String(con.conkey, ' '))+1),length(array_to_String(con.conkey, ' '))+2), rpad(lpad(a.attnum::text,length(a.attnum::text)+1),length(a.attnum::text)+2))>0)\nLEFT JOIN pg_depend dps on def.oid = dps.objid and dps.deptype = 'n'\nLEFT JOIN (SELECT oid, relname AS sqname FROM pg_catalog.pg_class WHERE relkind = 'S') AS sqs on dps.refobjid = sqs.oid\nWHERE a.attnum > 0 AND NOT a.attisdropped ");
            // A non-empty schema filters on n.nspname. Without one, JlM.w adds its pg_toast and
            // temporary-name exclusions, applied to c.relname.
            if (!bV.yb(schema))
            {
                JlM.V(query.vR("AND "), "nspname", schema, "n.");
            }
            else
            {
                JlM.w(query.vR("AND "), "c.relname");
            }

            // LIKE '%' keeps every non-null column name. The ORDER BY sits inside the parentheses,
            // so it belongs to the first branch only.
            query.vR(" AND attname LIKE '%' ORDER BY nspname, c.relname, attnum )");
            // When JPV.i is set, two more branches append external-table columns and
            // late-binding-view columns. They fill the same positions with typlen -1, typmod 0,
            // key flag 'NO' and auto-increment '0'.
            if (JPV.i)
            {
                query.vR("\nUNION ALL ((\n");
                query.vR("SELECT columnname, tablename, schemaname, columnnum, ");
                // External columns are reported nullable ('YES') only when part_key is 0.
                query.vR("CASE part_key WHEN 0 THEN 'YES' ELSE 'NO' END, ");
                query.vR("external_type, -1, 0, -1, ");
                query.vR("current_database(), NULL, NULL, 'NO', NULL, '0'\n");
                query.vR("FROM SVV_EXTERNAL_COLUMNS WHERE 1=1\n");
                if (!bV.yb(schema))
                {
                    // These filters take no alias prefix, matching the unaliased column names of
                    // this branch.
                    JlM.V(query.vR(" AND "), "schemaname", schema, "");
                }

                if (!bV.yb(table))
                {
                    JlM.V(query.vR(" AND "), "tablename", table, "");
                }

                query.vR(")");
                query.vR("\nUNION ALL (\n");
                query.vR("SELECT col_name, view_name, view_schema, col_num, ");
                query.vR("'NO', ");
                query.vR("col_type, -1, 0, -1, ");
                query.vR("current_database(), NULL, NULL, 'NO', NULL, '0'\n");
                // The column definition list names the record fields so they can be selected.
                // Late-binding view columns are always reported as not nullable.
                query.vR("FROM pg_get_late_binding_view_cols() cols(view_schema name, view_name name, col_name name, col_type text, col_num int)\nWHERE 1=1\n");
                if (!bV.yb(schema))
                {
                    JlM.V(query.vR(" AND "), "view_schema", schema, "");
                }

                if (!bV.yb(table))
                {
                    JlM.V(query.vR(" AND "), "view_name", table, "");
                }

                query.vR("))");
            }

            string result = query.ToString();
            return result;
        }

        /// <summary>
        /// Returns 16 for an empty name (per bV.yb) or an unknown one, and 3 for "bit" with size 1.
        /// The "bit" test is case-sensitive, while the lookup lowercases the name. Otherwise PVR.L
        /// splits the lowercased name on a space and only the first piece is looked up. So "double
        /// precision" maps through "double" to 8, and "character varying" through "character" to
        /// 16.
        /// </summary>
        public static int w(string typeName, int columnSize)
        {
            int result;
            if (bV.yb(typeName))
            {
                result = 16;
            }
            else if (columnSize == 1 && typeName.Equals("bit"))
            {
                result = 3;
            }
            else
            {
                string[] parts = PVR.L(typeName.ToLower(), " ");
                if (SqlTypes.ContainsKey(parts[0]))
                {
                    result = SqlTypes.p(parts[0]);
                }
                else
                {
                    result = 16;
                }
            }

            return result;
        }

        /// <summary>
        /// A positive typlen wins outright. Otherwise the size comes from the modifier by the
        /// ColumnSizes code, looked up without lowercasing. An unknown name, or code -3, keeps the
        /// raw modifier, and any negative outcome becomes -1. Example: numeric(10,2) has typmod
        /// 655366, so code -2 gives (655366 - 4) &gt;&gt; 16 = 10.
        /// </summary>
        public static int s(string typeName, int length, int modifier)
        {
            int result;
            if (length > 0)
            {
                result = length;
            }
            else
            {
                length = modifier;
                if (ColumnSizes.ContainsKey(typeName))
                {
                    result = ColumnSizes.p(typeName);
                    if (result >= 0)
                    {
                        length = result;
                    }
                    else if (result == -1)
                    {
                        // varchar(20) is stored with typmod 24, giving 20. Typmod -1 gives -5,
                        // which the final step turns into -1.
                        length = modifier - 4;
                    }
                    else if (result == -2)
                    {
                        length = modifier - 4 >> 16;
                    }
                }

                result = length < 0 ? -1 : length;
            }

            return result;
        }

        /// <summary>
        /// A non-negative precision code is returned directly (int4 gives 10). A negative code
        /// decodes bits 16 to 31 of typmod minus 4, so numeric(10,2) with typmod 655366 gives 10,
        /// and typmod -1 gives 0. Unknown names give 0.
        /// </summary>
        public static int m(string typeName, int modifier)
        {
            int precision, result;
            if (Precisions.ContainsKey(typeName))
            {
                precision = Precisions.p(typeName);
                if (precision < 0)
                {
                    result = modifier == -1 ? 0 : modifier - 4 >> 16 & 65535;
                }
                else
                {
                    result = precision;
                }
            }
            else
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// For numeric(10,2), (655366 - 4) &amp; 65535 = 2. For time and timestamp the scale is the
        /// low three bits of typmod, so timestamp(3) gives 3, and typmod -1 gives 6. Money gives 2
        /// by default. Unknown names and any other code give 0.
        /// </summary>
        public static int n(string typeName, int modifier)
        {
            int result = 0;
            if (Scales.ContainsKey(typeName))
            {
                int scale = Scales.p(typeName);
                if (scale == -1)
                {
                    result = modifier == -1 ? 0 : modifier - 4 & 65535;
                }
                else if (scale == -2)
                {
                    result = modifier == -1 ? 6 : modifier & 7;
                }
                else if (scale == -3 && typeName != null && typeName.Equals("money"))
                {
                    result = modifier == -1 ? 2 : modifier - 4 & 7;
                }
            }

            return result;
        }

        /// <summary>
        /// Delegates to Qb.K with the arguments in (type code, scale) order.
        /// </summary>
        public static int D(int scale, int sqlType)
        {
            int result = Qb.K(sqlType, scale);
            return result;
        }

        /// <summary>
        /// A positive precision is kept. Zero or less is replaced by Qb.c's value for the type code
        /// and column size.
        /// </summary>
        public static int r(int precision, int sqlType, int columnSize)
        {
            int result = precision > 0 ? precision : Qb.c(sqlType, columnSize);
            return result;
        }

        /// <summary>
        /// For the eight listed type codes the derived length is discarded and Qb.H receives -1.
        /// All other codes pass the length through.
        /// </summary>
        public static int u(int length, int sqlType)
        {
            int result;
            switch (sqlType)
            {
                case 5:
                case 6:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                case 17:
                    result = Qb.H(sqlType, -1, -1);
                    break;
                default:
                    result = Qb.H(sqlType, length, -1);
                    break;
            }

            return result;
        }

        /// <summary>
        /// The query text is built once here and handed, with the connection, to JlM.
        /// </summary>
        public JlI(string schema, string table, string typeOid, JxR connection) : base(BuildColumnsQuery(schema, table, typeOid), connection)
        {
        }

        /// <summary>
        /// Walks the result rows, keying each column by catalog, schema, table and name, as in
        /// "[db][public][t][id]". The first row for a key builds the column through O. A later row
        /// for that key matters only when its position-12 flag reads as a key; the stored column is
        /// then rebuilt with isKey true, keeping its native type and table OID properties. Later
        /// non-key rows for the key are ignored.
        /// </summary>
        public UHS[] I()
        {
            this.yE(-1);
            PUT<string, UHS> columns = new PUT<string, UHS>();
            while (this.JP())
            {
                // Position 11 is attrelid, the table OID, read as text.
                string tableOid = Convert.ToString(this.K(11));
                string columnName = (string)this.K(0);
                string catalog = (string)this.K(9);
                string schema = (string)this.K(2);
                string table = (string)this.K(1);
                string key = bV.vx("[{0}][{1}][{2}][{3}]", new string[] { catalog, schema, table, columnName });
                string keyFlag = Convert.ToString(this.K(12));
                bool isKey = JlM.D(keyFlag, false);
                if (columns.ContainsKey(key))
                {
                    if (isKey)
                    {
                        UHS existing = columns.p(key);
                        PHo properties = new PHo();
                        properties.Y("native type", existing.OG("native type"));
                        properties.Y("table OID", existing.OG("table OID"));
                        // Every other constructor argument is copied from the stored column, so
                        // only the key flag and the property table change.
                        UHS updated = new UHS(existing.w(), existing.m(), existing.n(), existing.D(), existing.kR(), existing.u(), existing.kN(), existing.F(), existing.V(), existing.Q(), existing.Ow(), existing.On(), existing.OD(), existing.Ou(), existing.OF(), existing.OY(), isKey, existing.OQ(), existing.mw(), existing.mO(), (Hashtable)properties);
                        columns.Y(key, updated);
                    }
                }
                else
                {
                    string nullable = Convert.ToString(this.K(4));
                    string description = Convert.ToString(this.K(10));
                    string ordinal = Convert.ToString(this.K(3));
                    string typeName = Convert.ToString(this.K(5));
                    string typeLength = Convert.ToString(this.K(6));
                    string typeModifier = Convert.ToString(this.K(7));
                    bool isAutoIncrement = JlM.D(Convert.ToString(this.K(14)), false);
                    // Typmod or typlen text reading "null" falls back to -1.
                    int modifier = JlM.g(typeModifier, -1);
                    int length = JlM.g(typeLength, -1);
                    // attnum starts at 1, so the ordinal passed on is attnum minus 1. A
                    // description matching "null" per PHE.c is passed as null.
                    UHS column = O(catalog, schema, table, columnName, JlM.g(ordinal, 0) - 1, description != null && PHE.c(description, "null") ? null : description, typeName, length, modifier, tableOid, isKey, JlM.D(nullable, false), isAutoIncrement);
                    columns.Y(key, column);
                }
            }

            // The array holds one entry per distinct key, taken from PUT.e.
            List<UHS> list = new List<UHS>((IEnumerable<UHS>)columns.e());
            UHS[] result = list.ToArray();
            return result;
        }

        /// <summary>
        /// Splits lowercased "name(a,b)" text into {name, a, b}, trimming each argument.
        /// "numeric(12, 4)" gives {"numeric", "12", "4"}, and "varchar(256)" gives {"varchar",
        /// "256"}. Text with no "(" after its first character comes back as one lowercased element.
        /// typeName must not be null, since ToLower is called on it directly.
        /// </summary>
        private static string[] SplitTypeName(string typeName)
        {
            typeName = typeName.ToLower();
            int open = typeName.IndexOf("(");
            string[] result;
            if (open > 0)
            {
                string baseName = PHE.Y(typeName, 0, open);
                string arguments = PHE.j(typeName, open);
                if (arguments.StartsWith("("))
                {
                    arguments = PHE.j(arguments, 1);
                }

                if (arguments.EndsWith(")"))
                {
                    arguments = PHE.Y(arguments, 0, arguments.Length - 1);
                }

                // Only the first comma splits, so "a(1,2,3)" gives {"a", "1", "2,3"}.
                int comma = arguments.IndexOf(",");
                if (comma == -1)
                {
                    result = new string[] { baseName, arguments.Trim() };
                }
                else
                {
                    result = new string[] { baseName, PHE.Y(arguments, 0, comma).Trim(), PHE.Y(arguments, comma + 1, arguments.Length).Trim() };
                }
            }
            else
            {
                result = new string[] { typeName };
            }

            return result;
        }

        /// <summary>
        /// Derives size, precision and scale first, then the type code, then the adjusted size,
        /// scale and precision. This order matters: w needs the size, u and D need the type code,
        /// and r needs the adjusted column size. Values parsed from the type text replace the
        /// typlen/typmod decoding when present.
        /// </summary>
        public static UdJ O(string catalog, string schema, string table, string column, int ordinal, string description, string typeName, int typeLength, int typeModifier, string tableOid, bool isKey, bool isNullable, bool isAutoIncrement)
        {
            bool flagTrue = true;
            bool flagFalse = false;
            string sizeText = null;
            string precisionText = null;
            string scaleText = null;
            // With JPV.i, type text such as "numeric(12,4)" carries its own arguments. For decimal
            // and numeric the first argument is the precision and the second the scale, and size
            // is fixed at "38". For other names the first argument is the size and any second one
            // is dropped.
            if (JPV.i)
            {
                string[] parts = SplitTypeName(typeName);
                typeName = parts[0];
                bool isDecimal = bV.KL(typeName, "decimal") || bV.KL(typeName, "numeric");
                if (parts.Length > 1)
                {
                    if (isDecimal)
                    {
                        precisionText = parts[1];
                        sizeText = "38";
                    }
                    else
                    {
                        sizeText = parts[1];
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

            // Each value falls back to s, m or n only when nothing was parsed. Parsed text goes
            // through JlM.g with default -1.
            int size = sizeText == null ? JlI.s(typeName, typeLength, typeModifier) : JlM.g(sizeText, -1);
            int precision = precisionText == null ? JlI.m(typeName, typeModifier) : JlM.g(precisionText, -1);
            int scale = scaleText == null ? JlI.n(typeName, typeModifier) : JlM.g(scaleText, -1);
            int sqlType = JlI.w(typeName, size);
            int columnSize = JlI.u(size, sqlType);
            int finalScale = JlI.D(scale, sqlType);
            int finalPrecision = JlI.r(precision, sqlType, columnSize);
            bool autoIncrementA = isAutoIncrement;
            bool autoIncrementB = isAutoIncrement;
            // extra is a flat list of alternating names and values. The table OID pair is added
            // only when tableOid is non-empty.
            Uxx<string> extra = new Uxx<string>();
            extra.Add("native type");
            extra.Add(typeName);
            if (!bV.yb(tableOid))
            {
                extra.Add("table OID");
                extra.Add(tableOid);
            }

            // table and column are each passed twice, and the auto-increment flag three times, to
            // fill separate constructor slots.
            UdJ result = new UdJ(ordinal, catalog, schema, table, table, column, column, sqlType, 0, columnSize, finalPrecision, finalScale, autoIncrementA, flagTrue, flagFalse, isNullable, autoIncrementB, isKey, isAutoIncrement, description, null, extra);
            return result;
        }
    }
}
