/*
 * Resolves the columns of a parsed query statement against the tables it reads, and turns its
 * expressions into a node tree. The overridden xy hook runs the binding steps in a fixed order:
 * joins, select list, statement condition, group and order lists, the xB condition, paging, table
 * subqueries and join conditions. Each step builds nodes through BuildNode, gathers their column
 * leaves with P, and binds each column with t into the shared columns registry. xx later merges
 * these columns into the enclosing binder's registry, checks aggregation rules, and publishes the
 * columns grouped by table to the scope. Nested subqueries are bound by fresh instances created in
 * ResolveSubqueryColumns.
 */
using sx1007m;
using sx230X;
using System;
using System.Collections.Generic;

namespace sx230X
{
    /// <summary>
    /// Binds one statement level. Its own state is the column registry and the ordering flag; both
    /// are filled during xy and read in xx.
    /// </summary>
    internal class dRp : sx230X.dRg<dvd>
    {
        /// <summary>
        /// Data provider handed on to every subquery node and to the nested binders created in
        /// ResolveSubqueryColumns.
        /// </summary>
        private dIx provider;

        /// <summary>
        /// Upper-cased names accepted by L, filled once by the static constructor.
        /// </summary>
        private static HashSet<string> aggregateFunctions;

        /// <summary>
        /// Upper-cased names accepted by i: the functions that may carry an OVER window in
        /// BuildFunctionNode.
        /// </summary>
        private static HashSet<string> windowFunctions;

        /// <summary>
        /// Every entry is stored upper-cased because L and i upper-case the name before the lookup,
        /// which makes the tests case-insensitive.
        /// </summary>
        static dRp()
        {
            aggregateFunctions = new HashSet<string>();
            windowFunctions = new HashSet<string>();
            aggregateFunctions.Add(dJW.t.ToUpper());
            aggregateFunctions.Add(dJW.Q.ToUpper());
            aggregateFunctions.Add(dJW.d.ToUpper());
            aggregateFunctions.Add(dJW.U.ToUpper());
            aggregateFunctions.Add(dJW.i.ToUpper());
            aggregateFunctions.Add(dJW.y.ToUpper());
            aggregateFunctions.Add(dJW.l.ToUpper());
            aggregateFunctions.Add(dJW.J.ToUpper());
            aggregateFunctions.Add(dJW.A.ToUpper());
            aggregateFunctions.Add(dJW.e.ToUpper());
            aggregateFunctions.Add(dJW.c.ToUpper());
            aggregateFunctions.Add(dJW.N.ToUpper());
            // The pivot marker counts as an aggregate, so a pivot aggregation goes through the
            // same nesting check in BuildFunctionNode as any other aggregate.
            aggregateFunctions.Add("_@@@PIVOT_AGGREGATION@@@_".ToUpper());
            // The window set holds eleven of the aggregate fields (all but N and the pivot marker)
            // and adds five more: G, O, X, W and h.
            windowFunctions.Add(dJW.l.ToUpper());
            windowFunctions.Add(dJW.i.ToUpper());
            windowFunctions.Add(dJW.y.ToUpper());
            windowFunctions.Add(dJW.t.ToUpper());
            windowFunctions.Add(dJW.Q.ToUpper());
            windowFunctions.Add(dJW.J.ToUpper());
            windowFunctions.Add(dJW.c.ToUpper());
            windowFunctions.Add(dJW.A.ToUpper());
            windowFunctions.Add(dJW.e.ToUpper());
            windowFunctions.Add(dJW.d.ToUpper());
            windowFunctions.Add(dJW.U.ToUpper());
            windowFunctions.Add(dJW.G.ToUpper());
            windowFunctions.Add(dJW.O.ToUpper());
            windowFunctions.Add(dJW.X.ToUpper());
            windowFunctions.Add(dJW.W.ToUpper());
            windowFunctions.Add(dJW.h.ToUpper());
        }

        /// <summary>
        /// Registry of bound columns keyed by table and column. RegisterColumn and LinkOuterColumns
        /// fill it, BindGroupAndOrder trims it, and Dp clears it.
        /// </summary>
        private dRp.fb columns = new dRp.fb();

        /// <summary>
        /// Set by BindGrouping and passed to the scope in xx. It is true when the order list could
        /// not be folded into the group list, or when it contains a column flagged IJ or IF.
        /// </summary>
        private bool orderingUnresolved = false;

        /// <summary>
        /// outer is passed to the base; ResolveSubqueryColumns passes null for the binders it
        /// creates.
        /// </summary>
        internal dRp(dvd context, dIx provider, EII statement, dRg<dvd> outer) : base(context, statement, outer)
        {
            this.E();
            this.provider = provider;
        }

        /// <summary>
        /// True only for a non-null name whose upper-cased form is in aggregateFunctions; a null
        /// name yields false instead of throwing.
        /// </summary>
        public static bool L(string name)
        {
            bool result;
            result = (name != null && dRp.aggregateFunctions.Contains(name.ToUpper()));
            return result;
        }

        /// <summary>
        /// Same test against windowFunctions. BuildFunctionNode uses it to reject OVER on functions
        /// outside this set.
        /// </summary>
        public static bool i(string name)
        {
            bool result;
            result = (name != null && dRp.windowFunctions.Contains(name.ToUpper()));
            return result;
        }

        /// <summary>
        /// Recognises three special names through dpv.d. BuildFunctionNode builds dQd nodes for
        /// these instead of generic function nodes.
        /// </summary>
        public static bool h(string name)
        {
            bool result;
            result = (dpv.d(name, "TumblingWindow") || dpv.d(name, "HoppingWindow") || dpv.d(name, "_ROW_NUMBER_"));
            return result;
        }

        /// <summary>
        /// True when the table reports AH() and its s() matches NativeQuery through dpv.d.
        /// </summary>
        public static bool o(ERR table)
        {
            bool result;
            result = (table.AH() && dpv.d(table.s(), "NativeQuery"));
            return result;
        }

        /// <summary>
        /// Always throws, so callers use it as a statement that never returns. Example: column x
        /// with a table whose v() is T gives "Ambiguous column name 'x'  for 'T'"; a null table or
        /// a null v() drops the suffix.
        /// </summary>
        public static void v(string column, ERR table)
        {
            throw new Exception("Ambiguous column name '" + column + "' " + ((table == null || table.v() == null) ? "" : (" for '" + table.v() + "'")));
        }

        /// <summary>
        /// Climbs IB() to the outermost ancestor and names that clause through IO() in the message,
        /// so the error shows the whole clause rather than the star.
        /// </summary>
        private static void ThrowStarNotAllowed(doI column)
        {
            dNo clause = (column != null) ? column.IB() : null;
            if (clause != null)
            {
                while (clause.IB() != null)
                {
                    clause = clause.IB();
                }
            }
            throw new Exception("* cannot be put into clause " + clause.IO());
        }

        /// <summary>
        /// Uses .. as the name when column is null. When the column has a parent, the IO() text of
        /// the outermost ancestor is added, and inner is kept as the cause.
        /// </summary>
        private static void ThrowUnknownColumn(doI column, Exception inner)
        {
            string name = (column != null) ? column.Jy() : "..";
            dNo clause = (column != null) ? column.IB() : null;
            if (clause != null)
            {
                while (clause.IB() != null)
                {
                    clause = clause.IB();
                }
                throw new Exception("Unknown column name '" + name + "'in " + clause.IO(), inner);
            }
            throw new Exception("Unknown column name '" + name + "'", inner);
        }

        /// <summary>
        /// An empty expression means the offending node was itself the top-level item, so only the
        /// column is named; otherwise the whole expression is named. ValidateGroupedNodes passes an
        /// empty string exactly when the two nodes are the same.
        /// </summary>
        private static void ThrowNotInAggregateOrGroupBy(string column, string expression, string clause)
        {
            TTJ message = new TTJ();
            if (expression.Length == 0)
            {
                message.MG("Column or expression '").MG(column);
            }
            else
            {
                message.MG("Expression '").MG(expression);
            }
            message.MG("' is invalid in the ").MG(clause).MG(" clause because it is not contained in either an aggregate function or the GROUP BY clause.");
            throw new Exception(message.ToString());
        }

        /// <summary>
        /// Merges this binder's registry (inner) into the enclosing binder's registry (outer) and
        /// does nothing when outer is null. Outer star columns are replaced by the inner columns,
        /// outer named columns are linked to matching inner ones, and inner IT columns are copied
        /// upward.
        /// </summary>
        private void LinkOuterColumns(dRp.fb outer, dRp.fb inner, int depth)
        {
            if (outer == null)
            {
                return;
            }
            EoZ<doI> outerColumns;
            outerColumns = new EoZ<doI>();
            // Every outer column is copied out first, because the loop below removes and adds
            // entries in outer while it runs.
            foreach (dRs entry in outer.Values)
            {
                TTW<doI> entryColumns = entry.n().m();
                while (entryColumns.MoveNext())
                {
                    doI column = entryColumns.Current;
                    outerColumns.Add(column);
                }
            }
            TTW<doI> outerIterator = outerColumns.m();
            while (outerIterator.MoveNext())
            {
                doI outerColumn = outerIterator.Current;
                string columnName = outerColumn.Jy();
                string tableName = outerColumn.Jw().s();
                if (columnName.Equals("*"))
                {
                    // Inner columns take consecutive orders starting at the star's own position.
                    // Example: a star at position 3 followed by inner columns a and b gives them
                    // orders 3 and 4.
                    int position = outerColumn.IV();
                    foreach (dRs innerEntry in inner.Values)
                    {
                        // An inner entry that reports g() is ambiguous, so expanding the star over
                        // it is an error.
                        if (innerEntry.g())
                        {
                            dRp.v(outerColumn.Jy(), outerColumn.Jw());
                        }
                        // The star itself leaves the outer registry and its expansion takes its
                        // place.
                        outer.L(outerColumn);
                        TTW<doI> innerColumns = innerEntry.n().m();
                        while (innerColumns.MoveNext())
                        {
                            doI innerColumn = innerColumns.Current;
                            // IT columns are skipped here; the final loop copies them instead.
                            if (innerColumn.IT())
                            {
                                continue;
                            }
                            // Each column is added at the inner column's own JT() level, not at
                            // this binder's level.
                            outer.E(innerColumn.JT(), position++, innerColumn);
                        }
                    }
                    continue;
                }
                // The key is the table's s() name, a dot and the column name, the same
                // table.column shape that fb.MakeKey builds.
                string key = tableName + "." + columnName;
                if (!inner.ContainsKey(key))
                {
                    continue;
                }
                dRs matched = inner.TU(key);
                if (matched.g())
                {
                    dRp.v(outerColumn.Jy(), outerColumn.Jw());
                }
                TTW<doI> matchedColumns = matched.n().m();
                while (matchedColumns.MoveNext())
                {
                    doI matchedColumn = matchedColumns.Current;
                    if (!matchedColumn.IT())
                    {
                        // Each non-IT inner column under the same key is attached to the outer
                        // column through TI.
                        outerColumn.TI(matchedColumn);
                    }
                }
            }
            // Every inner IT column is registered in outer with order -1. NormalizeOrder then
            // gives it int.MaxValue because of its IT flag.
            foreach (dRs value in inner.Values)
            {
                TTW<doI> valueColumns = value.n().m();
                while (valueColumns.MoveNext())
                {
                    doI valueColumn = valueColumns.Current;
                    if (valueColumn.IT())
                    {
                        outer.E(valueColumn.JT(), -1, valueColumn);
                    }
                }
            }
        }

        /// <summary>
        /// Registers a column that already has a table, at this binder's level v() and with order
        /// -1. fb then assigns the next automatic order unless a clause flag forces int.MaxValue.
        /// </summary>
        private void RegisterColumn(doI column)
        {
            dFI.v(column.Jw() != null);
            columns.E(this.v(), -1, column);
        }

        /// <summary>
        /// Resolves a column to a table and registers it. dFI.v checks that the column is non-null
        /// and either reports Il() or has a name that dpv.L rejects. A column that already has a
        /// table is registered unchanged.
        /// </summary>
        protected void t(doI column, EoZ<ERR> tables)
        {
            dFI.v(column != null);
            dFI.v(column.Il() || !dpv.L(column.Jy()));
            ERR table = column.Jw();
            if (table == null)
            {
                string name = column.Jy();
                // With no tables in scope the column cannot be resolved.
                if (tables.lD() == 0)
                {
                    dRp.ThrowUnknownColumn(column, null);
                }
                // The multi-table path runs only for columns that don't report DR(). With one
                // table, or with DR(), the first table is used.
                if (tables.lD() > 1 && !column.DR())
                {
                    // An unqualified star over several tables is fanned out: for each table, one
                    // copy per base table returned by E is registered, and the original star is
                    // never registered. Example: two plain tables yield two star copies.
                    if (TTh.f(name, "*"))
                    {
                        TTW<ERR> tableIterator = tables.m();
                        while (tableIterator.MoveNext())
                        {
                            ERR current = tableIterator.Current;
                            EoZ<ERR> expanded = dRp.E(current);
                            TTW<ERR> expandedIterator = expanded.m();
                            while (expandedIterator.MoveNext())
                            {
                                ERR source = expandedIterator.Current;
                                doI copy = column.Jl();
                                copy.TS(source);
                                this.RegisterColumn(copy);
                            }
                        }
                        return;
                    }
                    // Any other unqualified name over several tables takes its table from the
                    // context's MA(); a null result there is an ambiguity error.
                    table = P().MA();
                    if (table == null)
                    {
                        dRp.v(name, null);
                    }
                    column.TS(table);
                }
                else
                {
                    // Single table, or a DR column: bind to the first table in the list.
                    table = tables.BM(0);
                    column.TS(table);
                }
            }
            this.RegisterColumn(column);
        }

        /// <summary>
        /// Recursively flattens a table reference into leaf tables. A table with AE() first
        /// collects the table its join leads to, so that table lands ahead of the current one. A
        /// table with o() is replaced by that source and the walk repeats; a table with a subquery
        /// Q() is kept whole rather than entered.
        /// </summary>
        private static void CollectTables(EoZ<ERR> tables, ERR table)
        {
            if (table.AE())
            {
                dRp.CollectTables(tables, table.L().a());
            }
            ERR source = table.o();
            ERh subquery = table.Q();
            if (source == null && subquery == null)
            {
                tables.Add(table);
                return;
            }
            if (source != null)
            {
                table = source;
            }
            else if (subquery != null)
            {
                tables.Add(table);
                return;
            }
            dRp.CollectTables(tables, table);
        }

        /// <summary>
        /// Returns the base tables for a reference: those collected from o() when it has one, else
        /// the table itself. These are followed by every table reached through the Ax() link chain,
        /// in chain order.
        /// </summary>
        public static EoZ<ERR> E(ERR table)
        {
            EoZ<ERR> tables;
            tables = new EoZ<ERR>();
            if (table.o() != null)
            {
                dRp.CollectTables(tables, table.o());
            }
            else
            {
                tables.Add(table);
            }
            EvQ link = table.Ax();
            while (link != null)
            {
                tables.Add(link.E());
                link = link.h();
            }
            return tables;
        }

        /// <summary>
        /// Builds the node for a function call or column expression. Calls are routed by name:
        /// aggregates and window functions, the pivot and unpivot markers, DISTINCT, the dod and
        /// dFB names, and finally catalog functions. A catalog function becomes a bound dRQ node, a
        /// dQd node, a dgh node or a detached doc node. The arguments are then built under the
        /// result.
        /// </summary>
        private dNJ BuildFunctionNode(EvW expression, dNo parent, bool inWhere, EoZ<ERR> tables)
        {
            dNJ result;
            if (expression is EgE)
            {
                EgE function = (EgE)expression;
                dNJ node = null;
                string name = function.r();
                if (name != null)
                {
                    // The name is upper-cased once, so every comparison below sees the same case.
                    name = name.ToUpper();
                }
                bool detached = false;
                if (dRp.L(name) || dRp.i(name))
                {
                    // Nesting is rejected when the parent node already reports IJ().
                    if (parent != null && parent.IJ())
                    {
                        throw new Exception("Cannot perform an aggregate function on an expression containing an aggregate");
                    }
                    ERc window = function.o();
                    if (window != null)
                    {
                        if (!dRp.i(name))
                        {
                            throw new Exception("Windowed function '" + name + "' is not supported.");
                        }
                        // When there is a parent, it must report IM() and none of IU(), IJ() or
                        // II(). A null parent, as for a select-list item, is allowed.
                        if (parent != null && !(parent.IM() && !parent.IU() && !parent.IJ() && !parent.II()))
                        {
                            throw new Exception("Function with the OVER window is valid only in the SELECT list or in the ORDER BY clause.");
                        }
                        // Any frame in window.t() is rejected. Only partitioning and ordering are
                        // bound, later, in BindOverWindow.
                        if (window.t() != null)
                        {
                            throw new Exception("Frame in the OVER window is not supported.");
                        }
                        node = new dgY(function, parent);
                    }
                    else
                    {
                        // Names that begin with the pivot aggregation marker get dgU; every other
                        // non-windowed aggregate gets dNv.
                        node = (name.StartsWith("_@@@PIVOT_AGGREGATION@@@_") ? new dgU(function, parent) : new dNv(function, parent));
                    }
                }
                else if (dpv.d(name, "_@@@UNPIVOT@@@_"))
                {
                    node = new dpJ(function, parent, tables);
                }
                else if (dpv.d(name, "_@@@PIVOT@@@_"))
                {
                    node = new dgl(function, parent, tables);
                }
                else if (dpv.d(name, "DISTINCT"))
                {
                    node = new dJd(function, parent);
                }
                else if (dpv.d(name, dod.q))
                {
                    node = new dod(name, parent, P());
                }
                else if (dpv.d(name, dFB.y))
                {
                    node = new dFB(name, parent, P());
                }
                else
                {
                    JN functions = P().Uc();
                    QZ catalog = functions.Nl(this.t());
                    RZ definition = catalog.yD(function);
                    // The dFI.v check expects the catalog to know the function, and the null test
                    // after it still guards the yJ() call.
                    dFI.v(definition != null);
                    bool serverSide = false;
                    // For definitions that report yJ(), the arguments are built once only to learn
                    // which table aliases they reference; those nodes are then discarded.
                    if (definition != null && definition.yJ())
                    {
                        dop<string, ERR> referencedTables = new dop<string, ERR>();
                        EvE<EvT> argumentIterator = function.Y().t();
                        while (argumentIterator.MoveNext())
                        {
                            EvT argument = argumentIterator.Current;
                            dNJ argumentNode = this.BuildNode(argument, function.m(), null, null, inWhere, tables);
                            this.CollectReferencedTables(argumentNode, referencedTables);
                        }
                        // With exactly one referenced alias, a dRQ bound to that table is
                        // returned. This is an early return, so the argument loop further down
                        // does not run for it.
                        if (referencedTables.g() == 1)
                        {
                            ERR referenced = null;
                            IEnumerator<ERR> iterator = referencedTables.i().GetEnumerator();
                            while (iterator.MoveNext())
                            {
                                ERR current = iterator.Current;
                                referenced = current;
                                break;
                            }
                            return new dRQ(function, parent, referenced);
                        }
                        // With no referenced alias and only one table in scope, the call is bound
                        // to that table.
                        if (referencedTables.g() == 0 && tables.lD() == 1)
                        {
                            ERR onlyTable = tables.BM(0);
                            return new dRQ(function, parent, onlyTable);
                        }
                        // Otherwise the function needs a catalog overload from qK(name, 1, null)
                        // whose argument range yD()..yI() covers the call. An exception from the
                        // lookup counts as no overload. Example: a range of 1..2 with three
                        // arguments throws.
                        RZ overload = null;
                        try
                        {
                            overload = catalog.qK(name, 1, null);
                        }
                        catch (Exception)
                        {
                        }
                        int argumentCount = function.Y().a();
                        if (overload == null || overload.yD() > argumentCount || overload.yI() < argumentCount)
                        {
                            throw new Exception("Statement clause with server-side function is not supported: " + EIR.d().rk(function));
                        }
                        serverSide = true;
                    }
                    else if (dRp.h(name))
                    {
                        node = dQd.o(function, parent);
                        function = ((dQd)node).P();
                    }
                    if (!serverSide)
                    {
                        // When not already forced, the call is treated as server-side if its
                        // parent is a dod node or reports any of IJ, IT, IU, IM or IF.
                        serverSide = (parent != null && (parent is dod || parent.IJ() || parent.IT() || parent.IU() || parent.IM() || parent.IF()));
                    }
                    if (serverSide)
                    {
                        // The special names get dQd again. Other names get a dgh node with the
                        // gh.h mapping for the call and the dialect from the catalog's we().
                        if (dRp.h(name))
                        {
                            node = dQd.o(function, parent);
                            function = ((dQd)node).P();
                        }
                        else
                        {
                            gm mapping = gh.h.wF(function);
                            Zl dialect = functions.we();
                            node = new dgh(function, mapping, name, parent, dialect);
                        }
                    }
                    else
                    {
                        // Otherwise the call becomes a doc node, and detached gives its arguments
                        // a null parent instead of this node.
                        node = new doc(name, parent);
                        detached = true;
                    }
                }
                EvE<EvT> arguments = function.Y().t();
                while (arguments.MoveNext())
                {
                    EvT argument = arguments.Current;
                    // Each argument is built with function.m() as its alias and attached in order
                    // through wp(null, ...).
                    dNJ argumentNode = this.BuildNode(argument, function.m(), detached ? null : node, null, inWhere, tables);
                    node.wp(null, argumentNode);
                }
                // Only dvl nodes take the OVER clause; BindOverWindow binds its partition and
                // order lists under the node.
                if (function.o() != null && node is dvl)
                {
                    this.BindOverWindow(function.o(), (dvl)node, tables);
                }
                result = node;
            }
            else
            {
                // A wrapper expression with an inner Ty() is unwrapped and built in its place,
                // using this expression's m() as the alias.
                EvT inner = expression.Ty();
                if (inner != null)
                {
                    result = this.BuildNode(inner, expression.m(), parent, null, inWhere, tables);
                }
                else if (expression is EgT)
                {
                    // A column reference whose table alias starts with the fixed prefix shown
                    // becomes an fk node with index 0 instead of a normal column node.
                    if (expression is EpB && expression.Tq() != null && expression.Tq().E() != null && expression.Tq().E().StartsWith("mq1234567890"))
                    {
                        result = new dRp.fk(0, expression.r(), expression.Tq());
                    }
                    else
                    {
                        result = new dog(expression, parent, expression.Tq());
                    }
                }
                else
                {
                    // Reached for an expression that is neither a call, a wrapper nor a column
                    // reference.
                    throw new Exception("Not supported clause: " + expression.r());
                }
            }
            return result;
        }

        /// <summary>
        /// Normalises an OVER clause before binding it. When the order items repeat the partition
        /// items one for one, all ascending and with equal r() and C(), ordering is dropped:
        /// PARTITION BY a ORDER BY a leaves no order list. Otherwise each partition item is put
        /// ahead of the order items as ascending: PARTITION BY a, b ORDER BY c becomes order a, b,
        /// c.
        /// </summary>
        private void BindOverWindow(ERc window, dvl node, EoZ<ERR> tables)
        {
            EIZ<EvT> partitions = window.L();
            EIZ<ERT> orders = window.C();
            if (orders != null && orders.a() > 0 && partitions != null && partitions.a() == orders.a())
            {
                bool samePrefix = true;
                int index = 0;
                while (index < orders.a())
                {
                    ERT order = orders.o(index);
                    if (order.Q() != EIF.Ascending)
                    {
                        samePrefix = false;
                        break;
                    }
                    EvT partition = partitions.o(index);
                    EvT ordered = order.X();
                    if (!(partition is EvW) || !(ordered is EvW))
                    {
                        samePrefix = false;
                        break;
                    }
                    EvW partitionColumn = (EvW)partition;
                    EvW orderColumn = (EvW)ordered;
                    if (!dpv.d(partitionColumn.r(), orderColumn.r()))
                    {
                        samePrefix = false;
                        break;
                    }
                    if (!dpv.d(partitionColumn.C(), orderColumn.C()))
                    {
                        samePrefix = false;
                        break;
                    }
                    index++;
                }
                if (samePrefix)
                {
                    orders = null;
                }
            }
            if (orders != null && orders.a() > 0 && partitions != null)
            {
                // Inserting at index 0, from the last partition item backwards, leaves the
                // partition items in their original order ahead of the existing order items.
                int i = partitions.a() - 1;
                while (i >= 0)
                {
                    EvT partition = partitions.o(i);
                    orders.d(0, new ERT(partition, EIF.Ascending, true, true));
                    i--;
                }
            }
            // No select list is passed, so window items are never replaced by select items, and
            // the window node receives the built group and order nodes.
            this.BindGroupAndOrder(partitions, orders, tables, null, node);
        }

        /// <summary>
        /// Walks the node tree depth first and records each column node's table under its
        /// upper-cased alias. Tables with no alias, or whose alias matches dov.n through TTh.f, are
        /// skipped. The caller reads only the count and the first table.
        /// </summary>
        private void CollectReferencedTables(dNo node, dop<string, ERR> tables)
        {
            if (node.IS() != null)
            {
                TTW<dNJ> children = node.IS().m();
                while (children.MoveNext())
                {
                    dNJ child = children.Current;
                    this.CollectReferencedTables(child, tables);
                }
            }
            if (node is doI)
            {
                ERR table = ((doI)node).Jw();
                if (table != null)
                {
                    string alias = table.E();
                    if (alias != null && !TTh.f(alias, dov.n))
                    {
                        tables.yJ(alias.ToUpper(), table);
                    }
                }
            }
        }

        /// <summary>
        /// Builds condition nodes. Binary conditions (Evh) and logical ones (Evo) get two children,
        /// unary ones (EvJ) get one, and EvN wraps its subquery in a dIa node that carries the
        /// outer columns it uses. Any other condition type throws.
        /// </summary>
        private dNJ BuildConditionNode(Eva condition, string alias, dNo parent, Ega join, bool inWhere, EoZ<ERR> tables)
        {
            if (condition is Evh)
            {
                doF binaryNode = new doF((Evh)condition, parent, join, inWhere);
                binaryNode.E(this.BuildNode(((Evh)condition).d(), null, binaryNode, null, inWhere, tables));
                binaryNode.b(this.BuildNode(((Evh)condition).P(), null, binaryNode, null, inWhere, tables));
                return binaryNode;
            }
            if (condition is Evo)
            {
                doK logicalNode = new doK((Evo)condition, parent, join, inWhere);
                EvT left = ((Evo)condition).n();
                EvT right = ((Evo)condition).m();
                // A logical node with one side missing gets a literal true in its place, so it
                // keeps two children. If both sides are missing, both stay null and BuildNode
                // turns each into the literal from EpY.E().
                if (left == null && right != null)
                {
                    left = new Epl(EpU.BooleanLiteral, "true");
                }
                if (right == null && left != null)
                {
                    right = new Epl(EpU.BooleanLiteral, "true");
                }
                dNJ leftNode = this.BuildNode(left, null, logicalNode, null, inWhere, tables);
                dNJ rightNode = this.BuildNode(right, null, logicalNode, null, inWhere, tables);
                logicalNode.E(leftNode); logicalNode.b(rightNode);
                return logicalNode;
            }
            if (condition is EvJ)
            {
                dvv unaryNode = new dvv((EvJ)condition, parent, join, inWhere);
                // Only the unary branch passes join on to its child.
                unaryNode.wp(null, this.BuildNode(((EvJ)condition).Y(), null, unaryNode, join, inWhere, tables));
                return unaryNode;
            }
            if (condition is EvN)
            {
                ERh subquery = ((EvN)condition).v();
                // Outer columns referenced inside the subquery are resolved first, so the dIa node
                // can carry them.
                EoZ<doR> outerReferences = this.ResolveSubqueryColumns(subquery, tables);
                ERg subqueryExpression = new ERg(subquery);
                return new dIa(outerReferences, subqueryExpression, alias, parent, inWhere, this.provider, P());
            }
            throw new Exception("Expression is not supported by condition clause: " + condition.ToString());
        }

        /// <summary>
        /// Binds a subquery with a fresh binder in a new doa scope and returns the outer columns it
        /// uses. Inner tables are indexed by lower-cased alias along their join chain. An outer
        /// table is skipped when an inner table has the same alias and the same s() name, because
        /// the subquery's own table takes precedence. For every other outer table, the scope's TA
        /// lists the columns under that alias, each wrapped in a doR.
        /// </summary>
        private EoZ<doR> ResolveSubqueryColumns(ERh subquery, EoZ<ERR> tables)
        {
            dRp binder = new dRp(P(), this.provider, subquery, null);
            doB scope = new doa(P());
            ((dRg<dvd>)binder).h(scope);
            dop<string, ERR> innerTables = new dop<string, ERR>();
            ERR table = subquery.lF();
            while (table != null)
            {
                string alias = table.E();
                if (!dpv.L(alias))
                {
                    innerTables.yJ(table.E().ToLower(), table);
                }
                Ega join = table.L();
                table = ((join != null) ? join.a() : null);
            }
            EoZ<doR> references = new EoZ<doR>();
            TTW<ERR> tableIterator = tables.m();
            while (tableIterator.MoveNext())
            {
                ERR current = tableIterator.Current;
                string alias = current.E();
                if (!dpv.L(alias))
                {
                    // Aliases are compared lower-cased, to match how innerTables was keyed.
                    alias = alias.ToLower();
                }
                if (innerTables.ContainsKey(alias))
                {
                    table = innerTables.v(alias);
                    if (dpv.d(current.s(), table.s()))
                    {
                        continue;
                    }
                }
                // TA receives the alias in its original case.
                EoZ<doI> referencedColumns = scope.TA(current.E());
                TTW<doI> columnIterator = referencedColumns.m();
                while (columnIterator.MoveNext())
                {
                    doI column = columnIterator.Current;
                    references.Add(new doR(column));
                }
            }
            return references;
        }

        /// <summary>
        /// Central dispatcher that turns any parsed expression into a node under parent; every
        /// builder in this class recurses through it. A null expression is replaced by the literal
        /// from EpY.E().
        /// </summary>
        private dNJ BuildNode(EvT expression, string alias, dNo parent, Ega join, bool inWhere, EoZ<ERR> tables)
        {
            if (expression == null)
            {
                expression = new Epl(EpY.E());
            }
            if (expression is EvW)
            {
                return this.BuildFunctionNode((EvW)expression, parent, inWhere, tables);
            }
            if (expression is Eva)
            {
                return this.BuildConditionNode((Eva)expression, alias, parent, join, inWhere, tables);
            }
            if (expression is EgN)
            {
                // An EgN expression becomes an identifier literal built from its j() text.
                return new dIU(new Epl(EpU.IdentifierLiteral, ((EgN)expression).j()), parent, alias);
            }
            if (expression is Epl)
            {
                return new dIU((Epl)expression, parent, alias);
            }
            if (expression is ERE)
            {
                return this.BuildJsonPathNode((ERE)expression, parent, inWhere, tables);
            }
            // Only ERF and ERI subqueries are handled here. Other subquery kinds fall through to
            // the list test and then to the unsupported error.
            if (expression is ERg)
            {
                ERh subquery = ((ERg)expression).E();
                if (subquery is ERF || subquery is ERI)
                {
                    // Under a doK parent that reports t(), the node depends on the subquery's
                    // select-list size: one item gives dRN, more give dRo with the count.
                    bool inLogical = parent != null && parent is doK && ((doK)parent).t();
                    if (inLogical)
                    {
                        int count = subquery.lK().a();
                        if (count == 1)
                        {
                            return new dRN((ERg)expression, alias, parent, inWhere, this.provider, P());
                        }
                        return new dRo((ERg)expression, alias, parent, inWhere, this.provider, P(), count);
                    }
                    else
                    {
                        // Elsewhere the subquery is checked for outer column references. None
                        // gives dRv; otherwise dIh is built, and its first argument is true when
                        // the subquery has a parent node.
                        EoZ<doR> outerReferences = this.ResolveSubqueryColumns(subquery, tables);
                        if (outerReferences == null || outerReferences.lD() == 0)
                        {
                            return new dRv((ERg)expression, alias, parent, inWhere, this.provider, P());
                        }
                        bool topLevel = parent == null;
                        return new dIh(!topLevel, outerReferences, (ERg)expression, alias, parent, inWhere, this.provider, P());
                    }
                }
            }
            if (expression is Egx)
            {
                return this.BuildListNode((Egx)expression, alias, parent, join, inWhere, tables);
            }
            throw new Exception("Expression is not supported: " + expression.ToString());
        }

        /// <summary>
        /// Builds a dRF list node and attaches one child per list item, in order, each built under
        /// the list node.
        /// </summary>
        private dNJ BuildListNode(Egx list, string alias, dNo parent, Ega join, bool inWhere, EoZ<ERR> tables)
        {
            EvT[] items = list.h();
            dRF listNode = new dRF(parent);
            EvT[] array = items;
            for (int i = 0; i < array.Length; i++)
            {
                EvT item = array[i];
                listNode.wp(null, this.BuildNode(item, alias, listNode, join, inWhere, tables));
            }
            return listNode;
        }

        /// <summary>
        /// A JSON path expression is rewritten as a call to EXPR with three arguments (the
        /// identifier from h(), then k() and n()). It is then built like any other function,
        /// through the catalog branch.
        /// </summary>
        private dNJ BuildJsonPathNode(ERE path, dNo parent, bool inWhere, EoZ<ERR> tables)
        {
            EIZ<EvT> arguments = new EIZ<EvT>();
            arguments.Add(new Epl(EpU.IdentifierLiteral, path.h()));
            arguments.Add(path.k());
            arguments.Add(path.n());
            return this.BuildFunctionNode(new EgE("EXPR", arguments), parent, inWhere, tables);
        }

        /// <summary>
        /// Collects the column leaves under node, children first. When a select list is given, it
        /// also replaces ORDER BY ordinals and select-list names with the select items they point
        /// to. A null node returns an empty list.
        /// </summary>
        protected EoZ<doI> P(dNo node, EIZ<EvW> selectList, Ega join, bool inWhere, EoZ<ERR> tables)
        {
            EoZ<doI> result = new EoZ<doI>();
            if (node == null)
            {
                return result;
            }
            EoZ<dNJ> children = node.IS();
            if (children != null)
            {
                // The children are copied to an array first, because a replacement below swaps a
                // column inside its parent's child list.
                dNJ[] array = children.E(typeof(dNJ));
                dNJ[] childArray = array;
                for (int i = 0; i < childArray.Length; i++)
                {
                    dNJ child = childArray[i];
                    result.r(this.P(child, selectList, join, inWhere, tables));
                }
            }
            // dIa subquery nodes are doI but are not collected as columns.
            if (node is doI && !(node is dIa))
            {
                doI column = (doI)node;
                int position = -1;
                // Ordinal handling applies only to a column that reports IM() and Il(), whose
                // parent is the clause root, and whose expression is an IntegerLiteral.
                if (selectList != null && column.IM() && column.Il())
                {
                    dNo clause = column.IB();
                    if (clause != null && clause.IB() == null)
                    {
                        EvT expression = column.Jx();
                        if (expression != null && expression.TA())
                        {
                            EpY literal = expression.TR();
                            if (literal != null && literal.W() == EpU.IntegerLiteral)
                            {
                                position = literal.Y(-1);
                            }
                        }
                    }
                    if (position >= 0)
                    {
                        // Ordinals are one-based. With three select items, ORDER BY 2 gives
                        // position 1, while ORDER BY 0 or ORDER BY 4 throws.
                        if (position == 0 || position > selectList.a())
                        {
                            throw new Exception("The ORDER BY position number " + position + " is out of range of the number of items in the select list.");
                        }
                        position--;
                    }
                }
                // Without an ordinal, a column flagged IM, IU or II is looked up by name in the
                // select list.
                if (position < 0 && (column.IM() || column.IU() || column.II()))
                {
                    position = this.FindSelectItemIndex(column, selectList);
                }
                if (position >= 0)
                {
                    // The select item is rebuilt under the column's parent and replaces the column
                    // there. Its own columns are collected with no select list, so substitution is
                    // never applied twice.
                    EvW item = selectList.o(position);
                    dNo owner = node.IB();
                    dNJ replacement = this.BuildNode(item, item.m(), owner, join, inWhere, tables);
                    if (owner != null)
                    {
                        owner.wp(column, replacement);
                    }
                    return this.P(replacement, null, join, inWhere, tables);
                }
                result.Add(column);
            }
            return result;
        }

        private ERR ApplyTableChain(EII statement, ERR table)
        {
            ERR chained = this.xl(statement, table);
            return chained;
        }

        /// <summary>
        /// Binds the statement's group and order lists and records the unresolved flag for xx.
        /// </summary>
        private void BindGrouping(EII statement, EoZ<ERR> tables)
        {
            this.orderingUnresolved = this.BindGroupAndOrder(this.GetGroupByList(statement), this.GetOrderByList(statement), tables, this.GetSelectList(statement), null);
        }

        /// <summary>
        /// Thin wrapper over the virtual JA; JR and Jq are wrapped the same way below.
        /// </summary>
        private EIZ<EvT> GetGroupByList(EII statement)
        {
            EIZ<EvT> items = this.JA(statement);
            return items;
        }

        private EIZ<ERT> GetOrderByList(EII statement)
        {
            EIZ<ERT> items = this.JR(statement);
            return items;
        }

        private EIZ<EvW> GetSelectList(EII statement)
        {
            EIZ<EvW> items = this.Jq(statement);
            return items;
        }

        private void BindWhere(EII statement, EoZ<ERR> tables)
        {
            this.xB(statement, tables);
        }

        private void ApplyPaging(EII statement, doB scope)
        {
            this.xS(statement, scope);
        }

        /// <summary>
        /// Je is called only when at least one table was found.
        /// </summary>
        private void BindJoins(EoZ<ERR> tables)
        {
            if (tables.lD() > 0)
            {
                this.Je(tables);
            }
        }

        private void BindSubqueries(doB scope, EoZ<ERR> tables)
        {
            this.sv(scope, tables);
        }

        /// <summary>
        /// ss collects the join condition nodes of every table that reports Ar(). It returns null
        /// when there are none, and that value is passed to scope.TB unchanged.
        /// </summary>
        private void BindJoinConditions(doB scope, EoZ<ERR> tables)
        {
            EoZ<doN> conditions = this.ss(tables, null);
            scope.TB(conditions);
        }

        private void BindSelectList(EII statement, EoZ<ERR> tables)
        {
            this.xO(statement.lK(), tables);
        }

        /// <summary>
        /// Finds the select item whose m() matches the column's IK() name. When the column has a
        /// table alias and an item's table has a non-empty alias, that item counts only if the
        /// aliases are equal, and then it is returned at once. Any other match must be unique, so a
        /// second one is an ambiguity error. Returns -1 when nothing matches or the list is null.
        /// Example: ORDER BY x over a AS x and b AS x throws.
        /// </summary>
        private int FindSelectItemIndex(doI column, EIZ<EvW> selectList)
        {
            if (selectList == null)
            {
                return -1;
            }
            string name = column.IK();
            ERR table = column.Jw();
            string alias = (table != null) ? table.E() : null;
            int index = -1;
            int found = -1;
            EvE<EvW> items = selectList.t();
            while (items.MoveNext())
            {
                EvW item = items.Current;
                index++;
                if (dpv.d(name, item.m()))
                {
                    if (alias != null)
                    {
                        ERR itemTable = item.Tq();
                        if (itemTable != null)
                        {
                            string itemAlias = itemTable.E();
                            if (!dpv.L(itemAlias))
                            {
                                if (dpv.d(itemAlias, alias))
                                {
                                    return index;
                                }
                                continue;
                            }
                        }
                    }
                    if (found >= 0)
                    {
                        dRp.v(name, table);
                    }
                    found = index;
                }
            }
            return found;
        }

        /// <summary>
        /// Binds a group list and an order list under dIo nodes and reports whether the ordering is
        /// unresolved; with both lists empty it returns false at once. Each list is built, has its
        /// columns substituted from selectList and bound, and is then collected again without
        /// substitution to get the final column nodes.
        /// </summary>
        private bool BindGroupAndOrder(EIZ<EvT> groupItems, EIZ<ERT> orderItems, EoZ<ERR> tables, EIZ<EvW> selectList, dvl window)
        {
            if ((groupItems == null || groupItems.a() == 0) && (orderItems == null || orderItems.a() == 0))
            {
                return false;
            }
            EoZ<doI> orderColumns = null;
            dIo orderNode = null;
            dop<dNo, ERT> orderMap = null;
            bool unresolved = false;
            if (orderItems != null && orderItems.a() > 0)
            {
                orderMap = new dop<dNo, ERT>();
                // orderMap records which order item produced each built child node, and it is
                // handed to the order node.
                orderNode = new dIo(null, orderItems, window);
                orderNode.o(orderMap);
                EvE<ERT> orderIterator = orderItems.t();
                while (orderIterator.MoveNext())
                {
                    ERT item = orderIterator.Current;
                    dNJ itemNode = this.BuildNode(item.X(), null, orderNode, null, false, tables);
                    orderNode.wp(null, itemNode);
                    orderMap.yJ(itemNode, item);
                }
                // The first pass substitutes and binds. The second pass reads the columns now in
                // the tree, including those from substituted select items.
                orderColumns = this.P(orderNode, selectList, null, false, tables);
                TTW<doI> bindIterator = orderColumns.m();
                while (bindIterator.MoveNext())
                {
                    doI column = bindIterator.Current;
                    this.t(column, tables);
                }
                orderColumns = this.P(orderNode, null, null, false, tables);
                TTW<doI> checkIterator = orderColumns.m();
                while (checkIterator.MoveNext())
                {
                    doI column = checkIterator.Current;
                    // An order column flagged IJ or IF marks the ordering unresolved, and the
                    // group node is then built without the order items.
                    if (column.IJ() || column.IF())
                    {
                        unresolved = true;
                        break;
                    }
                }
            }
            EoZ<doI> groupColumns = null;
            dIo groupNode = null;
            if (groupItems != null && groupItems.a() > 0)
            {
                groupNode = new dIo(groupItems, unresolved ? null : orderItems, window);
                EvE<EvT> groupIterator = groupItems.t();
                while (groupIterator.MoveNext())
                {
                    EvT item = groupIterator.Current;
                    dNJ itemNode = this.BuildNode(item, null, groupNode, null, false, tables);
                    groupNode.wp(null, itemNode);
                }
                groupColumns = this.P(groupNode, selectList, null, false, tables);
                TTW<doI> bindIterator = groupColumns.m();
                while (bindIterator.MoveNext())
                {
                    doI column = bindIterator.Current;
                    this.t(column, tables);
                }
                groupColumns = this.P(groupNode, null, null, false, tables);
            }
            // Outside a window, with both lists present and resolved, each order item must equal
            // some group item by yA. A match is passed to groupNode.P, its columns leave the
            // registry, and the item leaves the order node. Walking backwards keeps the unvisited
            // indices valid if removal shrinks the list. Example: GROUP BY a, b ORDER BY b folds b
            // away, while GROUP BY a ORDER BY c stops and sets unresolved.
            if (window == null && !unresolved && orderColumns != null && groupColumns != null)
            {
                EoZ<dNJ> orderChildren = orderNode.IS();
                EoZ<dNJ> groupChildren = groupNode.IS();
                for (int i = orderChildren.lD() - 1; i >= 0; i--)
                {
                    dNJ orderChild = orderChildren.BM(i);
                    bool matched = false;
                    for (int j = 0; j < groupChildren.lD(); j++)
                    {
                        dNJ groupChild = groupChildren.BM(j);
                        if (orderChild.yA(groupChild, P()))
                        {
                            groupNode.P(groupChild);
                            TTW<doI> removedColumns = this.P(orderChild, null, null, false, tables).m();
                            while (removedColumns.MoveNext())
                            {
                                doI removed = removedColumns.Current;
                                columns.L(removed);
                            }
                            orderNode.u(orderChild);
                            matched = true;
                            break;
                        }
                    }
                    // Order items folded before an unmatched one stay removed.
                    if (!matched)
                    {
                        unresolved = true;
                        break;
                    }
                }
            }
            // For an OVER window, both built nodes become children of the window node.
            if (window != null)
            {
                if (groupNode != null)
                {
                    window.wp(null, groupNode);
                }
                if (orderNode != null)
                {
                    window.wp(null, orderNode);
                }
            }
            return unresolved;
        }

        /// <summary>
        /// Builds a condition with no parent, collects its columns (substituting from selectList
        /// when it is given) and binds each one. A null condition is ignored.
        /// </summary>
        private void BindCondition(Eva condition, EoZ<ERR> tables, Ega join, bool inWhere, EIZ<EvW> selectList)
        {
            if (condition == null)
            {
                return;
            }
            dNo node = this.BuildNode(condition, null, null, join, inWhere, tables);
            EoZ<doI> conditionColumns = this.P(node, selectList, join, inWhere, tables);
            TTW<doI> columnIterator = conditionColumns.m();
            while (columnIterator.MoveNext())
            {
                doI column = columnIterator.Current;
                this.t(column, tables);
            }
        }

        /// <summary>
        /// Checks aggregation rules across all registered columns. A star is rejected under IT or
        /// IU, and inside an aggregate whose root is an IJ dNI that reports false for DN. Columns
        /// are sorted by top-level node into grouped (IU), ordered (IM) and having (II, except IJ
        /// and Il) sets; IF columns are left out of the grouped and ordered sets.
        /// </summary>
        private static void ValidateAggregation(dFd<string, dvY> columnsByTable, dvd context)
        {
            bool hasAggregate = false;
            HashSet<dNJ> grouped = new HashSet<dNJ>();
            HashSet<dNJ> ordered = new HashSet<dNJ>();
            HashSet<dNJ> having = new HashSet<dNJ>();

            foreach (dvY group in columnsByTable.Values)
            {
                TTW<doI> columnIterator = group.MD().m();
                while (columnIterator.MoveNext())
                {
                    doI column = columnIterator.Current;
                    if (column.IJ())
                    {
                        hasAggregate = true;
                    }
                    if (dpv.d(column.Jy(), "*"))
                    {
                        if (column.IT() || column.IU())
                        {
                            dRp.ThrowStarNotAllowed(column);
                        }
                        if (column.IJ())
                        {
                            dNo root = column;
                            while (root.IB() != null)
                            {
                                root = root.IB();
                            }
                            if (root.IJ() && !((dNI)root).DN())
                            {
                                dRp.ThrowStarNotAllowed(column);
                            }
                        }
                    }
                    // An IU column inside an aggregate is an error. Because of the continue, IU
                    // columns never reach the ordered or having sets.
                    if (column.IU())
                    {
                        if (column.IJ())
                        {
                            throw new Exception("Cannot use an aggregate in GROUP BY clause");
                        }
                        if (!column.IF())
                        {
                            dRp.AddTopLevelNode(column, grouped);
                        }
                        continue;
                    }
                    if (column.IM())
                    {
                        if (!column.IF())
                        {
                            dRp.AddTopLevelNode(column, ordered);
                        }
                        continue;
                    }
                    // Only II columns that are outside aggregates and don't report Il() reach the
                    // having set.
                    if (column.IJ() || column.Il() || !column.II())
                    {
                        continue;
                    }
                    dRp.AddTopLevelNode(column, having);
                }
            }
            // Ordered items are checked only when an aggregate or grouping exists. Having items
            // are always checked, so with no grouping a having item made of plain columns has
            // nothing to match and is reported.
            if (hasAggregate || grouped.Count > 0)
            {
                dRp.ValidateGroupedNodes(ordered, grouped, "ORDER BY", context);
            }
            dRp.ValidateGroupedNodes(having, grouped, "HAVING", context);
        }

        /// <summary>
        /// Climbs from the column to the highest ancestor that still has a parent, which is the
        /// item directly under the clause root. Example: for a+b under the order node, column a
        /// yields the + node. A column with no parent is added itself.
        /// </summary>
        private static void AddTopLevelNode(doI column, HashSet<dNJ> nodes)
        {
            dNJ top = column;
            dNo current = top;
            while (current is dNJ && current.IB() != null)
            {
                top = (dNJ)current;
                current = current.IB();
            }
            nodes.Add(top);
        }

        /// <summary>
        /// Skips IJ and IF items. For the rest, d finds the first part not covered by grouping.
        /// When that part is the whole item only its text is shown; otherwise the item's text is
        /// included too.
        /// </summary>
        private static void ValidateGroupedNodes(HashSet<dNJ> nodes, HashSet<dNJ> grouped, string clause, dvd context)
        {
            foreach (dNJ node in nodes)
            {
                if (node.IJ())
                {
                    continue;
                }
                if (node.IF())
                {
                    continue;
                }
                dNo ungrouped = dRp.d(node, grouped, context);
                if (ungrouped != null)
                {
                    dRp.ThrowNotInAggregateOrGroupBy(ungrouped.IO(), (node == ungrouped) ? "" : node.IO(), clause);
                }
            }
        }

        /// <summary>
        /// Returns null when node equals a grouped node by yA, when its parent is a dIB, or when
        /// every child that is neither Il nor IJ is covered; otherwise it returns the first
        /// uncovered descendant. A node with no child list is itself uncovered, while an empty
        /// child list counts as covered. Example: with GROUP BY a, the item a+b returns b.
        /// </summary>
        internal static dNo d(dNo node, HashSet<dNJ> grouped, dvd context)
        {
            foreach (dNJ groupedNode in grouped)
            {
                if (node.yA(groupedNode, context))
                {
                    return null;
                }
            }
            if (node.IB() != null && node.IB() is dIB)
            {
                return null;
            }
            EoZ<dNJ> children = node.IS();
            if (children != null)
            {
                TTW<dNJ> childIterator = children.m();
                while (childIterator.MoveNext())
                {
                    dNJ child = childIterator.Current;
                    if (!child.Il() && !child.IJ())
                    {
                        dNo ungrouped = dRp.d(child, grouped, context);
                        if (ungrouped != null)
                        {
                            return ungrouped;
                        }
                    }
                }
                return null;
            }
            return node;
        }

        /// <summary>
        /// Served from fb's cache, which is rebuilt after any removal through fb.L.
        /// </summary>
        private dFd<string, dvY> GetColumnsByTable()
        {
            return columns.o();
        }

        /// <summary>
        /// Je grows the table list with joined tables, so it runs before any step that binds
        /// columns against that list. The other steps follow in the order shown.
        /// </summary>
        protected override EoZ<ERR> xy(doB scope, EII statement)
        {
            EoZ<ERR> tables = base.xy(scope, statement);
            this.BindJoins(tables);
            this.BindSelectList(statement, tables);
            // lc() is the condition that st attaches to the implicit join chain. Here its columns
            // are bound against all tables, without select-list substitution.
            this.BindCondition(statement.lc(), tables, null, false, null);
            this.BindGrouping(statement, tables);
            this.BindWhere(statement, tables);
            this.ApplyPaging(statement, scope);
            this.BindSubqueries(scope, tables);
            this.BindJoinConditions(scope, tables);
            return tables;
        }

        /// <summary>
        /// Empties the registry once the base step has run.
        /// </summary>
        protected override void Dp(EoZ<dJm<dvd>> binders)
        {
            base.Dp(binders);
            columns.Clear();
        }

        /// <summary>
        /// Runs after binding. This binder's columns are merged into the enclosing dRp's registry
        /// (skipped when UR() is null), aggregation is validated, and the columns grouped by table
        /// are published to the scope with the ordering flag. A non-null UR() must be a dRp, or the
        /// cast throws.
        /// </summary>
        protected override void xx(int depth, doB scope)
        {
            this.LinkOuterColumns((UR() == null) ? null : ((dRp)UR()).columns, this.columns, depth);
            dRp.ValidateAggregation(this.GetColumnsByTable(), this.P());
            scope.yS(this.GetColumnsByTable(), this.orderingUnresolved);
        }

        /// <summary>
        /// The base table is rewritten by st through the virtual xl, which turns a multi-table list
        /// into a join chain.
        /// </summary>
        protected override ERR DZ(EII statement)
        {
            ERR table = base.DZ(statement);
            ERR chained = this.ApplyTableChain(statement, table);
            return chained;
        }

        /// <summary>
        /// Each select item is built as a root node with its m() alias, and its column leaves are
        /// bound without select-list substitution.
        /// </summary>
        protected virtual void xO(EIZ<EvW> selectList, EoZ<ERR> tables)
        {
            EvE<EvW> items = selectList.t();
            while (items.MoveNext())
            {
                EvW item = items.Current;
                dNJ node = this.BuildNode(item, item.m(), null, null, false, tables);
                EoZ<doI> itemColumns = this.P(node, null, null, false, tables);
                TTW<doI> columnIterator = itemColumns.m();
                while (columnIterator.MoveNext())
                {
                    doI column = columnIterator.Current;
                    this.t(column, tables);
                }
            }
        }

        /// <summary>
        /// JA, JR, xB, xS and xl cast statement to ERF, so they throw for other statement types
        /// unless a subclass overrides them.
        /// </summary>
        protected virtual EIZ<EvT> JA(EII statement)
        {
            ERF select = (ERF)statement;
            EIZ<EvT> items = select.TI();
            return items;
        }

        protected virtual EIZ<ERT> JR(EII statement)
        {
            ERF select = (ERF)statement;
            EIZ<ERT> items = select.TS();
            return items;
        }

        protected virtual EIZ<EvW> Jq(EII statement)
        {
            return statement.lK();
        }

        /// <summary>
        /// Binds the select's i() condition with inWhere set to true. The select list is passed, so
        /// ordinals and names under IM, IU or II columns can be replaced.
        /// </summary>
        protected virtual void xB(EII statement, EoZ<ERR> tables)
        {
            ERF select = (ERF)statement;
            this.BindCondition(select.i(), tables, null, true, statement.lK());
        }

        /// <summary>
        /// Hands the select's k() and v() values to the scope through Tq and Te.
        /// </summary>
        protected virtual void xS(EII statement, doB scope)
        {
            ERF select = (ERF)statement;
            scope.Tq(select.k());
            scope.Te(select.v());
        }

        /// <summary>
        /// Walks the join chain from the single starting table and appends each joined table before
        /// binding its condition, so each condition sees the tables up to and including its own.
        /// Example: A join B on c1 join C on c2 binds c1 against A and B, and c2 against A, B and
        /// C.
        /// </summary>
        protected virtual void Je(EoZ<ERR> tables)
        {
            dFI.v(tables.lD() == 1);
            ERR table = tables.BM(0);
            Ega join = table.L();
            while (join != null)
            {
                table = join.a();
                tables.Add(table);
                this.BindCondition(join.Y(), tables, join, false, null);
                join = table.L();
            }
        }

        /// <summary>
        /// Starts at index 1, so the first table is never treated as a subquery source. For each
        /// table accepted by dph.P, the outer columns its subquery uses are detached from their
        /// reference with TT(null) and bound here, and the references are stored in the scope for
        /// that subquery.
        /// </summary>
        protected virtual void sv(doB scope, EoZ<ERR> tables)
        {
            for (int i = 1; i < tables.lD(); i++)
            {
                ERR table = tables.BM(i);
                if (!dph.P(table))
                {
                    continue;
                }
                EoZ<doR> references = this.ResolveSubqueryColumns(table.Q(), tables);
                TTW<doR> referenceIterator = references.m();
                while (referenceIterator.MoveNext())
                {
                    doR reference = referenceIterator.Current;
                    doI column = reference.o();
                    reference.TT(null);
                    this.t(column, tables);
                }
                scope.yl(table.Q(), new doJ(references));
            }
        }

        /// <summary>
        /// Recursive collector of join condition nodes. For each table that reports Ar(), its
        /// source o() and the table joined to that source are handled first; then the join
        /// condition is built against just those two tables. Only doN results are kept, and the
        /// list is created on first use, so it stays null when nothing is found.
        /// </summary>
        protected virtual EoZ<doN> ss(EoZ<ERR> tables, EoZ<doN> conditions)
        {
            TTW<ERR> tableIterator = tables.m();
            while (tableIterator.MoveNext())
            {
                ERR current = tableIterator.Current;
                if (!current.Ar())
                {
                    continue;
                }
                EoZ<ERR> joinTables = new EoZ<ERR>();
                ERR source = current.o();
                Ega join = source.L();
                joinTables.Add(source);
                joinTables.Add(join.a());
                conditions = this.ss(joinTables, conditions);
                dNo joinNode = this.BuildNode(join.Y(), null, null, join, false, joinTables);
                if (joinNode is doN)
                {
                    if (conditions == null)
                    {
                        conditions = new EoZ<doN>();
                    }
                    conditions.Add((doN)joinNode);
                }
            }

            return conditions;
        }

        /// <summary>
        /// Turns a multi-table list into a right-nested chain of Conj joins, when the first table
        /// has no join and there is more than one table. The chain is built from the end: with
        /// tables A, B, C and condition w, B is copied with a join to C that carries w, then A is
        /// copied with a join to that copy that carries null. The copy of A is returned, and the
        /// select's own list is not changed.
        /// </summary>
        internal static ERR st(ERR table, ERF select)
        {
            Eva condition = select.lc();
            EIZ<ERR> tableList = select.X();
            if (table.L() == null && tableList.a() > 1)
            {
                ERR chain = tableList.o(tableList.a() - 1);
                int index = tableList.a() - 2;
                while (index >= 0)
                {
                    Ega join = new Ega(EIE.Conj, chain, condition);
                    ERR current = tableList.o(index);
                    current = new ERR(current.m(), current.r(), current.s(), current.E(), join, null, current.Q(), null, current.Ax(), current.AA());
                    chain = current;
                    condition = null;
                    index--;
                }
                table = chain;
            }
            return table;
        }

        /// <summary>
        /// Virtual hook over st; statement must be an ERF.
        /// </summary>
        protected virtual ERR xl(EII statement, ERR table)
        {
            return dRp.st(table, (ERF)statement);
        }

        /// <summary>
        /// Column registry that maps a table.column key to a dRs entry holding every node for that
        /// key. It also caches the by-table view built in o().
        /// </summary>
        public sealed class fb : dFd<string, dRs>
        {
            /// <summary>
            /// Cache for o(), reset only by L.
            /// </summary>
            private dFd<string, dvY> tableColumns;

            /// <summary>
            /// Last automatic order handed out. It starts at -1, so the first automatic order is
            /// 9999.
            /// </summary>
            private int nextOrder;

            public fb() : base(new dvE())
            {
                this.tableColumns = null;
                this.nextOrder = -1;
            }

            /// <summary>
            /// Nodes flagged IT, IU or IM always sort last with int.MaxValue. Other nodes keep a
            /// non-negative order, and a negative one gets the next automatic value: 9999, then
            /// 19999, 29999 and so on.
            /// </summary>
            private int NormalizeOrder(int order, dNJ node)
            {
                if (node != null && (node.IT() || node.IU() || node.IM()))
                {
                    return int.MaxValue;
                }
                if (order >= 0)
                {
                    return order;
                }
                this.nextOrder += 10000;
                return this.nextOrder;
            }

            /// <summary>
            /// The table comes first, then the column: table t and column c give t.c.
            /// </summary>
            private string MakeKey(string column, string table)
            {
                return table + "." + column;
            }

            /// <summary>
            /// Adds a node to the entry for its key, creating the entry on first use. The level and
            /// the normalised order are passed on to dRs.d.
            /// </summary>
            public void E(int level, int order, doI column)
            {
                dRs entry;
                string key = this.MakeKey(column.IK(), column.Ic());
                if (!base.ContainsKey(key))
                {
                    entry = new dRs();
                    base.yG(key, entry);
                }
                else
                {
                    entry = this.TU(key);
                }
                entry.d(level, this.NormalizeOrder(order, column), column);
            }

            /// <summary>
            /// Removes a column from the entry it is associated with, which JI() must return. An
            /// entry left empty loses its key, and the by-table cache is dropped so that o()
            /// rebuilds it.
            /// </summary>
            public void L(doI column)
            {
                dRs entry = column.JI();
                string key = this.MakeKey(column.IK(), column.Ic());
                dFI.C(entry != null, "Associated node is not assigned");
                entry.n().Remove(column);
                if (entry.n().lD() == 0)
                {
                    base.Remove(key);
                }
                this.tableColumns = null;
            }

            /// <summary>
            /// Groups all registered column nodes by their table's v() name into fg lists, using a
            /// dvE comparer as the registry does. The result is cached until the next call to L.
            /// </summary>
            public dFd<string, dvY> o()
            {
                if (this.tableColumns != null)
                {
                    return this.tableColumns;
                }
                dFd<string, dvY> byTable = new dFd<string, dvY>(new dvE());
                foreach (dRs entry in base.Values)
                {
                    TTW<doI> entryColumns = entry.n().m();
                    while (entryColumns.MoveNext())
                    {
                        doI column = entryColumns.Current;
                        string tableName = column.Jw().v();

                        dvY group;
                        if (byTable.ContainsKey(tableName))
                        {
                            group = byTable.TU(tableName);
                        }
                        else
                        {
                            group = new dRp.fg();
                            byTable.yG(tableName, group);
                        }
                        group.DT(column);
                    }
                }
                this.tableColumns = byTable;
                return byTable;
            }
        }

        /// <summary>
        /// List of column nodes for one table, plus an index that starts at -1 and is read through
        /// MI and set through Dl.
        /// </summary>
        public sealed class fg : EoZ<doI>, dvY
        {
            private int index;

            public fg() : base()
            {
                this.index = -1;
            }

            public int MI()
            {
                return this.index;
            }

            public void Dl(int value)
            {
                this.index = value;
            }

            public EoZ<doI> MD()
            {
                return this;
            }

            public void DT(doI column)
            {
                this.Add(column);
            }
        }

        /// <summary>
        /// Column node backed by a string literal of its own name, with a fixed index and table. It
        /// reports Il() as true except while lw is evaluating it.
        /// </summary>
        internal sealed class fk : dIU
        {
            private bool evaluating = false;

            public fk(int index, string name, ERR table) : base(new Epl(new EpY(EpU.StringLiteral, name)), null, name, name)
            {
                base.lq(index);
                this.Tl(index);
                this.TS(table);
            }

            public override void lN(dvd context)
            {
            }

            /// <summary>
            /// evaluating is set only for the duration of base.lw, and the finally block resets it
            /// even when evaluation throws.
            /// </summary>
            public override dNU lw(dNR evaluator)
            {
                dNU result;
                try
                {
                    this.evaluating = true;
                    result = base.lw(evaluator);
                }
                finally
                {
                    this.evaluating = false;
                }
                return result;
            }

            public override bool Il()
            {
                return !this.evaluating;
            }

            /// <summary>
            /// Copies keep this node's index, name and table.
            /// </summary>
            protected override dov JD()
            {
                return new dRp.fk(this.IH(), this.Jy(), this.Jw());
            }
        }
    }
}
