/*
 * Computes the median of a list of values with a median-of-medians quickselect, runs a planner
 * over a query while reporting the outcome, models a NOT node in a condition tree, and turns a set
 * of conditions into per-column pushed filters, ORDER BY text and lookup plans. utI partitions
 * values around a pivot found from groups of nine and picks the middle rank, comparing through the
 * uQQ context it was built with. utF is driven by two public calls: K builds per-column plans and
 * the uto index once, and r analyses conditions into the filters map that N reads. r only uses the
 * index for column substitutions if K has already run. Condition trees are walked recursively
 * through comparisons (uar), junctions (uaI) and negations (utY).
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ljo230d
{
    /// <summary>
    /// Finds medians without fully sorting large inputs; every comparison goes through tI with the
    /// context given at construction, both in the ValueComparer used for sorting and in the
    /// partitioning done by Select.
    /// </summary>
    internal class utI
    {
        private utI.ValueComparer comparer;

        private uQQ context;

        public utI(uQQ context)
        {
            this.comparer = new utI.ValueComparer(context);
            this.context = context;
        }

        /// <summary>
        /// Sorts the array returned by g and reads its middle. With 5 values it returns the one at
        /// index 2. With 4 sorted values a, b, c, d it takes c at index 2 and b at index 1,
        /// combines them through uGW.P and then applies uGW.P with 2L. An empty list would index an
        /// empty array, so callers must pass at least one value.
        /// </summary>
        private uGK MedianOfSmall(Car<uGK> values)
        {
            int count = values.WM();
            uGK[] sorted = values.g(typeof(uGK));
            Array.Sort<uGK>(sorted, this.comparer);
            uGK middle = sorted[count / 2];
            uGK result;
            if (count % 2 == 1)
            {
                result = middle;
            }
            else
            {
                uGK lower = sorted[count / 2 - 1];
                result = uGW.P(uGW.P(lower, middle, this.context), 2L);
            }
            return result;
        }

        /// <summary>
        /// Chooses the pivot for Select. Lists shorter than chunkSize are handled directly. Longer
        /// lists are cut into groups of nine, the middle of each group is taken, and the middle of
        /// those values is found through Median, which recurses back into Select. For example, 20
        /// values give three groups (9, 9, 2) and three group medians.
        /// </summary>
        private uGK MedianOfMedians(Car<uGK> values)
        {
            int rows = values.WM();
            if (rows < chunkSize)
            {
                return this.MedianOfSmall(values);
            }
            Car<Car<uGK>> chunks = this.Split(values, chunkSize);
            Car<uGK> medians = new Car<uGK>();
            IIx<Car<uGK>> enumerator = chunks.x();
            try
            {
                while (((IEnumerator)enumerator).MoveNext())
                {
                    Car<uGK> chunk = enumerator.Current;
                    medians.Add(this.MedianOfSmall(chunk));
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            // Median calls Select, which calls this method again, but each level works on one
            // value per group, so the list keeps shrinking until it is shorter than nine.
            return this.Median(medians);
        }

        /// <summary>
        /// Cuts values into consecutive groups of the given size, keeping their original order, and
        /// the last group holds the remainder. For example, 20 values with size 9 give groups of 9,
        /// 9 and 2. An empty list gives no groups.
        /// </summary>
        private Car<Car<uGK>> Split(Car<uGK> values, int size)
        {
            Car<Car<uGK>> chunks = new Car<Car<uGK>>();
            for (int i = 0; i < values.WM(); i += size)
            {
                Car<uGK> chunk = new Car<uGK>();
                for (int j = 0; j < size; j++)
                {
                    int position = i + j;
                    // Guards the final, shorter group against reading past the end of values.
                    if (position < values.WM())
                    {
                        chunk.Add(values.lO(position));
                    }
                }
                chunks.Add(chunk);
            }
            return chunks;
        }

        /// <summary>
        /// Returns the value at a zero-based rank in sorted order by partitioning three ways around
        /// the median-of-medians pivot. Trace: for values 5, 1, 4, 2, 3 and rank 2, the pivot is 3,
        /// smaller is {1,2}, equal is {3} and larger is {5,4}. Rank 2 is not below 2 but is below
        /// 3, so 3 is returned. rank must lie in 0..count-1.
        /// </summary>
        private uGK Select(Car<uGK> values, int rank)
        {
            // A single value is the answer for any rank, and this check also ends the recursion on
            // one-element partitions.
            if (values.WM() == 1)
            {
                return values.lO(0);
            }
            uGK pivot = this.MedianOfMedians(values);
            Car<uGK> smaller = new Car<uGK>();
            Car<uGK> larger = new Car<uGK>();
            Car<uGK> equal = new Car<uGK>();
            IIx<uGK> enumerator = values.x();
            try
            {
                while (((IEnumerator)enumerator).MoveNext())
                {
                    uGK value = enumerator.Current;
                    // Values that compare equal to the pivot get their own list. If every value is
                    // equal, smaller and larger stay empty and the rank is answered from equal at
                    // once.
                    int comparison = value.tI(pivot, this.context);
                    if (comparison < 0)
                    {
                        smaller.Add(value);
                    }
                    else
                    {
                        if (comparison > 0)
                        {
                            larger.Add(value);
                        }
                        else
                        {
                            equal.Add(value);
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            int smallerCount = smaller.WM();
            if (rank < smallerCount)
            {
                return this.Select(smaller, rank);
            }
            int equalCount = equal.WM();
            if (rank < smallerCount + equalCount)
            {
                // Every value in equal compares the same as the pivot, so the first one stands for
                // the whole block.
                return equal.lO(0);
            }
            // The rank is shifted past the smaller and equal blocks: with 2 smaller values and 1
            // equal value, rank 4 becomes rank 1 within larger.
            return this.Select(larger, rank - smallerCount - equalCount);
        }

        /// <summary>
        /// Combines a zero of the type chosen by kind with value through uGW.P. Kind 7 uses a
        /// decimal zero (0.0m) and any other kind uses a double zero (0.0). Q applies this to every
        /// value it returns.
        /// </summary>
        private uGK Normalize(uGK value, int kind)
        {
            return uGW.P(new uGz(kind == 7 ? (object)0.0m : (object)0.0), value, this.context);
        }

        /// <summary>
        /// Takes the middle of values by rank. Odd counts return rank count/2. Even counts select
        /// ranks count/2 and count/2-1 and combine them the way MedianOfSmall does; for example, 4
        /// values select ranks 2 and 1. It is used on the list of group medians.
        /// </summary>
        private uGK Median(Car<uGK> values)
        {
            int rows = values.WM();
            uGK upper = this.Select(values, rows / 2);
            if (rows % 2 == 1)
            {
                return upper;
            }
            uGK lower = this.Select(values, rows / 2 - 1);
            uGK mean = uGW.P(uGW.P(lower, upper, this.context), 2L);
            return mean;
        }
        
        /// <summary>
        /// Public median entry, using the same rank choice as Median, but each selected value and
        /// the combined result pass through Normalize with kind d. For 3 values only rank 1 is
        /// selected. For 6 values, ranks 3 and 2 are selected and normalized, combined with uGW.P
        /// and then with 2L, and normalized again. b must hold at least one value.
        /// </summary>
        public uGK Q(Car<uGK> b, int d)
        {
            int rows = b.WM();
            uGK upper = this.Select(b, rows / 2);
            upper = this.Normalize(upper, d);
            if (rows % 2 == 1)
            {
                return upper;
            }
            uGK lower = this.Select(b, rows / 2 - 1);
            lower = this.Normalize(lower, d);
            uGK mean = uGW.P(uGW.P(lower, upper, this.context), 2L);
            mean = this.Normalize(mean, d);
            return mean;
        }

        /// <summary>
        /// Group size for the median-of-medians pivot; lists with fewer values than this are sorted
        /// directly.
        /// </summary>
        private static int chunkSize = 9;

        /// <summary>
        /// Adapts tI to IComparer so that Array.Sort orders values under the same context that
        /// Select uses.
        /// </summary>
        public sealed class ValueComparer : IComparer<uGK>
        {
            private uQQ context;

            public ValueComparer(uQQ context)
            {
                this.context = context;
            }

            public int Compare(uGK b, uGK d)
            {
                return b.tI(d, this.context);
            }
        }
    }

    internal class utS
    {
        private uEt query;

        private uED planner;

        private bool flag;

        public utS(uED planner, uEt query, bool flag)
        {
            this.query = query;
            this.planner = planner;
            this.flag = flag;
        }

        /// <summary>
        /// Asks the planner for a plan, passing the options and the inverse of the stored flag, and
        /// logs the query text first when uEE.czn is set. Whether the call returns or throws, uEE.w
        /// receives the caught exception (or null) and the plan (still null on failure).
        /// </summary>
        public GI g(int options)
        {
            GI plan = null;
            Exception error = null;
            try
            {
                if (uEE.czn)
                {
                    uEE.P("*** Turned into the query ***\n\t" + this.query.tD().U().K());
                }
                plan = this.planner.Et(this.query, options, !this.flag);
            }
            catch (Exception ex)
            {
                error = ex;
                // A bare throw keeps the original stack trace, and the finally block still reports
                // the error before the exception leaves.
                throw;
            }
            finally
            {
                uEE.w(error, plan);
            }
            return plan;
        }
    }

    /// <summary>
    /// A logical operation that reverses the sense of its child.
    /// </summary>
    internal class utY : uDE, uaC, urm, uru, urC, uGK
    {
        /// <summary>
        /// Registers the expression through Wp before storing it. A non-null join makes MM() true
        /// and supplies the text returned by Mb().
        /// </summary>
        public utY(Ctm expression, uru child, Ctz join, bool forced) : base("NOT", child)
        {
            this.forced = forced;
            this.Wp(expression);
            this.expression = expression;
            this.join = join;
        }

        public Ctz SC()
        {
            return this.join;
        }

        public CQz Sp()
        {
            return this.expression;
        }

        /// <summary>
        /// After the base set-up, keeps the context for the comparisons in MM(uGK). When a parent
        /// node exists, it passes the parent's MI() to Wk.
        /// </summary>
        public override void Wv(uQQ context)
        {
            base.Wv(context);
            this.context = context;
            uru parent = base.Y();
            if (parent != null)
            {
                base.Wk(parent.MI());
            }
        }

        /// <summary>
        /// Maps a child value to the result. A value for which Mp() holds gives urG.D, a value
        /// comparing equal to urG.v gives urG.K, and every other value gives urG.v. Wv must have
        /// stored the context first.
        /// </summary>
        protected override uGK MM(uGK value)
        {
            if (value.Mp())
            {
                return urG.D;
            }
            if (value.tI(urG.v, this.context) == 0)
            {
                return urG.K;
            }
            return urG.v;
        }

        public override bool MW()
        {
            return true;
        }

        /// <summary>
        /// forced makes MX true even when the base class returns false.
        /// </summary>
        public override bool MX()
        {
            return base.MX() || this.forced;
        }

        public override bool MM()
        {
            return this.join != null || base.MM();
        }

        /// <summary>
        /// Returns the J() text of the join's e(), or null when there is no join or the join has no
        /// e().
        /// </summary>
        public override string Mb()
        {
            return ((this.join == null || this.join.e() == null) ? null : this.join.e().J());
        }

        /// <summary>
        /// Mh uses the same mapping as MM(uGK).
        /// </summary>
        protected override uGK Mh(uGK value)
        {
            return this.MM(value);
        }

        private bool forced;

        private Ctm expression;

        private Ctz join;

        private uQQ context;
    }

    /// <summary>
    /// Builds filters and plans for one query. limit and offset may be reset to -1 during analysis,
    /// plans and index are filled once by K, and filters is refilled on every call to r.
    /// </summary>
    internal class utF
    {
        /// <summary>
        /// Row limit for paging. AnalyzeFilters sets it and offset to -1 whenever paging cannot be
        /// kept.
        /// </summary>
        private int limit;

        private int offset;

        private uxm capabilities;

        private uQQ context;

        /// <summary>
        /// Built by EnsureIndex at the end of K. While it is null, AnalyzeFilters passes no lookup,
        /// so no column substitutions are recorded.
        /// </summary>
        private uto index;

        private utl plans = new utl();

        /// <summary>
        /// Makes K run only once per instance; later calls return immediately.
        /// </summary>
        private bool built = false;

        /// <summary>
        /// Pushed filters per column from the most recent call to r; N reads them.
        /// </summary>
        private uav<Col, uxu> filters = new uav<Col, uxu>();

        public utF(int limit, int offset, uQQ context)
        {
            this.limit = limit;
            this.offset = offset;
            this.context = context;
            // The capabilities are read once here and consulted for every sort and filter
            // decision.
            this.capabilities = context.Au();
        }

        private bool IsEquality(CEF op)
        {
            return ((object)op).Equals(CEF.Equal);
        }

        private bool IsDisjunction(Cxm op)
        {
            return ((object)op).Equals(Cxm.Or);
        }

        /// <summary>
        /// Returns true for zero or one column. With several columns it returns false as soon as
        /// any column with eo() has a join kind o().P() other than Outer. The result decides
        /// whether the index's lookup may be offered.
        /// </summary>
        private bool AllColumnsSupported(Car<Col> columns)
        {
            if (columns.WM() <= 1)
            {
                return true;
            }
            IIx<Col> enumerator = columns.x();
            try
            {
                while (((IEnumerator)enumerator).MoveNext())
                {
                    Col current = enumerator.Current;
                    if (current.eo() && current.o().P() != CEE.Outer)
                    {
                        return false;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return true;
        }

        /// <summary>
        /// Walks the conditions in order and turns each into ORDER BY text, a pushed per-column
        /// filter, or neither. Conditions turned into ORDER BY are removed from the caller's list.
        /// Paging survives only if sorting is supported, exactly one column is given and no step
        /// below cancels it; otherwise limit and offset become -1 at the end.
        /// </summary>
        private void AnalyzeFilters(Car<uru> conditions, Car<Col> columns, uav<Col, uxu> pushed, uav<Col, string> orderings, bool option)
        {
            CQl builder = CQl.x();
            bool sortSupported = this.capabilities != null && this.capabilities.a() == uCC.Supported;
            bool singleColumn = columns.WM() == 1;
            // keepPaging starts false unless both of these hold, so sources with several columns
            // or no sort support never keep paging.
            bool keepPaging = sortSupported && singleColumn;
            for (int i = 0; i < conditions.WM(); i++)
            {
                uru condition = conditions.lO(i);
                // Conditions flagged by Mh, MS, MM or MX are not analysed and always cancel
                // paging.
                if (!condition.Mh() && !condition.MS() && !condition.MM() && !condition.MX())
                {
                    if (singleColumn && sortSupported && condition.MA())
                    {
                        IIx<Col> enumerator = columns.x();
                        try
                        {
                            while (((IEnumerator)enumerator).MoveNext())
                            {
                                Col current = enumerator.Current;
                                string text = this.BuildOrderBy(condition, current, builder);
                                if (text != null)
                                {
                                    orderings.K(current, text);
                                    // The i-- keeps the loop on the same index after the removal,
                                    // so the next condition is not skipped. With a single column
                                    // this runs at most once per condition.
                                    conditions.RemoveAt(i--);
                                }
                                else
                                {
                                    keepPaging = false;
                                }
                            }
                            // Sort conditions never reach the filter branch, whether or not ORDER
                            // BY text was produced, and the finally block still disposes the
                            // enumerator.
                            continue;
                        }
                        finally
                        {
                            if (enumerator != null)
                            {
                                ((IDisposable)enumerator).Dispose();
                            }
                        }
                    }
                    if (condition.MW())
                    {
                        // Without H(), filters with e() are never pushed and paging is cancelled.
                        bool supportsExact = this.capabilities.H();
                        if (!supportsExact)
                        {
                            keepPaging = false;
                        }
                        bool useIndex = this.AllColumnsSupported(columns);
                        IIx<Col> enumerator = columns.x();
                        try
                        {
                            while (((IEnumerator)enumerator).MoveNext())
                            {
                                Col current = enumerator.Current;
                                // The index's lookup is offered only after K has built it and when
                                // AllColumnsSupported allows it. A fresh unresolved list is made
                                // for each column.
                                utx lookup = (this.index != null && useIndex) ? this.index.s() : null;
                                uaH unresolved = new uaH();
                                uxu filter = this.BuildFilter(condition, current, lookup, unresolved, option);
                                if (filter != null)
                                {
                                    // K is called on the filter before its N(), e() and r() flags
                                    // are read. A filter with N() cancels paging even if it is
                                    // later pushed.
                                    filter.K();
                                    if (filter.N())
                                    {
                                        keepPaging = false;
                                    }
                                    // Filters with e() are pushed only if the source supports
                                    // them. Any other filter is pushed when r() holds and cancels
                                    // paging when it does not. A null filter changes neither
                                    // pushed nor paging.
                                    if (filter.e())
                                    {
                                        if (supportsExact)
                                        {
                                            pushed.K(current, filter);
                                        }
                                    }
                                    else
                                    {
                                        if (filter.r())
                                        {
                                            pushed.K(current, filter);
                                        }
                                        else
                                        {
                                            keepPaging = false;
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            if (enumerator != null)
                            {
                                ((IDisposable)enumerator).Dispose();
                            }
                        }
                    }
                }
                else
                {
                    keepPaging = false;
                }
            }
            // For example, two columns, or one condition rejected by the flag check, leave
            // keepPaging false, so limit and offset both become -1.
            if (!keepPaging)
            {
                this.limit = -1;
                this.offset = -1;
            }
        }

        /// <summary>
        /// Produces " ORDER BY " followed by the builder's text for the condition's ordering. This
        /// needs capabilities.e(), a uQu condition, and every part passing IsSupported against the
        /// OrderBy list. A null or zero-length ordering gives null. Passing null lookup,
        /// substitutions and unresolved makes IsSupported stop at the first failing child.
        /// </summary>
        private string BuildOrderBy(uru condition, Col column, CQl builder)
        {
            if (!this.capabilities.e())
            {
                return null;
            }
            if (condition is uQu && this.IsSupported(condition, column, this.GetSupported(uNo.OrderBy), null, null, null))
            {
                CQa<Cxt> ordering = ((uQu)condition).g();
                if (ordering == null || ordering.B() == 0)
                {
                    return null;
                }
                Imm text = new Imm();
                text.OG(" ORDER BY ").OG(builder.hY(ordering));
                return text.ToString();
            }
            return null;
        }

        /// <summary>
        /// Builds a filter for one column by recursion. A comparison (uar) hands its support
        /// verdict and any substitutions to t. A junction needs both sides to build and joins them
        /// with P(…, context) for Or and P(…) otherwise. A negation (utY) wraps the filter of its
        /// first child with K(context). Any other node, or a null side, gives null for the whole
        /// subtree.
        /// </summary>
        private uxu BuildFilter(uru condition, Col column, utx lookup, uaH unresolved, bool option)
        {
            if (condition is uar)
            {
                uar comparison = (uar)condition;
                // A substitution map is only needed when a lookup can supply replacements.
                uao substitutions = (lookup != null) ? new uao() : null;
                bool supported = this.IsSupported(condition, column, this.GetSupported(uNo.Where), lookup, substitutions, unresolved);
                return comparison.t(this.capabilities, supported, column, substitutions, unresolved, this.context, option);
            }
            if (condition is uaI)
            {
                uaI junction = (uaI)condition;
                uru left = junction.J();
                uxu leftFilter = this.BuildFilter(left, column, lookup, unresolved, option);
                if (leftFilter == null)
                {
                    return null;
                }
                uru right = junction.V();
                uxu rightFilter = this.BuildFilter(right, column, lookup, unresolved, option);
                if (rightFilter == null)
                {
                    return null;
                }
                return junction.Y() == Cxm.Or ? leftFilter.P(rightFilter, this.context) : leftFilter.P(rightFilter);
            }
            else
            {
                if (!(condition is utY))
                {
                    return null;
                }
                utY negation = (utY)condition;
                uxu inner = this.BuildFilter((uru)negation.Ml().lO(0), column, lookup, unresolved, option);
                if (inner == null)
                {
                    return null;
                }
                return inner.K(this.context);
            }
        }

        private Car<object> GetSupported(uNo kind)
        {
            return this.capabilities.H(kind);
        }

        /// <summary>
        /// Checks whether a condition tree can be expressed for the column. A node whose
        /// WC(supported) is true fails at once; it is queued in unresolved if it is a uoY,
        /// otherwise substitutions are cleared. Inner nodes need every child to pass. Leaves pass
        /// if Mk() holds or if they reference the column itself.
        /// </summary>
        private bool IsSupported(uru condition, Col column, Car<object> supported, utx lookup, uao substitutions, uaH unresolved)
        {
            if (((urC)condition).WC(supported))
            {
                if (condition is uoY && unresolved != null)
                {
                    unresolved.Add(condition);
                }
                else
                {
                    if (substitutions != null)
                    {
                        substitutions.Clear();
                    }
                }
                return false;
            }
            Car<urm> children = condition.Ml();
            if (children != null && children.WM() != 0)
            {
                bool result = true;
                IIx<urm> enumerator = children.x();
                try
                {
                    while (((IEnumerator)enumerator).MoveNext())
                    {
                        urm current = enumerator.Current;
                        if (!this.IsSupported((uru)current, column, supported, lookup, substitutions, unresolved))
                        {
                            // With nothing to collect, the first failing child decides the result.
                            // Otherwise all children are visited so that every substitution and
                            // unresolved node is gathered, and the result is still false.
                            if (substitutions == null && unresolved == null)
                            {
                                return false;
                            }
                            result = false;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                return result;
            }
            if (condition.Mk())
            {
                return true;
            }
            if (!(condition is uaS))
            {
                if (substitutions != null)
                {
                    substitutions.Clear();
                }
                return false;
            }
            uaS reference = (uaS)condition;
            // Columns are matched by uHY.Q on their J() values.
            bool sameColumn = uHY.Q(reference.SE().J(), column.J());
            if (sameColumn)
            {
                return true;
            }
            if (lookup == null)
            {
                return false;
            }
            // Even when a replacement is recorded, the reference is reported as unsupported.
            // BuildFilter passes both the false result and the recorded substitutions on to the
            // comparison's t.
            uxu replacement = lookup.K(reference, column);
            if (replacement != null)
            {
                substitutions.Rn(reference, replacement);
            }
            return false;
        }

        /// <summary>
        /// Builds a lookup plan for the column from a condition tree. Comparisons go to
        /// BuildComparisonPlan, junctions combine both sides through utl.P for Or and utl.K
        /// otherwise, and anything else gives null. level caps how exact the keys may be.
        /// </summary>
        private utv BuildPlan(uru condition, Col column, Car<Col> columns, bool optional, bool outer, utP level, utm scope)
        {
            if (condition is uar)
            {
                return this.BuildComparisonPlan((uar)condition, column, columns, optional, outer, level);
            }
            if (condition is uaI)
            {
                uaI junction = (uaI)condition;
                utP childLevel = level;
                // Below an Or, the level becomes the lower of Partial and level in utP's ordering.
                if (this.IsDisjunction(((uaI)condition).Y()))
                {
                    childLevel = utP.Partial;
                    if (((IComparable)childLevel).CompareTo(level) > 0)
                    {
                        childLevel = level;
                    }
                }
                uru left = junction.J();
                utv leftPlan;
                utv rightPlan;
                if (junction.Y() == Cxm.Or)
                {
                    leftPlan = this.BuildPlan(left, column, columns, optional, outer, childLevel, scope);
                    uru right = junction.V();
                    rightPlan = this.BuildPlan(right, column, columns, optional, outer, childLevel, scope);
                    return utl.P(leftPlan, rightPlan, childLevel, scope);
                }
                leftPlan = this.BuildPlan(left, column, columns, optional, outer, childLevel, scope);
                uru rightOperand = junction.V();
                rightPlan = this.BuildPlan(rightOperand, column, columns, optional, outer, childLevel, scope);
                return utl.K(leftPlan, rightPlan, childLevel, scope);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Turns a comparison into a plan keyed on the column. One operand must reference the
        /// column and becomes the target. Each other operand becomes a key, provided it references
        /// only columns listed in columns. Any operand that is not a uaS, or that has hy(), cancels
        /// the plan, and so does a missing target or an empty key set.
        /// </summary>
        private utv BuildComparisonPlan(uar comparison, Col column, Car<Col> columns, bool optional, bool outer, utP level)
        {
            Car<urm> operands = comparison.Ml();
            utQ keys = null;
            uaS target = null;
            utP keyLevel;
            // The key level is None when w() holds, level for equality, and the lower of Partial
            // and level for other operators.
            if (comparison.w())
            {
                keyLevel = utP.None;
            }
            else
            {
                if (this.IsEquality(comparison.L()))
                {
                    keyLevel = level;
                }
                else
                {
                    keyLevel = utP.Partial;
                    if (((IComparable)keyLevel).CompareTo(level) > 0)
                    {
                        keyLevel = level;
                    }
                }
            }
            IIx<urm> enumerator = operands.x();
            try
            {
                while (((IEnumerator)enumerator).MoveNext())
                {
                    urm current = enumerator.Current;
                    if (!(current is uaS) || current.hy())
                    {
                        return null;
                    }
                    if (uHY.Q(((uaY)current).SE().J(), column.J()))
                    {
                        target = (uaS)current;
                    }
                    else
                    {
                        if (!this.ReferencesOnly((uru)current, columns))
                        {
                            return null;
                        }
                        // On an optional join that is not outer, a Partial key drops to None
                        // unless the operand has Mk() and the comparison has i(). Once dropped, it
                        // stays None for later operands.
                        if (keyLevel == utP.Partial && optional && !outer)
                        {
                            if (!current.Mk() || !comparison.i())
                            {
                                keyLevel = utP.None;
                            }
                        }
                        if (keys == null)
                        {
                            keys = new utQ();
                        }
                        keys.Add(new utE(new uta((uaS)current, this.context.OE()), comparison.L(), keyLevel));
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            if (target == null || keys == null)
            {
                return null;
            }
            // The target becomes the plan's key and the collected operands become its lookup keys;
            // context.OE() is passed to each uta.
            uta key = new uta(target, this.context.OE());
            utt lookup = new utt(key, keys);
            return new utv(key, lookup, this.context);
        }

        /// <summary>
        /// Returns true when every leaf under the condition has Mk() or is a uaY reference to a
        /// column in columns, matched by J() through uHY.Q. Any other leaf gives false, and so does
        /// a reference when columns is empty.
        /// </summary>
        private bool ReferencesOnly(uru condition, Car<Col> columns)
        {
            Car<urm> children = condition.Ml();
            if (children != null && children.WM() != 0)
            {
                IIx<urm> childEnumerator = children.x();
                try
                {
                    while (((IEnumerator)childEnumerator).MoveNext())
                    {
                        urm current = childEnumerator.Current;
                        if (!this.ReferencesOnly((uru)current, columns))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                finally
                {
                    if (childEnumerator != null)
                    {
                        ((IDisposable)childEnumerator).Dispose();
                    }
                }
            }
            if (condition.Mk())
            {
                return true;
            }
            if (!(condition is uaY))
            {
                return false;
            }
            Col referenced = ((uaY)condition).SE();
            IIx<Col> columnEnumerator = columns.x();
            try
            {
                while (((IEnumerator)columnEnumerator).MoveNext())
                {
                    Col current = columnEnumerator.Current;
                    if (uHY.Q(referenced.J(), current.J()))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                if (columnEnumerator != null)
                {
                    ((IDisposable)columnEnumerator).Dispose();
                }
            }
            return false;
        }

        /// <summary>
        /// Plans one column and appends it to done, so later columns in the same pass can use it as
        /// a key. For a column with eg(), column.N() is planned first by recursion. The plan is
        /// then built for column.N().o().e() instead of the original column.
        /// </summary>
        private void AddColumnPlan(uaC condition, Col column, Car<Col> done, bool optional, bool outer, utm scope)
        {
            if (column.eg())
            {
                column = column.N();
                this.AddColumnPlan(condition, column, done, optional, outer, scope);
                column = column.o().e();
            }
            // Plans start at Exact and are lowered only by Or junctions and non-equality
            // operators.
            utv plan = this.BuildPlan((uru)condition, column, done, optional, outer, utP.Exact, scope);
            this.plans.P(column, plan, scope);
            done.Add(column);
        }

        /// <summary>
        /// Builds plans once. Only conditions that are not MS or MA, are MW, are not MX, and are a
        /// uaC are used. For each of them, every column in c is planned in order with a fresh done
        /// list, so a column can key only on columns planned before it. A non-null SC() join marks
        /// the plans optional, and outer when its kind is Outer. The index is created from the
        /// plans afterwards.
        /// </summary>
        public void K(Car<uru> b, Car<Col> c, utm d)
        {
            if (this.built)
            {
                return;
            }
            IIx<uru> enumerator = b.x();
            try
            {
                while (((IEnumerator)enumerator).MoveNext())
                {
                    uru current = enumerator.Current;
                    if (current.MS() || current.MA())
                    {
                        continue;
                    }
                    if (!current.MW() || current.MX())
                    {
                        continue;
                    }
                    if (!(current is uaC))
                    {
                        continue;
                    }
                    uaC candidate = (uaC)current;
                    Ctz join = candidate.SC();
                    bool isNonMandatory = (join != null);
                    bool isOuter = isNonMandatory && join.P().Equals(CEE.Outer);
                    Car<Col> done = new Car<Col>();
                    IIx<Col> enumerator2 = c.x();
                    try
                    {
                        while (((IEnumerator)enumerator2).MoveNext())
                        {
                            Col current2 = enumerator2.Current;
                            this.AddColumnPlan(candidate, current2, done, isNonMandatory, isOuter, d);
                        }
                    }
                    finally
                    {
                        if (enumerator2 != null)
                        {
                            ((IDisposable)enumerator2).Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            this.EnsureIndex(c, d);
            this.built = true;
        }

        /// <summary>
        /// Creates the index only when none exists yet, handing it the plans gathered so far.
        /// </summary>
        private void EnsureIndex(Car<Col> columns, utm scope)
        {
            if (this.index == null)
            {
                this.index = new uto(columns, this.plans, scope);
            }
        }
        
        /// <summary>
        /// Looks up the stored plan for column b with c and scope d at the Exact level.
        /// </summary>
        public utv e(Col b, int c, utm d)
        {
            utv plan = this.plans.e(b, c, utP.Exact, d);
            return plan;
        }

        /// <summary>
        /// Pairs every element of first with every element of second through U, running through
        /// second for each element of first. For example, 2 and 3 elements give 6 results, and an
        /// empty list on either side gives none.
        /// </summary>
        private Car<uxI> Combine(Car<uxI> first, Car<uxI> second)
        {
            Car<uxI> result = new Car<uxI>();
            IIx<uxI> enumerator = first.x();
            try
            {
                while (((IEnumerator)enumerator).MoveNext())
                {
                    uxI current = enumerator.Current;
                    IIx<uxI> enumerator2 = second.x();
                    try
                    {
                        while (((IEnumerator)enumerator2).MoveNext())
                        {
                            uxI current2 = enumerator2.Current;
                            result.Add(current.U(current2, this.context));
                        }
                    }
                    finally
                    {
                        if (enumerator2 != null)
                        {
                            ((IDisposable)enumerator2).Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Re-runs filter analysis: it clears the previous filters, fills them again and returns
        /// the ORDER BY text per column. As side effects, conditions turned into ORDER BY are
        /// removed from b, and limit and offset may become -1.
        /// </summary>
        public uav<Col, string> r(Car<uru> b, Car<Col> c, bool d)
        {
            this.filters.Clear();
            uav<Col, string> orderings = new uav<Col, string>();
            this.AnalyzeFilters(b, c, this.filters, orderings, d);
            return orderings;
        }

        /// <summary>
        /// Returns true only when the last call to r pushed a filter for b and that filter's r()
        /// holds.
        /// </summary>
        public bool N(Col b)
        {
            uxu filter = this.filters.ContainsKey(b) ? this.filters.o(b) : null;
            return filter != null && filter.r();
        }

        /// <summary>
        /// Pairs a string array with a flag. P hands back the stored array itself, so changes to it
        /// are seen by every holder.
        /// </summary>
        public sealed class Xu
        {
            private string[] values;

            private bool flag;

            public Xu(string[] values, bool flag)
            {
                this.values = values;
                this.flag = flag;
            }

            public string[] P()
            {
                return this.values;
            }

            public bool K()
            {
                return this.flag;
            }
        }
    }

    /// <summary>
    /// Base holder for one value: anyone can read it through K, and only subclasses can replace it
    /// through N.
    /// </summary>
    internal abstract class utJ<TValue>
    {
        private TValue value;

        protected utJ(TValue value)
        {
            this.value = value;
        }

        public TValue K()
        {
            return this.value;
        }

        protected void N(TValue value)
        {
            this.value = value;
        }        
    }
}
