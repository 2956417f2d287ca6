/*
 * Rewrites a query tree into a different shape and hands the result to a planner. Y asks the
 * subclass's ur for a new tree, plans it against the original query, and lets Dc turn that plan
 * into the final cXl; a null at either step drops the rewrite. cnk's Dc attaches an optional
 * target table to the plan. Its subclasses handle COUNT/SUM over a single value, MIN/MAX over one
 * shared column, a tree supplied by a chd, and aggregate functions with an OVER clause. The
 * registry helpers b and j decide which calls qualify.
 */
using System;

namespace rxo220u
{
    internal abstract class cnu
    {
        private eI registry;
        private XZ query;
        /// <summary>
        /// Returns the rewritten tree for source, or null when this rewrite does not apply to it.
        /// </summary>
        protected abstract JMt ur(XZ source);
        /// <summary>
        /// Finishes the plan built from the rewritten tree; a null return also abandons the
        /// rewrite.
        /// </summary>
        protected abstract cXl Dc(cVY planner, cVS plan, bool flag);
        protected cnu(XZ query, eI registry)
        {
            this.registry = registry;
            this.query = query;
        }
        /// <summary>
        /// Maps expression to a registry function only when it is a JnB call whose function is
        /// found and passes yL. Any other expression, or an unknown function, gives null, which
        /// callers read as no match.
        /// </summary>
        protected tI b(JhV expression)
        {
            if (!(expression is JnB))
            {
                return null;
            }
            tI function = this.registry.HJ((JnB)expression);
            if (function == null || !function.yL())
            {
                return null;
            }
            return function;
        }
        /// <summary>
        /// A function counts here only when it exists, reports HZ and is not a cQQ; cnZ collects
        /// calls for which this holds, cMY those for which it does not.
        /// </summary>
        protected bool j(tI function)
        {
            bool result = function != null && function.HZ() && !(function is cQQ);
            return result;
        }
        /// <summary>
        /// Runs the whole rewrite. ur works on the stored query, and the planner is called only
        /// when that produced a tree, so a null from ur returns null without planning.
        /// </summary>
        public cXl Y(cVY planner)
        {
            JMt rewritten = this.ur(this.query);
            if (rewritten == null)
            {
                return null;
            }
            // The rewritten tree is wrapped in a JMV and planned against the original query, and
            // Dc receives true as its flag here; cMJ swaps in its own flag.
            cVS plan = planner.DF(this.query, new JMV((JXk)rewritten), null);
            return Dc(planner, plan, true);
        }
    }
    internal abstract class cnk : cnu
    {
        /// <summary>
        /// Null until a subclass calls O; Dc passes whatever it holds to the plan through ve.
        /// </summary>
        private JMk target = null;
        protected cnk(XZ query, eI registry) : base(query, registry)
        {
        }
        protected void O(JMk table)
        {
            this.target = table;
        }
        /// <summary>
        /// The target is set on the plan first, then planner, plan and flag are wrapped into the
        /// result.
        /// </summary>
        protected override cXl Dc(cVY planner, cVS plan, bool flag)
        {
            plan.ve(this.target);
            cXl result = new cXl(planner, plan, flag);
            return result;
        }
    }
    /// <summary>
    /// Rewrites a query whose every column is COUNT or SUM over one qualifying value into an outer
    /// query over a subquery that computes a single COUNT. For example, columns SUM(v) AS a and
    /// COUNT(v) AS b with filter COUNT(v) &gt; k become two queries. The inner one selects only the
    /// count and has no filter. The outer one reads that count as both a and b and applies the
    /// comparison to it.
    /// </summary>
    internal sealed class cnZ : cnk
    {
        private static string SumName = "SUM";
        private static string CountName = "COUNT";
        /// <summary>
        /// Qualifying calls that also pass base.j; ur gives up when none were found.
        /// </summary>
        private JQl<JnB> aggregates = new JQl<JnB>();
        public cnZ(XZ query, eI registry) : base(query, registry)
        {
        }
        /// <summary>
        /// Builds a new COUNT call with a single Jtn argument each time, so every use gets its own
        /// node.
        /// </summary>
        private JnB CreateCount()
        {
            Jhp<JhV> arguments = new Jhp<JhV>();
            arguments.Add(new Jtn());
            JnB count = new JnB(cnZ.CountName, arguments);
            return count;
        }
        private JnB GetCount()
        {
            JnB count = CreateCount();
            return count;
        }
        /// <summary>
        /// True when expression yields a JtV that passes the x() check. With requireOne set, its
        /// l(-1000) must also equal 1. Expressions with no JtV give false.
        /// </summary>
        private bool IsMatchingValue(JhV expression, bool requireOne)
        {
            JtV value = expression.rH();
            if (value == null || value.x() != 11 || (requireOne && !(value.l(-1000) == 1)))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Accepts only a registry-known COUNT or SUM with exactly one argument that passes
        /// IsMatchingValue with requireOne. Accepted calls that pass base.j are added to
        /// aggregates, so each check can grow that list.
        /// </summary>
        private bool IsCountAggregate(JhV expression)
        {
            tI function = base.b(expression);
            if (function == null)
            {
                return false;
            }
            if (!cMl.j(function.HP(), cnZ.CountName) && !cMl.j(function.HP(), cnZ.SumName))
            {
                return false;
            }
            Jhp<JhV> arguments = ((JnB)expression).n();
            if (arguments == null || arguments.w() != 1 || !this.IsMatchingValue(arguments.w(0), true))
            {
                return false;
            }
            if (base.j(function))
            {
                this.aggregates.Add((JnB)expression);
            }
            return true;
        }
        /// <summary>
        /// Only a single Jhf comparison qualifies. The aggregate may sit on either side, with a
        /// value passing the check without requireOne on the other. The aggregate side is replaced
        /// by a column reference named after the COUNT call's T(). Any other filter, including
        /// null, gives null and so stops the rewrite.
        /// </summary>
        private Jhf RewriteFilter(JhI filter)
        {
            if (!(filter is Jhf))
            {
                return null;
            }
            Jhf comparison = (Jhf)filter;
            if (this.IsCountAggregate(comparison.G()) && this.IsMatchingValue(comparison.K(), false))
            {
                return new Jhf((JhV)new Jnd(this.GetCount().T()), comparison.j(), comparison.K());
            }
            if (this.IsCountAggregate(comparison.K()) && this.IsMatchingValue(comparison.G(), false))
            {
                return new Jhf(comparison.G(), comparison.j(), (JhV)new Jnd(this.GetCount().T()));
            }
            return null;
        }
        /// <summary>
        /// Gives up unless all of these hold: the query is a JMR with no grouping and no ordering
        /// entries; its table passes none of the AD, AA, AX or AG checks; every column is a
        /// qualifying COUNT or SUM; the filter can be rewritten; and at least one call passed
        /// base.j.
        /// </summary>
        protected override JMt ur(XZ source)
        {
            JMt query = source.Hy().G().E();
            if (!(query is JMR))
            {
                return null;
            }
            if (query.rF() != null && query.rF().w() > 0)
            {
                return null;
            }
            if (query.rk() != null && query.rk().w() > 0)
            {
                return null;
            }
            JMk table = query.og();
            if (table.AD() || table.AA() || table.AX() || table.AG())
            {
                return null;
            }
            using (Jhl<JhX> columns = query.oX().m())
            {
                while (columns.MoveNext())
                {
                    if (!this.IsCountAggregate(columns.Current))
                    {
                        return null;
                    }
                }
            }
            Jhf condition = this.RewriteFilter(((JMR)query).m());
            if (condition == null)
            {
                return null;
            }
            if (this.aggregates.oc() == 0)
            {
                return null;
            }
            JMR inner = (JMR)query.oQ();
            JMk subquery = new JMk((JMt)inner, ((JXk)query).C(), query.og().S());
            Jhp<JhX> outerColumns = new Jhp<JhX>();
            using (Jhl<JhX> columns = query.oX().m())
            {
                while (columns.MoveNext())
                {
                    JhX column = columns.Current;
                    // Each original column becomes a reference into the subquery's count column,
                    // keeping its own T() as the name, so the result columns keep their names and
                    // order.
                    JhX outerColumn = new Jnd(subquery, this.GetCount().T(), column.T());
                    outerColumns.Add(outerColumn);
                }
            }
            JMR outer = (JMR)query.oQ();
            // The outer copy drops its original filter and gets the rewritten comparison through
            // NX, reads from the subquery and projects the column references. The inner copy also
            // drops its filter and selects only the count.
            outer.m((JhI)null);
            Jhp<JhX> innerColumns = new Jhp<JhX>();
            innerColumns.Add(this.GetCount());
            inner.m((JhI)null);
            inner.Ng(innerColumns);
            outer.es(subquery);
            outer.NX(condition);
            outer.Ng(outerColumns);
            return outer;
        }
    }
    /// <summary>
    /// Rewrites a query whose columns are all MIN, or all MAX, of one and the same column into a
    /// sorted inner query wrapped by an outer aggregate. Take MAX(p) AS hi and MAX(p) AS top over
    /// table t, assuming both are collected. The inner query selects p under each alias, sorted on
    /// p descending and given the literal 1 through E. The outer query applies MAX to each inner
    /// column by name.
    /// </summary>
    internal sealed class cMY : cnk
    {
        private static string MinName = "MIN";
        private static string MaxName = "MAX";
        /// <summary>
        /// Calls that pass IsMinMax but fail base.j; only these shape the inner and outer columns,
        /// and ur gives up when there are none.
        /// </summary>
        private JQl<JnB> aggregates = new JQl<JnB>();
        public cMY(XZ query, eI registry) : base(query, registry)
        {
        }
        /// <summary>
        /// Accepts a registry-known MIN or MAX with exactly one argument that is a Jnd column
        /// reference. Accepted calls for which base.j is false are added to aggregates.
        /// </summary>
        private bool IsMinMax(JhV expression)
        {
            tI function = base.b(expression);
            if (function == null)
            {
                return false;
            }
            if (!cMl.j(function.HP(), cMY.MinName) && !cMl.j(function.HP(), cMY.MaxName))
            {
                return false;
            }
            Jhp<JhV> arguments = ((JnB)expression).n();
            if (arguments == null || arguments.w() != 1 || !(arguments.w(0) is Jnd))
            {
                return false;
            }
            if (!base.j(function))
            {
                this.aggregates.Add((JnB)expression);
            }
            return true;
        }
        /// <summary>
        /// Besides the grouping, ordering and table checks shared with cnZ, the query must have no
        /// filter and exactly one table in R().
        /// </summary>
        protected override JMt ur(XZ source)
        {
            JMt query = source.Hy().G().E();
            if (!(query is JMR))
            {
                return null;
            }
            if (query.rF() != null && query.rF().w() > 0)
            {
                return null;
            }
            if (query.rk() != null && query.rk().w() > 0)
            {
                return null;
            }
            JMR select = (JMR)query;
            if (select.m() != null)
            {
                return null;
            }
            Jhp<JMk> tables = select.R();
            if (tables == null || tables.w() != 1)
            {
                return null;
            }
            JMk table = query.og();
            if (table.AD() || table.AA() || table.AX() || table.AG())
            {
                return null;
            }
            using (Jhl<JhX> columns = query.oX().m())
            {
                while (columns.MoveNext())
                {
                    if (!this.IsMinMax(columns.Current))
                    {
                        return null;
                    }
                }
            }
            Jnd firstColumn = null;
            JnB firstFunction = null;
            Jhp<JhX> innerColumns = null;
            // Every collected call must use the same column name and the same function name as the
            // first one, so mixing MIN with MAX, or using two different columns, stops the
            // rewrite.
            using (cue<JnB> functions = this.aggregates.U())
            {
                while (functions.MoveNext())
                {
                    JnB function = functions.Current;
                    Jhp<JhV> arguments = function.n();
                    if (arguments == null || arguments.w() > 1)
                    {
                        return null;
                    }
                    JhV argument = arguments.w(0);
                    if (!(argument is Jnd))
                    {
                        return null;
                    }
                    Jnd column = (Jnd)argument;
                    if (firstColumn == null)
                    {
                        firstColumn = column;
                        firstFunction = function;
                    }
                    else if (!cMl.j(firstColumn.G(), column.G()) || !cMl.j(firstFunction.G(), function.G()))
                    {
                        return null;
                    }
                    // The inner query selects the bare column from a copy of the table in place of
                    // the aggregate, named with the call's T().
                    JhX innerColumn = new Jnd((JMk)table.oQ(), column.G(), function.T());
                    if (innerColumns == null)
                    {
                        innerColumns = new Jhp<JhX>();
                    }
                    innerColumns.Add(innerColumn);
                }
            }
            if (firstColumn == null)
            {
                return null;
            }
            // The first call's name picks the direction on the shared column: ascending for MIN,
            // descending for MAX.
            bool isMin = cMl.j(firstFunction.G(), cMY.MinName);
            JMR inner = (JMR)query.oQ();
            inner.Ng(innerColumns);
            JhX sortColumn = new Jnd((JMk)table.oQ(), firstColumn.G());
            JMd sort = new JMd(sortColumn, isMin ? JXG.Ascending : JXG.Descending, true, false);
            Jhp<JMd> order = new Jhp<JMd>();
            order.Add(sort);
            inner.eI(order);
            inner.E(new JtX(Jth.Number, "1"));
            Jhp<JhX> outerColumns = new Jhp<JhX>();
            using (Jhl<JhX> columns = innerColumns.m())
            {
                while (columns.MoveNext())
                {
                    JhX column = columns.Current;
                    // Each outer column applies the same MIN or MAX to the inner column referenced
                    // by its T().
                    Jhp<JhV> arguments = new Jhp<JhV>();
                    arguments.Add(new Jnd(column.T()));
                    JnB outerFunction = new JnB(isMin ? cMY.MinName : cMY.MaxName, arguments);
                    outerColumns.Add(outerFunction);
                }
            }
            JMk subquery = new JMk((JMt)inner, table.S());
            // The outer query is a new JMR built from the original's d() rather than an oQ copy.
            // It gets the subquery as source and the aggregate columns.
            JMR outer = new JMR(((JXk)query).d());
            outer.es(subquery);
            outer.Ng(outerColumns);
            return outer;
        }
        /// <summary>
        /// Asks the planner how far the planned statement is supported. Unsupported drops the
        /// rewrite. Partial runs a chp check and drops the rewrite when j() fails. Any other level
        /// goes straight to the base Dc.
        /// </summary>
        protected override cXl Dc(cVY planner, cVS plan, bool flag)
        {
            JGh statement = plan.Hy();
            JYR support = planner.vy(statement);
            JGd level = support.Nu();
            switch (level)
            {
                case JGd.Partial:
                    chp checker = new chp(statement.G().O(), planner.kg(), planner.kZ());
                    checker.d(support, false);
                    if (!checker.j())
                    {
                        return null;
                    }
                    break;
                case JGd.Unsupported:
                    return null;
            }
            return base.Dc(planner, plan, flag);
        }
    }
    /// <summary>
    /// Takes its rewritten tree from a chd rather than from the query, and passes the chd's JH() as
    /// the result's flag in place of the base's true.
    /// </summary>
    internal sealed class cMJ : cnk
    {
        private chd source;
        public cMJ(chd source, XZ query, eI registry) : base(query, registry)
        {
            this.source = source;
        }
        /// <summary>
        /// The query argument is ignored; the chd alone decides the tree, and a null from its Y
        /// stops the rewrite as usual.
        /// </summary>
        protected override JMt ur(XZ query)
        {
            JMt rewritten = this.source.Y();
            return rewritten;
        }
        protected override cXl Dc(cVY planner, cVS plan, bool flag)
        {
            cXl result = base.Dc(planner, plan, this.source.JH());
            return result;
        }
    }
    /// <summary>
    /// Rewrites aggregate functions that carry an OVER clause into joins against one derived query
    /// per function. For example, SUM(x) OVER (PARTITION BY k) AS s on table t becomes a copy of
    /// the query that selects SUM(x) AS s, receives k through l and has its ordering emptied. That
    /// copy is joined to t on t.k equal to its k, and column s is replaced by a reference to the
    /// partition's s.
    /// </summary>
    internal sealed class cMc : cnk
    {
        public cMc(XZ query, eI registry) : base(query, registry)
        {
        }
        protected override JMt ur(XZ source)
        {
            JMt query = source.Hy().G().E();
            if (!(query is JMR))
            {
                return null;
            }
            Jhp<JhX> columns = query.oX();
            // Stays null when no column is a JnB with an OVER clause, and ur then gives up. A
            // windowed function whose name fails cnV.j stops the rewrite at once.
            JQl<JnB> windowed = null;
            using (Jhl<JhX> items = columns.m())
            {
                while (items.MoveNext())
                {
                    JhX column = items.Current;
                    if (!(column is JnB))
                    {
                        continue;
                    }
                    JnB function = (JnB)column;
                    JMQ over = function.V();
                    if (over == null)
                    {
                        continue;
                    }
                    if (windowed == null)
                    {
                        windowed = new JQl<JnB>();
                    }
                    if (!cnV.j(function.G()))
                    {
                        return null;
                    }
                    windowed.Add(function);
                }
            }
            if (windowed == null)
            {
                return null;
            }
            // Grouping raises an exception here rather than returning null, so callers see an
            // error instead of a skipped rewrite.
            Jhp<JhV> grouping = query.rF();
            if (grouping != null && grouping.w() > 0)
            {
                throw new Exception("Cannot use GROUP BY in a query containing OVER clause.");
            }
            JMR rewritten = (JMR)query.oQ();
            Jhp<JhX> rewrittenColumns = rewritten.oX();
            JQl<JMk> partitions = new JQl<JMk>();
            JQl<JhI> conditions = new JQl<JhI>();
            using (cue<JnB> items = windowed.U())
            {
                while (items.MoveNext())
                {
                    JnB function = items.Current;
                    JMQ over = function.V();
                    Jhp<JhV> partitionBy = over.p();
                    Jhp<JMd> orderBy = over.x();
                    // Only partitioning is handled: an ORDER BY inside OVER or a frame makes the
                    // whole rewrite give up.
                    if (orderBy != null && orderBy.w() > 0)
                    {
                        return null;
                    }
                    Jnp frame = over.V();
                    if (frame != null)
                    {
                        return null;
                    }
                    string alias = function.T();
                    // The partition is named from chd.h of the function name plus a _partition
                    // suffix, used as both its name and alias. It reselects the aggregate under
                    // the original column's alias without the OVER clause.
                    string partitionName = chd.h(function.G()) + "_partition";
                    JnB aggregate = new JnB(function.G(), alias, function.n());
                    Jhp<JhX> partitionColumns = new Jhp<JhX>();
                    partitionColumns.Add(aggregate);
                    JMR partitionQuery = (JMR)query.oQ();
                    partitionQuery.Ng(partitionColumns);
                    partitionQuery.l(partitionBy, false);
                    partitionQuery.eI(new Jhp<JMd>());
                    JMk partition = new JMk((JMt)partitionQuery, partitionName, partitionName);
                    for (int index = 0; index < columns.w(); index++)
                    {
                        // The windowed column is found by reference in the original column list
                        // and replaced at the same index in the copy's list, relying on the copy
                        // keeping the same column order.
                        if ((object)columns.w(index) == (object)function)
                        {
                            JhX replacement = new Jnd(partition, alias);
                            rewrittenColumns.RemoveAt(index);
                            rewrittenColumns.x(index, replacement);
                            break;
                        }
                    }
                    JQl<Jhf> matches = new JQl<Jhf>();
                    using (Jhl<JhV> keys = partitionBy.m())
                    {
                        while (keys.MoveNext())
                        {
                            JhV key = keys.Current;
                            if (!(key is JhX))
                            {
                                return null;
                            }
                            // Each key must be a column expression and is copied twice. One copy
                            // is appended to the list already given to Ng; the other becomes the
                            // outer side of an equality with the partition's column of the same
                            // T().
                            JhX keyColumn = (JhX)key.oQ();
                            JhX groupColumn = (JhX)key.oQ();
                            partitionColumns.Add(groupColumn);
                            matches.Add(new Jhf((JhV)keyColumn, JXY.Equal, (JhV)new Jnd(partition, keyColumn.T())));
                        }
                    }
                    // With no partition keys the condition stays null, so that partition is joined
                    // with a null condition.
                    JhI condition = null;
                    if (matches.oc() > 0)
                    {
                        condition = matches.Nu(0);
                        for (int index = 1; index < matches.oc(); index++)
                        {
                            // Key matches are chained with a logical AND.
                            condition = new Jhe(condition, Jnf.And, matches.Nu(index));
                        }
                    }
                    partitions.Add(partition);
                    conditions.Add(condition);
                }
            }
            // Partitions are chained from last to first. Each new inner JnM takes chQ.i of the
            // partition and the chain so far, so the loop finishes with the first partition's
            // join.
            JnM join = null;
            for (int index = partitions.oc() - 1; index >= 0; index--)
            {
                JMk joined = chQ.i(partitions.Nu(index), join);
                JhI on = conditions.Nu(index);
                join = new JnM(JXl.Inner, joined, on);
            }
            Jhp<JMk> tables = rewritten.R();
            bool singleTable = tables.w() == 1;
            // The query's own tables are then folded in from last to second, each taking the join
            // type and condition stored on the table before it. A table without that join info
            // stops the rewrite, and the first table finally heads the chain through chQ.i.
            for (int index = tables.w() - 1; index >= 1; index--)
            {
                JMk joined = chQ.i(tables.w(index), join);
                JnM previous = tables.w(index - 1).Y();
                if (previous == null)
                {
                    return null;
                }
                join = new JnM(previous.n(), joined, previous.K());
            }
            JMk root = chQ.i(tables.w(0), join);
            rewritten.Ng(rewrittenColumns);
            rewritten.es(root);
            // Only a single-table query records the new root as the target that Dc applies to the
            // plan.
            if (singleTable)
            {
                O(root);
            }
            return rewritten;
        }
    }
}
