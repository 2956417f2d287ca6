/*
 * Rewrites the CROSS APPLY table-valued functions in a statement's FROM tree into a chain of
 * cross-apply joins against generated cache blocks. RewriteStatement clones the plan and hands its
 * select block to RewriteFromTree, which recurses down the right side of each join before handling
 * the current block. Two parallel stacks, one of names and one of column sets, are shared through
 * the recursion and ExpandTableFunctions. Unqualified column references in function arguments are
 * bound against the name at index 0 of the names stack. SchemaColumnIndexer separately reads the
 * first and last column ordinals from a row's column metadata.
 */
using System;
using System.Collections.Generic;

namespace FileWriting {
    /// <summary>
    /// Rewrites CROSS APPLY table-valued function calls in a statement's FROM tree into cross-apply joins
    /// against generated cache blocks.
    /// </summary>
    internal sealed class CrossApplyRewriter : QueryRewriterBase {
        /// <summary>
        /// True when the block carries a generated cross-apply cache name.
        /// </summary>
        public static bool IsCrossApplyAlias(SelectBlock block) {
            // The prefix matches the names RewriteFromTree builds as the prefix plus a per-block
            // counter; a null block or null name gives false.
            bool result = block != null && block.GetName() != null && block.GetName().StartsWith("_ca1234567890");
            return result;
        }

        /// <summary>
        /// Resolves unqualified column references in the function arguments of a block's table functions and
        /// rebuilds the table function chain where an alias or column list is missing. A STRING_SPLIT call
        /// without a column list gets a single "value" column.
        /// </summary>
        private static SelectBlock ExpandTableFunctions(SelectBlock block, WorkStack<string> names, WorkStack<string[]> columnSets) {
            // The chain is collected onto a stack so the second loop visits it last-to-first and
            // can relink rebuilt nodes through their next pointers while keeping the original
            // order.
            WorkStack<TableReference> pending = new WorkStack<TableReference>();
            TableReference reference = block.GetTableFunctions();
            while (reference != null) {
                pending.Push(reference);
                // Arguments are rewritten before this function's own name is pushed, so they
                // resolve against the names already in scope.
                RewriteArguments(reference.GetFunction(), names, columnSets);
                // When there is no alias, the function's own name is used, which assumes the
                // function node is a NamedExpression.
                names.Push(NameHelper.IsNullOrEmpty(reference.GetAlias()) ? ((NamedExpression)reference.GetFunction()).GetName() : reference.GetAlias());
                string[] columnNames = new string[reference.GetColumns().GetSize()];
                for (int index = 0; index < reference.GetColumns().GetSize(); index++) {
                    ColumnDefinition column = reference.GetColumns().Get(index);
                    columnNames[index] = column.Name;
                }
                // Every name and column set pushed here is popped again in the second loop, so
                // both stacks end at the depth they had on entry.
                columnSets.Push(columnNames);
                reference = reference.GetNext();
            }
            bool rebuilt = false;
            TableReference result = null;
            while (pending.GetCount() > 0) {
                reference = pending.Pop();
                NodeList<ColumnDefinition> columns = reference.GetColumns();
                // Once one node is rebuilt, every earlier node must be rebuilt as well so its next
                // pointer reaches the new node. For example, in A->B->C where only C lacks an
                // alias, C, B and A are all rebuilt. If only A lacks one, C and B are reused as
                // they are.
                if (rebuilt || NameHelper.IsNullOrEmpty(reference.GetAlias()) || columns.GetSize() == 0) {
                    string alias = reference.GetAlias();
                    // A STRING_SPLIT call with no declared columns gets a single varchar(2000)
                    // column named "value", added to the existing column list.
                    if (columns.GetSize() == 0 && NameHelper.EqualsIgnoreCase(((NamedExpression)reference.GetFunction()).GetName(), "STRING_SPLIT")) {
                        ColumnDefinition valueColumn = new ColumnDefinition();
                        valueColumn.Name = "value";
                        valueColumn.TypeName = "varchar";
                        valueColumn.Size = "2000";
                        columns.Add(valueColumn);
                    }
                    // The alias is carried over unchanged and may still be empty; the new node
                    // links to the previously built result.
                    result = new TableReference(reference.GetFunction(), alias, columns, result);
                    rebuilt = true;
                } else {
                    result = reference;
                }
                names.Pop();
                columnSets.Pop();
            }
            // A new block is built only when some node was rebuilt; otherwise the same instance is
            // returned.
            SelectBlock expanded = rebuilt ? new SelectBlock(block.GetCatalog(), block.GetSchema(), block.GetName(), block.GetAlias(), block.GetJoin(), block.GetParentBlock(), block.GetPlan(), block.GetValueDescriptor(), result, (HintSet)null) : block;
            return expanded;
        }

        /// <summary>
        /// The call's argument list is edited in place, and an argument is replaced only when
        /// RewriteArgument returns a different instance.
        /// </summary>
        private static void RewriteArguments(Context call, WorkStack<string> names, WorkStack<string[]> columnSets) {
            NodeList<ExpressionNode> arguments = call.GetArguments();
            for (int index = 0; index < arguments.GetSize(); index++) {
                ExpressionNode argument = arguments.Get(index);
                ExpressionNode rewritten = RewriteArgument(argument, names, columnSets);
                if (!ReferenceEquals(argument, rewritten)) {
                    arguments.RemoveAt(index);
                    arguments.InsertAt(index, rewritten);
                }
            }
        }

        /// <summary>
        /// Nested calls are handled recursively. A derived table reference with no table is bound
        /// to a new block named after names.Get(0), and any other node is returned as it is.
        /// </summary>
        private static ExpressionNode RewriteArgument(ExpressionNode node, WorkStack<string> names, WorkStack<string[]> columnSets) {
            if (node is Context) {
                RewriteArguments((Context)node, names, columnSets);
            } else if (!(node is LiteralNode) && node is DerivedTableRef) {
                DerivedTableRef reference = (DerivedTableRef)node;
                if (reference.GetTable() == null) {
                    // With more than one name in scope the binding is ambiguous, so a column error
                    // is reported; if the reporter returns, the reference is still bound.
                    if (names.GetCount() > 1) {
                        ErrorReporter.ReportColumnError(reference.GetName(), (SelectBlock)null);
                    }
                    SelectBlock table = new SelectBlock(names.Get(0));
                    reference = new DerivedTableRef(table, reference.GetName(), reference.GetSchema(), reference.GetPrefix(), reference.GetOptions());
                    node = reference;
                }
            }
            return node;
        }

        public CrossApplyRewriter(RequestContext context, RewriteOptions options) : base(context, options) {
        }

        /// <summary>
        /// Recursively walks the FROM tree and replaces each table-valued function of a block with a cross-apply
        /// join against a generated cache block. Returns null when nothing needs rewriting.
        /// </summary>
        private static SelectBlock RewriteFromTree(SelectBlock block, SchemaContext schema, NodeList<ParameterValue> parameters, HashSet<string> lateralAliases, WorkStack<string> names, WorkStack<string[]> columnSets) {
            // This block's alias (or its name) and a column set holding "*" stay pushed while the
            // block is processed; the finally block pops both, even on an exception.
            names.Push(block.HasAlias() ? block.GetAlias() : block.GetName());
            WorkStack<string[]> allColumnSets = columnSets;
            string[] allColumns = new string[1];
            allColumns[0] = "*";
            allColumnSets.Push(allColumns);
            try {
                JoinClause join = block.GetJoin();
                if (join != null) {
                    // A null result from the right side means nothing beneath it changed.
                    SelectBlock right = RewriteFromTree(join.GetRight(), schema, parameters, lateralAliases, names, columnSets);
                    if (right != null) {
                        join = new JoinClause(join.GetKind(), right, join.GetCondition(), join.GetUsing(), join.GetHints());
                        if (!block.HasTableFunctions()) {
                            // Only the join changed here, so the block is copied with the new join
                            // and its existing function list.
                            return new SelectBlock(block.GetCatalog(), block.GetSchema(), block.GetName(), block.GetAlias(), join,
                                block.GetParentBlock(), block.GetPlan(), block.GetValueDescriptor(), block.GetTableFunctions(), (HintSet)null);
                        }
                    }
                }
                // Null tells the caller this subtree is unchanged and the original block can be
                // kept.
                if (!block.HasTableFunctions()) {
                    return null;
                }
                block = ExpandTableFunctions((SelectBlock)block.Clone(), names, columnSets);
                // The counter restarts at 1 for each block. Functions are popped last-first, so
                // the last function in the chain gets number 1.
                int cacheNumber = 1;
                WorkStack<TableReference> pending = new WorkStack<TableReference>();
                TableReference reference = block.GetTableFunctions();
                while (reference != null) {
                    pending.Push(reference);
                    reference = reference.GetNext();
                }
                int functionCount = pending.GetCount();
                // Each function wraps the join built so far. For F1->F2, F2 becomes cache 1
                // holding the original join, and F1 becomes cache 2 cross-applied over cache 1.
                // The block's final join then cross-applies cache 2.
                while (pending.GetCount() > 0) {
                    reference = pending.Pop();
                    NodeList<ExpressionNode> arguments = new NodeList<ExpressionNode>();
                    Context call = (Context)reference.GetFunction().Clone();
                    string alias = reference.GetAlias();
                    string functionName;
                    if (NameHelper.IsNullOrEmpty(alias)) {
                        // A missing alias is accepted only when the block has exactly one
                        // function.
                        if (functionCount > 1) {
                            throw new Exception(string.Concat("Table-valued function '", ((NamedExpression)call).GetName(), "' in CROSS APPLY clause requires an alias"));
                        }
                    } else {
                        // The alias is stored lowercased.
                        lateralAliases.Add(alias.ToLower());
                    }
                    NodeList<ColumnDefinition> columns = reference.GetColumns();
                    // With declared columns the wrapper takes OUTPARNUM, P1..Pn, INPARNUM, the
                    // cloned original arguments and then CA. For example, alias t with columns a,b
                    // calling f(x) gives OUTPARNUM=2, P1="t.a", P2="t.b", INPARNUM=1, x, and CA
                    // set to the registered cache name.
                    if (columns.GetSize() > 0) {
                        arguments.Add(new NamedParameter("OUTPARNUM", new ParameterValue(new ParameterDescriptor(11, columns.GetSize(), (TypeInfo)null))));
                        for (int index = 0; index < columns.GetSize(); index++) {
                            ColumnDefinition column = columns.Get(index);
                            string columnName = NameHelper.IsNullOrEmpty(alias) ? column.Name : string.Concat(alias, ".", column.Name);
                            arguments.Add(new NamedParameter("P" + (index + 1), new ParameterValue(new ParameterDescriptor(DataTypeCode.String, columnName))));
                        }
                        arguments.Add(new NamedParameter("INPARNUM", new ParameterValue(new ParameterDescriptor(11, call.GetArguments().GetSize(), (TypeInfo)null))));
                        NodeEnumerator<ExpressionNode> enumerator = call.GetArguments().GetNodeEnumerator();
                        try {
                            while (enumerator.MoveNext()) {
                                ExpressionNode argument = enumerator.Current;
                                arguments.Add((ExpressionNode)argument.Clone());
                            }
                        } finally {
                            if (enumerator != null) {
                                ((IDisposable)enumerator).Dispose();
                            }
                        }
                        // The registered source is given a null next pointer, so only this one
                        // function is registered.
                        TableReference cacheSource = new TableReference(reference.GetFunction(), reference.GetAlias(), reference.GetColumns(), null);
                        string cacheName = PlanCompiler.GetInstance().RegisterTableFunction(cacheSource);
                        if (cacheName == null) {
                            throw new Exception(ResourceStrings.CacheNameMissing);
                        }
                        arguments.Add(new NamedParameter("CA", new ParameterValue(new ParameterDescriptor(DataTypeCode.String, cacheName))));
                        functionName = ResourceStrings.CrossApplyCacheFunction;
                    } else {
                        // Without a column list, the whole cloned call becomes the single argument
                        // of the default table-function wrapper.
                        arguments.Add(call);
                        functionName = AliasDefaults.TableFunction;
                    }
                    Context wrapper = new Context(functionName, call.GetSchema(), arguments);
                    NodeList<NamedExpression> selectList = new NodeList<NamedExpression>();
                    selectList.Add(wrapper);
                    // The cache block's plan selects only the wrapper call, from a "#DUMMY"
                    // placeholder carrying the function's alias, and shares the statement's
                    // parameters.
                    PlanContext plan = new QueryPlanBuilder(new PlanContext(schema), false, false);
                    plan.SetParameters(parameters);
                    plan.SetSelectList(selectList);
                    plan.SetSelectBlock(new SelectBlock("#DUMMY", alias));
                    // Catalog, schema, parent, value descriptor and function list are null; the
                    // join built so far is nested inside this cache block.
                    SelectBlock cacheBlock = new SelectBlock((string)null, (string)null, "_ca1234567890" + cacheNumber++, alias, join, (SelectBlock)null, plan, (ValueDescriptor)null, (TableReference)null, (HintSet)null);
                    join = new JoinClause(JoinKind.CrossApply, cacheBlock, (WhereClause)null);
                }
                // The function list is not passed on, because the cache-block joins have replaced
                // it.
                return new SelectBlock(block.GetCatalog(), block.GetSchema(), block.GetName(), block.GetAlias(), join);
            } finally {
                names.Pop();
                columnSets.Pop();
            }
        }

        /// <summary>
        /// Rewrites a copy of the statement's plan so that its CROSS APPLY table functions read from generated
        /// cache blocks; returns null when the plan is not rewritten.
        /// </summary>
        protected override QueryPlan RewriteStatement(RequestContext context) {
            QueryPlan plan = context.GetStatement().GetQuery().GetPlan();
            // Only PlanContext plans are rewritten; for any other plan, null means no rewrite.
            if (!(plan is PlanContext)) {
                return null;
            }
            SelectBlock block = plan.GetSelectBlock();
            HashSet<string> lateralAliases = new HashSet<string>();
            WorkStack<string> names = new WorkStack<string>();
            WorkStack<string[]> columnSets = new WorkStack<string[]>();
            // The select block was read from the original plan, but the rewrite is installed on
            // this clone.
            plan = (QueryPlan)plan.Clone();
            SelectBlock rewritten = RewriteFromTree(block, plan.GetSchema(), ((StatementParameters)plan).GetParameters(), lateralAliases, names, columnSets);
            if (rewritten == null) {
                return null;
            }
            plan.SetSelectBlock(rewritten);
            return plan;
        }

        /// <summary>
        /// Binds the source through the base implementation, always with the flag cleared.
        /// </summary>
        protected override SourceNode BindSource(SourceInfo source, SourceContext context, bool option) {
            // The caller's option is ignored, and the base binding is done with false.
            SourceNode node = base.BindSource(source, context, false);
            return node;
        }
    }

    /// <summary>
    /// Reads the first and last column ordinals from the column metadata of a row.
    /// </summary>
    internal class SchemaColumnIndexer : ColumnOrdinalReaderBase {
        public SchemaColumnIndexer(ColumnSource source, SourceInfo info, ParseContext context) : base(source, info, context) {
        }

        protected override int GetFirstOrdinal(RowAccessor<ColumnSource> row) {
            // The double cast through object compiles for any source type, and it throws
            // InvalidCastException at run time if the source is not ColumnMetadata.
            ColumnMetadata metadata = (ColumnMetadata)(object)row.GetSource();
            int ordinal = metadata.GetStartOrdinal();
            return ordinal;
        }

        protected override int GetLastOrdinal(RowAccessor<ColumnSource> row) {
            ColumnMetadata metadata = (ColumnMetadata)(object)row.GetSource();
            int ordinal = metadata.GetEndOrdinal();
            return ordinal;
        }
    }
}
