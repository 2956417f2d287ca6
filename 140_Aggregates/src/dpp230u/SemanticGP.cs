/*
 * Holds the semantic rewrite steps for parsed SQL statements. Four Gsz steps, each tagged with a
 * GEX value, use Dy to decide whether a statement applies and DG to run a rewriter or checker on
 * it, sending failures to the shared error list cck. The GhK rewriters all follow one pattern.
 * They ignore non-GTz statements, recurse into both sides of a GXU union, run a GsF visitor built
 * from the rewriter, and then rewrite the GXd's select list and clauses through setters. Gmq
 * qualifies columns through a ColumnQualifier, GmO shortens aliases, and GmF and GmT swap aliases
 * and aliased expressions in GROUP BY or ORDER BY. GmE is a separate visitor that uses catalog key
 * columns to remove DISTINCT and GROUP BY.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace dpp230u {
    /// <summary>
    /// Step tagged ExpandSelect. The errors list handed to the base is reached in DG as cck, so the
    /// Ghl rewriter records its failures there.
    /// </summary>
    internal sealed class GmK : Gsz {
        public GmK(JB catalog, System.Collections.Generic.IList<System.Exception> errors) : base(GEX.ExpandSelect, catalog, errors) {
        }
        protected internal override void DG(GOU statement) {
            // A fresh Ghl with no parent is built on each call, so no rewriter state carries over
            // from one statement to the next.
            Ghl rewriter = new Ghl(null, cck);
            rewriter.n(statement, b);
        }
        protected internal override bool Dy(GOU statement) {
            // This is the only step here that also accepts statements for which Gsz.c holds; the
            // other three test Gsz.m alone.
            bool applies = Gsz.m(statement) || Gsz.c(statement);
            return applies;
        }
    }
    internal sealed class Gml : Gsz {
        public Gml(JB catalog, System.Collections.Generic.IList<System.Exception> errors) : base(GEX.CheckStatement, catalog, errors) {
        }
        protected internal override void DG(GOU statement) {
            // A failed check is caught and added to cck rather than thrown, so DG returns normally
            // even for a statement that fails.
            try {
                new Gmh().ef(new GTh(statement));
            } catch (System.Exception ex) {
                cck.Add(ex);
            }
        }
        protected internal override bool Dy(GOU statement) {
            bool applies = Gsz.m(statement);
            return applies;
        }
    }
    internal sealed class GmI : Gsz {
        public GmI(JB catalog, System.Collections.Generic.IList<System.Exception> errors) : base(GEX.TruncateAliases, catalog, errors) {
        }
        protected internal override void DG(GOU statement) {
            // The TruncateAliases step delegates to GmO, defined below, which only touches
            // generated aliases longer than 128 characters.
            GmO rewriter = new GmO(null, cck);
            rewriter.n(statement, b);
        }
        protected internal override bool Dy(GOU statement) {
            bool applies = Gsz.m(statement);
            return applies;
        }
    }
    internal sealed class Gmn : Gsz {
        public Gmn(JB catalog, System.Collections.Generic.IList<System.Exception> errors) : base(GEX.RewriteStatement, catalog, errors) {
        }
        protected internal override void DG(GOU statement) {
            // Gsd does the rewrite itself; this step only gates it with Gsz.m and supplies cck.
            Gsd rewriter = new Gsd(null, cck);
            rewriter.n(statement, b);
        }
        protected internal override bool Dy(GOU statement) {
            bool applies = Gsz.m(statement);
            return applies;
        }
    }

    // Expands wildcards and qualifies column references with their tables.
    internal sealed class Gmq : GhK {
        public Gmq(GhK parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors) {
        }

        /// <summary>
        /// Rewrites the inner table Y() of a table for which GR() holds. It reuses CL on a
        /// throwaway select, so the inner table's columns and joins get the same qualification as a
        /// top-level FROM.
        /// </summary>
        private GXr ExpandDerivedTable(GXr table, JB catalog) {
            if (!table.GR()) {
                return table;
            }
            // The wrapper has an empty select list and the inner table as its FROM, which is the
            // shape CL needs to reach the FROM and its joins.
            GXd wrapper = new GXd((Em)null);
            wrapper.yh(new GOn<GOT>());
            wrapper.Db(table.Y());
            CL(wrapper, catalog);
            GXr rewritten = wrapper.oM();
            // If CL left the wrapper's FROM as the same object, nothing changed and the caller
            // keeps its table. Otherwise a new GXr is built that copies F(), R() and the join
            // chain i() around the rewritten inner table.
            if (object.ReferenceEquals(rewritten, table.Y())) {
                return table;
            }
            return new GXr((string)null, (string)null, table.F(), table.R(), table.i(), rewritten, (GTz)null, (GXY)null, (GFY)null, (GTC)null);
        }

        /// <summary>
        /// Works in a fixed order: nested statements (via the visitor), select list, FROM and
        /// joins, WHERE, GROUP BY, HAVING, ORDER BY. One ColumnQualifier is carried through, and
        /// its clause is switched before each part so that Cu can treat alias references
        /// differently per clause.
        /// </summary>
        public override void CL(GOU statement, JB catalog) {
            if (!(statement is GTz)) {
                return;
            }
            // For a union, each side is a full statement with its own tables, so each is handled
            // independently and the union itself has nothing to rewrite.
            if (statement is GXU) {
                GXU union = (GXU)statement;
                CL(union.d(), catalog);
                CL(union.p(), catalog);
                return;
            }
            // The visitor is given this rewriter, the inherited S and the catalog, and it runs
            // before the select list is touched.
            GsF visitor = new GsF(this, S, catalog);
            statement.yI(visitor);
            GOn<GXr> tables = GXO.n(statement, TableOptions);
            // With no tables there is nothing to qualify against and no wildcard to expand, so the
            // statement is left as is.
            if (tables.B() == 0) {
                return;
            }
            GXd select = (GXd)statement;
            GOn<GOT> columns = select.oS();
            // Aliased select columns are gathered during the loop but handed to the qualifier only
            // after the loop, so the select list itself is qualified without regard to aliases.
            GOn<GOT> aliasedColumns = new GOn<GOT>();
            ColumnQualifier qualifier = new ColumnQualifier();
            qualifier.SetClause(GEW.Select);
            qualifier.SetCatalog(catalog);
            qualifier.SetTables(tables);
            // The bound is kept in a variable because wildcard expansion grows the list while it
            // is walked.
            int count = select.oS().B();
            int index = 0;
            while (index < count) {
                GOT column = columns.c(index);
                if (column.PC()) {
                    aliasedColumns.Add(column);
                }
                // A column that already has a Pb() value is skipped, the same test the qualifier's
                // Cu applies, so already qualified references are never rebuilt.
                if (column.Pb() != null) {
                    index++;
                } else if (column is GXm) {
                    for (int n = 0; n < tables.B(); n++) {
                        GXr table = tables.c(n);
                        columns.B(index + n, new GXm(new GXr(table.R())));
                    }
                    int tableCount = tables.B();
                    columns.RemoveAt(index + tableCount);
                    count--;
                    index += tableCount;
                    count += tableCount;
                } else {
                    // Gsl.J consults the qualifier's Cu and CG. The list slot is only replaced
                    // when a new object came back, which happens only when exactly one table holds
                    // the column.
                    GOT qualified = (GOT)Gsl.J(column, null, qualifier);
                    if (!object.ReferenceEquals(column, qualified)) {
                        columns.k(index, qualified);
                    }
                    index++;
                }
            }
            // From here on, GROUP BY, HAVING and ORDER BY references that name a select alias are
            // left unqualified. Join conditions below still run with clause Select, where Cu
            // accepts every unqualified column before looking at aliases.
            qualifier.SetSelectColumns(aliasedColumns);
            select.yh(columns);
            GXr from = select.oM();
            // A derived FROM table is expanded first, so its inner tables get their own
            // qualification before the outer join chain is walked.
            if (from.GR()) {
                from = ExpandDerivedTable(from, catalog);
            }
            GFJ join = from.i();
            // Each join's table and condition are rewritten. If either changed, a new GFJ is built
            // and Gsl.R swaps it into the FROM tree. The walk continues from the rewritten table's
            // i(), which ExpandDerivedTable preserves, so a chain a JOIN b JOIN c visits both
            // joins.
            while (join != null) {
                GXr joined = join.n();
                if (joined.GR()) {
                    joined = ExpandDerivedTable(joined, catalog);
                }
                GOJ condition = (GOJ)Gsl.J(join.p(), null, qualifier);
                if (!object.ReferenceEquals(condition, join.p()) || !object.ReferenceEquals(joined, join.n())) {
                    GFJ rewrittenJoin = new GFJ(join.T(), joined, condition, join.k(), join.A());
                    from = Gsl.R(from, join, rewrittenJoin);
                }
                join = joined.i();
            }
            // The FROM is only set again when some derived table or join produced a new object.
            if (!object.ReferenceEquals(from, select.oM())) {
                select.Db(from);
            }
            if (select.oa() != null) {
                // In WHERE, Cu accepts every unqualified column, as in the select list, so a
                // select alias used there is looked up as a table column.
                qualifier.SetClause(GEW.Where);
                select.yv((GOJ)Gsl.J(select.oa(), null, qualifier));
            }
            GOn<GOF> groupBy = select.Po();
            // Items are replaced in place, and the list is stored back through i() together with
            // the existing PP() value so that value is kept.
            if (groupBy != null && groupBy.B() > 0) {
                qualifier.SetClause(GEW.GroupBy);
                for (int n = 0; n < groupBy.B(); n++) {
                    GOF item = groupBy.c(n);
                    GOF qualifiedItem = Gsl.J(item, null, qualifier);
                    if (!object.ReferenceEquals(item, qualifiedItem)) {
                        groupBy.k(n, qualifiedItem);
                    }
                }
                select.i(groupBy, select.PP());
            }
            if (select.X() != null) {
                qualifier.SetClause(GEW.Having);
                select.X((GOJ)Gsl.J(select.X(), null, qualifier));
            }
            GOn<GTF> orderBy = select.PG();
            if (orderBy != null && orderBy.B() > 0) {
                qualifier.SetClause(GEW.OrderBy);
                // GTF items are rebuilt rather than edited, copying i(), c() and F() so only the
                // sort expression changes.
                for (int n = 0; n < orderBy.B(); n++) {
                    GTF sortItem = orderBy.c(n);
                    GOF expression = sortItem.X();
                    GOF qualifiedExpression = Gsl.J(expression, null, qualifier);
                    if (!object.ReferenceEquals(expression, qualifiedExpression)) {
                        orderBy.k(n, new GTF(qualifiedExpression, sortItem.i(), sortItem.c(), sortItem.F()));
                    }
                }
                select.DK(orderBy);
            }
            // The qualifier keeps only its first error, ambiguous or unknown, and it is thrown
            // only when oI() holds. Otherwise unresolved columns simply stay unqualified.
            if (select.oI() && qualifier.Error() != null) {
                throw qualifier.Error();
            }
        }

        /// <summary>
        /// A single shared Gsh built with true, used both here and in FindTable whenever GXO.n
        /// collects a statement's tables.
        /// </summary>
        private static readonly Gsh TableOptions = new Gsh(true);

        /// <summary>
        /// Rewrite policy handed to Gsl.J. The setters must be called before use: tables and
        /// catalog before any CG call, and clause before each part. Select columns stay null until
        /// the select list is done, which makes Cu accept every unqualified column.
        /// </summary>
        internal sealed class ColumnQualifier : GhX {
            private GOn<GXr> tables;
            private GOn<GOT> selectColumns;
            private JB catalog;
            private GEW clause = GEW.Select;
            private System.Exception error = null;

            public void SetClause(GEW value) {
                clause = value;
            }
            public void SetCatalog(JB value) {
                catalog = value;
            }
            public void SetTables(GOn<GXr> value) {
                tables = value;
            }
            public void SetSelectColumns(GOn<GOT> value) {
                selectColumns = value;
            }

            /// <summary>
            /// Decides whether a node is rewritten. Only unqualified GFF nodes qualify, and a
            /// wildcard below another node is refused. In SELECT and WHERE every such column is
            /// accepted. In other clauses a column whose name equals a select alias is refused, so
            /// ORDER BY total keeps referring to the alias total.
            /// </summary>
            public bool Cu(GOF expression, GOF parent) {
                if (expression is GXm && parent != null) {
                    return false;
                }
                if (!(expression is GFF)) {
                    return false;
                }
                GFF column = (GFF)expression;
                if (column.Pb() != null) {
                    return false;
                }
                if (clause == GEW.Select || clause == GEW.Where) {
                    return true;
                }
                if (selectColumns == null || selectColumns.B() == 0) {
                    return true;
                }
                GOE<GOT> enumerator = selectColumns.T();
                try {
                    while (enumerator.MoveNext()) {
                        GOT selected = enumerator.Current;
                        if (YW.QK(selected.W(), column.i())) {
                            return false;
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
                return true;
            }

            /// <summary>
            /// Looks for the column in every table. Exactly one match yields a qualified copy; zero
            /// or several matches keep the expression unchanged and record the first error only, so
            /// a later different failure does not overwrite it.
            /// </summary>
            public GOF CG(GOF expression, GOF parent) {
                GFF column = (GFF)expression;
                GOn<GXr> matches = new GOn<GXr>();
                for (int n = 0; tables != null && n < tables.B(); n++) {
                    GXr match = FindTable(tables.c(n), column, catalog);
                    if (match != null) {
                        matches.Add(match);
                    }
                }
                if (matches.B() > 1) {
                    if (error == null) {
                        error = GmC.s("Column Ambiguous Exception", "Column '{0}' is ambiguous.", new object[] { column.i() });
                    }
                } else if (matches.B() == 0) {
                    if (error == null) {
                        error = GmC.s("Column Ambiguous Exception", "Unknown column '{0}'.", new object[] { column.i() });
                    }
                }
                if (matches.B() != 1) {
                    return expression;
                }
                return Qualify(column, matches.c(0));
            }

            /// <summary>
            /// Returns the given outer table, not an inner one, when the column can come from it.
            /// Tables are searched in three ways depending on their kind: subquery, GR() nesting,
            /// or catalog table.
            /// </summary>
            private GXr FindTable(GXr table, GFF column, JB tableCatalog) {
                if (table.GF()) {
                    // A subquery table matches if its select list contains any wildcard, since its
                    // columns cannot then be ruled out, or an item whose W() equals the column's
                    // name.
                    GOn<GOT> columns = table.W().oS();
                    GOE<GOT> enumerator = columns.T();
                    try {
                        while (enumerator.MoveNext()) {
                            GOT candidate = enumerator.Current;
                            if (candidate is GXm) {
                                return table;
                            }
                            if (YW.QK(candidate.W(), column.i())) {
                                return table;
                            }
                        }
                    } finally {
                        if (enumerator != null) {
                            ((System.IDisposable)enumerator).Dispose();
                        }
                    }
                    return null;
                }
                if (table.GR()) {
                    // For a GR() table, the inner table is wrapped in an empty select so GXO.n can
                    // list its tables, and each is searched recursively. A hit returns the outer
                    // table, so the qualifier used is its R().
                    GXd wrapper = new GXd((Em)null);
                    wrapper.yh(new GOn<GOT>());
                    wrapper.Db(table.Y());
                    GOn<GXr> innerTables = GXO.n(wrapper, Gmq.TableOptions);
                    GOE<GXr> enumerator = innerTables.T();
                    try {
                        while (enumerator.MoveNext()) {
                            GXr inner = enumerator.Current;
                            if (FindTable(inner, column, tableCatalog) != null) {
                                return table;
                            }
                        }
                    } finally {
                        if (enumerator != null) {
                            ((System.IDisposable)enumerator).Dispose();
                        }
                    }
                    return null;
                }
                // A catalog table is only searched when a catalog was supplied. Without one, no
                // catalog table matches, and CG then records an unknown-column error.
                if (table.GY() && tableCatalog != null) {
                    GzG[] tableColumns = tableCatalog.QM(table.c(), table.J(), table.F());
                    foreach (GzG info in tableColumns) {
                        if (YW.QK(info.i(), column.i())) {
                            return table;
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// The new reference is built from the table's R() only. When PC() holds the column
            /// keeps its W(), and otherwise only the name i() is carried over.
            /// </summary>
            private GFF Qualify(GFF column, GXr table) {
                if (column.PC()) {
                    return new GFF(new GXr(table.R()), column.i(), column.W());
                }
                return new GFF(new GXr(table.R()), column.i());
            }

            public System.Exception Error() {
                return error;
            }
        }
    }

    // Drops DISTINCT and GROUP BY when they only repeat the table's key columns.
    internal sealed class GmE : GEq {
        /// <summary>
        /// Every nested GmE gets this same catalog, so subqueries at any depth look up key columns
        /// the same way.
        /// </summary>
        private JB catalog;
        public GmE(JB value) {
            catalog = value;
        }
        /// <summary>
        /// Visits the tables inside a table. A subquery gets a fresh GmE whose failures are
        /// swallowed. A GR() table is entered through Y(), and a join through i().n(), which
        /// recurses again and so follows the whole chain.
        /// </summary>
        public void yw(GXr table) {
            if (table.GF()) {
                GTz subquery = table.W();
                try {
                    subquery.yI(new GmE(catalog));
                } catch (System.Exception) {
                }
            }
            if (table.GR()) {
                yw(table.Y());
            }
            if (table.Gq()) {
                yw(table.i().n());
            }
        }

        /// <summary>
        /// Only one catalog table without joins is considered, since key columns prove uniqueness
        /// only for rows of a single table. When the select list contains every key column,
        /// DISTINCT goes. When the key columns appear in GROUP BY and there is no HAVING, GROUP BY
        /// is cleared.
        /// </summary>
        public void yw(GOU statement) {
            if (!(statement is GXd)) {
                return;
            }
            GXd select = (GXd)statement;
            // Nothing to remove unless DISTINCT is set or GROUP BY has items.
            if (!select.V() && select.Po().B() == 0) {
                return;
            }
            if (GJU.T(select.oS())) {
                return;
            }
            GXr table = statement.oM();
            if (!table.GY() || table.Gq()) {
                return;
            }
            // If the catalog is missing or QM throws, the column list stays empty, so keyColumns
            // is empty and both removals below are blocked by their keyColumns.oP() > 0 test.
            GzG[] tableColumns = new GzG[0];
            if (catalog != null) {
                try {
                    tableColumns = catalog.QM(table.c(), table.J(), table.F());
                } catch (System.Exception) {
                }
            }
            Gnn<GzG> keyColumns = new Gnn<GzG>();
            foreach (GzG info in tableColumns) {
                if (info.hY()) {
                    keyColumns.Add(info);
                }
            }
            // The matcher's Gb gives 0 only for GFF columns named like a key column. GXO.V
            // collects the select columns into matched through it.
            GBV<GOT> matcher = new KeyColumnMatcher<GOT>(keyColumns);
            GOn<GOT> matched = new GOn<GOT>();
            GXO.V<GOT>(statement.oS(), matched, matcher);
            // Distinct names are counted so a key column selected twice is not counted twice. For
            // example, with key (id) and SELECT DISTINCT id, name, one distinct key name equals
            // one key column and DISTINCT is dropped. With key (a, b) and SELECT DISTINCT a, the
            // count is 1 against 2 and DISTINCT stays.
            if (CountDistinctNames(matched) == keyColumns.oP() && keyColumns.oP() > 0) {
                select.V(false);
            }
            // DISTINCT is also dropped when every GROUP BY item names a selected column, as grouping
            // then already yields distinct rows. Counting stops at the first group item that is not
            // a selected column.
            if (select.V() && select.Po().B() > 0) {
                int covered = 0;
                GOE<GOF> groupEnumerator = select.Po().T();
                try {
                    while (groupEnumerator.MoveNext()) {
                        GOF item = groupEnumerator.Current;
                        if (!(item is GOT)) {
                            break;
                        }
                        GOT groupColumn = (GOT)item;
                        bool found = false;
                        GOE<GOT> selectEnumerator = select.oS().T();
                        try {
                            while (selectEnumerator.MoveNext()) {
                                GOT selected = selectEnumerator.Current;
                                if (YW.QK(groupColumn.W(), selected.W())) {
                                    found = true;
                                    break;
                                }
                            }
                        } finally {
                            if (selectEnumerator != null) {
                                ((System.IDisposable)selectEnumerator).Dispose();
                            }
                        }
                        if (!found) {
                            break;
                        }
                        covered++;
                    }
                } finally {
                    if (groupEnumerator != null) {
                        ((System.IDisposable)groupEnumerator).Dispose();
                    }
                }
                if (covered == select.Po().B()) {
                    select.V(false);
                }
            }
            // Each GFF group item is replaced by the select column whose W() equals its W(), so
            // the key check uses that select column's i(). Non-GFF items are not collected and
            // take no part in the check.
            GOn<GOT> groupColumns = new GOn<GOT>();
            for (int n = 0; n < select.Po().B(); n++) {
                GOF item = select.Po().c(n);
                if (!(item is GFF)) {
                    continue;
                }
                GFF groupColumn = (GFF)item;
                GOE<GOT> selectEnumerator = statement.oS().T();
                try {
                    while (selectEnumerator.MoveNext()) {
                        GOT selected = selectEnumerator.Current;
                        if (selected is GXm || !(selected is GFF)) {
                            continue;
                        }
                        if (YW.QK(selected.W(), groupColumn.W())) {
                            groupColumn = (GFF)selected;
                            break;
                        }
                    }
                } finally {
                    if (selectEnumerator != null) {
                        ((System.IDisposable)selectEnumerator).Dispose();
                    }
                }
                groupColumns.Add(groupColumn);
            }
            matched.Clear();
            GXO.V<GOT>(groupColumns, matched, matcher);
            // A HAVING clause keeps GROUP BY even when the key columns are all grouped, because
            // clearing the grouping would leave HAVING without one.
            if (CountDistinctNames(matched) == keyColumns.oP() && keyColumns.oP() > 0 && select.X() == null) {
                select.Po().Clear();
            }
        }

        /// <summary>
        /// Columns need no handling, so this overload is intentionally empty.
        /// </summary>
        public void yw(GOT column) {
        }

        /// <summary>
        /// Counts the names i() of the columns, treating two names as the same when YW.QK holds.
        /// For example, [id, id, name] gives 2.
        /// </summary>
        private static int CountDistinctNames(GOn<GOT> columns) {
            List<string> names = new List<string>();
            GOE<GOT> enumerator = columns.T();
            try {
                while (enumerator.MoveNext()) {
                    GOT column = enumerator.Current;
                    if (!names.Exists(name => YW.QK(name, column.i()))) {
                        names.Add(column.i());
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            return names.Count;
        }

        /// <summary>
        /// Conditions can hold subqueries: a GFV through c() and a GFd through R(). Each is visited
        /// by a fresh GmE, and any failure is swallowed so the outer statement is still processed.
        /// </summary>
        public void yw(GOJ condition) {
            GTz subquery = null;
            if (condition is GFV) {
                subquery = ((GFV)condition).c();
            }
            if (condition is GFd) {
                subquery = ((GFd)condition).R();
            }
            if (subquery != null) {
                try {
                    subquery.yI(new GmE(catalog));
                } catch (System.Exception) {
                }
            }
        }

        /// <summary>
        /// A GOm reference is turned into a GXr from its T() and W() so it goes through the table
        /// overload.
        /// </summary>
        public void yw(GOm reference) {
            this.yw(new GXr(reference.T(), reference.W()));
        }

        /// <summary>
        /// Selects key columns for GXO.V. keyColumns is filled by the caller with only columns for
        /// which hY() holds.
        /// </summary>
        internal sealed class KeyColumnMatcher<TColumn> : GBV<TColumn> where TColumn : GOT {
            private readonly Gnn<GzG> keyColumns;
            public KeyColumnMatcher(Gnn<GzG> columns) {
                this.keyColumns = columns;
            }
            /// <summary>
            /// Returns 0 for a GFF whose name matches a stored key column and -1 otherwise. Because
            /// only hY() columns are stored, the final hY() test holds for every found column.
            /// </summary>
            public int Gb(TColumn column) {
                if (!(column is GFF)) {
                    return -1;
                }
                GzG info = this.FindColumn(column.i());
                if (info == null) {
                    return -1;
                }
                return info.hY() ? 0 : -1;
            }
            private GzG FindColumn(string name) {
                // A linear search by name using YW.QK, the same comparison CountDistinctNames
                // uses.
                BdT<GzG> enumerator = this.keyColumns.q();
                try {
                    while (enumerator.MoveNext()) {
                        GzG info = enumerator.Current;
                        if (YW.QK(name, info.i())) {
                            return info;
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
                return null;
            }
        }
    }

    // Shortens generated column aliases longer than 128 characters.
    internal sealed class GmO : GhK {
        public GmO(GhK parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors) {
        }
        /// <summary>
        /// Handles unions and nested statements the same way Gmq does, then rebuilds the select
        /// list only when at least one alias was cut.
        /// </summary>
        public override void CL(GOU statement, JB catalog) {
            if (!(statement is GTz)) {
                return;
            }
            if (statement is GXU) {
                GXU union = (GXU)statement;
                CL(union.d(), catalog);
                CL(union.p(), catalog);
                return;
            }
            GsF visitor = new GsF(this, S, catalog);
            statement.yI(visitor);
            GXd select = (GXd)statement;
            GOn<GOT> columns = new GOn<GOT>();
            bool truncated = false;
            GOE<GOT> enumerator = select.oS().T();
            try {
                while (enumerator.MoveNext()) {
                    GOT column = enumerator.Current;
                    // The alias W() is compared with the alias a new GFE gets from the same i()
                    // and J(), so only columns still carrying that default alias are cut. A
                    // user-given alias that differs is kept whatever its length.
                    if (column is GFE && YW.QK(column.W(), new GFE(column.i(), ((GFE)column).J()).W()) && column.W().Length > 128) {
                        truncated = true;
                        // Bdz.X is given 0 and 128, and the rebuilt GFE copies i(), J(), PC() and
                        // X(), so only the alias changes.
                        string alias = Bdz.X(column.W(), 0, 128);
                        columns.Add(new GFE(column.i(), alias, ((GFE)column).J(), column.PC(), ((GFE)column).X()));
                    } else {
                        columns.Add(column);
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            // The select list is replaced only when something was cut, so an unchanged statement
            // keeps its original list object.
            if (truncated) {
                select.yh(columns);
            }
        }
    }

    // Replaces references to select aliases in GROUP BY or ORDER BY with the aliased expressions.
    internal sealed class GmF : GhK {
        /// <summary>
        /// The clause is fixed per instance, so separate GmF objects are needed for GROUP BY and
        /// for ORDER BY.
        /// </summary>
        private readonly GEW clause;
        private readonly GmF.AliasReplacer replacer = null;
        public GmF(GhK parent, System.Collections.Generic.IList<System.Exception> errors, GEW value) : base(parent, errors) {
            clause = value;
            // One replacer is shared by every statement this instance handles; SetColumns resets
            // its alias list for each statement.
            replacer = new GmF.AliasReplacer(clause);
        }

        public override void CL(GOU statement, JB catalog) {
            if (!(statement is GTz)) {
                return;
            }
            if (statement is GXU) {
                GXU union = (GXU)statement;
                CL(union.d(), catalog);
                CL(union.p(), catalog);
                return;
            }
            GXd select = (GXd)statement;
            // Statements without a FROM are skipped before the visitor runs, so their nested
            // statements are not visited either.
            if (select.oM() == null) {
                return;
            }
            // The visitor runs before this statement's aliases are loaded into the shared
            // replacer, so whatever it does with this rewriter cannot leave a nested statement's
            // aliases in place for the outer one.
            GsF visitor = new GsF(this, S, catalog);
            statement.yI(visitor);
            // An empty target clause means no reference can name an alias, so the alias list is
            // not even built.
            if (clause == GEW.GroupBy && select.Po().B() == 0) {
                return;
            }
            if (clause == GEW.OrderBy && select.PG().B() == 0) {
                return;
            }
            GOn<GOT> aliasedColumns = new GOn<GOT>();
            GOE<GOT> enumerator = select.oS().T();
            try {
                while (enumerator.MoveNext()) {
                    GOT column = enumerator.Current;
                    if (column.PC()) {
                        aliasedColumns.Add(column);
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            // Only aliased select columns are candidates, so an unaliased column name in ORDER BY
            // is never replaced.
            replacer.SetColumns(aliasedColumns);
            if (clause == GEW.GroupBy) {
                GOn<GOF> groupBy = select.Po();
                for (int n = 0; n < groupBy.B(); n++) {
                    // Changed items are written back by position, and the list is stored again
                    // through i() with the existing PP() value.
                    GOF replaced = Gsl.J(groupBy.c(n), null, replacer);
                    if (!object.ReferenceEquals(replaced, groupBy.c(n))) {
                        groupBy.k(n, replaced);
                    }
                }
                select.i(groupBy, select.PP());
            }
            if (clause == GEW.OrderBy) {
                GOn<GTF> orderBy = select.PG();
                for (int n = 0; n < orderBy.B(); n++) {
                    // Sort items are rebuilt around the new expression, copying i(), c() and F().
                    GTF sortItem = orderBy.c(n);
                    GOF expression = sortItem.X();
                    GOF replaced = Gsl.J(expression, null, replacer);
                    if (!object.ReferenceEquals(replaced, expression)) {
                        orderBy.k(n, new GTF(replaced, sortItem.i(), sortItem.c(), sortItem.F()));
                    }
                }
                select.DK(orderBy);
            }
        }

        /// <summary>
        /// Rewrite policy whose clause is fixed at construction. SetColumns must be called before
        /// any Cu or CG call, because both enumerate the column list.
        /// </summary>
        internal sealed class AliasReplacer : GhX {
            private GOn<GOT> columns;
            private readonly GEW clause;
            public void SetColumns(GOn<GOT> value) {
                columns = value;
            }
            public AliasReplacer(GEW value) {
                this.clause = value;
            }
            public bool Cu(GOF expression, GOF parent) {
                // Because && binds tighter than ||, this refuses non-GFF nodes and, for GROUP BY,
                // any node with a parent, so only whole group items are replaced. In ORDER BY,
                // references are replaced at any depth. Every other clause is refused.
                if (!(expression is GFF) || (parent != null || clause != GEW.GroupBy) && clause != GEW.OrderBy) {
                    return false;
                }
                string name = ((GFF)expression).W();
                GOE<GOT> enumerator = columns.T();
                try {
                    while (enumerator.MoveNext()) {
                        GOT column = enumerator.Current;
                        if (YW.QK(column.W(), name)) {
                            return true;
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
                return false;
            }
            /// <summary>
            /// Rebuilds the first select column whose W() equals the reference's W() through a GJq
            /// builder with m(null). It falls back to the reference only if no such column exists,
            /// which Cu already ruled out.
            /// </summary>
            public GOF CG(GOF expression, GOF parent) {
                string name = ((GFF)expression).W();
                GOE<GOT> enumerator = columns.T();
                try {
                    while (enumerator.MoveNext()) {
                        GOT column = enumerator.Current;
                        if (YW.QK(column.W(), name)) {
                            GJq builder = new GJq();
                            return builder.J(column).m(null).A();
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
                return expression;
            }
        }
    }

    // Replaces GROUP BY or ORDER BY expressions that equal an aliased select expression with the alias.
    internal sealed class GmT : GhK {
        private readonly GEW clause;
        /// <summary>
        /// One matcher is shared by every statement this instance handles, and its columns and keys
        /// are reset for each statement.
        /// </summary>
        private readonly GmT.ExpressionMatcher matcher = new GmT.ExpressionMatcher();
        public GmT(GhK parent, System.Collections.Generic.IList<System.Exception> errors, GEW value) : base(parent, errors) {
            clause = value;
        }
        /// <summary>
        /// Mirrors GmF: it skips statements without a FROM, visits nested statements first, and
        /// then loads this statement's aliased columns into the matcher before rewriting the target
        /// clause.
        /// </summary>
        public override void CL(GOU statement, JB catalog) {
            if (!(statement is GTz)) {
                return;
            }
            if (statement is GXU) {
                GXU union = (GXU)statement;
                CL(union.d(), catalog);
                CL(union.p(), catalog);
                return;
            }
            GXd select = (GXd)statement;
            if (select.oM() == null) {
                return;
            }
            GsF visitor = new GsF(this, S, catalog);
            statement.yI(visitor);
            if (clause == GEW.GroupBy && select.Po().B() == 0) {
                return;
            }
            if (clause == GEW.OrderBy && select.PG().B() == 0) {
                return;
            }
            GOn<GOT> aliasedColumns = new GOn<GOT>();
            GOE<GOT> enumerator = select.oS().T();
            try {
                while (enumerator.MoveNext()) {
                    GOT column = enumerator.Current;
                    if (column.PC()) {
                        aliasedColumns.Add(column);
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            // Must come after the visitor, since SetColumns replaces both columns and keys on the
            // shared matcher.
            matcher.SetColumns(aliasedColumns);
            if (clause == GEW.GroupBy) {
                GOn<GOF> groupBy = select.Po();
                for (int n = 0; n < groupBy.B(); n++) {
                    GOF replaced = Gsl.J(groupBy.c(n), null, matcher);
                    if (!object.ReferenceEquals(replaced, groupBy.c(n))) {
                        groupBy.k(n, replaced);
                    }
                }
                select.i(groupBy, select.PP());
            }
            if (clause == GEW.OrderBy) {
                GOn<GTF> orderBy = select.PG();
                for (int n = 0; n < orderBy.B(); n++) {
                    GTF sortItem = orderBy.c(n);
                    GOF expression = sortItem.X();
                    GOF replaced = Gsl.J(expression, null, matcher);
                    if (!object.ReferenceEquals(replaced, expression)) {
                        orderBy.k(n, new GTF(replaced, sortItem.i(), sortItem.c(), sortItem.F()));
                    }
                }
                select.DK(orderBy);
            }
        }
        /// <summary>
        /// Compares expressions by the text GOr.LB produces for them. If GOr.s() fails, formatter
        /// stays null and the matcher never rewrites anything.
        /// </summary>
        internal sealed class ExpressionMatcher : GhX {
            private GOn<GOT> columns;
            private Gnn<string> keys;
            private GOr formatter;
            public ExpressionMatcher() {
                try {
                    formatter = GOr.s();
                } catch (System.Exception) {
                }
            }

            /// <summary>
            /// Builds keys parallel to columns, so keys.yy(n) belongs to columns.c(n). A column
            /// that is not a GFE, or whose formatting throws, gets a null key so later positions do
            /// not shift.
            /// </summary>
            public void SetColumns(GOn<GOT> value) {
                this.columns = value;
                this.keys = new Gnn<string>();
                GOE<GOT> enumerator = value.T();
                try {
                    while (enumerator.MoveNext()) {
                        GOT column = enumerator.Current;
                        bool added = false;
                        try {
                            if (this.formatter != null && column is GFE) {
                                this.keys.Add(this.formatter.LB(column));
                                added = true;
                            }
                        } catch (System.Exception) {
                        }
                        if (!added) {
                            this.keys.Add(null);
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
            }
            /// <summary>
            /// Only GFE expressions at any depth are candidates. An expression that cannot be
            /// formatted is refused rather than failing the rewrite.
            /// </summary>
            public bool Cu(GOF expression, GOF parent) {
                if (this.formatter == null || !(expression is GFE)) {
                    return false;
                }
                string key;
                try {
                    key = this.formatter.LB(expression);
                } catch (System.Exception) {
                    return false;
                }
                for (int n = 0; n < this.columns.B(); n++) {
                    string columnKey = this.keys.yy(n);
                    // Keys for which YW.AW holds are skipped, which covers the null placeholders.
                    // Matching is exact string equality on the formatted text. For example, GROUP
                    // BY price * qty matches SELECT price * qty AS total only if both format to
                    // the same text.
                    if (!YW.AW(columnKey) && key.Equals(columnKey)) {
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// Repeats the Cu checks so a call without Cu still leaves unmatched expressions alone.
            /// </summary>
            public GOF CG(GOF expression, GOF parent) {
                if (this.formatter == null || !(expression is GFE)) {
                    return expression;
                }
                string key;
                try {
                    key = this.formatter.LB(expression);
                } catch (System.Exception) {
                    return expression;
                }
                for (int n = 0; n < this.columns.B(); n++) {
                    GOT column = this.columns.c(n);
                    string columnKey = this.keys.yy(n);
                    if (!YW.AW(columnKey) && key.Equals(columnKey)) {
                        // The first matching column wins, and the expression becomes a plain GFF
                        // reference built from that column's alias W().
                        return new GFF(column.W());
                    }
                }
                return expression;
            }
        }
    }
}
