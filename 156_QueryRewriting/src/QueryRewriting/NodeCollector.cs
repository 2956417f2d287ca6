/*
 * Gathers every ColumnReference reachable from a predicate tree into one list by a depth-first
 * walk. Mutually recursive methods dispatch on node type across predicates, operands, expressions,
 * column sets (joins and selects) and queries. Items are appended in visit order, left before
 * right, and a repeated reference is appended each time it is reached. Node kinds that no branch
 * tests for contribute nothing, and because a C# type test is false for null, a null predicate,
 * operand or column set is silently skipped. Only the ColumnReference test in
 * CollectFromExpression adds to the list; every other branch just descends.
 */
using System.Data.Common;

namespace QueryRewriting
{
    internal sealed class NodeCollector
    {
        /// <summary>
        /// A fresh list is filled by walking from the given predicate, so a null predicate gives an
        /// empty list.
        /// </summary>
        public static ResultList<Expression2> Flatten(PredicateNode predicate)
        {
            ResultList<Expression2> list = new ResultList<Expression2>();
            CollectFromPredicate(list, predicate);
            ResultList<Expression2> result = list;
            return result;
        }

        static void CollectFromExpression(ResultList<Expression2> list, Expression2 expression)
        {
            // The type tests run in order, so an expression that is an AliasedColumn is never
            // itself added; only what its U() items hold is walked, each as an operand.
            bool skip = !(expression is AliasedColumn);
            if (!skip)
            {
                using (ListEnumerator<Expression> items = ((AliasedColumn)expression).U().c())
                {
                    while (items.MoveNext())
                    {
                        Expression item = items.Current;
                        CollectFromOperand(list, item);
                    }
                }
            }
            else
            {
                // Procedure calls and column aliases are not collected themselves; only the
                // expression under Ld() is walked.
                skip = !(expression is ProcedureCallNode) && !(expression is ColumnAliasNode);
                if (!skip) CollectFromOperand(list, expression.Ld());
                else
                {
                    skip = !(expression is ColumnReference);
                    // This is the only place anything is added to the list.
                    if (!skip) list.Add(expression);
                }
            }
        }

        static void CollectFromQuery(ResultList<Expression2> list, SelectQuery query)
        {
            // The nested source's columns are always walked; everything after this line depends on
            // GetWhere() being non-null.
            CollectFromColumns(list, query.GetNestedSource());
            TableSource join = query.GetWhere();
            // When GetWhere() returns null, the predicate, the query under V() and the items under
            // GetSource().S() are all skipped, not only the where part.
            bool skip = join == null;
            if (!skip)
            {
                CollectFromPredicate(list, join.N());
                // Recursing into the V() query lets a nested query contribute its references right
                // after this one's predicate.
                CollectFromQuery(list, join.V());
                using (ListEnumerator<Expression> items = query.GetSource().S().c())
                {
                    while (items.MoveNext())
                    {
                        Expression item = items.Current;
                        CollectFromOperand(list, item);
                    }
                }
            }
        }

        static void CollectFromColumns(ResultList<Expression2> list, ColumnSetNode columns)
        {
            // A join walks its t() side before its E() side, so references from the t() side come
            // first in the list.
            bool skip = !(columns is JoinNode);
            if (!skip)
            {
                JoinNode join = (JoinNode)columns;
                CollectFromColumns(list, join.t());
                CollectFromColumns(list, join.E());
            }
            else
            {
                // A select contributes its Th() expressions, then its Tf() predicate, then each
                // query in k(); a column set that is neither a join nor a select adds nothing.
                skip = !(columns is SelectNode);
                if (!skip)
                {
                    SelectNode select = (SelectNode)columns;
                    using (ListEnumerator<Expression2> items = select.Th().c())
                    {
                        while (items.MoveNext())
                        {
                            Expression2 item = items.Current;
                            CollectFromExpression(list, item);
                        }
                    }
                    CollectFromPredicate(list, select.Tf());
                    using (ListEnumerator<SelectQuery> queries = select.k().c())
                    {
                        while (queries.MoveNext())
                        {
                            SelectQuery query = queries.Current;
                            CollectFromQuery(list, query);
                        }
                    }
                }
            }
        }

        static void CollectFromOperand(ResultList<Expression2> list, Expression operand)
        {
            // Expression2 is tested first, so an operand that is an Expression2 is handled only as
            // an expression, even if it also matches a later type.
            bool skip = !(operand is Expression2);
            if (!skip) CollectFromExpression(list, (Expression2)operand);
            else
            {
                skip = !(operand is ProcedureCall);
                if (!skip) CollectFromColumns(list, ((ProcedureCall)operand).N());
                else
                {
                    // Both sides of a binary operator are walked, E() before Y().
                    skip = !(operand is BinaryOperator);
                    if (!skip)
                    {
                        CollectFromOperand(list, ((BinaryOperator)operand).E());
                        CollectFromOperand(list, ((BinaryOperator)operand).Y());
                    }
                    else
                    {
                        skip = !(operand is PredicateNode);
                        if (!skip) CollectFromPredicate(list, (PredicateNode)operand);
                        else
                        {
                            // Every argument in X() is walked as an operand, in array order.
                            skip = !(operand is ArgumentHolder);
                            if (!skip)
                            {
                                Expression[] arguments = ((ArgumentHolder)operand).X();
                                for (int index = 0; index < arguments.Length; index++)
                                {
                                    Expression argument = arguments[index];
                                    CollectFromOperand(list, argument);
                                }
                            }
                        }
                    }
                }
            }
        }

        static void CollectFromPredicate(ResultList<Expression2> list, PredicateNode predicate)
        {
            // The first matching type wins and later tests are not tried, the same as in the
            // operand dispatch.
            bool skip = !(predicate is LogicalCondition);
            if (!skip)
            {
                LogicalCondition logical = (LogicalCondition)predicate;
                CollectFromOperand(list, logical.GetLeft());
                CollectFromOperand(list, logical.GetRight());
            }
            else
            {
                skip = !(predicate is WrapperNode);
                if (!skip)
                {
                    WrapperNode wrapper = (WrapperNode)predicate;
                    CollectFromOperand(list, wrapper.E());
                }
                else
                {
                    skip = !(predicate is TerminalCondition);
                    if (!skip)
                    {
                        TerminalCondition terminal = (TerminalCondition)predicate;
                        CollectFromColumns(list, terminal.GetSource());
                    }
                    else
                    {
                        skip = !(predicate is AbstractTerm);
                        if (!skip)
                        {
                            AbstractTerm term = (AbstractTerm)predicate;
                            CollectFromOperand(list, term.U());
                            Expression call = term.N();
                            // N() is optional; when present it is treated as a ProcedureCall and
                            // its column set is walked.
                            skip = call == null;
                            if (!skip) CollectFromColumns(list, ((ProcedureCall)call).N());
                        }
                        else
                        {
                            skip = !(predicate is BinaryExpression);
                            if (!skip)
                            {
                                BinaryExpression binary = (BinaryExpression)predicate;
                                // When U() is null, both U() and N() are skipped, but W() is still
                                // walked.
                                skip = binary.U() == null;
                                if (!skip)
                                {
                                    CollectFromOperand(list, binary.U());
                                    // N() is left out when StringUtil2.uQ holds for "PREDICT TRUE"
                                    // and H(); with U() set and that test failing, the order is
                                    // U(), N(), W().
                                    skip = StringUtil2.uQ("PREDICT TRUE", binary.H());
                                    if (!skip) CollectFromOperand(list, binary.N());
                                }
                                CollectFromOperand(list, binary.W());
                            }
                        }
                    }
                }
            }
        }
    }
}
