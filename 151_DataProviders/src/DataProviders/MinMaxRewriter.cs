/*
 * Rewrites a single-table query whose select list holds only MIN or MAX calls over one column into
 * a sorted nested query wrapped by an outer aggregate. ResolveDefinition checks the query shape
 * and registers each select column through TryRegisterAggregate into aggregates. All of them must
 * then share one function and one column. The inner clone selects that column under each
 * aggregate's j() value, ordered ascending for MIN or descending for MAX, and receives the number
 * literal 1 through X; the outer query applies the same function again over the nested result.
 * CreateResult can refuse the rewrite, based on the factory's support info, before the base result
 * is built.
 */
namespace DataProviders {
    internal sealed class MinMaxRewriter: TempTableBuilder {
        /// <summary>
        /// Accepted MIN/MAX calls; filled by TryRegisterAggregate during the select-list scan and
        /// read back in ResolveDefinition.
        /// </summary>
        private ItemList<FuncCall> aggregates = new ItemList<FuncCall>();
        public MinMaxRewriter(IDocumentSource source, IConnectionPool pool) : base(source, pool) {
        }
        private bool TryRegisterAggregate(SqlExpr expression) {
            IConnection function = GetUsableReference(expression);
            ExprList<SqlExpr> arguments;
            bool result;
            // A null reference from GetUsableReference means the expression is rejected at once.
            bool skip = !(function == null);
            if (!skip) {
                result = false;
            } else {
                skip = !TextUtil.N(function.GetConnectionString(), MinFunction) && !TextUtil.N(function.GetConnectionString(), MaxFunction);
                if (!skip) {
                    arguments = ((FuncCall)expression).X();
                    // The single argument must be a column reference, so MIN(a + 1) or MIN(1) is
                    // rejected.
                    skip = arguments == null || arguments.j() != 1 || !(arguments.P(0) is ColumnRef);
                    if (!skip) {
                        skip = this.IsUsable(function);
                        if (!skip) {
                            aggregates.Add((FuncCall)expression);
                        }
                        // Returns true once the name and argument shape match.
                        return true;
                    }
                }
                result = false;
            }
            return result;
        }
        protected override QueryNode ResolveDefinition(IDocumentSource source) {
            QueryNode query = source.dp().v().X();
            QueryScope scope;
            ExprList<Mid> items;
            Mid primary;
            ExprNode column;
            ColumnRef firstColumn;
            FuncCall firstFunction;
            ExprList<ExprNode> columns;
            FuncCall aggregate;
            ExprList<SqlExpr> arguments;
            SqlExpr argument;
            ColumnRef reference;
            ExprNode projected;
            bool isMin;
            QueryScope inner;
            ExprNode orderColumn;
            OrderItem orderItem;
            ExprList<OrderItem> orderItems;
            ExprList<ExprNode> outerColumns;
            ExprNode innerColumn;
            ExprList<SqlExpr> outerArguments;
            FuncCall outerFunction;
            Mid nested;
            QueryScope outer;
            QueryNode result;
            bool accepted = query is QueryScope;
            if (!accepted) {
                result = null;
            } else {
                // Requires no filters, no sort keys, no WHERE, exactly one entry in GetItems, and
                // a primary item without arguments, source, parent or join spec; any other shape
                // returns null.
                accepted = query.GetFilters() == null || !(query.GetFilters().j() > 0);
                if (!accepted) {
                    result = null;
                } else {
                    accepted = query.GetSortKeys() == null || !(query.GetSortKeys().j() > 0);
                    if (!accepted) {
                        result = null;
                    } else {
                        scope = (QueryScope)query;
                        accepted = scope.GetWhere() == null;
                        if (!accepted) {
                            result = null;
                        } else {
                            items = scope.GetItems();
                            accepted = items != null && items.j() == 1;
                            if (!accepted) {
                                result = null;
                            } else {
                                primary = query.GetPrimaryItem();
                                accepted = !primary.HasArguments() && !primary.HasSource() && !primary.HasParent() && !primary.HasJoinSpec();
                                if (!accepted) {
                                    result = null;
                                } else {
                                    using (ExprEnumerator<ExprNode> sourceEnumerator = query.GetSources().Y()) {
                                        while (sourceEnumerator.MoveNext()) {
                                            column = sourceEnumerator.Current;
                                            accepted = TryRegisterAggregate((SqlExpr)column);
                                            if (!accepted) {
                                                // Any select column that is not a matching MIN/MAX
                                                // call aborts the rewrite.
                                                return null;
                                            }
                                        }
                                    }
                                    firstColumn = null;
                                    firstFunction = null;
                                    columns = null;
                                    using (TextEnumerator<FuncCall> aggregateEnumerator = aggregates.GetItemEnumerator()) {
                                        while (aggregateEnumerator.MoveNext()) {
                                            aggregate = aggregateEnumerator.Current;
                                            arguments = aggregate.X();
                                            // Rechecks each recorded call; registration has
                                            // already limited the argument count to one.
                                            accepted = arguments != null && !(arguments.j() > 1);
                                            if (!accepted) {
                                                return null;
                                            }
                                            argument = arguments.P(0);
                                            accepted = argument is ColumnRef;
                                            if (!accepted) {
                                                return null;
                                            }
                                            reference = (ColumnRef)argument;
                                            accepted = !(firstColumn == null);
                                            if (!accepted) {
                                                firstColumn = reference;
                                                firstFunction = aggregate;
                                            } else {
                                                // Every aggregate must use the same column and
                                                // function as the first. MIN(a), MIN(a) passes, but
                                                // MIN(a), MAX(a) and MIN(a), MIN(b) return null,
                                                // because one sort order serves only one function on
                                                // one column.
                                                accepted = TextUtil.N(firstColumn.r(), reference.r()) && TextUtil.N(firstFunction.r(), aggregate.r());
                                                if (!accepted) {
                                                    return null;
                                                }
                                            }
                                            // Each projection reads the aggregated column from the
                                            // primary item's GetObject() and carries the
                                            // aggregate's j() value, so repeated aggregates keep
                                            // separate entries.
                                            projected = new ColumnRef((Mid)primary.GetObject(), reference.r(), ((ExprNode)aggregate).j());
                                            accepted = !(columns == null);
                                            if (!accepted) {
                                                columns = new ExprList<ExprNode>();
                                            }
                                            columns.Add(projected);
                                        }
                                    }
                                    // With no aggregates recorded, firstColumn stays null and
                                    // there is no rewrite.
                                    accepted = !(firstColumn == null);
                                    if (!accepted) {
                                        result = null;
                                    } else {
                                        isMin = TextUtil.N(firstFunction.r(), MinFunction);
                                        inner = (QueryScope)query.Clone();
                                        inner.SetSources(columns);
                                        orderColumn = new ColumnRef((Mid)primary.GetObject(), firstColumn.r());
                                        // MIN sorts ascending and MAX descending so the wanted
                                        // value comes first; the order items are handed to
                                        // SetJoins on the inner clone.
                                        orderItem = new OrderItem(orderColumn, isMin ? xWW.Ascending : xWW.Descending, true, false);
                                        orderItems = new ExprList<OrderItem>();
                                        orderItems.Add(orderItem);
                                        inner.SetJoins(orderItems);
                                        // inner.X receives the number literal 1.
                                        inner.X(new Literal(LiteralType.Number, "1"));
                                        outerColumns = new ExprList<ExprNode>();
                                        using (ExprEnumerator<ExprNode> columnEnumerator = columns.Y()) {
                                            while (columnEnumerator.MoveNext()) {
                                                innerColumn = columnEnumerator.Current;
                                                outerArguments = new ExprList<SqlExpr>();
                                                // Each outer column repeats MIN or MAX over the
                                                // inner column named by its j() value, so the outer
                                                // query stays an aggregate query.
                                                outerArguments.Add(new ColumnRef(innerColumn.j()));
                                                outerFunction = new FuncCall(isMin ? MinFunction : MaxFunction, outerArguments);
                                                outerColumns.Add(outerFunction);
                                            }
                                        }
                                        // The nested item keeps the primary item's schema name.
                                        // The outer scope is new and built only from the dialect
                                        // l(), so it carries none of the original's other
                                        // settings.
                                        nested = Mid.ForNestedQuery(inner).r(primary.GetSchemaName()).B();
                                        outer = new QueryScope(((CommandParameters)query).l());
                                        outer.SetPrimaryItem(nested);
                                        outer.SetSources(outerColumns);
                                        result = outer;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        protected override MVq CreateResult(IContextFactory factory, IDocumentSource source, bool flag) {
            CommandExecution execution = source.dp();
            IInfoHolder info = factory.tg(source);
            ILogger logger;
            MWp validator;
            MVq result;
            MHc support = info.GetInfoA();
            // The factory's support info decides the outcome. Unsupported refuses. Conditional
            // runs an MWp validator, logs its e() result and refuses unless W() holds. Any other
            // value goes straight to the base result, and a refusal returns null.
            switch (support) {
            case MHc.Conditional:
                logger = SessionAuthenticator.e(source);
                validator = new MWp(execution.v().i(), factory.Rg(), factory.RH(), logger);
                validator.r(info, false);
                logger.cy(info, validator.e());
                bool failed = !validator.W();
                if (!failed) {
                    break;
                }
                return null;
            case MHc.Unsupported:
                return null;
            }
            result = base.CreateResult(factory, source, flag);
            return result;
        }
        private static string MinFunction = "MIN";
        private static string MaxFunction = "MAX";
    }
}
