/*
 * Cleans up the conditions of query statements. ConditionSimplifier drops IN predicates that only
 * test a column against the same column of the statement's own table. It prunes them from AND
 * chains and removes the condition when nothing is left. ProjectionBinder walks a query's
 * subqueries with TreeWalker, then passes its filter and HAVING condition through a
 * PredicateGuardVisitor and stores the results back.
 */
using System;

namespace QueryRewriting
{
    internal sealed class ConditionSimplifier : RewriterBase
    {
        public ConditionSimplifier(RewriterBase parent, CacheList<Exception> errors) :
            base(parent, errors)
        {
        }

        /// <summary>
        /// Only the condition returned by GetForeignKey is examined. It is written back only when a
        /// different instance came out, which is null when every part was dropped.
        /// </summary>
        public override void Visit(TableStatement statement, VisitContext context)
        {
            Condition condition = statement.GetForeignKey();
            Condition simplified = Simplify(condition, statement.GetTable());
            if (simplified != condition)
            {
                statement.ApplyForeignKey(simplified);
            }
        }

        /// <summary>
        /// Recurses only through AND pairs; OR pairs and other conditions come back as they are,
        /// and a lone binary predicate is removed when redundant. Changes are detected by
        /// reference. Example: x &gt; 1 AND id IN (SELECT id FROM t) on table t becomes x &gt; 1,
        /// and if both sides go, null is returned.
        /// </summary>
        private Condition Simplify(Condition condition, SqlTable table)
        {
            if (condition is Pair)
            {
                Pair pair = (Pair)condition;
                if (pair.GetKind() == ConditionKind.And)
                {
                    Expression left = pair.GetLeft();
                    Expression right = pair.GetRight();
                    Expression newLeft = left;
                    Expression newRight = right;
                    if (left is Condition)
                    {
                        newLeft = Simplify((Condition)left, table);
                    }
                    if (right is Condition)
                    {
                        newRight = Simplify((Condition)right, table);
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

                    if (changed)
                    {
                        if (newLeft == null && newRight == null)
                        {
                            return null;
                        }
                        if (newLeft == null)
                        {
                            return (Condition)newRight;
                        }
                        if (newRight == null)
                        {
                            return (Condition)newLeft;
                        }
                        return new Pair(newLeft, pair.GetKind(), newRight);
                    }
                }
            }
            else if (condition is Binary)
            {
                if (IsRedundantInPredicate((Binary)condition, table))
                {
                    return null;
                }
            }
            return condition;
        }

        /// <summary>
        /// Redundant means col IN (SELECT col FROM T), where T is the outer table. The subquery
        /// must have no condition, grouping, top or skip, and exactly one column whose name matches
        /// without case. Any other shape gives false.
        /// </summary>
        private bool IsRedundantInPredicate(Binary predicate, SqlTable table)
        {
            if (predicate == null || predicate.GetOperator() != ComparisonOperator.In)
            {
                return false;
            }
            if (!(predicate.GetLeft() is ColumnReference) || !(predicate.GetRight() is GroupExpression))
            {
                return false;
            }

            ColumnReference column = (ColumnReference)predicate.GetLeft();
            GroupExpression group = (GroupExpression)predicate.GetRight();
            JobHandle subquery = group.GetQuery();
            if (subquery.GetForeignKey() != null)
            {
                return false;
            }
            if (subquery.GetGroupBy() != null && subquery.GetGroupBy().GetCount() > 0)
            {
                return false;
            }
            if (subquery.GetTop() > 0)
            {
                return false;
            }
            if (subquery.GetSkip() > 0)
            {
                return false;
            }

            ItemList<ColumnReference2> columns = subquery.GetColumns();
            if (columns == null || columns.GetCount() != 1)
            {
                return false;
            }
            if (!Compare.EqualsIgnoreCase(column.GetName(), columns.GetItem(0).GetName()))
            {
                return false;
            }
            return SameTable(table, subquery.GetTable());
        }

        /// <summary>
        /// Compares catalog, schema and name without case; aliases are ignored, and a missing table
        /// on either side gives false.
        /// </summary>
        private bool SameTable(SqlTable first, SqlTable second)
        {
            if (first == null || second == null)
            {
                return false;
            }
            if (!Compare.EqualsIgnoreCase(first.GetCatalog(), second.GetCatalog()))
            {
                return false;
            }
            if (!Compare.EqualsIgnoreCase(first.GetSchema(), second.GetSchema()))
            {
                return false;
            }
            if (!Compare.EqualsIgnoreCase(first.GetName(), second.GetName()))
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Applies a PredicateGuardVisitor to the filter and HAVING of each query statement, after the
    /// walker has processed its subqueries; other statements are ignored.
    /// </summary>
    internal sealed class ProjectionBinder : RewriterBase
    {
        public ProjectionBinder(RewriterBase parent, CacheList<Exception> errors) :
            base(parent, errors)
        {
        }

        public override void Visit(TableStatement statement, VisitContext context)
        {
            if (!(statement is JobHandle))
            {
                return;
            }

            if (statement is ColumnPair)
            {
                Visit(((ColumnPair)statement).GetLeft(), context);
                Visit(((ColumnPair)statement).GetRight(), context);
                return;
            }

            Builder builder = (Builder)statement;
            TreeWalker walker = new TreeWalker(this, Errors, context);
            builder.Accept(walker);

            // One guard serves both conditions; each Apply is followed by GetResult, whose value
            // is cast back to Condition and stored.
            PredicateGuardVisitor guard = new PredicateGuardVisitor();
            Condition filter = builder.GetForeignKey();
            if (filter != null)
            {
                guard.Apply(filter);
                builder.ApplyForeignKey((Condition)guard.GetResult());
            }

            Condition having = builder.GetHaving();
            if (having != null)
            {
                guard.Apply(having);
                builder.SetHaving((Condition)guard.GetResult());
            }
        }
    }
}
