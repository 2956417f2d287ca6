using System;
using System.Collections.Generic;
using System.Data.Common;
using pelnefen;

namespace pelnefen {
    /// <summary>
    /// Password encoder for the PostgreSQL md5 authentication.
    /// </summary>
    class PostgresMd5PasswordEncoder : Qhy {
        /// <summary>
        /// Concatenates three byte arrays.
        /// </summary>
        /// <returns>the concatenated bytes.</returns>
        protected internal static byte[] Concat(byte[] a, byte[] b, byte[] c) {
            // The result is sized to hold all three arrays. Any array of length zero adds nothing,
            // so an empty middle part joins the other two directly.
            byte[] result = new byte[((a).Length+(b).Length)+(c).Length];
            int i = 0;
            while (i<(a).Length) {
                result[i] = a[i];
                i++;
            }
            // Resetting the index is redundant after the first loop, but it keeps each segment's
            // start offset explicit.
            i = (a).Length;
            int j = 0;
            while (i<(a).Length+(b).Length) {
                result[i] = b[j];
                i++;
                j++;
            }
            i = (a).Length+(b).Length;
            j = 0;
            while (i<((a).Length+(b).Length)+(c).Length) {
                result[i] = c[j];
                i++;
                j++;
            }
            return result;
        }
        
        /// <summary>
        /// Get MD5 as the hashing algorithm, as this is what the md5 authentication uses.
        /// </summary>
        /// <returns>the hashing algorithm.</returns>
        protected internal override System.Security.Cryptography.HashAlgorithm De()
        {
            System.Security.Cryptography.HashAlgorithm algorithm =new System.Security.Cryptography.MD5CryptoServiceProvider();
            return algorithm;
        }
        
        /// <summary>
        /// Get an md5-encoded password.
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        /// <param name="saltArray">The salt bytes</param>
        /// <param name="hash">The hashing algorithm</param>
        /// <param name="snaplogVersion">The value used when converting the strings to bytes.</param>
        /// <returns>the encoded password.</returns>
        protected internal override byte[] z(string username, string password, byte[] saltArray, System.Security.Cryptography.HashAlgorithm hash, string snaplogVersion) {
            byte[] truncatedSalt;
            byte[] empty;
            byte[] passwordBytes;
            byte[] usernameBytes;
            byte[] firstDigest;
            byte[] secondDigest;
            string encoded;
            byte[] result;

            // The salt must be a 4-byte array
            if ((saltArray).Length>4) {
                truncatedSalt = new byte[4];
                Frm.d(saltArray,0,truncatedSalt,0,4);
                saltArray = truncatedSalt;
            }
            // An empty middle part is used when concatenating
            empty = new byte[0];
            // The password and the username must be transformed as byte arrays
            passwordBytes = Qhy.d(password,snaplogVersion);
            usernameBytes = Qhy.d(username,snaplogVersion);
            // The result is 'md5' followed by the hex form of md5(hex(md5(password+username))+salt).
            // First transformation: md5digest = md5(password+username)
            firstDigest = hash.ComputeHash(PostgresMd5PasswordEncoder.Concat(passwordBytes,empty,usernameBytes));
            // Transformation from bytes to hex-string
            firstDigest = Qhy.d(Qhy.C(firstDigest),snaplogVersion);
            // Second transformation: md5digest = md5(md5digest+salt)
            secondDigest = hash.ComputeHash(PostgresMd5PasswordEncoder.Concat(firstDigest,empty,saltArray));
            // Prepend the algorithm
            // Transformation from bytes to hex-string
            encoded = "md5"+Qhy.C(secondDigest);
            // Transformation from string to bytes
            result = Qhy.d(encoded,snaplogVersion);
            // Return the hashed password
            return result;
        }
    }
    /// <summary>
    /// A base class of SchemaProvider for PostgreSQL.
    /// </summary>
    abstract class PostgresSchemaProviderBase : QIu {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="providerPath">the query that provides the rows.</param>
        protected internal PostgresSchemaProviderBase(string providerPath, QIy ancestor)
            : base(providerPath, ancestor, null, 0, false) {
        }

        /// <summary>
        /// Doubles single quotes so the value can be used in a string literal. No E prefix is added.
        /// </summary>
        private static string EscapeQuotes(string s) {
            
            // A null input stays null. The caller then appends nothing for it.
            return (s)==null ? null : (s).Replace("'", "''");
        }

        /// <summary>
        /// Returns true if the given string is quoted and there are at least two characters.
        /// </summary>
        private static bool IsQuoted(string s) {               
            // The length check means a lone double quote is not treated as quoted, so it is never
            // stripped to an empty name.
            return (!hP.ul(s)
                 && (s).StartsWith("\"")
                 && (s).EndsWith("\"")
                 && (s).Length > 1);
        }

        /// <summary>
        /// A value wrapped in double quotes has them removed before use. The value then becomes a
        /// single-quoted literal compared with '=' against prefix+column.
        /// </summary>
        protected internal static Feh AppendEquals(Feh s, string column, string value, string prefix) {
            // Remove matching leading and trailing quote
            if (IsQuoted(value)) {
                // This keeps the characters between the first and last quote. For example, "My
                // Tab" becomes My Tab.
                value = FeQ.G(value, 1, (value).Length-1);
            }

            value = EscapeQuotes(value);
                        
            s.fs(prefix).fs(column)
                .fs("='").fs(value).fs("'");
            
            return s;
        }
        
        /// <summary>
        /// Excludes the TOAST schema and every other session's temp schemas. The temp schema at the
        /// head of current_schemas(true) is kept, and so is its matching TOAST schema.
        /// </summary>
        protected internal static Feh AppendSchemaExclusion(Feh s, string columnName) {
            s.fs(columnName).fs(" NOT IN ('pg_toast') AND ");
            
            // All temporary tables are created in a schema called pg_temp_nnn
            // and their TOAST tables are created in schemas called pg_toast_temp_nnn
            // (where nnn is the backend number of the session using the schema).
            
            // Exclude only the temp schema the current connection accesses for retrieving table metadata.
            s.fs("(").fs(columnName).fs(" !~ '^pg_temp_'  OR ").fs(columnName).fs(" = (pg_catalog.current_schemas(true))[1])");
            // The TOAST temp schema name is derived by textual replacement. For example, pg_temp_3
            // maps to pg_toast_temp_3.
            s.fs(" AND ").fs("(").fs(columnName).fs(" !~ '^pg_toast_temp_'  OR ").fs(columnName).fs(" = ");
            s.fs("replace((pg_catalog.current_schemas(true))[1], 'pg_temp_', 'pg_toast_temp_')) ");
            
            Feh r = s;
            return r;
        }

        protected internal static Feh AppendSchemaPrivilege(Feh s, string nspOidToken) {
            Feh r = s.fs(" AND has_schema_privilege(").fs(nspOidToken).fs(",'USAGE')");
            return r;
        }

        /// <summary>
        /// Each permission adds its own condition, so every listed privilege must hold. An empty
        /// array adds nothing.
        /// </summary>
        protected internal static Feh AppendTablePrivileges(Feh s, string token, string[] permNames) {
            foreach(string t in permNames) {
                s.fs(" AND has_table_privilege(").fs(token).fs(",'").fs(EscapeQuotes(t)).fs("')");
            }
            
            Feh r = s;
            return r;
        }

        protected internal static void AppendNamespaceList(Feh s, string column, string[] names, bool not) {
            // The given column text is prepended directly to "nspname", so it must be an alias
            // with its dot, or empty.
            s.fs(column).fs(not ? "nspname NOT IN (" : "nspname IN (");
            bool hasElement = false;
            // The comma is written only between elements. An empty array produces "IN ()".
            foreach(string n in names) {
                if (hasElement) {
                    s.fs(",");
                }                
                s.fs("'").fs(EscapeQuotes(n)).fs("'");
                hasElement = true;
            }
            s.fs(")");
        }

        protected internal static int ToInt(string s, int defaultValue) {
            // The literal text "null", matched by FeQ.Q, yields the default before any parsing is
            // tried.
            return FeQ.Q(s, "null") ? defaultValue : hP.iD(s, defaultValue);
        }

        protected internal static bool ToBool(string s, bool defaultValue) {
            // Both "never" and "null" give false even when the default is true. Any other text is
            // parsed with the default as fallback.
            return !FeQ.Q(s, "never") && !FeQ.Q(s, "null") ? hP.iK(s, defaultValue) : false;
        }

        protected internal override Qsl gX(QsK c, bool t) {
            Qsl r = new QsP(t, H(), Q(), this);
            return r;
        }
    }
}
namespace pelnefen {
    /// <summary>
    /// A schema provider for PostgreSQL.
    /// </summary>
    sealed class PostgresColumnSchemaProvider : PostgresSchemaProviderBase {
        public static object[] TypeInfoTable;
        private static FFj<string, int> sqlTypes;
        private static FFj<string, int> lengths;
        private static FFj<string, int> precisions;
        private static FFj<string, int> scales;
        private static FFj<string, object> serialTypes;
        /// <summary>
        /// Each row is {name, type code, length, precision, scale}. Shorter rows leave the missing
        /// fields at 0. Negative values are markers that tell GetLength, GetPrecision and GetScale
        /// to decode the type modifier.
        /// </summary>
        static PostgresColumnSchemaProvider() {
            TypeInfoTable = new object[] {
                new object[] { "text", 0x10, -1},
                new object[] { "character varying", 0x10, -1},
                new object[] { "varchar", 0x10, -1},
                new object[] { "char", 0x10, -1},
                new object[] { "character", 0x10, -1},
                new object[] { "bpchar", 0x10, -1},
                new object[] { "nvarchar", 0x10, -1},
                new object[] { "json", 0x10},
                new object[] { "jsonb", 0x10},
                new object[] { "xml", 0x10},
                new object[] { "tsquery", 0x10},
                new object[] { "tsvector", 0x10},
                new object[] { "txid_snapshot", 0x10},
                new object[] { "geometry", 0x10},
                new object[] { "point", 0x10},
                new object[] { "line", 0x10},
                new object[] { "lseg", 0x10},
                new object[] { "box", 0x10},
                new object[] { "path", 0x10},
                new object[] { "polygon", 0x10},
                new object[] { "circle", 0x10},
                new object[] { "macaddr", 0x10, 0x11},
                new object[] { "refcursor", 0x10, 0x40},
                new object[] { "name", 0x10, 0x40},
                new object[] { "cidr", 0x10, 0x32},
                new object[] { "inet", 0x10, 0x32},
                new object[] { "bit", 0x10},
                new object[] { "bit varying", 0x10},
                new object[] { "varbit", 0x10},
                new object[] { "uuid", 0x9},
                new object[] { "smallint", 0xa, 2, 5},
                new object[] { "int2", 0xa, 2, 5},
                new object[] { "smallserial", 0xa, 2, 5},
                new object[] { "serial2", 0xa, 2, 5},
                new object[] { "integer", 0xb, 4, 10},
                new object[] { "int", 0xb, 4, 10},
                new object[] { "int4", 0xb, 4, 10},
                new object[] { "serial", 0xb, 4, 10},
                new object[] { "serial4", 0xb, 4, 10},
                new object[] { "bigint", 0xc, 8, 19},
                new object[] { "int8", 0xc, 8, 19},
                new object[] { "bigserial", 0xc, 8, 19},
                new object[] { "serial8", 0xc, 8, 19},
                new object[] { "bytea", 1, int.MaxValue},
                new object[] { "boolean", 3, 1},
                new object[] { "bool", 3, 1},
                new object[] { "interval", 0x10},
                new object[] { "time", 0x11, 0, 0, -2},
                new object[] { "timetz", 0x10},
                new object[] { "timestamp", 6, 0x1d, 0, -2},
                new object[] { "timestamptz", 6, 0x23, 0, -2},
                new object[] { "date", 5, 4},
                new object[] { "real", 0xf, 4, 7},
                new object[] { "float4", 0xf, 4, 7},
                new object[] { "double", 8, 8, 0xf},
                new object[] { "double precision", 8, 8, 0xf},
                new object[] { "float8", 8, 8, 0xf},
                new object[] { "numeric", 7, -2, -1, -1},
                new object[] { "decimal", 7, -2, -1, -1},
                new object[] { "money", 7, 8, 0x13, -3}};
            sqlTypes = new FFj<string, int>();
            lengths = new FFj<string, int>();
            precisions = new FFj<string, int>();
            scales = new FFj<string, int>();
            serialTypes = new FFj<string, object>();
            foreach (object row in TypeInfoTable) {
                object[] t = (object[])row;
                sqlTypes.o((string)t[0], (int)t[1]);
                // Length markers: -1 means typmod - 4, as for varchar(n), and -2 means precision
                // taken from typmod, as for numeric.
                lengths.o((string)t[0], t.Length > 2 ? (int)t[2] : 0);
                precisions.o((string)t[0], t.Length > 3 ? (int)t[3] : 0);
                scales.o((string)t[0], t.Length > 4 ? (int)t[4] : 0);
            }
            // These are the serial names, kept apart from the type codes.
            serialTypes.o("smallserial", new object());
            serialTypes.o("serial", new object());
            serialTypes.o("bigserial", new object());
            serialTypes.o("serial2", new object());
            serialTypes.o("serial4", new object());
            serialTypes.o("serial8", new object());
        }
        /// <summary>
        /// Builds the query that retrieves the column metadata.
        /// </summary>
        /// <param name="schema">the schema name, or empty for all schemas.</param>
        /// <param name="table">the table name, or empty for all tables.</param>
        /// <param name="typeOid">the OID of a composite type to expand, or null.</param>
        /// <returns>the query text.</returns>
        private static string BuildColumnQuery(string schema, string table, string typeOid) {
            
            Feh j = new Feh();
            
            // Retrieve the table definition and exclude system tables
            j.fs("( SELECT a.attname,\nc.relname,\nn.nspname,\na.attnum,\ncase a.attnotnull OR (t.typtype = "+
                "'d' AND t.typnotnull) WHEN 'false' THEN 'YES' ELSE 'NO' END,\nt.typname,\nCASE WHEN t.typty"+
                "pe IN('e') THEN 63 ELSE t.typlen END,\na.atttypmod,\nNULL,\ncurrent_database(),\ndsc.descri"+
                "ption,\na.attrelid,\nCASE con.contype WHEN 'p' THEN 'YES' ELSE 'NO' END,\ncon.confrelid,\n"+
                "CASE WHEN sqs.sqname IS NULL THEN CASE WHEN pg_get_expr(def.adbin, def.adrelid) like '\"ide"+
                "ntity\"(%' THEN '1' ELSE '0' END ELSE '1' END,\ncon.conname\nFROM pg_catalog.pg_namespace n"+
                " \n");  
            
            // A composite type is expanded through its backing pg_class row. Table filtering does
            // not apply in that case.
            if (typeOid != null) {
                // If a type OID is specified then a user defined or structured type is being expanded
                j.fs(" JOIN (SELECT r.oid, r.relname, pt.typnamespace FROM pg_catalog.pg_class r,");
                j.fs(" pg_catalog.pg_type pt WHERE r.oid = pt.typrelid AND pt.typtype='c' AND pt.oid =")
                    .fs("'").fs(typeOid.Replace("'", "''")).fs("'").fs(" ) c");
                j.fs(" ON (c.typnamespace = n.oid) \n");
            } else {                
                j.fs("  JOIN pg_catalog.pg_class c ON (c.relnamespace = n.oid ");
                if (hP.ul(table)) {
                // User provided no value so it will not be used to constrain the result set
                } else {
                    PostgresSchemaProviderBase.AppendEquals(j.fs("AND "), "relname", table, "c.");
                }
                
                j.fs(")\n");
            }           
            j.fs( "JOIN pg_catalog.pg_attribute a ON (a.attrelid=c.oid)\n");
            j.fs("JOIN pg_catalog.pg_type t ON (a.atttypid = t.oid)\n");
            j.fs("LEFT JOIN pg_catalog.pg_attrdef def ON (a.attrelid=def.adrelid AND a.attnum = def.adnum)\n");
            j.fs("LEFT JOIN pg_catalog.pg_description dsc ON (c.oid=dsc.objoid AND a.attnum = dsc.objsubid)\n");
            j.fs("LEFT JOIN pg_catalog.pg_class dc ON (dc.oid=dsc.classoid AND dc.relname='pg_class')\n");
            j.fs("LEFT JOIN pg_catalog.pg_namespace dn ON (dc.relnamespace=dn.oid AND dn.nspname='pg_catalog')\n");
            
            // Only primary key constraints are joined, so a column outside the key gets NULL
            // constraint columns and 'NO'.
            j.fs("LEFT JOIN pg_catalog.pg_constraint con ON (con.contype IN ('p') AND a.attrelid = con.conrelid \n");
            // For each position in the key see if one of the elements is the attribute position
            j.fs("           AND strpos(rpad(lpad(array_to_String(con.conkey, ' '),length(array_to_String(con.conkey, ' '))+1),length(array_to_String(con.conkey, ' '))+2), ");
            j.fs("rpad(lpad(a.attnum::text,length(a.attnum::text)+1),length(a.attnum::text)+2))>0)\n");
            // A default that depends on a sequence (relkind 'S') marks the column as
            // auto-increment. Otherwise an "identity"( default does the same.
            j.fs("LEFT JOIN pg_depend dps on def.oid = dps.objid and dps.deptype = 'n'\n");
            j.fs("LEFT JOIN (SELECT oid, relname AS sqname FROM pg_catalog.pg_class WHERE relkind = 'S') AS sqs on dps.refobjid = sqs.oid\n");
            
            // attnum > 0 skips system columns, and attisdropped skips dropped columns.
            j.fs("WHERE a.attnum > 0 AND NOT a.attisdropped ");
            if (!hP.ul(schema)) {
                // User provided value so it will be used
                PostgresSchemaProviderBase.AppendEquals(j.fs("AND "), "nspname", schema, "n.");
            } else {
                // With no schema given, the exclusion patterns are applied to n.nspname.
                PostgresSchemaProviderBase.AppendSchemaExclusion(j.fs("AND "), "n.nspname");
            }
            j.fs(" AND attname LIKE '%'").fs(" ORDER BY nspname, c.relname, attnum )");
            
            // Get external tables (and their columns are late-binding views) but only if the data source
            // is referring to a Redshift database. The if statement stops this from happening.
            if (Qxh.daq) {
                // Every branch joined by UNION ALL returns the same 16 columns as the first
                // SELECT, with NULL or constants in place of catalog data.
                j.fs("\nUNION ALL ((\n");
                j.fs("SELECT columnname, tablename, schemaname, columnnum, ");
                // part_key 0 is reported as 'YES' in the nullable position. Partition key columns
                // are reported as 'NO'.
                j.fs("CASE part_key WHEN 0 THEN 'YES' ELSE 'NO' END, ");
                j.fs("external_type, -1, 0, -1, ");
                j.fs("current_database(), NULL, NULL, 'NO', NULL, '0', ''\n");
                j.fs("FROM SVV_EXTERNAL_COLUMNS WHERE 1=1\n");
                
                if (!hP.ul(schema)) {
                    PostgresSchemaProviderBase.AppendEquals(j.fs(" AND "), "schemaname", schema, "");
                }
                
                if (!hP.ul(table)) {
                    PostgresSchemaProviderBase.AppendEquals(j.fs(" AND "), "tablename", table, ""); 
                }

                j.fs(")");
                
                // Get column level metadata for late-binding views
                j.fs("\nUNION ALL (\n");
                j.fs("SELECT col_name, view_name, view_schema, col_num, ");
                j.fs("'NO', ");
                j.fs("col_type, -1, 0, -1, ");
                j.fs("current_database(), NULL, NULL, 'NO', NULL, '0', ''\n");
                j.fs("FROM pg_get_late_binding_view_cols() cols(view_schema name, view_name name, col_name name, col_type text, col_num int)\n");
                j.fs("WHERE 1=1\n");
                if (!hP.ul(schema)) {
                    PostgresSchemaProviderBase.AppendEquals(j.fs(" AND "), "view_schema", schema, "");
                }
                
                if (!hP.ul(table)) {
                    PostgresSchemaProviderBase.AppendEquals(j.fs(" AND "), "view_name", table, ""); 
                }
                
                j.fs("))");
            }
            
            string t = j.ToString();
            return t;
        }
        /// <summary>
        /// Creates a new <see cref="PostgresColumnSchemaProvider"/> that lists the columns of the given schema and table.
        /// </summary>
        /// <param name="schema">the schema name.</param>
        /// <param name="table">the table name.</param>
        /// <param name="typeOid">the OID of a composite type to expand, or null.</param>
        public PostgresColumnSchemaProvider(string schema, string table, string typeOid, QIy ancestor)
            : base(BuildColumnQuery(schema, table, typeOid), ancestor) {
        }

        /// <summary>
        /// Transforms a PostgreSQL type into a SQL92 type. Types not present in the lookup table will be hardcoded to
        /// SQL_VARCHAR.
        /// </summary>
        /// <param name="s">the native type.</param>
        /// <param name="i">the column length.</param>
        /// <returns>The numeric SQL92 type</returns>
        public static int GetSqlType(string s, int i) {
            // A null or empty type, and any type missing from the table, map to code 16.
            if (hP.ul(s))
                return 16;
            else if (i == 1 && s.Equals("bit"))
                return 3;
            else {
                        
                // Only the first word is looked up. "double precision" resolves through "double",
                // and "character varying" through "character".
                string[] parts = Fuh.F(s.ToLower(), " ");
                    if (sqlTypes.ContainsKey(parts[0])) {
                        return sqlTypes.K(parts[0]);
                    }
                    return 16;
                } 
                }

            /// <summary>
        /// Column length. This is dependant on the native type.
        /// </summary>
        /// <param name="s">the native type.</param>
        /// <param name="i">the length reported by the catalog.</param>
        /// <param name="typeModifier">the type modifier.</param>
        /// <returns></returns>
        public static int GetLength(string s, int i, int typeModifier) {
            // A positive catalog length wins. The type modifier is decoded only for variable-size
            // types, which report -1.
            if (i > 0)
                return i;
            else {
                i = typeModifier;
                if (lengths.ContainsKey(s)) {
                    int h = lengths.K(s);
                    if (h > 0) {
                        i = h;
                    }
                    else if (h == -1) {
                        // For example, varchar(10) has typmod 14, so the length is 10.
                        i = typeModifier - 4;
                    }
                    else if (h == -2) {
                        // For example, numeric(10,2) has typmod ((10<<16)|2)+4 = 655366, so
                        // (655366-4)>>16 gives 10.
                        i = (typeModifier - 4) >> 16;
                    }
                }
            }
                
            // Any negative result, such as typmod -1 for an unbounded varchar, is reported as -1.
            return (i < 0) ? -1 : i;
        }

        public static int GetPrecision(string s, int i) {
            if (precisions.ContainsKey(s)) {
                int t = precisions.K(s);
                
                if (t >= 0)
                    return t;
                
                // The precision sits in the high 16 bits of typmod - 4. For numeric(10,2) that
                // gives 10. An unconstrained numeric (-1) gives 0.
                return (i == -1) ? 0 : ((i - 4) >> 16) & 0xffff;
            }
            
            return 0;
        }

        public static int GetScale(string s, int i) {
            if (scales.ContainsKey(s)) {
                int w = scales.K(s);

                if (w == -1) {
                    // The scale sits in the low 16 bits. For numeric(10,2), (655366-4) & 0xffff
                    // gives 2.
                    return (i == -1) ? 0 : (i - 4) & 0xffff;
                    }
                    else if (w == -2) {
                        // Time types store fractional-second digits directly in typmod. Without a
                        // modifier they default to 6.
                        return (i == -1) ? 6 : i & 0x7;
                    }
                    else if (w == -3 && s != null && s.Equals("money")) {
                        // money defaults to 2 decimal digits when no modifier is present.
                        return (i == -1) ? 2 : ((i - 4) & 0x7);
                    }
                }
                
            return 0;
        }

        public static int AdjustScale(int scale, int sqlType) {
            int arg3 = nB.C(sqlType, scale);
            return arg3;
        }

        public static int ResolvePrecision(int i, int sqlType, int size) {
            return (i > 0) ? i : nB.T(sqlType, size);
        }

        /// <summary>
        /// Type precision adjustment.
        /// </summary>
        /// <param name="i">a desired precision.</param>
        /// <param name="sqlType">a SQL92 type code.</param>
        /// <returns>an adjusted precision.</returns>
        public static int AdjustColumnSize(int i, int sqlType) {
            // For these type codes the requested size is ignored and -1 is passed instead.
            switch (sqlType) {
                        case 5:
                        case 6:
                        case 8:
                        case 10:
                        case 11:
                        case 12:
                        case 15:
                        case 17:
                        return nB.G(sqlType, -1, -1);
                        default:
                        return nB.G(sqlType, i, -1);
                }
        }

        #region Schema initializers                    
        /// <summary>
        /// Retrieves type metadata.
        /// </summary>
        /// <returns>an array of objects.</returns>
        public ArO[] GetColumns() {
            // The cursor is reset before reading, so rows are consumed from the start.
            this.Oh(-1);
            
            FFj<string,ArO> columns = new FFj<string,ArO>();
            
            while (yU()) {
                string natt = System.Convert.ToString(S(11));
                string lenm = System.Convert.ToString(S(13));
                string name = (string)S(0);
                string schm = (string)S(9);
                string table   = (string)S(2);
                string att = (string)S(1);
                // Rows are keyed by S(9), S(2), S(1) and S(0), which are current_database,
                // nspname, relname and attname. The same column can arrive in more than one row.
                string key = hP.Eb("[{0}][{1}][{2}][{3}]", new string[] { schm, table, att, name });
                
                string auto = System.Convert.ToString(S(12));
                bool isKey = PostgresSchemaProviderBase.ToBool(auto, false);
                string tableSourceKey = isKey?(string)S(15):"";
                
                // A repeated column is replaced only when the new row marks it as a key. The
                // stored native type and table OID are kept, and the key name is added.
                if (columns.ContainsKey(key)) {
                    if (isKey) {
                    ArO s = columns.K(key);
                    Frj fe = new Frj();
                    fe.C("native type", s.Nk("native type"));
                    fe.C("table OID", s.Nk("table OID"));
                    fe.C("PrimaryKeyName", tableSourceKey);
                    ArO t = new ArO(s.l(), s.A(), s.F(), s.Q(), s.Uk(), s.x(), s.Up(), s.d(), s.m(), s.P(), s.n(), s.r(), s.T(), s.V(), s.W(), s.u(), isKey, s.B(), s.Z(), s.Al(), fe);
                    columns.o(key, t);
                }
            }
            else {
                    string scaleAlt = System.Convert.ToString(S(4));                    
                    string nativeType = System.Convert.ToString(S(10));
                    string position = System.Convert.ToString(S(3));
                    string defaultValue = System.Convert.ToString(S(5));
                    string precision = System.Convert.ToString(S(6));
                    string scale = System.Convert.ToString(S(7));
                    // S(14) is the '1'/'0' auto-increment flag built in the query.
                    bool isIdentity = PostgresSchemaProviderBase.ToBool(System.Convert.ToString(S(14)), false);
                    int scale_0 = PostgresSchemaProviderBase.ToInt(scale, -1);
                    int precision_0 = PostgresSchemaProviderBase.ToInt(precision, -1);

                    // Positions are converted from 1-based attnum to 0-based. A description that
                    // reads as the text "null" is passed as null.
                    ArO t = CreateColumn(schm, table, att, name, PostgresSchemaProviderBase.ToInt(position, 0) - 1, ((nativeType != null) && FeQ.Q(nativeType, "null")) ? null : nativeType, defaultValue, precision_0, scale_0, natt, 
                        isKey, tableSourceKey, PostgresSchemaProviderBase.ToBool(scaleAlt, false), isIdentity);
                    columns.o(key, t);
                }
            }
            // The result order follows the map's own enumeration order.
            ArO[] array = new List<ArO>(columns.F()).ToArray();
                    ArO[] result = array;
                    return result;
        }

        /// <summary>
        /// For example, "numeric(12,4)" splits into {"numeric","12","4"} and "varchar(256)" into
        /// {"varchar","256"}. Only the first comma splits, so any further commas stay in the third
        /// part.
        /// </summary>
        private static string[] SplitTypeName(string s) {
            s = s.ToLower();
            int i = s.IndexOf("(");
            
            // The index must be greater than 0, so a string that begins with "(" is returned
            // whole.
            if (i > 0) { // The param list has a left parenthesis
                string fnName = FeQ.G(s,0,i);
                string brkArr = FeQ.n(s,i);
                
                if (brkArr.StartsWith("("))
                    brkArr = FeQ.n(brkArr,1);
                if (brkArr.EndsWith(")"))
                    brkArr = FeQ.G(brkArr,0,brkArr.Length - 1);
                        
                int atn = brkArr.IndexOf(",");           
                    
                if (atn==-1) { // No comma found
                        string[] twoParts = new[] { fnName, brkArr.Trim() };
                        return twoParts;
                    }

                string theRest = FeQ.G(brkArr, atn+1, brkArr.Length);
                string[] threeParts = new[] { fnName, FeQ.G(brkArr, 0, atn).Trim(), theRest.Trim() };
                return threeParts;
                }
                
            string[] onePart = new[] { s };
            return onePart;
        }

        /// <summary>
        /// Returns the column metadata.
        /// </summary>
        /// <param name="catalog">the table catalog.</param> 
        /// <param name="schema">the table schema.</param>
        /// <param name="table">the table name.</param>
        /// <param name="name">the column name.</param>
        /// <param name="position">the position of the column in the row.</param>
        /// <param name="remarks">the column description.</param>
        /// <param name="nativeType">the native type for the column.</param>
        /// <param name="length">the length reported by the catalog.</param>
        /// <param name="typeModifier">the type modifier.</param>
        /// <param name="tableOid">the table OID.</param>
        /// <param name="isKey">
        /// <c>true</c> if the column represents a part of a Primary Key; oherwise <c>false</c>.
        /// </param>
        /// <param name="keyName">the name of the primary key.</param>
        /// <param name="nullable"><c>true</c> if the column accepts nulls.</param>
        /// <param name="isIdentity"><c>true</c> if the column is an identity or serial column.</param>
        /// <returns>an object representing the column row.</returns>
        public static Aey CreateColumn(string catalog, string schema, string table, string name, int position, string remarks, string nativeType, int length, int typeModifier,
            string tableOid, bool isKey, string keyName, bool nullable, bool isIdentity) {

            bool specialColumNamesForLeastPrivilege = true;
            bool autoUnique = false; // always false
            string dsize = null;
            string dprec = null;
            string dscale = null;

            // Warehouse type names may carry their modifiers inline. Parsed values then override
            // the catalog typmod decoding.
            if (Qxh.daq) {
                string[] typeNameParts = SplitTypeName(nativeType);
                    nativeType = typeNameParts[0];
                    
                    bool isDecimal = hP.@is(nativeType, "decimal") || hP.@is(nativeType, "numeric");
                    
                    if (typeNameParts.Length > 1) {
                        if (isDecimal) {
                            dprec = typeNameParts[1];
                            // Decimal types take their precision from the name and a fixed size of
                            // 38.
                            dsize = "38";
                        } else {
                            dsize = typeNameParts[1];
                        }
                    }
                    
                    if (typeNameParts.Length > 2) {
                        if (isDecimal) {
                            dscale = typeNameParts[2];
                        }
                    }
            
            }

            // A parsed value that fails to convert becomes -1.
            int size = (dsize == null) ? GetLength(nativeType, length, typeModifier) : PostgresSchemaProviderBase.ToInt(dsize, -1);
            int precision = (dprec == null) ? GetPrecision(nativeType, typeModifier) : PostgresSchemaProviderBase.ToInt(dprec, -1);
            int scale = (dscale == null) ? GetScale(nativeType, typeModifier) : PostgresSchemaProviderBase.ToInt(dscale, -1);

            // The type code is derived from the computed size, so a bit column's length decides
            // between codes 3 and 16.
            int sqlType = GetSqlType(nativeType, size);
            int columnSize = AdjustColumnSize(size, sqlType);
            int decimalDigits = AdjustScale(scale, sqlType);
            int jdbcPrecision = ResolvePrecision(precision, sqlType, columnSize);

            // Entries are added as name/value pairs in sequence, so every key must be followed by
            // its value.
            Ady<string> dictOuter = new Ady<string>();
            dictOuter.Add("native type");
            dictOuter.Add(nativeType);
            
            // Skip the table OID if the argument is empty.
            if (!hP.ul(tableOid)) {
                dictOuter.Add("table OID");
                dictOuter.Add(tableOid);
            }
            
            // The key name is recorded only for primary key columns that have a non-empty name.
            if (isKey && !hP.ul(keyName)) {
                dictOuter.Add("PrimaryKeyName");
                dictOuter.Add(keyName);
            }

            Aey r = new Aey(position, catalog, schema, table, table, name, name, sqlType, 0, columnSize, jdbcPrecision, 
                    decimalDigits,
                    isIdentity, specialColumNamesForLeastPrivilege,
                    autoUnique, nullable,
                    isIdentity, isKey, isIdentity, remarks,
                    null, dictOuter);
            return r;
        }            
        #endregion
    }
}
