/*
 * Builds an executable QueryStatement from a command type code and command text, or throws when no
 * statement fits. CreateFilter turns code 1 text into parsed queries and code 4 text into a stored
 * procedure call, then attaches the connection and the first query to the result. For code 1, each
 * parsed query goes through BuildCommand, which tests the query's accessors and the connection's
 * settings in a fixed order and picks the first command class that matches. The private predicates
 * classify a query by its table name or by a lone SCOPE_IDENTITY call, for use in that chain.
 */
namespace QueryEngine
{
    using System;

    internal class CommandFactory : IFilterFactory
    {
        /// <summary>
        /// The value of c picks how d is read: 1 parses d into queries, 4 treats d as a procedure
        /// call. Any other value leaves statement null and ends in the invalid-statement error
        /// below. The first parsed query is kept in left and later attached to the returned
        /// statement.
        /// </summary>
        public QueryStatement CreateFilter(ConnectionBase b, int c, string d)
        {
            QueryStatement statement = null;
            // Read once here because it controls the error check further down: when offline is
            // true, a query's stored error is not thrown.
            bool flag = b.GetBoolSetting("offline", false);
            CacheQuery left = null;
            bool flag3 = c == 1;
            if (flag3)
            {
                CacheQuery[] array = CacheQuery.I(d);
                // One query is built directly. Several are each built by BuildCommand and wrapped
                // together. An empty array leaves statement null, so the error below is thrown.
                bool flag4 = array.Length == 1;
                if (flag4)
                {
                    left = array[0];
                    statement = this.BuildCommand(b, array[0]);
                }
                else
                {
                    bool flag5 = array.Length > 1;
                    if (flag5)
                    {
                        // Only the first query becomes the composite's query; the others live on
                        // inside their own built commands.
                        left = array[0];
                        QueryStatement[] array2 = new QueryStatement[array.Length];
                        for (int i = 0; i < array2.Length; i++)
                        {
                            array2[i] = this.BuildCommand(b, array[i]);
                        }
                        statement = new CompositeStatement(b, array2);
                    }
                }
            }
            else
            {
                bool flag6 = c == 4;
                if (flag6)
                {
                    statement = new StoredProcedureCommand();
                    // Text whose trimmed form starts with "{" and which ends with "}" is sliced
                    // from index 1 to one before the trimmed length, trimmed again and handed to
                    // CacheQuery.h. Any other text becomes an Exec query built from d unchanged.
                    bool flag7 = d != null && d.Length > 2 && d.Trim().StartsWith("{") && d.EndsWith("}");
                    if (flag7)
                    {
                        string text = StringUtil2.q(d.Trim(), 1, d.Trim().Length - 1).Trim();
                        left = CacheQuery.h(text);
                    }
                    else
                    {
                        left = new CacheQuery(d, null, QueryOperator.Exec);
                    }
                }
            }
            bool flag8 = statement == null;
            if (flag8)
            {
                // Reached for an unsupported c or for code 1 text that yields no queries.
                throw ErrorFactory.w("EvdeFenStatement", "Invalid statement for the command type specified. " + d, new object[0]);
            }
            // Unless offline is on or the connection allows passthrough, the value from E() is
            // thrown for any query that has one, except Exec queries.
            bool flag9 = !flag && !b.AllowPassthroughQuery();
            if (flag9)
            {
                bool flag10 = left != null && left.E() != null && left.y() != QueryOperator.Exec;
                if (flag10)
                {
                    throw left.E();
                }
            }
            statement.context = b;
            statement.query = left;
            statement.timeout = c;
            return statement;
        }

        /// <summary>
        /// The first test that matches wins, so the order of these branches sets their priority.
        /// For example, with allowupdategrams on and Tq() non-null, UpdategramCommand is chosen
        /// even if later accessors would also match. The system-table test comes before the offline
        /// test, so system-table queries still get MetadataCommand while offline, and offline sends
        /// every query not yet matched to a QueryExecutor on the schema cache's connection.
        /// </summary>
        public QueryStatement BuildCommand(ConnectionBase b, CacheQuery c)
        {
            bool flag = b.GetBoolSetting("offline", false);
            bool flag2 = b.GetBoolSetting("allowupdategrams", false);
            CacheManager cb = b.GetSchemaCache();
            QueryStatement result = null;
            if (flag2 && c.Tq() != null)
            {
                result = new UpdategramCommand();
            }
            else if (c.h() != null)
            {
                result = new NoOpCommand();
            }
            else if (c.TN() != null)
            {
                result = new ExecuteStatementCommand();
            }
            else if (c.Ty() != null)
            {
                result = new FileCleanupCommand();
            }
            else if (c.TB() != null)
            {
                result = new SchemaProbeCommand();
            }
            else if (c.TV() != null)
            {
                result = new CacheSelectCommand();
            }
            else if (c.TJ() != null)
            {
                result = new CacheTruncateCommand();
            }
            else if (c.Td() != null)
            {
                result = new LocalCacheQueryCommand();
            }
            else if (c.TE() != null)
            {
                result = new ClearConnectionsCommand();
            }
            else if (CommandFactory.IsSystemTableQuery(b, c))
            {
                result = new MetadataCommand();
            }
            else if (flag)
            {
                result = new QueryExecutor(cb.Connection);
            }
            else if (CommandFactory.IsCacheTableStatement(c))
            {
                result = new CacheCreateTableCommand();
            }
            else if (CommandFactory.IsTempTableStatement(c))
            {
                result = new SqliteConnectStep();
            }
            else if (c.TL() != null)
            {
                result = new CacheQueryCommand();
            }
            else if (c.q() != null)
            {
                result = new ExternalSourceOperation();
            }
            else if (c.B() != null)
            {
                // With B() present, RQ() takes priority, then a lone SCOPE_IDENTITY call with an
                // empty name, then "dual" in any case when IncludeDualTable is on, and
                // AutoCacheOperation takes the rest.
                if (c.B().RQ())
                {
                    result = new TableRowLoader();
                }
                else if (CommandFactory.IsScopeIdentityQuery(c, c.B().I()))
                {
                    result = new SchemaLoadStep();
                }
                else if (b.GetBoolSetting("IncludeDualTable", false) && c.B().I().ToLower().Equals("dual"))
                {
                    result = new DummyStatement();
                }
                else
                {
                    result = new AutoCacheOperation();
                }
            }
            else if (c.TC() != null)
            {
                result = new KeyedWriteOperation();
            }
            else if (c.TM() != null)
            {
                result = new ReadOperation();
            }
            else if (c.r() != null)
            {
                result = new SimpleWriteOperation();
            }
            else if (c.TT() != null)
            {
                result = new TableWriteOperation();
            }
            else if (c.Tp() != null)
            {
                result = new ParameterBindingCommand();
            }
            else if (c.Tf() != null)
            {
                result = new DirectCacheOperation();
            }
            else if (c.a() != null)
            {
                result = new ResourceStep();
            }
            else if (c.w() != null)
            {
                result = new SysTablesStep();
            }
            else if (c.TK() != null)
            {
                result = new SysTablesAltStep();
            }
            else if (b.GetBoolSetting("autocache", false))
            {
                result = new CacheQueryCommand();
            }
            else if (c.f())
            {
                result = new StoredProcedureCommand();
            }
            else if (b.GetBoolSetting("QueryPassthrough", false))
            {
                result = new CachedFetchStep();
            }
            // With no match, the query's own stored exception c.c is rethrown if present; only
            // otherwise is a generic error built that includes c.C().
            bool flag37 = result == null;
            if (flag37)
            {
                bool flag38 = c.c != null;
                if (flag38)
                {
                    throw c.c;
                }
                throw ErrorFactory.w("EvdeFenStatement", "Invalid statement for the command type specified. " + c.C(), new object[0]);
            }
            result.Initialize(b, c, 1);
            return result;
        }

        /// <summary>
        /// True only when B() exists, Hs rejects its name, and the name lowercased starts with
        /// "sys_" and SchemaHelper.IsSystemTable accepts it. For example, "SYS_Tables" becomes
        /// "sys_tables" before that check.
        /// </summary>
        private static bool IsSystemTableQuery(ConnectionBase b, CacheQuery c)
        {
            bool result;
            bool flag = c.B() != null;
            if (flag)
            {
                string text = c.B().I();
                bool flag2 = !MetadataHelper.Hs(text);
                if (flag2)
                {
                    text = text.ToLower();
                    bool flag3 = text.StartsWith("sys_");
                    if (flag3)
                    {
                        result = SchemaHelper.IsSystemTable(text);
                        return result;
                    }
                }
            }
            result = false;
            return result;
        }

        /// <summary>
        /// Needs an empty name and a Qg() list holding exactly one item, which must be a
        /// FunctionCall2 whose M() upper-cased is SCOPE_IDENTITY, so "scope_identity" also matches.
        /// </summary>
        private static bool IsScopeIdentityQuery(CacheQuery b, string c)
        {
            return c != null && c.Equals("") && b.B() != null && b.B().Qg().r() == 1 && b.B().Qg().E(0) is FunctionCall2 && b.B().Qg().E(0).M().ToUpper().Equals("SCOPE_IDENTITY");
        }

        /// <summary>
        /// False when T() or its name is null; otherwise the name decides, through
        /// SchemaHelper.IsCacheTable.
        /// </summary>
        private static bool IsCacheTableStatement(CacheQuery b)
        {
            bool result;
            bool flag = b.T() == null;
            if (flag)
            {
                result = false;
            }
            else
            {
                string text = b.T().I();
                result = (text != null && SchemaHelper.IsCacheTable(text));
            }
            return result;
        }

        /// <summary>
        /// Same shape as IsCacheTableStatement, but the name is tested with
        /// SchemaHelper.IsTempTable.
        /// </summary>
        private static bool IsTempTableStatement(CacheQuery b)
        {
            bool result;
            bool flag = b.T() == null;
            if (flag)
            {
                result = false;
            }
            else
            {
                string text = b.T().I();
                result = (text != null && SchemaHelper.IsTempTable(text));
            }
            return result;
        }
    }
}
