/*
 * Binds the parts of a parsed SELECT statement into trees of leaf nodes and records each column
 * reference it meets in a case-insensitive column map, so grouping and ordering rules can be
 * checked once binding ends. CreateKeys fixes the order of work: output chain, source list, sliced
 * condition, grouping and ordering, select-item condition, hints, cross-apply columns and nested
 * filters. BindNode dispatches each expression by kind to BindExpression, BindPredicate and the
 * other binders, and these recurse into arguments through BindNode. ResolveOrderByColumns gathers
 * the column leaves of a bound tree, swapping in select-list items where a name or position points
 * at one. ExpandSelectItem then gives each column an owner query and registers it. ApplyAt merges
 * the map into the binder returned by va(), validates grouping and hands the grouped columns and
 * the complexOrdering flag to the model.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary>
    /// Per-statement binding state lives in columnMap and complexOrdering; the CriteriaGroup
    /// overrides near the end of the class (CreateKeys, ResolveKey, ClearChildrenList, ApplyAt)
    /// connect this binder to its base.
    /// </summary>
    internal class SelectBinder : CriteriaGroup<IWriterCursor>
    {
        /// <summary>
        /// Passed unchanged to every subquery node and nested binder this binder creates, so they
        /// all share one session.
        /// </summary>
        private IJsonSession session;

        /// <summary>
        /// Every column registered by RegisterColumn lands here; BindGroupingAndOrdering removes
        /// order-by columns that duplicate grouping terms, ClearChildrenList empties it, and
        /// ApplyAt merges it into the binder returned by va() before validation.
        /// </summary>
        private SelectBinder.ColumnSourceMap columnMap = new SelectBinder.ColumnSourceMap();

        /// <summary>
        /// Result of the latest BindGroupingAndOrdering call, passed to root.SetModelMap in
        /// ApplyAt; BindOrdering feeds the current value back in as the starting flag, while
        /// BindWindowOrdering overwrites it.
        /// </summary>
        private bool complexOrdering = false;

        /// <summary>
        /// Names are stored upper-cased and every lookup upper-cases its input, so membership
        /// ignores case; the set is static and filled once by the static constructor.
        /// </summary>
        private static System.Collections.Generic.HashSet<string> aggregateFunctions;

        /// <summary>
        /// Overlaps aggregateFunctions in eleven names; six names appear only here and
        /// FunctionNames.r and the pivot marker appear only in the aggregate set, and
        /// BindExpression treats those three groups differently.
        /// </summary>
        private static System.Collections.Generic.HashSet<string> windowFunctions;

        static SelectBinder()
        {
            // Both sets are built before first use of the class, so the static predicates below
            // never see an empty set.
            aggregateFunctions = new System.Collections.Generic.HashSet<string>();
            windowFunctions = new System.Collections.Generic.HashSet<string>();
            aggregateFunctions.Add(FunctionNames.W.ToUpper());
            aggregateFunctions.Add(FunctionNames.Y.ToUpper());
            aggregateFunctions.Add(FunctionNames.c.ToUpper());
            aggregateFunctions.Add(FunctionNames.u.ToUpper());
            aggregateFunctions.Add(FunctionNames.q.ToUpper());
            aggregateFunctions.Add(FunctionNames.D.ToUpper());
            aggregateFunctions.Add(FunctionNames.s.ToUpper());
            aggregateFunctions.Add(FunctionNames.h.ToUpper());
            aggregateFunctions.Add(FunctionNames.b.ToUpper());
            aggregateFunctions.Add(FunctionNames.T.ToUpper());
            aggregateFunctions.Add(FunctionNames.E.ToUpper());
            aggregateFunctions.Add(FunctionNames.r.ToUpper());
            // The pivot marker counts as an aggregate so BindExpression reaches the branch that
            // turns any name starting with it into a DefaultValueOperator.
            aggregateFunctions.Add("_@@@PIVOT_AGGREGATION@@@_".ToUpper());
            // A name in both sets may be called with or without OVER; a name only in this set
            // requires OVER, and an aggregate-only name with OVER is rejected.
            windowFunctions.Add(FunctionNames.s.ToUpper());
            windowFunctions.Add(FunctionNames.q.ToUpper());
            windowFunctions.Add(FunctionNames.D.ToUpper());
            windowFunctions.Add(FunctionNames.W.ToUpper());
            windowFunctions.Add(FunctionNames.Y.ToUpper());
            windowFunctions.Add(FunctionNames.h.ToUpper());
            windowFunctions.Add(FunctionNames.E.ToUpper());
            windowFunctions.Add(FunctionNames.b.ToUpper());
            windowFunctions.Add(FunctionNames.T.ToUpper());
            windowFunctions.Add(FunctionNames.c.ToUpper());
            windowFunctions.Add(FunctionNames.u.ToUpper());
            windowFunctions.Add(FunctionNames.m.ToUpper());
            windowFunctions.Add(FunctionNames.o.ToUpper());
            windowFunctions.Add(FunctionNames.x.ToUpper());
            windowFunctions.Add(FunctionNames.K.ToUpper());
            windowFunctions.Add(FunctionNames.j.ToUpper());
            windowFunctions.Add(FunctionNames.P.ToUpper());
        }

        /// <summary>
        /// The base constructor may attach children, so they are cleared before binding starts from
        /// an empty list.
        /// </summary>
        internal SelectBinder(IWriterCursor cursor, IJsonSession session, QueryNode statement, CriteriaGroup<IWriterCursor> parent)
            : base (cursor, statement, parent)
        {
            base.ClearChildren();
            this.session = session;
        }

        /// <summary>
        /// Returns false for null rather than throwing, which lets BindExpression pass a null
        /// function name straight through.
        /// </summary>
        public static bool IsAggregateFunction(string s)
        {
            bool result = s != null && SelectBinder.aggregateFunctions.Contains(s.ToUpper());
            return result;
        }

        /// <summary>
        /// Same null handling and case folding as IsAggregateFunction, checked against the window
        /// set.
        /// </summary>
        public static bool IsWindowFunction(string s)
        {
            bool result = s != null && SelectBinder.windowFunctions.Contains(s.ToUpper());
            return result;
        }

        /// <summary>
        /// True when the call's name matches either time-window name under StringUtil.NamesEqual;
        /// BindExpression then builds the node with WindowFunctionBase.CreateWindowFunction.
        /// </summary>
        public static bool IsTimeWindowCall(AliasedColumn call)
        {
            string name = ((Expression2)call).F();
            bool result = StringUtil.NamesEqual(name, "TumblingWindow") || StringUtil.NamesEqual(name, "HoppingWindow");
            return result;
        }

        /// <summary>
        /// A query counts only when HasSource() is true and its name matches "NativeQuery"; the
        /// source check comes first.
        /// </summary>
        public static bool IsNativeQueryCall(SelectQuery node)
        {
            bool result = node.HasSource() && StringUtil.NamesEqual(node.GetName(), "NativeQuery");
            return result;
        }

        /// <summary>
        /// Always throws; the " for '...'" suffix is added only when wrongNode is present and
        /// renders to non-null text.
        /// </summary>
        public static void ThrowAmbiguousColumn(string columnName, SelectQuery wrongNode)
        {
            throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Ambiguous column name '" + columnName + "' " + (wrongNode == null || wrongNode.Render() == null ? "" : " for '" + wrongNode.Render() + "'")));
        }

        /// <summary>
        /// Follows Copy() until it returns null and names the key of the last node reached in the
        /// message, e.g. a star nested two levels down reports the key of the node two steps up.
        /// </summary>
        private static void ThrowStarNotAllowed(ColumnExpression2 qualifiedColumn)
        {
            ITreeNode node = qualifiedColumn == null ? null : qualifiedColumn.Copy();
            if (node != null)
            {
                while (node.Copy() != null)
                {
                    node = node.Copy();
                }
            }

            throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "* cannot be put into clause " + node.GetKey()));
        }

        /// <summary>
        /// Without a column the message uses ".." as the name and no clause; with one, it walks the
        /// Copy() chain to its end and appends that node's key, wrapping e as the inner exception.
        /// </summary>
        private static void ThrowUnknownColumn(ColumnExpression2 qualifiedColumn, System.Exception e)
        {
            string name = qualifiedColumn == null ? ".." : qualifiedColumn.GetNodeText();
            ITreeNode node = qualifiedColumn == null ? null : qualifiedColumn.Copy();
            if (node != null)
            {
                while (node.Copy() != null)
                {
                    node = node.Copy();
                }

                throw ExceptionConverter.WrapWithRecord(e, new EvdeFen.Sql.ErrorRecord(393217, "Unknown column name '" + name + "'" + "in " + node.GetKey()));
            }

            throw ExceptionConverter.WrapWithRecord(e, new EvdeFen.Sql.ErrorRecord(393217, "Unknown column name '" + name + "'"));
        }

        /// <summary>
        /// With an empty expression the message names only the column; otherwise it names the whole
        /// expression and then the column inside it, both ending in the same GROUP BY sentence.
        /// </summary>
        private static void ThrowNotInGroupBy(string columnName, string expression, string clause)
        {
            TextBuilder stringBuilder = new TextBuilder();
            if (expression.Length == 0)
            {
                stringBuilder.Md("Column or expression '").Md(columnName);
                stringBuilder.Md("' is invalid in the ").Md(clause).Md(" clause because it");
            }
            else
            {
                stringBuilder.Md("Expression '").Md(expression);
                stringBuilder.Md("' is invalid in the ").Md(clause).Md(" clause because ");
                stringBuilder.Md("column or expression '").Md(columnName).Md("'");
            }

            stringBuilder.Md(" is not contained in either an aggregate function or the GROUP BY clause.");
            throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, stringBuilder.ToString()));
        }

        /// <summary>
        /// Merges a child binder's localMap into parentMap: star entries in the parent are expanded
        /// into the child's plain columns, named parent columns are linked to the matching child
        /// columns, and child columns that have children are copied up.
        /// </summary>
        private void MergeColumnMaps(SelectBinder.ColumnSourceMap parentMap, SelectBinder.ColumnSourceMap localMap, int position)
        {
            // A binder with no parent has nothing to merge into, so its map is left as is.
            if (parentMap == null)
            {
                return;
            }

            // Parent nodes are copied out first because the loop below adds to and removes from
            // parentMap while it works.
            ResultList<ColumnExpression2> nodeQueue = new ResultList<ColumnExpression2>();
            foreach (wzO localColumn in parentMap.Values)
            {
                foreach (ColumnExpression2 node in localColumn.N())
                {
                    nodeQueue.Add(node);
                }
            }

            foreach (ColumnExpression2 parentNodeToFind in nodeQueue)
            {
                string parentName = parentNodeToFind.GetNodeText();
                string parentCollection = parentNodeToFind.GetNodeOwner().GetName();
                // A star in the parent stands for every child column, so it is replaced by them
                // rather than linked to one.
                if (parentName.Equals("*"))
                {
                    // for all columns
                    int positionL = parentNodeToFind.GetWidth();
                    foreach (wzO parentOfParent in localMap.Values)
                    {
                        // An entry whose U() is true cannot be expanded into a single column, so
                        // the star is reported as ambiguous.
                        if (parentOfParent.U())
                        {
                            ThrowAmbiguousColumn(parentNodeToFind.GetNodeText(), parentNodeToFind.GetNodeOwner());
                        }

                        parentMap.RemoveColumnNode(parentNodeToFind);
                        foreach (ColumnExpression2 nodeInLocalMap in parentOfParent.N())
                        {
                            // Columns with children are skipped here; the final loop copies them
                            // with their own order.
                            if (nodeInLocalMap.HasChildren())
                            {
                                continue;
                            }

                            parentMap.AddColumnNode(nodeInLocalMap.GetNodeDepth(), positionL++, nodeInLocalMap);
                            // Only the first childless column of each child entry is added for the
                            // star.
                            break;
                        }
                    }
                }
                else
                {
                    // Key is the owner's name, a dot, then the column text; the map compares keys
                    // ignoring case.
                    string wantedKey = parentCollection + "." + parentName;
                    if (localMap.ContainsKey(wantedKey))
                    {
                        wzO correspondingColumn = localMap.fr(wantedKey);
                        // Same ambiguity rule as the star case: an entry with U() true cannot be
                        // linked to one parent column.
                        if (correspondingColumn.U())
                        {
                            ThrowAmbiguousColumn(parentNodeToFind.GetNodeText(), parentNodeToFind.GetNodeOwner());
                        }

                        foreach (ColumnExpression2 nodeInLocalMap in correspondingColumn.N())
                        {
                            if (nodeInLocalMap.HasChildren())
                            {
                                continue;
                            }
                            else
                            {
                                // Each childless child column that matches is linked to the parent
                                // column, so a parent column can link to several nodes in the
                                // entry.
                                parentNodeToFind.LinkNode(nodeInLocalMap);
                            }
                        }
                    }
                }
            }

            foreach (wzO localColumnNameValue in localMap.Values)
            {
                foreach (ColumnExpression2 localColumnNode in localColumnNameValue.N())
                {
                    if (localColumnNode.HasChildren())
                    {
                        // Passing -1 leaves the order to ComputeOrder, which gives nodes with
                        // children int.MaxValue so they sort after plain columns.
                        parentMap.AddColumnNode(localColumnNode.GetNodeDepth(), -1, localColumnNode);
                    }
                }
            }
        }

        /// <summary>
        /// Callers must set the owner first; the column is stored with CountDepth() as its position
        /// and a generated order, since -1 makes ComputeOrder step nextOrder by 10000.
        /// </summary>
        private void RegisterColumn(ColumnExpression2 node)
        {
            Check.W(node.GetNodeOwner() != null);
            this.columnMap.AddColumnNode(CountDepth(), -1, node);
        }

        /// <summary>
        /// Gives an unqualified column an owner query taken from selectNodes and registers it; a
        /// column that already has an owner is registered as is.
        /// </summary>
        protected void ExpandSelectItem(ColumnExpression2 node, ResultList<SelectQuery> selectNodes)
        {
            Check.W(node != null);
            // Only root columns may arrive without text; every other column needs a name to be
            // matched later.
            Check.W(node.IsRoot() || !StringUtil.IsNullOrEmpty(node.GetNodeText()));
            SelectQuery nodeQualifier = node.GetNodeOwner();
            if (nodeQualifier == null)
            {
                string columnName = node.GetNodeText();
                // With no candidate query in selectNodes the column cannot be resolved, and
                // ThrowUnknownColumn always throws.
                if (selectNodes.ra() == 0)
                {
                    ThrowUnknownColumn(node, null);
                }

                // Several candidate queries and a non-leaf column need disambiguation; otherwise
                // the first query owns the column.
                if (selectNodes.ra() > 1 && !node.IsLeaf())
                {
                    // A star over several queries is registered once for every query in each
                    // select node's window chain, then the method returns so the original node is
                    // not registered too.
                    if (StringHelper.F(columnName, "*"))
                    {
                        foreach (SelectQuery selectNode in selectNodes)
                        {
                            foreach (SelectQuery source in FlattenWindowChain(selectNode))
                            {
                                ColumnExpression2 copy = node.GetNodeParent();
                                copy.SetNodeOwner(source);
                                this.RegisterColumn(copy);
                            }
                        }

                        return;
                    }

                    // Non-star columns over several queries take their owner from the cursor's
                    // settings; a null there means the name cannot be tied to one query.
                    nodeQualifier = GetValue().GetSettings();
                    if (nodeQualifier == null)
                    {
                        ThrowAmbiguousColumn(columnName, null);
                    }

                    node.SetNodeOwner(nodeQualifier);
                }
                else
                {
                    nodeQualifier = selectNodes.LB(0);
                    node.SetNodeOwner(nodeQualifier);
                }
            }

            this.RegisterColumn(node);
        }

        /// <summary>
        /// Walks down through GetWhere().V() first, then up through GetParent(); the query reached
        /// with no parent is handed to selectNodes.U at index 0.
        /// </summary>
        private static void CollectRootQueries(ResultList<SelectQuery> selectNodes, SelectQuery node)
        {
            if (node.HasWhere())
            {
                CollectRootQueries(selectNodes, node.GetWhere().V());
            }

            SelectQuery parent = node.GetParent();
            if (parent == null)
            {
                selectNodes.U(0, node);
            }
            else
            {
                CollectRootQueries(selectNodes, parent);
            }
        }

        /// <summary>
        /// Gathers the queries a select node spans: the root chain of its parent, or the node alone
        /// when it has no parent, then J() of every TableReference reached from GetModifiers() by
        /// t().
        /// </summary>
        public static ResultList<SelectQuery> FlattenWindowChain(SelectQuery node)
        {
            ResultList<SelectQuery> selectNodes = new ResultList<SelectQuery>();
            if (node.GetParent() != null)
            {
                // When a parent exists the node itself is not added; only queries reached from the
                // parent's chain are.
                CollectRootQueries(selectNodes, node.GetParent());
            }
            else
            {
                selectNodes.Add(node);
            }

            TableReference parent = node.GetModifiers();
            while (parent != null)
            {
                selectNodes.Add(parent.J());
                parent = parent.t();
            }

            ResultList<SelectQuery> result = selectNodes;
            return result;
        }

        /// <summary>
        /// Turns one expression into a leaf node under parent, choosing the node type from the
        /// expression's class and, for calls, from the function name; arguments are bound
        /// recursively through BindNode.
        /// </summary>
        private ILeafNode BindExpression(Expression2 fn, ITreeNode parent, bool isSelectStatement, ResultList<SelectQuery> selectNodes)
        {
            if (fn is ColumnAlias)
            {
                // An alias reference becomes a wSO carrying the alias name from t(); nothing below
                // it is bound.
                return new wSO((ColumnAlias)fn, parent, fn.t());
            }
            else if (fn is ColumnDefinition)
            {
                return BindColumnDefinition(fn, parent, selectNodes);
            }
            else if (fn is AliasedColumn)
            {
                AliasedColumn f = (AliasedColumn)fn;
                ILeafNode resultNode = null;
                // The name is upper-cased once so the string comparisons below match the
                // upper-cased set entries; a null name stays null and fails every set check.
                string fnName = ((Expression2)f).F();
                if (fnName != null)
                {
                    fnName = fnName.ToUpper();
                }

                if (IsAggregateFunction(fnName) || IsWindowFunction(fnName))
                {
                    // An aggregate directly under an expanded parent is a nested aggregate and is
                    // rejected before any node is built.
                    if (parent != null && parent.IsExpanded())
                    {
                        throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Cannot perform an aggregate function on an expression containing an aggregate"));
                    }

                    // A non-null value from F() means the call has an OVER window, which only
                    // names in the window set accept.
                    DerivedSource window = f.F();
                    if (window != null)
                    {
                        if (!IsWindowFunction(fnName))
                        {
                            throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393220, "Window function '" + fnName + "' is not supported."));
                        }

                        // With OVER, a parent must be dirty and neither visible, expanded nor
                        // hidden; the error text ties this to the select list and ORDER BY. A null
                        // parent passes.
                        if (parent != null && !(parent.IsDirty() && !parent.IsVisible() && !parent.IsExpanded() && !parent.IsHidden()))
                        {
                            throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Function with the OVER window is valid only in the SELECT list or in the ORDER BY clause."));
                        }

                        resultNode = new WindowOperator(f, window.W(), parent);
                    }
                    else
                    {
                        // Without OVER, a window-only name throws; a name in both sets is tried as
                        // a single-source call first.
                        if (IsWindowFunction(fnName))
                        {
                            if (!IsAggregateFunction(fnName))
                            {
                                throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Window function '" + fnName + "' requires OVER clause."));
                            }

                            // Only when HasNoSlicedAggregate holds is the single-source shortcut
                            // tried; it needs exactly one referenced query, and that query must
                            // not have a nested source.
                            if (AggregateRewriter.HasNoSlicedAggregate(GetValue()))
                            {
                                SelectQuery firstOrderByNode = FindSingleSource(f, isSelectStatement, selectNodes);
                                if (firstOrderByNode != null && !firstOrderByNode.HasNestedSource())
                                {
                                    // Returns early, so the arguments are not bound under this
                                    // node by the loop further down.
                                    return new wzw(f, parent, firstOrderByNode);
                                }
                            }
                        }

                        // Names starting with the pivot marker get a DefaultValueOperator; every
                        // other aggregate gets an AggregateExpression.
                        resultNode = fnName.StartsWith("_@@@PIVOT_AGGREGATION@@@_") ? (ILeafNode)new DefaultValueOperator(f, parent) : new AggregateExpression(f, parent);
                    }
                }
                else if (StringUtil.NamesEqual(fnName, "_@@@UNPIVOT@@@_"))
                {
                    resultNode = new UnpivotIterator(f, parent);
                }
                else if (StringUtil.NamesEqual(fnName, "_@@@PIVOT@@@_"))
                {
                    resultNode = new PivotOperator(f, parent);
                }
                else if (StringUtil.NamesEqual(fnName, "DISTINCT"))
                {
                    resultNode = new DistinctOperator(f, parent);
                }
                else if (StringUtil.NamesEqual(fnName, NodeRow.t))
                {
                    resultNode = new NodeRow(fnName, parent, GetValue());
                }
                else if (StringUtil.NamesEqual(fnName, ErrorMessages.f))
                {
                    resultNode = new ErrorMessages(fnName, parent, GetValue());
                }
                else
                {
                    // Any other name is handed to the connection's query builder, which decides
                    // whether the call is constant and can be evaluated against one source.
                    ConnectionBase connection = GetValue().GetCurrent();
                    IQueryBuilder builder = connection.rM(GetContext());
                    IExpression function = builder.BuildQuery(f, false);
                    Check.W(function != null);
                    if (function != null && function.IsConstant())
                    {
                        // FindSingleSource binds the arguments with no parent just to learn which
                        // queries they reference; builder.Process then decides whether the call
                        // can be a wzw on that query.
                        SelectQuery firstOrderNode = FindSingleSource(f, isSelectStatement, selectNodes);
                        if (firstOrderNode != null && builder.Process(firstOrderNode, f, false))
                        {
                            return new wzw(f, parent, firstOrderNode);
                        }

                        IExpression aggregateFunction = null;
                        // Probe failures are swallowed so that a missing function reaches the
                        // unsupported-function error below instead of the builder's own exception.
                        try
                        {
                            aggregateFunction = builder.BuildParameter(fnName, 1, null);
                        }
                        catch (System.Exception)
                        {
                        }

                        int argumentCount = f.U().l();
                        // The call is accepted only if GetLength() <= argument count <=
                        // GetPosition(); e.g. with 1 and 3, two arguments pass and four throw.
                        // Accepted calls continue to the node creation below.
                        if (aggregateFunction == null || aggregateFunction.GetLength() > argumentCount || aggregateFunction.GetPosition() < argumentCount)
                        {
                            throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393220, "Statement clause with server-side function is not supported: " + Printer.b().CO(f)));
                        }
                    }
                    else if (IsTimeWindowCall(f))
                    {
                        resultNode = WindowFunctionBase.CreateWindowFunction(f, parent);
                        f = ((WindowFunctionBase)resultNode).GetFunction();
                    }

                    // After the time-window branch above, f is still the same window call, so this
                    // check matches again and the window node is built once more; a plain node is
                    // made only for a call that is no time window.
                    if (IsTimeWindowCall(f))
                    {
                        resultNode = WindowFunctionBase.CreateWindowFunction(f, parent);
                        f = ((WindowFunctionBase)resultNode).GetFunction();
                    }
                    else
                    {
                        resultNode = SqlQueryNode.CreateNode(GetContext(), f, connection, parent);
                    }
                }

                // f may have been replaced by the window node's GetFunction(), so its arguments
                // are the ones bound; each is appended under resultNode with a null floating name.
                foreach (Expression argument in f.U())
                {
                    ILeafNode r = BindNode(argument, null, resultNode, null, isSelectStatement, selectNodes);
                    resultNode.Swap(null, r);
                }

                // Only nodes implementing IMergeNode take partition and ordering terms; a call
                // with OVER whose node is not one has its window terms left unbound.
                if (f.F() != null && resultNode is IMergeNode)
                {
                    BindWindowOrdering(f.F(), (IMergeNode)resultNode, selectNodes);
                }

                return resultNode;
            }
            else
            {
                // A wrapper with an inner expression binds that inner one, keeping the wrapper's
                // t() as the floating name.
                Expression childFunction = fn.Ld();
                if (childFunction != null)
                {
                    return BindNode(childFunction, fn.t(), parent, null, isSelectStatement, selectNodes);
                }
                else if (fn is ColumnReference)
                {
                    // A wildcard whose source alias starts with the nested-query prefix becomes a
                    // NestedQueryNode with ordinal 0; alias or source being null falls through to
                    // a plain column.
                    if (fn is WildcardExpression
                        && fn.TB() != null
                        && fn.TB().GetAlias() != null
                        && fn.TB().GetAlias().StartsWith("NESTED_QUERY_mq1234567890"))
                    {
                        return new SelectBinder.NestedQueryNode(0, fn.F(), fn.TB());
                    }
                    else
                    {
                        return new wSL(fn, parent, fn.TB());
                    }
                }
                else
                {
                    // Any other expression kind cannot be bound, and the error names it by F().
                    throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393220, "Not supported clause: " + fn.F()));
                }
            }
        }

        /// <summary>
        /// Binds a column definition as a placeholder holding one LIKE predicate built from W() and
        /// R(); t() being true switches it to NOT LIKE.
        /// </summary>
        private ILeafNode BindColumnDefinition(Expression2 column, ITreeNode parent,
            ResultList<SelectQuery> selectNodes)
        {
            ColumnDefinition definition = (ColumnDefinition)column;
            ConnectionBase connection = GetValue().GetCurrent();
            ILeafNode placeholder = SqlQueryNode.CreateNode(GetContext(), column, connection, parent);
            BinaryExpression val = new BinaryExpression(definition.W(), definition.t() ? ConditionOperator.NotLike : ConditionOperator.Like, definition.R());
            // BindPredicate returns a FilterPredicate2 for every BinaryExpression, so the cast
            // holds.
            FilterPredicate2 resultNode = (FilterPredicate2)this.BindPredicate(val, null, placeholder, null, false, selectNodes);
            placeholder.Swap(null, resultNode);
            return placeholder;
        }

        /// <summary>
        /// Binds a window's partition terms p() and ordering items R() under resultNode, merging
        /// the partition into the ordering when both are given.
        /// </summary>
        private void BindWindowOrdering(DerivedSource function, IMergeNode resultNode, ResultList<SelectQuery> selectNodes)
        {
            ExpressionList<Expression> args = function.p();
            ExpressionList<OrderItem> named = function.R();
            // Checked only for a node not yet ready and when both lists have the same nonzero
            // length; e.g. PARTITION BY a, b ORDER BY a, b with no sort directions counts as the
            // same partition.
            if (!resultNode.IsReady() && named != null && named.l() > 0 && args != null && args.l() == named.l())
            {
                bool samePartition = true;
                for (int index = 0; index < named.l(); index++)
                {
                    OrderItem item = named.t(index);
                    // An explicit direction on any item means the ordering adds information, so
                    // the lists are kept apart.
                    if (item.b() != SortDirection.None)
                    {
                        samePartition = false;
                        break;
                    }

                    Expression arg = args.t(index);
                    Expression key = item.X();
                    if (!(arg is Expression2 && key is Expression2))
                    {
                        samePartition = false;
                        break;
                    }

                    Expression2 argExpression = (Expression2)arg;
                    Expression2 keyExpression = (Expression2)key;
                    // Both the F() and N() names must match position by position; the first
                    // mismatch stops the check.
                    if (!StringUtil.NamesEqual(argExpression.F(), keyExpression.F()))
                    {
                        samePartition = false;
                        break;
                    }

                    if (!StringUtil.NamesEqual(argExpression.N(), keyExpression.N()))
                    {
                        samePartition = false;
                        break;
                    }
                }

                if (samePartition)
                {
                    // A matching ordering repeats the partition, so it is dropped and only the
                    // partition terms are bound.
                    named = null;
                }
            }

            if (named != null && named.l() > 0 && args != null)
            {
                // Walks the partition terms from last to first, passing each to named.S at index 0
                // wrapped in an OrderItem without a direction.
                int index = args.l() - 1;
                while (index >= 0)
                {
                    Expression arg = args.t(index);
                    named.S(0, new OrderItem(arg, SortDirection.None, true, true));
                    index--;
                }
            }

            // With complex passed as true the call returns true whenever either list is non-empty
            // and false when both are empty; that result replaces complexOrdering.
            complexOrdering = BindGroupingAndOrdering(args, named, selectNodes, null, resultNode, true);
        }

        /// <summary>
        /// Finds the one query a call's arguments refer to: the single referenced owner, or the
        /// only select node when the arguments name no column; otherwise null.
        /// </summary>
        private SelectQuery FindSingleSource(AliasedColumn fn, bool isSelectStatement,
            ResultList<SelectQuery> selectNodes)
        {
            PropertyDictionary<string, SelectQuery> allReferencedVariables = new PropertyDictionary<string, SelectQuery>();
            foreach (Expression arg in fn.U())
            {
                // Arguments are bound with no parent just to read their column owners; these bound
                // nodes are not attached anywhere.
                ILeafNode argParent = BindNode(arg, fn.t(), null, null, isSelectStatement, selectNodes);
                CollectReferencedQueries(argParent, allReferencedVariables);
            }

            // Owner aliases are upper-cased keys, so the same alias in different case counts once;
            // the map's Y() must be 1 for a single owner.
            if (allReferencedVariables.Y() == 1)
            {
                foreach (SelectQuery node in allReferencedVariables.N())
                {
                    return node;
                }
            }

            // Column-free arguments, such as constants, belong to the statement's only query when
            // there is exactly one.
            if (allReferencedVariables.Y() == 0 && selectNodes.ra() == 1)
            {
                return selectNodes.LB(0);
            }

            return null;
        }

        /// <summary>
        /// Depth-first, children before the node itself; each column's owner is stored under its
        /// upper-cased alias, skipping null aliases and ColumnRef2.cnz.
        /// </summary>
        private void CollectReferencedQueries(ITreeNode oneNode, PropertyDictionary<string, SelectQuery> variablesMap)
        {
            if (oneNode.GetChildren() != null)
            {
                foreach (ITreeNode arg in oneNode.GetChildren())
                {
                    CollectReferencedQueries(arg, variablesMap);
                }
            }

            if (oneNode is ColumnExpression2)
            {
                SelectQuery columnQualifier = ((ColumnExpression2)oneNode).GetNodeOwner();
                if (columnQualifier != null)
                {
                    string nodeKey = columnQualifier.GetAlias();
                    if (nodeKey != null && !StringHelper.F(nodeKey, ColumnRef2.cnz))
                    {
                        variablesMap.W(nodeKey.ToUpper(), columnQualifier);
                    }
                }
            }
        }

        /// <summary>
        /// Binds a condition: AND/OR, comparison, NOT and subquery forms each get their own node
        /// with their operands bound beneath it; any other form throws.
        /// </summary>
        private ILeafNode BindPredicate(PredicateNode call, string functionName, ITreeNode floatingParent, TableSource clause, bool isSelectStatement,
                      ResultList<SelectQuery> selectNodes)
        {
            if (call is LogicalCondition)
            {
                LogicalNode logicalNode = new LogicalNode((LogicalCondition)call, floatingParent, clause, isSelectStatement);
                // Left and right are bound with the logical node as parent and set with R and p;
                // the clause is not passed down to them.
                logicalNode.R(this.BindNode(((LogicalCondition)call).GetLeft(), null, logicalNode, null, isSelectStatement, selectNodes));
                logicalNode.p(this.BindNode(((LogicalCondition)call).GetRight(), null, logicalNode, null, isSelectStatement, selectNodes));
                return logicalNode;
            }
            else if (call is BinaryExpression)
            {
                FilterPredicate2 comparisonNode = new FilterPredicate2((BinaryExpression)call, floatingParent, clause, isSelectStatement);
                Expression left = ((BinaryExpression)call).U();
                Expression right = ((BinaryExpression)call).N();
                // A comparison missing one side gets the Boolean literal true there; with both
                // missing, BindNode replaces each null with a literal built from SqlValue.F().
                if (left == null && right != null)
                {
                    left = new VariableExpression(ValueKind.Boolean, "true");
                }

                if (right == null && left != null)
                {
                    right = new VariableExpression(ValueKind.Boolean, "true");
                }

                ILeafNode leftNode = this.BindNode(left, null, comparisonNode, null, isSelectStatement, selectNodes);
                ILeafNode rightNode = this.BindNode(right, null, comparisonNode, null, isSelectStatement, selectNodes);
                comparisonNode.R(leftNode);
                comparisonNode.p(rightNode);
                return comparisonNode;
            }
            else if (call is WrapperNode)
            {
                NotOperator2 notNode = new NotOperator2((WrapperNode)call, floatingParent, clause, isSelectStatement);
                // Unlike the logical and comparison branches, the clause is passed on to the
                // negated operand.
                notNode.Swap(null, this.BindNode(((WrapperNode)call).E(), null, notNode, clause, isSelectStatement, selectNodes));
                return notNode;
            }
            else if (call is TerminalCondition)
            {
                ColumnSetNode source = ((TerminalCondition)call).GetSource();
                // The subquery is bound first by its own binder so its output columns are known
                // before the wtM node is built around a ProcedureCall for it.
                ResultList<wSY> columns = BindSubqueryColumns(source, selectNodes);
                ProcedureCall subqueryCall = new ProcedureCall(source);
                ILeafNode existsNode = new wtM(columns, subqueryCall, functionName, floatingParent,
                    isSelectStatement, this.session, GetValue());
                return existsNode;
            }
            else
            {
                throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393220, "Expression is not supported by condition clause: " + call.ToString()));
            }
        }

        /// <summary>
        /// Binds a subquery with a nested SelectBinder into a fresh model and returns its columns
        /// that come from queries of the outer statement, each wrapped in a wSY.
        /// </summary>
        private ResultList<wSY> BindSubqueryColumns(ColumnSetNode caseStatement,
                           ResultList<SelectQuery> selectNodes)
        {
            // The nested binder has a null parent and shares the cursor and session; its Bind call
            // fills subqueryModel.
            SelectBinder subqueryBinder = new SelectBinder(GetValue(), this.session, caseStatement, null);
            IWorkspaceModel subqueryModel = new wSQ(GetValue());
            subqueryBinder.Bind(subqueryModel);
            PropertyDictionary<string, SelectQuery> namedNodes = new PropertyDictionary<string, SelectQuery>();
            // Collects the subquery's own queries along the GetWhere().V() chain from Tv(), keyed
            // by lower-cased alias; queries without an alias are left out.
            for (SelectQuery namedNode = caseStatement.Tv(); namedNode != null; namedNode = namedNode.GetWhere() == null ? null : namedNode.GetWhere().V())
            {
                string columnName = namedNode.GetAlias();
                if (!StringUtil.IsNullOrEmpty(columnName))
                {
                    namedNodes.W(namedNode.GetAlias().ToLower(), namedNode);
                }
            }

            ResultList<wSY> resultColumns = new ResultList<wSY>();
            foreach (SelectQuery queryNode in selectNodes)
            {
                string name = queryNode.GetAlias();
                if (!StringUtil.IsNullOrEmpty(name))
                {
                    name = name.ToLower();
                }

                // An outer query whose alias and name both match one of the subquery's own queries
                // is skipped, since its columns belong to the subquery itself.
                if (namedNodes.ContainsKey(name))
                {
                    SelectQuery matchingNode = namedNodes.Y(name);
                    if (StringUtil.NamesEqual(queryNode.GetName(), matchingNode.GetName()))
                    {
                        continue;
                    }
                }

                // Looked up with the original alias, not the lower-cased one used for the key
                // check.
                ResultList<ColumnExpression2> resolvedColumns = subqueryModel.GetModelByName(queryNode.GetAlias());
                foreach (ColumnExpression2 c in resolvedColumns)
                {
                    resultColumns.Add(new wSY(c));
                }
            }

            ResultList<wSY> result = resultColumns;
            return result;
        }

        /// <summary>
        /// Guarantees each select inside a subquery has a source query: a SelectNode without Tv()
        /// gets one built from the name "#dummy", and both sides of a join are handled recursively.
        /// </summary>
        private void EnsureSource(ColumnSetNode elem)
        {
            if (elem is SelectNode)
            {
                if (elem.Tv() == null)
                {
                    elem.iM(SelectQuery.StartBuilder("#dummy").S());
                }
            }
            else if (elem is JoinNode)
            {
                JoinNode join = (JoinNode)elem;
                EnsureSource(join.t());
                EnsureSource(join.E());
            }
        }

        /// <summary>
        /// Central dispatcher: every expression kind the binder supports is routed here to the
        /// matching Bind method or node type; unknown kinds throw.
        /// </summary>
        private ILeafNode BindNode(Expression cnd, string floatingName, ITreeNode father, TableSource clause, bool isSelectStatement, ResultList<SelectQuery> selectNodes)
        {
            if (cnd == null)
            {
                // A missing expression is bound as the literal from SqlValue.F(), so callers may
                // pass null operands.
                cnd = new VariableExpression(SqlValue.F());
            }

            if (cnd is Expression2)
            {
                return this.BindExpression((Expression2)cnd, father, isSelectStatement, selectNodes);
            }
            else if (cnd is PredicateNode)
            {
                return BindPredicate((PredicateNode)cnd, floatingName, father, clause, isSelectStatement, selectNodes);
            }
            else if (cnd is QzY)
            {
                QzY select = (QzY)cnd;
                // This kind is bound as a string literal of its D() text.
                VariableExpression c = new VariableExpression(ValueKind.String, select.D());
                return new GeneratedColumn(c, father, floatingName);
            }
            else if (cnd is VariableExpression)
            {
                VariableExpression l = (VariableExpression)cnd;
                return new GeneratedColumn(l, father, floatingName);
            }
            else if (cnd is BinaryOperator)
            {
                BinaryOperator cs = (BinaryOperator)cnd;
                return this.BindBinaryOperator(cs, floatingName, father, isSelectStatement, selectNodes);
            }

            if (cnd is ProcedureCall)
            {
                ColumnSetNode right = ((ProcedureCall)cnd).N();
                // Only select or join subqueries are bound here; any other ProcedureCall falls
                // through and is rejected unless it is an ArgumentHolder.
                if ((right is SelectNode) || (right is JoinNode))
                {
                    this.EnsureSource(right);
                    // Under a complex comparison the subquery becomes a key-slice source: a single
                    // dependent from Th() gives KeySliceSource, any other count
                    // MultiKeySliceSource.
                    bool selectFather = father != null && (father is FilterPredicate2) && ((FilterPredicate2)father).IsComplexCriteria();
                    if (selectFather)
                    {
                        CacheRequest cache = GetValue().GetRoot();
                        KeySliceSource.SliceEligibility eligibility = new KeySliceSource.SliceEligibility(cache, selectNodes);
                        int dependentCount = right.Th().l();
                        return dependentCount == 1
                            ? (ILeafNode)new KeySliceSource((ProcedureCall)cnd, floatingName, (FilterPredicate2)father, isSelectStatement, this.session, GetValue(), eligibility)
                            : new MultiKeySliceSource((ProcedureCall)cnd, floatingName, (FilterPredicate2)father, isSelectStatement, this.session, GetValue(), eligibility, dependentCount);
                    }

                    ResultList<wSY> resultColumns = BindSubqueryColumns(right, selectNodes);
                    // A subquery that exposes no outer columns is treated as a plain filter.
                    if (resultColumns == null || resultColumns.ra() == 0)
                    {
                        return new SubqueryFilter((ProcedureCall)cnd, floatingName, father, isSelectStatement, this.session, GetValue());
                    }

                    // The first flag given to wtL is true exactly when the subquery has a parent
                    // node.
                    bool updates = father == null;
                    ILeafNode biDirect = new wtL(!updates, resultColumns, (ProcedureCall)cnd, floatingName, father, isSelectStatement, this.session, GetValue());
                    return biDirect;
                }
            }

            if (cnd is ArgumentHolder)
            {
                return this.BindArguments((ArgumentHolder)cnd, floatingName, father, clause, isSelectStatement, selectNodes);
            }
            else
            {
                throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393220, "Expression is not supported: " + cnd.ToString()));
            }
        }

        /// <summary>
        /// Binds each argument of the holder under one InSubqueryCriteria node, passing the
        /// floating name and clause to every argument.
        /// </summary>
        private ILeafNode BindArguments(ArgumentHolder f, string floatingName, ITreeNode parent, TableSource clause, bool isSelectStatement,
                      ResultList<SelectQuery> selectNodes)
        {
            Expression[] args = f.X();
            InSubqueryCriteria all = new InSubqueryCriteria(parent);
            foreach (Expression a in args)
            {
                all.Swap(null, this.BindNode(a, floatingName, all, clause, isSelectStatement, selectNodes));
            }

            return all;
        }

        /// <summary>
        /// Rewrites an operator as a call named "EXPR" whose arguments are the operator text b() as
        /// a string literal, then E() and Y(); BindExpression handles it through the query-builder
        /// branch, since "EXPR" is in neither function set.
        /// </summary>
        private ILeafNode BindBinaryOperator(BinaryOperator operation, string floatingName, ITreeNode parent, bool isSelectStatement,
                      ResultList<SelectQuery> selectNodes)
        {
            ExpressionList<Expression> argsList = new ExpressionList<Expression>();
            argsList.Add(new VariableExpression(ValueKind.String, operation.b()));
            argsList.Add(operation.E());
            argsList.Add(operation.Y());
            ILeafNode placeholder = this.BindExpression(new AliasedColumn("EXPR", floatingName, argsList), parent, isSelectStatement, selectNodes);
            return placeholder;
        }

        /// <summary>
        /// Returns the column leaves under node, children first; when topList is given, a column
        /// that names a select item by label or by 1-based position is replaced by that item, bound
        /// in its place.
        /// </summary>
        protected ResultList<ColumnExpression2> ResolveOrderByColumns(ITreeNode node, ExpressionList<Expression2> topList, TableSource clause, bool isSelectStatement,
                             ResultList<SelectQuery> selectNodes)
        {
            ResultList<ColumnExpression2> qualifiedColumns = new ResultList<ColumnExpression2>();
            // A null node yields an empty list, so callers can pass unbound or optional trees.
            if (node == null)
            {
                return qualifiedColumns;
            }

            ResultList<ILeafNode> children = node.GetChildren();
            if (children != null)
            {
                ILeafNode[] array = children.Y(typeof(ILeafNode));
                foreach (ILeafNode child in array)
                {
                    qualifiedColumns.c((System.Collections.Generic.ICollection<ColumnExpression2>)this.ResolveOrderByColumns(child, topList, clause, isSelectStatement, selectNodes));
                }
            }

            // wtM nodes are excluded even though they are ColumnExpression2, so their subquery
            // columns are not collected here.
            if (node is ColumnExpression2 && !(node is wtM))
            {
                ColumnExpression2 column = (ColumnExpression2)node;
                // -1 means do not replace
                int foundPosition = -1;
                if (topList != null && column.IsDirty())
                {
                    // A positional reference must be a root column directly below the top node
                    // whose expression is an integer constant.
                    if (column.IsRoot())
                    {
                        ITreeNode fat = column.Copy();
                        if (fat != null && fat.Copy() == null)
                        {
                            Expression fatExp = column.GetNodeA();
                            if (fatExp != null && fatExp.Tw())
                            {
                                SqlValue s = fatExp.Ta();
                                if (s != null && s.c() == ValueKind.Integer)
                                {
                                    foundPosition = s.F(-1);
                                }
                            }
                        }

                        if (foundPosition >= 0)
                        {
                            // Position numbers are 1-based: with three select items, 0 and 4
                            // throw, and 2 becomes index 1.
                            if (foundPosition == 0 || (foundPosition > topList.l()))
                            {
                                throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "The ORDER BY position number " + (foundPosition) + " is out of range of the number of items in the select list."));
                            }

                            foundPosition--;
                        }
                    }
                }

                // Columns without a position are matched to select items by label if they are
                // dirty, visible or hidden.
                if (foundPosition < 0 &&
                    (column.IsDirty() || column.IsVisible() || column.IsHidden()))
                {
                    foundPosition = this.FindSelectPosition(column, topList);
                }

                if (foundPosition >= 0)
                {
                    Expression2 topNode = topList.t(foundPosition);
                    ITreeNode fat = node.Copy();
                    // The select item is bound under the column's Copy() node and swapped in where
                    // the column stood.
                    ILeafNode byClause = BindNode(topNode, topNode.t(), fat, clause, isSelectStatement, selectNodes);
                    if (fat != null)
                    {
                        fat.Swap(column, byClause);
                    }

                    // The replacement is scanned again with a null topList, so its own columns are
                    // collected but never substituted again.
                    return this.ResolveOrderByColumns(byClause, null, clause, isSelectStatement, selectNodes);
                }

                qualifiedColumns.Add(column);
            }

            return qualifiedColumns;
        }

        private SelectQuery RewriteQuery(QueryNode statement, SelectQuery node)
        {
            SelectQuery result = this.RewriteCombinedItem(statement, node);
            return result;
        }

        private void BindOrdering(QueryNode statement, ResultList<SelectQuery> selectNodes)
        {
            complexOrdering = this.BindGroupingAndOrdering(SourcesOf(statement), TermsOf(statement), selectNodes, PredicatesOf(statement), null, complexOrdering);
        }

        private ExpressionList<Expression> SourcesOf(QueryNode statement)
        {
            ExpressionList<Expression> result = GetFromSources(statement);
            return result;
        }

        private ExpressionList<OrderItem> TermsOf(QueryNode statement)
        {
            ExpressionList<OrderItem> result = GetGroupingTerms(statement);
            return result;
        }

        private ExpressionList<Expression2> PredicatesOf(QueryNode statement)
        {
            ExpressionList<Expression2> result = GetWherePredicates(statement);
            return result;
        }

        private void BindItems(QueryNode statement, ResultList<SelectQuery> selectNodes)
        {
            BindSelectItems(statement, selectNodes);
        }

        private void ApplyHints(QueryNode statement, IWorkspaceModel resultStruct)
        {
            this.ApplyQueryHints(statement, resultStruct);
        }

        private void ExpandOutputs(ResultList<SelectQuery> selectNodes)
        {
            if (selectNodes.ra() > 0)
            {
                this.ExpandOutputChain(selectNodes);
            }
        }

        private void BindAggregates(IWorkspaceModel resultStruct, ResultList<SelectQuery> selectNodes)
        {
            this.BindAggregateColumns(resultStruct, selectNodes);
        }

        private void CollectFilters(IWorkspaceModel resultStruct, ResultList<SelectQuery> selectNodes)
        {
            ResultList<FilterPredicate> filters = this.CollectNestedFilters(selectNodes, null);
            resultStruct.SetModelSources(filters);
        }

        private void BindSources(QueryNode statement, ResultList<SelectQuery> selectNodes)
        {
            this.BindSourceColumns(statement.Th(), selectNodes);
        }

        /// <summary>
        /// Finds the select item whose t() name matches the column's label, returning -1 if none;
        /// owner aliases settle ties, and a second unqualified match is ambiguous.
        /// </summary>
        private int FindSelectPosition(ColumnExpression2 column, ExpressionList<Expression2> topList)
        {
            if (topList == null)
            {
                return -1;
            }

            string columnLabel = column.GetLabel();
            SelectQuery columnOwner = column.GetNodeOwner();
            string ownerAlias = columnOwner == null ? null : columnOwner.GetAlias();
            int index = -1;
            int foundPosition = -1;
            foreach (Expression2 item in topList)
            {
                index++;
                if (!StringUtil.NamesEqual(columnLabel, item.t()))
                {
                    continue;
                }

                // When both sides carry aliases they must match: equal aliases return at once,
                // different ones skip the item. E.g. b.id against items a.id, b.id returns 1.
                if (ownerAlias != null)
                {
                    SelectQuery itemSource = item.TB();
                    if (itemSource != null)
                    {
                        string itemAlias = itemSource.GetAlias();
                        if (!StringUtil.IsNullOrEmpty(itemAlias))
                        {
                            if (StringUtil.NamesEqual(itemAlias, ownerAlias))
                            {
                                return index;
                            }

                            continue;
                        }
                    }
                }

                // A label-only match after an earlier one throws; e.g. unqualified id against a.id
                // and b.id is ambiguous.
                if (foundPosition >= 0)
                {
                    ThrowAmbiguousColumn(columnLabel, columnOwner);
                }

                foundPosition = index;
            }

            return foundPosition;
        }

        /// <summary>
        /// Binds grouping terms and ordering items into OrderedWindow nodes and returns whether the
        /// ordering is complex: it cannot be met by reordering the grouping terms, or it uses
        /// expanded or new columns.
        /// </summary>
        private bool BindGroupingAndOrdering(ExpressionList<Expression> groupTerms, ExpressionList<OrderItem> orderItems, ResultList<SelectQuery> selectNodes, ExpressionList<Expression2> selectList, IMergeNode window, bool complex)
        {
            // With both lists empty nothing is bound and false is returned, even if complex was
            // true.
            if (!((groupTerms != null && groupTerms.l() != 0) || (orderItems != null && orderItems.l() != 0)))
            {
                return false;
            }

            ResultList<ColumnExpression2> orderColumns = null;
            OrderedWindow orderWindow = null;
            PropertyDictionary<ITreeNode, OrderItem> itemsByNode = null;
            bool result = complex;
            if (orderItems != null && orderItems.l() > 0)
            {
                itemsByNode = new PropertyDictionary<ITreeNode, OrderItem>();
                orderWindow = new OrderedWindow(null, orderItems, window);
                orderWindow.SetKeyMap(itemsByNode);
                foreach (OrderItem item in orderItems)
                {
                    ILeafNode itemNode = BindNode(item.X(), null, orderWindow, null, false, selectNodes);
                    orderWindow.Swap(null, itemNode);
                    // itemsByNode, set on orderWindow as its key map, keeps each bound node's
                    // OrderItem so its sort options are known after the node is resolved.
                    itemsByNode.W(itemNode, item);
                }

                // First pass substitutes select-list references and registers the columns; the
                // second pass reads the substituted tree to test each column.
                orderColumns = this.ResolveOrderByColumns(orderWindow, selectList, null, false, selectNodes);
                foreach (ColumnExpression2 column in orderColumns)
                {
                    ExpandSelectItem(column, selectNodes);
                }

                orderColumns = this.ResolveOrderByColumns(orderWindow, null, null, false, selectNodes);
                foreach (ColumnExpression2 column in orderColumns)
                {
                    if (column.IsExpanded() || column.IsNew())
                    {
                        result = true;
                        break;
                    }
                }
            }

            ResultList<ColumnExpression2> groupColumns = null;
            OrderedWindow groupWindow = null;
            if (groupTerms != null && groupTerms.l() > 0)
            {
                // The group window receives the ordering items only while the ordering is still
                // simple.
                groupWindow = new OrderedWindow(groupTerms, result ? null : orderItems, window);
                foreach (Expression term in groupTerms)
                {
                    ILeafNode termNode = BindNode(term, null, groupWindow, null, false, selectNodes);
                    groupWindow.Swap(null, termNode);
                }

                groupColumns = this.ResolveOrderByColumns(groupWindow, selectList, null, false, selectNodes);
                foreach (ColumnExpression2 column in groupColumns)
                {
                    ExpandSelectItem(column, selectNodes);
                }

                groupColumns = this.ResolveOrderByColumns(groupWindow, null, null, false, selectNodes);
            }

            // For a plain, simple ordering every ordering node must match a grouping term; e.g.
            // GROUP BY a, b ORDER BY b, a moves a then b to the front, leaving the grouping as b,
            // a and the result false.
            if (window == null && !result && orderColumns != null && groupColumns != null)
            {
                ResultList<ILeafNode> orderNodes = orderWindow.GetChildren();
                ResultList<ILeafNode> groupNodes = groupWindow.GetChildren();
                for (int orderIndex = orderNodes.ra() - 1; orderIndex >= 0; orderIndex--)
                {
                    ILeafNode orderNode = orderNodes.LB(orderIndex);
                    bool matched = false;
                    for (int groupIndex = 0; groupIndex < groupNodes.ra(); groupIndex++)
                    {
                        ILeafNode groupNode = groupNodes.LB(groupIndex);
                        if (orderNode.Matches(groupNode, GetValue()))
                        {
                            groupWindow.MoveToFront(groupNode);
                            // A matched ordering node duplicates a grouping term, so its columns
                            // are removed from columnMap and its key from the order window.
                            foreach (ColumnExpression2 column in this.ResolveOrderByColumns(orderNode, null, null, false, selectNodes))
                            {
                                columnMap.RemoveColumnNode(column);
                            }

                            orderWindow.RemoveKey(orderNode);
                            matched = true;
                            break;
                        }
                    }

                    if (!matched)
                    {
                        // One ordering node without a grouping match makes the whole ordering
                        // complex, and the remaining nodes are left unchecked.
                        result = true;
                        break;
                    }
                }
            }

            // For a window function both windows are attached to its node, grouping first.
            if (window != null)
            {
                if (groupWindow != null)
                {
                    window.Swap(null, groupWindow);
                }

                if (orderWindow != null)
                {
                    window.Swap(null, orderWindow);
                }
            }

            return result;
        }

        /// <summary>
        /// Binds one condition with no parent node, then resolves its columns against selectList,
        /// substituting select items when a list is given, and registers each column.
        /// </summary>
        private void BindCondition(PredicateNode condition, ResultList<SelectQuery> selectNodes, TableSource clause, bool isSelectStatement, ExpressionList<Expression2> selectList)
        {
            if (condition == null)
            {
                return;
            }

            ITreeNode conditionNode = BindNode(condition, null, null, clause, isSelectStatement, selectNodes);
            ResultList<ColumnExpression2> columns = this.ResolveOrderByColumns(conditionNode, selectList, clause, isSelectStatement, selectNodes);
            foreach (ColumnExpression2 column in columns)
            {
                ExpandSelectItem(column, selectNodes);
            }
        }

        /// <summary>
        /// Sorts every registered column into group, order and having sets by its flags, rejects
        /// stars and aggregates where they are not allowed, then checks each set against the
        /// grouping.
        /// </summary>
        private static void ValidateGrouping(ComparerSortedMap<string, ICountedList> columns, IWriterCursor cursor)
        {
            bool hasAggregate = false;
            System.Collections.Generic.HashSet<ILeafNode> groupNodes = new System.Collections.Generic.HashSet<ILeafNode>();
            System.Collections.Generic.HashSet<ILeafNode> orderNodes = new System.Collections.Generic.HashSet<ILeafNode>();
            System.Collections.Generic.HashSet<ILeafNode> havingNodes = new System.Collections.Generic.HashSet<ILeafNode>();
            foreach (ICountedList list in columns.Values)
            {
                foreach (ColumnExpression2 column in list.GetItems())
                {
                    if (column.IsExpanded())
                    {
                        hasAggregate = true;
                    }

                    if (StringUtil.NamesEqual(column.GetNodeText(), "*"))
                    {
                        // A star with children or the visible flag is rejected outright.
                        if (column.HasChildren() || column.IsVisible())
                        {
                            ThrowStarNotAllowed(column);
                        }

                        if (column.IsExpanded())
                        {
                            ITreeNode top = column;
                            while (top.Copy() != null)
                            {
                                top = top.Copy();
                            }

                            // An expanded star is accepted only when the top of its Copy() chain
                            // is not expanded or is checked.
                            if (top.IsExpanded() && !((IFlaggedNode)top).IsChecked())
                            {
                                ThrowStarNotAllowed(column);
                            }
                        }
                    }

                    if (column.IsVisible())
                    {
                        if (column.IsExpanded())
                        {
                            throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Cannot use an aggregate in GROUP BY clause"));
                        }

                        // New columns are left out of the grouping set.
                        if (!column.IsNew())
                        {
                            AddOutermostNode(column, groupNodes);
                        }
                    }
                    else if (column.IsDirty())
                    {
                        if (!column.IsNew())
                        {
                            AddOutermostNode(column, orderNodes);
                        }
                    }
                    else if (!(column.IsExpanded() || column.IsRoot()))
                    {
                        if (column.IsHidden())
                        {
                            AddOutermostNode(column, havingNodes);
                        }
                    }
                }
            }

            // Order columns are checked only if the statement aggregates or groups; having columns
            // are always checked.
            if (hasAggregate || groupNodes.Count > 0)
            {
                CheckGrouped(orderNodes, groupNodes, "ORDER BY", cursor);
            }

            CheckGrouped(havingNodes, groupNodes, "HAVING", cursor);
        }

        /// <summary>
        /// Throws for the first node in missingNodes that is not expanded or new and contains a
        /// part not covered by groupNodes.
        /// </summary>
        private static void CheckGrouped(System.Collections.Generic.HashSet<ILeafNode> missingNodes, System.Collections.Generic.HashSet<ILeafNode> groupNodes, string place, IWriterCursor cursor)
        {
            foreach (ILeafNode missingNode in missingNodes)
            {
                if (missingNode.IsExpanded())
                {
                    continue;
                }

                if (missingNode.IsNew())
                {
                    continue;
                }

                ITreeNode notGood = FindGroupedAncestor(missingNode, groupNodes, cursor);
                if (notGood != null)
                {
                    // When the uncovered part is the node itself the expression text is left
                    // empty, which selects the shorter message.
                    ThrowNotInGroupBy(notGood.GetKey(), (object)missingNode == (object)notGood ? "" : missingNode.GetKey(), place);
                }
            }
        }

        /// <summary>
        /// Returns the first part of node that matches no grouped node, or null if it is covered;
        /// e.g. for a + b grouped by a, a matches and b, having no children list, is returned.
        /// </summary>
        internal static ITreeNode FindGroupedAncestor(ITreeNode node, System.Collections.Generic.HashSet<ILeafNode> groupList, IWriterCursor cursor)
        {
            foreach (ILeafNode grouped in groupList)
            {
                if (node.Matches(grouped, cursor))
                {
                    return null;
                }
            }

            // A node whose Copy() is a subquery condition counts as covered.
            if (node.Copy() != null && node.Copy() is SubqueryConditionBase)
            {
                return null;
            }

            ResultList<ILeafNode> args = node.GetChildren();
            if (args == null)
            {
                return node;
            }

            foreach (ITreeNode arg in args)
            {
                // Root and expanded children are not searched.
                if (arg.IsRoot())
                {
                    continue;
                }

                if (arg.IsExpanded())
                {
                    continue;
                }

                ITreeNode missingId = FindGroupedAncestor(arg, groupList, cursor);
                if (missingId != null)
                {
                    return missingId;
                }
            }

            return null;
        }

        /// <summary>
        /// Climbs the Copy() chain while it stays on leaf nodes and stores the last node that still
        /// had a Copy(); e.g. for col, then expr, then top with no Copy(), expr is stored.
        /// </summary>
        private static void AddOutermostNode(ColumnExpression2 node,
            System.Collections.Generic.HashSet<ILeafNode> colsHash)
        {
            ILeafNode lastRightChild = node;
            ITreeNode fat = lastRightChild;
            while (fat is ILeafNode && fat.Copy() != null)
            {
                lastRightChild = (ILeafNode)fat;
                fat = fat.Copy();
            }

            colsHash.Add(lastRightChild);
        }

        /// <summary>
        /// Returns the map's cached grouping, which RemoveColumnNode resets.
        /// </summary>
        private ComparerSortedMap<string, ICountedList> GroupedColumns()
        {
            ComparerSortedMap<string, ICountedList> key = columnMap.GetGroupedColumns();
            return key;
        }

        /// <summary>
        /// Adds one time-slice bound to a condition: the start column with &gt;= for the left
        /// bound, the end column with &lt;= for the right; a null slice value leaves the condition
        /// unchanged.
        /// </summary>
        private PredicateNode AddSliceCondition(PredicateNode left, TimeSpanSlicer rule, bool isLeft)
        {
            DateValue right = isLeft ? rule.GetRowSlices() : rule.GetColumnSlices();
            if (right == null)
            {
                return left;
            }

            string collection;
            ConditionOperator compType;
            if (isLeft)
            {
                collection = rule.GetStartTime();
                compType = ConditionOperator.GreaterOrEqual;
            }
            else
            {
                collection = rule.GetEndTime();
                compType = ConditionOperator.LessOrEqual;
            }

            SelectQuery node = rule.GetSliceMode();
            int valueType;
            // The value kind for the literal follows the slice's ct() result: 0, 1, or anything
            // else.
            switch (right.ct())
            {
                case 0:
                    valueType = 6;
                    break;
                case 1:
                    valueType = 5;
                    break;
                default:
                    valueType = 17;
                    break;
            }

            VariableExpression convert = new VariableExpression(new SqlValue(valueType, right, (FormatOptions)null));
            BinaryExpression newCnd = new BinaryExpression(new ColumnReference(node, collection), compType, new ColumnAlias(convert));
            // The same literal object used in the comparison is also given to the rule through
            // AddFilter.
            rule.AddFilter(convert);
            PredicateNode newLeft;
            // An existing condition is joined to the new bound with AND; with none, the bound
            // stands alone.
            if (left != null)
            {
                newLeft = new LogicalCondition(left, LogicalOperator.And, newCnd);
            }
            else
            {
                newLeft = newCnd;
            }

            return newLeft;
        }

        /// <summary>
        /// Adds both bounds for every rule from the cursor path's Y(), in rule order; with no rules
        /// the condition is returned unchanged.
        /// </summary>
        private PredicateNode AddSliceConditions(PredicateNode cond, IWriterCursor cursor)
        {
            ResultList<TimeSpanSlicer> rules = cursor.GetPath().Y();
            if (rules != null)
            {
                foreach (TimeSpanSlicer rule in rules)
                {
                    cond = AddSliceCondition(cond, rule, true);
                    cond = AddSliceCondition(cond, rule, false);
                }
            }

            PredicateNode result = cond;
            return result;
        }

        /// <summary>
        /// Order matters: ExpandOutputs needs selectNodes to hold one query and appends the chain
        /// that later steps bind against, and CollectFilters runs last, once all columns are
        /// registered.
        /// </summary>
        protected override ResultList<SelectQuery> CreateKeys(IWorkspaceModel reference, QueryNode table)
        {
            ResultList<SelectQuery> selectNodes = base.CreateKeys(reference, table);
            ExpandOutputs(selectNodes);
            BindSources(table, selectNodes);
            this.BindCondition(AddSliceConditions(table.Tf(), reference.GetModelRoot()), selectNodes, null, false, null);
            BindOrdering(table, selectNodes);
            BindItems(table, selectNodes);
            this.ApplyHints(table, reference);
            BindAggregates(reference, selectNodes);
            CollectFilters(reference, selectNodes);
            ResultList<SelectQuery> result = selectNodes;
            return result;
        }

        /// <summary>
        /// The column map is cleared together with the children so a reused binder does not carry
        /// over registered columns.
        /// </summary>
        protected override void ClearChildrenList(ResultList<IVisitable<IWriterCursor>> parents)
        {
            base.ClearChildrenList(parents);
            columnMap.Clear();
        }

        /// <summary>
        /// Merges first so validation and the model see this binder's columns together with any
        /// merged in.
        /// </summary>
        protected override void ApplyAt(int position, IWorkspaceModel root)
        {
            MergeColumnMaps(va() == null ? null : ((SelectBinder)va()).columnMap, columnMap, position);
            ValidateGrouping(GroupedColumns(), GetValue());
            root.SetModelMap(GroupedColumns(), complexOrdering);
        }

        /// <summary>
        /// The resolved key is rewritten by CombineCorrelatedTerms via RewriteCombinedItem before
        /// it is returned.
        /// </summary>
        protected override SelectQuery ResolveKey(QueryNode statement)
        {
            SelectQuery node = base.ResolveKey(statement);
            SelectQuery result = RewriteQuery(statement, node);
            return result;
        }

        /// <summary>
        /// Each entry from BindSources is bound with its own t() name as the floating name, and
        /// every column found in it is registered.
        /// </summary>
        protected virtual void BindSourceColumns(ExpressionList<Expression2> fromNodes, ResultList<SelectQuery> selectNodes)
        {
            foreach (Expression2 fromNode in fromNodes)
            {
                ILeafNode fromPlaceholder = BindNode(fromNode, fromNode.t(), null, null, false, selectNodes);
                ResultList<ColumnExpression2> foundColumns = this.ResolveOrderByColumns(fromPlaceholder, null, null, false, selectNodes);
                foreach (ColumnExpression2 node in foundColumns)
                {
                    ExpandSelectItem(node, selectNodes);
                }
            }
        }

        /// <summary>
        /// The getters below cast to SelectNode, so another statement type raises
        /// InvalidCastException unless a derived binder overrides them.
        /// </summary>
        protected virtual ExpressionList<Expression> GetFromSources(QueryNode statement)
        {
            SelectNode eStatement = (SelectNode)statement;
            var trimmedNodes = eStatement.Ls();
            return trimmedNodes;
        }

        protected virtual ExpressionList<OrderItem> GetGroupingTerms(QueryNode statement)
        {
            var eStatement = (SelectNode)statement;
            var namedParams = eStatement.Lg();
            return namedParams;
        }

        protected virtual ExpressionList<Expression2> GetWherePredicates(QueryNode statement)
        {
            var selectList = statement.Th();
            return selectList;
        }

        /// <summary>
        /// Binds the condition from N() with the list from Th() as the select list, so its columns
        /// may refer to select items.
        /// </summary>
        protected virtual void BindSelectItems(QueryNode statement, ResultList<SelectQuery> selectNodes)
        {
            var eStatement = (SelectNode)statement;
            var where = eStatement.N();
            this.BindCondition(where, selectNodes, null, true, statement.Th());
        }

        protected virtual void ApplyQueryHints(QueryNode statement, IWorkspaceModel resultStruct)
        {
            var eStatement = (SelectNode)statement;
            resultStruct.SetModelIndex(eStatement.A());
            resultStruct.SetModelLimit(eStatement.D());
        }

        /// <summary>
        /// Expects exactly one query; follows its GetWhere() chain, adding each V() query to
        /// selectNodes and binding that link's condition with the link as clause.
        /// </summary>
        protected virtual void ExpandOutputChain(ResultList<SelectQuery> selectNodes)
        {
            Check.W(selectNodes.ra() == 1);
            SelectQuery selectNode = selectNodes.LB(0);
            for (TableSource uni = selectNode.GetWhere(); uni != null; uni = selectNode.GetWhere())
            {
                selectNode = uni.V();
                selectNodes.Add(selectNode);
                this.BindCondition(uni.N(), selectNodes, uni, false, null);
            }
        }

        /// <summary>
        /// Index 0 is skipped; for each cross-apply query, its nested source's columns are bound,
        /// detached with fo(null), registered, and then recorded on the model with that source.
        /// </summary>
        protected virtual void BindAggregateColumns(IWorkspaceModel resultStruct, ResultList<SelectQuery> selectNodes)
        {
            for (int i = 1; i < selectNodes.ra(); i++)
            {
                SelectQuery childNode = selectNodes.LB(i);
                if (!CrossApplyRewriter.IsCrossApplyAlias(childNode))
                {
                    continue;
                }

                ResultList<wSY> appliedColumns = BindSubqueryColumns(childNode.GetNestedSource(), selectNodes);
                foreach (wSY item in appliedColumns)
                {
                    ColumnExpression2 uniColumn = item.b();
                    item.fo(null);
                    ExpandSelectItem(uniColumn, selectNodes);
                }

                resultStruct.SetModelPair(childNode.GetNestedSource(), new WriterOptions(appliedColumns));
            }
        }

        /// <summary>
        /// For each query that has a parent, binds the condition of the parent's GetWhere() link
        /// against the parent and the linked query; results of deeper levels are collected first.
        /// </summary>
        protected virtual ResultList<FilterPredicate> CollectNestedFilters(ResultList<SelectQuery> onlySelectNodes, ResultList<FilterPredicate> filters)
        {
            foreach (SelectQuery node in onlySelectNodes)
            {
                if (!node.HasParent())
                {
                    continue;
                }

                ResultList<SelectQuery> superNodes = new ResultList<SelectQuery>();
                SelectQuery childOnlyNode = node.GetParent();
                TableSource uni = childOnlyNode.GetWhere();
                superNodes.Add(childOnlyNode);
                superNodes.Add(uni.V());
                filters = this.CollectNestedFilters(superNodes, filters);
                ITreeNode res = this.BindNode(uni.N(), null, null, uni, false, superNodes);
                if (res is FilterPredicate)
                {
                    // The list is created only when a filter is found, so the result stays null
                    // for a statement without any.
                    if (filters == null)
                    {
                        filters = new ResultList<FilterPredicate>();
                    }

                    filters.Add((FilterPredicate)res);
                }
            }

            return filters;
        }

        /// <summary>
        /// Chains the statement's queries from k() into union links when there are several and the
        /// statement has none yet; e.g. for A, B, C it builds B linked to C under the condition
        /// from Tf(), then A linked to that, and returns A.
        /// </summary>
        internal static SelectQuery CombineCorrelatedTerms(SelectQuery statement, SelectNode eStatement)
        {
            PredicateNode updateV = eStatement.Tf();
            ExpressionList<SelectQuery> queries = eStatement.k();
            if (statement.GetWhere() == null && queries.l() > 1)
            {
                SelectQuery firstUni = queries.t(queries.l() - 1);
                for (int i = queries.l() - 2; i >= 0; i--)
                {
                    TableSource uni = new TableSource(JoinKind.Union, firstUni, updateV);
                    SelectQuery node = queries.t(i);
                    // The rebuilt query keeps catalog, schema, name, alias, nested source,
                    // modifiers and ordering, but clears G and m.
                    node = SelectQuery.StartQualified(node.GetCatalog(), node.GetSchema(), node.GetName()).N(node.GetAlias()).E(uni).G(null).H(node.GetNestedSource()).m(null).W(node.GetModifiers()).t(node.GetOrdering()).S();
                    firstUni = node;
                    // Only the innermost link carries the condition.
                    updateV = null;
                }

                statement = firstUni;
            }

            SelectQuery result = statement;
            return result;
        }

        protected virtual SelectQuery RewriteCombinedItem(QueryNode statement, SelectQuery input)
        {
            SelectQuery result = SelectBinder.CombineCorrelatedTerms(input, (SelectNode)statement);
            return result;
        }

        /// <summary>
        /// Keys ignore case; each entry holds the column nodes that share one caption and label.
        /// </summary>
        public sealed class ColumnSourceMap : ComparerSortedMap<string, wzO>
        {
            /// <summary>
            /// Cache for GetGroupedColumns; RemoveColumnNode resets it.
            /// </summary>
            private ComparerSortedMap<string, ICountedList> groupedColumns = null;

            /// <summary>
            /// Starts at -1, so generated orders run 9999, 19999, 29999 and so on.
            /// </summary>
            private int nextOrder = -1;

            public ColumnSourceMap()
            : base((System.Collections.Generic.IComparer<string>)new CaseInsensitiveComparer())
            {
            }

            /// <summary>
            /// Plain columns (null, or without children, visible or dirty flags) keep a
            /// non-negative position or get the next generated order; all others get int.MaxValue
            /// so they sort last.
            /// </summary>
            private int ComputeOrder(int position, ILeafNode arg)
            {
                int result;
                if (arg == null || !arg.HasChildren() && !arg.IsVisible() && !arg.IsDirty())
                {
                    if (position < 0)
                    {
                        result = this.nextOrder += 10000;
                    }
                    else
                    {
                        result = position;
                    }
                }
                else
                {
                    result = 2147483647;
                }
                return result;
            }

            /// <summary>
            /// Key is name, a dot, then collection; AddColumnNode passes the label as collection
            /// and the caption as name.
            /// </summary>
            private string MakeKey(string collection, string name)
            {
                string result = name + "." + collection;
                return result;
            }

            public void AddColumnNode(int position, int aggOrder, ColumnExpression2 column)
            {
                wzO columnsSet;
                string name = this.MakeKey(column.GetLabel(), column.GetCaption());
                if (this.ContainsKey(name))
                {
                    columnsSet = this.fr(name);
                }
                else
                {
                    columnsSet = new wzO();
                    this.gC(name, columnsSet);
                }

                // The column is stored in its entry through U with the caller's position and the
                // computed order.
                columnsSet.U(position, this.ComputeOrder(aggOrder, column), column);
            }

            public void RemoveColumnNode(ColumnExpression2 column)
            {
                // The column's scope list is where it is removed from, so it must already belong
                // to an entry.
                wzO parentList = column.GetNodeScope();
                string name = this.MakeKey(column.GetLabel(), column.GetCaption());
                Check.W(parentList != null, "Associated node is not assigned");
                parentList.N().Remove(column);
                // An entry whose last column is removed is dropped from the map.
                if (parentList.N().ra() == 0)
                {
                    this.Remove(name);
                }

                this.groupedColumns = null;
            }

            /// <summary>
            /// Regroups all columns by the rendered text of their owner query, ignoring case, and
            /// caches the result until the next removal.
            /// </summary>
            public ComparerSortedMap<string, ICountedList> GetGroupedColumns()
            {
                ComparerSortedMap<string, ICountedList> result;
                if (this.groupedColumns != null)
                {
                    result = this.groupedColumns;
                }
                else
                {
                    ComparerSortedMap<string, ICountedList> s = new ComparerSortedMap<string, ICountedList>((System.Collections.Generic.IComparer<string>)new CaseInsensitiveComparer());
                    foreach (wzO l in this.Values)
                    {
                        foreach (ColumnExpression2 column in l.N())
                        {
                            string key = column.GetNodeOwner().Render();
                            ICountedList group;
                            if (s.ContainsKey(key))
                            {
                                group = s.fr(key);
                            }
                            else
                            {
                                group = new SelectBinder.ColumnGroup();
                                s.gC(key, group);
                            }

                            group.AddItem(column);
                        }
                    }

                    this.groupedColumns = s;
                    result = s;
                }

                return result;
            }
        }

        /// <summary>
        /// A list of columns from one owner query plus a separate stored number that starts at -1.
        /// </summary>
        public sealed class ColumnGroup : ResultList<ColumnExpression2>, ICountedList
        {
            private int position;

            public ColumnGroup()
            {
                this.position = -1;
            }

            /// <summary>
            /// Returns the stored number set by SetCount, not how many items the list holds.
            /// </summary>
            public int GetCount()
            {
                int position = this.position;
                return position;
            }

            public void SetCount(int p)
            {
                this.position = p;
            }

            public ResultList<ColumnExpression2> GetItems()
            {
                ResultList<ColumnExpression2> e = this;
                return e;
            }

            public void AddItem(ColumnExpression2 col)
            {
                this.Add(col);
            }
        }

        /// <summary>
        /// A generated column for a nested-query wildcard, owned by the query passed in and blocked
        /// from being referenced while it resolves.
        /// </summary>
        internal sealed class NestedQueryNode : GeneratedColumn
        {
            private bool resolving = false;

            /// <summary>
            /// The literal has no value kind and is named by the floating column name; ordinal and
            /// node index both take namePrepend.
            /// </summary>
            public NestedQueryNode(int namePrepend, string floatingColumnName, SelectQuery nameAliasVariableList) :
                base((Expression)new VariableExpression(new SqlValue(ValueKind.None, floatingColumnName)), (ITreeNode)null, floatingColumnName, floatingColumnName)
            {
                this.SetOrdinal(namePrepend);
                SetNodeIndex(namePrepend);
                SetNodeOwner(nameAliasVariableList);
            }

            public override void AttachContext(IWriterCursor nsp)
            {
            }

            public override IObjectHolder2 ResolveNested(IItemList sw)
            {
                // The flag makes IsReferenceable false while base resolution runs, and finally
                // restores it even when resolution throws.
                try
                {
                    this.resolving = true;
                    return base.ResolveNested(sw);
                }
                finally
                {
                    this.resolving = false;
                }
            }

            public override bool IsReferenceable()
            {
                bool result = !this.resolving;
                return result;
            }

            /// <summary>
            /// Copies keep ordinal, text and owner, so a copy resolves against the same query.
            /// </summary>
            protected override ColumnRef2 CreateCopy()
            {
                ColumnRef2 result = new SelectBinder.NestedQueryNode(this.GetOrdinal(), this.GetNodeText(), this.GetNodeOwner());
                return result;
            }
        }
    }
}
