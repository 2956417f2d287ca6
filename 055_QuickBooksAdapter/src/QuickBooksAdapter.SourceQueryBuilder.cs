/*
 * Base for builders that turn k into a Statement. Bind settles CacheMode, and Build picks among
 * several paths: ExecSp table functions, a column-binding select, a table-function plan, a
 * context-built statement, FpU, the subclass's BuildPlan, or a query against cached tables. The
 * cached path first refreshes the cache for every table in the query, then runs the query against
 * the cache and maps each cached column back to its source table through the aliases it recorded.
 * ResolveSource hands back k or its KGH-resolved form.
 */
using System;

namespace QuickBooksAdapter
{
    internal abstract class SourceQueryBuilder : BuilderBase
    {
        /// <summary>
        /// 0 means not yet decided and is settled in Bind; in Build, 2 selects the cached path and
        /// any other value goes to BuildPlan.
        /// </summary>
        protected internal int CacheMode = 0;

        protected SourceQueryBuilder()
        {
        }

        /// <summary>
        /// Subclasses supply this; Build falls back to it when directMode is set or CacheMode is
        /// not 2.
        /// </summary>
        protected internal abstract Statement BuildPlan();

        public void SetCacheMode(int mode)
        {
            CacheMode = mode;
        }

        protected internal override void Validate()
        {
            // The H checks apply only when bit 2 of Np() is set: a null H throws error 240, and
            // H.f() being false throws error 201.
            if ((Np() & 2) > 0)
            {
                if (H == null)
                {
                    throw ErrorFactory.s(240);
                }
                if (!H.f())
                {
                    throw ErrorFactory.s(201);
                }
            }
        }

        protected internal override void Initialize()
        {
            we();
        }

        protected internal override void Bind()
        {
            // A mode set through SetCacheMode before Bind is kept. Otherwise, a non-null k.sj() or
            // autocache off gives 1, and autocache on with k.sj() null gives 2.
            if (CacheMode == 0)
            {
                if (k.sj() != null || !egj.XG("autocache", false))
                {
                    CacheMode = 1;
                }
                else
                {
                    CacheMode = 2;
                }
            }
            if (k.i() != null && k.i().Lw() != null)
            {
                FCF.l(k.i().Lw());
            }
            // When egs.n() is true, the base binding is skipped entirely.
            if (!egs.n())
            {
                base.Bind();
            }
        }

        protected internal override Statement Build()
        {
            // When directMode is true, the whole first block is skipped and the later checks
            // decide the path.
            bool directMode = Kzp.W(egm);
            if (!directMode)
            {
                // A table function whose name is not ExecSp falls through to the checks below the
                // block.
                if (HasTableFunction(k))
                {
                    if (k.i() != null && StringHelper2.sC("ExecSp", k.i().n()))
                    {
                        return BuildExecSpStatement();
                    }
                }
                else if (!egj.Xa((Fzj)127, false))
                {
                    // An empty function name first requires every function column to pass FMi.Cp.
                    // It then returns an execution request over an empty, column-less statement
                    // with option 115 set to "Disable".
                    if (k.i() != null && k.i().n().Equals(""))
                    {
                        ColumnList<ColumnDef> functionColumns = k.i().Lw();
                        using (ColumnEnumerator<ColumnDef> enumerator = functionColumns.W())
                        {
                            while (enumerator.MoveNext())
                            {
                                ColumnDef column = enumerator.Current;
                                if (!FMi.Cp(column))
                                {
                                    throw MessageFormatter.t("Core", MessageFormatter.l("The table name is not specified.", new object[0]), new object[0]);
                                }
                            }
                        }
                        Statement empty = new StatementBuilder(egj, null).h(new ColumnInfo[0], new StringSet<LineItemList>()).s();
                        CommandOption option = new CommandOption(egj, null, null, new ColumnInfo[0]);
                        option.d((Fzj)115, "Disable");
                        ExecutionRequest request = new ExecutionRequest(egj, k.K(), empty);
                        request.A(new FXR(empty.rX()));
                        request.g(option);
                        request.O(false);
                        request.u();
                        return request;
                    }
                    // In the ordinary case, columns are bound one by one into a SelectClause, and
                    // the first error recorded on the clause is thrown at once.
                    QuerySource source = k;
                    SelectClause select = new SelectClause(egj.Xa((Fzj)50, false));
                    select.Y(source.K().LV());
                    select.x(egj.pQ("PseudoColumns"));
                    ColumnList<ColumnDef> columns = source.K().Lw();
                    ColumnBinder binder = new ColumnBinder((ColumnFormatContext)egj, source.K());
                    for (int i = 0; i < columns.m(); i++)
                    {
                        binder.q(columns.d(i), (KCj)select);
                        if (select.x() != null)
                        {
                            throw select.x();
                        }
                    }
                    return new StatementBuilder(egj, null).i(k, select.B(), (JsonFragmentList<IStringStore>)null, egp);
                }
            }

            // With egs.n() false, a table function that did not return above runs through an FtS
            // plan, and e is replaced with a new FKU.
            if (!egs.n() && HasTableFunction(k))
            {
                QueryPlan plan = new FtS(H, egj.Ip());
                e = new FKU(H, new EUn(k, this.O(), (string)null, (string)null));
                return plan.kZ(e, S, f());
            }
            if (o)
            {
                QuerySource source = GetSource();
                QueryContext context = new QueryContext(egj, source.K(), new JsonFragmentList<IStringStore>());
                context.Sk(egq);
                return new StatementBuilder(egj, context).q(new KMC(), source.K(), true).s();
            }
            // Reached only when o is false, and taken only when Fzj 125 is off and the function
            // name is empty.
            if (!egs.n() && !egj.Xa((Fzj)125, false) && k.i() != null && k.i().n().Equals(""))
            {
                return new FpU(egj, null).v(k);
            }
            // Everything past this point is the cached path, reached only with CacheMode 2 and
            // directMode false.
            if (directMode || CacheMode != 2)
            {
                return BuildPlan();
            }

            // The cache for every table in the query is refreshed before the query runs against
            // it.
            ColumnList<TableMeta> tables = FMi.CX(k.K());
            RefreshCache(tables);
            ParameterizedQuery query = new ParameterizedQuery();
            QuerySource cacheSource = QuerySource.l(k.l());
            AliasInfo alias = AliasInfo.O(egj.IN(), null, null);
            int tableCount = tables.m();
            KeyValueMap<string, string> aliases = new KeyValueMap<string, string>();
            KeyValueMap<string, ColumnInfo> aliasedColumns = new KeyValueMap<string, ColumnInfo>();
            ColumnMappings mappings = new ColumnMappings();
            // Aliases are recorded for every column of every table, and the mappings get a B and a
            // g entry per column.
            for (int t = 0; t < tableCount; t++)
            {
                TableMeta table = tables.d(t);
                ResultColumns tableColumns = ColumnFormatter.s((ColumnFormatContext)egj, table.eL(), table.ee(), table.eT());
                int columnCount = tableColumns.g();
                for (int i = 0; i < columnCount; i++)
                {
                    ColumnInfo column = tableColumns.rL(i);
                    string aliasName = KCq.s(aliases, table, column.f(), alias.b, !alias.I);
                    // The key joins the table's eZ() and the column's f(). For example, "Invoices"
                    // and "Id" give "Invoices[Id]", passed through Nb.
                    string key = StringHelper2.Nb(string.Concat(table.eZ(), "[", column.f(), "]"));
                    aliases.x(key, aliasName);
                    aliasedColumns.x(aliasName, column);
                    mappings.B(table.eL(), table.ee(), table.eT(), column.f());
                    mappings.g(table.eL(), table.ee(), table.eT(), column.f(), aliasName);
                }
            }
            // The recorded mappings are applied to cacheSource before the query is built from it.
            mappings.s(cacheSource);
            FGz options = new FGz();
            options.s(1);
            options.s(cacheSource);
            query.l(H);
            query.rM(cacheSource);
            query.A(1);
            query.NQ();
            query.i(egj.pU(false));
            Statement cached = query.rk(S);
            ColumnInfo[] cachedColumns = cached.rX();
            ColumnInfo[] resultColumns = new ColumnInfo[cachedColumns.Length];
            QuerySource resolvedSource = k;
            if (k.i() != null && k.i().x())
            {
                resolvedSource = KGH.c(k, (BuilderBase)this);
            }
            ColumnList<ColumnDef> selected = resolvedSource.K().Lw();
            // Cached column i is paired with position i of the resolved source's select list, so
            // that list must have at least as many entries as the cached result.
            for (int i = 0; i < cachedColumns.Length; i++)
            {
                ColumnDef definition = selected.d(i);
                ColumnInfo cachedColumn = cachedColumns[i];
                // The cached column's f() is looked up as an alias. Without a match, the spec
                // wraps the cached column with no base names; with a match, it carries the
                // original column and its O().
                ColumnInfo original = aliasedColumns.v(cachedColumn.f());
                string label = definition.eQ() ? definition.q() : definition.l();
                if (original == null)
                {
                    resultColumns[i] = ColumnSpec.S(i, null, null, definition.l(), label, cachedColumn);
                }
                else
                {
                    // The base name comes from the definition's eX().eD() when eX() is set, and
                    // falls back to the original's O().
                    string baseName = definition.eX() == null ? original.O() : definition.eX().eD();
                    resultColumns[i] = ColumnSpec.S(i, original.O(), baseName, definition.l(), label, original);
                }
            }
            return new ResultStatement(egj, cached, resultColumns);
        }

        public override void SetSource(QuerySource source)
        {
            base.SetSource(source);
        }

        /// <summary>
        /// Builds a cache command over all given tables, with CacheTolerance defaulting to 600.
        /// </summary>
        private void RefreshCache(ColumnList<TableMeta> tables)
        {
            QueryDefinition definition = QueryDefinition.l();
            FMU cacheNode = new FMU((KME)null);
            cacheNode.E(tables);
            definition.O((QueryNode)cacheNode);
            FqX command = new FqX(false);
            command.l(H);
            command.rM(QuerySource.l(definition.g()));
            command.A(1);
            command.NQ();
            command.Q = egj.XX("CacheTolerance", 600);
            // The two esw fields are filled from egj.II() only when they are empty, so values
            // already set are kept.
            if (command.esw != null && StringHelper2.No(command.esw.fdg))
            {
                command.esw.fdg = egj.II().A();
            }
            if (command.esw != null && StringHelper2.No(command.esw.a))
            {
                command.esw.a = egj.II().d();
            }
            // Runs with an empty parameter set.
            command.rk(new EUE());
        }

        protected internal QuerySource GetSource()
        {
            return ResolveSource(null);
        }

        /// <summary>
        /// Calls Ne() first, then returns k itself unless k.i().x() is true, in which case KGH.c
        /// resolves it.
        /// </summary>
        protected internal QuerySource ResolveSource(string name)
        {
            Ne();
            QuerySource source = k;
            if (k.i() != null && k.i().x())
            {
                source = KGH.c(k, (BuilderBase)this);
            }
            return source;
        }

        /// <summary>
        /// For an ExecSp table function, its first parameter, converted by Ftl.l, becomes egp, the
        /// procedure that BuildExecSpColumns reads. An ExecSp call with no parameters throws.
        /// </summary>
        private Statement BuildExecSpStatement()
        {
            if (k.i() != null)
            {
                FOz function = k.i();
                TableMeta table = function.Lb();
                if (table != null && table.Tj() && StringHelper2.sC("ExecSp", table.eT()))
                {
                    ColumnList<FilterNode> parameters = table.eV().O();
                    if (parameters == null || parameters.m() <= 0)
                    {
                        throw MessageFormatter.t("ExecSP", "There is no parameters specified in the ExecSP TableValueFunction.", new object[0]);
                    }
                    egp = Ftl.l(parameters.d(0));
                }
            }
            FOz call = k.i();
            ColumnList<ColumnDef> columns = call.Lw();
            ResultColumns result = BuildExecSpColumns(columns);
            return new StatementBuilder(H, null).f(result, null, egp);
        }

        /// <summary>
        /// Looks up the procedure named by egp's three names and builds result columns only from
        /// parameters whose u() is 6.
        /// </summary>
        private ResultColumns BuildExecSpColumns(ColumnList<ColumnDef> columns)
        {
            Fit procedure = H.MZ(egp.eL(), egp.ee(), egp.eT());
            ResultColumns result = new ResultColumns();
            using (ColumnEnumerator<ColumnDef> enumerator = columns.W())
            {
                while (enumerator.MoveNext())
                {
                    ColumnDef column = enumerator.Current;
                    // A ValueNode entry adds every u() == 6 parameter, numbered from 0 among those
                    // alone, and each further ValueNode adds them again.
                    if (column is ValueNode)
                    {
                        int index = 0;
                        EUX[] parameters = procedure.l();
                        for (int p = 0; p < parameters.Length; p++)
                        {
                            EUX parameter = parameters[p];
                            if (parameter.u() == 6)
                            {
                                result.rU(new ColumnSpec(index++, parameter.g(), parameter.O(), parameter.f(), parameter.f(), parameter.t(), parameter.t(), parameter.d(), 0, parameter.wS(), parameter.ww(), parameter.wl(), false, false, false, true, true, false, false, null, null, null));
                            }
                        }
                    }
                    else
                    {
                        string name = column.l();
                        string label = column.eQ() ? column.q() : column.l();
                        bool found = false;
                        // A named column takes the first u() == 6 parameter whose t() matches
                        // under sC, keeps that parameter's index i in the full list, and is
                        // labelled by its alias when eQ() is true. For example, with parameters
                        // [u=1, u=6 "Total"], "Total" gets index 1, while a ValueNode gives it
                        // index 0.
                        for (int i = 0; i < procedure.g(); i++)
                        {
                            EUX parameter = procedure.rL(i);
                            if (parameter.u() == 6 && StringHelper2.sC(parameter.t(), name))
                            {
                                result.rU(new ColumnSpec(i, parameter.g(), parameter.O(), parameter.f(), parameter.f(), name, label, parameter.d(), 0, parameter.wS(), parameter.ww(), parameter.wl(), false, false, false, true, true, false, false, null, null, null));
                                found = true;
                                break;
                            }
                        }
                        // A name that matches no u() == 6 parameter throws.
                        if (!found)
                        {
                            throw MessageFormatter.t("", "The column [{0}] does not exist.", new object[] { name });
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// True only when the source has a function whose Lb() table is non-null and Tj() is true.
        /// </summary>
        private static bool HasTableFunction(QuerySource source)
        {
            if (source.i() != null)
            {
                FOz function = source.i();
                TableMeta table = function.Lb();
                if (table != null && table.Tj())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
