/*
 * Builds PostgreSQL catalog queries that describe the columns, schemas, tables, routines and
 * foreign keys of the current database, and turns their result rows into metadata objects. Each
 * class derives from Bon. Its constructor passes SQL from a static BuildSql, together with the Bdn
 * connection, to the base. Its Read method then loops while xh() holds and reads values by
 * ordinal. The SQL text depends on the connection: include and exclude schema lists, privilege
 * restrictions and version values from connection.ED() and Ew() decide which clauses and columns
 * appear. So each Read method must use exactly the column positions its BuildSql produced.
 */
namespace fpp220m
{
    /// <summary>
    /// Lists the attributes of one table, chosen by its pg_class oid, with type name, length, type
    /// modifier, nullability and primary key membership.
    /// </summary>
    internal sealed class PgColumnsQuery : Bon
    {
        /// <summary>
        /// Kept after construction because ReadColumns puts it both into each JaK and into the
        /// dictionary key for each column.
        /// </summary>
        private string tableOid;

        protected internal PgColumnsQuery(string tableOid, Bdn connection)
            : base(BuildSql(tableOid), connection)
        {
            this.tableOid = tableOid;
        }

        /// <summary>
        /// Produces eleven result columns, ordinals 0 to 10, in the order ReadColumns reads them.
        /// Adding or moving a column here means changing the I(n) ordinals there too.
        /// </summary>
        private static string BuildSql(string tableOid)
        {
            Xrd g = new Xrd("SELECT ");
            g.Nx("current_database(),\n");
            g.Nx("n.nspname,\n");
            g.Nx("c.relname,\n");
            g.Nx("a.attname,\n");
            g.Nx("a.attnum,\n");
            g.Nx("t.typname,\n");
            // Enum types (typtype 'e') report a fixed 63. Every other type reports typlen, which
            // PostgreSQL sets to -1 for variable-length types such as text.
            g.Nx("CASE WHEN t.typtype IN('e') THEN 63 ELSE t.typlen END,\n");
            g.Nx("a.atttypmod,");
            // A column counts as not nullable when it is declared NOT NULL or when its type is a
            // domain declared NOT NULL. Only then does this yield 'NO'.
            g.Nx("case a.attnotnull OR (t.typtype = 'd' AND t.typnotnull) WHEN 'false' THEN 'YES' ELSE 'NO' END,\n");
            // These two columns come from the LEFT JOIN on primary key constraints, so a column
            // outside the key gets 'NO' and an empty name instead of NULL.
            g.Nx("CASE WHEN con.contype IS NULL THEN 'NO' ELSE 'YES' END, \n");
            g.Nx("CASE WHEN con.contype IS NULL THEN '' ELSE con.conname END\n");
            g.Nx("FROM pg_catalog.pg_namespace n\n");
            // OidOrNull decides what is inserted into the text here. A value it rejects becomes
            // "c.oid=NULL", which matches no row, so the query returns nothing instead of failing.
            g.Nx("JOIN pg_catalog.pg_class c ON c.relnamespace=n.oid AND c.oid=").Nx(OidOrNull(tableOid)).Nx("\n");
            g.Nx("JOIN pg_catalog.pg_attribute a ON (a.attrelid=c.oid)\n");
            g.Nx("JOIN pg_catalog.pg_type t ON a.atttypid=t.oid\n");
            g.Nx("LEFT JOIN pg_catalog.pg_constraint con ON a.attrelid=con.conrelid AND con.contype IN ('p')\n");
            g.Nx("AND a.attrelid=con.conrelid\n");
            // Wraps both sides in spaces so that only whole numbers match. For conkey {1,3} the
            // list text "1 3" becomes " 1 3 ", and attnum 3 becomes " 3 ", which is found. An
            // attnum of 1 will not match inside a key such as {11}.
            g.Nx("AND strpos(rpad(lpad(array_to_String(con.conkey, ' '),length(array_to_String(con.conkey, ' '))+1),length(array_to_String(con.conkey, ' '))+2), rpad(lpad(a.attnum::text,length(a.attnum::text)+1),length(a.attnum::text)+2))>0\n");
            // System columns such as ctid have attnum below 1, so this keeps only user columns.
            g.Nx("WHERE a.attnum>0\n");
            string sql = g.ToString();
            return sql;
        }

        /// <summary>
        /// Only a non-empty string made entirely of the ASCII digits 0 to 9 is passed through.
        /// "16384" is returned unchanged, while "", "-1", " 12" or "12a" all give the SQL literal
        /// NULL.
        /// </summary>
        private static string OidOrNull(string oid)
        {
            if (string.IsNullOrEmpty(oid))
            {
                return "NULL";
            }

            foreach (char c in oid)
            {
                if (c < '0' || c > '9')
                {
                    return "NULL";
                }
            }

            return oid;
        }

        /// <summary>
        /// Adds one JaK per result row to columns and returns true when some row's column name
        /// equals columnName. The comparison is exact and case-sensitive, so a differently cased
        /// name gives false even though its row is still added.
        /// </summary>
        public bool ReadColumns(string columnName, XKu<string, JaK> columns)
        {
            xe(-1);
            bool found = false;

            while (xh())
            {
                string catalog = System.Convert.ToString(I(0));
                string schema = System.Convert.ToString(I(1));
                string table = System.Convert.ToString(I(2));
                string column = System.Convert.ToString(I(3));
                string ordinal = System.Convert.ToString(I(4));
                string typeName = System.Convert.ToString(I(5));
                string length = System.Convert.ToString(I(6));
                string typeModifier = System.Convert.ToString(I(7));
                string nullable = System.Convert.ToString(I(8));
                string isKey = System.Convert.ToString(I(9));
                string keyName = System.Convert.ToString(I(10));
                int modifier = Bon.M(typeModifier, -1);
                int size = Bon.M(length, -1);
                // The query returns no default or identity information, so every JaK gets false
                // for auto-increment and a null default.
                bool isAutoIncrement = false;
                string defaultValue = null;
                JaK columnInfo = Bor.D(H(), catalog, schema, table, column, Bon.M(ordinal, -1), defaultValue, typeName, size, modifier, this.tableOid, Bon.j(isKey, false), keyName, Bon.j(nullable, false), isAutoIncrement);
                // The key has the pattern "[tableOid][column]". For oid 16384 and column id it
                // reads "[16384][id]", which keeps columns of different tables apart in one
                // columns collection.
                string keyFormat = "[{0}][{1}]";
                string key;
                string[] keyParts = new string[2];
                keyParts[0] = this.tableOid;
                keyParts[1] = column;
                key = ve.Xw(keyFormat, keyParts);
                columns.qS(key, columnInfo);

                // Once a match is seen the comparison is skipped, but the loop still runs to the
                // end so that every remaining column is added.
                if (!found)
                {
                    found = column.Equals(columnName);
                }
            }

            return found;
        }
    }

    /// <summary>
    /// Lists the schemas of the current database, narrowed by the connection's privilege
    /// restrictions (USAGE on the schema) and its include and exclude schema lists.
    /// </summary>
    internal sealed class PgSchemasQuery : Bon
    {
        protected internal PgSchemasQuery(Bdn connection)
            : base(BuildSql(connection), connection)
        {
        }

        private static string BuildSql(Bdn connection)
        {
            Xrd g = new Xrd("SELECT ");
            g.Nx("current_database() AS catalog_name,\n");
            g.Nx("n.nspname AS schema_name\n");
            g.Nx("FROM pg_catalog.pg_namespace n\n");
            g.Nx("WHERE ");

            g = Bon.B(g, "n.nspname");

            string[] oids = connection.qE();
            string[] included, excluded;
            string sql;
            // The USAGE privilege filter is added only when the connection supplies at least one
            // privilege restriction. A null or empty array leaves the schema list unfiltered.
            if (oids != null && oids.Length > 0)
            {
                Bon.Y(g, "n.oid");
            }

            // Each list is joined with " AND " because at least the condition from Bon.B is
            // already in the WHERE clause.
            included = connection.qv();
            if (included != null)
            {
                Bon.Y(g.Nx(" AND "), "n.", included, true);
            }

            excluded = connection.qI();
            if (excluded != null)
            {
                Bon.Y(g.Nx(" AND "), "n.", excluded, false);
            }

            sql = g.ToString();
            return sql;
        }

        /// <summary>
        /// Returns one JaP per schema row, pairing the current database name with the schema name
        /// and passing null as the third value.
        /// </summary>
        public JaP[] ReadSchemas()
        {
            xe(-1);
            JhP<JaP> schemas = new JhP<JaP>();

            while (xh())
            {
                string catalog = (string)I(0);
                string schema = (string)I(1);
                JaP schemaInfo = new JaP(catalog, schema, null);
                schemas.Add(schemaInfo);
            }

            JaP[] result = schemas.v();
            return result;
        }
    }

    /// <summary>
    /// Lists relations of the requested relkinds, one row each, with catalog, schema, name, a type
    /// label, an updatable flag and the pg_class comment, in ordinals 0 to 5 as ReadTables reads
    /// them.
    /// </summary>
    internal sealed class PgTablesQuery : Bon
    {
        protected internal PgTablesQuery(string schema, string table, Bdn connection, JhP<string> kinds)
            : base(BuildSql(connection, schema, table, kinds), connection)
        {
        }

        private static string BuildSql(Bdn connection, string schema, string table, JhP<string> kinds)
        {
            Xrd o = new Xrd("SELECT current_database() AS table_catalog, ");
            o.Nx("nc.nspname AS table_schema, ");
            o.Nx("c.relname AS table_name, ");
            // The CASE branches are tested in order. An ordinary table ('r') is labelled TABLE
            // even inside a temporary schema, and only other kinds there get LOCAL TEMPORARY.
            o.Nx("(CASE WHEN (c.relkind = 'r') THEN '").Nx("TABLE").Nx("' ");
            bool separatorNeeded;
            string kind;
            string[] included, excluded, oids;
            bool hasForeignTables;
            string sql;
            // The '!' escape makes each underscore literal, so only schema names that begin with
            // "pg_temp_" match, not names with any character in those places.
            o.Nx("WHEN (nc.nspname ~~ like_escape('pg!_temp!_%'::text, '!'::text)) THEN 'LOCAL TEMPORARY' ");
            if (BhC.A)
            {
                // When BhC.A holds, materialized views are told apart from plain views by testing
                // the pg_get_viewdef text with a case-insensitive regular expression instead of by
                // relkind 'm'.
                o.Nx("WHEN c.relkind = 'v' THEN CASE WHEN pg_get_viewdef(c.oid) ~* '\\\\s*CREATE\\\\s+MATERIALIZED\\\\s+VIEW.*' THEN '").Nx("MATERIALIZED VIEW").Nx("' ELSE '").Nx("VIEW").Nx("' END ");
            }
            else
            {
                o.Nx("WHEN (c.relkind = 'v') THEN '").Nx("VIEW").Nx("' ");
                o.Nx("WHEN (c.relkind = 'm') THEN '").Nx("MATERIALIZED VIEW").Nx("' ");
            }
            o.Nx("WHEN (c.relkind = 'f') THEN '").Nx(Bon.p).Nx("' ");
            // relkind 'p' is a partitioned table, labelled PARTITION here. ReadTables can later
            // fold it into TABLE.
            o.Nx("WHEN (c.relkind = 'p') THEN '").Nx("PARTITION").Nx("' ");
            o.Nx("ELSE NULL::text END) AS table_type, ");
            if (BhC.A)
            {
                o.Nx("(CASE WHEN c.relkind NOT IN ('v') THEN 'YES' ");
            }
            else
            {
                // This branch reads v.is_updatable, which exists only because the
                // information_schema.views join is added under the same condition on BhC.A.
                o.Nx("(CASE WHEN v.is_updatable='YES' OR c.relkind NOT IN ('v') THEN 'YES' ");
            }
            o.Nx(" ELSE 'NO' END) AS is_updatable, ");
            o.Nx("obj_description(c.oid, 'pg_class')\n");
            o.Nx("FROM ((pg_namespace nc JOIN pg_class c ON nc.oid = c.relnamespace");
            // When connection.ED() is at least 10 and yv() is false, individual partitions
            // (relispartition) are left out, so only their parent relation is listed.
            if (!(connection.ED() < 10 || connection.yv()))
            {
                o.Nx(" AND c.relispartition = false");
            }
            o.Nx(") ");
            if (!BhC.A)
            {
                o.Nx("LEFT JOIN information_schema.views v ON (v.table_schema = nc.nspname AND v.table_name = c.relName AND c.relkind IN ('v'))");
            }
            // Each entry of kinds is written verbatim and separated by commas, so entries must
            // already be quoted SQL literals such as "'r'", which is also the form the later check
            // for "'f'" expects. With an empty kinds list the text is an empty "IN ()".
            o.Nx(")\nWHERE c.relkind IN ").Nx("(");
            separatorNeeded = false;
            XrJ<string> enumerator = kinds.G();

            try
            {
                while (enumerator.MoveNext())
                {
                    kind = enumerator.Current;
                    if (separatorNeeded)
                    {
                        o.Nx(",");
                    }
                    o.Nx(kind);
                    separatorNeeded = true;
                }
            }
            finally
            {
                // This finally block does what a foreach loop would do: it disposes the enumerator
                // only when it implements IDisposable, even if a step threw.
                System.IDisposable disposable = enumerator as System.IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            o.Nx(")");
            o.Nx(" AND ");

            o = Bon.B(o, "nc.nspname");

            if (!ve.gF(schema))
            {
                Bon.Q(o.Nx(" AND "), "nc.nspname", schema, "");
            }

            included = connection.qv();
            if (included != null)
            {
                Bon.Y(o.Nx(" AND "), "nc.", included, true);
            }

            excluded = connection.qI();
            if (excluded != null)
            {
                Bon.Y(o.Nx(" AND "), "nc.", excluded, false);
            }

            // A table name filter takes precedence; the connection's privilege restrictions
            // (has_table_privilege) apply only when no table name is given.
            if (!ve.gF(table))
            {
                Bon.Q(o.Nx(" AND "), "c.relname", table, "");
            }
            else
            {
                oids = connection.qE();
                if (oids != null && oids.Length > 0)
                {
                    Bon.H(o, "c.oid", oids);
                }
            }

            // When BhC.A holds and kinds includes foreign tables, a second SELECT is joined by
            // UNION ALL. Its six columns line up with the main query, and the same Bon.p label is
            // used as the type.
            if (BhC.A)
            {
                hasForeignTables = false;
                enumerator = kinds.G();

                try
                {
                    while (enumerator.MoveNext())
                    {
                        kind = enumerator.Current;

                        if (kind.Equals("'f'"))
                        {
                            hasForeignTables = true;
                            break;
                        }
                    }
                }
                finally
                {
                    System.IDisposable disposable = enumerator as System.IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }

                if (hasForeignTables)
                {
                    o.Nx("\nUNION ALL (\n");
                    o.Nx("SELECT current_database() AS table_catalog, ");
                    o.Nx("et.schemaname AS table_schema, et.tablename AS table_name, ");
                    o.Nx("'").Nx(Bon.p).Nx("' AS table_type, 'YES' AS is_updatable, '' AS description\n");

                    // "WHERE 1=1" lets each optional filter below start with " AND ". Only the
                    // schema and table arguments narrow this branch; the connection's include,
                    // exclude and privilege lists are not added here.
                    o.Nx("FROM SVV_EXTERNAL_TABLES AS et WHERE 1=1\n");

                    if (!ve.gF(schema))
                    {
                        Bon.Q(o.Nx(" AND "), "schemaname", schema, "et.");
                    }

                    if (!ve.gF(table))
                    {
                        Bon.Q(o.Nx(" AND "), "tablename", table, "et.");
                    }

                    o.Nx(")");
                }
            }

            sql = o.ToString();
            return sql;
        }

        /// <summary>
        /// Turns each row into a Jar. The property list holds name and value in alternate entries,
        /// so "IsUpdateable" is followed by its 'YES' or 'NO' value.
        /// </summary>
        public Jar[] ReadTables(bool keepNativeTypes)
        {
            xe(-1);
            JhP<Jar> tables = new JhP<Jar>();

            while (xh())
            {
                string catalog = (string)I(0);
                string schema = (string)I(1);
                string name = (string)I(2);
                string type = (string)I(3);
                string isUpdatable = (string)I(4);
                string description = (string)I(5);
                JhP<string> properties = new JhP<string>();
                properties.Add("IsUpdateable");
                properties.Add(isUpdatable);
                string tableType = type;
                Jar tableInfo;
                // When keepNativeTypes is false, the ve.kR checks map MATERIALIZED VIEW to VIEW,
                // and both PARTITION and the Bon.p label to TABLE. Any other label, including
                // LOCAL TEMPORARY, is kept as it is.
                if (!keepNativeTypes)
                {
                    if (ve.kR(type, "MATERIALIZED VIEW"))
                    {
                        tableType = "VIEW";
                    }
                    else if (ve.kR(type, "PARTITION"))
                    {
                        tableType = "TABLE";
                    }
                    else if (ve.kR(type, Bon.p))
                    {
                        tableType = "TABLE";
                    }
                }
                // A null pg_class comment is passed on as an empty string.
                tableInfo = new Jar(catalog, schema, name, tableType, "", description == null ? "" : description, false, properties);
                tables.Add(tableInfo);
            }

            Jar[] result = tables.v();
            return result;
        }
    }

    internal sealed class PgProceduresQuery : Bon
    {
        /// <summary>
        /// Both lists hold one name and value pair. They are built once and shared: the same
        /// CursorProperties instance is given to every cursor parameter, so callers must not change
        /// it.
        /// </summary>
        private static JhP<string> CursorProperties;

        private static JhP<string> RecordProperties;

        static PgProceduresQuery()
        {
            CursorProperties = new JhP<string>();
            CursorProperties.Add("iscursor");
            CursorProperties.Add("yes");
            RecordProperties = new JhP<string>();
            RecordProperties.Add("isrecord");
            RecordProperties.Add("yes");
        }

        protected internal PgProceduresQuery(string schema, string procedure, Bdn connection)
            : base(BuildSql(schema, procedure, connection), connection)
        {
        }

        private static string BuildSql(string schema, string procedure, Bdn connection)
        {
            // The selected columns depend on the version values, and ReadProcedures repeats the
            // same checks to find them. For major 9 the columns run 0 to 11 with no prokind. For
            // 8.0 only proargnames is added, at ordinal 9. For 11 and later prokind sits at 12.
            int majorVersion = connection.ED();
            int minorVersion = connection.Ew();
            Xrd ab = new Xrd("SELECT current_database(), n.nspname, p.proname, pronargs, proretset, p.prorettype, proargtypes, p.prosrc, n.oid");
            bool hasSchemaFilter, hasNameFilter;
            string[] included, excluded;
            string sql;
            if (majorVersion >= 8)
            {
                ab.Nx(", proargnames");

                // proargmodes and proallargtypes are skipped only when the major value is at most
                // 8 and the minor value is 0.
                if (!(majorVersion <= 8 && minorVersion < 1))
                {
                    ab.Nx(", proargmodes, proallargtypes");
                }
            }
            if (majorVersion >= 11)
            {
                ab.Nx(", prokind");
            }
            ab.Nx("\nFROM    pg_catalog.pg_namespace n\n").Nx("JOIN    pg_catalog.pg_proc p\n").Nx("ON      p.pronamespace = n.oid\n");
            // These flags record whether a WHERE has been written, so each later filter picks
            // "WHERE " or " AND " and the clause stays valid in every combination.
            hasSchemaFilter = false;
            hasNameFilter = false;
            // An explicit schema argument replaces the include and exclude lists. The lists only
            // take effect when no schema is given.
            if (!ve.gF(schema))
            {
                Bon.Q(ab.Nx("WHERE "), "nspname", schema, "n.");
                hasSchemaFilter = true;
            }
            else
            {
                included = connection.qv();
                if (included != null)
                {
                    Bon.Y(ab.Nx("WHERE "), "n.", included, true);
                    hasSchemaFilter = true;
                }

                excluded = connection.qI();
                if (excluded != null)
                {
                    Bon.Y(ab.Nx(hasSchemaFilter ? " AND " : "WHERE "), "n.", excluded, false);
                    hasSchemaFilter = true;
                }
            }

            if (!ve.gF(procedure))
            {
                Bon.Q(ab.Nx(hasSchemaFilter ? " AND " : "WHERE "), "proname", procedure, "p.");
                hasNameFilter = true;
            }

            // From major 11, prokind limits the result to functions ('f') and procedures ('p'),
            // leaving out aggregates and window functions.
            if (majorVersion >= 11)
            {
                ab.Nx(hasSchemaFilter || hasNameFilter ? " AND " : "WHERE ");
                ab.Nx("p.prokind IN ('f', 'p')");
            }

            sql = ab.ToString();
            return sql;
        }

        /// <summary>
        /// Builds one Jae per routine and, for each, hands the routine and its parameter array to
        /// parameters.qS. Parameters are numbered from 1: first an optional return entry, then the
        /// arguments in order, then any result set columns.
        /// </summary>
        public Jae[] ReadProcedures(XKu<Jae, Jay[]> parameters)
        {
            xe(-1);
            JhP<Jae> procedures = new JhP<Jae>();

            try
            {
                while (xh())
                {
                    string catalog = (string)I(0);
                    string schema = (string)I(1);
                    string name = (string)I(2);
                    int argumentCount = (int)this.im(3, 11);
                    bool returnsSet = (bool)this.im(4, 3);
                    string returnTypeOid = (string)this.im(5, 16);
                    bool isProcedure = false;
                    // proargtypes is a space-separated list of type oids covering input arguments
                    // only. Its names go into an array sized by pronargs, whose entries start as
                    // null.
                    string argumentTypes = (string)xg(6);
                    string source = (string)xg(7);
                    string namespaceOid = (string)this.im(8, 16);
                    string[] argumentNames = null;
                    int[] argumentModes = null;
                    string[] argumentTypeNames = ResolveTypeNames(argumentTypes, new string[argumentCount], true);
                    int majorVersion = this.H().ED();
                    if (majorVersion >= 8)
                    {
                        // The same version test as in BuildSql guards ordinals 10 and 11.
                        // proallargtypes also lists OUT arguments, so argumentCount is reset to
                        // its length. When it is empty the input type names are kept as the
                        // default.
                        if (!(majorVersion <= 8 && this.H().Ew() < 1))
                        {
                            string modes = (string)xg(10);
                            string allTypes = (string)xg(11);
                            argumentTypeNames = ResolveTypeNames(allTypes, argumentTypeNames, false);
                            argumentCount = argumentTypeNames.Length;
                            argumentModes = ParseArgumentModes(argumentCount, modes);
                        }
                        else
                        {
                            argumentModes = DefaultArgumentModes(argumentCount);
                        }

                        // ParseArgumentNames returns at least argumentCount names, so the argument
                        // loop below can index it safely.
                        string names = (string)xg(9);
                        argumentNames = ParseArgumentNames(argumentCount, names);
                    }

                    if (majorVersion >= 11)
                    {
                        string kind = (string)xg(12);
                        isProcedure = ve.kR(kind, "p");
                    }

                    // Before 8, or if nothing was parsed, arguments are named $1, $2 and so on and
                    // all get mode 1.
                    if (argumentNames == null)
                    {
                        argumentNames = DefaultArgumentNames(argumentCount);
                    }

                    if (argumentModes == null)
                    {
                        argumentModes = DefaultArgumentModes(argumentCount);
                    }

                    string returnType = this.H().z(returnTypeOid, true);
                    // -99 is used when ve.gF holds for the type name; otherwise the name goes to
                    // Bor.j with -1.
                    int returnDataType = ve.gF(returnType) ? -99 : Bor.j(returnType, -1);
                    JhP<Jay> procedureParameters = new JhP<Jay>();
                    JhP<Jay> resultColumns = null;
                    int position = 1;
                    Jay parameter;
                    JyP[] columns = null;

                    // For a set-returning function whose return type gives -99, the columns of
                    // that type are looked up through this.H().LL. An exception there is
                    // swallowed, leaving columns null, which leads to the single "returnSet" entry
                    // instead.
                    if (returnsSet && returnDataType == -99)
                    {
                        try
                        {
                            try
                            {
                                columns = this.H().LL(schema, System.Convert.ToString(returnTypeOid));
                            }
                            catch (System.Exception)
                            {
                            }

                            if (columns != null && columns.Length > 0)
                            {
                                resultColumns = new JhP<Jay>();
                                // Result columns are numbered after the arguments without moving
                                // position. With position 1 and two arguments the arguments take 1
                                // and 2 and the columns start at 3, matching the order they are
                                // added in below.
                                int columnPosition = position + argumentCount;
                                foreach (JyP column in columns)
                                {
                                    string columnType = column.Kh("native type");
                                    parameter = CreateParameter(columnPosition++, catalog, schema, name, column.E(), column.W(), 3, columnType);
                                    resultColumns.Add(parameter);
                                }
                            }
                            else
                            {
                                parameter = CreateParameter(position++, catalog, schema, name, "returnSet", returnDataType, 3, returnType);
                                procedureParameters.Add(parameter);
                            }
                        }
                        finally
                        {
                            // this.H().Eb() runs after the column lookup whether or not it threw,
                            // and again once the whole row loop ends.
                            this.H().Eb();
                        }
                    }
                    else if (!ve.kR(returnType, "void"))
                    {
                        if (!ve.kR(returnType, "record"))
                        {
                            parameter = CreateParameter(position++, catalog, schema, name, "returnValue", returnDataType, 5, returnType);
                            procedureParameters.Add(parameter);
                        }
                    }

                    string procedureType = isProcedure ? "PROCEDURE" : "FUNCTION";

                    // Each argument gets its resolved native type, name and mode. A type name for
                    // which ve.gF holds, such as a null entry left by a failed oid lookup, gives
                    // data type -99.
                    for (int i = 0; i < argumentCount; i++)
                    {
                        string nativeType = argumentTypeNames[i];
                        int dataType = ve.gF(nativeType) ? -99 : Bor.j(nativeType, -1);
                        parameter = CreateParameter(position++, catalog, schema, name, argumentNames[i], dataType, argumentModes[i], nativeType);
                        procedureParameters.Add(parameter);
                    }

                    if (resultColumns != null)
                    {
                        XrJ<Jay> columnEnumerator = resultColumns.G();
                        try
                        {
                            while (columnEnumerator.MoveNext())
                            {
                                Jay resultColumn = columnEnumerator.Current;
                                procedureParameters.Add(resultColumn);
                            }
                        }
                        finally
                        {
                            System.IDisposable disposable = columnEnumerator as System.IDisposable;
                            if (disposable != null)
                            {
                                disposable.Dispose();
                            }
                        }
                    }

                    JhP<string> properties = new JhP<string>();
                    if (ve.kR(returnType, "record"))
                    {
                        XrJ<string> propertyEnumerator = RecordProperties.G();

                        try
                        {
                            while (propertyEnumerator.MoveNext())
                            {
                                string property = propertyEnumerator.Current;
                                properties.Add(property);
                            }
                        }
                        finally
                        {
                            System.IDisposable disposable = propertyEnumerator as System.IDisposable;
                            if (disposable != null)
                            {
                                disposable.Dispose();
                            }
                        }
                    }

                    // The namespace oid is added as an "nsOid" pair after any record pair, so the
                    // list is always read as alternating names and values.
                    properties.Add("nsOid");
                    properties.Add(namespaceOid);
                    Jae procedureInfo = new Jae(catalog, schema, name, procedureType, source, (System.Collections.Generic.IList<string>)properties);
                    procedures.Add(procedureInfo);
                    parameters.qS(procedureInfo, procedureParameters.v());
                }
            }
            finally
            {
                this.H().Eb();
            }

            Jae[] result = procedures.v();
            return result;
        }

        private Jay CreateParameter(int position, string catalog, string schema, string procedure, string name, int dataType, int direction, string nativeType)
        {
            string nameFormat = "[{0}].[{1}].[{2}].[@{3}]";
            string fullName;
            int size, scale, precision;
            string typeName;
            bool isCursor;
            Jay parameter;
            string[] nameParts = new string[4];
            nameParts[0] = catalog;
            nameParts[1] = schema;
            nameParts[2] = procedure;
            nameParts[3] = name;
            fullName = ve.Xw(nameFormat, nameParts);
            size = Co.H(dataType);
            scale = Co.n(dataType);
            precision = Co.O(Co.v(dataType, size), size);
            typeName = Co.Q(dataType);
            // Only a native type of refcursor gets the shared CursorProperties list; every other
            // parameter gets null.
            isCursor = ve.kR(nativeType, "refcursor");
            parameter = new Jay(position, fullName, catalog, schema, procedure, name, direction, dataType, size, precision, scale, true, false, typeName, "", isCursor ? CursorProperties : null);
            return parameter;
        }

        /// <summary>
        /// Parses a "{a,b,c}" array literal. Empty entries become $1, $2 and so on, counted among
        /// the unnamed entries only. For example, "{x,,y,}" gives x, $1, y, $2. The result holds at
        /// least count entries.
        /// </summary>
        private string[] ParseArgumentNames(int count, string names)
        {
            if (ve.gF(names))
            {
                return DefaultArgumentNames(count);
            }

            if (!(names.StartsWith("{") && names.EndsWith("}")))
            {
                return DefaultArgumentNames(count);
            }

            names = Xrg.j(names, 1, names.Length - 1);

            if (ve.gF(names))
            {
                return DefaultArgumentNames(count);
            }

            string[] parts = ve.XJ(names, ",");
            if (parts == null)
            {
                return DefaultArgumentNames(count);
            }

            // Names past the end of the array are numbered too. For count 3 and "{a}" the result
            // is a, $1, $2. A longer array raises the count instead, so no name is dropped.
            count = System.Math.Max(count, parts.Length);
            string[] result = new string[count];
            int unnamedIndex = 1;

            for (int i = 0; i < count; i++)
            {
                string name = i < parts.Length ? parts[i] : "";

                if (ve.gF(name))
                {
                    name = "$" + unnamedIndex++;
                }

                result[i] = name;
            }

            return result;
        }

        /// <summary>
        /// Returns "$1" up to "$count"; a count of 0 gives an empty array.
        /// </summary>
        private string[] DefaultArgumentNames(int count)
        {
            string[] names = new string[count];

            for (int i = 1; i <= count; i++)
            {
                names[i - 1] = "$" + i;
            }

            return names;
        }

        /// <summary>
        /// Turns a list of type oids into type names. With spaceSeparated the text is a list like
        /// "23 25"; otherwise it must be an array literal like "{23,25,1043}". Empty or malformed
        /// input returns defaultNames unchanged.
        /// </summary>
        private string[] ResolveTypeNames(string typeOids, string[] defaultNames, bool spaceSeparated)
        {
            if (ve.gF(typeOids))
            {
                return defaultNames;
            }

            string[] oids = null;
            if (spaceSeparated)
            {
                oids = ve.XJ(typeOids, " ");
            }
            else
            {
                if (!(typeOids.StartsWith("{") && typeOids.EndsWith("}")))
                {
                    return defaultNames;
                }
                typeOids = Xrg.j(typeOids, 1, typeOids.Length - 1);
                if (ve.gF(typeOids))
                {
                    return defaultNames;
                }
                oids = ve.XJ(typeOids, ",");
            }

            if (oids == null)
            {
                return defaultNames;
            }

            // The result has one entry per oid, not the length of defaultNames, which is why the
            // caller re-reads its length.
            string[] names = new string[oids.Length];

            for (int i = 0; i < oids.Length; i++)
            {
                // An exception for one oid is swallowed and leaves that entry null, so one unknown
                // type does not stop the others from resolving.
                try
                {
                    string oid = oids[i];
                    string typeName = this.H().z(oid, true);
                    names[i] = typeName;
                }
                catch (System.Exception)
                {
                }
            }

            return names;
        }

        /// <summary>
        /// Maps each letter of a proargmodes literal to a code: 'i' gives 1, 'b' gives 2, 'o' gives
        /// 4 and 't' gives 5, the same code the return value entry uses. Any other letter, such as
        /// 'v', gives 0.
        /// </summary>
        private int[] ParseArgumentModes(int count, string modes)
        {
            if (ve.gF(modes))
            {
                return DefaultArgumentModes(count);
            }

            if (!(modes.StartsWith("{") && modes.EndsWith("}")))
            {
                return DefaultArgumentModes(count);
            }

            modes = Xrg.j(modes, 1, modes.Length - 1);

            if (ve.gF(modes))
            {
                return DefaultArgumentModes(count);
            }

            string[] parts = ve.XJ(modes, ",");
            if (parts == null)
            {
                return DefaultArgumentModes(count);
            }

            // The result length follows the array, not the count argument. For "{i,o,t}" the
            // result is 1, 4, 5 even if count was 1.
            count = parts.Length;
            int[] result = new int[count];

            for (int i = 0; i < count; i++)
            {
                int mode = 0;

                if (ve.kR(parts[i], "i"))
                {
                    mode = 1;
                }
                else if (ve.kR(parts[i], "o"))
                {
                    mode = 4;
                }
                else if (ve.kR(parts[i], "b"))
                {
                    mode = 2;
                }

                // This check stands apart from the chain above, so a 't' entry always ends as 5.
                if (ve.kR(parts[i], "t"))
                {
                    mode = 5;
                }

                result[i] = mode;
            }

            return result;
        }

        /// <summary>
        /// Gives every argument code 1, the same code ParseArgumentModes assigns to 'i'.
        /// </summary>
        private int[] DefaultArgumentModes(int count)
        {
            int[] modes = new int[count];

            for (int i = 0; i < count; i++)
            {
                modes[i] = 1;
            }

            return modes;
        }
    }

    /// <summary>
    /// Lists foreign key column pairs, one row per referencing column, with both sides' schema,
    /// table and column, the constraint names, a deferrability code and the key sequence.
    /// </summary>
    internal sealed class PgForeignKeysQuery : Bon
    {
        private static string BuildSql(Bdn connection, string schema, string table, bool foreignSide)
        {
            Xrd o = new Xrd("SELECT current_database(), ");
            // These names come from the derived table T built below, so the outer SELECT only
            // renames nothing and adds the computed key sequence as the eleventh column.
            o.Nx("pkschema, pktable, pkcolumn, fkschema, fktable, fkcolumn, fkname, pkname, deff, ");
            // Turns key_pos from a character offset into a 1-based key sequence by counting the
            // spaces up to and including it. For example, in " 3 5 " column 5 sits at offset 3,
            // with 2 spaces in substr(...,1,3), giving 2.
            o.Nx("(length(substr(fconkey, 1, key_pos)) - length(replace(substr(fconkey, 1, key_pos), ' ', ''))) ");
            o.Nx("FROM (SELECT ");
            o.Nx("pkns.nspname pkschema, pkc.relname pktable, pkcol.attname pkcolumn, ");
            o.Nx("fkns.nspname fkschema, fkc.relname fktable, fkcol.attname fkcolumn, ");
            o.Nx("fkcnstr.conname fkname, pkcnstr.conname pkname, ");
            // Deferrable and initially deferred gives 5, deferrable only gives 6, and anything
            // else gives 7.
            o.Nx("CASE WHEN fkcnstr.condeferrable AND fkcnstr.condeferred THEN 5 WHEN fkcnstr.condeferrable THEN 6 ELSE 7 END deff, ");
            o.Nx("key_pos, ");
            o.Nx("rpad(lpad(array_to_String(fkcnstr.conkey, ' '),length(array_to_String(fkcnstr.conkey, ' '))+1),length(array_to_String(fkcnstr.conkey, ' '))+2) fconkey ");
            o.Nx("FROM pg_constraint fkcnstr ");
            o.Nx("JOIN pg_class pkc ON fkcnstr.confrelid = pkc.oid ");
            o.Nx("JOIN pg_namespace pkns ON pkns.oid = pkc.relnamespace ");
            o.Nx("JOIN pg_attribute  pkcol ON pkcol.attrelid = pkc.oid ");
            o.Nx("JOIN pg_class fkc  ON (fkcnstr.conrelid = fkc.oid AND fkcnstr.contype='f') ");
            o.Nx("JOIN pg_namespace  fkns ON fkns.oid = fkc.relnamespace ");
            o.Nx("JOIN pg_attribute  fkcol ON fkcol.attrelid = fkc.oid ");
            // key_pos runs over 1 to 32. A row is kept when both the referencing column and the
            // referenced column are found by strpos at that same offset in their space-padded key
            // lists, which pairs the columns of one constraint. Offsets beyond 32 are not tried.
            o.Nx("JOIN pg_catalog.generate_series(1, 32) key_pos ON ");
            o.Nx("     strpos(rpad(lpad(array_to_String(fkcnstr.conkey, ' '),length(array_to_String(fkcnstr.conkey, ' '))+1),length(array_to_String(fkcnstr.conkey, ' '))+2), rpad(lpad(fkcol.attnum::text,length(fkcol.attnum::text)+1),length(fkcol.attnum::text)+2))=key_pos ");
            o.Nx(" AND strpos(rpad(lpad(array_to_String(fkcnstr.confkey, ' '),length(array_to_String(fkcnstr.confkey, ' '))+1),length(array_to_String(fkcnstr.confkey, ' '))+2), rpad(lpad(pkcol.attnum::text,length(pkcol.attnum::text)+1),length(pkcol.attnum::text)+2))=key_pos ");
            // Joins the referenced table's primary key constraint only to supply pkname; a
            // referenced table with no primary key yields no rows.
            o.Nx(" JOIN pg_constraint pkcnstr ON pkcnstr.conrelid = pkc.oid AND pkcnstr.contype IN ('p') ");
            // Both tables must be ordinary ('r') or foreign ('f') relations.
            o.Nx("WHERE pkc.relkind IN ('r', 'f') AND fkc.relkind IN ('r', 'f') ");
            o.Nx(" AND (");

            o = Bon.B(o, "pkns.nspname");

            o.Nx(") AND (");

            o = Bon.B(o, "fkns.nspname");

            o.Nx(") ");

            string[] included, excluded, oids;
            string sql;

            // foreignSide picks which end the schema and table arguments narrow: the referencing
            // table when true, the referenced table otherwise.
            if (!ve.gF(schema))
            {
                Bon.Q(o.Nx(" AND "), foreignSide ? "fkns.nspname" : "pkns.nspname", schema, "");
            }

            // Include and exclude lists apply to both ends, so a key is listed only when both of
            // its schemas pass.
            included = connection.qv();
            if (included != null)
            {
                Bon.Y(o.Nx(" AND "), "pkns.", included, true);
                Bon.Y(o.Nx(" AND "), "fkns.", included, true);
            }

            excluded = connection.qI();
            if (excluded != null)
            {
                Bon.Y(o.Nx(" AND "), "pkns.", excluded, false);
                Bon.Y(o.Nx(" AND "), "fkns.", excluded, false);
            }

            // As in PgTablesQuery, a table name takes precedence. Privilege restrictions are
            // applied to both tables only when no table name is given.
            if (!ve.gF(table))
            {
                Bon.Q(o.Nx(" AND "), foreignSide ? "fkc.relname" : "pkc.relname", table, "");
            }
            else
            {
                oids = connection.qE();

                if (oids != null && oids.Length > 0)
                {
                    Bon.H(o, "pkc.oid", oids);
                    Bon.H(o, "fkc.oid", oids);
                }
            }

            // Closes the derived table opened after FROM, so every filter above sits inside it and
            // the outer SELECT sees only rows that passed.
            o.Nx(") T");

            sql = o.ToString();

            return sql;
        }

        /// <summary>
        /// Creates one Jaq per row and passes each to keys.L. The current database name is used as
        /// the catalog for both ends.
        /// </summary>
        public Jaq[] ReadForeignKeys()
        {
            xe(-1);
            zv keys = new zv();

            while (xh())
            {
                string catalog = (string)I(0);
                string pkSchema = (string)I(1);
                string pkTable = (string)I(2);
                string pkColumn = (string)I(3);
                string fkSchema = (string)I(4);
                string fkTable = (string)I(5);
                string fkColumn = (string)I(6);
                string fkName = (string)I(7);
                string pkName = (string)I(8);
                int deferrability = Bon.M(System.Convert.ToString(I(9)), 0);
                int keySequence = Bon.M(System.Convert.ToString(I(10)), 1);
                // The sequence from the outer SELECT is cast to short. With at most 32 offsets its
                // value stays far inside that range.
                keys.L(new Jaq((short)keySequence, catalog, pkSchema, pkTable, pkColumn, catalog, fkSchema, fkTable, fkColumn, pkName, fkName, deferrability, null));
            }

            Jaq[] result = keys.p();
            return result;
        }

        /// <summary>
        /// BuildSql runs in the base initializer, so every argument it needs is passed through
        /// rather than read from fields.
        /// </summary>
        public PgForeignKeysQuery(string schema, string table, bool foreignSide, Bdn connection)
            : base(BuildSql(connection, schema, table, foreignSide), connection)
        {
        }
    }
}
