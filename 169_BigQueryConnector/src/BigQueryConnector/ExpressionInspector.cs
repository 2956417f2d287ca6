/*
 * Answers yes/no questions about query trees without changing them. The volatility checks walk
 * function calls recursively: ConditionFactory.m decides at each call, and ConditionFactory.J is
 * used only at the top of the strict variant. The list versions stop at the first hit. The other
 * methods inspect a statement's iH() items or follow reference chains through h()/U() and
 * Gv()/L().b(). CanEliminateJoin combines those walks with MatchesSwappedKeys.
 */
using System;

namespace BigQueryConnector {
    /// <summary>
    /// Static checks on expressions, select lists and join trees used during normalization.
    /// </summary>
    internal sealed class ExpressionInspector {
        /// <summary>
        /// Determines whether any item of the specified list is a volatile expression.
        /// </summary>
        public static bool ContainsVolatileItem(ExpressionList<ColumnExpr> paramValues) {
            bool result = false;
            // An empty list yields false; the using block disposes the cursor whether the loop
            // finishes or breaks early.
            using (Cursor2<ColumnExpr> cursor = paramValues.O()) {
                while (cursor.MoveNext()) {
                    ColumnExpr pv = cursor.Current;
                    bool isVolatile = IsVolatileExpression(pv);
                    if (isVolatile) {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Determines whether the specified expression or any of its arguments is a volatile function call.
        /// </summary>
        public static bool IsVolatileExpression(ConditionOperand element) {
            bool result = false;
            // Anything that is not a FunctionCall yields false, which ends the recursion at the
            // leaves.
            if (element is FunctionCall) {
                FunctionCall func = (FunctionCall) element;
                ExpressionList<ConditionOperand> args = func.h();		// operator arguments
                // A call that passes m counts as volatile by itself; otherwise its arguments are
                // checked depth-first until one does.
                if (ConditionFactory.m(func.p())) {
                    result = true;
                } else {
                    using (Cursor2<ConditionOperand> cursor = args.O()) {
                        while (cursor.MoveNext()) {
                            ConditionOperand arg = cursor.Current;
                            bool isVolatile = IsVolatileExpression(arg);
                            if (isVolatile) {
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Determines whether any item of the specified list is a volatile expression
        /// under the strict check.
        /// </summary>
        public static bool ContainsVolatileItemStrict(ExpressionList<ColumnExpr> fromItems) {
            bool result = false;
            using (Cursor2<ColumnExpr> cursor = fromItems.O()) {
                while (cursor.MoveNext()) {
                    ColumnExpr from = cursor.Current;
                    bool isVolatile = IsVolatileExpressionStrict(from);
                    if (isVolatile) {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Determines whether the specified expression is a volatile function call under
        /// the strict check, or has a volatile argument.
        /// </summary>
        public static bool IsVolatileExpressionStrict(ConditionOperand element) {
            bool result = false;
            if (element is FunctionCall) {
                FunctionCall func = (FunctionCall) element;
                ExpressionList<ConditionOperand> args			= func.h();		// operator arguments
                // Only this top-level test uses J; arguments are checked with the non-strict
                // IsVolatileExpression, so a nested call counts when m accepts it.
                if (ConditionFactory.J(func.p())) {
                    result = true;
                } else {
                    using (Cursor2<ConditionOperand> cursor = args.O()) {
                        while (cursor.MoveNext()) {
                            ConditionOperand arg = cursor.Current;
                            bool isVolatile = IsVolatileExpression(arg);
                            if (isVolatile) {
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Determines whether the statement is a query list with more than one entry.
        /// </summary>
        protected internal static bool HasMultipleSelectItems(QueryNode stmt) {
            bool result = false;
            // Any node that is not a QueryList yields false.
            if (stmt is QueryList) {
                QueryList gStmt = (QueryList) stmt;
                if (gStmt.Q().t() > 1) {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Determines whether the statement has no entries in uT() and its select items
        /// consist only of aggregate calls over literals or of values that are not read
        /// from a real table. SUM, COUNT and COUNT_BIG rule the statement out.
        /// </summary>
        protected internal static bool IsSimpleAggregateQuery(QueryNode stmt) {
            bool result = false;

            // Any uT() entry rules the statement out before the items are looked at.
            if (stmt.uT().t() > 0) {
                return false;
            }
            bool hasNonStandardFunctions = false;
            bool hasStandardFunctions = false;
            ExpressionList<ColumnExpr> froms = stmt.iH();
            using (Cursor2<ColumnExpr> cursor = froms.O()) {
                while (cursor.MoveNext()) {
                    ColumnExpr item = cursor.Current;
                    if (item is FunctionCall) {
                        FunctionCall func = (FunctionCall) item;
                        String fName = func.p();
                        // Each name goes through StringUtils.hK before the three comparisons; a
                        // match returns false at once, and the using block still disposes the
                        // cursor.
                        if (StringUtils.BY("SUM", StringUtils.hK(fName)) || StringUtils.BY("COUNT", StringUtils.hK(fName))
                             || StringUtils.BY("COUNT_BIG", StringUtils.hK(fName))) {
                            return false;
                        } else if (ConditionFactory.m(fName)) {
                            if (func.h().D(0) is Literal) {
                                hasNonStandardFunctions = true;
                            } else {
                                hasStandardFunctions = true;
                            }
                        } 
                    } else if (item is ValueExpr) {
                        // A ValueExpr counts as non-standard unless the statement has an iu()
                        // table and its k() differs from NO_TABLE_QUERY_TABLE.
                        if (!((stmt.iu() != null)
                             && !StringUtils.BY("NO_TABLE_QUERY_TABLE", stmt.k()))) {
                            hasNonStandardFunctions = true;
                        }
                    } else {
                        hasStandardFunctions = true;
                    }
                }
            }
            // True needs at least one non-standard item and no standard one, so an empty iH()
            // gives false. For example, items [m-call(Literal), ValueExpr] with iu() null give
            // true, and adding a plain ColumnRef makes it false.
            result = hasStandardFunctions ? false : hasNonStandardFunctions;
            return result;
        }

        /// <summary>
        /// Determines whether the specified reference, or the last table of its join chain,
        /// satisfies h().
        /// </summary>
        protected internal static bool IsTrivialReference(DatasetReference n) {
            bool result = false;
            // Returns true at the first reference along the chain where h() holds; a reference
            // with neither h() nor Gv() ends the walk with false.
            if (n.h()) {
                result = true;
            } else if (n.Gv()) {
                JoinDescriptor bin = n.L();
                result = IsTrivialReference(bin.b());
            }
            return result;
        }

        protected internal static bool CanEliminateJoin(DatasetReference tree) {
            bool result = false;

            // When h() holds, the chain reached through U() must pass first; only then is this
            // level's join examined.
            if (tree.h()) {
                result = CanEliminateJoin(tree.U());
            } else {
                result = true;
            }

            if (result) {
                if (tree.Gv()) {
                    JoinDescriptor bin = tree.L();
                    DatasetReference tmp = tree;
                    // When h() holds, the left side of the key test is the last table joined under
                    // U(); otherwise it is this reference itself.
                    if (tree.h()) {
                        tmp = GetLastJoinedTable(tree.U());
                    }
                    DatasetReference tmp2 = GetInnermostParent(bin.b());
                    // A join whose f() is null passes the key test; t2Extra requires this join's
                    // v() to equal the v() of tmp2's own join when tmp2.Gv() holds.
                    bool t1Extra = MatchesSwappedKeys(bin.f(), tmp, tmp2) || null == bin.f();
                    bool t2Extra = tmp2.Gv() ? bin.v() == tmp2.L().v() : true;
                    if (t1Extra && t2Extra) {
                        result = true;
                    } else {
                        result = false;
                    }
                    if (result) {
                        // Passing both tests moves the check on to tmp2, so the result stays true
                        // only if the joins further along pass as well.
                        result = CanEliminateJoin(tmp2);
                    }
                } else {
                    result = true;
                }
            }

            return result;
        }

        protected internal static bool MatchesSwappedKeys(Condition exp1, DatasetReference tree1, DatasetReference tree2) {
            bool result = false;

            if (exp1 is Comparison) {
                // Only a Comparison accepted by ExprRebuilder.G is examined, and its two sides are
                // then cast to ColumnRef.
                if ((ExprRebuilder.G(exp1))) {
                    ColumnRef c1 = (ColumnRef) ((Comparison) exp1).h();
                    ColumnRef c2 = (ColumnRef) ((Comparison) exp1).N();
                    // The first two tests compare the trees' c() with the columns' s() in either
                    // order, and the last two compare the trees' y() with y() of each column's
                    // ig(); any one match is enough.
                    bool sameColInThisOrder1 	= StringUtils.BY(tree1.c(), c1.s()) && StringUtils.BY(tree2.c(), c2.s());
                    bool sameColInThisOrder2	= StringUtils.BY(tree1.c(), c2.s()) && StringUtils.BY(tree2.c(), c1.s());
                    bool sameColInThisOrder3	= StringUtils.BY(tree1.y(), c1.ig().y()) && StringUtils.BY(tree2.y(), c2.ig().y());
                    bool sameColInOppOrder3		= StringUtils.BY(tree1.y(), c2.ig().y()) && StringUtils.BY(tree2.y(), c1.ig().y());

                    if (sameColInThisOrder1 || sameColInThisOrder2 || sameColInThisOrder3 || sameColInOppOrder3) {
                        result = true;
                    }

                }
            }
            return result;
        }

        protected internal static bool IsJoinTreeValid(JoinDescriptor node) {
            bool result = true;
            // A null node ends the chain with true, so a reference without joins passes; otherwise
            // each descriptor's f() must pass G before the walk continues at b().L().
            if (node != null) {
                result = ExprRebuilder.G(node.f());
                if (result) {
                    result = IsJoinTreeValid(node.b().L());
                }
            }
            return result;
        }

        /// <summary>
        /// Follows Gv()/L().b() to the last reference in the chain; a reference with no join is
        /// returned as is.
        /// </summary>
        private static DatasetReference GetLastJoinedTable(DatasetReference tree) {
            DatasetReference result = tree;
            if (tree.Gv()) {
                JoinDescriptor bin = tree.L();
                DatasetReference t = bin.b();
                result = GetLastJoinedTable(t);
            }
            return result;
        }
        /// <summary>
        /// Follows U() while h() holds and returns the first reference where h() is false.
        /// </summary>
        private static DatasetReference GetInnermostParent(DatasetReference tree) {
            DatasetReference result = tree;
            if (tree.h()) {
                DatasetReference t = tree.U();
                result = GetInnermostParent(t);
            }
            return result;
        }
    }
}
