/*
 * Walks a query tree and collects the SelectQuery results that an IRecordMatcher produces,
 * appending them to the list passed to the constructor, which the caller keeps and reads
 * afterwards. VisitQuery picks the rule kind from the query's shape: SELECT when it has a nested
 * source, FROM when it has a parent, otherwise WHERE or HAVING. On a partial match it runs a fresh
 * collector over the nested source or the parent and merges that list in. It then walks the WHERE
 * query, the ordering and the modifier chain, and VisitLiteral rewrites collected entries whose
 * name matches a named source.
 */
namespace QueryRewriting
{
    /// <summary>Visits an AST and finds columnnames.</summary>
    internal sealed class ExpressionCollector : QueryRewriting.IVisitor
    {
        /// <summary>
        /// Shared output list; nested collectors get their own list, which is merged in here only
        /// after their visit has finished.
        /// </summary>
        private readonly QueryRewriting.ExpressionList<QueryRewriting.SelectQuery> queries;
        private readonly QueryRewriting.IRecordMatcher matcher;

        public ExpressionCollector(QueryRewriting.ExpressionList<QueryRewriting.SelectQuery> queries, QueryRewriting.IRecordMatcher matcher)
        {
            this.queries = queries;
            this.matcher = matcher;
        }

        // The meat of the column name detection.
        public void VisitQuery(QueryRewriting.SelectQuery query)
        {
            QueryRewriting.ColumnSetNode nestedSource;
            QueryRewriting.ExpressionList<QueryRewriting.SelectQuery> nestedQueries;
            QueryRewriting.ExpressionCollector nestedCollector;
            System.Exception error;
            QueryRewriting.SelectQuery parent;
            QueryRewriting.ExpressionList<QueryRewriting.SelectQuery> parentQueries;
            QueryRewriting.ExpressionCollector parentCollector;
            QueryRewriting.TableSource where;
            QueryRewriting.SelectQuery whereQuery;
            OrderByClause ordering;
            QueryRewriting.SelectQuery target;
            TableReference modifier;
            // Only one of three branches runs: nested source first, then parent, then the plain
            // case, so a query with both a nested source and a parent is treated only as SELECT.
            bool skip = !query.HasNestedSource();
            if (!skip)
            {
                skip = !matcher.IsMatch(query, RuleKind2.SELECT);
                if (!skip)
                {
                    this.queries.Add(matcher.Match(query, RuleKind2.SELECT));
                }
                // Partial matching is checked separately from the full match above, so one query
                // can both add its own match and have its nested source searched.
                skip = !matcher.IsPartialMatch(query, RuleKind2.SELECT);
                if (!skip)
                {
                    nestedSource = query.GetNestedSource();
                    nestedQueries = new QueryRewriting.ExpressionList<QueryRewriting.SelectQuery>();
                    nestedCollector = new QueryRewriting.ExpressionCollector(nestedQueries, matcher);
                    // Any failure in the nested visit is rethrown as an InternalError record that
                    // carries the original exception's message.
                    try
                    {
                        nestedSource.Accept(nestedCollector);
                    }
                    catch (System.Exception ex)
                    {
                        error = ex;
                        throw QueryRewriting.ExceptionConverter.AsBaseException(error, new EvdeFen.Sql.ErrorRecord(QueryRewriting.ErrorCode.InternalError, QueryRewriting.StringUtil2.GetExceptionMessage(error)));
                    }
                    this.queries.AddAll(nestedQueries);
                }
            }
            else
            {
                skip = !query.HasParent();
                if (!skip)
                {
                    skip = !matcher.IsMatch(query, RuleKind2.FROM);
                    if (!skip)
                    {
                        this.queries.Add(matcher.Match(query, RuleKind2.FROM));
                    }
                    skip = !matcher.IsPartialMatch(query, RuleKind2.FROM);
                    if (!skip)
                    {
                        parent = query.GetParent();
                        parentQueries = new QueryRewriting.ExpressionList<QueryRewriting.SelectQuery>();
                        parentCollector = new QueryRewriting.ExpressionCollector(parentQueries, matcher);
                        try
                        {
                            parent.Accept(parentCollector);
                        }
                        catch (System.Exception ex)
                        {
                            error = ex;
                            throw QueryRewriting.ExceptionConverter.AsBaseException(error, new EvdeFen.Sql.ErrorRecord(QueryRewriting.ErrorCode.InternalError, QueryRewriting.StringUtil2.GetExceptionMessage(error)));
                        }
                        this.queries.AddAll(parentQueries);
                    }
                }
                else
                {
                    // A query with neither a nested source nor a parent is matched as WHERE when
                    // it has no source and as HAVING when it has one; the two conditions exclude
                    // each other, so at most one entry is added.
                    skip = query.HasSource() || !matcher.IsMatch(query, RuleKind2.WHERE);
                    if (!skip)
                    {
                        this.queries.Add(matcher.Match(query, RuleKind2.WHERE));
                    }
                    skip = !query.HasSource() || !matcher.IsMatch(query, RuleKind2.HAVING);
                    if (!skip)
                    {
                        this.queries.Add(matcher.Match(query, RuleKind2.HAVING));
                    }
                }
            }
            // Runs for every query whichever branch ran above; the WHERE clause's query is visited
            // by this same collector, so its matches go straight into this list.
            skip = !query.HasWhere();
            if (!skip)
            {
                where = query.GetWhere();
                whereQuery = where.GetQuery();
                VisitQuery(whereQuery);
            }
            ordering = query.GetOrdering();
            skip = ordering == null;
            if (!skip)
            {
                // ORDER_BY is matched against a new table query built from the query's alias, not
                // against the query itself.
                target = QueryRewriting.SelectQuery.ForTable(query.GetAlias());
                skip = !matcher.IsMatch(target, RuleKind2.ORDER_BY);
                if (!skip)
                {
                    this.queries.Add(matcher.Match(target, RuleKind2.ORDER_BY));
                }
            }
            modifier = query.GetModifiers();
            // Follows GetNext to the end of the chain; each modifier's query is only tested as
            // WHERE and is not visited further.
            while (modifier != null)
            {
                target = modifier.GetQuery();
                skip = !matcher.IsMatch(target, RuleKind2.WHERE);
                if (!skip)
                {
                    this.queries.Add(matcher.Match(target, RuleKind2.WHERE));
                }
                modifier = modifier.GetNext();
            }
        }

        public void VisitOperation(QueryRewriting.QueryNode node)
        {}

        public void VisitNode(QueryRewriting.Expression2 node)
        {}

        public void VisitClause(QueryRewriting.PredicateNode clause)
        {
            QueryRewriting.ColumnSetNode source;
            System.Exception error;
            // Terminal conditions and AbstractTerm clauses are treated alike: their source is
            // visited with this collector only if a nested query started from that source
            // partially matches SELECT; any other clause is ignored.
            bool notTerminal = !((object)clause is QueryRewriting.TerminalCondition);
            if (!notTerminal)
            {
                source = ((QueryRewriting.TerminalCondition)(object)clause).GetSource();
                bool matches = matcher.IsPartialMatch(QueryRewriting.SelectQuery.StartNestedQuery(source).ToQuery(), RuleKind2.SELECT);
                if (matches)
                {
                    try
                    {
                        source.Accept(this);
                    }
                    catch (System.Exception ex)
                    {
                        error = ex;
                        throw QueryRewriting.ExceptionConverter.AsBaseException(error, new EvdeFen.Sql.ErrorRecord(QueryRewriting.ErrorCode.InternalError, QueryRewriting.StringUtil2.GetExceptionMessage(error)));
                    }
                }
            }
            else
            {
                bool notTerm = !((object)clause is AbstractTerm);
                if (!notTerm)
                {
                    source = ((AbstractTerm)(object)clause).GetSource();
                    bool matches = matcher.IsPartialMatch(QueryRewriting.SelectQuery.StartNestedQuery(source).ToQuery(), RuleKind2.SELECT);
                    if (matches)
                    {
                        try
                        {
                            source.Accept(this);
                        }
                        catch (System.Exception ex)
                        {
                            error = ex;
                            throw QueryRewriting.ExceptionConverter.AsBaseException(error, new EvdeFen.Sql.ErrorRecord(QueryRewriting.ErrorCode.InternalError, QueryRewriting.StringUtil2.GetExceptionMessage(error)));
                        }
                    }
                }
            }
        }

        public void VisitLiteral(QueryRewriting.NamedSource source)
        {
            string sourceName = source.GetName();
            // Scans from the last entry down; a matching entry is removed and its rebuilt copy
            // appended at the end, above the current index, so it is not checked again. Example:
            // with [a, b, c] and b matching, index 1 gives [a, c, b'], then index 0 checks a.
            int count = this.queries.Size();
            int index = count - 1;
            while (index >= 0)
            {
                QueryRewriting.SelectQuery query = this.queries.Get(index);
                bool differs = !QueryRewriting.StringUtil2.AreEqual(query.GetName(), sourceName);
                if (!differs)
                {
                    this.queries.RemoveAt(index);
                    // The rebuilt query keeps the entry's name and alias and takes its source from
                    // the named source.
                    this.queries.Add(QueryRewriting.SelectQuery.StartBuilder(query.GetName()).WithSource(source.GetSource()).WithAlias(query.GetAlias()).Build());
                }
                index--;
            }
        }
    }
}
