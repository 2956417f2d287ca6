/*
 * Compiles the clauses of a SELECT statement into expression node trees and collects the columns
 * they reference into a per-statement column map keyed by kind and label. CollectEntries runs the
 * steps in a fixed order: join chain and join predicates, select list, WHERE, GROUP BY with ORDER
 * BY, HAVING, limit flags, cross-apply sources, then join-entry collection. Each step compiles
 * through CompileExpression and registers leaf columns through ResolveSelectItem. Visit merges
 * this builder's map with the one reached through Continue(), validates grouping rules over the
 * combined columns, and hands the per-table index and the window flag to the emit context.
 * Correlated subqueries are compiled by a fresh builder in GetCorrelatedColumns to find which
 * outer columns they read.
 */
using DataProvider;
using System;
using System.Collections.Generic;
using System.Data;
namespace DataProvider
{
    /// <summary>
    /// Holds one statement's compilation state: the column map filled while clauses are compiled,
    /// and the window flag passed on in Visit.
    /// </summary>
    internal class SelectClauseBuilder : CacheLevel<ICompilationContext>
    {
        /// <summary>
        /// Passed unchanged to the subquery nodes built here (CorrelatedOperator, InFilter,
        /// IndexedInFilter, CacheLeafNode, ScalarSubQueryOperator) and to the nested builders
        /// created in GetCorrelatedColumns.
        /// </summary>
        private IFactory factory;
        /// <summary>
        /// Upper-cased names of functions accepted as aggregates, including the pivot aggregation
        /// marker. The set is shared by all instances and filled once by the static constructor, so
        /// every lookup must upper-case the name first.
        /// </summary>
        private static HashSet<string> aggregateFunctions = new HashSet<string>();
        /// <summary>
        /// Upper-cased names of functions accepted with an OVER window. It overlaps the aggregate
        /// set. Names found only here (RankName, DenseRankName, RowNumberName, NTileName,
        /// PercentRankName, LagName) must carry an OVER clause. StringAggName, found only in the
        /// aggregate set, is rejected when it has one.
        /// </summary>
        private static HashSet<string> windowFunctions = new HashSet<string>();
        /// <summary>
        /// Runs once before the class is first used, so both sets are complete before any compile
        /// step reads them.
        /// </summary>
        static SelectClauseBuilder()
        {
            aggregateFunctions.Add(AggregateFunction3.AvgName.ToUpper());
            aggregateFunctions.Add(AggregateFunction3.MedianName.ToUpper());
            aggregateFunctions.Add(AggregateFunction3.CountName.ToUpper());
            aggregateFunctions.Add(AggregateFunction3.CountBigName.ToUpper());
            aggregateFunctions.Add(AggregateFunction3.MinName.ToUpper());
            aggregateFunctions.Add(AggregateFunction3.MaxName.ToUpper());
            aggregateFunctions.Add(AggregateFunction3.SumName.ToUpper());
            aggregateFunctions.Add(AggregateFunction3.VarName.ToUpper());
            aggregateFunctions.Add(AggregateFunction3.StDevName.ToUpper());
            aggregateFunctions.Add(AggregateFunction3.StDevPName.ToUpper());
            aggregateFunctions.Add(AggregateFunction3.VarPName.ToUpper());
            aggregateFunctions.Add(AggregateFunction3.StringAggName.ToUpper());
            // The pivot marker is registered as an aggregate so CompileNode takes the aggregate
            // branch for it; that branch then builds a PivotHeaderFactory instead of a plain
            // aggregate node.
            aggregateFunctions.Add("_@@@PIVOT_AGGREGATION@@@_".ToUpper());
            windowFunctions.Add(AggregateFunction3.SumName.ToUpper());
            windowFunctions.Add(AggregateFunction3.MinName.ToUpper());
            windowFunctions.Add(AggregateFunction3.MaxName.ToUpper());
            windowFunctions.Add(AggregateFunction3.AvgName.ToUpper());
            windowFunctions.Add(AggregateFunction3.MedianName.ToUpper());
            windowFunctions.Add(AggregateFunction3.VarName.ToUpper());
            windowFunctions.Add(AggregateFunction3.VarPName.ToUpper());
            windowFunctions.Add(AggregateFunction3.StDevName.ToUpper());
            windowFunctions.Add(AggregateFunction3.StDevPName.ToUpper());
            windowFunctions.Add(AggregateFunction3.CountName.ToUpper());
            windowFunctions.Add(AggregateFunction3.CountBigName.ToUpper());
            windowFunctions.Add(AggregateFunction3.RankName.ToUpper());
            windowFunctions.Add(AggregateFunction3.DenseRankName.ToUpper());
            // Support ROW_NUMBER.
            windowFunctions.Add(AggregateFunction3.RowNumberName.ToUpper());
            windowFunctions.Add(AggregateFunction3.NTileName.ToUpper());
            windowFunctions.Add(AggregateFunction3.PercentRankName.ToUpper());
            windowFunctions.Add(AggregateFunction3.LagName.ToUpper());
        }
        /**
            * Column nodes of the statement's clauses.
            * It includes columns from the SELECT itself as well as columns from the GROUP BY, ORDER BY, and other clauses.
            */
        private ColumnMap columnMap = new ColumnMap();
        // Indicates that the current statement has window aggregate functions.
        private bool hasWindowAggregates = false;
        /// <summary>
        /// Drops any existing children before storing the factory. The column map is already
        /// allocated at this point, because C# runs field initializers before the base constructor.
        /// </summary>
        internal SelectClauseBuilder(ICompilationContext context, IFactory factory, ColumnSchemaRow statement, CacheLevel<ICompilationContext> parent) : base(context, statement, parent)
        {
            this.ClearChildren();
            this.factory = factory;
        }
        /// <summary>
        /// Indicates that the function is window aggregate.
        /// </summary>
        /// <param name="name"> Function name. </param>
        /// <returns></returns>
        public static bool IsAggregateFunction(string name)
        {
            // A null name is reported as not matching instead of throwing. The comparison ignores
            // case because both the stored names and the probe are upper-cased.
            bool result = name != null && aggregateFunctions.Contains(name.ToUpper());
            return result;
        }
        /// <summary>
        /// Indicates that the function may be used with an OVER window.
        /// </summary>
        /// <param name="name"> Function name. </param>
        /// <returns></returns>
        public static bool IsWindowFunction(string name)
        {
            // Same null handling and case folding as IsAggregateFunction, checked against the
            // window set instead.
            bool result = name != null && windowFunctions.Contains(name.ToUpper());
            return result;
        }
        /// <summary>
        /// Indicates that the window function has a native implementation.
        /// </summary>
        /// <param name="name"> Function name. </param>
        /// <returns></returns>
        public static bool IsStreamingWindowFunction(string name)
        {
            // These three names are checked by string comparison alone, separately from the two
            // static sets; StringHelper2 performs the case-insensitive match.
            bool result = StringHelper2.EqualsIgnoreCase(name, "TumblingWindow") || StringHelper2.EqualsIgnoreCase(name, "HoppingWindow") || StringHelper2.EqualsIgnoreCase(name, "_ROW_NUMBER_");
            return result;
        }
        /// <summary>
        /// Indicates that the expression contains native query directive.
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static bool IsNativeQueryCall(QualifiedName expression)
        {
            // Both parts must hold: a call named NativeQuery without options does not count as a
            // directive.
            bool result = expression.HasOptions() && StringHelper2.EqualsIgnoreCase(expression.GetName(), "NativeQuery");
            return result;
        }
        /// <summary>
        /// Throws exception that a column name is ambiguous.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="table"></param>
        public static void ThrowAmbiguousColumn(string name, QualifiedName table)
        {
            // When the table or its qualified name is missing, the message ends after the column
            // name.
            throw new Exception("Ambiguous column name '" + name + "' " + (table == null || table.GetQualifiedName() == null ? "" : " for '" + table.GetQualifiedName() + "'"));
        }
        private static void ThrowStarNotAllowed(ITypeNode column)
        {
            // Climbs from the column's parent to the topmost expression so the message quotes the
            // whole clause text, not just the fragment holding the star.
            IExpression root = column == null ? null : column.GetParentExpression();
            while (root != null && root.GetParentExpression() != null)
            {
                root = root.GetParentExpression();
            }
            throw new Exception("* cannot be put into clause " + root.GetText());
        }
        private static void ThrowUnknownColumn(ITypeNode column, Exception inner)
        {
            // A null column is reported with the placeholder name shown here, so building the
            // message cannot fail on it.
            string name = column == null ? ".." : column.GetName();
            IExpression root = column == null ? null : column.GetParentExpression();
            // With a parent expression, the message also names the root clause text; a parentless
            // column gets the short form. Both forms keep the inner exception.
            if (root != null)
            {
                while (root.GetParentExpression() != null)
                {
                    root = root.GetParentExpression();
                }
                throw new Exception("Unknown column name '" + name + "'in " + root.GetText(), inner);
            }
            throw new Exception("Unknown column name '" + name + "'", inner);
        }
        private static void ThrowNotInGroupBy(string column, string expression, string clause)
        {
            SqlBuilder builder = new SqlBuilder();
            // An empty expression text means the offending node is the column itself (CheckGrouped
            // passes it that way), so only the column is quoted; otherwise the enclosing
            // expression is quoted.
            if (expression.Length == 0)
            {
                builder.Append("Column or expression '").Append(column);
            }
            else
            {
                builder.Append("Expression '").Append(expression);
            }
            builder.Append("' is invalid in the ").Append(clause).Append(" clause because it is not contained in either an aggregate function or the GROUP BY clause.");

            throw new Exception(builder.ToString());
        }
        /// <summary>
        /// Folds this builder's columns (inner) into the map taken from Continue() (outer). Outer
        /// stars are replaced by inner columns, outer named columns are linked to matching inner
        /// columns, and inner constant columns are appended. With no outer map, nothing happens.
        /// </summary>
        private void MergeColumns(ColumnMap outer, ColumnMap inner, int level)
        {
            if (outer == null)
            {
                return;
            }
            // The outer columns are copied into a list first, because the loop below removes and
            // adds entries in outer while it runs.
            RecordList2<ITypeNode> columns = new RecordList2<ITypeNode>();
            foreach (NodeSet set in outer.Values)
            {
                foreach (ITypeNode item in set.GetItems())
                {
                    columns.Add(item);
                }
            }
            foreach (ITypeNode column in columns)
            {
                string name = column.GetName();
                string tableName = column.GetOwner().GetName();
                // A star in outer is expanded into one column per inner set. The first
                // non-constant column of each set is added at consecutive positions starting from
                // the star's priority: from 9999 with three inner sets the positions are 9999,
                // 10000 and 10001. GetPosition still sends nullable or static columns to
                // int.MaxValue.
                if (name.Equals("*"))
                {
                    int position = column.GetPriority();
                    foreach (NodeSet innerSet in inner.Values)
                    {
                        // An inner set flagged as shared makes the star ambiguous, so expansion
                        // stops with an error at that set.
                        if (innerSet.HasShared())
                        {
                            ThrowAmbiguousColumn(column.GetName(), column.GetOwner());
                        }
                        outer.RemoveColumn(column);
                        foreach (ITypeNode innerColumn in innerSet.GetItems())
                        {
                            if (innerColumn.IsConstant())
                            {
                                continue;
                            }
                            outer.AddColumn(innerColumn.GetLevel(), position++, innerColumn);
                            break;
                        }
                    }
                }
                else
                {
                    // Named columns are looked up in inner by owner name and column name joined
                    // with a dot. SetReference is called on the outer column once for each
                    // non-constant column in the matching set.
                    string key = tableName + "." + name;
                    if (inner.ContainsKey(key))
                    {
                        NodeSet innerSet = inner.Get(key);
                        if (innerSet.HasShared())
                        {
                            ThrowAmbiguousColumn(column.GetName(), column.GetOwner());
                        }
                        foreach (ITypeNode innerColumn in innerSet.GetItems())
                        {
                            if (innerColumn.IsConstant())
                            {
                                continue;
                            }
                            column.SetReference(innerColumn);
                        }
                    }
                }
            }
            // Constant inner columns were skipped above. They are appended here with position -1,
            // which GetPosition turns into int.MaxValue for constant columns, so they sort after
            // all others.
            foreach (NodeSet innerSet in inner.Values)
            {
                foreach (ITypeNode innerColumn in innerSet.GetItems())
                {
                    if (!innerColumn.IsConstant())
                    {
                        continue;
                    }
                    outer.AddColumn(innerColumn.GetLevel(), -1, innerColumn);
                }
            }
        }
        /// <summary>
        /// Every registered column must already have an owner table. The value of CountChain()
        /// becomes the level, and position -1 leaves numbering to ColumnMap.
        /// </summary>
        private void RegisterColumn(ITypeNode column)
        {
            Assertions.Check(!(column.GetOwner() == null));
            columnMap.AddColumn(this.CountChain(), -1, column);
        }
        /// <summary>
        /// Map column to the column node object.
        /// </summary>
        /// <param name="column"></param>
        /// <param name="tables"></param>
        protected void ResolveSelectItem(ITypeNode column, RecordList2<QualifiedName> tables)
        {
            Assertions.Check(!(column == null));
            // Literals may be nameless; any other column needs a non-empty name.
            Assertions.Check(column.IsLiteral() || !StringHelper2.IsNullOrEmpty(column.GetName()));
            QualifiedName table = column.GetOwner();
            // A column without an owner is bound here. With no source tables it is an unknown
            // column. With several tables, a non-leaf column is either a star, expanded into one
            // clone per table part, or bound to the owner's root table. In all other cases it
            // takes the first table.
            if (table == null)
            {
                string name = column.GetName();
                if (tables.Length() == 0)
                {
                    ThrowUnknownColumn(column, null);
                }
                if (tables.Length() > 1 && !column.IsLeaf())
                {
                    // For a star over two tables, each table is split with SplitExpression and a
                    // clone owned by each part is registered. The star itself is never registered,
                    // because the method returns after the loop.
                    if (StringSlicer.IsMatch(name, "*"))
                    {
                        foreach (QualifiedName source in tables)
                        {
                            RecordList2<QualifiedName> parts = SplitExpression(source);
                            foreach (QualifiedName part in parts)
                            {
                                ITypeNode copy = column.Clone();
                                copy.SetOwner(part);
                                RegisterColumn(copy);
                            }
                        }
                        return;
                    }
                    // A named column over several tables falls back to GetOwner().GetRoot(); when
                    // that is null, the name is reported as ambiguous.
                    table = GetOwner().GetRoot();
                    if (table == null)
                    {
                        ThrowAmbiguousColumn(name, null);
                    }
                    column.SetOwner(table);
                }
                else
                {
                    // With exactly one table, or a leaf column among several tables, the first
                    // table is taken as owner.
                    table = tables.GetAt(0);
                    column.SetOwner(table);
                }
            }
            RegisterColumn(column);
        }
        /// <summary>
        /// Walks a table expression down to the tables it is built from. The table joined through
        /// its condition is collected first. A table with a parent is replaced by whatever its
        /// parent yields. A table without a parent is added as it is, whether or not it has a
        /// source statement. For T joined to U, neither having a parent, the result is U then T.
        /// </summary>
        private static void CollectSources(RecordList2<QualifiedName> sources, QualifiedName expression)
        {
            if (expression.HasCondition())
            {
                CollectSources(sources, expression.GetCondition().GetTable());
            }
            QualifiedName parent = expression.GetParent();
            SelectStatement source = expression.GetSource();
            if (parent == null && source == null)
            {
                sources.Add(expression);
            }
            else
            {
                if (parent != null)
                {
                    expression = parent;
                }
                else
                {
                    if (source != null)
                    {
                        sources.Add(expression);
                        return;
                    }
                }
                CollectSources(sources, expression);
            }
        }
        /// <summary>
        /// Retrieves the tables of an expression together with the columns of its ordering.
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static RecordList2<QualifiedName> SplitExpression(QualifiedName expression)
        {
            // A table with a parent is replaced by the sources of that parent; otherwise the table
            // itself is the only source. Ordering columns are appended after all tables, in chain
            // order.
            RecordList2<QualifiedName> result = new RecordList2<QualifiedName>();
            if (expression.GetParent() != null)
            {
                CollectSources(result, expression.GetParent());
            }
            else
            {
                result.Add(expression);
            }
            CsvDialect ordering = expression.GetOrdering();
            while (ordering != null)
            {
                result.Add(ordering.GetColumn());
                ordering = ordering.GetNext();
            }
            return result;
        }
        /// <summary>
        /// Turns a parsed SQL node into an expression node under parent. Function calls are
        /// dispatched by upper-cased name. Aggregates and window functions, pivot and unpivot
        /// markers, DISTINCT, row values and cross-apply markers get dedicated nodes. Any other
        /// name is bound through the query plan's node factory and becomes a rewrite, native or
        /// column-list node. The call's arguments are then compiled under the new node, and an OVER
        /// window is compiled last.
        /// </summary>
        private IBaseNode CompileNode(SqlNode node, IExpression parent, bool having, RecordList2<QualifiedName> tables)
        {
            if (node is FunctionCall)
            {
                FunctionCall call = (FunctionCall)node;
                IBaseNode result = null;
                string name = call.GetName();
                if (name != null)
                {
                    // Support case insensitive function names.
                    name = name.ToUpper();
                }
                bool isColumnList = false;
                // Both sets are checked, so a window-only name such as RankName also enters this
                // branch and is validated below.
                if (IsAggregateFunction(name) || IsWindowFunction(name))
                {
                    // Window aggregate functions
                    if (parent != null && parent.IsSimple())
                    {
                        throw new Exception("Cannot perform an aggregate function on an expression containing an aggregate");
                    }
                    QueryProjection window = call.GetWindow();
                    if (window != null)
                    {
                        // A name present only in the aggregate set, such as StringAggName or the
                        // pivot marker, is rejected when it carries an OVER window.
                        if (!IsWindowFunction(name))
                        {
                            throw new Exception("Window function '" + name + "' is not supported.");
                        }
                        // A window call is accepted at the top level (no parent), or under a
                        // parent that reports IsStatic but none of IsNullable, IsSimple or
                        // IsAssignment. Any other parent raises the SELECT list or ORDER BY error.
                        if (parent != null && (!(parent.IsStatic() && !parent.IsNullable() && !parent.IsSimple() && !parent.IsAssignment())))
                        {
                            throw new Exception("Function with the OVER window is valid only in the SELECT list or in the ORDER BY clause.");
                        }
                        // A non-null GetTarget on the window is what the error calls a frame, and
                        // it is rejected.
                        if (window.GetTarget() != null)
                        {
                            throw new Exception("Frame in the OVER window is not supported.");
                        }
                        result = new JoinTreeNode(call, parent);
                    }
                    else
                    {
                        // Without OVER, a name in the window set but not in the aggregate set
                        // fails. For example, RowNumberName reaches this error, while SumName
                        // becomes an ordinary aggregate.
                        if (IsWindowFunction(name) && !IsAggregateFunction(name))
                        {
                            throw new Exception("Window function '" + name + "' requires OVER clause.");
                        }
                        // Window aggregate function without OVER.
                        result = (name.StartsWith("_@@@PIVOT_AGGREGATION@@@_")) ? (IBaseNode)new PivotHeaderFactory(call, parent) : new AggregateCallExpression(call, parent);
                    }
                }
                else if (StringHelper2.EqualsIgnoreCase(name, "_@@@UNPIVOT@@@_"))
                {
                    // The unpivot and pivot markers receive the source tables, unlike the other
                    // dedicated nodes in this chain.
                    result = new UnpivotQuery(call, parent, tables);
                }
                else if (StringHelper2.EqualsIgnoreCase(name, "_@@@PIVOT@@@_"))
                {
                    result = new PivotAggregationSource(call, parent, tables);
                }
                else if (StringHelper2.EqualsIgnoreCase(name, "DISTINCT"))
                {
                    result = new DistinctFilter(call, parent);
                }
                else if (StringHelper2.EqualsIgnoreCase(name, RowValueExpr.KindName))
                {
                    // The row-value and cross-apply nodes are built from the upper-cased name and
                    // the owning context, not from the call. The call's arguments are still
                    // compiled and linked under them by the loop after this branch.
                    result = new RowValueExpr(name, parent, GetOwner());
                }
                else if (StringHelper2.EqualsIgnoreCase(name, CrossApplyQuery.TableValueMarker))
                {
                    result = new CrossApplyQuery(name, parent, GetOwner());
                }
                else
                {
                    // Other names are bound through the node factory that the GetLogger() result
                    // of the owner provides for this context. The assertion requires binding to
                    // succeed.
                    IDatabaseEx database = GetOwner().GetLogger();
                    INodeFactory nodeFactory = database.GetQueryPlan(this.GetContext());
                    IDataNode function = nodeFactory.BindExpression(call);
                    Assertions.Check(!(function == null));
                    bool isNative = false;
                    // An aggregate bound function is classified by the tables its arguments
                    // reference. One alias, or no alias with a single source table, gives a
                    // RewriteNode bound to that table, returned at once without linking the
                    // arguments. Several tables require a matching server-side function.
                    if (function != null && function.IsAggregate())
                    {
                        ConnectionProperties<string, QualifiedName> referenced = new ConnectionProperties<string, QualifiedName>();
                        foreach (Expression argument in call.GetArguments())
                        {
                            // Arguments are compiled without a parent here only so CollectTables
                            // can read the table aliases they touch.
                            IBaseNode compiled = CompileExpression(argument, call.GetAlias(), null, null, having, tables);
                            CollectTables(compiled, referenced);
                        }
                        // For an aggregate call F(t.a, t.b), both columns share alias t, so the
                        // map holds one key and the call is rewritten against t.
                        if (referenced.Size() == 1)
                        {
                            QualifiedName table = null;
                            foreach (QualifiedName value in referenced.GetValues())
                            {
                                table = value;
                            }
                            return new RewriteNode(call, parent, table);
                        }
                        else if (referenced.Size() == 0 && tables.Length() == 1)
                        {
                            QualifiedName table = tables.GetAt(0);
                            return new RewriteNode(call, parent, table);
                        }
                        else
                        {
                            // The function is a server side native function.
                            IDataNode serverFunction = null;
                            try
                            {
                                // Any exception from Resolve is swallowed, so a missing server
                                // function ends in the unsupported-clause error below instead of
                                // the resolver's own exception.
                                serverFunction = nodeFactory.Resolve(name, 1, null);
                            }
                            catch (Exception)
                            {
                            }
                            int argumentCount = call.GetArguments().GetCount();
                            // The server function must exist and accept the call's argument count.
                            // For a function allowing 1 to 2 arguments, a 3-argument call is
                            // rejected.
                            if (serverFunction == null || serverFunction.GetMinArgs() > argumentCount || serverFunction.GetMaxArgs() < argumentCount)
                            {
                                throw new Exception("Statement clause with server-side function is not supported: " + IdentifierFormatter.GetInstance().Format(call));
                            }
                            isNative = true;
                        }
                    }
                    else if (IsStreamingWindowFunction(name))
                    {
                        // Window aggregate function that has native implementation.
                        result = WindowFunction.CreateWindow(call, parent);
                        // From here on, call refers to the function returned by the window
                        // wrapper, so the argument loop at the end walks that function's
                        // arguments.
                        call = ((WindowFunction)result).GetFunction();
                    }
                    if (!isNative)
                    {
                        // A non-aggregate function is also compiled natively when its parent is a
                        // RowValueExpr or reports any of the listed flags. With no parent, and no
                        // native server function, it becomes a ColumnList.
                        isNative = parent != null && (parent is RowValueExpr || parent.IsSimple() || parent.IsConstant() || parent.IsNullable() || parent.IsStatic() || parent.IsSealedExpression());
                    }
                    if (isNative)
                    {
                        // Native functions are compiled by a special class.
                        if (IsStreamingWindowFunction(name))
                        {
                            // Window aggregate function
                            result = WindowFunction.CreateWindow(call, parent);
                            call = ((WindowFunction)result).GetFunction();
                        }
                        else
                        {
                            // Non-window native functions get a formula result factory built for
                            // the call and the database's schema factory as engine context.
                            IResultFactory resultFactory = FormulaBuilder.Instance.CreateFactory(call);
                            EngineContextBase engineContext = database.GetSchemaFactory();
                            result = new PivotSqlBuilder(call, resultFactory, name, parent, engineContext);
                        }
                    }
                    else
                    {
                        // isColumnList makes the argument loop compile arguments with no parent
                        // instead of under this node, while still linking them to it.
                        result = new ColumnList(name, parent);
                        isColumnList = true;
                    }
                }
                foreach (Expression argument in call.GetArguments())
                {
                    IBaseNode compiled = CompileExpression(argument, call.GetAlias(), isColumnList ? null : result, null, having, tables);
                    result.Link(null, compiled);
                }
                // Only results implementing INodeMatcher can receive the window's operators, so
                // the window is compiled for them alone.
                if (call.GetWindow() != null && (result is INodeMatcher))
                {
                    CompileWindow(call.GetWindow(), (INodeMatcher)result, tables);
                }
                return result;
            }
            else
            {
                // A non-call node that wraps an expression is compiled through that expression,
                // using the node's alias.
                Expression expression = node.GetExpression();
                if (expression != null)
                {
                    return CompileExpression(expression, node.GetAlias(), parent, null, having, tables);
                }
                else if (node is ColumnExpression)
                {
                    // A wildcard whose table alias starts with the fixed prefix shown here becomes
                    // a LiteralColumn with index 0 instead of a column node.
                    if (node is WildcardSource && node.GetTable() != null && node.GetTable().GetAlias() != null && node.GetTable().GetAlias().StartsWith("mq1234567890"))
                    {
                        return new LiteralColumn(0, node.GetName(), node.GetTable());
                    }
                    return new NodeBase(node, parent, node.GetTable());
                }
                throw new Exception("Not supported clause: " + node.GetName());
            }
        }
        /// <summary>
        /// Compiles an OVER window. The partition list (GetSources) becomes the group items and the
        /// ordering list (GetProjections) the sort items of CompileOrderAndGroup, which links the
        /// resulting operators to the target.
        /// </summary>
        private void CompileWindow(QueryProjection window, INodeMatcher target, RecordList2<QualifiedName> tables)
        {
            ItemList2<Expression> partitions = window.GetSources();
            ItemList2<AliasedExpression> orderings = window.GetProjections();
            // When the target has no match yet and the ordering repeats the partition item by
            // item, all ascending and equal by name and qualifier, the ordering is dropped. For
            // partitions (a, b) and orderings (a ASC, b ASC), only the partition is compiled.
            if (!target.HasMatch() && orderings != null && (orderings.GetCount() > 0) && partitions != null && partitions.GetCount() == orderings.GetCount())
            {
                // Check match
                bool matches = true;
                for (int index = 0; index < orderings.GetCount(); index++)
                {
                    AliasedExpression ordering = orderings.GetAt(index);
                    if (ordering.GetAlias() != Direction.Ascending)
                    {
                        matches = false;
                        break;
                    }
                    Expression partition = partitions.GetAt(index);
                    Expression orderExpression = ordering.GetExpression();
                    if (!(partition is SqlNode && orderExpression is SqlNode))
                    {
                        matches = false;
                        break;
                    }
                    SqlNode partitionNode = (SqlNode)partition;
                    SqlNode orderNode = (SqlNode)orderExpression;
                    if (!StringHelper2.EqualsIgnoreCase(partitionNode.GetName(), orderNode.GetName()))
                    {
                        matches = false;
                        break;
                    }
                    if (!StringHelper2.EqualsIgnoreCase(partitionNode.GetQualifier(), orderNode.GetQualifier()))
                    {
                        matches = false;
                        break;
                    }
                }
                if (matches)
                {
                    orderings = null;
                }
            }
            // Otherwise each partition item is put in front of the ordering as an ascending entry.
            // Inserting from the last partition keeps their order: partitions (p, q) with ordering
            // (x DESC) give (p ASC, q ASC, x DESC).
            if ((orderings != null) && (orderings.GetCount() > 0) && partitions != null)
            {
                // Add new orderings upfront.
                for (int index = partitions.GetCount() - 1; index >= 0; index--)
                {
                    Expression partition = partitions.GetAt(index);
                    orderings.InsertAt(0, new AliasedExpression(partition, Direction.Ascending, true, true));
                }
            }
            // hasWindow is passed as true, so the returned value, and with it hasWindowAggregates,
            // is true after any window is compiled.
            hasWindowAggregates = this.CompileOrderAndGroup(partitions, orderings, tables, null, target, true);
        }
        /// <summary>
        /// Depth-first over the compiled tree, children before the node itself, this records each
        /// column's owner under its upper-cased alias. Owners without an alias, or whose alias
        /// matches the generated prefix, are skipped. Aliases t and T therefore produce the same
        /// key.
        /// </summary>
        private void CollectTables(IExpression expression, ConnectionProperties<string, QualifiedName> tables)
        {
            if (expression.GetSubtree() != null)
            {
                foreach (IBaseNode child in expression.GetSubtree())
                {
                    CollectTables(child, tables);
                }
            }
            if (expression is ITypeNode)
            {
                QualifiedName table = ((ITypeNode)expression).GetOwner();
                if (table != null)
                {
                    string alias = table.GetAlias();
                    if (alias != null && !StringSlicer.IsMatch(alias, ColumnExprBase.GeneratedPrefix))
                    {
                        tables.Put(alias.ToUpper(), table);
                    }
                }
            }
        }
        /// <summary>
        /// Builds a condition node for one predicate kind and compiles its operands with that node
        /// as parent. join reaches the node constructors and, for the negation, its operand; the
        /// operands of binary and comparison predicates are compiled without it.
        /// </summary>
        private IBaseNode CompilePredicate(Predicate predicate, string alias, IExpression parent, Projection join, bool having, RecordList2<QualifiedName> tables)
        {
            if (predicate is BinaryPredicate)
            {
                CompoundTerm term = new CompoundTerm((BinaryPredicate)predicate, parent, join, having);
                term.SetLeft(CompileExpression(((BinaryPredicate)predicate).GetLeft(), null, term, null, having, tables));
                term.SetRight(CompileExpression(((BinaryPredicate)predicate).GetRight(), null, term, null, having, tables));
                return term;
            }
            else if (predicate is ComparePredicate)
            {
                ComparisonFilter filter = new ComparisonFilter((ComparePredicate)predicate, parent, join, having);
                Expression left = ((ComparePredicate)predicate).GetLeft();
                Expression right = ((ComparePredicate)predicate).GetRight();

                // A comparison missing one side gets a boolean true literal there, so both
                // operands are compiled. With both sides missing, each becomes a NULL literal
                // inside CompileExpression.
                if (left == null && right != null)
                {
                    left = new ValueExpression(LiteralKind.Boolean, "true");
                }
                if (right == null && left != null)
                {
                    right = new ValueExpression(LiteralKind.Boolean, "true");
                }

                IBaseNode compiledLeft = CompileExpression(left, null, filter, null, having, tables);
                IBaseNode compiledRight = CompileExpression(right, null, filter, null, having, tables);
                filter.SetLeft(compiledLeft);
                filter.SetRight(compiledRight);
                return filter;
            }
            else if (predicate is PredicateWrapper2)
            {
                NotFilter notFilter = new NotFilter((PredicateWrapper2)predicate, parent, join, having);
                notFilter.Link(null, CompileExpression(((PredicateWrapper2)predicate).GetOperand(), null, notFilter, join, having, tables));
                return notFilter;
            }
            else if (predicate is ValuePredicate)
            {
                // The subquery is compiled by a nested builder to find the outer columns it reads,
                // and those become the correlation list of the CorrelatedOperator.
                SelectStatement statement = ((ValuePredicate)predicate).GetValue();
                RecordList2<ColumnSource> correlated = GetCorrelatedColumns(statement, tables);
                SourceExpression source = new SourceExpression(statement);
                CorrelatedOperator correlatedOperator = new CorrelatedOperator(correlated, source, alias, parent, having, this.factory, GetOwner());
                return correlatedOperator;
            }
            throw new Exception("Expression is not supported by condition clause: " + predicate.ToString());
        }
        /// <summary>
        /// Compiles the subquery with a fresh builder in the same context and a new QueryCompiler,
        /// then asks that emit context which result columns refer to each outer table.
        /// </summary>
        private RecordList2<ColumnSource> GetCorrelatedColumns(SelectStatement statement, RecordList2<QualifiedName> tables)
        {
            SelectClauseBuilder builder = new SelectClauseBuilder(GetOwner(), this.factory, statement, null);
            IEmitContext emitContext = new QueryCompiler(GetOwner());
            builder.Apply(emitContext);
            ConnectionProperties<string, QualifiedName> innerTables = new ConnectionProperties<string, QualifiedName>();
            QualifiedName table = statement.GetSourceTable();
            // Inner table aliases are gathered along the subquery's join chain and lower-cased, so
            // outer aliases can be matched regardless of case.
            while (table != null)
            {
                string alias = table.GetAlias();
                if (!StringHelper2.IsNullOrEmpty(alias))
                {
                    innerTables.Put(table.GetAlias().ToLower(), table);
                }
                table = table.GetCondition() == null ? null : table.GetCondition().GetTable();
            }
            RecordList2<ColumnSource> result = new RecordList2<ColumnSource>();
            foreach (QualifiedName outer in tables)
            {
                string alias = outer.GetAlias();
                if (!StringHelper2.IsNullOrEmpty(alias))
                {
                    alias = alias.ToLower();
                }
                // An outer table whose alias is reused inside the subquery for a table of the same
                // name is skipped. The same alias over a different table name is still searched.
                if (innerTables.ContainsKey(alias))
                {
                    table = innerTables.Get(alias);
                    if (StringHelper2.EqualsIgnoreCase(outer.GetName(), table.GetName()))
                    {
                        continue;
                    }
                }
                // The outer alias is passed to FilterResultColumns as written, not lower-cased.
                RecordList2<ITypeNode> columns = emitContext.FilterResultColumns(outer.GetAlias());
                foreach (ITypeNode column in columns)
                {
                    result.Add(new ColumnSource(column));
                }
            }
            return result;
        }
        /// <summary>
        /// Dispatches an expression to the matching compiler by its runtime type. A null expression
        /// is compiled as a NULL literal, so callers may pass missing operands.
        /// </summary>
        private IBaseNode CompileExpression(Expression expression, string alias, IExpression parent, Projection join, bool having, RecordList2<QualifiedName> tables)
        {
            if (expression == null)
            {
                expression = new ValueExpression(SqlValue.GetNullValue());
            }
            if (expression is SqlNode)
            {
                return this.CompileNode((SqlNode)expression, parent, having, tables);
            }
            else if (expression is Predicate)
            {
                return this.CompilePredicate((Predicate)expression, alias, parent, join, having, tables);
            }
            else if (expression is global::FunctionCall)
            {
                // An expression of type global::FunctionCall is reduced to a name literal under an
                // AliasedOperator; its arguments are not compiled.
                ValueExpression value = new ValueExpression(LiteralKind.Name, ((global::FunctionCall)expression).GetName());
                return new AliasedOperator(value, parent, alias);
            }
            else if (expression is ValueExpression)
            {
                return new AliasedOperator((ValueExpression)expression, parent, alias);
            }
            else if (expression is BinaryExpression)
            {
                return this.CompileBinaryExpression((BinaryExpression)expression, parent, having, tables);
            }
            else if (expression is SourceExpression)
            {
                SelectStatement statement = ((SourceExpression)expression).GetSource();
                // Only DerivedTable and CompoundSource subqueries are handled. A SourceExpression
                // over any other statement falls through to the unsupported-expression error.
                if ((statement is DerivedTable || statement is CompoundSource))
                {
                    // Correlated query
                    bool inComparison = parent != null && parent is ComparisonFilter && ((ComparisonFilter)parent).HasLiteralOperand();
                    if (inComparison)
                    {
                        int columnCount = statement.GetColumns().GetCount();
                        if (columnCount == 1)
                        {
                            return new InFilter((SourceExpression)expression, alias, parent, having, this.factory, GetOwner());
                        }
                        else
                        {
                            return new IndexedInFilter((SourceExpression)expression, alias, parent, having, this.factory, GetOwner(), columnCount);
                        }
                    }
                    else
                    {
                        RecordList2<ColumnSource> correlated = this.GetCorrelatedColumns(statement, tables);
                        // A subquery that reads no outer columns becomes a CacheLeafNode. One with
                        // correlated columns becomes a ScalarSubQueryOperator whose first argument
                        // is true unless the subquery is the root expression.
                        if (correlated == null || correlated.Length() == 0)
                        {
                            return new CacheLeafNode((SourceExpression)expression, alias, parent, having, this.factory, GetOwner());
                        }
                        bool isRoot = parent == null;
                        ScalarSubQueryOperator subQuery = new ScalarSubQueryOperator(!isRoot, correlated, (SourceExpression)expression, alias, parent, having, this.factory, GetOwner());
                        return subQuery;
                    }
                }
            }
            else if (expression is ExpressionGroup)
            {
                return CompileExpressionGroup((ExpressionGroup)expression, alias, parent, join, having, tables);
            }
            throw new Exception("Expression is not supported: " + expression.ToString());
        }
        /// <summary>
        /// Each item of the group is compiled under one InTargetList and linked to it in order.
        /// </summary>
        private IBaseNode CompileExpressionGroup(ExpressionGroup group, string alias, IExpression parent, Projection join, bool having, RecordList2<QualifiedName> tables)
        {
            Expression[] items = group.GetItems();
            InTargetList list = new InTargetList(parent);
            foreach (Expression item in items)
            {
                list.Link(null, CompileExpression(item, alias, list, join, having, tables));
            }
            return list;
        }
        /// <summary>
        /// A binary expression is rewritten as the call EXPR(operator symbol, left, right) and
        /// compiled through CompileNode, so it follows whichever branch CompileNode picks for the
        /// name EXPR.
        /// </summary>
        private IBaseNode CompileBinaryExpression(BinaryExpression expression, IExpression parent, bool having, RecordList2<QualifiedName> tables)
        {
            ItemList2<Expression> arguments = new ItemList2<Expression>();
            arguments.Add(new ValueExpression(LiteralKind.Name, expression.OperatorSymbol()));
            arguments.Add(expression.GetLeft());
            arguments.Add(expression.GetRight());
            IBaseNode result = this.CompileNode(new FunctionCall("EXPR", arguments), parent, having, tables);
            return result;
        }
        /// <summary>
        /// Collects the column leaves of a compiled tree, children first. With a select list, an
        /// IsStatic literal directly under a root is read as a 1-based select-list position. A
        /// column flagged IsStatic, IsNullable or IsAssignment may instead match a select item by
        /// alias. In either case the column is replaced by the compiled select item, whose leaves
        /// are returned instead.
        /// </summary>
        protected RecordList2<ITypeNode> ExpandSelectList(IExpression expression, ItemList2<SqlNode> selectList, Projection join, bool having, RecordList2<QualifiedName> tables)
        {
            RecordList2<ITypeNode> result = new RecordList2<ITypeNode>();
            if (expression == null)
            {
                return result;
            }
            RecordList2<IBaseNode> children = expression.GetSubtree();
            if (children != null)
            {
                // Children are copied to an array first, because expansion can relink a child in
                // its parent while the loop runs.
                IBaseNode[] array = children.ToTypedArray(typeof(IBaseNode));
                foreach (IBaseNode child in array)
                {
                    result.AddAll(ExpandSelectList((IExpression)child, selectList, join, having, tables));
                }
            }
            // CorrelatedOperator nodes are not returned as columns, though their children were
            // still expanded above.
            if (expression is ITypeNode && !(expression is CorrelatedOperator))
            {
                ITypeNode column = (ITypeNode)expression;
                int position = -1;
                if (selectList != null && column.IsStatic())
                {
                    if (column.IsLiteral())
                    {
                        IExpression parent = column.GetParentExpression();
                        // Only a literal whose parent is a root counts as a position, so a literal
                        // nested deeper inside an expression is left alone.
                        if (parent != null && parent.GetParentExpression() == null)
                        {
                            Expression source = column.GetSourceExpression();
                            if (source != null && source.HasValue())
                            {
                                // Try to get the position number.
                                SqlValue value = source.GetValue();
                                if (value != null && value.GetKind() == LiteralKind.Integer)
                                {
                                    position = value.ToInt(-1);
                                }
                            }
                        }
                        if (position >= 0)
                        {
                            // Positions are 1-based. With three select items, 2 selects index 1,
                            // while 0 or 4 raise the out-of-range error.
                            if (position == 0 || position > selectList.GetCount())
                            {
                                throw new Exception("The ORDER BY position number " + position + " is out of range of the number of items in the select list.");
                            }
                            position--;
                        }
                    }
                }

                // A column not resolved by position may still name a select-list alias.
                if (position < 0 && (column.IsStatic() || column.IsNullable() || column.IsAssignment()))
                {
                    position = FindSelectItemByAlias(column, selectList);
                }

                if (position >= 0)
                {
                    // Compile the clause instead of column name in the clause.
                    SqlNode item = selectList.GetAt(position);
                    IExpression parent = expression.GetParentExpression();
                    // The select item is compiled under the column's parent and linked in the
                    // column's place. It is then expanded without a select list, so aliases are
                    // not substituted a second time.
                    IBaseNode compiled = CompileExpression(item, item.GetAlias(), parent, join, having, tables);
                    if (parent != null)
                    {
                        parent.Link(column, compiled);
                    }
                    result = ExpandSelectList((IExpression)compiled, null, join, having, tables);
                    return result;
                }
                result.Add(column);
            }
            return result;
        }
        private QualifiedName RewriteSource(ColumnSchemaRow statement, QualifiedName table)
        {
            // Delegates to the overridable RewriteEach.
            QualifiedName result = this.RewriteEach(statement, table);
            return result;
        }
        private void CompileOrdering(ColumnSchemaRow statement, RecordList2<QualifiedName> tables)
        {
            // Passes the GROUP BY items from GetProjectionItems, the ORDER BY items from
            // GetSortItems and the select list from GetGroupItems, and folds the current window
            // flag into the result.
            hasWindowAggregates = this.CompileOrderAndGroup(this.GetProjectionItems(statement), this.GetSortItems(statement), tables, GetGroupItems(statement), null, hasWindowAggregates);
        }
        private ItemList2<Expression> GetProjectionItems(ColumnSchemaRow statement)
        {
            ItemList2<Expression> items = this.ReadProjectionItems(statement);
            return items;
        }
        private ItemList2<AliasedExpression> GetSortItems(ColumnSchemaRow statement)
        {
            ItemList2<AliasedExpression> items = this.ReadSortItems(statement);
            return items;
        }
        private ItemList2<SqlNode> GetGroupItems(ColumnSchemaRow statement)
        {
            ItemList2<SqlNode> items = this.ReadGroupItems(statement);
            return items;
        }
        private void ProcessCollection(ColumnSchemaRow statement, RecordList2<QualifiedName> tables)
        {
            this.ProcessCollectionItems(statement, tables);
        }
        private void ApplyStatementFlags(ColumnSchemaRow statement, IEmitContext emitContext)
        {
            this.ApplyFlags(statement, emitContext);
        }
        private void ExpandSources(RecordList2<QualifiedName> tables)
        {
            // ExpandSingle asserts exactly one entry, so an empty table list skips it.
            if (tables.Length() > 0)
            {
                this.ExpandSingle(tables);
            }
        }
        private void ProcessNested(IEmitContext emitContext, RecordList2<QualifiedName> tables)
        {
            this.ProcessNestedItems(emitContext, tables);
        }
        private void CollectGroups(IEmitContext emitContext, RecordList2<QualifiedName> tables)
        {
            // CollectGroupItems starts with no list, so the emit context receives null when no
            // join predicate compiles to an IEntrySet.
            RecordList2<IEntrySet> entries = this.CollectGroupItems(tables, null);
            emitContext.SetExtraItems(entries);
        }
        private void ProcessSelect(ColumnSchemaRow statement, RecordList2<QualifiedName> tables)
        {
            this.ProcessSelectItems(statement.GetColumns(), tables);
        }
        /// <summary>
        /// Searches for an expression in select list by the alias.
        /// </summary>
        /// <param name="column"></param>
        /// <param name="selectList"></param>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        private int FindSelectItemByAlias(ITypeNode column, ItemList2<SqlNode> selectList)
        {
            // Matches the column's label against select-item aliases, ignoring case.
            if (selectList == null)
            {
                return -1;
            }
            string label = column.GetLabel();
            QualifiedName table = column.GetOwner();
            string alias = table == null ? null : table.GetAlias();
            int index = -1;
            int found = -1;
            foreach (SqlNode item in selectList)
            {
                index++;
                if (StringHelper2.EqualsIgnoreCase(label, item.GetAlias()))
                {
                    // When both the column and the item carry a table alias, a matching alias
                    // returns at once and a different one skips the item. A qualified t.x
                    // therefore chooses between two items aliased x by their table.
                    if (alias != null)
                    {
                        QualifiedName itemTable = item.GetTable();
                        if (itemTable != null)
                        {
                            string itemAlias = itemTable.GetAlias();
                            if (!StringHelper2.IsNullOrEmpty(itemAlias))
                            {
                                if (StringHelper2.EqualsIgnoreCase(itemAlias, alias))
                                    return index;
                                else
                                    continue;
                            }
                        }
                    }
                    // Otherwise a second match by label alone is ambiguous. For two items both
                    // aliased x, an unqualified x throws.
                    if (found >= 0)
                    {
                        ThrowAmbiguousColumn(label, table);
                    }
                    found = index;
                }
            }
            return found;
        }
        /// <summary>
        /// Compiles grouping and sorting items into WindowOperator nodes, registers their columns
        /// and returns the updated window flag. The flag turns true when a sort column reports
        /// IsSimple or IsSealedExpression, or when a sort item cannot be matched to a group item.
        /// The operators are linked only when a target is given.
        /// </summary>
        private bool CompileOrderAndGroup(ItemList2<Expression> groupItems, ItemList2<AliasedExpression> sortItems, RecordList2<QualifiedName> tables, ItemList2<SqlNode> selectList, INodeMatcher target, bool hasWindow)
        {
            // With nothing to group or sort, the incoming flag is returned unchanged.
            if ((groupItems == null || groupItems.GetCount() == 0) && (sortItems == null || sortItems.GetCount() == 0))
            {
                return hasWindow;
            }
            RecordList2<ITypeNode> sortColumns = null;
            WindowOperator sortOperator = null;
            ConnectionProperties<IExpression, AliasedExpression> mapping = null;
            bool result = hasWindow;
            if (sortItems != null && (sortItems.GetCount() > 0))
            {
                mapping = new ConnectionProperties<IExpression, AliasedExpression>();
                sortOperator = new WindowOperator(null, sortItems, target);
                // The mapping keeps, for each compiled sort expression, its original item with its
                // direction.
                sortOperator.SetMapping(mapping);
                
                foreach (AliasedExpression item in sortItems)
                {
                    IBaseNode compiled = CompileExpression(item.GetExpression(), null, sortOperator, null, false, tables);
                    sortOperator.Link(null, compiled);
                    mapping.Put(compiled, item);
                }
                // The first expansion substitutes select-list positions and aliases and registers
                // the resulting columns. The second, without a select list, lists the leaves as
                // they now stand, so the flag check sees the substituted expressions.
                sortColumns = ExpandSelectList((IExpression)sortOperator, selectList, null, false, tables);
                foreach (ITypeNode column in sortColumns)
                {
                    ResolveSelectItem(column, tables);
                }
                sortColumns = ExpandSelectList((IExpression)sortOperator, null, null, false, tables);
                foreach (ITypeNode column in sortColumns)
                {
                    if (column.IsSimple() || column.IsSealedExpression())
                    {
                        result = true;
                        break;
                    }
                }
            }
            RecordList2<ITypeNode> groupColumns = null;
            WindowOperator groupOperator = null;
            if (groupItems != null && (groupItems.GetCount() > 0))
            {
                // The group operator carries the sort items only while the flag is still false.
                groupOperator = new WindowOperator(groupItems, result ? null : sortItems, target);
                
                foreach (Expression item in groupItems)
                {
                    IBaseNode compiled = CompileExpression(item, null, groupOperator, null, false, tables);
                    groupOperator.Link(null, compiled);
                }
                groupColumns = ExpandSelectList((IExpression)groupOperator, selectList, null, false, tables);
                foreach (ITypeNode column in groupColumns)
                {
                    ResolveSelectItem(column, tables);
                }
                groupColumns = ExpandSelectList((IExpression)groupOperator, null, null, false, tables);
            }
            // Without a target, the sort is folded into the grouping where possible. Sort nodes
            // are scanned from last to first, and each matching group node is moved to the front.
            // GROUP BY a, b with ORDER BY b, a thus reorders the grouping to b, a and removes both
            // sort nodes and their columns. A sort node with no matching group node sets the flag
            // and ends the scan.
            if ((target == null) && !result && (sortColumns != null) && (groupColumns != null))
            {
                // Add not found orderings for server need.
                RecordList2<IBaseNode> sortNodes = sortOperator.GetSubtree();
                RecordList2<IBaseNode> groupNodes = groupOperator.GetSubtree();
                for (int sortIndex = sortNodes.Length() - 1; sortIndex >= 0; sortIndex--)
                {
                    IBaseNode sortNode = sortNodes.GetAt(sortIndex);
                    bool found = false;
                    for (int groupIndex = 0; groupIndex < groupNodes.Length(); ++groupIndex)
                    {
                        IBaseNode groupNode = groupNodes.GetAt(groupIndex);
                        if (sortNode.Matches(groupNode, GetOwner()))
                        {
                            groupOperator.MoveToFront(groupNode);
                            foreach (ITypeNode column in ExpandSelectList((IExpression)sortNode, null, null, false, tables))
                            {
                                columnMap.RemoveColumn(column);
                            }
                            sortOperator.RemoveRow(sortNode);
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        result = true;
                        break;
                    }
                }
            }
            if (target != null)
            {
                if (groupOperator != null)
                {
                    // The group operator is linked to the target before the sort operator.
                    target.Link(null, groupOperator);
                }
                if (sortOperator != null)
                {
                    target.Link(null, sortOperator);
                }
            }
            return result;
        }
        /// <summary>
        /// Compiles a WHERE, join or HAVING predicate as a root expression and registers its
        /// columns. Only the HAVING call passes the select list, so only there are aliases and
        /// positions substituted.
        /// </summary>
        private void CompileCondition(Predicate condition, RecordList2<QualifiedName> tables, Projection join, bool having, ItemList2<SqlNode> selectList)
        {
            if (condition == null)
            {
                return;
            }
            IExpression compiled = CompileExpression(condition, null, null, join, having, tables);
            RecordList2<ITypeNode> columns = ExpandSelectList(compiled, selectList, join, having, tables);
            foreach (ITypeNode column in columns)
            {
                ResolveSelectItem(column, tables);
            }
        }
        /// <summary>
        /// Sorts the registered columns by their flags into sets of top-level nodes and checks them
        /// against the group set. IsNullable columns form the group set, IsStatic ones the set
        /// checked as ORDER BY, and IsAssignment ones the set checked as HAVING. A star is rejected
        /// when flagged IsConstant or IsNullable, or when its root is IsSimple but not callable.
        /// </summary>
        private static void ValidateGrouping(OrderedMap<string, ISymbolTable> tables, ICompilationContext context)
        {
            bool hasAggregate = false;
            HashSet<IBaseNode> groupNodes = new HashSet<IBaseNode>();
            HashSet<IBaseNode> orderNodes = new HashSet<IBaseNode>();
            HashSet<IBaseNode> havingNodes = new HashSet<IBaseNode>();
            foreach (ISymbolTable table in tables.Values)
            {
                foreach (ITypeNode column in table.GetSymbols())
                {
                    if (column.IsSimple())
                    {
                        hasAggregate = true;
                    }
                    if (StringHelper2.EqualsIgnoreCase(column.GetName(), "*"))
                    {
                        if (column.IsConstant() || column.IsNullable())
                        {
                            ThrowStarNotAllowed(column);
                        }
                        if (column.IsSimple())
                        {
                            IExpression root = column;
                            while (root.GetParentExpression() != null)
                            {
                                root = root.GetParentExpression();
                            }
                            if (root.IsSimple() && !((IFunctionNode)root).IsCallable())
                            {
                                ThrowStarNotAllowed(column);
                            }
                        }
                    }
                    if (column.IsNullable())
                    {
                        if (column.IsSimple())
                        {
                            // An IsSimple column among the IsNullable ones is reported as an
                            // aggregate in GROUP BY.
                            throw new Exception("Cannot use an aggregate in GROUP BY clause");
                        }
                        if (!column.IsSealedExpression())
                        {
                            AddTopNode(column, groupNodes);
                        }
                    }
                    else if (column.IsStatic())
                    {
                        if (!column.IsSealedExpression())
                        {
                            AddTopNode(column, orderNodes);
                        }
                    }
                    else if (!(column.IsSimple() || column.IsLiteral()))
                    {
                        if (column.IsAssignment())
                        {
                            AddTopNode(column, havingNodes);
                        }
                    }
                }
            }
            // The ORDER BY set is checked only when there is an aggregate or some grouping. HAVING
            // is always checked, so without grouping a plain column in HAVING fails.
            if (hasAggregate || groupNodes.Count > 0)
            {
                CheckGrouped(orderNodes, groupNodes, "ORDER BY", context);
            }
            CheckGrouped(havingNodes, groupNodes, "HAVING", context);
        }
        /// <summary>
        /// Climbs to the node just below the root. For a column under A under root R, A is
        /// recorded; a column whose parent is already the root is recorded itself.
        /// </summary>
        private static void AddTopNode(ITypeNode column, HashSet<IBaseNode> nodes)
        {
            IBaseNode top = column;
            IExpression current = top;
            while (current is IBaseNode && current.GetParentExpression() != null)
            {
                top = (IBaseNode)current;
                current = current.GetParentExpression();
            }
            nodes.Add(top);
        }
        /// <summary>
        /// Nodes flagged IsSimple or IsSealedExpression are accepted as they are. For others, the
        /// first ungrouped part is reported, and the expression text is left out when that part is
        /// the node itself.
        /// </summary>
        private static void CheckGrouped(HashSet<IBaseNode> nodes, HashSet<IBaseNode> groupNodes, string clause, ICompilationContext context)
        {
            foreach (IBaseNode node in nodes)
            {
                if (node.IsSimple())
                {
                    continue;
                }
                if (node.IsSealedExpression())
                {
                    continue;
                }
                IExpression ungrouped = FindGroupedAncestor(node, groupNodes, context);
                if (ungrouped != null)
                {
                    ThrowNotInGroupBy(ungrouped.GetText(), ((object)node == (object)ungrouped) ? "" : node.GetText(), clause);
                }
            }
        }
        /// <summary>
        /// Returns the first subexpression that matches no group node. A match, or a child of a
        /// SubQueryOperatorBase, yields null. Children flagged IsLiteral or IsSimple are skipped,
        /// and a leaf without a match returns itself. For a node with children a and b under GROUP
        /// BY a, the result is b.
        /// </summary>
        internal static IExpression FindGroupedAncestor(IExpression expression, HashSet<IBaseNode> groupNodes, ICompilationContext context)
        {
            foreach (IBaseNode groupNode in groupNodes)
            {
                if (expression.Matches(groupNode, context))
                {
                    return null;
                }
            }
            if (expression.GetParentExpression() != null && (expression.GetParentExpression() is SubQueryOperatorBase))
            {
                return null;
            }
            RecordList2<IBaseNode> children = expression.GetSubtree();
            if (children != null)
            {
                foreach (IBaseNode child in children)
                {
                    if (child.IsLiteral())
                    {
                        continue;
                    }
                    if (child.IsSimple())
                    {
                        continue;
                    }
                    IExpression ungrouped = FindGroupedAncestor(child, groupNodes, context);
                    if (ungrouped != null)
                    {
                        return ungrouped;
                    }
                }
                return null;
            }
            return expression;
        }
        private OrderedMap<string, ISymbolTable> GetTableColumns()
        {
            // Returns the cached per-table index, rebuilt only after RemoveColumn has reset the
            // cache.
            OrderedMap<string, ISymbolTable> result = columnMap.BuildSortedIndex();
            return result;
        }
        /// <summary>
        /// Order matters here: joined tables are appended to tables before the select list and
        /// WHERE bind unowned columns to them. The cross-apply and join-entry steps run last, over
        /// the full table list.
        /// </summary>
        protected override RecordList2<QualifiedName> CollectEntries(IEmitContext emitContext, ColumnSchemaRow statement)
        {
            RecordList2<QualifiedName> tables = base.CollectEntries(emitContext, statement);
            ExpandSources(tables);
            ProcessSelect(statement, tables);
            CompileCondition(statement.GetWhere(), tables, null, false, null);
            CompileOrdering(statement, tables);
            ProcessCollection(statement, tables);
            ApplyStatementFlags(statement, emitContext);
            ProcessNested(emitContext, tables);
            CollectGroups(emitContext, tables);
            return tables;
        }
        protected override void ResetChildren(RecordList2<IProducer<ICompilationContext>> children)
        {
            // Emptying the map keeps columns registered before a reset out of the next merge in
            // Visit.
            base.ResetChildren(children);
            columnMap.Clear();
        }
        protected override void Visit(int level, IEmitContext emitContext)
        {
            // The merge runs first so the grouping checks and the catalog see the combined
            // columns. When not null, Continue() must be a SelectClauseBuilder, since it is cast
            // to read its map. Both later GetTableColumns calls get the same cached index.
            MergeColumns(Continue() == null ? null : ((SelectClauseBuilder)Continue()).columnMap, columnMap, level);
            ValidateGrouping(GetTableColumns(), GetOwner());
            emitContext.SetTableCatalog(GetTableColumns(), hasWindowAggregates);
        }
        protected override QualifiedName CreateEntryFor(ColumnSchemaRow statement)
        {
            // The entry created by the base class passes through RewriteEach, which by default
            // links several FROM tables into a join chain.
            QualifiedName table = base.CreateEntryFor(statement);
            QualifiedName result = this.RewriteSource(statement, table);
            return result;
        }
        /// <summary>
        /// Each select item is compiled as its own root with its alias, and its leaves are
        /// registered without select-list substitution.
        /// </summary>
        protected virtual void ProcessSelectItems(ItemList2<SqlNode> selectList, RecordList2<QualifiedName> tables)
        {
            foreach (SqlNode item in selectList)
            {
                IBaseNode compiled = CompileExpression(item, item.GetAlias(), null, null, false, tables);
                RecordList2<ITypeNode> columns = ExpandSelectList((IExpression)compiled, null, null, false, tables);
                foreach (ITypeNode column in columns)
                {
                    ResolveSelectItem(column, tables);
                }
            }
        }
        /// <summary>
        /// The default implementations require a DerivedTable statement; any other type fails the
        /// cast with an InvalidCastException. This one returns the GROUP BY list.
        /// </summary>
        protected virtual ItemList2<Expression> ReadProjectionItems(ColumnSchemaRow statement)
        {
            DerivedTable query = (DerivedTable)statement;
            ItemList2<Expression> items = query.GetGroupBy();
            return items;
        }
        /// <summary>
        /// Returns the ORDER BY list.
        /// </summary>
        protected virtual ItemList2<AliasedExpression> ReadSortItems(ColumnSchemaRow statement)
        {
            DerivedTable query = (DerivedTable)statement;
            ItemList2<AliasedExpression> items = query.GetOrderBy();
            return items;
        }
        /// <summary>
        /// Returns the select columns, which CompileOrdering uses as the select list for position
        /// and alias lookup.
        /// </summary>
        protected virtual ItemList2<SqlNode> ReadGroupItems(ColumnSchemaRow statement)
        {
            ItemList2<SqlNode> items = statement.GetColumns();
            return items;
        }
        protected virtual void ProcessCollectionItems(ColumnSchemaRow statement, RecordList2<QualifiedName> tables)
        {
            DerivedTable query = (DerivedTable)statement;
            // HAVING is compiled with the having flag set and the select list passed, so it may
            // refer to select aliases and positions.
            CompileCondition(query.GetHaving(), tables, null, true, statement.GetColumns());
        }
        protected virtual void ApplyFlags(ColumnSchemaRow statement, IEmitContext emitContext)
        {
            DerivedTable query = (DerivedTable)statement;
            // Copies the limit and maximum depth to the emit context.
            emitContext.SetLimit(query.GetLimit());
            emitContext.SetMaxDepth(query.GetMaxDepth());
        }
        /// <summary>
        /// Follows the join chain from the single root table, appending each joined table before
        /// compiling its predicate, so the predicate can bind to every table seen so far. For FROM
        /// A, B, C WHERE p rewritten by ApplyAliasChain, tables grow to A, B, C, and p is compiled
        /// once C is present.
        /// </summary>
        protected virtual void ExpandSingle(RecordList2<QualifiedName> tables)
        {
            Assertions.Check(tables.Length() == 1);
            QualifiedName table = tables.GetAt(0);
            Projection join = table.GetCondition();
            while (join != null)
            {
                table = join.GetTable();
                tables.Add(table);
                CompileCondition(join.GetPredicate(), tables, join, false, null);
                join = table.GetCondition();
            }
        }
        protected virtual void ProcessNestedItems(IEmitContext emitContext, RecordList2<QualifiedName> tables)
        {
            // Index 0 is the root table; only later tables that CrossApplyRewriter recognises are
            // processed.
            for (int index = 1; index < tables.Length(); index++)
            {
                QualifiedName table = tables.GetAt(index);
                if (!CrossApplyRewriter.IsCrossApplyAlias(table))
                {
                    continue;
                }
                // Outer columns read by the cross-applied source are detached from their parent,
                // registered like select columns, and registered with the source in the emit
                // context.
                RecordList2<ColumnSource> correlated = GetCorrelatedColumns(table.GetSource(), tables);
                foreach (ColumnSource source in correlated)
                {
                    ITypeNode column = source.GetColumn();
                    source.SetParent(null);
                    ResolveSelectItem(column, tables);
                }
                emitContext.RegisterSource(table.GetSource(), new ExecutionState2(correlated));
            }
        }
        /// <summary>
        /// For each table with a parent, first recurses into the pair made of that parent and the
        /// table it joins, then compiles the parent's join predicate against just that pair and
        /// keeps it when it is an IEntrySet. The list is created on first use, so it stays null
        /// when nothing qualifies.
        /// </summary>
        protected virtual RecordList2<IEntrySet> CollectGroupItems(RecordList2<QualifiedName> tables, RecordList2<IEntrySet> entries)
        {
            foreach (QualifiedName table in tables)
            {
                if (!table.HasParent())
                {
                    continue;
                }
                RecordList2<QualifiedName> pair = new RecordList2<QualifiedName>();
                QualifiedName parent = table.GetParent();
                Projection join = parent.GetCondition();
                pair.Add(parent);
                pair.Add(join.GetTable());
                entries = this.CollectGroupItems(pair, entries);
                IExpression compiled = CompileExpression(join.GetPredicate(), null, null, join, false, pair);
                if (compiled is IEntrySet)
                {
                    if (entries == null)
                    {
                        entries = new RecordList2<IEntrySet>();
                    }
                    entries.Add((IEntrySet)compiled);
                }
            }
            return entries;
        }
        /// <summary>
        /// Applies only when the table has no join condition and the query lists several tables.
        /// The chain is built from the last table backwards: each earlier table is rebuilt with an
        /// inner join to the current chain. WHERE becomes the condition of the join to the last
        /// table, and the other joins have none. For A, B, C with WHERE p, B becomes B INNER JOIN C
        /// ON p, A becomes A INNER JOIN that, and the rebuilt A replaces the given table.
        /// </summary>
        internal static QualifiedName ApplyAliasChain(QualifiedName table, DerivedTable query)
        {
            Predicate condition = query.GetWhere();
            ItemList2<QualifiedName> tables = query.GetTables();
            if (table.GetCondition() == null && tables.GetCount() > 1)
            {
                QualifiedName current = tables.GetAt(tables.GetCount() - 1);
                int index = tables.GetCount() - 2;
                while (index >= 0)
                {
                    // condition is cleared after the first join, so only the join to the last
                    // table carries WHERE.
                    Projection join = new Projection(ColumnKind.InnerJoin, current, condition);
                    QualifiedName previous = tables.GetAt(index);
                    // The copy keeps catalog, schema, name, alias, source, ordering and hint, but
                    // clears options and the parent link.
                    previous = QualifiedName.BeginWithParts(previous.GetCatalog(), previous.GetSchema(),
                        previous.GetName()).WithAlias(previous.GetAlias()).WithCondition(join).WithOptions(null).WithSource(previous.GetSource()).WithParent(null).WithOrdering(previous.GetOrdering()).WithHint(previous.GetHint()).Build();
                    current = previous;
                    condition = null;
                    index--;
                }
                table = current;
            }
            return table;
        }
        protected virtual QualifiedName RewriteEach(ColumnSchemaRow statement, QualifiedName table)
        {
            QualifiedName result = ApplyAliasChain(table, (DerivedTable)statement);
            return result;
        }
        /// <summary>
        /// Ordered map from kind-and-label keys to node sets, compared without case, with a
        /// per-table index built on demand.
        /// </summary>
        public sealed class ColumnMap : OrderedMap<string, NodeSet>
        {
            /// <summary>
            /// Cache for BuildSortedIndex; RemoveColumn resets it to null.
            /// </summary>
            private OrderedMap<string, ISymbolTable> tableIndex = null;
            /// <summary>
            /// Last automatic position handed out. Starting at -1 makes the first automatic
            /// position 9999.
            /// </summary>
            private int lastPosition = -1;
            public ColumnMap()
                : base(new CaseInsensitiveComparer())
            {
            }
            /// <summary>
            /// Columns flagged IsConstant, IsNullable or IsStatic go to int.MaxValue. An explicit
            /// non-negative position is kept. Otherwise positions advance in steps of 10000, giving
            /// 9999, 19999 and 29999 for three automatic columns.
            /// </summary>
            private int GetPosition(int position, IBaseNode column)
            {
                int result;
                if (column != null && (column.IsConstant() || column.IsNullable() || column.IsStatic()))
                {
                    result = int.MaxValue;
                }
                else
                {
                    if (position >= 0)
                    {
                        result = position;
                    }
                    else
                    {
                        lastPosition += 10000;
                        result = lastPosition;
                    }
                }
                return result;
            }
            private string MakeKey(string label, string kind)
            {
                // The key is kind, a dot, then label. With the case-insensitive comparer, keys
                // differing only in case share one set.
                string key = kind + "." + label;
                return key;
            }
            public void AddColumn(int level, int position, ITypeNode column)
            {
                NodeSet set;
                string key = MakeKey(column.GetLabel(), column.GetKind());
                if (ContainsKey(key))
                {
                    set = this.Get(key);
                }
                else
                {
                    set = new NodeSet();
                    this.Put(key, set);
                }
                // Columns with the same key accumulate in one NodeSet, each with its level and
                // computed position.
                set.Attach(level, GetPosition(position, column), column);
            }
            public void RemoveColumn(ITypeNode column)
            {
                // The column must already belong to a set. An emptied set is removed from the map,
                // and the index cache is dropped either way.
                NodeSet set = column.GetNodeSet();
                string key = MakeKey(column.GetLabel(), column.GetKind());
                Assertions.Check(set != null, "Associated node is not assigned");
                set.GetItems().Remove(column);
                if (set.GetItems().Length() == 0)
                {
                    Remove(key);
                }

                tableIndex = null;
            }
            /// <summary>
            /// Returns the columns grouped by their table.
            /// </summary>
            /// <returns></returns>
            public OrderedMap<string, ISymbolTable> BuildSortedIndex()
            {
                // Groups the columns by their owner's qualified name, ignoring case, in the map's
                // iteration order, and caches the result until RemoveColumn runs. Every column
                // must have an owner at this point.
                if (tableIndex != null)
                {
                    return tableIndex;
                }
                OrderedMap<string, ISymbolTable> index = new OrderedMap<string, ISymbolTable>(new CaseInsensitiveComparer());
                foreach (NodeSet set in this.Values)
                {
                    foreach (ITypeNode column in set.GetItems())
                    {
                        string tableName = column.GetOwner().GetQualifiedName();
                        ISymbolTable group;
                        if (index.ContainsKey(tableName))
                        {
                            group = index.Get(tableName);
                        }
                        else
                        {
                            group = new ColumnGroup();
                            index.Put(tableName, group);
                        }
                        group.AddSymbol(column);
                    }
                }
                tableIndex = index;
                return index;
            }
        }
        /// <summary>
        /// A plain list of columns exposed as a symbol table. The size field starts at -1 and is
        /// read and written only through GetSize and SetSize.
        /// </summary>
        public sealed class ColumnGroup : RecordList2<ITypeNode>, ISymbolTable
        {
            private int size = -1;
            public ColumnGroup()
            {
            }
            public int GetSize()
            {
                int result = size;
                return result;
            }
            public void SetSize(int value)
            {
                size = value;
            }
            public RecordList2<ITypeNode> GetSymbols()
            {
                // Returns the list itself, so changes made through the result change the group.
                RecordList2<ITypeNode> result = this;
                return result;
            }
            public void AddSymbol(ITypeNode symbol)
            {
                Add(symbol);
            }
        }
        /// <summary>
        /// A column node backed by a string literal holding the column name. It reports itself as a
        /// literal except while Wrap runs.
        /// </summary>
        internal sealed class LiteralColumn : AliasedOperator
        {
            private bool wrapping = false;
            /// <summary>
            /// Creates a literal column.
            /// </summary>
            /// <param name="index"> Parameter index. </param>
            /// <param name="name"> Column alias name. </param>
            /// <param name="table"> Source table of the column. </param>
            public LiteralColumn(int index, string name, QualifiedName table)
                : base(new ValueExpression(new SqlValue(LiteralKind.String, name)), null, name, name)
            {
                // index serves as both arity and position, and CreateCopy reads it back through
                // GetArity.
                this.SetArity(index);
                this.SetPosition(index);
                this.SetOwner(table);
            }
            /// <summary>
            /// Preparation does nothing for this node.
            /// </summary>
            public override void Prepare(ICompilationContext context)
            {
            }
            public override IElement Wrap(IChildCollection children)
            {
                // The flag is reset in finally, so an exception from base.Wrap cannot leave the
                // node reporting non-literal.
                try
                {
                    this.wrapping = true;
                    return base.Wrap(children);
                }
                finally
                {
                    this.wrapping = false;
                }
            }
            public override bool IsLiteral()
            {
                bool result = !(this.wrapping);
                return result;
            }
            /// <summary>
            /// Creates a copy of the node.
            /// </summary>
            /// <returns></returns>
            protected override ColumnExprBase CreateCopy()
            {
                // Copies carry the same index, name and owner table.
                ColumnExprBase copy = new LiteralColumn(this.GetArity(), this.GetName(), this.GetOwner());
                return copy;
            }
        }
    }
}
