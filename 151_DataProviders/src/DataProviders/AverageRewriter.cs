/*
 * Rewrites a single-table query whose select list holds only COUNT(1) or SUM(1) calls and whose
 * WHERE compares one such call with an integer literal. ResolveDefinition checks that shape and
 * collects each matched call in aggregates through TryRegisterAggregate, while RewriteCondition
 * turns the WHERE into a comparison on a column. The result is an outer query over a nested clone
 * that selects only COUNT(*). Every original column and the condition read that one count column.
 * Any mismatch makes ResolveDefinition return null.
 */
namespace DataProviders {
    internal sealed class AverageRewriter : TempTableBuilder {
        /// <summary>
        /// Matched COUNT/SUM calls in the order they were accepted; filled both by the select-list
        /// scan and by RewriteCondition, and it must be non-empty before a rewrite is built.
        /// </summary>
        private ItemList<FuncCall> aggregates = new ItemList<FuncCall>();
        public AverageRewriter(IDocumentSource source, IConnectionPool pool) : base(source, pool) {
        }
        /// <summary>
        /// Builds COUNT(*) with a PseudoColumnNode argument; each call returns a new instance, so
        /// every use site gets its own node.
        /// </summary>
        private FuncCall CreateCountStar() {
            ExprList<SqlExpr> arguments = new ExprList<SqlExpr>();
            arguments.Add(new PseudoColumnNode());
            FuncCall count = new FuncCall(CountFunction, arguments);
            return count;
        }
        private FuncCall GetCountStar() {
            FuncCall count = CreateCountStar();
            return count;
        }
        private bool IsIntegerLiteral(SqlExpr expression, bool requireOne) {
            LiteralFactory literal = expression.MR();
            bool result;
            // Accepts only a literal whose X() code is 11; with requireOne its v(-1000) value must
            // also be 1, so COUNT(2) fails while a comparison operand such as 5 passes when
            // requireOne is false.
            bool rejected = literal == null || literal.X() != 11 || requireOne && !(literal.v(-1000) == 1);
            if (!rejected) {
                result = true;
            } else {
                result = false;
            }
            return result;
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
                skip = !TextUtil.N(function.GetConnectionString(), CountFunction) && !TextUtil.N(function.GetConnectionString(), SumFunction);
                if (!skip) {
                    arguments = ((FuncCall)expression).X();
                    // Exactly one argument, and it must be the integer literal 1; COUNT(1) and
                    // SUM(1) both equal the number of rows, which is why a single COUNT(*) can
                    // stand in for them.
                    skip = arguments == null || arguments.j() != 1 || !IsIntegerLiteral(arguments.P(0), true);
                    if (!skip) {
                        // The call is recorded only when IsUsable accepts the function, but true
                        // is returned either way once the name and argument match.
                        skip = !base.IsUsable(function);
                        if (!skip) {
                            this.aggregates.Add((FuncCall)expression);
                        }
                        return true;
                    }
                }
                result = false;
            }
            return result;
        }
        private BinaryExpr RewriteCondition(ValueExpr condition) {
            BinaryExpr comparison, rewritten;
            bool matched = condition is BinaryExpr;
            if (!matched) {
                rewritten = null;
            } else {
                comparison = (BinaryExpr)condition;
                // First tries an aggregate on the left and an integer literal on the right;
                // TryRegisterAggregate runs before the literal check, so a matching left-hand call
                // is recorded even when this branch is not taken.
                matched = !this.TryRegisterAggregate(comparison.VJ()) || !IsIntegerLiteral(comparison.Vn(), false);
                if (!matched) {
                    // The operator Vp() and the literal Vn() are kept; the aggregate side becomes
                    // a column reference named by the j() value of a fresh COUNT(*).
                    rewritten = new BinaryExpr((SqlExpr)new ColumnRef(((ExprNode)this.GetCountStar()).j()), comparison.Vp(), comparison.Vn());
                } else {
                    // The mirrored form, such as 5 < COUNT(1), keeps the literal on the left and
                    // puts the count column on the right.
                    matched = !this.TryRegisterAggregate(comparison.Vn()) || !IsIntegerLiteral(comparison.VJ(), false);
                    if (!matched) {
                        rewritten = new BinaryExpr(comparison.VJ(), comparison.Vp(), (SqlExpr)new ColumnRef(((ExprNode)this.GetCountStar()).j()));
                    } else {
                        rewritten = null;
                    }
                }
            }
            return rewritten;
        }
        protected override QueryNode ResolveDefinition(IDocumentSource source) {
            QueryNode query = source.dp().v().X();
            Mid primary;
            ExprList<ExprNode> columns;
            ExprNode column;
            BinaryExpr condition;
            QueryScope inner;
            Mid innerSource;
            ExprList<ExprNode> outerColumns;
            ExprNode outerColumn;
            QueryScope outer;
            ExprList<ExprNode> innerColumns;
            QueryNode result;
            bool accepted = query is QueryScope;
            if (!accepted) {
                result = null;
            } else {
                // Filters and sort keys must be absent or empty, and the primary item must be a
                // plain table with no arguments, source, parent or join spec.
                accepted = query.GetFilters() == null || !(query.GetFilters().j() > 0);
                if (!accepted) {
                    result = null;
                } else {
                    accepted = query.GetSortKeys() == null || !(query.GetSortKeys().j() > 0);
                    if (!accepted) {
                        result = null;
                    } else {
                        primary = query.GetPrimaryItem();
                        accepted = !primary.HasArguments() && !primary.HasSource() && !primary.HasParent() && !primary.HasJoinSpec();
                        if (!accepted) {
                            result = null;
                        } else {
                            columns = query.GetSources();
                            accepted = !(columns.j() == 0);
                            if (!accepted) {
                                result = null;
                            } else {
                                using (ExprEnumerator<ExprNode> sourceEnumerator = columns.Y()) {
                                    while (sourceEnumerator.MoveNext()) {
                                        column = sourceEnumerator.Current;
                                        // A single non-matching select column aborts the whole
                                        // rewrite.
                                        accepted = this.TryRegisterAggregate((SqlExpr)column);
                                        if (!accepted) {
                                            return null;
                                        }
                                    }
                                }
                                // A WHERE that is missing or is not a BinaryExpr in the expected
                                // form yields null here, and so no rewrite.
                                condition = this.RewriteCondition(((QueryScope)query).GetWhere());
                                accepted = !(condition == null);
                                if (!accepted) {
                                    result = null;
                                } else {
                                    accepted = !(aggregates.CountItems() == 0);
                                    if (!accepted) {
                                        result = null;
                                    } else {
                                        inner = (QueryScope)query.Clone();
                                        // The nested item is named from the query's F() value,
                                        // wraps the inner clone and keeps the primary item's
                                        // schema name.
                                        innerSource = Mid.ForName(((CommandParameters)query).F()).K(inner).i(query.GetPrimaryItem().GetSchemaName()).i();
                                        outerColumns = new ExprList<ExprNode>();
                                        using (ExprEnumerator<ExprNode> columnEnumerator = query.GetSources().Y()) {
                                            while (columnEnumerator.MoveNext()) {
                                                column = columnEnumerator.Current;
                                                // Every outer column reads the same count column
                                                // from the nested item under the original column's
                                                // j() value, so SELECT COUNT(1), SUM(1) gives two
                                                // columns that both carry the row count.
                                                outerColumn = new ColumnRef(innerSource, ((ExprNode)this.GetCountStar()).j(), column.j());
                                                outerColumns.Add(outerColumn);
                                            }
                                        }
                                        // Both clones have their WHERE cleared: the inner one
                                        // counts all rows, and the outer one gets the rewritten
                                        // comparison through SetCondition instead.
                                        outer = (QueryScope)query.Clone();
                                        outer.SetWhere(null);
                                        innerColumns = new ExprList<ExprNode>();
                                        innerColumns.Add(this.GetCountStar());
                                        inner.SetWhere(null);
                                        inner.SetSources(innerColumns);
                                        outer.SetPrimaryItem(innerSource);
                                        outer.SetCondition(condition);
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
        /// <summary>
        /// Function names are compared against these constants through TextUtil.N.
        /// </summary>
        private static string SumFunction = "SUM";
        private static string CountFunction = "COUNT";
    }
}
