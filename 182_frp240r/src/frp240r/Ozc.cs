using System;

namespace frp240r
{
    internal sealed class Ozc : OzV
    {
        protected internal Ozc(string schemaPattern, string tablePattern, OGV connection, JMJ<string> tableKinds) : base(BuildQuery(connection, schemaPattern, tablePattern, tableKinds), connection)
        {
        }

        private static string BuildQuery(OGV connection, string schemaPattern, string tablePattern, JMJ<string> tableKinds)
        {
            OKc query = new OKc("SELECT current_database() AS table_catalog, ");
            query.NH("nc.nspname AS table_schema, ");
            query.NH("c.relname AS table_name, ");
            // Ordinary tables (relkind 'r') are matched first, so a table in a pg_temp_ schema
            // still reports TABLE; only other kinds in such schemas reach the LOCAL TEMPORARY
            // branch.
            query.NH("(CASE WHEN (c.relkind = 'r') THEN '").NH("TABLE").NH("' ");
            {
                // like_escape with '!' makes the underscores literal, so the pattern matches
                // schema names that begin with pg_temp_.
                query.NH("WHEN (nc.nspname ~~ like_escape('pg!_temp!_%'::text, '!'::text)) THEN 'LOCAL TEMPORARY' ");
                // With Olc.K set, materialized views are found among the relkind 'v' rows by
                // matching the view definition against CREATE MATERIALIZED VIEW; otherwise they
                // have their own relkind 'm'.
                if (Olc.K)
                {
                    query.NH("WHEN c.relkind = 'v' THEN CASE WHEN pg_get_viewdef(c.oid) ~* '\\\\s*CREATE\\\\s+MATERIALIZED\\\\s+VIEW.*' THEN '").NH("MATERIALIZED VIEW").NH("' ELSE '").NH("VIEW").NH("' END ");
                }
                else
                {
                    query.NH("WHEN (c.relkind = 'v') THEN '").NH("VIEW").NH("' ");
                    query.NH("WHEN (c.relkind = 'm') THEN '").NH("MATERIALIZED VIEW").NH("' ");
                }
                query.NH("WHEN (c.relkind = 'f') THEN '").NH(K).NH("' ");
                query.NH("WHEN (c.relkind = 'p') THEN '").NH("PARTITION").NH("' ");
                query.NH("ELSE NULL::text END) AS table_type, ");

                // When Olc.K is set, every view reports NO and the information_schema join below
                // is left out. Otherwise a view reports YES when information_schema.views marks it
                // updatable. The two Olc.K checks must stay paired, because the second branch
                // refers to the alias v.
                if (Olc.K)
                {
                    query.NH("(CASE WHEN c.relkind NOT IN ('v') THEN 'YES' ");
                }
                else
                {
                    query.NH("(CASE WHEN v.is_updatable='YES' OR c.relkind NOT IN ('v') THEN 'YES' ");
                }
                query.NH(" ELSE 'NO' END) AS is_updatable, ");

                query.NH("obj_description(c.oid, 'pg_class')\n");

                query.NH("FROM ((pg_namespace nc JOIN pg_class c ON nc.oid = c.relnamespace");
                // When connection.eT() is at least 10 (relispartition exists from PostgreSQL 10)
                // and connection.eZ() is false, partitions themselves are hidden and only their
                // parent tables remain.
                if (connection.eT() >= 10 && !connection.eZ())
                {
                    query.NH(" AND c.relispartition = false");
                }
                query.NH(") ");
                if (!Olc.K)
                {
                    query.NH("LEFT JOIN information_schema.views v ON (v.table_schema = nc.nspname AND v.table_name = c.relName AND c.relkind IN ('v'))");
                }
                query.NH(")\nWHERE c.relkind IN ").NH("(");
                bool needsSeparator = false;
                // Each kind is written into the IN list exactly as given, so callers pass quoted
                // literals such as 'r'. The Olc.K check below also compares against the quoted
                // form 'f'.
                foreach (string kind in tableKinds)
                {
                    if (needsSeparator)
                    {
                        query.NH(",");
                    }
                    query.NH(kind);
                    needsSeparator = true;
                }
                query.NH(")");
                query.NH(" AND ");
                query = u(query, "nc.nspname", connection.eS());
                if (!cJ.vm(schemaPattern))
                {
                    q(query.NH(" AND "), "nc.nspname", schemaPattern, "");
                }
                string[] includedSchemas = connection.eo();
                if (includedSchemas != null)
                {
                    B(query.NH(" AND "), "nc.", includedSchemas, true);
                }
                string[] excludedSchemas = connection.eS();
                if (excludedSchemas != null)
                {
                    B(query.NH(" AND "), "nc.", excludedSchemas, false);
                }
                // The connection's eU OID list is used only when no table pattern is given.
                if (!cJ.vm(tablePattern))
                {
                    q(query.NH(" AND "), "c.relname", tablePattern, "");
                }
                else
                {
                    string[] tableOids = connection.eU();
                    if (tableOids != null && tableOids.Length > 0)
                    {
                        B(query, "c.oid", tableOids);
                    }
                }

                if (Olc.K)
                {
                    // The external-table branch is added only when 'f' is among the requested
                    // kinds.
                    bool hasExternal = false;
                    
                    foreach(string kind in tableKinds)
                    {
                        if (kind.Equals("'f'"))
                        {
                            hasExternal = true;
                            break;
                        }
                    }

                    if (hasExternal)
                    {
                        query.NH("\nUNION ALL (\n");
                        query.NH("SELECT current_database() AS table_catalog, ");
                        query.NH("et.schemaname AS table_schema, et.tablename AS table_name, ");
                        query.NH("'").NH(K).NH("' AS table_type, 'YES' AS is_updatable, '' AS description\n");
                        // WHERE 1=1 lets each optional pattern filter start with AND. This branch
                        // applies only the schema and table patterns, not the connection's schema
                        // or OID lists.
                        query.NH("FROM SVV_EXTERNAL_TABLES AS et WHERE 1=1\n");

                        if (!cJ.vm(schemaPattern))
                        {
                            q(query.NH(" AND "), "schemaname", schemaPattern, "et.");
                        }
                        if (!cJ.vm(tablePattern))
                        {
                            q(query.NH(" AND "), "tablename", tablePattern, "et.");
                        }

                        query.NH(")");
                    }
                }
            }
            string sql = query.ToString();
            return (sql);
        }

        public TOX[] I(bool keepSubtypes)
        {
            FJ(-1);
            JMJ<TOX> tables = new JMJ<TOX>();
            while (Jv())
            {
                string catalog = (string)(d(0));
                string schema = (string)(d(1));
                string table = (string)(d(2));
                string tableType = (string)(d(3));
                string isUpdatable = (string)(d(4));
                string description = (string)(d(5));
                JMJ<string> properties = new JMJ<string>();
                properties.Add("IsUpdateable");
                properties.Add(isUpdatable);
                string reportedType = tableType;
                // Without keepSubtypes, MATERIALIZED VIEW is reported as VIEW, and both PARTITION
                // and the K label are reported as TABLE. LOCAL TEMPORARY and any other label pass
                // through unchanged.
                if (!keepSubtypes)
                {
                    if (cJ.DE(tableType, "MATERIALIZED VIEW"))
                    {
                        reportedType = "VIEW";
                    }
                    else if(cJ.DE(tableType, "PARTITION"))
                    {
                        reportedType = "TABLE";
                    }
                    else if(cJ.DE(tableType, K))
                    {
                        reportedType = "TABLE";
                    }
                    
                }
                TOX item = new TOX(catalog, schema, table, reportedType, "", (description == null) ? "" : description, false, properties);
                tables.Add(item);
            };
            TOX[] result = tables.W();
            return (result);
        }

    }
}
