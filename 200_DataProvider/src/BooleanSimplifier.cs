/*
 * Removes redundant comparison terms from a node's where predicate. Visit passes the predicate and
 * the node's source table to Simplify, which descends through binary predicates with the Py
 * operator and drops any compare predicate that IsRedundantSelfSubquery flags, rebuilding only the
 * branches that changed. IsRedundantSelfSubquery accepts only a compare of a column against a
 * subquery with no filters, a single column of the same name and the same source table, the last
 * checked by IsSameTable.
 */
using System;

namespace DataProvider
{
    internal sealed class BooleanSimplifier : RewriteStage
    {
        public BooleanSimplifier(RewriteStage next, RecordList2<Exception> errors) : base(next, errors)
        {
        }

        public override void Visit(ColumnSchemaRow node, ILookupProvider lookupProvider)
        {
            Predicate where = node.GetWhere();
            // Simplify returns the same instance when nothing changed, so the reference check
            // below writes back only real changes; a null where comes back null and is left as is.
            Predicate simplified = Simplify(where, node.GetSourceTable());
            if (simplified != where)
            {
                node.SetWhere(simplified);
            }
        }

        private Predicate Simplify(Predicate predicate, QualifiedName table)
        {
            // Only Py binary predicates are descended; other operators, and children that are not
            // predicates, come back untouched.
            if (predicate is BinaryPredicate)
            {
                BinaryPredicate binary = (BinaryPredicate)predicate;
                if (binary.GetOperator() == CompareOperator.Py)
                {
                    Expression left = binary.GetLeft();
                    Expression right = binary.GetRight();

                    Expression newLeft = left;
                    Expression newRight = right;

                    if (left is Predicate)
                    {
                        newLeft = Simplify((Predicate)left, table);
                    }

                    if (right is Predicate)
                    {
                        newRight = Simplify((Predicate)right, table);
                    }

                    bool changed = false;

                    if (newLeft != left)
                    {
                        changed = true;
                    }

                    if (newRight != right)
                    {
                        changed = true;
                    }

                    // Example: for A Py B where B is dropped, newRight is null and A is returned
                    // alone; when both sides drop, the whole term becomes null and its parent
                    // handles it the same way.
                    if (changed)
                    {
                        if (newLeft == null && newRight == null)
                        {
                            return null;
                        }
                        else if (newLeft == null)
                        {
                            return (Predicate)newRight;
                        }
                        else if (newRight == null)
                        {
                            return (Predicate)newLeft;
                        }
                        else
                        {
                            // A new node is built rather than editing binary in place, and it
                            // keeps the original operator.
                            return new BinaryPredicate(newLeft, binary.GetOperator(), newRight);
                        }
                    }
                }
            }
            else if(predicate is ComparePredicate)
            {
                if (IsRedundantSelfSubquery((ComparePredicate)predicate, table))
                {
                    return null;
                }
            }

            return predicate;
        }

        private bool IsRedundantSelfSubquery(ComparePredicate predicate, QualifiedName table)
        {
            // Every check below must pass: kind Os, r() a ColumnExpression and C() a
            // SourceExpression, then the subquery shape tests.
            if (predicate != null && predicate.d() == ComparisonKind.Os)
            {
                if (predicate.r() is ColumnExpression && predicate.C() is SourceExpression)
                {
                    ColumnExpression column = (ColumnExpression)predicate.r();
                    SourceExpression sourceExpression = (SourceExpression)predicate.C();
                    SelectStatement subquery = sourceExpression.GetSource();
                    // Any where, any condition, or a positive K() or Y() count on the subquery
                    // keeps the predicate.
                    if (subquery.GetWhere() != null)
                    {
                        return false;
                    }
                    if (subquery.GetConditions() != null && subquery.GetConditions().GetCount() > 0)
                    {
                        return false;
                    }
                    if (subquery.K() > 0)
                    {
                        return false;
                    }
                    if (subquery.Y() > 0)
                    {
                        return false;
                    }

                    ItemList2<SqlNode> columns = subquery.GetColumns();
                    if (columns == null || columns.GetCount() != 1)
                    {
                        return false;
                    }

                    // The outer column and the subquery's only column must agree under
                    // StringUtil.tA on their q() values.
                    if (!StringUtil.tA(column.q(), columns.GetAt(0).q()))
                    {
                        return false;
                    }

                    if (IsSameTable(table, subquery.GetSourceTable()))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// A null on either side never matches; catalog, schema and name must each agree under
        /// StringUtil.tA.
        /// </summary>
        private bool IsSameTable(QualifiedName first, QualifiedName second)
        {
            if (first == null || second == null)
            {
                return false;
            }
            if (!StringUtil.tA(first.GetCatalog(), second.GetCatalog()))
            {
                return false;
            }
            if (!StringUtil.tA(first.GetSchema(), second.GetSchema()))
            {
                return false;
            }
            if (!StringUtil.tA(first.GetName(), second.GetName()))
            {
                return false;
            }
            return true;
        }
    }
}
