/*
 * Flattens and normalizes parsed query trees in place. SelectNormalizer folds a nested query used
 * as a table source (and nested queries reached through that table's join chain) into the
 * enclosing select, using ColumnQualifier and CountRewriter as INodeComparer rewriters for
 * QueryExpressionUtils.RewriteExpression. StarColumnExpander replaces wildcard columns with
 * concrete column references, and TableReferenceResolver fills in catalog and schema of table
 * references from an IDataSource. Each of these visitors creates an ErrorCollectingWalker that
 * re-runs the visitor on nested query nodes under child scopes and records their exceptions in the
 * shared error list instead of stopping. NormalizeRule and ProjectionRule run separate statement
 * rewriters and add their exceptions to an error list too.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting {
    /// <summary>
    /// Merges a select's nested source query into the select itself, rewriting the outer columns,
    /// predicates and lists so they refer to the inner query's tables directly.
    /// </summary>
    internal sealed class SelectNormalizer : ExpressionVisitor {
        public SelectNormalizer(ExpressionVisitor next, ResultList<System.Exception> errors) : base(next, errors) {
        }
        /// <summary>
        /// Handles a JoinNode by visiting both sides, and any other ColumnSetNode by rewriting that
        /// node in place; nodes that are not ColumnSetNode are left as they are. Nested query nodes
        /// are handled first by the walker, so inner subqueries are normalized before the outer one
        /// is merged.
        /// </summary>
        public override void Visit(QueryNode node, IDataSource dataSource , QueryScope scope ) {
            ColumnSetNode query ;
            ErrorCollectingWalker walker ;
            SelectQuery source ;
            SelectNormalizer.RewriteContext context ;
            SelectQuery merged ;
            ColumnQualifier qualifier ;
            SelectQuery current ;
            TableSource join ;
            PredicateNode condition ;
            TableSource newJoin ;
            SelectQuery joined , next;
            if( ! ( node is ColumnSetNode ) )
            { }
            else  
            {
                // A JoinNode carries no table of its own to merge, so only its two sides, t() and
                // E(), are processed, each with the same data source and scope.
                if( node is JoinNode )
                {
                    Visit( ((JoinNode)node).t() , dataSource ,scope ) ;
                    Visit( ((JoinNode)node).E() , dataSource ,scope ) ;
                }
                else  
                {
                    query = (ColumnSetNode)node ;
                    // The walker calls Visit on every nested query node except the root, so
                    // subqueries deeper in the tree are rewritten before this level; their
                    // exceptions land in d rather than aborting this node.
                    walker = new ErrorCollectingWalker( this, d , dataSource ,scope ) ;
                    walker.Walk(query) ;
                    source = query.Tv() ;
                    // No SelectQuery from Tv() means there is nothing to merge. A table with
                    // GetOrdering() set is also left alone, and in that case no part of the query
                    // is touched.
                    if( null == source )
                    {
                        return;
                    }
                    if( source.GetOrdering() != null )
                    {
                        return;
                    }
                    // All outer clauses are captured once. MergeSubquery then rewrites this
                    // context for each merged subquery, and the final values are written back at
                    // the end of the method.
                    context = RewriteContext.Capture((SelectNode)query);
                    if( source.HasNestedSource() )
                    {
                        // An unsupported shape throws here, and unlike the join loop below this
                        // method does not catch it, so the exception goes to Visit's caller. The
                        // check runs before the placeholder table is set, so a nested query
                        // without a table can only pass through the second clause of tableAllowed.
                        EnsureNormalizable(query , source.GetWhere() , source.GetNestedSource() , source.GetModifiers());
                        // A nested query without its own table gets the fixed placeholder table,
                        // so MergeSubquery and the code after it can always read a non-null Tv()
                        // from it.
                        if( source.GetNestedSource().Tv() == null )
                        {
                            source.GetNestedSource().iM( SelectQuery.StartBuilder("NO_TABLE_QUERY_TABLE").Build());
                        }
                        // The merged table takes the outer table's alias, so references that used
                        // the subquery alias keep binding to the result.
                        merged = MergeSubquery(context ,  source.GetNestedSource() ,  source.GetAlias()) ;
                        if( source.HasWhere() )
                        {
                            // Built before source is overwritten, because it must match references
                            // made through the original alias to the nested query's column names.
                            qualifier = new ColumnQualifier(SelectQuery.StartNestedQuery(source.GetNestedSource()).W(source.GetAlias()).W());
                            // The outer table's join chain hangs off the old source, and merged
                            // starts without it. AppendCondition copies the first join's kind,
                            // table, condition and other parts onto merged so the chain is kept.
                            source = QueryExpressionUtils.AppendCondition(merged , source.GetWhere().V() , source.GetWhere().p() , source.GetWhere().A() , source.GetWhere().D() , source.GetWhere().N());
                            current = source ;
                            // Walks the re-attached joins so that each join condition that
                            // referred to subquery columns through the old alias is rewritten
                            // against the merged columns. ReplaceFilter returns a new source, and
                            // the loop moves on through the original join's table V().
                            while( current.HasWhere() )
                            {
                                join = current.GetWhere();
                                condition = (PredicateNode)QueryExpressionUtils.RewriteExpression(join.N() , null , qualifier );
                                newJoin = new TableSource(join.p() , join.V() , condition , join.D() , join.A());
                                source = QueryExpressionUtils.ReplaceFilter(source , join , newJoin);
                                current = join.V() ;
                            }
                        }
                        else  
                        {
                            source = merged ;
                        }
                    }
                    // Second pass: each joined table along the chain whose nested source is a
                    // mergeable query is merged in the same way as the main table. A failure here
                    // only skips that join.
                    next = source ;
                    while( next.HasWhere() )
                    {
                        join = next.GetWhere() ;
                        next = join.V();
                        // Skipped: a joined table with no nested query, one whose nested query has
                        // Te() set, or one whose nested query has a non-null Tf().
                        if( ! next.HasNestedSource() )
                        { continue; }
                        if( next.GetNestedSource().Te() )
                        { continue; }
                        if( next.GetNestedSource().Tf() != null )
                        { continue; }
                        // EnsureNormalizable gets the join itself, so join kinds Inner, Left and
                        // Right are checked against the inner columns, and null modifiers. A
                        // failure is recorded in d and the loop carries on with the next table in
                        // the chain.
                        try
                        {
                            EnsureNormalizable(query , join , next.GetNestedSource() , null);
                        }
                        catch( System.Exception error )
                        {
                            d.Add(error);
                            continue;
                        }
                        // join.V() is next at this point, so the alias passed is the joined
                        // table's own alias.
                        merged = MergeSubquery(context ,  next.GetNestedSource() ,  join.V().GetAlias());
                        joined = merged ;
                        // Any joins that hung off the replaced table are carried over onto the
                        // merged one, so the rest of the chain is not lost.
                        if( next.HasWhere() )
                        {
                            joined = QueryExpressionUtils.AppendCondition(joined , next.GetWhere().V() , next.GetWhere().p() , next.GetWhere().A() , next.GetWhere().D() , next.GetWhere().N());
                        }
                        // The join's ON condition still names subquery columns through the joined
                        // alias. It is rewritten with a qualifier built for that nested query and
                        // alias before the join is rebuilt around the merged table.
                        condition = (PredicateNode)QueryExpressionUtils.RewriteExpression(join.N() , null , new ColumnQualifier(SelectQuery.StartNestedQuery(next.GetNestedSource()).W(next.GetAlias()).W()));
                        newJoin = new TableSource(join.p() , joined , condition , join.D() , join.A());
                        source = QueryExpressionUtils.ReplaceFilter(source , join , newJoin);
                        // The loop continues from the merged table, so the joins just appended to
                        // it are examined in later iterations as well.
                        next = joined ;
                    }
                    // The merged source is set first, then every captured clause, including those
                    // MergeSubquery changed, is written back onto the query.
                    query.iM( source);
                    query.ix( context.Columns );
                    ((SelectNode)query).c( context.Order );
                    query.iw( context.Where );
                    query.vo( context.Tables );
                    ((SelectNode)query).S( context.Sources , query.LK() );
                    query.A( context.Top );
                    query.I( context.Limit );
                }
            }
        }
        /// <summary>
        /// Folds one nested query into the captured outer context and returns the table that
        /// replaces the nested source. Outer expressions that refer to subquery columns are
        /// rewritten with a ColumnQualifier; the subquery's own clauses are carried over through a
        /// CountRewriter and combined with or appended to the outer ones.
        /// </summary>
        private SelectQuery MergeSubquery(SelectNormalizer.RewriteContext context, ColumnSetNode subquery, string alias) {
            int count ;
            ColumnQualifier qualifier ;
            int index ;
            Expression2 column ;
            Expression2 rewritten ;
            CountRewriter counter ;
            OrderItem item ;
            Expression expression ;
            OrderItem innerItem ;
            Expression original ;
            Expression target ;
            Expression aliased ;
            SelectQuery result ; 
            // When QueryChecks.R holds for the subquery's Th() list, the outer Where predicate is
            // combined into Order and Where is cleared. Where is then rebuilt below from the
            // subquery's own Tf() alone.
            if( QueryChecks.R(subquery.Th()))
            {
                context.Order = (PredicateNode)QueryExpressionUtils.Combine((Expression)context.Order , (Expression)context.Where ) ;
                context.Where = null;
            }
            count =  context.Columns.l() ;
            qualifier = new ColumnQualifier(SelectQuery.StartNestedQuery(subquery).W(alias).W()) ;
            index = 0 ;
            while( index < count )
            {
                column = context.Columns.t(index ) ;
                // Wildcard columns are left in place. A column is rewritten only if it is unbound
                // or bound to this subquery's alias, so columns of other joined tables remain
                // unchanged.
                if( column is WildcardExpression )
                {
                }
                else  
                {
                    // Example: with alias "s", a column bound to table alias "s" and an unbound
                    // column are both rewritten, while one bound to "t" is skipped (all matched by
                    // StringUtil2.uQ).
                    if( column.TB() == null || StringUtil2.uQ( column.TB().GetAlias() , alias ) )
                    {
                        rewritten = (Expression2)QueryExpressionUtils.RewriteExpression(column , null , qualifier );
                        context.Columns.c(index , rewritten )  ;
                    }
                }
                index++;
            }
            // The CountRewriter handles expressions taken from inside the subquery, binding their
            // column references to the outer alias, while the qualifier handles outer expressions
            // that name subquery columns.
            counter = new CountRewriter(SelectQuery.StartNestedQuery(subquery).W(alias).W());
            // Outer predicates are rewritten first and then combined with the subquery's predicate
            // of the same kind, so both filters still apply after flattening.
            context.Where = (PredicateNode)QueryExpressionUtils.RewriteExpression(context.Where , null , qualifier) ;
            context.Where = (PredicateNode)QueryExpressionUtils.Combine((Expression)context.Where , QueryExpressionUtils.RewriteExpression(subquery.Tf() , null , counter ) );
            context.Order = (PredicateNode)QueryExpressionUtils.RewriteExpression(context.Order , null , qualifier) ;
            context.Order = (PredicateNode)QueryExpressionUtils.Combine((Expression)context.Order , (Expression)((SelectNode)subquery).N() );
            index = 0 ;
            // An outer OrderItem expression is replaced only when the rewrite returns a different
            // object. If the new expression has A() set, it is rebuilt with the alias flag cleared
            // but t() kept, and the item's other three parts are copied as they were.
            while( index < context.Tables.l())
            {
                item = context.Tables.t(index ) ;
                expression = QueryExpressionUtils.RewriteExpression(item.X() , null , qualifier );
                column = (Expression2)expression ;
                if( ! Object.ReferenceEquals( column , item.X()))
                {
                    if( column.A())
                    {
                        column = new AliasBuilder().WithExpression(column ).WithAliasFlag(column.t() , false).Build();
                    }
                    item = new OrderItem( column , item.b() ,item.p() , item.G() );
                    context.Tables.c(index , item ) ;
                }
                index ++ ;
            }
            // The subquery's Lg() items are appended after the outer ones, so the outer items come
            // first in the combined list.
            index = 0 ;
            while( index < subquery.Lg().l())
            {
                innerItem = subquery.Lg().t(index ) ;
                expression = QueryExpressionUtils.RewriteExpression(innerItem.X() , null , counter ) ;
                if( ! Object.ReferenceEquals( expression , innerItem.X()))
                {
                    innerItem = new OrderItem( expression , innerItem.b() ,innerItem.p() , innerItem.G() );
                }
                context.Tables.Add( innerItem) ;
                index ++ ;
            }
            // Same rule as for Tables: unchanged entries stay as they are, and a changed
            // Expression2 with A() set is rebuilt without its alias flag.
            index = 0 ;
            while( index < context.Sources.l())
            {
                original = context.Sources.t(index ) ;
                target = QueryExpressionUtils.RewriteExpression(original , null , qualifier );
                if( Object.ReferenceEquals( target , original ) )
                {
                }
                else  
                {
                    if( target is Expression2 && ((Expression2)target).A() )
                    {
                        aliased = (Expression)new AliasBuilder().WithExpression((Expression2)target).WithAliasFlag( ((Expression2)target).t() , false).Build();
                        context.Sources.c(index , aliased );
                    }
                    else  
                    {
                        context.Sources.c(index , target);
                    }
                }
                index++;
            }
            // The subquery's Ls() entries are appended after the outer ones, rewritten so their
            // columns are bound to the outer alias.
            foreach( Expression groupItem in  subquery.Ls().c())
            {
                context.Sources.Add( QueryExpressionUtils.RewriteExpression(groupItem , null , counter) );
            }
            // The subquery's Top and Limit override the outer ones only when they are set.
            // EnsureNormalizable has already refused queries where both levels carry one.
            if( null != subquery.V() )
            {
                context.Top = subquery.V();
            }
            if( null != subquery.U() )
            {
                context.Limit = subquery.U();
            }
            // If the subquery has Lr() entries or Tx() set, its table is returned unchanged.
            // Otherwise a copy is built that takes the outer alias and drops the join chain (the
            // caller re-attaches joins separately) but keeps parent, nested source, source,
            // modifiers and ordering.
            if( subquery.Lr().l() > 0 || subquery.Tx() )
            {
                result = subquery.Tv();
            }
            else  
            {
                result = SelectQuery.StartQualified( subquery.Tv().GetCatalog() , subquery.Tv().GetSchema() , subquery.Tv().GetName()).WithAlias(alias).WithWhere(null).WithParent(subquery.Tv().GetParent()).WithNestedSource(subquery.Tv().GetNestedSource()).WithSource(subquery.Tv().GetSource()).WithModifiers(subquery.Tv().GetModifiers()).WithOrdering(subquery.Tv().GetOrdering()).Build();
            }
            return result ;
        }
        /// <summary>
        /// Returns true when the inner query's columns can be lifted into the outer query. The
        /// inner columns must contain no ProcedureCallNode. Inner column aliases may not be
        /// referenced while the outer query has Ls() entries. Inner Top/Limit values are allowed
        /// only if the outer query lacks Te() and is plain. If the outer query has Lr() entries,
        /// the inner Tf() and N() must both be null.
        /// </summary>
        private static bool CanMergeColumns(ColumnSetNode outer, ColumnSetNode inner, bool outerPlain) {
            SelectNode select = ( SelectNode)inner ;
            bool hasProcedureCall = false ;
            bool aliasReferenced, hasLimits, limitsConflict, groupingCompatible, result;
            foreach( Expression2 column in  select.Th().c())
            {
                if( column is ProcedureCallNode )
                {
                    hasProcedureCall = true ;
                    break ;
                }
            }
            // Example: an inner list with an aliased column "a" and another column computed from
            // "a" fails whenever the outer Ls() list is non-empty.
            aliasReferenced = ReferencesAliases(select.Th()) && outer.Ls().l() > 0 ;
            hasLimits = null != select.V() || null != select.U() ;
            limitsConflict = hasLimits && ( outer.Te() || !outerPlain) ;
            // The && binds tighter than ||: compatible if the outer Lr() list is empty, or else if
            // the inner query has neither Tf() nor N().
            groupingCompatible = outer.Lr().l() == 0 || null == select.Tf() && null == select.N() ;
            result = groupingCompatible  && ! limitsConflict && false == hasProcedureCall && ! aliasReferenced ;
            return result;
        }
        /// <summary>
        /// True as soon as any column is an AliasedColumn with a non-null F(); an empty list gives
        /// false.
        /// </summary>
        private static bool HasFunctionColumn(ExpressionList<Expression2> columns) {
            foreach( Expression2 column in  columns.c() )
            {
                if( column is AliasedColumn && ((AliasedColumn)column ).F() != null )
                {
                    return true ;
                }
            }
            return false ;
        }
        /// <summary>
        /// Throws the "Normalization is not supported" error record unless every condition for
        /// merging inner into outer holds. join is null for the table's own nested source and set
        /// for a joined one; modifiers is null for joined tables.
        /// </summary>
        private static void EnsureNormalizable(ColumnSetNode outer, TableSource join, ColumnSetNode inner, TableReference modifiers ) {
            bool isSelect = inner is SelectNode;
            bool simpleWhere = null == outer.Tf() || outer.Tf() is TerminalCondition;
            bool innerUngrouped = 0 == inner.Lr().l() ;
            bool noJoins = !outer.Tv().HasWhere() ;
            // An inner query with Lr() entries is accepted only when the outer table has no join
            // chain.
            bool groupingAllowed = innerUngrouped ? true : noJoins;
            // Passes when there is no join, when the join kind is something other than Inner, Left
            // or Right, or when QueryChecks.W rejects the inner Th() list.
            bool joinAllowed = null == join || join.p() != JoinKind.Inner && join.p() != JoinKind.Left && join.p() != JoinKind.Right || ! QueryChecks.W(inner.Th());
            bool outerPlain = !QueryChecks.R(outer.Th()) && 0 == outer.Ls().l() ;
            bool innerPlain = !QueryChecks.R(inner.Th()) && 0 == inner.Ls().l() ;
            bool noFunctions = !HasFunctionColumn( inner.Th());
            bool noNames = null == ((QueryNode)inner).V() || ((QueryNode)inner).V().l() == 0 ;
            bool noModifiers = null == modifiers ;
            // If inner.S() holds, the inner query must have Te() unset and exactly one column in
            // Th().
            bool columnsAllowed = !inner.S() || inner.S() && !inner.Te()  && inner.Th().l() == 1 ;
            bool aggregationAllowed = false ;
            bool singleSource = true ;
            bool bothLimited = ( outer.U() != null || outer.V() != null ) && ( inner.U() != null || inner.V() != null );
            // The conditional is parenthesised, so tableAllowed is true when the inner query has a
            // real table (not the placeholder name), or else when the outer table has no joins,
            // the outer query is plain and its Tf() is null or a TerminalCondition.
            bool tableAllowed = inner.Tv() != null && ! StringUtil2.uQ( "NO_TABLE_QUERY_TABLE" , ((QueryNode)inner).W() ) || ( ! noJoins || ! outerPlain ? false : simpleWhere );
            // Passes when either query has a null or empty Lg() list; items on both levels are
            // refused.
            bool noOrdering = outer.Lg() == null || outer.Lg().l() == 0 || inner.Lg() == null || inner.Lg().l() == 0 ;
            if( inner is SelectNode)
            {
                singleSource = ((SelectNode)inner).k().l() <= 1 ;
            }
            // Rules for aggregation: both plain passes; a plain outer over a non-plain inner also
            // needs no joins and a simple outer predicate; a non-plain outer needs a plain inner.
            if( outerPlain && innerPlain )
            {
                aggregationAllowed = true ;
            }
            else  
            {
                if( outerPlain )
                {
                    if( noJoins && simpleWhere )
                    {
                        aggregationAllowed = true ;
                    }
                }
                else  
                {
                    if( innerPlain )
                    {
                        aggregationAllowed = true ;
                    }
                }
            }
            // Any single failed condition throws. The error record uses code 0 with source
            // ErrorCode.Query, and the message embeds the outer query's text.
            if( inner is JoinNode || ! CanMergeColumns(outer, inner, outerPlain) || ! isSelect || groupingAllowed == false || aggregationAllowed == false || bothLimited || ! singleSource || inner.p() || columnsAllowed == false || ! tableAllowed || ! joinAllowed || noFunctions == false || ! noOrdering || ! noNames || ! noModifiers)
            {
                throw ExceptionConverter.WrapRecord( new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().WithCode(0).WithSource(ErrorCode.Query).WithMessageFormat("Normalization is not supported for the SQL statement '{0}'." ,new object[]{ outer.ToString()}).WithProperty("exception.code" , "Normalization No Support Exception").Complete());
            }
        }
        /// <summary>
        /// True when any column refers, through its expression tree, to the alias name of a column
        /// in the same list that has A() set. Names are gathered first, then each column is
        /// searched with ReferencesAlias.
        /// </summary>
        private static bool ReferencesAliases(ExpressionList<Expression2> columns) {
            ResultList<string> aliases = new ResultList<string>();
            Expression2 current ;
            foreach( Expression2 column in  columns.c() )
            {
                current = column ;
                if( column.A() )
                {
                    aliases.Add(current.t()) ;
                }
            }
            foreach( Expression2 column in  columns.c() )
            {
                current = column ;
                if( ReferencesAlias(aliases , current) )
                {
                    return true ;
                }
            }
            return false ;
        }
        /// <summary>
        /// Recursive search covering AliasedColumn arguments, both sides of a LogicalCondition, and
        /// U() and N() of a BinaryExpression; any other expression kind returns false.
        /// </summary>
        private static bool ReferencesAlias(ResultList<string> aliases, Expression expression ) {
            if( expression is AliasedColumn)
            {
                foreach( Expression argument in  ((AliasedColumn)expression).U().c() )
                {
                    if( ReferencesAlias(aliases , argument ) )
                    {
                        return true ;
                    }
                }
            }
            else  
            {
                if( expression is LogicalCondition)
                {
                    if( ReferencesAlias(aliases ,  ((LogicalCondition)expression).GetLeft() ) )
                    { return  true ; }
                    if( ReferencesAlias(aliases ,  ((LogicalCondition)expression).GetRight() ) )
                    {return true; }
                }
                else  
                {
                    if( expression is BinaryExpression)
                    {
                        if( ReferencesAlias(aliases ,  ((BinaryExpression)expression).U() ) )
                        {return true;  }
                        if( ReferencesAlias(aliases ,  ((BinaryExpression)expression).N() ) )
                        {return true;  }
                    }
                    else  
                    {
                        if( expression is ColumnReference )
                        {
                            ColumnReference reference = (ColumnReference)expression ;
                            // A ColumnReference with A() set never counts as a match. Otherwise
                            // its t() is compared by StringUtil2.uQ against each collected alias
                            // name.
                            if( reference.A() )
                            {
                                return false ;
                            }
                            foreach( string alias in  aliases.c() )
                            {
                                if( StringUtil2.uQ( alias , reference.t() ) )
                                {
                                    return true ;
                                }
                            }
                        }
                    }
                }
            }
            return false ;
        }
        /// <summary>
        /// Holds the outer select's clauses while subqueries are merged into it. MergeSubquery
        /// mutates the fields, and Visit writes them back to the query.
        /// </summary>
        private sealed class RewriteContext {
            public ExpressionList<Expression2> Columns ;
            public PredicateNode Where ;
            public PredicateNode Order ;
            public ExpressionList<Expression> Sources ;
            public ExpressionList<OrderItem> Tables ;
            public Expression Top ;
            public Expression Limit ;
            public static SelectNormalizer.RewriteContext Capture (SelectNode select) {
                SelectNormalizer.RewriteContext captured = new SelectNormalizer.RewriteContext() ;
                captured.Columns = select.Th() ;
                captured.Sources =  select.Ls() ;
                captured.Tables =  select.Lg() ;
                captured.Where = select.Tf() ;
                captured.Order = select.N() ;
                captured.Top = select.V() ;
                captured.Limit = select.U() ;
                SelectNormalizer.RewriteContext context = captured ;
                return context ;
            }
        }
    }
    /// <summary>
    /// Replaces wildcard columns of a select with expanded column lists. A wildcard can expand from
    /// a nested query's columns, from column metadata loaded through the data source, or into
    /// per-table wildcards.
    /// </summary>
    internal sealed class StarColumnExpander : ExpressionVisitor {
        /// <summary>
        /// When true, source tables are resolved up front and unnested tables may be expanded from
        /// LoadColumns metadata. The two-argument constructor passes false.
        /// </summary>
        private readonly bool expandFromMetadata;
        public StarColumnExpander(ExpressionVisitor next, ResultList<System.Exception> errors) : this(next ,errors , false) {
        }
        public StarColumnExpander(ExpressionVisitor next , ResultList<System.Exception> errors, bool expandFromMetadata) : base(next, errors) {
            this.expandFromMetadata = expandFromMetadata;
        }
        /// <summary>
        /// JoinNode sides are visited separately. Any other node is walked first so nested queries
        /// expand before this level, and its column list is then rebuilt only when select.S() holds
        /// and the table's GetOrdering() is null.
        /// </summary>
        public override void Visit(QueryNode node, IDataSource dataSource , QueryScope scope ) {
            ErrorCollectingWalker walker ;
            SelectNode select ;
            ExpressionList<SelectQuery> sources ;
            ExpressionList<Expression2> columns ;
            int count ;
            ExpressionList<Expression2> expanded ;
            int index ;
            Expression2 column ;
            int sourceCount , sourceIndex ;
            SelectQuery table ;
            WildcardExpression wildcard ;
            if( ! ( node is JoinNode ) )
            {
                walker = new ErrorCollectingWalker( this, d , dataSource ,scope ) ;
                walker.Walk(node) ;
                select = (SelectNode)node ;
                if( node.Tv() != null && node.Tv().GetOrdering() != null )
                { }
                else  
                {
                    if(select.S() )
                    {
                        sources = null ;
                        // Without metadata expansion, sources stays null until the first
                        // unqualified wildcard needs it, so a qualified wildcard may reach
                        // ExpandWildcard with null sources.
                        if(this.expandFromMetadata){sources = NameNormalizer.U(node, nameMatcher) ; }
                        columns = node.Th();
                        count = columns.l();
                        expanded = new ExpressionList<Expression2>();
                        index = 0 ;
                        while( index < count )
                        {
                            column = columns.t(index);
                            // Non-wildcard columns keep their position. Each wildcard is replaced
                            // in place by zero or more entries, so column order is preserved
                            // around it.
                            if( ! ( column is WildcardExpression ) )
                            {
                                expanded.Add(column) ;
                            }
                            else if( null == column.TB() )
                            {
                                if( null == sources )
                                {
                                    sources = NameNormalizer.U(node, nameMatcher) ;
                                }
                                sourceCount = sources.l() ;
                                if( sourceCount == 0 )
                                {
                                    expanded.Add(column) ;
                                }
                                else  
                                {
                                    for( sourceIndex = 0 ; sourceIndex < sourceCount ; sourceIndex++ )
                                    {
                                        table = sources.t(sourceIndex) ;
                                        wildcard = new WildcardExpression(table) ;
                                        // A table whose name is not in scope is expanded into
                                        // columns. One that is in scope stays a wildcard: a bare
                                        // wildcard when it is the only source, otherwise one bound
                                        // to that table so the tables stay distinct.
                                        if( ! QueryExpressionUtils.NameInScope( table.GetName() , scope) )
                                        {
                                            ExpandWildcard(wildcard , expanded , dataSource , null ) ;
                                        }
                                        else  
                                        {
                                            if( sourceCount == 1 )
                                            {
                                                expanded.Add( new WildcardExpression()) ;
                                            }
                                            else  
                                            {
                                                expanded.Add(wildcard) ;
                                            }
                                        }
                                    }
                                }
                            }
                            else  
                            {
                                // A qualified wildcard whose N() name is in scope is kept;
                                // otherwise it is expanded with the sources list, which may still
                                // be null.
                                if( QueryExpressionUtils.NameInScope( column.N() , scope) )
                                {
                                    expanded.Add(column) ;
                                }
                                else  
                                {
                                    ExpandWildcard((WildcardExpression)column , expanded , dataSource , sources) ;
                                }
                            }
                            index++;
                        }
                        // The rebuilt list replaces the select's column list even when no wildcard
                        // was found.
                        select.ix(expanded);
                    }
                }
            }
            else  
            {
                Visit(((JoinNode)node).t() , dataSource ,scope ) ;
                Visit(((JoinNode)node).E() , dataSource ,scope ) ;
            }
        }
        /// <summary>
        /// Adds the columns a bound wildcard stands for to target. If it cannot expand, it adds the
        /// wildcard itself, or nothing when TB() is null.
        /// </summary>
        private void ExpandWildcard(WildcardExpression wildcard, ExpressionList<Expression2> target, IDataSource dataSource , ExpressionList<SelectQuery> sources ) {
            ExpressionList<Expression2> columns, duplicates ;
            int index ;
            Expression2 column ;
            SelectQuery table ;
            int sourceIndex ;
            SelectQuery candidate ;
            ColumnInfo2[] metadata ;
            if( wildcard.TB() == null )
            {
                return ;
            }
            // For a table with a nested query whose S() is false, the nested query's named columns
            // are used. Each becomes a ColumnReference bound to the wildcard's table by the column
            // name t().
            if( wildcard.TB().HasNestedSource() && ! wildcard.TB().GetNestedSource().S())
            {
                columns =  wildcard.TB().GetNestedSource().Th() ;
                duplicates = new ExpressionList<Expression2>() ;
                // A fresh filter per call means duplicates are detected only among this nested
                // query's columns. Any duplicate name makes the wildcard ambiguous, and the first
                // duplicate's t() goes into the error message.
                NameNormalizer.Y<Expression2>(columns ,  duplicates , (IValidator<Expression2>)new StarColumnExpander.DuplicateColumnFilter<Expression2>()) ;
                if( duplicates.l() > 0 )
                {
                    throw ExceptionConverter.WrapRecord( new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().WithCode(0).WithSource(ErrorCode.Query).WithMessageFormat("Column '{0}' is ambiguous." ,new object[]{ ((Expression2)duplicates.t(0) ).t() }).WithProperty("exception.code" , "Column Ambiguous Exception").Complete());
                }
                for( index = 0 ; index < columns.l() ; index++ )
                {
                    column = (Expression2)columns.t(index) ;
                    target.Add( new ColumnReference( wildcard.TB() , column.t() ));
                }
            }
            else  
            {
                // Metadata expansion needs an empty table, a data source and the
                // expandFromMetadata option. In every other case the wildcard is kept.
                if( wildcard.TB().IsEmpty() && dataSource != null && this.expandFromMetadata)
                {
                    table = wildcard.TB() ;
                    // The wildcard's table is swapped for the source with the same alias, so
                    // catalog, schema and name for the lookup come from that source. The loop runs
                    // zero times when sources is null.
                    for( sourceIndex = 0 ; sourceIndex < ( sources == null ? 0 : sources.l() ) ; sourceIndex++  )
                    {
                        candidate = sources.t(sourceIndex) ;
                        if( StringUtil2.uQ(  table.GetAlias() ,candidate.GetAlias() )  )
                        {
                            table = candidate ;
                            break ;
                        }
                    }
                    metadata =  dataSource.LoadColumns( table.GetCatalog() , table.GetSchema() , table.GetName()) ;
                    for( index = 0 ; index < metadata.Length ; index++  )
                    {
                        // Entries whose "IsPseudoColumn" text gives true from StringUtil2.uD
                        // (default false) are left out.
                        if( StringUtil2.uD( metadata[index].ResolveText("IsPseudoColumn") , false ) )
                        {
                            continue ;
                        }
                        // References are bound to the wildcard's own table rather than the matched
                        // source, so they keep the alias the query used.
                        target.Add(new ColumnReference(wildcard.TB() , metadata[index].J() ));
                    }
                }
                else  
                {
                    target.Add( wildcard ) ;
                }
            }
        }
        /// <summary>
        /// Shared by all instances and passed to NameNormalizer.U when source tables are resolved.
        /// </summary>
        private static IRecordMatcher nameMatcher = new NameComparisonOptions(false );
        /// <summary>
        /// Stateful validator: it returns 0 for a name already seen and -1 otherwise, remembering
        /// each new name. An instance is therefore valid for one scan only.
        /// </summary>
        internal sealed class DuplicateColumnFilter<MD> : IValidator<MD> where MD : Expression2 {
            private PropertyDictionary<string , string> seen = new PropertyDictionary<string , string>();
            /// <summary>
            /// Null columns and columns with a null t() return -1 and are not recorded. Example:
            /// names A, B, A give -1, -1, 0.
            /// </summary>
            public int Validate2222(MD column) {
                if( null == (object)column )
                {
                    return -1 ;
                }
                if( null == column.t() )
                {
                    return -1 ;
                }
                else  
                {
                    if( this.seen.ContainsKey(column.t()) )
                    {
                        return 0 ;
                    }
                    else  
                    {
                        this.seen.W(column.t() , column.t() );
                        return -1 ;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Rewrites references to a nested query's output columns so they point at the underlying
    /// expressions. Compare selects nodes to rewrite, and Merge produces the replacement.
    /// </summary>
    internal sealed class ColumnQualifier : INodeComparer {
        private readonly SelectQuery query;
        public ColumnQualifier(SelectQuery query) : base() {
            this.query = query;
        }
        /// <summary>
        /// A ColumnReference matches when its F() names a column of the nested query and it is
        /// unbound, or ColumnBinding.H fails for the query alias, or its table alias equals the
        /// query alias. An ArgumentHolder matches if any direct argument is such a reference; only
        /// one level is checked.
        /// </summary>
        public bool Compare(Expression node, Expression parent) {
            Expression[] arguments ;
            int index ;
            ColumnReference reference ;
            if( node is ColumnReference )
            {
                reference = (ColumnReference)node ;
                if( reference.TB() == null || ! ColumnBinding.H(query.GetAlias()) || StringUtil2.uQ( reference.TB().GetAlias() , query.GetAlias()) )
                {
                    foreach( Expression2 column in  query.GetNestedSource().Th().c())
                    {
                        if( StringUtil2.uQ( reference.F() ,  column.t() ) )
                        {
                            return true ;
                        }
                    }
                }
            }
            else  
            {
                if( node is ArgumentHolder)
                {
                    arguments =  ( (ArgumentHolder)node ).X() ;
                    for( index = 0 ; index < arguments.Length ; index++ )
                    {
                        if( this.ReferencesColumn(arguments[index]))
                        {
                            return true ;
                        }
                    }
                }
            }
            return false ;
        }
        /// <summary>
        /// ArgumentHolder arguments are rewritten recursively and written back into the array from
        /// X(), and the same node object is returned. Nodes of other kinds come back unchanged.
        /// </summary>
        public Expression Merge(Expression node, Expression parent)  {
            Expression[] arguments ;
            int index ;
            if( node is ColumnReference )
            {
                return this.QualifyColumn((ColumnReference)node , parent );
            }
            else  
            {
                if( node is ArgumentHolder)
                {
                    arguments =  ( (ArgumentHolder)node ).X() ;
                    for( index = 0 ; index < arguments.Length ; index++ )
                    {
                        arguments[index] = Merge(arguments[index] , parent) ;
                    }
                    return node ;
                }
            }
            return node ;
        }
        private bool ReferencesColumn(Expression node) {
            ColumnReference reference ;
            if( ! ( node is ColumnReference ) )
            {
                return false ;
            }
            reference = (ColumnReference)node ;
            if( reference.TB() != null && ColumnBinding.H(query.GetAlias()) && ! StringUtil2.uQ( reference.TB().GetAlias() , query.GetAlias()) )
            {
                return false ;
            }
            foreach( Expression2 column in  query.GetNestedSource().Th().c())
            {
                if( StringUtil2.uQ( reference.F() , column.t()))
                {
                    return true ;
                }
            }
            return false ;
        }
        /// <summary>
        /// Finds the first nested column whose t() equals the reference's F(). If none exists the
        /// reference is returned as is. Otherwise the column's expression is rebound with a
        /// CountRewriter and wrapped as a new aliased expression.
        /// </summary>
        private Expression QualifyColumn(ColumnReference reference, Expression parent) {
            Expression2 match , rewritten;
            SelectQuery table , source;
            string alias ;
            Expression result;
            match = null ;
            ColumnSetNode nested = query.GetNestedSource();
            foreach( Expression2 column in  nested.Th().c())
            {
                if( StringUtil2.uQ( reference.F() ,  column.t()) )
                {
                    match = column ;
                    break ;
                }
            }
            if( null == match )
            {
                result = reference ;
            }
            else  
            {
                rewritten = (Expression2)QueryExpressionUtils.RewriteExpression(match , null , new CountRewriter(query));
                // With Lr() entries or Tx() on the nested query, the match keeps its own table.
                // Otherwise a bound reference gets a table with the nested query's catalog, schema
                // and name under the reference's alias, and an unbound one gets no table.
                if( nested.Lr().l() > 0 || nested.Tx() )
                {
                    table = match.TB() ;
                }
                else  
                {
                    table = reference.TB() ;
                    if( table != null)
                    {
                        source = nested.Tv() ;
                        table = SelectQuery.StartQualified(source.GetCatalog() , source.GetSchema() , source.GetName()).WithAlias(  table.GetAlias() ).Build();
                    }
                }
                // Only a top-level reference (null parent) keeps its visible name t() as an alias,
                // so an outer column such as s.x still reads x after the rewrite. Inside a larger
                // expression no alias is added.
                alias = parent == null ? reference.t() : null ;
                result = new AliasBuilder().WithExpression(rewritten ).WithSource(table).WithAlias(alias).Build();
            }
            return result ;
        }
    }
    /// <summary>
    /// Binds column references taken from inside a nested query to the alias of the table wrapping
    /// it. ColumnQualifier and MergeSubquery use it for subquery expressions.
    /// </summary>
    internal sealed class CountRewriter : INodeComparer {
        private readonly SelectQuery query;
        /// <summary>
        /// Created on first need in Merge and reused for later AliasedColumn matches.
        /// </summary>
        private ColumnQualifier qualifier;
        public CountRewriter(SelectQuery query) : base() {
            this.query = query;
        }
        public bool Compare(Expression node, Expression parent) {
            // The conditional binds loosest, so the result is false for a wildcard directly under
            // an AliasedColumn whose F() matches "COUNT" by StringUtil2.uQ. Every other node
            // matches only if it is a ColumnReference, so the star of COUNT(*) is not rewritten.
            return ! ( node is WildcardExpression ) ||  ! ( parent is AliasedColumn) ||  ! StringUtil2.uQ( "COUNT" , ((Expression2)(AliasedColumn)parent).F()) ? node is ColumnReference : false;
        }
        public Expression Merge(Expression node, Expression parent) {
            ColumnReference reference ;
            string alias ;
            Expression2 match ;
            // With Lr() entries or Tx() on the nested query, references are left unchanged.
            if( query.GetNestedSource().Lr().l() > 0 || query.GetNestedSource().Tx() )
            {
                return node ;
            }
            reference = (ColumnReference)node ;
            alias = query.GetAlias() ;
            // A reference nested inside another expression is simply bound to a table named by the
            // alias. Only top-level references are matched against the nested columns.
            if( null != parent )
            {
                return new AliasBuilder().WithExpression(reference ).WithSource(SelectQuery.StartBuilder(alias).Build()).Build();
            }
            // A matching AliasedColumn is expanded through the ColumnQualifier. Any other match is
            // bound to the alias, and a name with no match is bound to the alias as it stands.
            foreach( Expression2 column in  query.GetNestedSource().Th().c())
            {
                if( StringUtil2.uQ( reference.t() ,  column.t()) )
                {
                    match = column ;
                    if( match is AliasedColumn)
                    {
                        if( qualifier == null )
                        {
                            qualifier = new ColumnQualifier(query) ;
                        }
                        return (Expression)QueryExpressionUtils.RewriteExpression(reference, parent, qualifier);
                    }
                    else  
                    {
                        return new AliasBuilder().WithExpression(match ).WithSource(SelectQuery.StartBuilder(alias).Build()).Build();
                    }
                }
            }
            return new AliasBuilder().WithExpression(reference ).WithSource(SelectQuery.StartBuilder(alias).Build()).Build();
        }
    }
    /// <summary>
    /// Walks a query tree and runs the owning visitor on each nested query node under a child
    /// scope. Exceptions thrown during the walk are collected rather than propagated.
    /// </summary>
    internal sealed class ErrorCollectingWalker : SqlTreeRewriter {
        private readonly IOperationRunner runner;
        private readonly ResultList<System.Exception> errors;
        private readonly IDataSource dataSource;
        private QueryScope scope;
        /// <summary>
        /// The first node visited is the root the caller is already handling, so the runner is
        /// skipped for it to avoid running the visitor on it twice.
        /// </summary>
        private bool isRoot = true;
        public ErrorCollectingWalker(IOperationRunner runner, ResultList<System.Exception> errors, IDataSource dataSource , QueryScope scope ) : base() {
            this.runner = runner;
            this.errors = errors;
            this.dataSource = dataSource ;
            this.scope = scope;
        }
        /// <summary>
        /// An exception stops the rest of the walk. It is appended to the shared error list and
        /// Walk returns normally.
        /// </summary>
        public void Walk(QueryNode node) {
            try
            {
                this.VisitNode(node);
            }
            catch( System.Exception error)
            {
                errors.Add(error) ;
            }
        }
        /// <summary>
        /// The query inside a procedure call is visited too, so nested queries in column
        /// expressions are also processed. Other expressions use the base rewriting.
        /// </summary>
        protected override Expression2 RewriteExpression(Expression2 expression) {
            if( expression is ProcedureCallNode )
            {
                ColumnSetNode query = ((ProcedureCall)((ProcedureCallNode)expression).Ld() ).N() ;
                if(this.VisitNode(query))
                {
                    return (Expression2) new ProcedureCallNode( expression.t() , expression.A() ,new ProcedureCall(query ) );
                }
                else  
                {
                    return  expression ;
                }
            }
            else  
            {
                return base.RewriteExpression(expression) ;
            }
        }
        /// <summary>
        /// Non-root nodes get a child scope and the runner before base.VisitNode recurses, so
        /// deeper nodes see the scope chain down to them. The outer scope is restored afterwards,
        /// and the method returns false.
        /// </summary>
        protected override bool VisitNode(QueryNode node) {
            QueryScope outer = this.scope ;
            if(isRoot)
            {
                isRoot = false ;
            }
            else  
            {
                this.scope = QueryScope.CreateChild(this.scope , node) ;
                this.runner.Run(node, this.dataSource, this.scope ) ;
            }
            base.VisitNode(node);
            this.scope = outer ;
            return false ;
        }
    }
    /// <summary>
    /// Qualifies table references with catalog and schema found through the data source, skipping
    /// names the statement itself defines.
    /// </summary>
    internal class TableReferenceResolver : ExpressionVisitor {
        /// <summary>
        /// Filled once from the first node this instance visits and reused for every later node,
        /// including the wrapper selects built in ResolveTable.
        /// </summary>
        private System.Collections.Generic.HashSet<string> tableNames = null;
        public TableReferenceResolver(ExpressionVisitor next, ResultList<System.Exception> errors) : base(next, errors) {
        }
        /// <summary>
        /// Handles ColumnSetNode trees (joins recursively, selects in place) and QualifiedTarget,
        /// UpdateStatement and SimpleSelect statements by resolving their table and then visiting
        /// their inner query. Other node kinds are ignored.
        /// </summary>
        public override void Visit(QueryNode node, IDataSource dataSource , QueryScope scope ) {
            SelectNode select ;
            ErrorCollectingWalker walker ;
            SelectQuery source ;
            TableSource join ;
            SelectQuery resolved ;
            ColumnSetNode inner ;
            if( this.tableNames == null)
            {
                this.tableNames = CollectNames( node.V());
            }
            if( node is ColumnSetNode)
            {
                if( node is JoinNode )
                {
                    Visit( ((JoinNode)node).t() , dataSource, scope);
                    Visit(((JoinNode)node).E() , dataSource ,scope ) ;
                }
                else  
                {
                    select = (SelectNode)node ;
                    walker = new ErrorCollectingWalker( this, d , dataSource ,scope ) ;
                    walker.Walk(node) ;
                    // Nested queries are still walked, but without a data source, with no table,
                    // or with a table where HasSource() holds, this select's tables are not
                    // resolved.
                    if( dataSource == null )
                    {
                        return;
                    }
                    source = select.Tv();
                    if( source == null )
                    {
                        return;
                    }
                    if( source.HasSource())
                    {
                        return;
                    }
                    // The main table and each joined table are resolved in turn. A join is rebuilt
                    // only if its table changed, and the walk continues through the resolved
                    // table's own chain.
                    source = ResolveTable(source , dataSource);
                    join = source.GetWhere();
                    while( join != null)
                    {
                        resolved = ResolveTable(join.V(), dataSource);
                        if( ! Object.ReferenceEquals( resolved , join.V() ) )
                        {
                            source = QueryExpressionUtils.ReplaceFilter(source, join, new TableSource(join.p(), resolved, join.N(), join.D(), join.A() ) );
                        }
                        join = resolved.GetWhere();
                    }
                    select.iM(source);
                }
            }
            else  
            {
                if( node is QualifiedTarget || node is UpdateStatement || node is SimpleSelect)
                {
                    if( dataSource != null )
                    {
                        node.iM( ResolveTable(node.Tv() , dataSource));
                    }
                    if( node is QualifiedTarget)
                    {
                        inner = ((QualifiedTarget)node).t();
                    }
                    else  
                    {
                        if( node is UpdateStatement)
                        {
                            inner = ((UpdateStatement) node).GetSourceSelect() ;
                        }
                        else  
                        {
                            inner = ((SimpleSelect) node).c() ;
                        }
                    }
                    if( null != inner)
                    {
                        Visit(inner , dataSource , scope );
                    }
                }
            }
        }
        private SelectQuery ResolveTable(SelectQuery table, IDataSource dataSource ) {
            // For a table with a parent, the parent is resolved by visiting a synthetic select
            // with an empty column list under a fresh scope. The table is rebuilt only if the
            // parent object changed, dropping catalog, schema, nested source and source.
            if( table.HasParent() )
            {
                SelectNode wrapper = new SelectNode((ConnectionOptions)null) ;
                wrapper.iM( table.GetParent()) ;
                wrapper.ix( new ExpressionList<Expression2>()) ;
                Visit(wrapper , dataSource , QueryScope.Create((QueryNode)wrapper));
                if( ! Object.ReferenceEquals( table.GetParent(), wrapper.Tv() ) )
                {
                    table = SelectQuery.StartQualified((string)null, (string)null, table.GetName()).WithAlias(table.GetAlias()).WithWhere(table.GetWhere()).WithParent(wrapper.Tv()).WithNestedSource(null).WithSource(null).Build();
                }
                return table;
            }
            // Only plain tables are looked up, and only when they are not statement-local names
            // and lack a catalog or a schema. Example: a table with catalog set but schema null is
            // still looked up.
            if( ! table.HasNestedSource() )
            {
                bool isLocal = this.IsLocalName(table);
                if( ! ( isLocal || table.GetCatalog() != null && table.GetSchema() != null ) )
                {
                    TableInfo info = FindTable(table , dataSource);
                    if( null != info )
                    {
                        // Catalog and schema come from info.W() and info.b(); name, alias and the
                        // rest are taken over from the original through the builder.
                        table = new SelectQuery.QueryBuilder(table).WithCatalog(info.W()).WithSchema(info.b()).Build();
                    }
                }
            }
            return table;
        }
        /// <summary>
        /// Tries LoadParameters first and consults LoadForeignKeys only when that gives no single
        /// match. An ambiguous first result throws before the fallback is reached.
        /// </summary>
        private static TableInfo FindTable(SelectQuery table, IDataSource dataSource) {
            TableInfo[]  candidates = dataSource.LoadParameters(table.GetCatalog() , table.GetSchema() , table.GetName());
            TableInfo match = SingleMatch( table , candidates);
            if( match == null )
            {
                TableInfo[]  fallback = dataSource.LoadForeignKeys(table.GetCatalog() , table.GetSchema() , table.GetName());
                match = SingleMatch(table , fallback) ;
            }
            return match ;
        }
        /// <summary>
        /// Two or more candidates throw a "Table is ambiguous" error, exactly one is returned, and
        /// null or empty gives null.
        /// </summary>
        private static TableInfo SingleMatch(SelectQuery table, TableInfo[] candidates) {
            if( candidates != null && candidates.Length > 1)
            {
                throw ExceptionConverter.WrapRecord( new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().WithCode(0).WithSource(ErrorCode.Query).WithMessageFormat("Table '{0}' is ambiguous." ,new object[]{ table.Render() }).WithProperty("exception.code" , "Table Ambiguous Exception").Complete());
            }
            else  
            {
                if( candidates != null && candidates.Length == 1 )
                {
                    return candidates[0] ;
                }
                else  
                {
                    return (TableInfo)null ;
                }
            }
        }
        /// <summary>
        /// Names are stored in lower case so that IsLocalName can match them regardless of letter
        /// case.
        /// </summary>
        private System.Collections.Generic.HashSet<string> CollectNames(ExpressionList<NamedSource> sources) {
            System.Collections.Generic.HashSet<string> names = new System.Collections.Generic.HashSet<string>();
            int index ;
            NamedSource source ;
            if( sources != null )
            {
                for( index = 0 ; index < sources.l() ; index ++ )
                {
                    source = (NamedSource)sources.t(index) ;
                    names.Add( source.GetName().ToLower());
                }
            }
            return names ;
        }
        /// <summary>
        /// Example: if the collected names contain "orders", an unqualified table named Orders for
        /// which NameNormalizer.l holds counts as local and is not looked up.
        /// </summary>
        private bool IsLocalName(SelectQuery table) {
            return NameNormalizer.l(table) && null == table.GetCatalog() && null == table.GetSchema() &&  this.tableNames.Contains( table.GetName().ToLower()) ;
        }
    }
    /// <summary>
    /// Runs a GuardedRewriter over the whole statement, recording its exceptions in bvx instead of
    /// throwing.
    /// </summary>
    internal sealed class NormalizeRule : ResultRewriter {
        private IConnectionHost host;
        public NormalizeRule(IDataSource dataSource, IConnectionHost host, ResultList<System.Exception> errors) : base(ProviderKind.Normalize, dataSource, errors) {
            this.host = host;
        }
        public override void Apply(QueryNode node, QueryScope scope ) {
            try
            {
                new GuardedRewriter(this.host).VisitStatement(new ICommandText(node));
            }
            catch(System.Exception error)
            {
                bvx.Add(error);
            }
        }
        /// <summary>
        /// Node selection is left to ResultRewriter.S.
        /// </summary>
        protected internal override bool Matches(QueryNode node) {
            return ResultRewriter.S(node) ;
        }
    }
    /// <summary>
    /// Runs Qnt over the statement, recording exceptions in bvx. It applies only to ColumnSetNode
    /// and UpdateStatement nodes.
    /// </summary>
    internal sealed class ProjectionRule : ResultRewriter {
        public ProjectionRule(IDataSource dataSource, ResultList<System.Exception> errors) : base(ProviderKind.Projection, dataSource, errors) {
        }
        public override void Apply(QueryNode node, QueryScope scope ) {
            try
            {
                new Qnt().VisitStatement(new ICommandText(node));
            }
            catch(System.Exception error)
            {
                bvx.Add(error);
            }
        }
        protected internal override bool Matches(QueryNode node) {
            return ( node is ColumnSetNode || node is UpdateStatement ) ;
        }
    }
}
