/*
 * Represents an ordered condition, made of an OrderKey, a comparison operator and a side, and
 * reduces pairs of such entries through a fixed eight by eight rule table. GetRuleIndex maps each
 * operator to a row or column of that table. Dispatch first gives both keys the sequence and then
 * runs the chosen MatchRule, which returns zero, one or two surviving entries. OrderEntryComparer
 * orders entries by table value and then by operator index, which OrderEntryList uses to sort and
 * collapse entries before pairing them.
 */
namespace Archiving
{
    using System;
    using System.Collections.Generic;

    #pragma warning disable
    internal class OrderEntry : ValueHolder<OrderKey>
    {
        /// <summary>
        /// Chooses the rule row or column through GetRuleIndex; State exposes it unchanged.
        /// </summary>
        private ComparisonOperator comparisonOperator;
        private MatchSide side;

        public OrderEntry(OrderKey key, ComparisonOperator entryOperator, MatchSide entrySide) : base(key)
        {
            comparisonOperator = entryOperator;
            side = entrySide;
        }

        public ComparisonOperator State()
        {
            return comparisonOperator;
        }

        /// <summary>
        /// Compares enum values by their underlying order, so an entry matches the required side
        /// and any side with a larger underlying value.
        /// </summary>
        public bool IsOnSide(MatchSide requiredSide)
        {
            return side.CompareTo(requiredSide) >= 0;
        }

        public OrderKey GetKey()
        {
            return GetValue();
        }

        /// <summary>
        /// Delegates to the rule table with this entry as the row and other as the column; a
        /// sequence of int.MinValue leaves both entries untouched.
        /// </summary>
        public OrderEntry[] ApplyRules(OrderEntry other, int sequence, QueryContext context)
        {
            return MatchRule.Dispatch(this, other, sequence, context);
        }

        /// <summary>
        /// Returns null for an unpriced table. Otherwise the table's own expression wins, and only
        /// when it has none is a parameter built, from a wildcard aggregate or from the table's
        /// precision and scale.
        /// </summary>
        public Expression GetOrderLevel()
        {
            TableRef table = GetKey().GetValue();
            if (table.IsPriced() == false)
            {
                return null;
            }
            Expression level;
            Expression expression = table.GetExpression();
            if (expression != null)
            {
                return expression;
            }
            if (table.IsWildcard() == true)
            {
                level = new ParameterExpression(AggregateCall.Wildcard());
            }
            else
            {
                level = new ParameterExpression(new AggregateCall(table.GetPrecision(), table.GetScale(), (Settings)null));
            }
            return level;
        }

        /// <summary>
        /// Operators map to 0 through 6 in the order listed, and any other value lands on 7, whose
        /// row and column in Rules always keep both entries.
        /// </summary>
        public int GetRuleIndex()
        {
            switch (comparisonOperator)
            {
                case ComparisonOperator.LessThan:
                    return 0;
                case ComparisonOperator.LessThanOrEqual:
                    return 1;
                case ComparisonOperator.Equal:
                    return 2;
                case ComparisonOperator.GreaterThanOrEqual:
                    return 3;
                case ComparisonOperator.GreaterThan:
                    return 4;
                case ComparisonOperator.IsNull:
                    return 5;
                case ComparisonOperator.IsNotNull:
                    return 6;
                default:
                    return 7;
            }
        }

        /// <summary>
        /// Base of the stateless rules stored in Rules; each subclass keeps a single shared
        /// instance in a static field.
        /// </summary>
        protected abstract class MatchRule
        {
            public static OrderEntry[] Dispatch(OrderEntry first, OrderEntry second, int sequence, QueryContext context)
            {
                // int.MinValue is the unset sequence marker used by OrderKey; without a known
                // sequence no rule runs and both entries come back in their given order.
                if (sequence != int.MinValue)
                {
                    // Both keys get the sequence before comparing, since SetSequence may rescale a
                    // key's table and so affect how CompareKey orders them.
                    first.GetKey().SetSequence(sequence, context);
                    second.GetKey().SetSequence(sequence, context);
                    // Example: a LessThan entry (row 0) against an Equal entry (column 2) uses
                    // SwappedKeepFirstIfNotBelow, which keeps only the Equal entry when its key
                    // compares below the LessThan key and returns nothing otherwise.
                    return Rules[first.GetRuleIndex()][second.GetRuleIndex()].Apply(first, second);
                }
                return new []{first, second};
            }

            /// <summary>
            /// Returns the surviving entries: one element replaces the pair, two keep both, and an
            /// empty array makes MatchOrder clear its whole result.
            /// </summary>
            protected abstract OrderEntry[] Apply(OrderEntry first, OrderEntry second);
        }

        /// <summary>
        /// Returns both entries unchanged; it is also the base class of most rules here, which
        /// override Apply.
        /// </summary>
        protected class KeepBoth : MatchRule
        {
            public static MatchRule KeepBothInstance = new KeepBoth();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                return new []{first, second};
            }
        }

        /// <summary>
        /// Keeps first only when the keys compare equal; any difference yields no entries.
        /// </summary>
        protected sealed class KeepFirstIfEqual : MatchRule
        {
            public static MatchRule KeepFirstIfEqualInstance = new KeepFirstIfEqual();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                int n = first.GetKey().CompareKey(second.GetKey());
                if (n == 0)
                {
                    return new []{first};
                }
                return new OrderEntry[0];
            }
        }

        /// <summary>
        /// Keeps the entry whose key compares higher, preferring first on a tie.
        /// </summary>
        protected class KeepLarger : KeepBoth
        {
            public static MatchRule KeepLargerInstance = new KeepLarger();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                int n = first.GetKey().CompareKey(second.GetKey());
                return new []{n >= 0 ? first : second};
            }
        }

        /// <summary>
        /// Keeps the entry whose key compares lower, preferring first on a tie; KeepMinimumCopy
        /// reuses this unchanged.
        /// </summary>
        protected class KeepMinimum : KeepBoth
        {
            public static MatchRule KeepMinimumInstance = new KeepMinimum();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                int n = first.GetKey().CompareKey(second.GetKey());
                return new []{n <= 0 ? first : second};
            }
        }

        /// <summary>
        /// Inherits KeepLarger's Apply without change and fills Rules[4][4], the GreaterThan
        /// against GreaterThan cell.
        /// </summary>
        protected sealed class KeepLargerCopy : KeepLarger
        {
            public static MatchRule KeepLargerCopyInstance = new KeepLargerCopy();
        }

        protected sealed class KeepMinimumCopy : KeepMinimum
        {
            public static MatchRule KeepMinimumCopyInstance = new KeepMinimumCopy();
        }

        /// <summary>
        /// Returns nothing when first compares below second; otherwise keeps first alone.
        /// </summary>
        protected class KeepFirstIfBelow : KeepBoth
        {
            public static MatchRule KeepFirstIfBelowInstance = new KeepFirstIfBelow();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                int n = first.GetKey().CompareKey(second.GetKey());
                if (n < 0)
                {
                    return new OrderEntry[0];
                }
                return new []{first};
            }
        }

        /// <summary>
        /// Returns nothing when first compares above second; otherwise keeps first alone.
        /// </summary>
        protected class KeepFirstIfAbove : KeepBoth
        {
            public static MatchRule KeepFirstIfAboveInstance = new KeepFirstIfAbove();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                int n = first.GetKey().CompareKey(second.GetKey());
                if (n > 0)
                {
                    return new OrderEntry[0];
                }
                return new []{first};
            }
        }

        /// <summary>
        /// Returns nothing when first compares at or below second, so first survives only when it
        /// is strictly higher.
        /// </summary>
        protected class KeepFirstIfNotAbove : KeepBoth
        {
            public static MatchRule KeepFirstIfNotAboveInstance = new KeepFirstIfNotAbove();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                int n = first.GetKey().CompareKey(second.GetKey());
                if (n <= 0)
                {
                    return new OrderEntry[0];
                }
                return new []{first};
            }
        }

        /// <summary>
        /// Returns nothing when first compares at or above second, so first survives only when it
        /// is strictly lower.
        /// </summary>
        protected class KeepFirstIfNotBelow : KeepBoth
        {
            public static MatchRule KeepFirstIfNotBelowInstance = new KeepFirstIfNotBelow();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                int n = first.GetKey().CompareKey(second.GetKey());
                if (n >= 0)
                {
                    return new OrderEntry[0];
                }
                return new []{first};
            }
        }

        /// <summary>
        /// Runs the base rule with the arguments reversed: second is kept alone unless it compares
        /// below first, in which case nothing survives.
        /// </summary>
        protected sealed class SwappedKeepFirstIfBelow : KeepFirstIfBelow
        {
            public static MatchRule SwappedKeepFirstIfBelowInstance = new SwappedKeepFirstIfBelow();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                return base.Apply(second, first);
            }
        }

        /// <summary>
        /// Equal keys collapse into one new Equal entry on the primary side; first above second
        /// yields nothing, and first below second keeps both.
        /// </summary>
        protected class MergeIfEqual : KeepBoth
        {
            public static MatchRule MergeIfEqualInstance = new MergeIfEqual();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                int n = first.GetKey().CompareKey(second.GetKey());
                if (n == 0)
                {
                    // The merged entry holds the same OrderKey object as first rather than a copy.
                    OrderEntry merged = new OrderEntry(first.GetKey(), ComparisonOperator.Equal, MatchSide.Primary);
                    return new []{merged};
                }
                if (n >= 0)
                {
                    return new OrderEntry[0];
                }
                return new []{first, second};
            }
        }

        /// <summary>
        /// Keeps the higher entry, preferring second on a tie: first survives only when it compares
        /// strictly above.
        /// </summary>
        protected class KeepSecondIfNotAbove : KeepBoth
        {
            public static MatchRule KeepSecondIfNotAboveInstance = new KeepSecondIfNotAbove();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                int n = first.GetKey().CompareKey(second.GetKey());
                if (n <= 0)
                {
                    return new []{second};
                }
                return new []{first};
            }
        }

        /// <summary>
        /// Keeps both only when first compares strictly below second; otherwise nothing survives.
        /// </summary>
        protected class KeepBothIfBelow : KeepBoth
        {
            public static MatchRule KeepBothIfBelowInstance = new KeepBothIfBelow();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                int n = first.GetKey().CompareKey(second.GetKey());
                if (n >= 0)
                {
                    return new OrderEntry[0];
                }
                return new []{first, second};
            }
        }

        /// <summary>
        /// Reverses the arguments: keeps second alone unless it compares above first.
        /// </summary>
        protected sealed class SwappedKeepFirstIfAbove : KeepFirstIfAbove
        {
            public static MatchRule SwappedKeepFirstIfAboveInstance = new SwappedKeepFirstIfAbove();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                return base.Apply(second, first);
            }
        }

        /// <summary>
        /// Reverses the arguments, so on equal keys the merged entry reuses second's key, and
        /// second above first yields nothing.
        /// </summary>
        protected sealed class SwappedMergeIfEqual : MergeIfEqual
        {
            public static MatchRule SwappedMergeIfEqualInstance = new SwappedMergeIfEqual();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                return base.Apply(second, first);
            }
        }

        /// <summary>
        /// Keeps both only when first compares strictly above second; otherwise nothing survives.
        /// </summary>
        protected class KeepBothIfAbove : KeepBoth
        {
            public static MatchRule KeepBothIfAboveInstance = new KeepBothIfAbove();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                int n = first.GetKey().CompareKey(second.GetKey());
                if (n <= 0)
                {
                    return new OrderEntry[0];
                }
                return new []{first, second};
            }
        }

        /// <summary>
        /// Keeps the entry whose key compares lower, preferring second on a tie, unlike
        /// KeepMinimum.
        /// </summary>
        protected class KeepMinimumSingle : KeepBoth
        {
            public static MatchRule KeepMinimumSingleInstance = new KeepMinimumSingle();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                int n = first.GetKey().CompareKey(second.GetKey());
                return new []{n < 0 ? first : second};
            }
        }

        /// <summary>
        /// Reverses the arguments: keeps second alone only when it compares strictly above first.
        /// </summary>
        protected sealed class SwappedKeepFirstIfNotAbove : KeepFirstIfNotAbove
        {
            public static MatchRule SwappedKeepFirstIfNotAboveInstance = new SwappedKeepFirstIfNotAbove();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                return base.Apply(second, first);
            }
        }

        /// <summary>
        /// Reverses the arguments: keeps the higher entry, preferring first on a tie.
        /// </summary>
        protected sealed class SwappedKeepSecondIfNotAbove : KeepSecondIfNotAbove
        {
            public static MatchRule SwappedKeepSecondIfNotAboveInstance = new SwappedKeepSecondIfNotAbove();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                return base.Apply(second, first);
            }
        }

        /// <summary>
        /// Reverses the arguments: keeps both only when second compares strictly above first.
        /// </summary>
        protected sealed class SwappedKeepBothIfAbove : KeepBothIfAbove
        {
            public static MatchRule SwappedKeepBothIfAboveInstance = new SwappedKeepBothIfAbove();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                return base.Apply(second, first);
            }
        }

        /// <summary>
        /// Same test as KeepBothIfBelow: both survive only when first compares strictly below
        /// second.
        /// </summary>
        protected class KeepBothIfBelowAlt : KeepBoth
        {
            public static MatchRule KeepBothIfBelowAltInstance = new KeepBothIfBelowAlt();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                int n = first.GetKey().CompareKey(second.GetKey());
                if (n >= 0)
                {
                    return new OrderEntry[0];
                }
                return new []{first, second};
            }
        }

        /// <summary>
        /// Reverses the arguments: keeps second alone only when it compares strictly below first.
        /// </summary>
        protected sealed class SwappedKeepFirstIfNotBelow : KeepFirstIfNotBelow
        {
            public static MatchRule SwappedKeepFirstIfNotBelowInstance = new SwappedKeepFirstIfNotBelow();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                return base.Apply(second, first);
            }
        }

        /// <summary>
        /// Reverses the arguments: keeps both only when second compares strictly below first.
        /// </summary>
        protected sealed class SwappedKeepBothIfBelow : KeepBothIfBelow
        {
            public static MatchRule SwappedKeepBothIfBelowInstance = new SwappedKeepBothIfBelow();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                return base.Apply(second, first);
            }
        }

        /// <summary>
        /// Reverses the arguments: keeps the lower entry, preferring first on a tie.
        /// </summary>
        protected sealed class SwappedKeepMinimumSingle : KeepMinimumSingle
        {
            public static MatchRule SwappedKeepMinimumSingleInstance = new SwappedKeepMinimumSingle();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                return base.Apply(second, first);
            }
        }

        /// <summary>
        /// Reverses the arguments: keeps both only when second compares strictly below first.
        /// </summary>
        protected sealed class SwappedKeepBothIfBelowAlt : KeepBothIfBelowAlt
        {
            public static MatchRule SwappedKeepBothIfBelowAltInstance = new SwappedKeepBothIfBelowAlt();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                return base.Apply(second, first);
            }
        }

        /// <summary>
        /// Drops the whole pair, which makes MatchOrder return an empty list.
        /// </summary>
        protected class KeepNone : KeepBoth
        {
            public static MatchRule KeepNoneInstance = new KeepNone();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                return new OrderEntry[0];
            }
        }

        /// <summary>
        /// Inherits KeepNone's Apply and fills most of the IsNull row of Rules.
        /// </summary>
        protected sealed class KeepNoneCopy : KeepNone
        {
            public static MatchRule KeepNoneCopyInstance = new KeepNoneCopy();
        }

        /// <summary>
        /// Keeps first alone, whatever the keys compare to.
        /// </summary>
        protected sealed class KeepFirst : KeepBoth
        {
            public static MatchRule KeepFirstInstance = new KeepFirst();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                return new []{first};
            }
        }

        /// <summary>
        /// Keeps second alone, whatever the keys compare to.
        /// </summary>
        protected sealed class KeepSecond : KeepBoth
        {
            public static MatchRule KeepSecondInstance = new KeepSecond();

            protected override OrderEntry[] Apply(OrderEntry first, OrderEntry second)
            {
                return new []{second};
            }
        }

        /// <summary>
        /// Orders entries by their tables through CompareWith and then by operator index. Entries
        /// on the same table with different operators stay distinct in a sorted map, while entries
        /// with the same table and operator compare as 0.
        /// </summary>
        public sealed class OrderEntryComparer : OrderEntryComparerBase, IComparer<OrderEntry>
        {
            private QueryContext context;

            public OrderEntryComparer(QueryContext queryContext)
            {
                context = queryContext;
            }

            public QueryContext GetComparerSource()
            {
                return context;
            }

            public int Compare(OrderEntry first, OrderEntry second)
            {
                // The same reference short-circuits to 0 without touching the tables.
                if ((object)first == (object)second)
                {
                    return 0;
                }
                TableRef firstTable = first.GetKey().GetValue();
                TableRef secondTable = second.GetKey().GetValue();
                int n = firstTable.CompareWith(secondTable, context);
                if (n != 0)
                {
                    return firstTable.CompareWith(secondTable, context);
                }
                // Tie-break on rule index: for example, Equal (2) against LessThan (0) gives 2,
                // placing the Equal entry after.
                return first.GetRuleIndex() - second.GetRuleIndex();
            }
        }

        /// <summary>
        /// Rows are indexed by the first entry's GetRuleIndex and columns by the second's. In rows
        /// 0 to 4, an IsNull partner removes everything and an IsNotNull partner keeps first. The
        /// IsNull row keeps first only against another IsNull. The IsNotNull row keeps second
        /// except against IsNull, where nothing survives. Row and column 7 always keep both.
        /// </summary>
        private static readonly MatchRule[][] Rules = {
            new[] {
                KeepMinimumCopy.KeepMinimumCopyInstance,
                SwappedKeepMinimumSingle.SwappedKeepMinimumSingleInstance,
                SwappedKeepFirstIfNotBelow.SwappedKeepFirstIfNotBelowInstance,
                SwappedKeepBothIfBelow.SwappedKeepBothIfBelowInstance,
                SwappedKeepBothIfBelowAlt.SwappedKeepBothIfBelowAltInstance,
                KeepNone.KeepNoneInstance,
                KeepFirst.KeepFirstInstance,
                KeepBoth.KeepBothInstance
            },
            new[] {
                KeepMinimumSingle.KeepMinimumSingleInstance,
                KeepMinimum.KeepMinimumInstance,
                SwappedKeepFirstIfAbove.SwappedKeepFirstIfAboveInstance,
                SwappedMergeIfEqual.SwappedMergeIfEqualInstance,
                KeepBothIfAbove.KeepBothIfAboveInstance,
                KeepNone.KeepNoneInstance,
                KeepFirst.KeepFirstInstance,
                KeepBoth.KeepBothInstance
            },
            new[] {
                KeepFirstIfNotBelow.KeepFirstIfNotBelowInstance,
                KeepFirstIfAbove.KeepFirstIfAboveInstance,
                KeepFirstIfEqual.KeepFirstIfEqualInstance,
                KeepFirstIfBelow.KeepFirstIfBelowInstance,
                KeepFirstIfNotAbove.KeepFirstIfNotAboveInstance,
                KeepNone.KeepNoneInstance,
                KeepFirst.KeepFirstInstance,
                KeepBoth.KeepBothInstance
            },
            new[] {
                KeepBothIfBelow.KeepBothIfBelowInstance,
                MergeIfEqual.MergeIfEqualInstance,
                SwappedKeepFirstIfBelow.SwappedKeepFirstIfBelowInstance,
                KeepLarger.KeepLargerInstance,
                KeepSecondIfNotAbove.KeepSecondIfNotAboveInstance,
                KeepNone.KeepNoneInstance,
                KeepFirst.KeepFirstInstance,
                KeepBoth.KeepBothInstance
            },
            new[] {
                KeepBothIfBelowAlt.KeepBothIfBelowAltInstance,
                SwappedKeepBothIfAbove.SwappedKeepBothIfAboveInstance,
                SwappedKeepFirstIfNotAbove.SwappedKeepFirstIfNotAboveInstance,
                SwappedKeepSecondIfNotAbove.SwappedKeepSecondIfNotAboveInstance,
                KeepLargerCopy.KeepLargerCopyInstance,
                KeepNone.KeepNoneInstance,
                KeepFirst.KeepFirstInstance,
                KeepBoth.KeepBothInstance
            },
            new[] {
                KeepNoneCopy.KeepNoneCopyInstance,
                KeepNoneCopy.KeepNoneCopyInstance,
                KeepNoneCopy.KeepNoneCopyInstance,
                KeepNoneCopy.KeepNoneCopyInstance,
                KeepNoneCopy.KeepNoneCopyInstance,
                KeepFirst.KeepFirstInstance,
                KeepNoneCopy.KeepNoneCopyInstance,
                KeepBoth.KeepBothInstance
            },
            new[] {
                KeepSecond.KeepSecondInstance,
                KeepSecond.KeepSecondInstance,
                KeepSecond.KeepSecondInstance,
                KeepSecond.KeepSecondInstance,
                KeepSecond.KeepSecondInstance,
                KeepNone.KeepNoneInstance,
                KeepSecond.KeepSecondInstance,
                KeepBoth.KeepBothInstance
            },
            new[] {
                KeepBoth.KeepBothInstance,
                KeepBoth.KeepBothInstance,
                KeepBoth.KeepBothInstance,
                KeepBoth.KeepBothInstance,
                KeepBoth.KeepBothInstance,
                KeepBoth.KeepBothInstance,
                KeepBoth.KeepBothInstance,
                KeepBoth.KeepBothInstance
            },
        };
    }
}
