/*
 * Walks a parsed SQL statement tree and gives subclasses overridable hooks for rebuilding its
 * parts. VisitNode dispatches on the node kind to RewriteQueryNode, RewriteJoinNode or
 * RewriteSourceNode, and these call the Rewrite* hooks on each clause. A hook returns the same
 * object when nothing changed and a new one when something did, and every level compares
 * references to decide whether to rebuild its parent or store the new value. Statement nodes are
 * updated in place through setters, while expressions and table references are rebuilt through
 * constructors or builders. CurrentContext is set before each clause is processed, and VisitNode
 * saves and restores it together with CurrentNode, so a nested subquery visit leaves the caller's
 * values as they were.
 */
using System;

namespace DataProviders
{
    internal abstract class QueryRewriter
    {
        /// <summary>
        /// The statement node being visited, available to hooks while they run; VisitNode sets it
        /// and puts the previous one back afterwards.
        /// </summary>
        protected CommandParameters CurrentNode;
        /// <summary>
        /// The part of the statement being rewritten; it starts at the enum's zero value, is
        /// overwritten before each clause, and is restored by VisitNode.
        /// </summary>
        protected NodeContext CurrentContext = 0;
        /// <summary>
        /// Holds the caller's CurrentNode and CurrentContext while VisitNode descends into a nested
        /// node.
        /// </summary>
        protected StateStack<SavedState> SavedStates = new StateStack<SavedState>();

        protected QueryRewriter()
        {
        }

        /// <summary>
        /// Entry point: visits the node that command.i() returns and reports whether anything in
        /// the tree changed.
        /// </summary>
        public virtual bool VisitHolder(ExecuteCommand command)
        {
            bool result = VisitNode(command.i());
            return result;
        }

        /// <summary>
        /// The default leaves the column untouched, and returning the same instance tells
        /// RewriteList that nothing changed here.
        /// </summary>
        protected virtual FieldInfo2 RewriteColumnRef(FieldInfo2 column)
        {
            FieldInfo2 result = column;
            return result;
        }

        /// <summary>
        /// Subqueries under the source are changed in place by VisitNode, so the source object
        /// itself is always returned.
        /// </summary>
        protected virtual ColumnQualifier RewriteSource(ColumnQualifier source)
        {
            QueryNode query = source.Mz();
            VisitNode(query);
            ColumnQualifier result = source;
            return result;
        }

        /// <summary>
        /// Rebuilds a relation node only when one of its inner expressions comes back as a
        /// different object; otherwise the original node is returned, so callers see no change.
        /// </summary>
        protected virtual ExprNode RewriteRelation(ExprNode node)
        {
            if (node is FuncCall)
            {
                FuncCall call = (FuncCall)node;
                ExprList<SqlExpr> arguments = call.X();
                ExprList<SqlExpr> newArguments = new ExprList<SqlExpr>();
                bool flag = false;
                // Every argument is rewritten even after one has changed, so the new list is
                // complete if a rebuild is needed.
                foreach (SqlExpr argument in arguments)
                {
                    SqlExpr rewritten = RewriteExpression(argument);
                    if (rewritten != argument)
                    {
                        flag = true;
                    }
                    newArguments.Add(rewritten);
                }
                if (flag)
                {
                    // GroupedProjection is tested inside the FuncCall branch so that a rebuilt
                    // node keeps its own type and its v() value instead of becoming a plain
                    // FuncCall.
                    if (node is GroupedProjection)
                    {
                        GroupedProjection projection = (GroupedProjection)node;
                        return new GroupedProjection(projection.r(), ((ExprNode)projection).j(), newArguments, projection.h(), projection.j(), projection.v());
                    }
                    return new FuncCall(call.r(), ((ExprNode)call).j(), newArguments, call.h(), call.j());
                }
            }
            else if (node.Mb() != null)
            {
                // A non-null Mb() is rewritten and, if it is replaced, wrapped in a new ColumnRef
                // that keeps node.r(); this test comes before the ParameterExpr test, so a
                // ParameterExpr with a non-null Mb() takes this branch.
                SqlExpr expression = node.Mb();
                SqlExpr rewritten = RewriteExpression(expression);
                if (expression != rewritten)
                {
                    return new ColumnRef(node.r(), rewritten);
                }
            }
            else if (node is ParameterExpr)
            {
                ParameterExpr parameter = (ParameterExpr)node;
                SqlExpr expression = parameter.Mg();
                // The rewritten inner expression is cast to BinaryExpression, so it must have that
                // type here or the cast throws InvalidCastException; the h() test picks the
                // constructor that also keeps parameter.j().
                SqlExpr rewritten = RewriteExpression(expression);
                if (expression != rewritten)
                {
                    if (parameter.h())
                    {
                        return new ParameterExpr(parameter.j(), (BinaryExpression)rewritten);
                    }
                    return new ParameterExpr((BinaryExpression)rewritten);
                }
            }
            return node;
        }

        /// <summary>
        /// Rewrites the ON list and, when there is one, the USING list of a join clause; a null
        /// USING list stays null in the rebuilt clause. For example, if only one USING item
        /// changes, a new JoinClause is built with the ON items carried over.
        /// </summary>
        protected virtual JoinClause RewriteOrderingList(JoinClause clause)
        {
            ExprList<SqlExpr> onItems = clause.GetOnItems();
            ExprList<SqlExpr> newOnItems = new ExprList<SqlExpr>();
            bool flag = false;
            foreach (SqlExpr item in onItems)
            {
                SqlExpr rewritten = RewriteExpression(item);
                if (rewritten != item)
                {
                    flag = true;
                }
                newOnItems.Add(rewritten);
            }
            ExprList<SqlExpr> newUsingItems = null;
            if (clause.GetUsingItems() != null)
            {
                ExprList<SqlExpr> usingItems = clause.GetUsingItems();
                newUsingItems = new ExprList<SqlExpr>();
                foreach (SqlExpr item in usingItems)
                {
                    SqlExpr rewritten = RewriteExpression(item);
                    if (rewritten != item)
                    {
                        flag = true;
                    }
                    newUsingItems.Add(rewritten);
                }
            }
            JoinClause result;
            if (flag)
            {
                result = new JoinClause(clause.GetName(), clause.GetAlias(), newOnItems, newUsingItems);
            }
            else
            {
                result = clause;
            }
            return result;
        }

        /// <remarks>
        /// This method will not handle the normalizing process of column reference and 
        /// will not replace the table reference when FROM source is SELECT-SUB-QUERY.
        /// </remarks>
        protected virtual TableReference RewriteQuerySpec(TableReference reference)
        {
            TableReference result;
            // A null reference is passed straight through, so callers can hand in an optional
            // reference without checking it.
            if (reference == null)
            {
                result = reference;
            }
            else
            {
                if (reference.HasSource())
                {
                    // The subquery source is rewritten in place; the result is not used to rebuild
                    // the reference.
                    VisitNode(reference.GetSource());
                }
                // Normalizing the FROM item
                if (reference.HasParent())
                {
                    TableReference parent = reference.GetParent();
                    // Recursion walks the parent chain, so a change anywhere up the chain rebuilds
                    // every reference below it.
                    TableReference newParent = RewriteQuerySpec(parent);
                    if (parent != newParent)
                    {
                        // The builder chain passes each getter's value back in, with newParent in
                        // place of GetParent(); later steps read from this new reference, so
                        // several changes add up in the final result.
                        reference = TableReference.ForQualified(reference.GetRawText(), reference.GetAliasName(), reference.GetTableName()).i(reference.GetSchemaName()).N(reference.GetArguments()).B(newParent).K(reference.GetSource())
                            .Y(reference.GetJoinSpec()).U(reference.GetWindow()).G(reference.GetOrdering()).i();
                    }
                }
                // Normalizing the ON item
                if (reference.HasArguments())
                {
                    JoinNode arguments = reference.GetArguments();
                    // The arguments go through RewriteUpdateItem, which may come back into
                    // RewriteQuerySpec for the reference nested inside them.
                    JoinNode newArguments = RewriteUpdateItem(arguments);
                    if (arguments != newArguments)
                    {
                        reference = TableReference.ForQualified(reference.GetRawText(), reference.GetAliasName(), reference.GetTableName()).i(reference.GetSchemaName()).N(newArguments).B(reference.GetParent()).K(reference.GetSource())
                            .Y(reference.GetJoinSpec()).U(reference.GetWindow()).G(reference.GetOrdering()).i();
                    }
                }
                // Normalizing joint item
                if (reference.GetJoinSpec() != null)
                {
                    JoinClause joinSpec = reference.GetJoinSpec();
                    JoinClause newJoinSpec = RewriteOrderingList(joinSpec);
                    if (joinSpec != newJoinSpec)
                    {
                        reference = TableReference.ForQualified(reference.GetRawText(), reference.GetAliasName(), reference.GetTableName()).i(reference.GetSchemaName()).N(reference.GetArguments()).B(reference.GetParent()).K(reference.GetSource())
                            .Y(newJoinSpec).U(reference.GetWindow()).G(reference.GetOrdering()).i();
                    }
                }
                result = reference;
            }
            return result;
        }

        /// <summary>
        /// Rewrites the JoinNode's j() condition and h() reference, and builds a new JoinNode only
        /// when either one comes back as a different object.
        /// </summary>
        protected virtual JoinNode RewriteUpdateItem(JoinNode node)
        {
            ValueExpr condition = node.j();
            ValueExpr newCondition = RewriteCondition(condition);
            TableReference reference = node.h();
            TableReference newReference = RewriteQuerySpec(reference);
            JoinNode result;
            if (condition != newCondition || reference != newReference)
            {
                result = new JoinNode(node.e(), newReference, newCondition, node.U(), node.i());
            }
            else
            {
                result = node;
            }
            return result;
        }

        /// <summary>
        /// Dispatches on the runtime type. ExprNode and ValueExpr are tested first and sent to
        /// their own hooks, composite expressions recurse into their parts and are rebuilt only
        /// when a part changes, and anything else, including null, is returned as it is.
        /// </summary>
        protected virtual SqlExpr RewriteExpression(SqlExpr expression)
        {
            if (expression is ExprNode)
            {
                return RewriteRelation((ExprNode)expression);
            }
            if (expression is ValueExpr)
            {
                return RewriteCondition((ValueExpr)expression);
            }
            if (expression is BinaryExpression)
            {
                BinaryExpression binary = (BinaryExpression)expression;
                SqlExpr left = RewriteExpression(binary.h());
                SqlExpr right = RewriteExpression(binary.j());
                if (left != binary.h() || right != binary.j())
                {
                    return new BinaryExpression(binary.e(), left, right);
                }
            }
            else if (expression is ArrayNode)
            {
                ArrayNode array = (ArrayNode)expression;
                // Items are written by position into a fresh array that replaces the ArrayNode
                // only when at least one item changed, so the original node's items are never
                // overwritten.
                SqlExpr[] items = new SqlExpr[array.X().Length];
                int index = 0;
                bool flag = false;
                foreach (SqlExpr item in array.X())
                {
                    SqlExpr rewritten = RewriteExpression(item);
                    if (rewritten != item)
                    {
                        flag = true;
                    }
                    items[index++] = rewritten;
                }
                if (flag)
                {
                    return new ArrayNode(items);
                }
            }
            else if (expression is UnaryExpression)
            {
                UnaryExpression unary = (UnaryExpression)expression;
                SqlExpr operand = unary.B();
                SqlExpr rewritten = RewriteExpression(operand);
                if (operand != rewritten)
                {
                    return new UnaryExpression(unary.r(), rewritten, unary.v(), unary.P());
                }
            }
            else if (expression is ScopeLink)
            {
                ScopeLink link = (ScopeLink)expression;
                // The scope is visited for its in-place changes, and the link object itself is
                // returned.
                VisitNode(link.GetScope());
            }
            return expression;
        }

        protected virtual OrderItem RewriteOrderItem(OrderItem item)
        {
            // A null order item is returned as null; otherwise its C() expression is rewritten,
            // and a new OrderItem keeps s(), F() and v().
            if (item == null)
            {
                return item;
            }
            SqlExpr expression = item.C();
            SqlExpr rewritten = RewriteExpression(expression);
            OrderItem result;
            if (expression != rewritten)
            {
                result = new OrderItem(rewritten, item.s(), item.F(), item.v());
            }
            else
            {
                result = item;
            }
            return result;
        }

        /// <summary>
        /// Returning null from this method removes the condition: callers store the null back, and
        /// a CaseExpr whose side becomes null collapses to its other side.
        /// </summary>
        protected virtual ValueExpr RewriteCondition(ValueExpr condition)
        {
            if (condition is CaseExpr)
            {
                CaseExpr caseExpr = (CaseExpr)condition;
                SqlExpr left = RewriteExpression(caseExpr.j());
                SqlExpr right = RewriteExpression(caseExpr.Q());
                // For example, if j() rewrites to null, the CaseExpr reduces to its Q() side when
                // that side is a ValueExpr and to null otherwise; if both sides are null, null is
                // returned.
                if (left == null)
                {
                    if (right is ValueExpr)
                    {
                        return (ValueExpr)right;
                    }
                    return null;
                }
                else if (right == null)
                {
                    if (left is ValueExpr)
                    {
                        return (ValueExpr)left;
                    }
                    return null;
                }
                else if (left != caseExpr.j() || right != caseExpr.Q())
                {
                    return new CaseExpr(left, caseExpr.m(), right);
                }
            }
            else
            {
                if (condition is ParenExpr)
                {
                    ParenExpr paren = (ParenExpr)condition;
                    SqlExpr inner = RewriteExpression(paren.r());
                    // A parenthesised expression whose content is removed is removed as well.
                    if (inner == null)
                    {
                        return null;
                    }
                    else if (inner != paren.r())
                    {
                        return new ParenExpr(inner);
                    }
                }
                else
                {
                    if (condition is CaseNode)
                    {
                        CaseNode caseNode = (CaseNode)condition;
                        SqlExpr operand = RewriteExpression(caseNode.VJ());
                        // This operand can't be removed, so a null rewrite throws instead of
                        // returning null.
                        if (operand == null)
                        {
                            throw new Exception(ErrorFactory2.v("Deleting the left or right expression of SqlCondition is not supported.", new object[0]));
                        }
                        // The nested query is changed in place; a new CaseNode is built if it
                        // changed or if the operand was replaced, and it reuses the same i()
                        // instance.
                        bool flag = VisitNode(caseNode.i());
                        if (flag || operand != caseNode.VJ())
                        {
                            return new CaseNode(operand, caseNode.i(), caseNode.Y(), caseNode.Vp());
                        }
                    }
                    else
                    {
                        if (condition is UnionNode)
                        {
                            UnionNode union = (UnionNode)condition;
                            bool flag2 = VisitNode(union.O());
                            // The inner query was changed in place; the new UnionNode wraps the
                            // same O() object so that the new reference shows callers that
                            // something changed.
                            if (flag2)
                            {
                                return new UnionNode(union.O());
                            }
                        }
                        else
                        {
                            if (condition is BinaryExpr)
                            {
                                BinaryExpr binary = (BinaryExpr)condition;
                                // Conditions of kind Native are returned without their operands
                                // being visited, and Ignored ones are dropped by returning null.
                                if (binary.Vp() == ColumnKind.Native)
                                {
                                    return binary;
                                }
                                if (binary.Vp() == ColumnKind.Ignored)
                                {
                                    return null;
                                }
                                SqlExpr left = RewriteExpression(binary.VJ());
                                // A null Vn() marks the single-operand form, where only VJ() is
                                // rewritten and Vk() is passed through unchanged; otherwise all
                                // three parts are rewritten.
                                if (binary.Vn() == null)
                                {
                                    if (left == null)
                                    {
                                        throw new Exception(ErrorFactory2.v("Deleting the left or right expression of SqlCondition is not supported.", new object[0]));
                                    }
                                    if (left != binary.VJ())
                                    {
                                        return new BinaryExpr(left, binary.Vp(), binary.Vc(), null, binary.Vk());
                                    }
                                }
                                else
                                {
                                    SqlExpr low = RewriteExpression(binary.Vn());
                                    SqlExpr high = RewriteExpression(binary.Vk());
                                    // Only the left and low parts are required; a high part that
                                    // rewrites to null is accepted and stored as null.
                                    if (left == null || low == null)
                                    {
                                        throw new Exception(ErrorFactory2.v("Deleting the left or right expression of SqlCondition is not supported.", new object[0]));
                                    }
                                    if (left != binary.VJ() || low != binary.Vn() || high != binary.Vk())
                                    {
                                        return new BinaryExpr(left, binary.Vp(), binary.Vc(), low, high);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return condition;
        }

        /// <summary>
        /// Rewrites each item through RewriteNode and leaves out items that come back null. The
        /// input list is returned when no item changed, so callers detect changes by reference; for
        /// example, with [a, b, c] where b rewrites to null, the result is a new list [a, c].
        /// </summary>
        protected virtual ExprList<R> RewriteList<R>(ExprList<R> items) where R : class
        {
            ExprList<R> result = new ExprList<R>();
            bool flag = false;
            foreach (R item in items)
            {
                R rewritten = RewriteNode(item);
                if (item != rewritten)
                {
                    flag = true;
                }
                if (rewritten != null)
                {
                    result.Add(rewritten);
                }
            }
            return flag ? result : items;
        }

        private bool RewriteQueryNode(QueryNode query)
        {
            // Every clause is processed even after an earlier one has changed, so the returned
            // flag combines all the steps.
            bool flag = false;
            if (query is QueryScope)
            {
                QueryScope scope = (QueryScope)query;
                if (RewriteSources(query))
                {
                    flag = true;
                }
                if (RewriteGroupClause(query))
                {
                    flag = true;
                }
                if (RewriteConditionClause(query))
                {
                    flag = true;
                }
                CurrentContext = NodeContext.GroupBy;
                ExprList<SqlExpr> filters = RewriteList(scope.GetFilters());
                if (filters != scope.GetFilters())
                {
                    scope.SetFilters(filters, scope.IsGrouped());
                    flag = true;
                }
                CurrentContext = NodeContext.Having;
                ValueExpr where = RewriteCondition(scope.GetWhere());
                if (where != scope.GetWhere())
                {
                    scope.SetWhere(where);
                    flag = true;
                }
            }
            else if (query is CompoundQuery)
            {
                CompoundQuery compound = (CompoundQuery)query;
                QueryNode inner = compound.GetInner();
                QueryNode outer = compound.GetOuter();
                // Both sides are visited before the flags are combined; writing VisitNode(inner)
                // || VisitNode(outer) would skip the outer side whenever the inner side changed.
                bool innerChanged = VisitNode(inner);
                bool outerChanged = VisitNode(outer);
                flag = innerChanged || outerChanged;
            }
            if (query.r() != null)
            {
                CurrentContext = NodeContext.With;
                ExprList<ColumnQualifier> qualifiers = RewriteList(query.r());
                if (qualifiers != query.r())
                {
                    // query.X takes the qualifier list here and the limit expression further down;
                    // the overloads are told apart by argument type.
                    query.X(qualifiers);
                    flag = true;
                }
            }
            CurrentContext = NodeContext.OrderBy;
            // GetJoins yields OrderItem entries, so RewriteNode sends each one to
            // RewriteOrderItem.
            ExprList<OrderItem> orderItems = RewriteList(query.GetJoins());
            if (orderItems != query.GetJoins())
            {
                query.SetJoins(orderItems);
                flag = true;
            }
            // Limit and offset are optional, and each is rewritten only when present.
            if (query.F() != null)
            {
                CurrentContext = NodeContext.Limit;
                SqlExpr limit = RewriteExpression(query.F());
                if (limit != query.F())
                {
                    query.X(limit);
                    flag = true;
                }
            }
            if (query.G() != null)
            {
                CurrentContext = NodeContext.Offset;
                SqlExpr offset = RewriteExpression(query.G());
                if (offset != query.G())
                {
                    query.O(offset);
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// Handles statements that are neither query nodes nor the kinds sent to RewriteJoinNode,
        /// taking sources, insert values, table items, condition and nested subquery in that order.
        /// </summary>
        protected virtual bool RewriteSourceNode(CommandParameters node)
        {
            bool flag = false;
            if (RewriteSources(node))
            {
                flag = true;
            }
            if (node is InsertNode)
            {
                ExprList<ExprNode> sources = node.GetSources();
                // Insert values are rewritten whether or not the statement has a source list.
                if (RewriteInsertValues((InsertNode)node))
                {
                    flag = true;
                }
            }
            if (RewriteGroupClause(node))
            {
                flag = true;
            }
            if (RewriteConditionClause(node))
            {
                flag = true;
            }
            if (RewriteSubQueries(node))
            {
                flag = true;
            }
            return flag;
        }

        protected virtual bool RewriteJoinNode(CommandParameters node)
        {
            // Handles RowSet and CommandWrapper nodes; a node sent here that is neither matches no
            // branch and reports no change.
            bool flag = false;
            if (node is RowSet)
            {
                if (RewriteGroupClause(node))
                {
                    flag = true;
                }
                RowSet rows = (RowSet)node;
                ExprList<FieldInfo2> columns = rows.N();
                ExprList<FieldInfo2> newColumns = RewriteList(columns);
                if (newColumns != columns)
                {
                    rows.h(newColumns);
                    flag = true;
                }
            }
            else if (node is CommandWrapper)
            {
                if (RewriteGroupClause(node))
                {
                    flag = true;
                }
                CommandWrapper wrapper = (CommandWrapper)node;
                AlterColumnAction action = wrapper.B();
                // A RenameTableAction has its table reference rewritten; any other action has its
                // r() column list rewritten instead.
                if (action is RenameTableAction)
                {
                    RenameTableAction rename = (RenameTableAction)action;
                    TableReference reference = rename.T();
                    TableReference newReference = RewriteQuerySpec(reference);
                    if (newReference != reference)
                    {
                        rename.m(newReference);
                        flag = true;
                    }
                }
                else
                {
                    ExprList<FieldInfo2> columns = action.r();
                    ExprList<FieldInfo2> newColumns = RewriteList(columns);
                    if (newColumns != columns)
                    {
                        action.X(newColumns);
                        flag = true;
                    }
                }
            }
            return flag;
        }

        private bool RewriteSources(CommandParameters node)
        {
            CurrentContext = NodeContext.Columns;
            bool flag = false;
            ExprList<ExprNode> sources = node.GetSources();
            ExprList<ExprNode> newSources = RewriteList(sources);
            if (newSources != sources)
            {
                node.SetSources(newSources);
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Rewrites every VALUES cell in place in its row array and keeps the literal list from W()
        /// in step. For example, if a Literal at position 3 of that list is rewritten to another
        /// Literal, position 3 is replaced; if it becomes a non-literal expression, position 3 is
        /// removed.
        /// </summary>
        private bool RewriteInsertValues(InsertNode insert)
        {
            bool flag = false;
            CurrentContext = NodeContext.Values;
            ExprList<Literal> literals = ((CommandParameters)insert).W();
            ExprList<SqlExpr[]> rows = insert.v();
            if (rows != null)
            {
                for (int row = 0; row < rows.j(); row++)
                {
                    SqlExpr[] values = rows.P(row);
                    for (int column = 0; column < values.Length; column++)
                    {
                        SqlExpr value = values[column];
                        SqlExpr rewritten = RewriteExpression(value);
                        if (value != rewritten)
                        {
                            flag = true;
                            if (literals != null && value is Literal)
                            {
                                int index = literals.IndexOf((Literal)value);
                                if (index > -1)
                                {
                                    if (rewritten is Literal)
                                    {
                                        literals.m(index, (Literal)rewritten);
                                    }
                                    else
                                    {
                                        literals.RemoveAt(index);
                                    }
                                }
                            }
                        }
                        values[column] = rewritten;
                    }
                }
                // insert.P receives the rows only when some cell changed.
                if (flag)
                {
                    insert.P(rows);
                }
            }
            return flag;
        }

        private bool RewriteConditionClause(CommandParameters node)
        {
            bool flag = false;
            CurrentContext = NodeContext.Where;
            // A condition that RewriteCondition turns into null is stored as null, which removes
            // the whole condition.
            ValueExpr condition = RewriteCondition(node.GetCondition());
            if (condition != node.GetCondition())
            {
                node.SetCondition(condition);
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Rewrites the table items: a QueryScope has its whole item list rewritten, and any other
        /// node has only its primary item rewritten, and only when one is set.
        /// </summary>
        protected bool RewriteGroupClause(CommandParameters node)
        {
            bool flag = false;
            CurrentContext = NodeContext.From;
            if (node is QueryScope)
            {
                QueryScope scope = (QueryScope)node;
                ExprList<TableReference> items = RewriteList(scope.GetItems());
                if (items != scope.GetItems())
                {
                    scope.SetItems(items);
                    flag = true;
                }
            }
            else if (node.GetPrimaryItem() != null)
            {
                TableReference reference = RewriteQuerySpec(node.GetPrimaryItem());
                if (reference != node.GetPrimaryItem())
                {
                    node.SetPrimaryItem(reference);
                    flag = true;
                }
            }
            return flag;
        }

        private bool RewriteSubQueries(CommandParameters node)
        {
            // Only the first matching subquery holder is visited, checked in the order
            // ExtendedSource, JoinClause, DeleteStatement.
            CurrentContext = NodeContext.SubQuery;
            bool flag;
            if (node is ExtendedSource && ((ExtendedSource)node).K() != null)
            {
                flag = VisitNode(((ExtendedSource)node).K());
            }
            else if (node is global::JoinClause && ((global::JoinClause)node).N() != null)
            {
                flag = VisitNode(((global::JoinClause)node).N());
            }
            else if (node is DeleteStatement && ((DeleteStatement)node).K() != null)
            {
                flag = VisitNode(((DeleteStatement)node).K());
            }
            else
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Saves CurrentNode and CurrentContext, dispatches on the node type, then restores both
        /// from the SavedState that SavedStates.Y() returns, so a visit made from inside a hook
        /// leaves the outer clause's context as it was.
        /// </summary>
        protected virtual bool VisitNode(CommandParameters node)
        {
            bool flag = false;
            SavedStates.e(new SavedState(CurrentNode, CurrentContext));
            CurrentNode = node;
            if (node is QueryNode)
            {
                flag = RewriteQueryNode((QueryNode)node);
            }
            else if (node is RowSet || node is CommandWrapper || node is DbObjectBase || node is ObjectDefinition)
            {
                flag = RewriteJoinNode(node);
            }
            else
            {
                flag = RewriteSourceNode(node);
            }
            SavedState state = SavedStates.Y();
            CurrentContext = state.e;
            CurrentNode = state.M;
            return flag;
        }

        /// <summary>
        /// Picks the hook by runtime type. ExprNode and TableReference are tested before SqlExpr,
        /// so an object that matches several tests goes to the first one, and types with no hook,
        /// as well as null, are returned as they are.
        /// </summary>
        protected T RewriteNode<T>(T node) where T : class
        {
            T result;
            if (node is ExprNode)
            {
                result = (T)(object)RewriteRelation((ExprNode)(object)node);
            }
            else if (node is TableReference)
            {
                result = (T)(object)RewriteQuerySpec((TableReference)(object)node);
            }
            else if (node is SqlExpr)
            {
                result = (T)(object)RewriteExpression((SqlExpr)(object)node);
            }
            else if (node is OrderItem)
            {
                result = (T)(object)RewriteOrderItem((OrderItem)(object)node);
            }
            else if (node is FieldInfo2)
            {
                result = (T)(object)RewriteColumnRef((FieldInfo2)(object)node);
            }
            else
            {
                if (!(node is ColumnQualifier))
                {
                    return node;
                }
                result = (T)(object)RewriteSource((ColumnQualifier)(object)node);
            }
            return result;
        }
    }
}
