/*
 * Walks a parsed SQL statement tree and gives subclasses hooks to replace any part of it. Each
 * Rewrite method returns its input when nothing under it differs, and a newly built node
 * otherwise. Callers detect changes by comparing references and write new children back onto the
 * mutable statement nodes through their setters. VisitNodeCore dispatches a statement by kind and
 * saves and restores currentNode and currentPhase on savedStates, so nested subqueries can be
 * visited without losing the outer context. currentPhase is set before each clause is processed,
 * so overrides can tell which clause an item came from.
 */
using System;

namespace DataProvider
{
    internal abstract class QueryRewriterBase
    {
        /// <summary>
        /// The statement node whose parts are being rewritten; it is set on entry to VisitNodeCore
        /// and put back to the outer node on exit.
        /// </summary>
        protected ColumnSchemaRow currentNode;
        /// <summary>
        /// The clause now being rewritten; each clause step sets it first, and it stays None until
        /// the first step runs.
        /// </summary>
        protected RewriteMode currentPhase = RewriteMode.None;

        /// <summary>
        /// Holds one entry per active VisitNodeCore call, with the outer node and phase to restore
        /// when that call ends.
        /// </summary>
        protected FrameStack<StatementBinding> savedStates = new FrameStack<StatementBinding>();

        protected QueryRewriterBase()
        {
        }

        /// <summary>
        /// Returns true when any part of the statement's node changed; the node itself is edited in
        /// place.
        /// </summary>
        public virtual bool VisitNode(ParsedStatement statement)
        {
            bool changed = VisitNodeCore(statement.GetNode());

            return changed;
        }

        /// <summary>
        /// The default leaves column definitions alone, and returning the same reference tells
        /// RewriteList that nothing changed.
        /// </summary>
        protected virtual ColumnSpec3 RewriteSource(ColumnSpec3 column)
        {
            ColumnSpec3 result = column;

            return result;
        }

        /// <summary>
        /// The join's nested select is rewritten in place, and the join object itself is returned
        /// as it came in.
        /// </summary>
        protected virtual IndexDefinition RewriteJoinClause(IndexDefinition join)
        {
            SelectStatement query = join.GetDataType();
            VisitNodeCore(query);
            IndexDefinition result = join;

            return result;
        }

        /// <summary>
        /// Rebuilds an item only when one of its inner expressions comes back as a different
        /// reference; otherwise the item itself is returned.
        /// </summary>
        protected virtual SqlNode RewriteSelectItem(SqlNode item)
        {
            if (item is FunctionCall)
            {
                FunctionCall call = (FunctionCall)item;
                ItemList2<Expression> arguments = call.GP();
                ItemList2<Expression> newArguments = new ItemList2<Expression>();
                bool changed = false;
                // Every argument is rewritten and collected, and changed records whether any came
                // back different. Example: for f(a, b) where only b becomes b2, a new call with
                // (a, b2) is built from the other parts of the original.
                foreach (Expression argument in arguments)
                {
                    Expression rewritten = RewriteValueExpression(argument);
                    if (rewritten != argument)
                    {
                        changed = true;
                    }
                    newArguments.Add(rewritten);
                }

                if (changed)
                {
                    // NamedColumn is tested before the plain FunctionCall rebuild so that the
                    // subtype and its extra U() value are kept.
                    if (item is NamedColumn)
                    {
                        NamedColumn named = (NamedColumn)item;
                        SqlNode namedResult = new NamedColumn(named.q(), named.l(), newArguments, named.m(), named.Gc(), named.U());
                        return namedResult;
                    }

                    SqlNode callResult = new FunctionCall(call.q(), call.l(), newArguments, call.m(), call.Gc());
                    return callResult;
                }
            }
            else if (item.GL() != null)
            {
                // For an item whose GL() is non-null, that expression is rewritten, and a change
                // replaces the item with a ColumnExpression built from q() and the new expression.
                Expression original = item.GL();
                Expression rewritten = RewriteValueExpression(original);
                if (original != rewritten)
                {
                    SqlNode columnResult = new ColumnExpression(item.q(), rewritten);
                    return columnResult;
                }
            }
            else if (item is ExpressionWrapper)
            {
                ExpressionWrapper wrapper = (ExpressionWrapper)item;
                Expression inner = wrapper.GetExpression();
                Expression rewritten = RewriteValueExpression(inner);
                if (inner != rewritten)
                {
                    // The rewritten inner expression must still be a BinaryExpression, or the
                    // casts below throw; m() decides whether l() is carried into the new wrapper.
                    if (wrapper.m())
                    {
                        SqlNode wrapped = new ExpressionWrapper(wrapper.l(), (BinaryExpression)rewritten);
                        return wrapped;
                    }
                    SqlNode unnamed = new ExpressionWrapper((BinaryExpression)rewritten);
                    return unnamed;
                }
            }

            SqlNode result = item;
            return result;
        }

        protected virtual AliasedItems RewriteOrderList(AliasedItems items)
        {
            // Both item lists are rewritten in full before any decision is made; a null secondary
            // list stays null in the result.
            ItemList2<Expression> primary = items.GetPrimaryItems();
            ItemList2<Expression> newPrimary = new ItemList2<Expression>();
            bool changed = false;
            foreach (Expression item in primary)
            {
                Expression rewritten = RewriteValueExpression(item);
                if (rewritten != item)
                {
                    changed = true;
                }
                newPrimary.Add(rewritten);
            }

            ItemList2<Expression> newSecondary = null;
            if (items.GetSecondaryItems() != null)
            {
                ItemList2<Expression> secondary = items.GetSecondaryItems();
                newSecondary = new ItemList2<Expression>();
                foreach (Expression item in secondary)
                {
                    Expression rewritten = RewriteValueExpression(item);
                    if (rewritten != item)
                    {
                        changed = true;
                    }
                    newSecondary.Add(rewritten);
                }
            }

            if (changed)
            {
                // The new AliasedItems keeps the name and alias and takes both rewritten lists,
                // even if only one of them changed.
                AliasedItems rewrittenItems = new AliasedItems(items.GetName(), items.GetAlias(), newPrimary, newSecondary);
                return rewrittenItems;
            }

            AliasedItems result = items;
            return result;
        }

        /// <summary>
        /// Returns null as it came. Otherwise the source subquery is rewritten in place, and then
        /// the parent, condition and options are rewritten in that order. Each change rebuilds the
        /// whole QualifiedName with the builder, copying every other part from the current table,
        /// so a later rebuild keeps an earlier change.
        /// </summary>
        protected virtual QualifiedName RewriteTableExpression(QualifiedName table)
        {
            if (table == null)
            {
                return table;
            }

            if (table.HasSource())
            {
                // The source statement is edited in place, so a change there does not replace the
                // table reference.
                VisitNodeCore(table.GetSource());
            }

            if (table.HasParent())
            {
                QualifiedName parent = table.GetParent();
                // Recurses up the chain of parents; a table without a parent ends the recursion.
                QualifiedName newParent = RewriteTableExpression(parent);
                if (parent != newParent)
                {
                    table = QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), table.GetName()).U(table.GetAlias()).o(table.GetCondition()).E(newParent).H(table.GetSource()).r(table.GetOptions()).F(table.GetOrdering()).l(table.GetHint()).U();
                }
            }

            if (table.HasCondition())
            {
                Projection condition = table.GetCondition();
                // RewriteRangeClause calls back into RewriteTableExpression for its own table, so
                // nested table references are handled by this same method.
                Projection newCondition = RewriteRangeClause(condition);
                if (condition != newCondition)
                {
                    table = QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), table.GetName()).U(table.GetAlias()).o(newCondition).E(table.GetParent()).H(table.GetSource()).r(table.GetOptions()).F(table.GetOrdering()).l(table.GetHint()).U();
                }
            }

            if (table.GetOptions() != null)
            {
                AliasedItems options = table.GetOptions();
                AliasedItems newOptions = RewriteOrderList(options);
                if (newOptions != options)
                {
                    table = QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), table.GetName()).U(table.GetAlias()).o(table.GetCondition()).E(table.GetParent()).H(table.GetSource()).r(newOptions).F(table.GetOrdering()).l(table.GetHint()).U();
                }
            }

            QualifiedName result = table;
            return result;
        }

        /// <summary>
        /// Rewrites the range's condition and table, and rebuilds the range with q(), n() and m()
        /// when either comes back as a different reference. A condition rewritten to null is passed
        /// to the new range as null.
        /// </summary>
        protected virtual Projection RewriteRangeClause(Projection range)
        {
            Predicate condition = range.j();
            Predicate newCondition = RewriteCondition(condition);
            QualifiedName table = range.g();
            QualifiedName newTable = RewriteTableExpression(table);
            if (condition != newCondition || table != newTable)
            {
                Projection rewritten = new Projection(range.q(), newTable, newCondition, range.n(), range.m());
                return rewritten;
            }

            Projection result = range;
            return result;
        }

        protected virtual Expression RewriteValueExpression(Expression expression)
        {
            // SqlNode is tested first, so a SqlNode that also matches a later type is handled by
            // RewriteSelectItem.
            if (expression is SqlNode)
            {
                return RewriteSelectItem((SqlNode)expression);
            }

            if (expression is Predicate)
            {
                return RewriteCondition((Predicate)expression);
            }

            if (expression is BinaryExpression)
            {
                // Both operands are rewritten, and if either differs a new BinaryExpression with
                // the same operator kind is built. Example: in a + b where b becomes c, a new a +
                // c is returned; with no change the original object comes back.
                BinaryExpression binary = (BinaryExpression)expression;
                Expression left = RewriteValueExpression(binary.GetLeft());
                Expression right = RewriteValueExpression(binary.GetRight());
                if (left != binary.GetLeft() || right != binary.GetRight())
                {
                    Expression val = new BinaryExpression(binary.GetOperatorKind(), left, right);
                    return val;
                }
            }
            else
            {
                if (expression is ExpressionGroup)
                {
                    ExpressionGroup group = (ExpressionGroup)expression;
                    // The new array has the group's length, and index keeps each rewritten member
                    // at its original position.
                    Expression[] items = new Expression[group.q().Length];
                    int index = 0;
                    bool changed = false;
                    Expression[] originals = group.q();
                    foreach (Expression original in originals)
                    {
                        Expression rewritten = RewriteValueExpression(original);
                        if (rewritten != original)
                        {
                            changed = true;
                        }

                        items[index++] = rewritten;
                    }

                    if (changed)
                    {
                        ExpressionGroup newGroup = new ExpressionGroup(items);
                        return newGroup;
                    }
                }
                else
                {
                    if (expression is bxx)
                    {
                        bxx wrapped = (bxx)expression;
                        Expression inner = wrapped.j();
                        Expression rewritten = RewriteValueExpression(inner);
                        if (inner != rewritten)
                        {
                            bxx val2 = new bxx(wrapped.q(), rewritten, wrapped.g(), wrapped.l());
                            return val2;
                        }
                    }
                    else if (expression is SourceExpression)
                    {
                        // The nested statement is rewritten in place, and the same expression
                        // object is returned.
                        VisitNodeCore(((SourceExpression)expression).GetSource());
                    }
                }
            }

            // A null expression matches none of the tests above and comes back as null, which
            // RewriteCondition reads as a deleted operand.
            Expression result = expression;
            return result;
        }

        protected virtual AliasedExpression RewriteParameter(AliasedExpression parameter)
        {
            // A null parameter is passed through as null.
            if (null == parameter)
            {
                AliasedExpression empty = parameter;
                return empty;
            }

            Expression original = parameter.GetExpression();
            Expression rewritten = RewriteValueExpression(original);
            if (original != rewritten)
            {
                // The replacement keeps the alias, whether an alias was given, and the hidden
                // flag.
                AliasedExpression replaced = new AliasedExpression(rewritten, parameter.GetAlias(), parameter.HasAlias(), parameter.IsHidden());
                return replaced;
            }

            AliasedExpression result = parameter;
            return result;
        }

        /// <summary>
        /// Returning null means the condition is dropped, and callers such as RewriteWhere store
        /// that null in place of the clause. Each predicate kind is handled on its own, and any
        /// kind not tested here is returned as it came.
        /// </summary>
        protected virtual Predicate RewriteCondition(Predicate condition)
        {
            if (condition is BinaryPredicate)
            {
                BinaryPredicate binary = (BinaryPredicate)condition;
                Expression left = RewriteValueExpression(binary.GetLeft());
                Expression right = RewriteValueExpression(binary.GetRight());
                // When one side of a binary predicate is removed, the other side stands in for the
                // whole predicate if it is itself a Predicate; otherwise the predicate is removed
                // too. Example: for P op Q where Q becomes null and P is a Predicate, P is
                // returned alone; if both sides come back null, null is returned.
                if (left == null)
                {
                    if (right is Predicate)
                    {
                        Predicate val = (Predicate)right;
                        return val;
                    }

                    Predicate val2 = null;
                    return val2;
                }

                if (right == null)
                {
                    if (left is Predicate)
                    {
                        Predicate val3 = (Predicate)left;
                        return val3;
                    }

                    Predicate val4 = null;
                    return val4;
                }

                if (left != binary.GetLeft() || right != binary.GetRight())
                {
                    BinaryPredicate val5 = new BinaryPredicate(left, binary.GetOperator(), right);
                    return val5;
                }
            }
            else
            {
                if (condition is PredicateWrapper2)
                {
                    PredicateWrapper2 wrapper = (PredicateWrapper2)condition;
                    // A null inner expression removes the wrapper as well; an unchanged inner
                    // expression keeps the original wrapper.
                    Expression inner = RewriteValueExpression(wrapper.d());
                    if (inner != null)
                    {
                        if (inner != wrapper.d())
                        {
                            PredicateWrapper2 val6 = new PredicateWrapper2(inner);
                            return val6;
                        }
                    }
                    else
                    {
                        Predicate val7 = null;
                        return val7;
                    }
                }
                else
                {
                    if (condition is IJoinNode)
                    {
                        IJoinNode join = (IJoinNode)condition;
                        // The left expression of a join node may not be deleted, so a null result
                        // throws. The statement from tu() is visited in place. A change to it or
                        // to the left side yields a new node built from the new left and the
                        // original tu(), tb() and d().
                        Expression left = RewriteValueExpression(join.r());
                        if (left == null)
                        {
                            throw new Exception(ErrorFormatter.q("Deleting the left or right expression of SqlCondition is not supported.", new object[0]));
                        }

                        bool sourceChanged = VisitNodeCore(join.tu());
                        if (sourceChanged || left != join.r())
                        {
                            IJoinNode val8 = new IJoinNode(left, join.tu(), join.tb(), join.d());
                            return val8;
                        }
                    }
                    else
                    {
                        if (condition is ValuePredicate)
                        {
                            ValuePredicate valuePredicate = (ValuePredicate)condition;
                            // The nested statement is edited in place, but the predicate is still
                            // rebuilt around it so that callers see a new reference and report the
                            // change.
                            bool valueChanged = VisitNodeCore(valuePredicate.GetValue());
                            if (valueChanged)
                            {
                                ValuePredicate val9 = new ValuePredicate(valuePredicate.GetValue());
                                return val9;
                            }
                        }
                        else
                        {
                            if (condition is ComparePredicate)
                            {
                                ComparePredicate compare = (ComparePredicate)condition;
                                // Verbatim comparisons are returned without visiting their
                                // operands.
                                if (compare.d() == ComparisonKind.Verbatim)
                                {
                                    Predicate val10 = condition;
                                    return val10;
                                }

                                // Removed comparisons are dropped by returning null.
                                if (compare.d() == ComparisonKind.Removed)
                                {
                                    Predicate val11 = null;
                                    return val11;
                                }

                                Expression left = RewriteValueExpression(compare.r());
                                // With no C() operand only the left side is rewritten, and it may
                                // not become null; the new comparison keeps d(), A() and rt().
                                if (compare.C() == null)
                                {
                                    if (left == null)
                                    {
                                        throw new Exception(ErrorFormatter.q("Deleting the left or right expression of SqlCondition is not supported.", new object[0]));
                                    }

                                    if (left != compare.r())
                                    {
                                        ComparePredicate replaced = new ComparePredicate(left, compare.d(), compare.A(), null, compare.rt());
                                        return replaced;
                                    }
                                }
                                else
                                {
                                    Expression right = RewriteValueExpression(compare.C());
                                    // rt() is rewritten as well; a null rt() passes through as
                                    // null and counts as unchanged. Neither left nor right may be
                                    // deleted, so a null in either throws.
                                    Expression extra = RewriteValueExpression(compare.rt());
                                    if (left == null || right == null)
                                    {
                                        throw new Exception(ErrorFormatter.q("Deleting the left or right expression of SqlCondition is not supported.", new object[0]));
                                    }

                                    if (left != compare.r() || right != compare.C() || extra != compare.rt())
                                    {
                                        ComparePredicate replaced2 = new ComparePredicate(left, compare.d(), compare.A(), right, extra);
                                        return replaced2;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            Predicate result = condition;
            return result;
        }

        /// <summary>
        /// Returns the very same list when no item comes back different, so callers can test for
        /// change by reference. Items rewritten to null are left out of the new list. Example: [a,
        /// b, c] where b becomes null gives a new list [a, c]. A null already in the list compares
        /// equal to its result and is dropped only if another item changed. The list itself must
        /// not be null, or the foreach throws.
        /// </summary>
        protected virtual ItemList2<T> RewriteList<T>(ItemList2<T> items) where T : class
        {
            ItemList2<T> rewrittenItems = new ItemList2<T>();
            bool changed = false;
            foreach (T item in items)
            {
                T rewritten = RewriteItem<T>(item);
                if (item != rewritten)
                {
                    changed = true;
                }

                if (rewritten != null)
                {
                    rewrittenItems.Add(rewritten);
                }
            }

            ItemList2<T> result = changed ? rewrittenItems : items;
            return result;
        }

        /// <summary>
        /// Processes a select statement clause by clause, setting currentPhase before each step,
        /// and reports whether anything changed. For a derived table this covers the select list,
        /// FROM, WHERE, GROUP BY and HAVING. A compound statement visits each side as a statement
        /// of its own. Joins, ORDER BY, limit and offset are then handled for both kinds.
        /// </summary>
        private bool VisitSelect(SelectStatement statement)
        {
            bool changed = false;
            if (statement is DerivedTable)
            {
                DerivedTable derived = (DerivedTable)statement;
                if (RewriteSelectList(statement))
                {
                    changed = true;
                }

                if (RewriteColumns(statement))
                {
                    changed = true;
                }

                if (RewriteWhere(statement))
                {
                    changed = true;
                }

                currentPhase = RewriteMode.GroupBy;
                ItemList2<Expression> groupBy = RewriteList<Expression>(derived.tD());
                if (groupBy != derived.tD())
                {
                    // A rewritten GROUP BY list is written back through j together with the
                    // current tR() value.
                    derived.j(groupBy, derived.tR());
                    changed = true;
                }

                currentPhase = RewriteMode.Having;
                // A null HAVING passes through as null and is not a change; a HAVING rewritten to
                // null is written back as null.
                Predicate having = RewriteCondition(derived.x());
                if (having != derived.x())
                {
                    derived.T(having);
                    changed = true;
                }
            }
            else if (statement is CompoundSource)
            {
                CompoundSource compound = (CompoundSource)statement;
                SelectStatement left = compound.GetLeft();
                SelectStatement right = compound.GetRight();
                // Both sides are visited before the results are combined, so the right side is
                // rewritten even when the left one already changed.
                bool leftChanged = VisitNodeCore(left);
                bool rightChanged = VisitNodeCore(right);
                changed = leftChanged || rightChanged;
            }

            // Seen as a ColumnSchemaRow, E() gives the join list; on the SelectStatement itself,
            // E() gives the limit expression handled below.
            if (((ColumnSchemaRow)statement).E() != null)
            {
                currentPhase = RewriteMode.Joins;
                ItemList2<IndexDefinition> joins = RewriteList<IndexDefinition>(((ColumnSchemaRow)statement).E());
                if (joins != ((ColumnSchemaRow)statement).E())
                {
                    statement.Y(joins);
                    changed = true;
                }
            }

            currentPhase = RewriteMode.OrderBy;
            // Each ORDER BY entry goes to RewriteItem, which sends an AliasedExpression to
            // RewriteParameter unless it also matches an earlier type test there.
            ItemList2<AliasedExpression> orderBy = RewriteList<AliasedExpression>(statement.tu());
            if (orderBy != statement.tu())
            {
                statement.yD(orderBy);
                changed = true;
            }

            if (statement.E() != null)
            {
                currentPhase = RewriteMode.Limit;
                Expression limit = RewriteValueExpression(statement.E());
                if (limit != statement.E())
                {
                    statement.p(limit);
                    changed = true;
                }
            }

            if (statement.W() != null)
            {
                currentPhase = RewriteMode.Offset;
                Expression offset = RewriteValueExpression(statement.W());
                if (offset != statement.W())
                {
                    statement.B(offset);
                    changed = true;
                }
            }

            return changed;
        }

        /// <summary>
        /// Default handling for statements that are neither selects nor table-source kinds. It
        /// rewrites the select list, the literal rows, the target table, WHERE and any nested
        /// subquery, in that order. Every step runs even after an earlier one changed something.
        /// </summary>
        protected virtual bool RewriteFromNode(ColumnSchemaRow node)
        {
            bool changed = false;
            if (RewriteSelectList(node))
            {
                changed = true;
            }

            if (node is SqlLiteralValue)
            {
                ItemList2<SqlNode> columns = node.Ga();
                // Literal value rows are rewritten whether or not the statement has select-list
                // columns.
                if (RewriteInsertValues((SqlLiteralValue)node))
                {
                    changed = true;
                }
            }

            if (RewriteColumns(node))
            {
                changed = true;
            }

            if (RewriteWhere(node))
            {
                changed = true;
            }

            if (VisitSubquery(node))
            {
                changed = true;
            }

            bool result = changed;
            return result;
        }

        /// <summary>
        /// For inserts, the target table is rewritten, and then the column definitions, each
        /// through RewriteSource. For renames, the target table is rewritten, and then either the
        /// command's table name or its column list.
        /// </summary>
        protected virtual bool RewriteTableSourceNode(ColumnSchemaRow node)
        {
            bool changed = false;
            ItemList2<ColumnSpec3> columns;
            ItemList2<ColumnSpec3> newColumns;
            if (node is InsertBuilder)
            {
                if (RewriteColumns(node))
                {
                    changed = true;
                }

                InsertBuilder insert = (InsertBuilder)node;
                columns = insert.B();
                newColumns = RewriteList<ColumnSpec3>(columns);
                if (newColumns != columns)
                {
                    insert.m(newColumns);
                    changed = true;
                }
            }
            else if (node is RenameSource)
            {
                if (RewriteColumns(node))
                {
                    changed = true;
                }

                RenameSource rename = (RenameSource)node;
                CommandBase2 command = rename.p();
                // A TableRenameTarget carries a table name rather than columns, so only that name
                // is rewritten.
                if (command is TableRenameTarget)
                {
                    TableRenameTarget target = (TableRenameTarget)command;
                    QualifiedName table = target.r();
                    QualifiedName newTable = RewriteTableExpression(table);
                    if (newTable != table)
                    {
                        target.q(newTable);
                        changed = true;
                    }
                }
                else
                {
                    columns = command.GetColumns();
                    newColumns = RewriteList<ColumnSpec3>(columns);
                    if (newColumns != columns)
                    {
                        command.SetColumns(newColumns);
                        changed = true;
                    }
                }
            }

            bool result = changed;
            return result;
        }

        /// <summary>
        /// Writes the select list back through ac only when RewriteList returned a different list.
        /// </summary>
        private bool RewriteSelectList(ColumnSchemaRow node)
        {
            bool changed = false;
            currentPhase = RewriteMode.SelectList;
            ItemList2<SqlNode> columns = node.Ga();
            ItemList2<SqlNode> newColumns = RewriteList<SqlNode>(columns);
            if (newColumns != columns)
            {
                node.ac(newColumns);
                changed = true;
            }

            bool result = changed;
            return result;
        }

        /// <summary>
        /// Rewrites every cell of every literal row in place and keeps the separate value list from
        /// Y() in step with the rows. A replaced ValueExpression found in that list is swapped for
        /// its replacement, or removed when the replacement is not a ValueExpression. Example: a
        /// row [v1, v2] where v2 becomes a function call ends up as [v1, call], and v2 is dropped
        /// from the value list.
        /// </summary>
        private bool RewriteInsertValues(SqlLiteralValue statement)
        {
            bool changed = false;
            currentPhase = RewriteMode.Values;
            ItemList2<ValueExpression> values = statement.Y();
            ItemList2<Expression[]> rows = statement.U();
            // With no rows nothing is visited and false is returned.
            if (rows != null)
            {
                for (int i = 0; i < rows.GetCount(); i++)
                {
                    Expression[] row = rows.GetAt(i);
                    for (int j = 0; j < row.Length; j++)
                    {
                        Expression original = row[j];
                        Expression rewritten = RewriteValueExpression(original);
                        if (original != rewritten)
                        {
                            changed = true;
                            if (values != null && original is ValueExpression)
                            {
                                int position = values.IndexOf((ValueExpression)original);
                                if (position > -1)
                                {
                                    if (rewritten is ValueExpression)
                                    {
                                        values.SetAt(position, (ValueExpression)rewritten);
                                    }
                                    else
                                    {
                                        values.RemoveAt(position);
                                    }
                                }
                            }

                            row[j] = rewritten;
                        }
                    }
                }

                if (changed)
                {
                    // The edited rows are written back through j only when at least one cell
                    // changed.
                    statement.j(rows);
                }
            }

            bool result = changed;
            return result;
        }

        private bool RewriteWhere(ColumnSchemaRow node)
        {
            bool changed = false;
            currentPhase = RewriteMode.Where;
            // A missing WHERE goes in as null and comes back null, so it does not count as a
            // change; a WHERE rewritten to null is written back as null, removing the clause.
            Predicate where = RewriteCondition(node.Gy());
            bool whereChanged = where != node.Gy();
            if (whereChanged)
            {
                node.af(where);
                changed = true;
            }

            bool result = changed;
            return result;
        }

        /// <summary>
        /// Rewrites the FROM part of a statement under the From phase: every table of a derived
        /// table, or otherwise the single table from GX(). It is protected so that subclasses can
        /// reuse it.
        /// </summary>
        protected bool RewriteColumns(ColumnSchemaRow node)
        {
            bool changed = false;
            currentPhase = RewriteMode.From;
            if (node is DerivedTable)
            {
                DerivedTable derived = (DerivedTable)node;
                ItemList2<QualifiedName> tables = RewriteList<QualifiedName>(derived.r());
                if (tables != derived.r())
                {
                    derived.C(tables);
                    changed = true;
                }
            }
            else if (node.GX() != null)
            {
                QualifiedName table = RewriteTableExpression(node.GX());
                if (table != node.GX())
                {
                    node.yu(table);
                    changed = true;
                }
            }

            bool result = changed;
            return result;
        }

        private bool VisitSubquery(ColumnSchemaRow node)
        {
            currentPhase = RewriteMode.Subquery;
            // Checks the three node kinds in this order and visits the nested statement of the
            // first one that has it; a node with none returns false.
            if (node is ColumnNode && ((ColumnNode)node).q() != null)
            {
                ColumnNode column = (ColumnNode)node;
                return VisitNodeCore(column.q());
            }

            if (node is UpdateStatement2 && ((UpdateStatement2)node).GetSource() != null)
            {
                UpdateStatement2 update = (UpdateStatement2)node;
                return VisitNodeCore(update.GetSource());
            }

            if (node is ParameterNode && ((ParameterNode)node).x() != null)
            {
                ParameterNode parameter = (ParameterNode)node;
                return VisitNodeCore(parameter.x());
            }

            return false;
        }

        protected virtual bool VisitNodeCore(ColumnSchemaRow node)
        {
            bool changed = false;
            // The outer node and phase are pushed before dispatch and popped after it, so a nested
            // visit leaves its caller's currentNode and currentPhase as they were.
            StatementBinding state = new StatementBinding(currentNode, currentPhase);
            savedStates.U(state);
            currentNode = node;
            // SelectStatement is tested first; insert, rename and alter nodes go to
            // RewriteTableSourceNode, and every other kind goes to RewriteFromNode.
            if (node is SelectStatement)
            {
                changed = VisitSelect((SelectStatement)node);
            }
            else if (node is InsertBuilder || node is RenameSource || node is AlterDefinition || node is AlterViewSpec)
            {
                changed = RewriteTableSourceNode(node);
            }
            else
            {
                changed = RewriteFromNode(node);
            }

            StatementBinding restored = savedStates.j();
            currentPhase = restored.binder;
            currentNode = restored.owner;
            bool result = changed;
            return result;
        }

        /// <summary>
        /// Sends a list item to the rewrite method for its runtime type; the casts go through
        /// object because T is generic. Order matters here: SqlNode and QualifiedName are tested
        /// before Expression, so a SqlNode goes to RewriteSelectItem rather than
        /// RewriteValueExpression. Items of any other type, and null, are returned as they came.
        /// </summary>
        protected T RewriteItem<T>(T item) where T : class
        {
            if (item is SqlNode)
            {
                return (T)(object)RewriteSelectItem((SqlNode)(object)item);
            }

            if (item is QualifiedName)
            {
                return (T)(object)RewriteTableExpression((QualifiedName)(object)item);
            }

            if (item is Expression)
            {
                return (T)(object)RewriteValueExpression((Expression)(object)item);
            }

            if (item is AliasedExpression)
            {
                return (T)(object)RewriteParameter((AliasedExpression)(object)item);
            }

            if (item is ColumnSpec3)
            {
                return (T)(object)RewriteSource((ColumnSpec3)(object)item);
            }

            if (item is IndexDefinition)
            {
                return (T)(object)RewriteJoinClause((IndexDefinition)(object)item);
            }

            return item;
        }
    }
}
