/*
 * Models one comparison on an Endpoint, such as less than, equal or is null, tagged with a
 * BoundaryMode, and combines two such comparisons. Combine hands off to Combiner.Dispatch, which
 * first gives both endpoints the common offset and then picks a strategy from the combiners table
 * by the two kind indexes. Each strategy returns the surviving fragments: an empty array when it
 * keeps neither, and both when it draws no conclusion. FragmentComparer orders fragments by
 * endpoint and then by kind index, and FragmentList sorts with it before combining neighbours.
 */
using DataProvider;
using System;
using System.Collections.Generic;
using System.Data;

namespace DataProvider {
    internal class Fragment : ValueHolder3<Endpoint> {
        public sealed class FragmentComparer : IRecordComparer, IComparer<Fragment> {
            private ICompilationContext context;

            public FragmentComparer(ICompilationContext context) {
                this.context = context;
            }

            public ICompilationContext GetContext() {
                return context;
            }

            /// <summary>
            /// Same references tie. Otherwise the endpoint nodes are compared under the context,
            /// and on a tie the lower kind index comes first, so at equal endpoints a LessThan
            /// fragment (index 0) sorts before an Equal one (index 2).
            /// </summary>
            public int Compare(Fragment one, Fragment two) {
                if (one == two) {
                    return 0;
                }
                ITypeNode first = one.GetEndpoint().GetValue();
                ITypeNode second = two.GetEndpoint().GetValue();
                int num = first.CompareTo(second, context);
                if (num != 0) {
                    return first.CompareTo(second, context);
                }
                return one.GetKindIndex() - two.GetKindIndex();
            }
        }

        /// <summary>
        /// Selects the row or column of combiners through GetKindIndex.
        /// </summary>
        private ComparisonKind kind;

        /// <summary>
        /// Read only by IsBelow, which FragmentList.FilterBy uses to pick fragments.
        /// </summary>
        private BoundaryMode mode;

        /// <summary>
        /// Indexed as [this kind][other kind] using GetKindIndex, so the row and column order must
        /// match that switch. Row 5 is IsNull, and it drops the pair against any comparison; two
        /// IsNull fragments keep one. Row 6 is IsNotNull, and it yields the other fragment. Row and
        /// column 7 are unknown kinds, and both fragments are always kept.
        /// </summary>
        private static Combiner[][] combiners = new Combiner[8][]
        {
            new Combiner[8]
            {
                PickLesserMirror.Shared29,
                PickLesserOrderSwapped.Shared5,
                KeepIfBelowSwapped.Shared11,
                KeepBothIfLessSwapped.Shared21,
                KeepBothIfNotLessSwapped.Shared22,
                DropAll.Shared2,
                KeepFirst.Shared9,
                KeepBoth.Shared
            },
            new Combiner[8]
            {
                PickLesserOrder.Shared4,
                PickLesser.Shared28,
                KeepIfNotGreaterSwapped.Shared18,
                SplitAtBoundarySwapped.Shared24,
                KeepBothIfGreater.Shared15,
                DropAll.Shared2,
                KeepFirst.Shared9,
                KeepBoth.Shared
            },
            new Combiner[8]
            {
                KeepIfBelow.Shared10,
                KeepIfNotGreater.Shared17,
                KeepIfEqual.Shared,
                KeepIfLess.Shared12,
                KeepIfGreater.Shared7,
                DropAll.Shared2,
                KeepFirst.Shared9,
                KeepBoth.Shared
            },
            new Combiner[8]
            {
                KeepBothIfLess.Shared19,
                SplitAtBoundary.Shared23,
                KeepIfLessSwapped.Shared13,
                PickGreater.Shared26,
                PickOrderedOther.Shared3,
                DropAll.Shared2,
                KeepFirst.Shared9,
                KeepBoth.Shared
            },
            new Combiner[8]
            {
                KeepBothIfNotLess.Shared20,
                KeepBothIfGreaterSwapped.Shared16,
                KeepIfGreaterSwapped.Shared8,
                PickOrderedOtherSwapped.Shared6,
                PickGreaterMirror.Shared27,
                DropAll.Shared2,
                KeepFirst.Shared9,
                KeepBoth.Shared
            },
            new Combiner[8]
            {
                DropAllDerived.Shared14,
                DropAllDerived.Shared14,
                DropAllDerived.Shared14,
                DropAllDerived.Shared14,
                DropAllDerived.Shared14,
                KeepFirst.Shared9,
                DropAllDerived.Shared14,
                KeepBoth.Shared
            },
            new Combiner[8]
            {
                KeepSecond.Shared25,
                KeepSecond.Shared25,
                KeepSecond.Shared25,
                KeepSecond.Shared25,
                KeepSecond.Shared25,
                DropAll.Shared2,
                KeepSecond.Shared25,
                KeepBoth.Shared
            },
            new Combiner[8]
            {
                KeepBoth.Shared,
                KeepBoth.Shared,
                KeepBoth.Shared,
                KeepBoth.Shared,
                KeepBoth.Shared,
                KeepBoth.Shared,
                KeepBoth.Shared,
                KeepBoth.Shared
            }
        };

        public Fragment(Endpoint column, ComparisonKind relation, BoundaryMode connective)
            : base(column) {
            kind = relation;
            mode = connective;
        }

        /// <summary>
        /// Hides the base GetValue rather than overriding it. Through a Fragment reference this
        /// returns the comparison kind, while the same call through a ValueHolder3&lt;Endpoint&gt;
        /// reference returns the endpoint, as GetEndpoint does.
        /// </summary>
        public new ComparisonKind GetValue() {
            return kind;
        }

        /// <summary>
        /// Compares the enum's underlying values, so a fragment qualifies when its own mode is at
        /// or above the requested one.
        /// </summary>
        public bool IsBelow(BoundaryMode connectiveRequest) {
            return mode.CompareTo(connectiveRequest) >= 0;
        }

        public Endpoint GetEndpoint() {
            return base.GetValue();
        }

        /// <summary>
        /// This fragment becomes the strategy's first argument and other its second, which is the
        /// order the swapped strategies reverse.
        /// </summary>
        public Fragment[] Combine(Fragment other, int beginCommon, ICompilationContext context) {
            return Combiner.Dispatch(this, other, beginCommon, context);
        }

        /// <summary>
        /// Only literal endpoints yield a value: the expression returned by MZ when it is non-null,
        /// otherwise a null SQL value for an empty node, or a value built from the node's depth and
        /// value.
        /// </summary>
        public Expression ToInterval() {
            ITypeNode node = GetEndpoint().GetValue();
            if (!node.IsLiteral()) {
                return null;
            }
            Expression expression = node.MZ();
            if (expression != null) {
                return expression;
            }
            return node.IsEmpty() ? new ValueExpression(SqlValue.GetNullValue()) : new ValueExpression(new SqlValue(node.GetDepth(), node.GetValue(), null));
        }

        /// <summary>
        /// This order fixes the row and column order of combiners; an added kind needs a ninth row,
        /// and every row widened, before it can get an index of its own.
        /// </summary>
        public int GetKindIndex() {
            switch (kind) {
                case ComparisonKind.LessThan:
                    return 0;
                case ComparisonKind.LessOrEqual:
                    return 1;
                case ComparisonKind.Equal:
                    return 2;
                case ComparisonKind.GreaterOrEqual:
                    return 3;
                case ComparisonKind.GreaterThan:
                    return 4;
                case ComparisonKind.IsNull:
                    return 5;
                case ComparisonKind.IsNotNull:
                    return 6;
                default:
                    return 7;
            }
        }

        protected abstract class Combiner {
            protected abstract Fragment[] Select(Fragment one, Fragment two);

            /// <summary>
            /// int.MinValue means the pivot has no offset, so both fragments pass through without
            /// consulting the table. Otherwise both endpoints receive the offset first, so the
            /// strategy compares nodes after any data change made by ApplyOffset. The row comes
            /// from one's kind and the column from two's.
            /// </summary>
            public static Fragment[] Dispatch(Fragment one, Fragment two, int beginCommon, ICompilationContext context) {
                if (beginCommon == int.MinValue) {
                    return new Fragment[] { one, two };
                }
                one.GetEndpoint().ApplyOffset(beginCommon, context);
                two.GetEndpoint().ApplyOffset(beginCommon, context);
                return combiners[one.GetKindIndex()][two.GetKindIndex()].Select(one, two);
            }
        }

        /// <summary>
        /// Base class of most strategies and itself the case with no conclusion: both fragments
        /// come back in argument order.
        /// </summary>
        protected class KeepBoth : Combiner {
            public static Combiner Shared = new KeepBoth();

            protected override Fragment[] Select(Fragment one, Fragment two) {
                return new Fragment[] { one, two };
            }
        }

        /// <summary>
        /// Used for two Equal fragments, where differing endpoints give an empty array, as for x =
        /// 3 with x = 5.
        /// </summary>
        protected sealed class KeepIfEqual : Combiner {
            public static Combiner Shared = new KeepIfEqual();

            protected override Fragment[] Select(Fragment one, Fragment two) {
                int cmp = one.GetEndpoint().CompareEndpoints(two.GetEndpoint());
                if (cmp != 0) {
                    return new Fragment[0];
                }
                return new Fragment[] { one };
            }
        }

        protected class PickGreater : KeepBoth {
            public static Combiner Shared26 = new PickGreater();

            /// <summary>
            /// Keeps whichever endpoint ranks higher, or one on a tie. At row 3, column 3, x &gt;=
            /// 5 survives over x &gt;= 3 when the order ranks 5 above 3.
            /// </summary>
            protected override Fragment[] Select(Fragment one, Fragment two) {
                int cmp = one.GetEndpoint().CompareEndpoints(two.GetEndpoint());
                return new Fragment[] { cmp >= 0 ? one : two };
            }
        }

        protected class PickLesser : KeepBoth {
            public static Combiner Shared28 = new PickLesser();

            /// <summary>
            /// Keeps the lower-ranked endpoint, or one on a tie. At row 1, column 1, x &lt;= 3
            /// survives over x &lt;= 5.
            /// </summary>
            protected override Fragment[] Select(Fragment one, Fragment two) {
                int cmp = one.GetEndpoint().CompareEndpoints(two.GetEndpoint());
                return new Fragment[] { cmp <= 0 ? one : two };
            }
        }

        /// <summary>
        /// Same selection as PickGreater; this instance serves two GreaterThan fragments at row 4,
        /// column 4.
        /// </summary>
        protected sealed class PickGreaterMirror : PickGreater {
            public static Combiner Shared27 = new PickGreaterMirror();
        }

        /// <summary>
        /// Same selection as PickLesser; this instance serves two LessThan fragments at row 0,
        /// column 0.
        /// </summary>
        protected sealed class PickLesserMirror : PickLesser {
            public static Combiner Shared29 = new PickLesserMirror();
        }

        protected class KeepIfLess : KeepBoth {
            public static Combiner Shared12 = new KeepIfLess();

            /// <summary>
            /// Empties the result when one ranks below two, else keeps one. At row 2, column 3, x =
            /// 3 with x &gt;= 5 gives nothing, while x = 5 keeps the equality.
            /// </summary>
            protected override Fragment[] Select(Fragment one, Fragment two) {
                int cmp = one.GetEndpoint().CompareEndpoints(two.GetEndpoint());
                if (cmp < 0) {
                    return new Fragment[0];
                }
                return new Fragment[] { one };
            }
        }

        protected class KeepIfNotGreater : KeepBoth {
            public static Combiner Shared17 = new KeepIfNotGreater();

            /// <summary>
            /// Empties the result when one ranks above two. At row 2, column 1, x = 7 with x &lt;=
            /// 5 gives nothing, while x = 5 keeps one.
            /// </summary>
            protected override Fragment[] Select(Fragment one, Fragment two) {
                int cmp = one.GetEndpoint().CompareEndpoints(two.GetEndpoint());
                if (cmp > 0) {
                    return new Fragment[0];
                }
                return new Fragment[] { one };
            }
        }

        protected class KeepIfGreater : KeepBoth {
            public static Combiner Shared7 = new KeepIfGreater();

            /// <summary>
            /// Keeps one only when it ranks strictly above two, as for x = 6 with x &gt; 5 at row
            /// 2, column 4; a tie gives nothing.
            /// </summary>
            protected override Fragment[] Select(Fragment one, Fragment two) {
                int cmp = one.GetEndpoint().CompareEndpoints(two.GetEndpoint());
                if (cmp <= 0) {
                    return new Fragment[0];
                }
                return new Fragment[] { one };
            }
        }

        protected class KeepIfBelow : KeepBoth {
            public static Combiner Shared10 = new KeepIfBelow();

            /// <summary>
            /// Keeps one only when it ranks strictly below two, as for x = 3 with x &lt; 5 at row
            /// 2, column 0.
            /// </summary>
            protected override Fragment[] Select(Fragment one, Fragment two) {
                int cmp = one.GetEndpoint().CompareEndpoints(two.GetEndpoint());
                if (cmp >= 0) {
                    return new Fragment[0];
                }
                return new Fragment[] { one };
            }
        }

        protected sealed class KeepIfLessSwapped : KeepIfLess {
            public static Combiner Shared13 = new KeepIfLessSwapped();

            /// <summary>
            /// Runs the base rule with the arguments reversed, so at row 3, column 2 the Equal
            /// fragment in two is the one tested and kept.
            /// </summary>
            protected override Fragment[] Select(Fragment one, Fragment two) {
                return base.Select(two, one);
            }
        }

        protected class SplitAtBoundary : KeepBoth {
            public static Combiner Shared23 = new SplitAtBoundary();

            /// <summary>
            /// At row 3, column 1 (one GreaterOrEqual, two LessOrEqual), x &gt;= 5 with x &lt;= 5
            /// becomes a new And-mode Equal fragment on one's endpoint. x &gt;= 7 with x &lt;= 5
            /// gives nothing, and x &gt;= 3 with x &lt;= 5 keeps both.
            /// </summary>
            protected override Fragment[] Select(Fragment one, Fragment two) {
                int cmp = one.GetEndpoint().CompareEndpoints(two.GetEndpoint());
                if (cmp == 0) {
                    Fragment point = new Fragment(one.GetEndpoint(), ComparisonKind.Equal, BoundaryMode.And);
                    return new Fragment[] { point };
                }
                if (cmp >= 0) {
                    return new Fragment[0];
                }
                return new Fragment[] { one, two };
            }
        }

        protected class PickOrderedOther : KeepBoth {
            public static Combiner Shared3 = new PickOrderedOther();

            /// <summary>
            /// Keeps two on a tie or when one ranks lower, otherwise keeps one. At row 3, column 4,
            /// x &gt;= 5 with x &gt; 5 keeps x &gt; 5, and x &gt;= 7 with x &gt; 5 keeps x &gt;= 7.
            /// </summary>
            protected override Fragment[] Select(Fragment one, Fragment two) {
                int cmp = one.GetEndpoint().CompareEndpoints(two.GetEndpoint());
                if (cmp <= 0) {
                    return new Fragment[] { two };
                }
                return new Fragment[] { one };
            }
        }

        protected class KeepBothIfLess : KeepBoth {
            public static Combiner Shared19 = new KeepBothIfLess();

            /// <summary>
            /// Nothing survives when one ranks at or above two; otherwise both remain. At row 3,
            /// column 0, x &gt;= 3 with x &lt; 5 keeps both, while x &gt;= 5 with x &lt; 5 is
            /// empty.
            /// </summary>
            protected override Fragment[] Select(Fragment one, Fragment two) {
                int cmp = one.GetEndpoint().CompareEndpoints(two.GetEndpoint());
                if (cmp >= 0) {
                    return new Fragment[0];
                }
                return new Fragment[] { one, two };
            }
        }

        protected sealed class KeepIfNotGreaterSwapped : KeepIfNotGreater {
            public static Combiner Shared18 = new KeepIfNotGreaterSwapped();

            protected override Fragment[] Select(Fragment one, Fragment two) {
                return base.Select(two, one);
            }
        }

        protected sealed class SplitAtBoundarySwapped : SplitAtBoundary {
            public static Combiner Shared24 = new SplitAtBoundarySwapped();

            protected override Fragment[] Select(Fragment one, Fragment two) {
                return base.Select(two, one);
            }
        }

        protected class KeepBothIfGreater : KeepBoth {
            public static Combiner Shared15 = new KeepBothIfGreater();

            /// <summary>
            /// At row 1, column 4, x &lt;= 5 with x &gt; 3 keeps both, while x &lt;= 5 with x &gt;
            /// 5 gives nothing.
            /// </summary>
            protected override Fragment[] Select(Fragment one, Fragment two) {
                int cmp = one.GetEndpoint().CompareEndpoints(two.GetEndpoint());
                if (cmp <= 0) {
                    return new Fragment[0];
                }
                return new Fragment[] { one, two };
            }
        }

        protected class PickLesserOrder : KeepBoth {
            public static Combiner Shared4 = new PickLesserOrder();

            /// <summary>
            /// Unlike PickLesser, a tie keeps two. At row 1, column 0, x &lt;= 5 with x &lt; 5
            /// keeps the strict x &lt; 5.
            /// </summary>
            protected override Fragment[] Select(Fragment one, Fragment two) {
                int cmp = one.GetEndpoint().CompareEndpoints(two.GetEndpoint());
                return new Fragment[] { cmp < 0 ? one : two };
            }
        }

        protected sealed class KeepIfGreaterSwapped : KeepIfGreater {
            public static Combiner Shared8 = new KeepIfGreaterSwapped();

            protected override Fragment[] Select(Fragment one, Fragment two) {
                return base.Select(two, one);
            }
        }

        protected sealed class PickOrderedOtherSwapped : PickOrderedOther {
            public static Combiner Shared6 = new PickOrderedOtherSwapped();

            protected override Fragment[] Select(Fragment one, Fragment two) {
                return base.Select(two, one);
            }
        }

        protected sealed class KeepBothIfGreaterSwapped : KeepBothIfGreater {
            public static Combiner Shared16 = new KeepBothIfGreaterSwapped();

            protected override Fragment[] Select(Fragment one, Fragment two) {
                return base.Select(two, one);
            }
        }

        protected class KeepBothIfNotLess : KeepBoth {
            public static Combiner Shared20 = new KeepBothIfNotLess();

            protected override Fragment[] Select(Fragment one, Fragment two) {
                int cmp = one.GetEndpoint().CompareEndpoints(two.GetEndpoint());
                if (cmp >= 0) {
                    return new Fragment[0];
                }
                return new Fragment[] { one, two };
            }
        }

        protected sealed class KeepIfBelowSwapped : KeepIfBelow {
            public static Combiner Shared11 = new KeepIfBelowSwapped();

            /// <summary>
            /// At row 0, column 2, the Equal fragment in two is kept only when it ranks strictly
            /// below one's LessThan endpoint.
            /// </summary>
            protected override Fragment[] Select(Fragment one, Fragment two) {
                return base.Select(two, one);
            }
        }

        protected sealed class KeepBothIfLessSwapped : KeepBothIfLess {
            public static Combiner Shared21 = new KeepBothIfLessSwapped();

            protected override Fragment[] Select(Fragment one, Fragment two) {
                return base.Select(two, one);
            }
        }

        protected sealed class PickLesserOrderSwapped : PickLesserOrder {
            public static Combiner Shared5 = new PickLesserOrderSwapped();

            protected override Fragment[] Select(Fragment one, Fragment two) {
                return base.Select(two, one);
            }
        }

        protected sealed class KeepBothIfNotLessSwapped : KeepBothIfNotLess {
            public static Combiner Shared22 = new KeepBothIfNotLessSwapped();

            protected override Fragment[] Select(Fragment one, Fragment two) {
                return base.Select(two, one);
            }
        }

        protected class DropAll : KeepBoth {
            public static Combiner Shared2 = new DropAll();

            /// <summary>
            /// Fills column 5, where the second fragment is IsNull and the first is any other known
            /// kind; row 5 uses DropAllDerived with the same empty result. ResolveAgainst turns an
            /// empty result into an empty list.
            /// </summary>
            protected override Fragment[] Select(Fragment one, Fragment two) {
                return new Fragment[0];
            }
        }

        protected sealed class DropAllDerived : DropAll {
            public static Combiner Shared14 = new DropAllDerived();
        }

        protected sealed class KeepFirst : KeepBoth {
            public static Combiner Shared9 = new KeepFirst();

            /// <summary>
            /// Used for a comparison against IsNotNull in column 6, and for two IsNull fragments.
            /// </summary>
            protected override Fragment[] Select(Fragment one, Fragment two) {
                return new Fragment[] { one };
            }
        }

        protected sealed class KeepSecond : KeepBoth {
            public static Combiner Shared25 = new KeepSecond();

            /// <summary>
            /// Fills row 6 apart from columns 5 and 7.
            /// </summary>
            protected override Fragment[] Select(Fragment one, Fragment two) {
                return new Fragment[] { two };
            }
        }
    }
}
