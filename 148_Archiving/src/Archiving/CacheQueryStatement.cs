/*
 * Runs a query against a cache store and, when needed, rebuilds special function results on top of
 * plain column reads. Prepare records alias settings and, unless SetStore supplied a store,
 * creates a cache database that this statement owns and releases in Cleanup. Build runs the
 * statement directly unless its query block is a ColumnNode. In that case it resolves the
 * statement against a per-table column map, replaces special function calls with their arguments,
 * and shortens aliases. It then adds the cache schema and executes the result.
 * CommandResultBuilder finally recomputes the functions with CacheExpressionBuilder and a
 * CacheColumnResolver, so Validate and Prepare must have run before Build.
 */
namespace Archiving
{
    internal class CacheQueryStatement : CacheStatementBase
    {
        internal static readonly ICacheStore DefaultKeyMatcher = new CacheKeyMatcher();

        /// <summary>
        /// Shared with CacheExpressionBuilder: a call matching an entry is executed only through
        /// its arguments here and rebuilt from them afterwards, so both sides must see the same
        /// list.
        /// </summary>
        public static readonly string[] SpecialFunctions =
            new string[]
            {
                "JSON_EXTRACT", "JSON_AVG", "JSON_COUNT", "JSON_MAX", "JSON_MIN", "JSON_SUM", "XML_EXTRACT", "EXPR"
            };

        /// <summary>
        /// Read from the connection in Prepare; its A is the maximum alias length and its g, when
        /// false, turns on vowel removal in ApplyAliasLimit.
        /// </summary>
        private Frx aliasSettings;

        /// <summary>
        /// Created by Prepare only when no store is present; Cleanup calls WE on it and drops the
        /// reference.
        /// </summary>
        private ConnectionCore ownedStore;

        /// <summary>
        /// Takes precedence over ownedStore in GetStore and is never released by this class.
        /// </summary>
        private ConnectionCore externalStore;

        private SqlStatement resolvedStatement;

        /// <summary>
        /// Built once by GetReferenceMap and reused; ExecuteWithFunctions fails when it is null or
        /// empty.
        /// </summary>
        private KeyedStore<string, ColumnCollection> columnMap;

        /// <summary>
        /// Starts true and is not changed by the shown code, so column definitions are always
        /// attempted.
        /// </summary>
        private bool resolveColumnInfo = true;

        public CacheQueryStatement()
        {
        }

        /// <summary>
        /// Has to be called before Prepare to stop Prepare from creating an owned cache database.
        /// </summary>
        public void SetStore(ConnectionCore g)
        {
            this.externalStore = g;
        }

        /// <summary>
        /// Releases the owned store before base.Cleanup clears the shared request; an external
        /// store is left open.
        /// </summary>
        public override void Cleanup()
        {
            bool g = (this.ownedStore == null);
            if (!g)
            {
                this.ownedStore.WE();
            }

            this.ownedStore = null;
            base.Cleanup();
        }

        /// <summary>
        /// Builds the map once. For each table name in the statement, a missing catalog or schema
        /// falls back to the connection's cache catalog and schema. The table's column definitions
        /// come from the store. Tables with no columns (null or empty array) are left out, and keys
        /// are the table part H() in lower case.
        /// </summary>
        public override KeyedStore<string, ColumnCollection> GetReferenceMap()
        {
            bool ae = (this.columnMap == null);
            if (ae)
            {
                KeyedStore<string, ColumnCollection> g = new KeyedStore<string, ColumnCollection>();
                BufferList<ObjectName> h = NameValidator.X(this.statement.GetNode());
                BufferEnumerator<ObjectName> ag = h.M();
                try
                {
                    while (ag.MoveNext())
                    {
                        ObjectName o = ag.Current;

                        string p = o.V();
                        string t = o.n();
                        string v = o.H();
                        if (p == null)
                        {
                            p = this.connection.GetCacheCatalog();
                        }

                        if (t == null)
                        {
                            t = this.connection.GetCacheSchema();
                        }

                        ColumnDefinition[] w = this.GetStore().di(p, t, v, null);
                        ae = ((w == null) || (w.Length <= 0));
                        if (!ae)
                        {
                            g.e(o.H().ToLower(), new ColumnCollection(w));
                        }
                    }
                }
                finally
                {
                    if (ag != null)
                    {
                        ((System.IDisposable)ag).Dispose();
                    }
                }

                // Stored even when empty, so a later call returns the same empty map without
                // querying the store again.
                this.columnMap = g;
            }

            KeyedStore<string, ColumnCollection> co = this.columnMap;
            return co;
        }

        /// <summary>
        /// After the base checks, the statement needs OperationFlags.Bit7 whenever checkOperations
        /// is true. A null statement, or a Select with no parsed node, is reported as an invalid
        /// query.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            bool g = !(this.checkOperations) || (this.connection.HasOperationFlag(OperationFlags.Bit7));
            if (!g)
            {
                throw CreateUnsupportedError("CacheQueryStatement", "CACHE QUERY");
            }

            g = ((this.statement != null));
            if (!g)
            {
                ErrorCode h = ErrorCode.General;
                string o = "Invalid query [{0}].";
                object[] p = new object[1];
                p[0] = "<NULL>";
                throw ErrorFactory3.I(h, o, p);
            }

            g = !(((StatementKind.Select == this.statement.GetKind())) && (this.statement.GetNode() == null));
            if (!g)
            {
                ErrorCode t = ErrorCode.General;
                string v = "Invalid query [{0}].";
                object[] w = new object[1];
                w[0] = this.statement.GetSourceText();
                throw ErrorFactory3.I(t, v, w);
            }
        }

        public override void Prepare()
        {
            // Does not call base.Prepare, so BindCurrentParameters and ProcessValues are not run
            // for this statement.
            this.aliasSettings = this.connection.lC();
            bool g = this.externalStore != null || this.ownedStore != null;
            if (!g)
            {
                // A second Prepare does not create another database because ownedStore is then
                // already set.
                this.ownedStore = this.connection.CreateCacheDatabase(true);
                this.ownedStore.WQ();
            }
        }

        public override CacheReader Build()
        {
            // h is false only when the query block is a ColumnNode, which selects the
            // function-rebuilding path.
            bool h = (!(this.statement.AsQueryBlock() is ColumnNode));
            CacheReader g;
            if (!h)
            {
                g = this.ExecuteWithFunctions();
            }
            else
            {
                g = (this.ExecuteDirect());
            }

            return g;
        }

        /// <summary>
        /// The base wraps the reader for telemetry first, and that wrapped reader is what gets
        /// passed to the metadata cache and returned.
        /// </summary>
        protected internal override CacheReader CompleteExecution(CacheReader g)
        {
            g = base.CompleteExecution(g);
            ResultSet h = this.connection.GetMetadataCache();
            h.j(this.ResolveTarget(), this.statement, g);
            CacheReader o = g;
            return o;
        }

        private CacheReader ExecuteDirect()
        {
            // The request is kept in the shared field so Cleanup and CancelExecution can reach it.
            this.request = this.GetStore().Ra(new PlanOwner(this.statement, this.commandType, (string)null, (string)null));
            CacheReader g = this.GetStore().dQ(this.request, this.parameters, this.behavior);
            return g;
        }

        private CacheReader ExecuteWithFunctions()
        {
            // Called for its side effect of filling columnMap; the return value is read back
            // through the field.
            this.GetReferenceMap();
            bool ag = (this.columnMap != null && this.columnMap.e() != 0);
            if (!ag)
            {
                throw ErrorFactory3.I(ErrorCode.General, "Unable to get schema.", new object[0]);
            }

            // Kept in a field because the later ResourceMapper and CacheColumnResolver steps use
            // this resolved form, not the executed one.
            this.resolvedStatement = xl.y(this.statement, this.columnMap, null);
            SqlStatement an = this.resolvedStatement;
            EvdeFenConnection ao = this.connection;
            string[] aj = new string[1];
            aj[0] = "FormulaAlias";
            // Normalizes with only the FormulaAlias rule, not the connection's configured rules.
            SqlStatement.NormalizeStatement(an, (DbConnection2)ao, NormalizationRules.j(aj));
            SqlStatement g = CacheQueryStatement.ExtractFunctionArguments(this.resolvedStatement);
            // g stays unchanged for CacheColumnResolver; only the clone h gets alias limits and
            // the schema.
            SqlStatement h = (SqlStatement)g.Clone();
            h = CacheQueryStatement.ApplyAliasLimit(h, this.aliasSettings.A, this.aliasSettings.g);
            h = CacheQueryStatement.ApplySchema(h, this.connection.GetCacheSchema());
            // Runs the flattened statement with command type 1, regardless of this statement's
            // commandType.
            this.request = this.GetStore().Ra(new PlanOwner(h, 1, (string)null, (string)null));
            CacheReader o = this.GetStore().dQ(this.request, this.parameters, this.behavior);
            ColumnDefinition[] p = null;
            ag = !this.resolveColumnInfo;
            if (!ag)
            {
                // Failure is ignored and p stays null, so CacheColumnResolver then gets no column
                // definitions.
                try
                {
                    ResourceMapper t = new ResourceMapper((DbConnection2)this.connection, this.resolvedStatement.GetNode());
                    p = (ColumnDefinition[])t.GetAll().ToTypedArray(typeof(ColumnDefinition));
                }
                catch (System.Exception)
                {
                }
            }

            CacheExpressionBuilder w = new CacheExpressionBuilder();
            // The resolver receives the select lists of both the resolved and the flattened
            // statement, so it can map each special function's arguments to the flattened result
            // columns.
            CacheColumnResolver ac = new CacheColumnResolver(this.resolvedStatement.GetNode().NQ(), g.GetNode().NQ(), p, o.go());
            CacheReader ae = new CommandResultBuilder(this.connection, o).D(w, ac, this.resolvedStatement.GetNode(), true).O();
            return ae;
        }

        /// <summary>
        /// Returns null until either SetStore or Prepare has supplied a store.
        /// </summary>
        private ConnectionCore GetStore()
        {
            ConnectionCore g = ((this.externalStore == null) ? this.ownedStore : this.externalStore);
            return g;
        }

        /// <summary>
        /// Returns a clone whose select list has each special function call replaced by those of
        /// its arguments that are Clause instances, in order. Other items, including non-special
        /// calls, are kept whole. For a select list of a, JSON_EXTRACT(x, y), the new list holds a
        /// followed by whichever of x and y are Clauses. The input statement is not changed.
        /// </summary>
        private static SqlStatement ExtractFunctionArguments(SqlStatement g)
        {
            BufferList<Clause> h = new BufferList<Clause>();
            BufferEnumerator<Clause> am = g.GetNode().NQ().M();
            bool an;
            try
            {
                while (am.MoveNext())
                {
                    Clause o = am.Current;
                    an = ((o is FunctionCall));
                    if (!an)
                    {
                        h.Add(o);
                    }
                    else
                    {
                        FunctionCall p = (FunctionCall)o;
                        string t = ((Clause)p).D();
                        BufferList<Expression> v = p.b();
                        bool w = true;
                        for (int ac = 0; ac < CacheQueryStatement.SpecialFunctions.Length; ac++)
                        {
                            an = !(StringUtil.Nu(CacheQueryStatement.SpecialFunctions[ac], t));
                            if (!an)
                            {
                                BufferEnumerator<Expression> ao = v.M();
                                try
                                {
                                    while (ao.MoveNext())
                                    {
                                        Expression ae = ao.Current;

                                        an = ((ae is Clause));
                                        if (an)
                                        {
                                            h.Add((Clause)ae);
                                        }
                                    }
                                }
                                finally
                                {
                                    if (ao != null)
                                    {
                                        ((System.IDisposable)ao).Dispose();
                                    }
                                }

                                w = (false);
                            }
                        }

                        // w is still true only when no SpecialFunctions entry matched, and then
                        // the call is kept as one item.
                        an = !(w);
                        if (!an)
                        {
                            h.Add(o);
                        }
                    }
                }
            }
            finally
            {
                if (am != null)
                {
                    ((System.IDisposable)am).Dispose();
                }
            }

            SqlStatement ag = (SqlStatement)g.Clone();
            ag.GetNode().ua(h);
            SqlStatement aj = ag;
            return aj;
        }

        /// <summary>
        /// Skipped only when h is 0 or less and o is true. For example, h = 0 with o = false still
        /// runs, with a limit of 0 and vowel removal on. When it runs, it works on a clone.
        /// </summary>
        private static SqlStatement ApplyAliasLimit(SqlStatement g, int h, bool o)
        {
            bool p = h > 0 || !(o);
            bool w = !p;
            if (!w)
            {
                g = (SqlStatement)g.Clone();
                ColumnAliasResolver t = new ColumnAliasResolver();
                t.SetMaxLength(h);
                t.SetRemoveVowels(!(o));
                t.lW(g);
            }

            SqlStatement v = g;
            return v;
        }

        /// <summary>
        /// When StringUtil.lS(h) is false, a clone is configured with 7, null and the schema h and
        /// then rewritten through lW; otherwise the input is returned as is.
        /// </summary>
        private static SqlStatement ApplySchema(SqlStatement g, string h)
        {
            bool t = StringUtil.lS(h);
            if (!t)
            {
                g = (SqlStatement)g.Clone();
                FWE o = new FWE();
                o.e(7);
                o.y(null);
                o.A(h);
                o.lW(g);
            }

            SqlStatement p = g;
            return p;
        }
    }
}
