/*
 * Translates a parsed SQL statement into a document-query text that uses UNNEST, META(...).id and
 * conversion functions such as TONUMBER and STR_TO_MILLIS, by overriding the rendering hooks of a
 * base statement writer. Gm runs first: it builds a dOS analyzer over the statement, checks it,
 * and builds a dOV unnest map (dbj) when nested-array joins are found, then lets the base class
 * render and finally rewrites the FROM text in it(). Errors never stop rendering at once; f either
 * collects the offending items in R or keeps the first message in w, and OW rethrows w after
 * rendering. The counter E is shared by the rendering methods: while it is non-zero, column
 * references are not resolved through SELECT aliases, so the text of group keys can be compared.
 * Subclasses supply ix, J, sJ, sZ and ba.
 */
namespace galdavo
{
    using System;
    using System.Runtime.InteropServices;
    using cz230h;
    using dw230h;
    using k230h;
    using s230h;
    using dm230h;
    using ci230h;
    using u230h;

    /// <summary>
    /// Abstract generator; a concrete subclass decides through ix() whether extended join forms are
    /// allowed and, when dci is set, renders the unnest, id and value expressions itself.
    /// </summary>
    internal abstract class dOI : bWO
    {
        /// <summary>
        /// First error raised or reported during analysis or rendering; OW throws it once
        /// generation is done, and f only fills it when it is still null.
        /// </summary>
        protected internal System.Exception w;
        /// <summary>
        /// True only while GG hands the select list to the base writer, so that GO appends "AS
        /// alias" to top-level select columns and not to nested ones.
        /// </summary>
        protected internal bool i;
        /// <summary>
        /// Descriptors of the result columns, filled by GG in select order, including the
        /// DOCUMENT(*) column that is dropped from the rendered list.
        /// </summary>
        protected internal bOy<dTJ> y;
        /// <summary>
        /// Analyzer built fresh by each Gm call; M.X() signals that nested-array joins were found,
        /// and while it does Gs and Gb return "(ERROR)" and ids use M.j() as the alias.
        /// </summary>
        protected internal dOS M;
        /// <summary>
        /// Unnest map, built only when M.X() holds; it() walks its paths to append one UNNEST
        /// clause per path.
        /// </summary>
        protected internal dOV dbj;
        /// <summary>
        /// Alias of the DOCUMENT(*) select column, or null when the statement has none.
        /// </summary>
        private string documentColumnAlias;
        /// <summary>
        /// True when the statement reads more than one source; it controls both the column
        /// descriptors in GG and what Kr returns.
        /// </summary>
        private bool hasMultipleSources;
        /// <summary>
        /// When true, Gq builds column metadata on the fly through H for references the schema does
        /// not know, instead of rethrowing.
        /// </summary>
        private bool allowDynamicColumns;
        private dcI functionTranslator;
        protected internal dOn K;
        /// <summary>
        /// Schemas keyed by lower-cased table name, as read by Ki.
        /// </summary>
        protected internal IOF<string, SV> dbp;
        /// <summary>
        /// Separator between segments of a column path, "." by default; used to render nested paths
        /// and to build metadata in A and H.
        /// </summary>
        protected internal string dbs;
        /// <summary>
        /// Separator that joins a parent unnest path to a child name, "_" by default; it() strips
        /// parent path plus this separator to get relative paths.
        /// </summary>
        protected internal string dbt;
        /// <summary>
        /// Marker inside a function name; a name that contains it is split on it and translated by
        /// ba in Gh.
        /// </summary>
        protected internal string dbv;
        /// <summary>
        /// When true, boolean-typed comparisons are emitted without conversion wrappers in Gi; dce,
        /// dcf and m do the same for the number, text and date-time code groups.
        /// </summary>
        protected internal bool dbw;
        protected internal bool m;
        protected internal bool dce;
        protected internal bool dcf;
        /// <summary>
        /// When true, unnest, id and value expressions are delegated to the subclass hooks J, sJ
        /// and sZ; also passed to the analyzer before it runs.
        /// </summary>
        protected internal bool dci;
        protected internal bool d;
        /// <summary>
        /// Re-entrancy counter: Gq, KW and ConvertToType resolve unqualified references through
        /// SELECT aliases only while it is zero, and group keys are always rendered with it set to
        /// 1.
        /// </summary>
        protected internal int E;
        /// <summary>
        /// When true, f adds offending items to R instead of recording a single error in w.
        /// </summary>
        protected internal bool dcj;
        protected internal bOy<object> R;

        protected internal abstract bool ix();

        /// <summary>
        /// Renders one unnest clause when dci is set, in place of the default produced by H(alias,
        /// path, parentAlias).
        /// </summary>
        protected internal abstract string J(string alias, string path, string parentAlias, bool isRoot, bool outer);

        /// <summary>
        /// Renders the expression used for a document id, or for a key reference of the given
        /// table, when dci is set.
        /// </summary>
        protected internal abstract string sJ(string tableName);

        protected internal abstract string sZ(string tableName);

        /// <summary>
        /// Builds a function name from the parts of a name split on dbv.
        /// </summary>
        protected internal abstract string ba(string[] nameParts);

        public dOI(bTK statement, IOF<string, SV> schemas, dOn mapping) : base(statement)
        {
            // The remaining defaults below apply until the setters or KP change them: no error, no
            // collection, "." as path separator and "_" as unnest separator.
            Mk(statement.H());
            w = null;
            i = false;
            y = new bOy<dTJ>();
            this.hasMultipleSources = false;
            this.functionTranslator = new dcI(this);
            allowDynamicColumns = false;
            dbp = schemas;
            K = mapping;
            dbs = ".";
            dbt = "_";
            dbw = false;
            this.m = false;
            dce = false;
            dcf = false;
            dcj = false;
            this.d = false;
        }

        public bOy<dTJ> e()
        {
            return y;
        }

        public string X()
        {
            return documentColumnAlias;
        }

        /// <summary>
        /// Turning collection on allocates a new R, discarding earlier items; KP relies on this by
        /// calling it before sharing its own list.
        /// </summary>
        public void u(bool collectErrors)
        {
            dcj = collectErrors;
            if (dcj)
            {
                R = new bOy<object>();
            }
        }

        public void X(bool value)
        {
            this.d = value;
        }

        public bOy<object> u()
        {
            return R;
        }

        /// <summary>
        /// Reports a problem: in collecting mode only the item is kept and the message is dropped,
        /// otherwise the first message becomes an Fm error in w and later ones are ignored.
        /// </summary>
        protected internal void f(string message, object item)
        {
            if (dcj)
            {
                R.Add(item);
            }
            else if (w == null)
            {
                w = new Fm("Couchbase", message);
            }
        }

        public void B(bool value)
        {
            allowDynamicColumns = value;
        }

        public void f(bool value)
        {
            dbw = value;
        }

        public void c(bool value)
        {
            this.m = value;
        }

        public void P(bool value)
        {
            dce = value;
        }

        public void Y(bool value)
        {
            dcf = value;
        }

        public void L(string value)
        {
            dbs = value;
        }

        public void T(string value)
        {
            dbt = value;
        }

        public void Q(string value)
        {
            dbv = value;
        }

        public void N(bool value)
        {
            dci = value;
        }

        /// <summary>
        /// Base rendering runs even when an error is already known, so collecting mode can gather
        /// every problem; the first error, from f or an exception, is thrown afterwards.
        /// </summary>
        public override string OW()
        {
            string sql = null;
            try
            {
                sql = base.OW();
            }
            catch (System.Exception ex)
            {
                if (w == null)
                {
                    w = ex;
                }
            }
            if (w != null)
            {
                throw w;
            }
            // When the analyzer reports M.M(), no query text is produced and the caller receives
            // an empty string.
            if (M != null && M.M())
            {
                return "";
            }
            return sql;
        }

        /// <summary>
        /// Prepares a statement for rendering; the analysis must run before base.Gm because the
        /// table, join and reference renderers consult M and dbj.
        /// </summary>
        public override void Gm(brV statement)
        {
            M = new dOS(dbp, K, statement);
            M.X(dci);
            // Union statements skip the join analysis; each side is only checked for DOCUMENT(*)
            // columns below.
            if (!(statement is bld))
            {
                try
                {
                    M.A();
                }
                catch (System.Exception ex)
                {
                    if (w == null)
                    {
                        w = ex;
                    }
                }
                finally
                {
                    if (M.X())
                    {
                        string failure = M.d();
                        bOy<object> failedItems = M.S();
                        if (failure != null)
                        {
                            w = new Fm("Couchbase", "Failure during family join analysis: " + failure);
                        }
                        if (failedItems != null && failedItems.ty() > 0)
                        {
                            dIq<object> items = failedItems.w();
                            try
                            {
                                while (items.MoveNext())
                                {
                                    f(failure, items.Current);
                                }
                            }
                            finally
                            {
                                if (items != null)
                                {
                                    ((System.IDisposable)items).Dispose();
                                }
                            }
                        }
                    }
                }
            }
            // The unnest map is built only when nested-array joins were found; it() reads it
            // later.
            if (M.X())
            {
                dbj = new dOV(M, K, dbt);
            }
            // DOCUMENT(*) is rejected on both sides of a union, because GG treats it as a special
            // result column only for a single select list.
            if (statement is bld)
            {
                bld union = (bld)statement;
                bTc<bTq> columns = union.e().tC().g();
                try
                {
                    while (columns.MoveNext())
                    {
                        bTq column = columns.Current;
                        if (this.Kc(column))
                        {
                            f("Cannot execute UNION query containing DOCUMENT(*) without Support Enhanced SQL", column);
                        }
                    }
                }
                finally
                {
                    if (columns != null)
                    {
                        ((System.IDisposable)columns).Dispose();
                    }
                }
                columns = union.I().tC().g();
                try
                {
                    while (columns.MoveNext())
                    {
                        bTq column = columns.Current;
                        if (this.Kc(column))
                        {
                            f("Cannot execute UNION query containing DOCUMENT(*) without Support Enhanced SQL", column);
                        }
                    }
                }
                finally
                {
                    if (columns != null)
                    {
                        ((System.IDisposable)columns).Dispose();
                    }
                }
            }
            // When the analyzer reports M.M(), nothing is rendered here and OW returns an empty
            // string.
            if (!M.M())
            {
                if (statement is blb)
                {
                    // For example, two sources in X() give true; a single source with one or more
                    // Oh() entries also counts as multiple sources.
                    this.hasMultipleSources = ((blb)statement).X().M() > 1;
                }
                this.hasMultipleSources = this.hasMultipleSources || statement.Oh().M() > 0;
                base.Gm(statement);
                if (M.X())
                {
                    // Runs after base.Gm so that the FROM text it rewrites replaces whatever the
                    // base writer produced.
                    it();
                }
            }
        }

        /// <summary>
        /// Default unnest clause: with alias c, path p and parent o it yields " UNNEST " + Q(o) +
        /// "." + p + " AS " + Q(c); the path is inserted as given, unquoted.
        /// </summary>
        protected internal string H(string alias, string path, string parentAlias)
        {
            ddI sql = new ddI();
            sql.sF(" UNNEST ");
            sql.sF(dOu.Q(parentAlias));
            sql.sF(".");
            sql.sF(path);
            sql.sF(" AS ");
            sql.sF(dOu.Q(alias));
            return sql.ToString();
        }

        /// <summary>
        /// Hook for subclasses; when it returns true together with dci, Gq renders ids through sJ
        /// even without nested-array joins.
        /// </summary>
        protected internal virtual bool il()
        {
            return false;
        }

        protected internal virtual void iG()
        {
        }

        /// <summary>
        /// Rebuilds the FROM text for a statement with nested-array joins: the base table under the
        /// analyzer's alias, then one UNNEST clause per path of dbj.
        /// </summary>
        protected internal virtual void it()
        {
            // Calls o(0) on cdb and on F, when present, before any new text is appended.
            cdb.o(0);
            if (F != null)
            {
                F.o(0);
            }
            blK primaryTable = null;
            dIq<blK> tables = M.R().w();
            try
            {
                // When several tables pass M.T, the last one seen wins; with none, the name comes
                // from M.Y().
                while (tables.MoveNext())
                {
                    blK table = tables.Current;
                    if (M.T(table))
                    {
                        primaryTable = table;
                    }
                }
            }
            finally
            {
                if (tables != null)
                {
                    ((System.IDisposable)tables).Dispose();
                }
            }
            string alias = M.j();
            string tableName;
            if (primaryTable != null)
            {
                tableName = primaryTable.A();
            }
            else
            {
                tableName = M.Y();
            }
            cdb.sF(bv(tableName));
            cdb.sF(" AS ");
            cdb.sF(dOu.Q(alias));
            // Subclass hook called between the base table and the UNNEST clauses.
            iG();
            dIq<string> paths = dbj.L.w();
            try
            {
                while (paths.MoveNext())
                {
                    string path = paths.Current;
                    dOz unnest = dbj.H(path);
                    string relativePath;
                    // An empty parent path means the unnest hangs directly off the base table
                    // alias.
                    if (unnest.g.Equals(""))
                    {
                        relativePath = path;
                    }
                    else
                    {
                        // Drops the parent path and one separator; for parent "orders" and
                        // separator "_", the offset is 6 + 1 = 7.
                        relativePath = dIV.g(path, unnest.g.Length + dbt.Length);
                    }
                    string pathName = dcE.L(relativePath, dbt, false);
                    string parentAlias;
                    if (unnest.g.Equals(""))
                    {
                        parentAlias = alias;
                    }
                    else
                    {
                        // A child unnest refers to the alias that its parent path was given in
                        // dbj.
                        parentAlias = dbj.H(unnest.g).i;
                    }
                    string pathExpression = dcE.S(relativePath, pathName, dbt);
                    if (dci)
                    {
                        cdb.sF(J(unnest.i, pathExpression, parentAlias, xF.xu(unnest.g), unnest.u));
                    }
                    else
                    {
                        cdb.sF(H(unnest.i, pathExpression, parentAlias));
                    }
                }
            }
            finally
            {
                if (paths != null)
                {
                    ((System.IDisposable)paths).Dispose();
                }
            }
        }

        /// <summary>
        /// Handles a query with an implicit GROUP BY: when cde holds text but fennevel is empty,
        /// every select column must be an aggregate or a constant, and "1" is then written to
        /// fennevel before the base renders.
        /// </summary>
        protected internal override string Os()
        {
            if (cde.Q() > 0 && fennevel.Q() == 0)
            {
                brV selectStatement = (brV)base.i;
                bTc<bTq> columns = selectStatement.tC().g();
                try
                {
                    while (columns.MoveNext())
                    {
                        bTq column = columns.Current;
                        // Any select item that is not a function fails the check at once, because
                        // only functions can be aggregates here.
                        if (!(column is bqc))
                        {
                            f("Implicit GROUP BY can only be used with aggregation columns", selectStatement.Oq());
                            return "";
                        }
                        if (!dOF.T(column, true))
                        {
                            try
                            {
                                // A non-aggregate function is accepted when KY finds no column
                                // reference anywhere inside it.
                                if (KY(column))
                                {
                                    continue;
                                }
                            }
                            catch (System.Exception ex)
                            {
                                // An exception from KY replaces w directly, even if an earlier
                                // error was recorded.
                                w = ex;
                                return "";
                            }
                            f("Implicit GROUP BY can only be used with aggregation columns", selectStatement.Oq());
                            return "";
                        }
                    }
                }
                finally
                {
                    if (columns != null)
                    {
                        ((System.IDisposable)columns).Dispose();
                    }
                }
                fennevel.sF("1");
            }
            return base.Os();
        }

        /// <summary>
        /// When ix() is true, join types 4, 5 and 6 skip every check; otherwise only types 3 and 0
        /// are accepted and a join needs an ON condition unless ix() is true.
        /// </summary>
        private void ValidateJoin(bqS join)
        {
            bEc joinType = join.d();
            if (!ix() || (joinType != (bEc)6 && joinType != (bEc)5 && joinType != (bEc)4))
            {
                if (joinType != (bEc)3 && joinType != (bEc)0)
                {
                    f("Only LEFT and INNER joins are supported when querying without Support Enhanced SQL", join);
                }
                bTS condition = join.S();
                if (condition == null && !ix())
                {
                    f("Joins must have conditions when querying without Support Enhanced SQL", join);
                }
            }
        }

        /// <summary>
        /// Renders a table name as Q(name), then "." + Q(schema) and "." + Q(mapped name) when
        /// those are non-empty; with nested-array joins active the rewritten FROM from it() is
        /// used, so "(ERROR)" is returned.
        /// </summary>
        public override string Gs(blK table)
        {
            if (M != null && M.X())
            {
                return "(ERROR)";
            }
            string tableName = Kv(table);
            string schemaName = Ks(table);
            string mappedName = this.Ka(table);
            string sql = dOu.Q(tableName);
            if (!xF.xu(schemaName))
            {
                sql = sql + "." + dOu.Q(schemaName);
            }
            if (!xF.xu(mappedName))
            {
                sql = sql + "." + dOu.Q(mappedName);
            }
            return sql;
        }

        /// <summary>
        /// Renders one table reference; server-side table-valued functions are rejected, derived
        /// tables are always aliased unless il() is true, and plain tables only get an alias when
        /// it differs from their name.
        /// </summary>
        protected internal override string Gx(blK table)
        {
            ddI sql = new ddI();
            if (table.H() != null)
            {
                f("Server-side table-valued functions are not supported", table);
                return "";
            }
            if (table.R() != null || table.P() != null)
            {
                sql.sF(base.Gx(table));
                if (!table.il())
                {
                    sql.sF(" AS ").sF(dOu.Q(table.A()));
                }
            }
            else
            {
                sql.sF(base.Gx(table));
                if (!table.il())
                {
                    string tableName = Kv(table);
                    string mappedName = this.Ka(table);
                    string alias = table.A();
                    if (!xF.xu(mappedName))
                    {
                        // With mapped name "orders" and alias "o", " AS " + Q("o") is appended; an
                        // alias equal to the mapped name adds nothing.
                        if (!mappedName.Equals(alias))
                        {
                            sql.sF(" AS ").sF(dOu.Q(alias));
                        }
                    }
                    else
                    {
                        if (!tableName.Equals(alias))
                        {
                            sql.sF(" AS ").sF(dOu.Q(alias));
                        }
                    }
                }
            }
            return sql.ToString();
        }

        /// <summary>
        /// Renders a table, its unnest and then its join chain; each join's right-hand table holds
        /// the next join, so the loop ends when that table has none.
        /// </summary>
        public override string Gb(blK table)
        {
            if (M != null && M.X())
            {
                return "(ERROR)";
            }
            ddI sql = new ddI();
            if (table != null)
            {
                sql.sF(Gx(table));
                bqP unnest = table.z();
                if (unnest != null)
                {
                    sql.sF(oH(unnest));
                }
                for (bqS join = table.o(); join != null; join = join.c().o())
                {
                    // Each join is checked before it is rendered, so an unsupported join is
                    // reported through f but its text is still produced.
                    this.ValidateJoin(join);
                    sql.sF(this.bK(join));
                }
            }
            return sql.ToString();
        }

        /// <summary>
        /// Join types 6, 4 and 5 become comma joins with no ON clause; other types use the join's
        /// own keyword and condition.
        /// </summary>
        public virtual string bK(bqS join)
        {
            ddI sql = new ddI();
            blK table = join.c();
            string keyword = "";
            bEc joinType = join.d();
            bool hasCondition = true;
            if (joinType == (bEc)6 || joinType == (bEc)4 || joinType == (bEc)5)
            {
                hasCondition = false;
                keyword = ",";
            }
            else
            {
                keyword = join.f();
            }
            sql.sF(" ").sF(keyword).sF(" ");
            sql.sF(Gx(table));
            if (hasCondition)
            {
                if (join.S() != null)
                {
                    sql.sF(" ON ").sF(Gi(join.S()));
                }
                else if (ix())
                {
                    sql.sF(" ON 1=1");
                }
            }
            return sql.ToString();
        }

        /// <summary>
        /// Builds the select list and the result descriptors in y, drops DOCUMENT(*) and duplicate
        /// aliases, and checks or fills in grouping before the base renders the list.
        /// </summary>
        public override string GG(bTy<bTq> columns)
        {
            bTy<bTq> selected = new bTy<bTq>();
            IOF<string, string> seenAliases = new IOF<string, string>();
            for (int index = 0; index < columns.M(); index++)
            {
                bTq column = columns.V(index);
                string alias = column.g();
                if (alias != null)
                {
                    // Aliases are compared in lower case, so "Name" and "name" count as duplicates
                    // and only the first column is kept.
                    alias = alias.ToLower();
                }
                blK table = KB(column.Ov());
                string tableAlias = table == null ? null : table.f();
                // A column without an alias is rendered but gets no descriptor in y.
                if (alias == null)
                {
                    selected.Add(column);
                }
                else if (this.Kc(column))
                {
                    documentColumnAlias = column.g();
                    y.Add(new dTJ(false, null, column.g(), 16));
                }
                else if (!seenAliases.ContainsKey(alias))
                {
                    seenAliases.d(alias, alias);
                    string columnName;
                    // With several sources, a "t.col" alias whose prefix matches the table alias
                    // is reduced to "col" for the descriptor.
                    if (this.hasMultipleSources && column.g() != null && column.g().StartsWith(tableAlias + "."))
                    {
                        columnName = column.g().Substring(tableAlias.Length + 1);
                    }
                    else
                    {
                        columnName = column.g();
                    }
                    // Kr returns hasMultipleSources, so with one source each descriptor keeps the
                    // table alias; with several, only plain references keep it and other
                    // expressions get none.
                    if (!this.Kr(column))
                    {
                        y.Add(new dTJ(false, tableAlias, columnName, this.KW(column)));
                    }
                    else if (!(column is bqT))
                    {
                        y.Add(new dTJ(false, null, column.g(), this.KW(column)));
                    }
                    else
                    {
                        y.Add(new dTJ(true, tableAlias, columnName, this.KW(column)));
                    }
                    selected.Add(column);
                }
            }
            if (base.i is brV)
            {
                brV selectStatement = (brV)base.i;
                bTy<bTT> groupBy = selectStatement.Oq();
                IOF<string, string> groupKeys = new IOF<string, string>();
                // With an explicit GROUP BY, every selected column, stripped of its alias, must
                // match a group key as rendered with E = 1 or be built only from keys, aggregates
                // and constants (see u).
                if (groupBy != null && groupBy.M() > 0)
                {
                    for (int index = 0; index < groupBy.M(); index++)
                    {
                        bTT groupItem = groupBy.V(index);
                        bTT keyItem = groupItem;
                        if (groupItem is bqT)
                        {
                            keyItem = this.Kh((bqT)groupItem);
                        }
                        this.E = 1;
                        string key = oi(keyItem);
                        this.E = 0;
                        groupKeys.d(key, key);
                    }
                    for (int index = 0; index < selected.M(); index++)
                    {
                        bTq column = this.Km(selected.V(index));
                        this.E = 1;
                        string key = oi(column);
                        this.E = 0;
                        if (!groupKeys.ContainsKey(key) && !this.u(column, groupKeys))
                        {
                            f("SELECT contains non-grouped, non-aggregated column [" + column.u() + "]", column);
                            return "";
                        }
                    }
                }
                else if (selectStatement.Oq() != null)
                {
                    bool hasAggregate = false;
                    bool hasPlainColumn = false;
                    bTc<bTq> items = selected.g();
                    try
                    {
                        while (items.MoveNext())
                        {
                            if (dOF.T(items.Current, true))
                            {
                                hasAggregate = true;
                            }
                            else
                            {
                                hasPlainColumn = true;
                            }
                        }
                    }
                    finally
                    {
                        if (items != null)
                        {
                            ((System.IDisposable)items).Dispose();
                        }
                    }
                    if (hasAggregate && hasPlainColumn)
                    {
                        for (int index = 0; index < selected.M(); index++)
                        {
                            bTq column = this.Km(selected.V(index));
                            if (!this.u(column, groupKeys))
                            {
                                selectStatement.Oq().Add(column);
                                this.E = 1;
                                string key = oi(column);
                                this.E = 0;
                                groupKeys.d(key, key);
                            }
                        }
                    }
                }
            }
            // An empty select list, for example when the only column was DOCUMENT(*), is replaced
            // by blg, which Gq renders as "*".
            if (selected.M() == 0)
            {
                selected.Add(new blg());
            }
            // i is set so GO appends aliases to these top-level columns; E = 1 stops alias
            // resolution while they render.
            i = true;
            this.E = 1;
            string sql = base.GG(selected);
            this.E = 0;
            i = false;
            return sql;
        }

        /// <summary>
        /// Drops GROUP BY items whose rendered text is already present; references are resolved
        /// through SELECT aliases first, so GROUP BY on an alias and on its expression produce one
        /// key.
        /// </summary>
        public override string Gl(bTy<bTT> groupBy)
        {
            if (groupBy == null || groupBy.M() == 0)
            {
                return "";
            }
            bTy<bTT> distinctItems = new bTy<bTT>();
            IOF<string, string> seenKeys = new IOF<string, string>();
            bTc<bTT> items = groupBy.g();
            try
            {
                while (items.MoveNext())
                {
                    bTT item = items.Current;
                    bTT keyItem = item;
                    if (item is bqT)
                    {
                        keyItem = this.Kh((bqT)item);
                    }
                    else if (item is bTq)
                    {
                        keyItem = this.Km((bTq)item);
                    }
                    this.E = 1;
                    string key = oi(keyItem);
                    this.E = 0;
                    if (!seenKeys.ContainsKey(key))
                    {
                        seenKeys.d(key, key);
                        distinctItems.Add(keyItem);
                    }
                }
            }
            finally
            {
                if (items != null)
                {
                    ((System.IDisposable)items).Dispose();
                }
            }
            this.E = 1;
            string sql = base.Gl(distinctItems);
            this.E = 0;
            return sql;
        }

        /// <summary>
        /// i is cleared while the base renders the inner expression, so nested columns get no
        /// alias, and then restored.
        /// </summary>
        public override string GO(bTq column)
        {
            bool inSelectList = i;
            i = false;
            ddI sql = new ddI();
            sql.sF(base.GO(column));
            i = inSelectList;
            // An alias is appended only when Ol() is false, the column is not a function unless
            // blE.rc accepts its name, the select list is being rendered, and the column is not
            // blg.
            bool skipAlias = column.Ol() || column is bqc;
            if (!column.Ol() && column is bqc && blE.rc(column.u()))
            {
                skipAlias = false;
            }
            if (!skipAlias && i && !(column is blg))
            {
                string alias = column.g();
                if (alias != null)
                {
                    sql.sF(" AS ");
                    sql.sF(dOu.Q(alias));
                }
            }
            return sql.ToString();
        }

        /// <summary>
        /// Default qualifier for a column reference; subclasses may override it.
        /// </summary>
        protected internal virtual string bE(blK table)
        {
            return dOu.Q(table.f());
        }

        protected internal virtual string bF(blK table)
        {
            return dOu.Q(table.f());
        }

        /// <summary>
        /// Renders a column reference: alias resolution first, then schema lookup, then special id,
        /// key, expiration, value and nested-path cases, and finally qualifier.Q(name).
        /// </summary>
        public override string Gq(bqT reference)
        {
            if (reference is blg)
            {
                return "*";
            }
            if (this.E == 0)
            {
                // An unqualified name that matches another select item renders that item's
                // expression; E is raised during it so the nested rendering cannot resolve aliases
                // again and loop.
                bTq selectColumn = this.FindSelectColumn(reference);
                if (selectColumn != null)
                {
                    if (selectColumn is bqT)
                    {
                        reference = (bqT)this.Km(selectColumn);
                    }
                    else
                    {
                        this.E++;
                        string expression = base.oq(selectColumn);
                        this.E--;
                        return expression;
                    }
                }
            }
            blK table = KB(reference.Ov());
            SV schema = Ki(table);
            bzJ column;
            // A schema that throws Fm for an unknown column triggers fallback metadata: A for bqr
            // statements, H when dynamic columns are allowed, otherwise the error propagates.
            try
            {
                column = schema != null ? schema.w(reference.u()) : null;
            }
            catch (Fm)
            {
                if (base.i is bqr)
                {
                    column = A(table, reference.u(), dbs);
                }
                else if (allowDynamicColumns)
                {
                    column = H(table, reference);
                }
                else
                {
                    throw;
                }
            }
            bool isDocumentId = column != null && dOu.k(column);
            bool isKeyReference = column != null && dOu.mS(column);
            bool isExpiration = column != null && dOu.mX(column);
            string path = column == null ? null : dOu.mH(column);
            string pathName = column != null ? xF.Nc(column.tE(dOu.l), "") : "";
            bool isValueTable;
            // Only plain tables (not ii, iD or iS) can be value tables, as decided by the mapping
            // K.
            if (!table.ii() && !table.iD() && !table.iS())
            {
                isValueTable = K.Vk(table.A());
            }
            else
            {
                isValueTable = false;
            }
            if (isDocumentId)
            {
                // With nested-array joins the id is taken from the analyzer's alias M.j(), because
                // it() renders the base table under that alias.
                bool useIdExpression = il() || M != null && M.X();
                if (useIdExpression && dci)
                {
                    return sJ(table.A());
                }
                if (M != null && M.X())
                {
                    return "META(" + dOu.Q(M.j()) + ").id";
                }
                return "META(" + dOu.Q(table.f()) + ").id";
            }
            if (isKeyReference)
            {
                // A key reference renders the id of the key table that K maps this table to,
                // through sJ.
                string keyTable = K.Y(table.A());
                return sJ(keyTable);
            }
            if (isExpiration)
            {
                if (M != null && M.X())
                {
                    return "META(" + dOu.Q(M.j()) + ").expiration";
                }
                return "META(" + dOu.Q(table.f()) + ").expiration";
            }
            // In a value table, a column named "value" renders the whole document through sZ or
            // bF, not a field of it.
            if (isValueTable && xF.No(reference.u(), "value"))
            {
                if (dci)
                {
                    return sZ(table.A());
                }
                return this.bF(table);
            }
            if (path != null)
            {
                // A stored path is rendered by dcE.S using dbs as segment separator, after the
                // table qualifier.
                return this.bE(table) + "." + dcE.S(path, pathName, dbs);
            }
            return this.bE(table) + "." + dOu.Q(reference.u());
        }

        /// <summary>
        /// Literal parameters of kind 3 render in lower case; kinds 2 and 5 render as quoted text
        /// through xF.xN, with an empty value giving a pair of double quotes.
        /// </summary>
        public override string Gp(bqd parameter)
        {
            if (bhg.N(parameter.Ox()))
            {
                return base.Gp(parameter);
            }
            bll value = parameter.Oa();
            if (value.M() == (blh)3)
            {
                return value.j("").ToLower();
            }
            if (value.M() == (blh)2 || value.M() == (blh)5)
            {
                string text = value.j("");
                if (xF.xu(text))
                {
                    return "\"\"";
                }
                return xF.xN(text, true);
            }
            return base.Gp(parameter);
        }

        /// <summary>
        /// Returns the select item that an unqualified reference names, or null when the reference
        /// is qualified, has no match, or matches itself (same name, alias flag and alias); the
        /// last case prevents endless resolution.
        /// </summary>
        private bTq FindSelectColumn(bqT reference)
        {
            if (reference.Ov() != null)
            {
                return null;
            }
            bTq column = base.i.d(null, reference.u());
            if (column == null)
            {
                return null;
            }
            bool bothQualified = column.Ov() != null && reference.Ov() != null;
            bool sameColumn = column is bqT && column.u().Equals(reference.u()) && column.Ol() == reference.Ol() && column.g().Equals(reference.g()) && (!bothQualified || column.Ov().f().Equals(reference.Ov().f()));
            if (sameColumn)
            {
                return null;
            }
            return column;
        }

        /// <summary>
        /// These four helpers sort type codes into the groups that ConvertToType and Gi use to pick
        /// conversion wrappers.
        /// </summary>
        private bool IsStringType(int type)
        {
            return type == 16 || type == 1 || type == 1 || type == 1 || type == 1 || type == 9;
        }

        private bool IsIntegerType(int type)
        {
            return type == 11 || type == 12 || type == 10 || type == 2;
        }

        private bool IsDecimalType(int type)
        {
            return type == 7 || type == 8 || type == 15;
        }

        private bool IsDateTimeType(int type)
        {
            return type == 5 || type == 17 || type == 6;
        }

        /// <summary>
        /// Infers a type code for an expression; -99 means unknown and makes ConvertToType render
        /// the expression unchanged.
        /// </summary>
        public int KW(bTT expression)
        {
            if (expression is bTS)
            {
                return 3;
            }
            if (expression is bqT)
            {
                bqT reference = (bqT)expression;
                if (this.E == 0)
                {
                    // An unqualified reference to a select alias takes the type of the aliased
                    // expression; E guards against resolving it again.
                    bTq selectColumn = this.FindSelectColumn(reference);
                    if (selectColumn != null)
                    {
                        this.E++;
                        int selectType = this.KW(selectColumn);
                        this.E--;
                        return selectType;
                    }
                }
                blK table = KB(reference.Ov());
                SV schema = Ki(table);
                if (schema != null)
                {
                    try
                    {
                        return schema.Ef(reference.u());
                    }
                    catch (Fm)
                    {
                    }
                }
            }
            else if (expression is bqc)
            {
                bqc function = (bqc)expression;
                string name = function.u().ToUpper();
                bTy<bTT> arguments = function.H();
                if (name.Equals("CAST") && arguments.M() >= 2)
                {
                    // CAST takes its type from the literal text of the second argument, "string"
                    // when that has none.
                    string typeName = arguments.V(1).Oa().j("string");
                    return bFl.R(typeName);
                }
                if (name.Equals("CASE") && arguments.M() >= 3)
                {
                    // Checks arguments at indices 2, 4, 6 and so on, returning the first known
                    // type; with 4 arguments only index 2 is checked and then, since the count is
                    // even, index 3.
                    for (int index = 2; index < arguments.M(); index += 2)
                    {
                        int branchType = this.KW(arguments.V(index));
                        if (branchType != -99)
                        {
                            return branchType;
                        }
                    }
                    if (arguments.M() % 2 == 0)
                    {
                        return this.KW(arguments.V(arguments.M() - 1));
                    }
                }
                else
                {
                    if (name.Equals("AVG") || name.Equals("SUM"))
                    {
                        return 8;
                    }
                    if (name.Equals("COUNT") || name.Equals("COUNT_DISTINCT"))
                    {
                        return 11;
                    }
                    if (dcI.J.ContainsKey(name))
                    {
                        return dcI.J.N(name).j(arguments);
                    }
                }
            }
            else if (expression is blW)
            {
                blW literal = (blW)expression;
                if (literal.OF())
                {
                    bll value = literal.Oa();
                    // Literals of kind 1 have no usable type and give -99.
                    if (value.M() == (blh)1)
                    {
                        return -99;
                    }
                    return value.R();
                }
            }
            else if (expression is bqd)
            {
                bqd parameter = (bqd)expression;
                return this.KW(parameter.Ox());
            }
            return -99;
        }

        /// <summary>
        /// Wraps an expression so that it converts from its inferred type to targetType; unknown
        /// types, same-type literals, functions and parameters, and numeric literals or parameters
        /// bound for a numeric type are rendered unchanged.
        /// </summary>
        private string ConvertToType(bTT expression, int targetType)
        {
            bTT original = expression;
            int sourceType = this.KW(expression);
            if (sourceType == -99 || targetType == -99)
            {
                return oi(expression);
            }
            if (expression is bqT)
            {
                // The resolved select column only decides which shortcut applies; the original
                // reference is still what gets rendered.
                bTq selectColumn = this.FindSelectColumn((bqT)expression);
                if (selectColumn != null)
                {
                    expression = selectColumn;
                }
            }
            if (sourceType == targetType)
            {
                if (expression is bqc)
                {
                    return oi(original);
                }
                if (expression is blW || expression is bqd)
                {
                    return oi(original);
                }
            }
            if ((this.IsIntegerType(sourceType) || this.IsDecimalType(sourceType)) && (this.IsIntegerType(targetType) || this.IsDecimalType(targetType)))
            {
                if (expression is blW || expression is bqd)
                {
                    return oi(original);
                }
            }
            string sql = oi(original);
            if (this.IsStringType(sourceType))
            {
                // For example, a text-group source with an integer-group target becomes
                // "TRUNC(TONUMBER(x),0)", which drops any fractional part.
                if (this.IsIntegerType(targetType))
                {
                    return "TRUNC(TONUMBER(" + sql + "),0)";
                }
                if (this.IsDecimalType(targetType))
                {
                    return "TONUMBER(" + sql + ")";
                }
                if (targetType == 3)
                {
                    return "ARRAY_CONTAINS(['true', 't', 'yes', 'on'], LOWER(" + sql + "))";
                }
                if (targetType == 5)
                {
                    return "MILLIS_TO_STR(STR_TO_MILLIS(" + sql + "),'1111-11-11')";
                }
                if (targetType == 17)
                {
                    return "MILLIS_TO_STR(STR_TO_MILLIS(" + sql + "),'11:11:11')";
                }
            }
            else if (this.IsIntegerType(sourceType))
            {
                if (this.IsStringType(targetType))
                {
                    return "TOSTRING(" + sql + ")";
                }
                if (targetType == 3)
                {
                    return "TOBOOLEAN(" + sql + ")";
                }
                if (targetType == 5)
                {
                    return "MILLIS_TO_STR(" + sql + ",'1111-11-11')";
                }
                if (targetType == 17)
                {
                    return "MILLIS_TO_STR(" + sql + ",'11:11:11')";
                }
                if (targetType == 6)
                {
                    return "MILLIS_TO_STR(" + sql + ")";
                }
                if (this.IsIntegerType(targetType) || this.IsDecimalType(targetType))
                {
                    return "TONUMBER(" + sql + ")";
                }
            }
            else if (this.IsDecimalType(sourceType))
            {
                if (this.IsStringType(targetType))
                {
                    return "TOSTRING(" + sql + ")";
                }
                if (this.IsIntegerType(targetType))
                {
                    return "TRUNC(" + sql + ",0)";
                }
                if (targetType == 3)
                {
                    return "TOBOOLEAN(" + sql + ")";
                }
                if (targetType == 5)
                {
                    return "MILLIS_TO_STR(" + sql + ",'1111-11-11')";
                }
                if (targetType == 17)
                {
                    return "MILLIS_TO_STR(" + sql + ",'11:11:11')";
                }
                if (targetType == 6)
                {
                    return "MILLIS_TO_STR(" + sql + ")";
                }
                if (this.IsDecimalType(targetType))
                {
                    return "TONUMBER(" + sql + ")";
                }
            }
            else if (sourceType == 3)
            {
                if (this.IsStringType(targetType))
                {
                    return "TOSTRING(" + sql + ")";
                }
                if (this.IsIntegerType(targetType) || this.IsDecimalType(targetType))
                {
                    return "TONUMBER(" + sql + ")";
                }
            }
            else if (sourceType == 5)
            {
                if (this.IsIntegerType(targetType) || this.IsDecimalType(targetType))
                {
                    return "STR_TO_MILLIS(" + sql + ")";
                }
                if (targetType == 17)
                {
                    return "MILLIS_TO_STR(STR_TO_MILLIS(" + sql + "),'11:11:11')";
                }
            }
            else if (sourceType == 17)
            {
                if (this.IsIntegerType(targetType) || this.IsDecimalType(targetType))
                {
                    return "STR_TO_MILLIS(" + sql + ")";
                }
                if (targetType == 5)
                {
                    return "MILLIS_TO_STR(STR_TO_MILLIS(" + sql + "),'1111-11-11')";
                }
            }
            else if (sourceType == 6)
            {
                if (this.IsIntegerType(targetType) || this.IsDecimalType(targetType))
                {
                    return "STR_TO_MILLIS(" + sql + ")";
                }
                if (targetType == 5)
                {
                    return "MILLIS_TO_STR(STR_TO_MILLIS(" + sql + "),'1111-11-11')";
                }
                if (targetType == 17)
                {
                    return "MILLIS_TO_STR(STR_TO_MILLIS(" + sql + "),'11:11:11')";
                }
            }
            // Any pair not matched above, such as text to text of different codes, is rendered
            // unchanged.
            return sql;
        }

        /// <summary>
        /// CAST becomes ConvertToType on its first argument, using the type named by the second.
        /// </summary>
        public override string Gh(bqc function)
        {
            if (KX(function))
            {
                bTT operand = function.H().V(0);
                string typeName = function.H().V(1).Oa().j("string");
                return ConvertToType(operand, bFl.R(typeName));
            }
            if (this.Kc(function))
            {
                f("DOCUMENT(*) columns can only be used in SELECT clauses when Support Enhanced SQL is false", function);
                return "";
            }
            string name = function.u();
            // A name containing dbv is split and rebuilt by ba, then rendered by the base as a new
            // function with the same alias and arguments.
            if (name.Contains(dbv))
            {
                string[] nameParts = xF.xp(name, dbv);
                string translatedName = this.ba(nameParts);
                function = new bqc(translatedName, function.g(), function.H(), function.Ol(), function.L());
            }
            else
            {
                // Otherwise the translator may produce the whole text; an empty result means no
                // translation, so the base renders it.
                string translated = this.functionTranslator.I(function);
                if (!translated.Equals(""))
                {
                    return translated;
                }
            }
            // CASE expressions are wrapped in parentheses so the surrounding operators cannot bind
            // into them.
            if (xF.No(function.u(), "case"))
            {
                return "(" + base.Gh(function) + ")";
            }
            return base.Gh(function);
        }

        /// <summary>
        /// Renders a value list as an array literal, for example items a and b give "[a,b]".
        /// </summary>
        public override string Gy(bqO list)
        {
            bTT[] items = list.w();
            ddI sql = new ddI();
            sql.sF("[");
            for (int index = 0; index < items.Length; index++)
            {
                if (index > 0)
                {
                    sql.sF(",");
                }
                sql.sF(oi(items[index]));
            }
            sql.sF("]");
            return sql.ToString();
        }

        /// <summary>
        /// Text literals of kinds 2 and 5 render through xF.xN, an empty one as a pair of double
        /// quotes; other literals use the base rendering.
        /// </summary>
        public override string GW(blW literal)
        {
            bll value = literal.Oa();
            if (value == null)
            {
                return base.GW(literal);
            }
            if (value.M() == (blh)2 || value.M() == (blh)5)
            {
                string text = value.j("");
                if (xF.xu(text))
                {
                    return "\"\"";
                }
                return xF.xN(text, true);
            }
            return base.GW(literal);
        }

        /// <summary>
        /// Renders comparisons with type conversion on both sides, taken from the left operand's
        /// inferred type, unless the flag for that type group turns conversion off.
        /// </summary>
        public override string Gi(bTS condition)
        {
            if (!(condition is bqJ))
            {
                return base.Gi(condition);
            }
            bqJ comparison = (bqJ)condition;
            ddI sql = new ddI();
            // Operators 12 and 13 become IN and NOT IN against an array; the right operand must be
            // a bqO list.
            if (comparison.c() == (bEu)12 || comparison.c() == (bEu)13)
            {
                string inOperator = comparison.c() == (bEu)12 ? "IN" : "NOT IN";
                bTT left = comparison.L();
                bTT[] values = ((bqO)comparison.X()).w();
                int type = this.KW(left);
                bool convert;
                if (this.IsIntegerType(type) || this.IsDecimalType(type))
                {
                    convert = !dce;
                }
                else if (type == 3)
                {
                    convert = !dbw;
                }
                else if (this.IsStringType(type))
                {
                    convert = !dcf;
                }
                else if (IsDateTimeType(type))
                {
                    convert = !this.m;
                }
                else
                {
                    // Unknown or ungrouped types are always converted, which ConvertToType leaves
                    // unchanged when the type is -99.
                    convert = true;
                }
                bool compareAsMillis = false;
                // Date-time values are compared as milliseconds: with m false, "d IN [x]" becomes
                // STR_TO_MILLIS(d) IN [STR_TO_MILLIS(x')], where x' is x converted to d's type.
                if (convert && IsDateTimeType(type))
                {
                    compareAsMillis = true;
                    sql.sF("STR_TO_MILLIS(").sF(oi(left)).sF(")");
                }
                else if (convert)
                {
                    sql.sF(ConvertToType(left, type));
                }
                else
                {
                    sql.sF(oi(left));
                }
                sql.sF(" ").sF(inOperator).sF(" [");
                for (int index = 0; index < values.Length; index++)
                {
                    if (index > 0)
                    {
                        sql.sF(",");
                    }
                    if (convert)
                    {
                        if (compareAsMillis)
                        {
                            sql.sF("STR_TO_MILLIS(");
                        }
                        sql.sF(ConvertToType(values[index], type));
                        if (compareAsMillis)
                        {
                            sql.sF(")");
                        }
                    }
                    else
                    {
                        sql.sF(oi(values[index]));
                    }
                }
                sql.sF("]");
            }
            else
            {
                // Operator 9 is rendered as the constant false.
                if (comparison.c() == (bEu)9)
                {
                    return "false";
                }
                bTT left = comparison.L();
                bTT right = comparison.X();
                string valuedSuffix = null;
                if (comparison.c() == (bEu)8)
                {
                    valuedSuffix = " IS NOT VALUED";
                }
                else if (comparison.c() == (bEu)7)
                {
                    valuedSuffix = " IS VALUED";
                }
                bll leftValue = left.Oa();
                bll rightValue = right.Oa();
                // For operators 8 and 7, a kind-1 literal on either side turns the comparison into
                // "other IS NOT VALUED" or "other IS VALUED".
                if (valuedSuffix != null)
                {
                    if (left.OF() && leftValue.M() == (blh)1)
                    {
                        sql.sF(oi(right)).sF(valuedSuffix);
                        return sql.ToString();
                    }
                    if (right.OF() && rightValue.M() == (blh)1)
                    {
                        sql.sF(oi(left)).sF(valuedSuffix);
                        return sql.ToString();
                    }
                }
                int type = this.KW(left);
                bool convert;
                if (this.IsIntegerType(type) || this.IsDecimalType(type))
                {
                    convert = !dce;
                }
                else if (type == 3)
                {
                    convert = !dbw;
                }
                else if (this.IsStringType(type))
                {
                    convert = !dcf;
                }
                else if (IsDateTimeType(type))
                {
                    convert = !this.m;
                }
                else
                {
                    convert = true;
                }
                string comparisonOperator;
                // Otherwise operator 8 is written as "=" and 7 as "!="; all others use the
                // comparison's own operator text.
                if (comparison.c() == (bEu)8)
                {
                    comparisonOperator = "=";
                }
                else if (comparison.c() == (bEu)7)
                {
                    comparisonOperator = "!=";
                }
                else
                {
                    comparisonOperator = comparison.sO();
                }
                bool compareAsMillis = false;
                if (convert && IsDateTimeType(type))
                {
                    compareAsMillis = true;
                    sql.sF("STR_TO_MILLIS(").sF(oi(left)).sF(")");
                }
                else if (convert)
                {
                    sql.sF(ConvertToType(left, type));
                }
                else
                {
                    sql.sF(oi(left));
                }
                sql.sF(" ").sF(comparisonOperator).sF(" ");
                if (convert)
                {
                    if (compareAsMillis)
                    {
                        sql.sF("STR_TO_MILLIS(");
                    }
                    sql.sF(ConvertToType(right, type));
                    if (compareAsMillis)
                    {
                        sql.sF(")");
                    }
                }
                else
                {
                    sql.sF(oi(right));
                }
            }
            return sql.ToString();
        }

        /// <summary>
        /// Base table text for it(): the mapped name of the table, quoted by dOu.Q.
        /// </summary>
        protected internal virtual string bv(string tableName)
        {
            return dOu.Q(K.Vr(tableName));
        }

        /// <summary>
        /// Case-insensitive test for a CAST function.
        /// </summary>
        protected internal bool KX(bTT expression)
        {
            return expression is bqc && ((bqc)expression).u().ToLower().Equals("cast");
        }

        /// <summary>
        /// Ranks the type-code groups from 1 to 5, and 0 for any other code; for example 8 gives 3
        /// and 16 gives 5.
        /// </summary>
        protected internal int KG(int type)
        {
            switch (type)
            {
                case 3:
                    return 1;
                case 5:
                case 6:
                case 17:
                    return 2;
                case 2:
                case 10:
                case 11:
                case 12:
                    return 4;
                case 7:
                case 8:
                case 15:
                    return 3;
                case 1:
                case 16:
                    return 5;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Resolves a reference's table against the statement being rendered.
        /// </summary>
        protected internal blK KB(blK table)
        {
            return dOu.T(base.i, table);
        }

        /// <summary>
        /// The column is not consulted; the result depends only on hasMultipleSources.
        /// </summary>
        protected internal bool Kr(bTq column)
        {
            return this.hasMultipleSources;
        }

        protected internal string Kv(blK table)
        {
            return K.Vr(table.A());
        }

        protected internal string Ks(blK table)
        {
            return K.VV(table.A());
        }

        protected internal string Ka(blK table)
        {
            return K.Vd(table.A());
        }

        protected internal string Kf(blK table)
        {
            return K.Vg(table.A());
        }

        /// <summary>
        /// Tables marked ii have no schema; others are looked up in dbp by lower-cased A().
        /// </summary>
        protected internal SV Ki(blK table)
        {
            if (table.ii())
            {
                return null;
            }
            return dbp.N(table.A().ToLower());
        }

        /// <summary>
        /// True only for a function that xF.No matches to the name "DOCUMENT".
        /// </summary>
        protected internal bool Kc(bTq column)
        {
            if (!(column is bqc))
            {
                return false;
            }
            bqc function = (bqc)column;
            return xF.No(function.u(), "DOCUMENT");
        }

        /// <summary>
        /// Copies every option to another generator; R is assigned after target.u, so the target
        /// shares this error list instead of the fresh one that u creates.
        /// </summary>
        protected internal void KP(dOI target)
        {
            target.f(dbw);
            target.c(this.m);
            target.P(dce);
            target.Y(dcf);
            target.T(dbt);
            target.L(dbs);
            target.Q(dbv);
            target.u(dcj);
            target.B(allowDynamicColumns);
            target.N(dci);
            target.X(this.d);
            target.R = R;
        }

        /// <summary>
        /// Builds fallback metadata for a column the schema lacks, storing its name, its path as
        /// split by the separator, and "true" under dOu.r; the nested flags depend on whether the
        /// name matches dOu.R(separator).
        /// </summary>
        public static bzJ A(blK table, string columnName, string separator)
        {
            bool isNested = xF.No(columnName, dOu.R(separator));
            dIE properties = new dIE();
            properties.H(dOu.dcw, columnName);
            properties.H(dOu.l, dcE.L(columnName, separator, true));
            properties.H(dOu.r, "true");
            return new bzJ(0, "EvdeFen", "Couchbase", table.A(), table.f(), columnName, columnName, 16, 2000, 0, 0, false, false, false, !isNested, isNested, isNested, false, "", "", properties);
        }

        /// <summary>
        /// Builds fallback metadata for a dynamic column with type code -99, so KW treats it as
        /// unknown and no conversions are applied.
        /// </summary>
        protected internal bzJ H(blK table, bTq column)
        {
            dIE properties = new dIE();
            properties.H(dOu.dcw, column.u());
            properties.H(dOu.l, dcE.L(column.u(), dbs, true));
            return new bzJ(0, "EvdeFen", "Couchbase", table.A(), table.f(), column.u(), column.u(), -99, 2000, 0, 0, false, false, false, true, false, false, false, "", "", properties);
        }

        /// <summary>
        /// Returns a copy of the column without its alias, or the column itself when it has none or
        /// is blg; unsupported kinds give null, which Kh handles by keeping the original.
        /// </summary>
        protected internal bTq Km(bTq column)
        {
            if (column is blg || !column.Ol())
            {
                return column;
            }
            if (column is bqT)
            {
                bqT reference = (bqT)column;
                return new bqT(reference.Ov(), reference.u(), (string)null, reference.On(), false);
            }
            if (column is bqc)
            {
                bqc function = (bqc)column;
                return new bqc(function.u(), (string)null, function.H(), false, function.L());
            }
            if (column is bqd)
            {
                bqd parameter = (bqd)column;
                return new bqd((string)null, (blW)parameter.Ox());
            }
            if (column is blm)
            {
                blm subquery = (blm)column;
                return new blm((string)null, (blu)subquery.Ox());
            }
            if (column is brO)
            {
                brO expression = (brO)column;
                return new brO((string)null, (brc)expression.Ox());
            }
            return null;
        }

        /// <summary>
        /// Maps a GROUP BY reference to the unaliased select item it names, or to itself when no
        /// item matches.
        /// </summary>
        protected internal bTq Kh(bqT reference)
        {
            bTq column = this.FindSelectColumn(reference);
            bool resolved = false;
            if (column == null)
            {
                column = reference;
            }
            else
            {
                resolved = true;
            }
            bTq unaliased = this.Km(column);
            if (unaliased != null)
            {
                column = unaliased;
            }
            if (!resolved && !(column is bqT))
            {
                f("Unable to determine whether GROUP BY expression is safe", reference);
            }
            return column;
        }

        /// <summary>
        /// True when an expression is built only from group keys, aggregates, literals and
        /// parameters; subqueries and unknown kinds return false, and EXISTS is checked as a
        /// subquery, so it fails too.
        /// </summary>
        protected internal bool u(bTT expression, IOF<string, string> groupKeys)
        {
            if (expression == null)
            {
                return true;
            }
            if (expression is bqc)
            {
                bqc function = (bqc)expression;
                if (dOF.T(expression, false))
                {
                    return true;
                }
                bTc<bTT> arguments = function.H().g();
                try
                {
                    while (arguments.MoveNext())
                    {
                        if (!this.u(arguments.Current, groupKeys))
                        {
                            return false;
                        }
                    }
                }
                finally
                {
                    if (arguments != null)
                    {
                        ((System.IDisposable)arguments).Dispose();
                    }
                }
                return true;
            }
            // A reference is rendered with E = 1 so that its text matches keys produced in the
            // same way.
            if (expression is bqT)
            {
                this.E = 1;
                string key = oi(expression);
                this.E = 0;
                return groupKeys.ContainsKey(key);
            }
            if (expression is brO)
            {
                brO wrapped = (brO)expression;
                return this.u(wrapped.Ox(), groupKeys);
            }
            if (expression is blm)
            {
                blm subquery = (blm)expression;
                return this.u(subquery.Ox(), groupKeys);
            }
            if (expression is bqd || expression is blW)
            {
                return true;
            }
            if (expression is bqW)
            {
                bqW unary = (bqW)expression;
                return this.u(unary.Y(), groupKeys);
            }
            if (expression is brc)
            {
                brc binary = (brc)expression;
                return this.u(binary.L(), groupKeys) && this.u(binary.e(), groupKeys);
            }
            if (expression is blu)
            {
                return false;
            }
            if (expression is bqI)
            {
                bqI negation = (bqI)expression;
                return this.u(negation.u(), groupKeys);
            }
            if (expression is bTz)
            {
                bTz exists = (bTz)expression;
                return this.u(new blu(exists.M()), groupKeys);
            }
            if (expression is bTV)
            {
                bTV logical = (bTV)expression;
                return this.u(logical.A(), groupKeys) && this.u(logical.I(), groupKeys);
            }
            if (expression is bqJ)
            {
                bqJ comparison = (bqJ)expression;
                return this.u(comparison.w(), groupKeys) && this.u(comparison.L(), groupKeys) && this.u(comparison.X(), groupKeys);
            }
            return false;
        }

        /// <summary>
        /// True when an expression contains no column reference; functions, operators and subquery
        /// select lists are searched recursively, and literals, parameters and null count as
        /// constant.
        /// </summary>
        protected internal bool KY(bTT expression)
        {
            if (expression == null)
            {
                return true;
            }
            if (expression is bqc)
            {
                bqc function = (bqc)expression;
                bTc<bTT> arguments = function.H().g();
                try
                {
                    while (arguments.MoveNext())
                    {
                        if (!KY(arguments.Current))
                        {
                            return false;
                        }
                    }
                }
                finally
                {
                    if (arguments != null)
                    {
                        ((System.IDisposable)arguments).Dispose();
                    }
                }
                return true;
            }
            if (expression is bqT)
            {
                return false;
            }
            if (expression is brO)
            {
                brO wrapped = (brO)expression;
                return KY(wrapped.Ox());
            }
            if (expression is blm)
            {
                blm subquery = (blm)expression;
                return KY(subquery.Ox());
            }
            if (expression is bqd || expression is blW)
            {
                return true;
            }
            if (expression is bqW)
            {
                bqW unary = (bqW)expression;
                return KY(unary.Y());
            }
            if (expression is brc)
            {
                brc binary = (brc)expression;
                return KY(binary.L()) && KY(binary.e());
            }
            if (expression is blu)
            {
                blu query = (blu)expression;
                bTc<bTq> columns = query.V().tC().g();
                try
                {
                    while (columns.MoveNext())
                    {
                        if (!KY(columns.Current))
                        {
                            return false;
                        }
                    }
                }
                finally
                {
                    if (columns != null)
                    {
                        ((System.IDisposable)columns).Dispose();
                    }
                }
                return true;
            }
            if (expression is bqI)
            {
                bqI negation = (bqI)expression;
                return KY(negation.u());
            }
            if (expression is bTz)
            {
                bTz exists = (bTz)expression;
                return KY(new blu(exists.M()));
            }
            if (expression is bTV)
            {
                bTV logical = (bTV)expression;
                return KY(logical.A()) && KY(logical.I());
            }
            if (expression is bqJ)
            {
                bqJ comparison = (bqJ)expression;
                return KY(comparison.w()) && KY(comparison.L()) && KY(comparison.X());
            }
            return false;
        }
    }
}
