/*
 * Moves a chain of joins into a derived table. Rewrite walks the joins from the statement's table,
 * keeping each join that no item blocks, and stops at the first blocked one. Kept joins are
 * rebuilt as a nested chain with WithOrderBy and put under a derived table with a generated alias,
 * which also carries the blocked join, if any. Condition parts that SplitCondition separates for
 * matching items are added to the statement's filter.
 */
namespace QueryRewriting
{
    internal class SubqueryFlattener2 : ExpressionRewriter2
    {
        public SubqueryFlattener2(RewriteOptions options) : base(options) { }

        public override bool IsFlattenable()
        {
            bool flattenable = true;

            return flattenable;
        }

        protected override JobHandle Rewrite(RewriteOptions options, ExecutionContext context)
        {
            TableStatement statement = options.k();

            if (!(statement is Builder)) return null;

            // With no items, no join is blocked and the whole chain is kept.
            CacheList<object> items = options.J((ErrorKind)3);

            SqlTable table = statement.GetTable();
            if (table == null) return null;

            Builder result = (Builder)statement.Clone();

            ItemList<SqlJoin> joins = null;
            CacheList<Condition> joinConditions = null;
            Condition extracted = null;
            SqlTable remainingTable = null;
            JoinKind remainingKind = (JoinKind)9;
            Condition remainingCondition = null;

            // Each step takes the current table's join, remembers the current table's n() as
            // source and moves to the joined table. The loop ends at a table with no join.
            while (table != null && table.c() != null)
            {
                SqlJoin join = table.c();
                SqlTable source = table.n();

                table = join.V();

                bool flatten = true;
                Condition condition = join.A();

                if (items != null)
                {
                    Cursor<object> cursor = items.H();
                    try
                    {
                        while (cursor.MoveNext())
                        {
                            object item = cursor.Current;
                            if (item == null) continue;

                            // An item that is, by reference, the join, its condition, the source
                            // or the source's c() blocks the join.
                            if (item == (object)join || item == (object)condition) { flatten = false; break; }

                            if (source != null && (item == (object)source || item == (object)source.c()))
                            {
                                flatten = false;
                                break;
                            }

                            // When RewriteOptions.s reports result 1 for the condition and item,
                            // only a join of kind 3 may continue, and only if SplitCondition can
                            // separate the item. The split-off part joins extracted, and the rest
                            // becomes the condition tested against the next item.
                            if (RewriteOptions.s(condition, item) != (RewriteOptions.CompareResult)1) continue;
                            if (join.d() != (JoinKind)3)
                            {
                                flatten = false;
                                break;
                            }

                            Condition[] parts = SplitCondition(condition, item);
                            if (parts == null)
                            {
                                flatten = false;
                                break;
                            }

                            extracted = extracted == null ? parts[0] : new Pair(extracted, (ConditionKind)1, parts[0]);
                            condition = parts[1];
                        }
                    }
                    finally
                    {
                        if (cursor != null) cursor.Dispose();
                    }
                }

                // The blocked join keeps its kind and its condition, already reduced by any
                // earlier splits, and the chain stops here.
                if (!flatten)
                {
                    remainingTable = table;
                    remainingCondition = condition;
                    remainingKind = join.d();
                    break;
                }

                if (joins == null) joins = new ItemList<SqlJoin>();
                if (joinConditions == null) joinConditions = new CacheList<Condition>();
                joins.Add(join);
                joinConditions.Add(condition);
            }

            if (joins == null) return null;

            SqlJoin nested = null;

            // The chain is built from the last kept join back to the first, so each copy points at
            // the next. With joins to T1 and T2, T2 is copied with no join and wrapped as a join,
            // then T1 is copied pointing at it.
            int index = joins.V() - 1;
            while (index >= 0)
            {
                SqlTable joinTable = WithOrderBy(joins.d(index).V(), nested);
                Condition joinCondition = joinConditions.ai(index);
                JoinKind joinKind = joins.d(index).d();

                nested = new SqlJoin(joinKind, joinTable, joinCondition);

                index--;
            }

            SqlTable innerTable = WithOrderBy(result.GetTable(), nested);
            SqlJoin remainingJoin = remainingTable == null ? null : new SqlJoin(remainingKind, remainingTable, remainingCondition);

            string alias = SqlHelper.d("mj1234567890");
            SqlTable derived = SqlTable.k(null, null, alias).A(remainingJoin).V(innerTable).F(null).b(null).k();
            result.SetTable(derived);

            // Extracted parts are paired with an existing filter as kind 1, or become the filter
            // when there is none.
            Condition filter = result.GetForeignKey();
            if (extracted != null)
            {
                if (filter != null) result.ApplyForeignKey(new Pair(filter, (ConditionKind)1, extracted));
                else result.ApplyForeignKey(extracted);
            }

            return result;
        }

        /// <summary>
        /// Rebuilds table through its builder, carrying its values over but replacing its join with
        /// join. A null join ends the chain at this copy.
        /// </summary>
        public static SqlTable WithOrderBy(SqlTable table, SqlJoin join)
        {
            SqlTable copy = SqlTable.k(table.d(), table.H(), table.V()).W(table.A()).A(join).V(table.n()).F(table.F()).b(table.y()).x(table.z()).z(table.Sd()).k();

            return copy;
        }

        /// <summary>
        /// Splits a kind-1 Pair whose sides are both Conditions into the target and a remainder.
        /// When target is a side, by reference, the remainder is the other side. Otherwise it
        /// recurses into a side for which RewriteOptions.s reports 1 and pairs that remainder with
        /// the other side. For example, for A paired with (B paired with C) and target C, the inner
        /// split gives [C, B] and the result is [C, Pair(B, A)]. Anything else returns null.
        /// </summary>
        private Condition[] SplitCondition(Condition condition, object target)
        {
            Pair pair;
            Expression leftExpression,
                rightExpression;
            Condition left,
                right;

            if (condition is Pair)
            {
                pair = (Pair)condition;
                if (pair.k() != (ConditionKind)1) return null;

                leftExpression = pair.I();
                if (!(leftExpression is Condition)) return null;

                left = (Condition)leftExpression;
                rightExpression = pair.n();
                if (!(rightExpression is Condition)) return null;

                right = (Condition)rightExpression;

                if ((object)left == target)
                {
                    Condition[] parts = new Condition[2];
                    parts[0] = left;
                    parts[1] = right;
                    return parts;
                }

                if ((object)right == target)
                {
                    Condition[] parts = new Condition[2];
                    parts[0] = right;
                    parts[1] = left;
                    return parts;
                }

                if (RewriteOptions.s(left, target) == (RewriteOptions.CompareResult)1)
                {
                    Condition[] split = SplitCondition(left, target);
                    if (split == null) return null;

                    Condition[] parts = new Condition[2];
                    parts[0] = split[0];
                    parts[1] = new Pair(split[1], (ConditionKind)1, right);
                    return parts;
                }

                if (RewriteOptions.s(right, target) == (RewriteOptions.CompareResult)1)
                {
                    Condition[] split = SplitCondition(right, target);
                    if (split == null) return null;

                    Condition[] parts = new Condition[2];
                    parts[0] = split[0];
                    parts[1] = new Pair(split[1], (ConditionKind)1, left);
                    return parts;
                }
            }

            return null;
        }
    }
}
