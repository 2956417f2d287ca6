/*
 * Injects row-restricting conditions into the WHERE clauses of SELECT statements before they run,
 * and answers table-listing calls from fixed empty arrays. SlG.sD checks IV.mo and, when it is
 * false, calls f before the normal execution. f gathers every SELECT node with the PP visitor and
 * passes the FROM table and each join table to q. q reads the statement's equality and IN filters
 * into w, asks j for relations, keeps the ones not already filtered, and builds one PY visitor per
 * relation to add a parsed subquery condition. Shared state: w holds filters for the current
 * SELECT, and X holds per-table candidate limits. SVu builds table lists by joining static arrays.
 */
using System;
using System.Windows.Forms;
using EvdeFen.ODBCm;

namespace rxo220u
{
    internal partial class SlG : td
    {
        /// <summary>
        /// The rewrite runs only when IV.mo(this.u, statement) is false. Both branches then execute
        /// through the base class, so f changes the statement's parse tree in place before base.sD
        /// sees it.
        /// </summary>
        public override lO sD(XZ statement, JGp parameters, int flags)
        {
            JGh query = statement.Hy();
            lO result;
            if (IV.mo(this.u, statement))
            {
                result = base.sD(statement, parameters, flags);
            }
            else
            {
                this.f(query);
                result = base.sD(statement, parameters, flags);
            }
            return result;
        }
        public virtual void f(JGh query)
        {
            SlG.PP collector;
            JQl<JMt> selects;
            JMt select;
            JnM join;
            // Only statements whose root kind is Jtt.Select are rewritten. Any other statement
            // returns with w and X left as they were.
            if (query.G().Y() == Jtt.Select)
            {
                collector = new SlG.PP(query.G());
                selects = collector.Collect();
                cue<JMt> selectEnumerator = selects.U();
                try
                {
                    while (selectEnumerator.MoveNext())
                    {
                        select = selectEnumerator.Current;
                        // w is reset for each SELECT, so filters read from one SELECT's WHERE
                        // never count as filters for another, for example a nested SELECT.
                        w = new clp<string, SlO>();
                        if (select.og() != null)
                        {
                            // Tables for which AA() is true get no injected condition. The join
                            // tables are handled below with the same test.
                            if (!select.og().AA())
                            {
                                this.q(select, select.og().G(), select.og().S());
                            }
                            Jhl<JnM> joinEnumerator = select.rJ().m();
                            try
                            {
                                while (joinEnumerator.MoveNext())
                                {
                                    join = joinEnumerator.Current;
                                    if (!join.w().AA())
                                    {
                                        this.q(select, join.w().G(), join.w().S());
                                    }
                                }
                            }
                            finally
                            {
                                if (joinEnumerator != null)
                                {
                                    ((IDisposable)joinEnumerator).Dispose();
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (selectEnumerator != null)
                    {
                        ((IDisposable)selectEnumerator).Dispose();
                    }
                }
                // After all SELECTs are processed, both maps are replaced with empty ones, so no
                // filter or limit carries over into the next statement.
                w = new clp<string, SlO>();
                X = new clp<string, int>();
            }
        }
        /// <summary>
        /// Handles one table of one SELECT. The WHERE filters are read first, because
        /// SelectCandidates uses them to decide which relations still need a condition. Kinds are
        /// then assigned and each kept relation is applied through PY.
        /// </summary>
        public virtual void q(JMt select, string tableName, string alias)
        {
            JQl<SlG.PM> candidates;
            int listCount;
            JQl<SlG.PM> applicable;
            SlG.PM candidate;
            SlG.Pl kind;
            SlG.PM relation;
            string filter;
            // This runs once for the FROM table and once for each join of the same SELECT, so the
            // same WHERE is read each time into the shared w map.
            if (select.oZ() != null)
            {
                this.l(select.oZ(), alias);
            }
            // The base j returns null, so no injection happens unless a derived class supplies
            // relations.
            candidates = this.q(tableName, alias);
            if (candidates != null && candidates.oc() > 0)
            {
                // This narrows the list to relations whose column is not already filtered for this
                // alias, capped by the table's limit.
                candidates = this.SelectCandidates(tableName, alias, candidates);
                listCount = 0;
                applicable = new JQl<SlG.PM>();
                cue<SlG.PM> enumerator = candidates.U();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        candidate = enumerator.Current;
                        kind = SlG.Classify(candidate, this.u);
                        candidate.e = kind;
                        // Of the ValueList and SubQuery relations, only the first one met is kept.
                        // listCount counts the rest but keeps no later one. Relations classified
                        // None are dropped.
                        if (kind == SlG.Pl.ValueList || kind == SlG.Pl.SubQuery)
                        {
                            if (listCount == 0)
                            {
                                applicable.Add(candidate);
                            }
                            listCount++;
                        }
                        else
                        {
                            if (kind != SlG.Pl.None)
                            {
                                applicable.Add(candidate);
                            }
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                enumerator = applicable.U();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        relation = enumerator.Current;
                        // When the relation names columns in dex, the parts of the WHERE that
                        // compare those columns to literals are copied into relation.S.
                        // BuildSubquery places S into the {4} slot of its template.
                        if (relation.dex.Length > 0)
                        {
                            filter = this.BuildFilter((JhV)select.oZ(), relation.dex);
                            if (!pO.YF(filter))
                            {
                                relation.S = "WHERE " + filter;
                            }
                        }
                        // A new visitor is built for each relation, so its seen-table list,
                        // injected-node list and flags start empty for each relation.
                        new SlG.PY(this.u, tableName, alias, relation).Apply(select);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds SQL text from the comparisons in a condition tree that test one of the given
        /// columns against a literal. AND nodes are followed. Any other logical node and any
        /// non-comparison yields an empty string, so only AND-connected column-to-literal tests
        /// carry over.
        /// </summary>
        private string BuildFilter(JhV condition, string[] columns)
        {
            ckS builder = new ckS();
            Jhe logical;
            string left;
            string right;
            Jhf comparison;
            string column;
            string result;
            if (condition is Jhe && ((Jhe)((object)condition)).G() == Jnf.And)
            {
                logical = (Jhe)((object)condition);
                left = this.BuildFilter(logical.m(), columns);
                right = this.BuildFilter(logical.n(), columns);
                // When both sides produced text, they are joined as "(left op right)". If only one
                // side produced text, that side is used alone, so an unmatched branch drops out
                // without leaving a dangling operator.
                if (!pO.YF(left) && !pO.YF(right))
                {
                    builder.Mg("(").Mg(left).Mg(" ").Mg(logical.G()).Mg(" ").Mg(right).Mg(")");
                }
                else
                {
                    if (!pO.YF(left))
                    {
                        builder.Mg(left);
                    }
                    else
                    {
                        builder.Mg(right);
                    }
                }
            }
            else
            {
                if (condition is Jhf)
                {
                    comparison = (Jhf)((object)condition);
                    string[] names = columns;
                    int index = 0;
                    while (index < names.Length)
                    {
                        column = names[index];
                        // The column may be on either side. With column CustId on the left and
                        // literal 5 on the right, the output is CustId = '5', using the operator
                        // text from comparison.m(). A literal on the left gives '5' = CustId.
                        if (comparison.G() is Jnd && pO.QN(((Jnd)((object)comparison.G())).G(), column))
                        {
                            if (comparison.K() is JtX)
                            {
                                builder.Mg(((Jnd)((object)comparison.G())).G()).Mg(" ").Mg(comparison.m()).Mg(" '").Mg(SlG.EscapeLiteral(((JtX)((object)comparison.K())).rQ())).Mg("'");
                            }
                        }
                        else
                        {
                            if (comparison.K() is Jnd && pO.QN(((Jnd)((object)comparison.K())).G(), column) && comparison.G() is JtX)
                            {
                                builder.Mg("'").Mg(SlG.EscapeLiteral(((JtX)((object)comparison.G())).rQ())).Mg("' ").Mg(comparison.m()).Mg(" ").Mg(((Jnd)((object)comparison.K())).G());
                            }
                        }
                        index++;
                    }
                }
            }
            result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Returns null for null input. Otherwise it doubles each single quote, so a value like
        /// O'Brien becomes O''Brien inside the quoted literal.
        /// </summary>
        private static string EscapeLiteral(object value)
        {
            if (value == null)
            {
                return null;
            }
            return value.ToString().Replace("'", "''");
        }
        /// <summary>
        /// Walks a WHERE condition and records in w one SlO for each comparison that S accepts,
        /// keyed by alias and column. It always returns false. Callers use only the side effect on
        /// w.
        /// </summary>
        public virtual bool l(JhV condition, string alias)
        {
            Jhe logical;
            Jhf comparison;
            JXY operatorType;
            Jnd column;
            JhV operand;
            JMk table;
            SlO filter;
            bool result;
            if (condition is Jhe)
            {
                logical = (Jhe)((object)condition);
                // When e is false, both sides of every logical node are searched. When e is true,
                // only AND nodes are followed, so filters under OR are not recorded.
                if (!this.e || logical.G() == Jnf.And)
                {
                    this.l(logical.m(), alias);
                    this.l(logical.n(), alias);
                }
            }
            else
            {
                // A JhG node is unwrapped through q() and searched in the same way.
                if (condition is JhG)
                {
                    return this.l(((JhG)((object)condition)).q(), alias);
                }
                if (condition is Jhf)
                {
                    comparison = (Jhf)((object)condition);
                    operatorType = comparison.j();
                    if (this.S(operatorType))
                    {
                        column = null;
                        operand = null;
                        // A column may sit on either side of the comparison. The other side is the
                        // operand, and it must yield a value through rH() for the filter to be
                        // recorded.
                        if (comparison.G() is Jnd)
                        {
                            column = (Jnd)((object)comparison.G());
                            operand = comparison.K();
                        }
                        else
                        {
                            if (comparison.K() is Jnd)
                            {
                                column = (Jnd)((object)comparison.K());
                                operand = comparison.G();
                            }
                        }
                        if (column != null && operand != null && operand.rH() != null)
                        {
                            table = column.ry();
                            filter = new SlO();
                            filter.E(column.G());
                            filter.C(operand.rH().f(null));
                            filter.j(table);
                            filter.m(operatorType);
                            if (table != null)
                            {
                                // The key's alias is pO.Qf of the column's table S() and G(), then
                                // pO.Qf of that and the passed alias. The filter is stored under
                                // n(alias, column) so that T can find it for that alias.
                                alias = pO.Qf(pO.Qf(table.S(), table.G()), alias);
                                this.w.HJ(this.n(alias, filter.l()), filter);
                            }
                            else
                            {
                                // A column with no table is stored under its bare lowercased name.
                                // T falls back to this key when the aliased key is missing.
                                this.w.HJ(filter.l().ToLower(), filter);
                            }
                        }
                    }
                }
            }
            result = false;
            return result;
        }
        /// <summary>
        /// Only equality and IN comparisons count as existing filters. Derived classes may widen
        /// this.
        /// </summary>
        public virtual bool S(JXY operatorType)
        {
            bool supported = operatorType == JXY.Equal || operatorType == JXY.In;
            return supported;
        }
        /// <summary>
        /// Builds the lookup key for w as pO.Wg of "alias.column", or of the column alone when
        /// pO.YF reports the alias empty. For example, alias o and column CustId give
        /// pO.Wg("o.CustId").
        /// </summary>
        protected internal virtual string n(string alias, string column)
        {
            column = pO.Qf(column, "");
            string key = pO.Wg(pO.YF(alias) ? column : alias + "." + column);
            return key;
        }
        /// <summary>
        /// Tells whether w holds a filter on the column for this alias. It tries the aliased key
        /// first, then the bare column. A bare-column hit counts only when the filter has no table
        /// or the table's S() matches the alias.
        /// </summary>
        protected internal bool T(string alias, string column)
        {
            column = pO.Qf(column, "").ToLower();
            SlO filter = this.w.m(this.n(alias, column));
            bool found;
            if (filter == null)
            {
                filter = this.w.m(column);
            }
            if (filter == null)
            {
                found = false;
            }
            else
            {
                found = filter.b() == null || pO.QN(filter.b().S(), alias);
            }
            return found;
        }
        /// <summary>
        /// Derived classes can override this to pick relations by alias. The base form ignores the
        /// alias and defers to j.
        /// </summary>
        public virtual JQl<SlG.PM> q(string tableName, string alias)
        {
            JQl<SlG.PM> relations = this.j(tableName);
            return relations;
        }
        public virtual JQl<SlG.PM> j(string tableName)
        {
            JQl<SlG.PM> relations = null;
            return relations;
        }
        /// <summary>
        /// The checks run in a fixed order, and the first one that matches decides the kind. An
        /// empty parent p means NoParent. A connection value for T that is not empty means
        /// Parameter. A non-empty P array means ValueList. A w that is not empty means SubQuery.
        /// Anything else is None and is dropped by q.
        /// </summary>
        private static SlG.Pl Classify(SlG.PM relation, tB connection)
        {
            SlG.Pl kind;
            if (pO.YF(relation.p))
            {
                kind = SlG.Pl.NoParent;
            }
            else
            {
                if (relation.T != null && !pO.YF(connection.DJ(relation.T)))
                {
                    kind = SlG.Pl.Parameter;
                }
                else
                {
                    if (relation.P != null && relation.P.Length > 0)
                    {
                        kind = SlG.Pl.ValueList;
                    }
                    else
                    {
                        if (!pO.YF(relation.w))
                        {
                            kind = SlG.Pl.SubQuery;
                        }
                        else
                        {
                            kind = SlG.Pl.None;
                        }
                    }
                }
            }
            return kind;
        }
        private JQl<SlG.PM> SelectCandidates(string tableName, string alias, JQl<SlG.PM> candidates)
        {
            JQl<SlG.PM> selected = new JQl<SlG.PM>();
            int count = 0;
            // The limit comes from X under the lowercased table name, and defaults to 1 when the
            // table has no entry.
            int limit = this.X.ContainsKey(tableName.ToLower()) ? this.X.m(tableName.ToLower()) : 1;
            SlG.PM candidate;
            JQl<SlG.PM> result;
            cue<SlG.PM> enumerator = candidates.U();
            try
            {
                // The first pass counts relations whose column is already filtered. Those count
                // against the limit even though they are not returned.
                while (enumerator.MoveNext())
                {
                    candidate = enumerator.Current;
                    if (this.T(alias, candidate.F))
                    {
                        count++;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            enumerator = candidates.U();
            try
            {
                while (enumerator.MoveNext())
                {
                    candidate = enumerator.Current;
                    // The second pass keeps unfiltered relations in list order until the count
                    // reaches the limit. With a limit of 1, one already-filtered relation leaves
                    // nothing to add. With a limit of 2, no filtered relations and three
                    // candidates, the first two are kept.
                    if (!this.T(alias, candidate.F) && count < limit)
                    {
                        selected.Add(candidate);
                        count++;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            result = selected;
            return result;
        }
        private sealed partial class PY : ln
        {
            /// <summary>
            /// C is the skip-next flag. W holds the tables seen under the current node, and O holds
            /// the select nodes this visitor injected. i, y, n and u keep the connection, the
            /// target table name, the alias and the relation.
            /// </summary>
            public PY(tB connection
                , string tableName
                , string alias
                , SlG.PM relation)
            {
                this.C = false;
                this.W = new JQl<JMk>();
                this.O = new JQl<JXk>();
                this.i = connection;
                this.y = tableName;
                this.n = alias;
                this.u = relation;
            }
            public void Apply(JXk node)
            {
                try
                {
                    this.Dy(node);
                }
                catch (Exception ex)
                {
                    throw new Af("", pO.Fh(ex));
                }
            }
            /// <summary>
            /// When C is set, the node is skipped once and C is cleared. Otherwise p and W are
            /// reset, so each node decides on its own whether it references the target table and
            /// whether a condition was already added.
            /// </summary>
            protected override bool Dy(JXk node)
            {
                bool result;
                if (this.C)
                {
                    this.C = false;
                    result = false;
                }
                else
                {
                    this.p = false;
                    this.W = new JQl<JMk>();
                    // Skipping the selects this visitor injected stops it from walking into its
                    // own subquery, finding the same table there and injecting again without end.
                    if (this.O.Contains(node))
                    {
                        result = false;
                    }
                    else
                    {
                        result = base.Dy(node);
                    }
                }
                return result;
            }
            /// <summary>
            /// The visited table sets C from AA(), so the next node is skipped after such a table.
            /// Only other tables are recorded in W.
            /// </summary>
            protected override JMk DH(JMk table)
            {
                this.C = table.AA();
                JMk result;
                if (!this.C)
                {
                    this.W.Add(table);
                }
                result = base.DH(table);
                return result;
            }
            protected override JhI DH(JhI condition)
            {
                JhI subquery;
                JhI result;
                // A condition is added only in the WHERE clause and only once per node. It is
                // added only when a table with the target name and alias was seen. If there was no
                // condition, the new one becomes the whole WHERE. Otherwise it is joined to the
                // old one with AND.
                if (!(this.awe != JVZ.Where || this.p))
                {
                    if (this.ReferencesTable())
                    {
                        this.p = true;
                        subquery = this.BuildSubquery();
                        if (subquery is JhO)
                        {
                            this.O.Add(((JhO)((object)subquery)).i());
                        }
                        condition = ((condition == null) ? subquery : new Jhe(condition, Jnf.And, subquery));
                    }
                }
                result = base.DH(condition);
                return result;
            }
            /// <summary>
            /// Matches both the table name y and the alias n through pO.QN. A table with the same
            /// name under another alias does not match.
            /// </summary>
            private bool ReferencesTable()
            {
                bool found = false;
                JMk table;
                bool result;
                cue<JMk> enumerator = this.W.U();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        table = enumerator.Current;
                        found |= (pO.QN(table.G(), this.y) && pO.QN(table.S(), this.n));
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                result = found;
                return result;
            }
            /// <summary>
            /// Builds a SQL template with pO.rr slots. {0} is the alias, or the table name when
            /// pO.Qf gives no alias. {1} is the relation column F, {2} is the parent p, {3} is w,
            /// and {4} is S or an empty string. For example, Orders AS o with column CustId and
            /// values 1 and 2 gives Select * From [Orders] AS [o] WHERE [o].[CustId] IN ('1','2').
            /// </summary>
            private JhI BuildSubquery()
            {
                ckS builder = new ckS();
                string tableRef;
                if (pO.YF(this.n))
                {
                    tableRef = "[" + this.y + "]";
                }
                else
                {
                    tableRef = "[" + this.y + "] AS [" + this.n + "]";
                }
                if (this.u.e == SlG.Pl.NoParent)
                {
                    builder.Mg("Select * From ").Mg(tableRef).Mg(" {4}");
                }
                else
                {
                    if (this.u.e == SlG.Pl.Parameter)
                    {
                        // The connection value is written straight into the template, so its
                        // quotes are doubled and its braces are doubled as well. Otherwise a brace
                        // in the value would be read as a slot by pO.rr.
                        builder.Mg("Select * From ").Mg(tableRef).Mg(" WHERE [{0}].[{1}] = '").Mg(PY.EscapeBraces(SlG.EscapeLiteral(this.i.DJ(this.u.T)))).Mg("'");
                    }
                    else
                    {
                        if (this.u.e == SlG.Pl.ValueList)
                        {
                            builder.Mg("Select * From ").Mg(tableRef).Mg(" WHERE [{0}].[{1}] IN (");
                            int index = 0;
                            while (index < this.u.P.Length)
                            {
                                builder.Mg(index == 0 ? "" : ",").Mg("'").Mg(PY.EscapeBraces(SlG.EscapeLiteral(this.u.P[index]))).Mg(
                                    "'");
                                index++;
                            }
                            builder.Mg(")");
                        }
                        else
                        {
                            if (this.u.e == SlG.Pl.SubQuery)
                            {
                                // The values come from the parent table, through an inner SELECT
                                // of column w from table p, filtered by the {4} text.
                                builder.Mg("Select * From ").Mg(tableRef).Mg(" WHERE [{0}].[{1}] IN (SELECT [{2}].[{3}] FROM [{2}] {4})");
                            }
                        }
                    }
                }
                string template = builder.ToString();
                string sql = pO.rr(template, pO.Qf(this.n, this.y), this.u.F, this.u.p, this.u.w, pO.Qf(this.u.S, ""));
                JMV parsed = JMV.R(sql);
                JMV statement = parsed;
                // Before the parsed query is handed back, it is given an alias resolver for the
                // connection, passed through Ih, and given column types. The caller receives only
                // the WHERE condition of the first SELECT, not the whole query.
                statement.l(JXV.d("ResolveTableAlias"), new JIl(this.i));
                new Ih(this.i).Dy(parsed);
                this.ResolveColumnTypes(parsed);
                JhI result = parsed.E().oZ();
                return result;
            }
            private static string EscapeBraces(string value)
            {
                return value == null ? null : value.Replace("{", "{{").Replace("}", "}}");
            }
            /// <summary>
            /// Searches the connection's provider chain through su() and uses only the first Jlt it
            /// finds. Column lists for each table in the statement go into a map keyed by table
            /// name. Any error during the lookup is ignored, and Ip is applied even with an empty
            /// map.
            /// </summary>
            private void ResolveColumnTypes(JMV statement)
            {
                dd provider = this.i.Ia();
                clp<string, OY> columnTypes = new clp<string, OY>();
                while (provider != null)
                {
                    if (provider is Jlt)
                    {
                        try
                        {
                            Jlt resolver = new Jlt(this.i, null);
                            Jhp<JMk> tables = Jtp.l(statement.O());
                            Jhl<JMk> enumerator = tables.m();
                            try
                            {
                                while (enumerator.MoveNext())
                                {
                                    JMk table = enumerator.Current;
                                    JOl[] columns = resolver.X(table.f(), table.A(), table.G());
                                    if (columns != null)
                                    {
                                        columnTypes.HJ(table.G(), new OY(columns));
                                    }
                                }
                            }
                            finally
                            {
                                if (enumerator != null)
                                {
                                    ((IDisposable)enumerator).Dispose();
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                        break;
                    }
                    provider = provider.su();
                }
                new Ip(this.i, columnTypes).Dy(statement);
            }
        }
        private sealed partial class PP : ln
        {
            /// <summary>
            /// Collect visits the whole statement, and Dy adds every JMt met to the list in visit
            /// order, nested selects included. Errors are rethrown as Af, as in PY.Apply.
            /// </summary>
            public PP(JMV statement)
            {
                this.i = new JQl<JMt>();
                this.m = statement;
            }
            protected override bool Dy(JXk node)
            {
                bool result;
                if (node is JMt)
                {
                    this.i.Add((JMt)((object)node));
                }
                result = base.Dy(node);
                return result;
            }
            public JQl<JMt> Collect()
            {
                try
                {
                    this.Dy(this.m);
                }
                catch (Exception ex)
                {
                    throw new Af("", pO.Fh(ex));
                }
                JQl<JMt> result = this.i;
                return result;
            }
        }
    }
    internal partial class SVu : td
    {
        /// <summary>
        /// For each requested type, "views" appends the J rows and "table" appends the Y rows.
        /// Other type names add nothing. A type listed twice appends its rows twice. The catalog,
        /// schema and name arguments are not used.
        /// </summary>
        public override JGM[] y(string catalog
            , string schema
            , string tableName, string[] tableTypes)
        {
            JGM[] tables = new JGM[0];
            int index = 0;
            while (index < tableTypes.Length)
            {
                if (pO.QN(tableTypes[index], "views"))
                {
                    tables = this.Combine(tables, SVu.J);
                }
                else
                {
                    if (pO.QN(tableTypes[index], "table"))
                    {
                        tables = this.Combine(tables, SVu.Y);
                    }
                }
                index++;
            }
            JGM[] result = tables;
            return result;
        }
        /// <summary>
        /// Returns a new array with the first array's items followed by the second's. Neither input
        /// is changed.
        /// </summary>
        private JGM[] Combine(JGM[] first, JGM[] second)
        {
            JGM[] combined = new JGM[first.Length + second.Length];
            cuW.n(first, 0, combined, 0, first.Length);
            cuW.n(second, 0, combined, first.Length, second.Length);
            JGM[] result = combined;
            return result;
        }
        /// <summary>
        /// Returns the shared static u array for every table name.
        /// </summary>
        public override JGl[] sX(string tableName)
        {
            JGl[] columns = SVu.u;
            return columns;
        }
        /// <summary>
        /// All three lists start as empty arrays, so as set here y and sX return no rows.
        /// </summary>
        static SVu()
        {
            SVu.Y = new JGM[0];
            SVu.J = new JGM[0];
            SVu.u = new JGl[0];
        }
    }
}
