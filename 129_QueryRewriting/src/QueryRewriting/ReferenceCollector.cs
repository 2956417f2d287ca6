/*
 * Walks a parsed SQL tree and gathers every plain column reference it reaches into one list, in
 * the order the tree is visited. Collection starts from a condition, and five mutually recursive
 * methods dispatch on node type through conditions, expressions, queries and tables. Each method
 * tests node types with `is`, so a null node, or a node of any type it does not list, adds nothing
 * and stops that branch. Duplicates are kept, because every occurrence is appended.
 */
namespace QueryRewriting
{
    internal sealed class ReferenceCollector
    {
        /// <summary>
        /// Returns a new list on each call, so results from separate calls never share state.
        /// </summary>
        public static CacheList<ColumnReference2> CollectReferences(Condition condition)
        {
            CacheList<ColumnReference2> references = new CacheList<ColumnReference2>();
            CollectFromCondition(references, condition);

            return references;
        }

        /// <summary>
        /// Call, placeholder and aliased items are tested before ColumnReference. Any of them that
        /// is also a ColumnReference is descended into instead of being added.
        /// </summary>
        private static void CollectFromReference(CacheList<ColumnReference2> references, ColumnReference2 reference)
        {
            if (reference is Call)
            {
                using (ItemEnumerator<Expression> arguments = ((Call)reference).I().H())
                {
                    while (arguments.MoveNext())
                    {
                        CollectFromExpression(references, arguments.Current);
                    }
                }
            }
            else if (reference is PlaceholderItem || reference is Aliased)
            {
                CollectFromExpression(references, reference.GetChild());
            }
            else if (reference is ColumnReference)
            {
                references.Add(reference);
            }
        }

        /// <summary>
        /// Unlike the other visitors, this one dereferences its argument immediately, so a null
        /// table throws. The join's condition, the joined table (recursively, so chains of joins
        /// are followed) and the expressions from y() are visited only when c() returns a join.
        /// </summary>
        private static void CollectFromTable(CacheList<ColumnReference2> references, SqlTable table)
        {
            CollectFromQuery(references, table.F());

            SqlJoin join = table.c();
            if (join is object)
            {
                CollectFromCondition(references, join.A());
                CollectFromTable(references, join.V());

                using (ItemEnumerator<Expression> expressions = table.y().H().H())
                {
                    while (expressions.MoveNext())
                    {
                        CollectFromExpression(references, expressions.Current);
                    }
                }
            }
        }

        /// <summary>
        /// A ColumnPair is handled by visiting both of its queries. For a Builder, references are
        /// gathered in this order: select items, then the la() condition, then the tables.
        /// </summary>
        private static void CollectFromQuery(CacheList<ColumnReference2> references, JobHandle query)
        {
            if (query is ColumnPair)
            {
                ColumnPair pair = (ColumnPair)query;
                CollectFromQuery(references, pair.n());
                CollectFromQuery(references, pair.k());
            }
            else if (query is Builder)
            {
                Builder select = (Builder)query;
                using (ItemEnumerator<ColumnReference2> items = select.lN().H())
                {
                    while (items.MoveNext())
                    {
                        CollectFromReference(references, items.Current);
                    }
                }

                CollectFromCondition(references, select.la());

                using (ItemEnumerator<SqlTable> tables = select.d().H())
                {
                    while (tables.MoveNext())
                    {
                        CollectFromTable(references, tables.Current);
                    }
                }
            }
        }

        private static void CollectFromExpression(CacheList<ColumnReference2> references, Expression expression)
        {
            // Column references are routed back through CollectFromReference so that wrapped and
            // call arguments are unwrapped there. Grouped subqueries continue into their query,
            // and conditions nested inside expressions re-enter CollectFromCondition.
            if (expression is ColumnReference2)
            {
                CollectFromReference(references, (ColumnReference2)expression);
            }
            else if (expression is GroupExpression)
            {
                CollectFromQuery(references, ((GroupExpression)expression).y());
            }
            else if (expression is Join)
            {
                CollectFromExpression(references, ((Join)expression).V());
                CollectFromExpression(references, ((Join)expression).A());
            }
            else if (expression is Condition)
            {
                CollectFromCondition(references, (Condition)expression);
            }
            else if (expression is ExpressionList)
            {
                Expression[] items = ((ExpressionList)expression).A();
                for (int index = 0; index < items.Length; index++)
                {
                    CollectFromExpression(references, items[index]);
                }
            }
        }

        private static void CollectFromCondition(CacheList<ColumnReference2> references, Condition condition)
        {
            if (condition is Pair)
            {
                Pair pair = (Pair)condition;
                CollectFromExpression(references, pair.I());
                CollectFromExpression(references, pair.n());
            }
            else if (condition is Unary)
            {
                Unary unary = (Unary)condition;
                CollectFromExpression(references, unary.d());
            }
            else if (condition is Parameter)
            {
                Parameter parameter = (Parameter)condition;
                CollectFromQuery(references, parameter.c());
            }
            else if (condition is Wrapper)
            {
                // The optional second part is cast straight to GroupExpression when present, so
                // any other non-null expression type would throw here.
                Wrapper wrapper = (Wrapper)condition;
                CollectFromExpression(references, wrapper.s());
                Expression subquery = wrapper.O();
                if (subquery is object)
                {
                    CollectFromQuery(references, ((GroupExpression)subquery).y());
                }
            }
            else if (condition is Binary)
            {
                Binary binary = (Binary)condition;
                // The first operand and the second are read only when s() is present. The second,
                // O(), is skipped when H() matches "PREDICT TRUE". A() is visited in every case.
                if (binary.s() is object)
                {
                    CollectFromExpression(references, binary.s());
                    if (!Compare.sm("PREDICT TRUE", binary.H()))
                    {
                        CollectFromExpression(references, binary.O());
                    }
                }

                CollectFromExpression(references, binary.A());
            }
        }
    }
}
