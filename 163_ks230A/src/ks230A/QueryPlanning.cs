/*
 * Supports query planning. XQv and XQi wrap a row source and stop forward movement after a fixed
 * number of rows. XQu finds medians by recursive three-way partitioning around a median-of-medians
 * pivot. XQy caches column metadata under lowercased qualified names, and XQS runs a prepared
 * query and reports its outcome. XQk collects per-table join filters into an XQM map and decides
 * which conditions, ordering and row limits can be pushed to the source. XQk.k must run before g,
 * because the filter index that g consults is only built by k.
 */
using System;
using System.Collections.Generic;

namespace ks230A {

/// <summary>
/// Wraps another kt and counts forward steps so that no more than maxRows forward moves reach the
/// inner source. Calls the wrapper does not count are passed straight through.
/// </summary>
internal class XQv : kt {
    private kt inner;
    private int maxRows;
    /// <summary>
    /// Number of rows moved past so far, kept between 0 and maxRows.
    /// </summary>
    private int position;

    public XQv(kt source, int limit) {
        // A negative limit is raised to 0, so the wrapper then refuses every forward step.
        if (limit < 0) {
            limit = 0;
        }
        this.inner = source;
        this.maxRows = limit;
        this.position = 0;
    }

    /// <summary>
    /// Counts one row back and never goes below 0. It always succeeds, so xV's result depends only
    /// on the inner call.
    /// </summary>
    private bool StepBack() {
        this.position--;
        if (this.position < 0) {
            this.position = 0;
        }
        return true;
    }

    /// <summary>
    /// Refuses once the limit is reached. With maxRows 3, the fourth call returns false and
    /// position stays 3.
    /// </summary>
    private bool StepForward() {
        if (this.position >= this.maxRows) {
            return false;
        }
        this.position++;
        return true;
    }

    /// <summary>
    /// A negative row is treated as -1, so position becomes 0. With maxRows 3, row 2 gives position
    /// 3 and row 3 is refused. Only this local copy is adjusted; xc still passes the caller's row
    /// to the inner source.
    /// </summary>
    private bool StepTo(int row) {
        if (row < 0) {
            row = -1;
        }
        if (row >= this.maxRows) {
            return false;
        }
        this.position = row + 1;
        return true;
    }

    public override bool xV() {
        // The inner call runs first, and the count is stepped back only when it succeeds, because
        // && short-circuits.
        return this.inner.xV() && this.StepBack();
    }

    public override bool xJ() {
        // The limit is checked before the inner source is touched, so once maxRows is reached the
        // inner source no longer moves forward.
        return this.StepForward() && this.inner.xJ();
    }

    public override bool xc(int row) {
        // A row beyond the limit is refused without calling the inner source. Otherwise the inner
        // source receives the unclamped row.
        return this.StepTo(row) && this.inner.xc(row);
    }

    public override void xI() {
        this.inner.xI();
    }

    public override Pzi[] xA() {
        return this.inner.xA();
    }

    public override object xu(int column) {
        return this.inner.xu(column);
    }

    public override object uQ(int column, int type) {
        return this.inner.uQ(column, type);
    }

    public override int xT() {
        return this.inner.xT();
    }

    public override int xw() {
        return this.inner.xw();
    }

    public override void xS(zH value) {
        this.inner.xS(value);
    }
}

/// <summary>
/// Adds the PFF members to the limiting wrapper. The same source object is kept both as the base's
/// kt and here as PFF, so the forwarded calls reach the object that the base limits.
/// </summary>
internal sealed class XQi : XQv, PFF {
    private PFF source;

    public XQi(PFF source, int limit) : base((kt)source, limit) {
        this.source = source;
    }

    public bool GT(int value) {
        return this.source.GT(value);
    }

    public int VT() {
        return this.source.VT();
    }

    public void Gw(int value) {
        this.source.Gw(value);
    }

    public int Vw() {
        return this.source.Vw();
    }

    public bool Ve() {
        return this.source.Ve();
    }

    public bool VQ() {
        return this.source.VQ();
    }

    /// <summary>
    /// Answers true without consulting the wrapped source.
    /// </summary>
    public bool VD() {
        return true;
    }
}

/// <summary>
/// Computes medians of XMP values with the comparer below, using the expression context for
/// comparisons and arithmetic.
/// </summary>
internal class XQu {
    /// <summary>
    /// Group size for the median-of-medians pivot. Lists shorter than this are simply sorted.
    /// </summary>
    private static int GroupSize = 9;
    private Cu comparer;
    private Xoe context;

    public XQu(Xoe context) {
        this.comparer = new Cu(context);
        this.context = context;
    }

    /// <summary>
    /// Sorts a copy of the values and takes the middle. For 5 values that is sorted[2]. For 4
    /// values it is sorted[1] and sorted[2], combined by XMX.X and passed to XMX.n with 2. At least
    /// one value is expected, since sorted[count / 2] is read unconditionally.
    /// </summary>
    private XMP SortedMedian(PjN<XMP> values) {
        int count = values.AT();
        XMP[] sorted = values.C(typeof(XMP));
        Array.Sort<XMP>(sorted, this.comparer);
        XMP upper = sorted[count / 2];
        if (count % 2 == 1) {
            return upper;
        }
        XMP lower = sorted[count / 2 - 1];
        return XMX.n(XMX.X(lower, upper, this.context), 2L);
    }

    /// <summary>
    /// Picks a pivot for SelectNth. Twenty values split into groups of 9, 9 and 2, giving three
    /// group medians, and SelectMedian then selects the median of those three.
    /// </summary>
    private XMP ApproximateMedian(PjN<XMP> values) {
        if (values.AT() < GroupSize) {
            return this.SortedMedian(values);
        }
        PjN<PjN<XMP>> groups = this.Split(values, GroupSize);
        PjN<XMP> medians = new PjN<XMP>();
        using (lXr<PjN<XMP>> groupEnumerator = groups.n()) {
            while (groupEnumerator.MoveNext()) {
                medians.Add(this.SortedMedian(groupEnumerator.Current));
            }
        }
        return this.SelectMedian(medians);
    }

    /// <summary>
    /// Cuts the list into consecutive groups of the given size, and the last group holds the
    /// remainder. Ten values with size 9 give groups of 9 and 1.
    /// </summary>
    private PjN<PjN<XMP>> Split(PjN<XMP> values, int size) {
        PjN<PjN<XMP>> groups = new PjN<PjN<XMP>>();
        for (int start = 0; start < values.AT(); start += size) {
            PjN<XMP> group = new PjN<XMP>();
            for (int offset = 0; offset < size; offset++) {
                int index = start + offset;
                if (index < values.AT()) {
                    group.Add(values.Jw(index));
                }
            }
            groups.Add(group);
        }
        return groups;
    }

    /// <summary>
    /// Returns the value at the zero-based rank in sorted order without sorting. Values are
    /// partitioned around the pivot into lower, equal and higher lists. For example, with 3 lower
    /// and 2 equal values, rank 4 returns an equal value, and rank 6 recurses into higher with rank
    /// 6 - 3 - 2 = 1. Ranks must lie within the list.
    /// </summary>
    private XMP SelectNth(PjN<XMP> values, int rank) {
        if (values.AT() == 1) {
            return values.Jw(0);
        }
        XMP pivot = this.ApproximateMedian(values);
        PjN<XMP> lower = new PjN<XMP>();
        PjN<XMP> higher = new PjN<XMP>();
        PjN<XMP> equal = new PjN<XMP>();
        using (lXr<XMP> valueEnumerator = values.n()) {
            while (valueEnumerator.MoveNext()) {
                XMP value = valueEnumerator.Current;
                int comparison = value.rO(pivot, this.context);
                if (comparison < 0) {
                    lower.Add(value);
                } else if (comparison > 0) {
                    higher.Add(value);
                } else {
                    equal.Add(value);
                }
            }
        }
        int lowerCount = lower.AT();
        if (rank < lowerCount) {
            return this.SelectNth(lower, rank);
        }
        int equalCount = equal.AT();
        if (rank < lowerCount + equalCount) {
            // All members of equal compare as equal to the pivot, so any of them answers this
            // rank.
            return equal.Jw(0);
        }
        return this.SelectNth(higher, rank - lowerCount - equalCount);
    }

    /// <summary>
    /// Combines the value through XMX.X with a zero literal. Type 7 selects a decimal zero and any
    /// other type a double zero, which decides the numeric kind of the result.
    /// </summary>
    private XMP ToResultType(XMP value, int type) {
        return XMX.X(new XMl(type == 7 ? (object)0m : (object)0d), value, this.context);
    }

    /// <summary>
    /// Same odd/even handling as SortedMedian, but it uses SelectNth instead of a full sort.
    /// </summary>
    private XMP SelectMedian(PjN<XMP> values) {
        int count = values.AT();
        XMP upper = this.SelectNth(values, count / 2);
        if (count % 2 == 1) {
            return upper;
        }
        XMP lower = this.SelectNth(values, count / 2 - 1);
        return XMX.n(XMX.X(lower, upper, this.context), 2L);
    }

    /// <summary>
    /// Public entry point. For 6 values it selects ranks 3 and 2, converts each, combines them and
    /// converts the result again. For 5 values only rank 2 is selected and converted.
    /// </summary>
    public XMP C(PjN<XMP> values, int type) {
        int count = values.AT();
        XMP upper = this.SelectNth(values, count / 2);
        upper = this.ToResultType(upper, type);
        if (count % 2 == 1) {
            return upper;
        }
        XMP lower = this.SelectNth(values, count / 2 - 1);
        lower = this.ToResultType(lower, type);
        XMP average = XMX.n(XMX.X(lower, upper, this.context), 2L);
        return this.ToResultType(average, type);
    }

    /// <summary>
    /// Orders XMP values through their own rO comparison under the shared context. Array.Sort in
    /// SortedMedian uses it.
    /// </summary>
    public sealed class Cu : IComparer<XMP> {
        private Xoe context;

        public Cu(Xoe context) {
            this.context = context;
        }

        public int Compare(XMP x, XMP y) {
            return x.rO(y, this.context);
        }
    }
}

/// <summary>
/// Resolves a column reference to its metadata entry, caching every column read so that each
/// table's metadata is fetched at most once per key miss.
/// </summary>
internal class XQy {
    private bC metadata;
    /// <summary>
    /// Keys are lowercased, so the lookups ignore case.
    /// </summary>
    private Xjj<string, Pzi> columnCache = new Xjj<string, Pzi>();

    public XQy(bC metadata) {
        this.metadata = metadata;
    }

    private string BuildKey(XjS column) {
        PdM table = column.QS();
        lly key = new lly(table.y()).ff(".").ff(column.Qx());
        string schema = table.k();
        if (!XwH.t(schema)) {
            key.ff("@").ff(schema);
            string catalog = table.X();
            if (!XwH.t(catalog)) {
                key.ff("@").ff(catalog);
            }
        }
        return key.ToString().ToLower();
    }

    /// <summary>
    /// Builds the key for a metadata entry from the entry's own names. The passed schema and
    /// catalog only decide whether the extra parts are appended.
    /// </summary>
    private string BuildKey(Pzi column, string catalog, string schema) {
        lly key = new lly(column.s()).ff(".").ff(column.i());
        if (!XwH.t(schema)) {
            key.ff("@").ff(column.n());
            if (!XwH.t(catalog)) {
                key.ff("@").ff(column.X());
            }
        }
        return key.ToString().ToLower();
    }

    /// <summary>
    /// Returns null for a column without a table. On a cache miss it fetches all columns of the
    /// table and caches each one. It returns the single entry whose key matches, or null when none
    /// match or more than one does.
    /// </summary>
    public Pzi m(XjS column) {
        PdM table = column.QS();
        if (table == null) {
            return null;
        }
        string key = this.BuildKey(column);
        if (this.columnCache.ContainsKey(key)) {
            return this.columnCache.s(key);
        }
        // The message string is only built when Xbw.c is set.
        if (Xbw.c) {
            Xbw.H("[*] Querying meta-data of table '" + table.y() + "'");
        }
        Pzi[] columns = this.metadata.uM(table.X(), table.k(), table.y());
        Pzi match = null;
        bool found = false;
        foreach (Pzi candidate in columns) {
            string candidateKey = this.BuildKey(candidate, table.X(), table.k());
            this.columnCache.C(candidateKey, candidate);
            if (XwH.l(candidateKey, key)) {
                // A second match makes the lookup ambiguous and ends it at once, so columns after
                // this one are not cached.
                if (found) {
                    return null;
                }
                match = candidate;
                found = true;
            }
        }
        return match;
    }
}

/// <summary>
/// Runs one prepared query through an executor and hands the outcome to Xbw.H whether the run
/// succeeds or fails.
/// </summary>
internal class XQS {
    private Xbt query;
    private Xbd executor;
    /// <summary>
    /// When set, the executor receives false as its third argument, and true otherwise.
    /// </summary>
    private bool streamed;
    internal static byte[] T;

    public XQS(Xbd executor, Xbt query, bool streamed) {
        this.query = query;
        this.executor = executor;
        this.streamed = streamed;
    }

    /// <summary>
    /// The bare throw rethrows with the original stack trace. The finally block still passes the
    /// captured exception, or the result with a null error, to Xbw.H.
    /// </summary>
    public kt W(int option) {
        kt result = null;
        Exception error = null;
        try {
            if (Xbw.c) {
                Xbw.E("*** Turned into the query ***\n\t" + this.query.rY().b().l());
            }
            result = this.executor.SZ(this.query, option, !this.streamed);
        } catch (Exception ex) {
            error = ex;
            throw;
        } finally {
            Xbw.H(error, result);
        }
        return result;
    }
}

/// <summary>
/// A NOT expression node tied to a statement and an optional join. The planner treats it as a
/// filterable condition, and the join and flag feed its condition queries.
/// </summary>
internal class XQH : Xaw, Xjv, XMy, XMi, XMv, XMP {
    private bool flagged;
    private PQy statement;
    private PNl join;
    private Xoe context;

    public XQH(PQy statement, XMi operand, PNl join, bool flagged) : base("NOT", operand) {
        this.flagged = flagged;
        this.IB(statement);
        this.statement = statement;
        this.join = join;
    }

    public PNl Qu() {
        return this.join;
    }

    public PQl Qc() {
        return this.statement;
    }

    /// <summary>
    /// Keeps the context for the comparisons in wJ and copies the parent's wO value through AM when
    /// a parent exists.
    /// </summary>
    public override void AS(Xoe context) {
        base.AS(context);
        this.context = context;
        XMi parent = this.j();
        if (parent != null) {
            this.AM(parent.wO());
        }
    }

    /// <summary>
    /// A value for which wc() is false maps to XMo.P. Otherwise a value equal to XMo.S maps to
    /// XMo.c, and every other value maps to XMo.S.
    /// </summary>
    protected override XMP wJ(XMP value) {
        if (!value.wc()) {
            return XMo.P;
        }
        return value.rO(XMo.S, this.context) == 0 ? XMo.c : XMo.S;
    }

    public override bool wI() {
        return true;
    }

    /// <summary>
    /// The flag can force this answer to true even when the base says false.
    /// </summary>
    public override bool wA() {
        return base.wA() || this.flagged;
    }

    /// <summary>
    /// Having a join makes this true regardless of the base.
    /// </summary>
    public override bool wT() {
        return this.join != null || base.wT();
    }

    /// <summary>
    /// Null-safe: returns null when there is no join or when the join's a() is null.
    /// </summary>
    public override string wY() {
        return this.join == null ? null : (this.join.a() == null ? null : this.join.a().g());
    }

    protected override XMP wI(XMP value) {
        return this.wJ(value);
    }
}

/// <summary>
/// Plans per-table filtering and pushdown for a query. k collects join-derived filters once per
/// instance and builds the filter index. g then decides, per table, which conditions and ordering
/// can be pushed and whether the row limit and offset survive.
/// </summary>
internal class XQk {
    /// <summary>
    /// rowLimit and rowOffset are set to -1 by CollectPushdown whenever any condition cannot be
    /// fully pushed.
    /// </summary>
    private int rowLimit;
    private int rowOffset;
    private XNy capabilities;
    private Xoe context;
    private XQg filterIndex;
    private XQM tableFilters = new XQM();
    /// <summary>
    /// Set by k so that later calls to k do nothing.
    /// </summary>
    private bool prepared = false;
    /// <summary>
    /// Rebuilt on each call to g and read by U.
    /// </summary>
    private Xjj<PdM, XNi> pushedFilters = new Xjj<PdM, XNi>();

    public XQk(int rowLimit, int rowOffset, Xoe context) {
        this.rowLimit = rowLimit;
        this.rowOffset = rowOffset;
        this.context = context;
        this.capabilities = context.Dp();
    }

    private bool IsEquality(Pbk op) {
        return op == Pbk.Equal;
    }

    private bool IsConjunction(PNy op) {
        return op == PNy.And;
    }

    /// <summary>
    /// With zero or one table the index may always be used. Otherwise any table for which Ab()
    /// holds and whose U().W() is not an inner join disables it.
    /// </summary>
    private bool CanUseFilterIndex(PjN<PdM> tables) {
        if (tables.AT() <= 1) {
            return true;
        }
        using (lXr<PdM> tableEnumerator = tables.n()) {
            while (tableEnumerator.MoveNext()) {
                PdM table = tableEnumerator.Current;
                if (table.Ab() && table.U().W() != Pbw.Inner) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Walks the conditions in order and tracks whether all of them can be done by the source. That
    /// is possible only for a single table when the capabilities report XFv.Full. Flagged
    /// conditions cancel it, and wQ conditions become ORDER BY clauses. Filterable conditions are
    /// translated per table and stored in filters when allowed.
    /// </summary>
    private void CollectPushdown(PjN<XMi> conditions, PjN<PdM> tables, Xjj<PdM, XNi> filters, Xjj<PdM, string> orderClauses, bool pushAll) {
        PoM formatter = PoM.y();
        bool pushdownSupported = this.capabilities != null && this.capabilities.m() == XFv.Full;
        bool singleTable = tables.AT() == 1;
        bool fullyPushed = pushdownSupported && singleTable;
        for (int i = 0; i < conditions.AT(); i++) {
            XMi condition = conditions.Jw(i);
            if (condition.ww() || condition.we() || condition.wT() || condition.wA()) {
                fullyPushed = false;
            } else if (singleTable && pushdownSupported && condition.wQ()) {
                using (lXr<PdM> tableEnumerator = tables.n()) {
                    if (tableEnumerator.MoveNext()) {
                        PdM table = tableEnumerator.Current;
                        string orderBy = this.BuildOrderBy(condition, table, formatter);
                        if (orderBy != null) {
                            orderClauses.C(table, orderBy);
                            // The condition is consumed by the ORDER BY. Decrementing i after
                            // RemoveAt keeps the loop from skipping the element that shifts into
                            // this slot.
                            conditions.RemoveAt(i--);
                        } else {
                            fullyPushed = false;
                        }
                    }
                }
            } else if (condition.wI()) {
                bool nativeFilters = this.capabilities.H();
                if (!nativeFilters) {
                    fullyPushed = false;
                }
                bool useIndex = this.CanUseFilterIndex(tables);
                using (lXr<PdM> tableEnumerator = tables.n()) {
                    while (tableEnumerator.MoveNext()) {
                        PdM table = tableEnumerator.Current;
                        // The index exists only after k has run, so before that translation
                        // proceeds without column replacements.
                        XQr index = (this.filterIndex == null || !useIndex) ? null : this.filterIndex.k();
                        Xjz unsupported = new Xjz();
                        XNi filter = this.TranslateFilter(condition, table, index, unsupported, pushAll);
                        if (filter == null) {
                            fullyPushed = false;
                            continue;
                        }
                        // filter.y() is called before any of the checks below read the filter's
                        // state.
                        filter.y();
                        if (filter.W()) {
                            fullyPushed = false;
                        }
                        // A filter for which H() holds is kept only when the source supports
                        // native filters. One for which X() holds is kept either way, and any
                        // other makes the result not fully pushed.
                        if (filter.H()) {
                            if (nativeFilters) {
                                filters.C(table, filter);
                            }
                        } else if (filter.X()) {
                            filters.C(table, filter);
                        } else {
                            fullyPushed = false;
                        }
                    }
                }
            }
        }
        // With any part left unpushed, limit and offset are cleared, so no truncated row set is
        // passed along.
        if (!fullyPushed) {
            this.rowLimit = -1;
            this.rowOffset = -1;
        }
    }

    /// <summary>
    /// Returns null unless the capabilities allow it and the condition is an Xoi whose whole tree
    /// is supported for ORDER BY with a non-empty order list. The leading space lets the clause be
    /// appended directly after other query text.
    /// </summary>
    private string BuildOrderBy(XMi condition, PdM table, PoM formatter) {
        if (!this.capabilities.q()) {
            return null;
        }
        if (condition is Xoi && this.IsSupported(condition, table, this.SupportedFor(Pzg.OrderBy), null, null, null)) {
            PoN<PNt> order = ((Xoi)condition).R();
            if (order != null && order.y() != 0) {
                lly clause = new lly();
                clause.ff(" ORDER BY ").ff(formatter.uy(order));
                return clause.ToString();
            }
        }
        return null;
    }

    /// <summary>
    /// Translates the tree recursively. Comparisons become filters, logical nodes combine their two
    /// sides with R for AND and b otherwise, and negations wrap their single operand. Any other
    /// node, or a null from either side, makes the whole result null.
    /// </summary>
    private XNi TranslateFilter(XMi expression, PdM table, XQr index, Xjz unsupported, bool pushAll) {
        if (expression is XjQ) {
            // Replacements are collected only when an index is available. IsSupported relies on
            // this, because it calls replacements.Mf whenever the index is non-null.
            Xjg replacements = index == null ? null : new Xjg();
            bool supported = this.IsSupported(expression, table, this.SupportedFor(Pzg.Where), index, replacements, unsupported);
            return ((XjQ)expression).e(this.capabilities, supported, table, replacements, unsupported, this.context, pushAll);
        }
        if (expression is Xju) {
            Xju logical = (Xju)expression;
            XNi left = this.TranslateFilter(logical.t(), table, index, unsupported, pushAll);
            if (left == null) {
                return null;
            }
            XNi right = this.TranslateFilter(logical.H(), table, index, unsupported, pushAll);
            if (right == null) {
                return null;
            }
            return logical.C() == PNy.And ? left.R(right, this.context) : left.b(right);
        }
        if (expression is XQH) {
            XQH negation = (XQH)expression;
            XNi operand = this.TranslateFilter((XMi)negation.wV().Jw(0), table, index, unsupported, pushAll);
            if (operand == null) {
                return null;
            }
            return operand.l(this.context);
        }
        return null;
    }

    private PjN<object> SupportedFor(Pzg category) {
        return this.capabilities.j(category);
    }

    /// <summary>
    /// Checks the node against the supported list, then its children. With no collector present,
    /// the first unsupported child ends the walk. Otherwise every child is visited so that
    /// unsupported nodes and replacements are all gathered. A column of another table is
    /// unsupported, but the index may record a mapped replacement for it.
    /// </summary>
    private bool IsSupported(XMi expression, PdM table, PjN<object> supported, XQr index, Xjg replacements, Xjz unsupported) {
        if (!((XMv)expression).IZ(supported)) {
            // Unsupported XdH nodes are recorded. For any other unsupported node the replacements
            // collected so far are dropped.
            if (expression is XdH && unsupported != null) {
                unsupported.Add(expression);
            } else if (replacements != null) {
                replacements.Clear();
            }
            return false;
        }
        PjN<XMy> children = expression.wV();
        if (children != null) {
            bool allSupported = true;
            using (lXr<XMy> childEnumerator = children.n()) {
                while (childEnumerator.MoveNext()) {
                    XMy child = childEnumerator.Current;
                    if (!this.IsSupported((XMi)child, table, supported, index, replacements, unsupported)) {
                        if (replacements == null && unsupported == null) {
                            return false;
                        }
                        allSupported = false;
                    }
                }
            }
            return allSupported;
        }
        if (expression.wJ()) {
            return true;
        }
        if (!(expression is XjS)) {
            if (replacements != null) {
                replacements.Clear();
            }
            return false;
        }
        XjS column = (XjS)expression;
        // Tables are matched by comparing their g() values with XwH.l.
        if (XwH.l(column.QS().g(), table.g())) {
            return true;
        }
        if (index == null) {
            return false;
        }
        XjS mapped = index.l(column, table);
        if (mapped != null) {
            replacements.Mf(column, mapped);
        }
        // Even with a replacement recorded, this column still counts as unsupported here. The
        // replacement is handed to the comparison's e() call instead.
        return false;
    }

    /// <summary>
    /// Builds a join filter from comparisons and AND/OR trees. Under an OR the strength is lowered
    /// to Partial when it was at or above Partial, and then passed to both sides. Other expression
    /// kinds give null, which XQM.n and XQM.y tolerate.
    /// </summary>
    private XQj BuildTableFilter(XMi expression, PdM table, PjN<PdM> tables, bool joined, bool innerJoin, XQa strength, XQy resolver) {
        if (expression is XjQ) {
            return this.BuildComparisonFilter((XjQ)expression, table, tables, joined, innerJoin, strength);
        }
        if (expression is Xju) {
            Xju logical = (Xju)expression;
            XQa combined = strength;
            if (!this.IsConjunction(logical.C()) && XQa.Partial <= strength) {
                combined = XQa.Partial;
            }
            XQj left = this.BuildTableFilter(logical.t(), table, tables, joined, innerJoin, combined, resolver);
            XQj right = this.BuildTableFilter(logical.H(), table, tables, joined, innerJoin, combined, resolver);
            return logical.C() == PNy.And ? XQM.n(left, right, combined, resolver) : XQM.y(left, right, combined, resolver);
        }
        return null;
    }

    /// <summary>
    /// Builds a filter linking one column of this table to columns of already-seen tables. Strength
    /// is None for comparisons where a() holds, the given limit for equality, and at most Partial
    /// for other operators. Every operand must be a plain column for which wZ() is false, or the
    /// result is null.
    /// </summary>
    private XQj BuildComparisonFilter(XjQ comparison, PdM table, PjN<PdM> tables, bool joined, bool innerJoin, XQa limit) {
        XQe others = null;
        XjS own = null;
        XQa strength;
        if (comparison.a()) {
            strength = XQa.None;
        } else if (this.IsEquality(comparison.y())) {
            strength = limit;
        } else {
            strength = XQa.Partial <= limit ? XQa.Partial : limit;
        }
        using (lXr<XMy> operandEnumerator = comparison.wV().n()) {
            while (operandEnumerator.MoveNext()) {
                XMy operand = operandEnumerator.Current;
                if (!(operand is XjS)) {
                    return null;
                }
                if (operand.wZ()) {
                    return null;
                }
                if (XwH.l(((XjH)operand).QS().g(), table.g())) {
                    // If several operands belong to this table, the last one wins.
                    own = (XjS)operand;
                } else {
                    if (!this.ReferencesOnly((XMi)operand, tables)) {
                        return null;
                    }
                    // For a non-inner join, a Partial link drops to None unless the operand's wJ()
                    // and the comparison's W() both hold.
                    if (strength == XQa.Partial && joined && !innerJoin) {
                        if (!(operand.wJ() && comparison.W())) {
                            strength = XQa.None;
                        }
                    }
                    if (others == null) {
                        others = new XQe();
                    }
                    XQN otherKey = new XQN((XjS)operand, this.context.fS());
                    others.Add(new XQw(otherKey, comparison.y(), strength));
                }
            }
        }
        // A filter needs both a column of this table and at least one column of another table.
        if (own == null || others == null) {
            return null;
        }
        XQN ownKey = new XQN(own, this.context.fS());
        XQt links = new XQt(ownKey, others);
        return new XQj(ownKey, links, this.context);
    }

    /// <summary>
    /// True when every column in the tree belongs to one of the tables, compared by g(). Leaves for
    /// which wJ() holds count as true. Any other non-column leaf gives false.
    /// </summary>
    private bool ReferencesOnly(XMi expression, PjN<PdM> tables) {
        PjN<XMy> children = expression.wV();
        if (children != null && children.AT() != 0) {
            using (lXr<XMy> childEnumerator = children.n()) {
                while (childEnumerator.MoveNext()) {
                    if (!this.ReferencesOnly((XMi)childEnumerator.Current, tables)) {
                        return false;
                    }
                }
            }
            return true;
        }
        if (expression.wJ()) {
            return true;
        }
        if (!(expression is XjH)) {
            return false;
        }
        PdM owner = ((XjH)expression).QS();
        using (lXr<PdM> tableEnumerator = tables.n()) {
            while (tableEnumerator.MoveNext()) {
                if (XwH.l(owner.g(), tableEnumerator.Current.g())) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// When Ay() holds for the table, its E() table is registered first and so enters seen earlier.
    /// The method then continues with E().U().a(). The table is added to seen only after its filter
    /// is built, so a filter links only to tables registered before it.
    /// </summary>
    private void RegisterCondition(Xjv condition, PdM table, PjN<PdM> seen, bool joined, bool innerJoin, XQy resolver) {
        if (table.Ay()) {
            table = table.E();
            this.RegisterCondition(condition, table, seen, joined, innerJoin, resolver);
            table = table.U().a();
        }
        XQj filter = this.BuildTableFilter((XMi)condition, table, seen, joined, innerJoin, XQa.Full, resolver);
        this.tableFilters.b(table, filter, resolver);
        seen.Add(table);
    }

    /// <summary>
    /// Registration follows the order of tables, with a fresh seen list for each condition, so each
    /// table's filter can reference only earlier tables. Conditions for which we(), wQ() or wA()
    /// holds, non-filter conditions, and those not of type Xjv are skipped.
    /// </summary>
    public void k(PjN<XMi> conditions, PjN<PdM> tables, XQy resolver) {
        if (this.prepared) {
            return;
        }
        using (lXr<XMi> conditionEnumerator = conditions.n()) {
            while (conditionEnumerator.MoveNext()) {
                XMi condition = conditionEnumerator.Current;
                if (condition.we() || condition.wQ()) {
                    continue;
                }
                if (!condition.wI() || condition.wA()) {
                    continue;
                }
                if (!(condition is Xjv)) {
                    continue;
                }
                Xjv joinCondition = (Xjv)condition;
                PNl join = joinCondition.Qu();
                bool joined = join != null;
                bool innerJoin = joined && join.W() == Pbw.Inner;
                PjN<PdM> seen = new PjN<PdM>();
                using (lXr<PdM> tableEnumerator = tables.n()) {
                    while (tableEnumerator.MoveNext()) {
                        this.RegisterCondition(joinCondition, tableEnumerator.Current, seen, joined, innerJoin, resolver);
                    }
                }
            }
        }
        // The index is built from tableFilters after all conditions are registered, and never
        // rebuilt.
        this.EnsureFilterIndex(tables, resolver);
        this.prepared = true;
    }

    private void EnsureFilterIndex(PjN<PdM> tables, XQy resolver) {
        if (this.filterIndex == null) {
            this.filterIndex = new XQg(tables, this.tableFilters, resolver);
        }
    }

    /// <summary>
    /// Returns the stored filter for the table at Full strength, prepared through XQM.H for the
    /// given column.
    /// </summary>
    public XQj y(PdM table, int column, XQy resolver) {
        return this.tableFilters.H(table, column, XQa.Full, resolver);
    }

    private PjN<XNu> CombineAll(PjN<XNu> first, PjN<XNu> second) {
        PjN<XNu> combined = new PjN<XNu>();
        using (lXr<XNu> firstEnumerator = first.n()) {
            while (firstEnumerator.MoveNext()) {
                XNu left = firstEnumerator.Current;
                using (lXr<XNu> secondEnumerator = second.n()) {
                    while (secondEnumerator.MoveNext()) {
                        combined.Add(left.a(secondEnumerator.Current, this.context));
                    }
                }
            }
        }
        return combined;
    }

    /// <summary>
    /// Clearing first means U reflects only this call's tables. The conditions list is changed in
    /// place, because ORDER BY conditions are removed from it.
    /// </summary>
    public Xjj<PdM, string> g(PjN<XMi> conditions, PjN<PdM> tables, bool pushAll) {
        this.pushedFilters.Clear();
        Xjj<PdM, string> orderClauses = new Xjj<PdM, string>();
        this.CollectPushdown(conditions, tables, this.pushedFilters, orderClauses, pushAll);
        return orderClauses;
    }

    /// <summary>
    /// False when no filter was pushed for the table or when the stored filter's X() is false.
    /// </summary>
    public bool U(PdM table) {
        XNi filter = this.pushedFilters.ContainsKey(table) ? this.pushedFilters.s(table) : null;
        return filter != null && filter.X();
    }

    public sealed class Cg {
        private string[] names;
        private bool flag;

        public Cg(string[] names, bool flag) {
            this.names = names;
            this.flag = flag;
        }

        public string[] m() {
            return this.names;
        }

        public bool E() {
            return this.flag;
        }
    }
}

/// <summary>
/// Maps each table to its combined join filter. The static helpers combine two filters when either
/// or both may be null.
/// </summary>
internal class XQM : Xjj<PdM, XQj> {
    /// <summary>
    /// With first present it calls first.t(second), even when second is null. With only second
    /// present the roles swap. Two nulls give null. y does the same through F.
    /// </summary>
    public static XQj n(XQj first, XQj second, XQa strength, XQy resolver) {
        if (first != null) {
            return first.t(second, strength, resolver);
        }
        if (second != null) {
            return second.t(first, strength, resolver);
        }
        return null;
    }

    public static XQj y(XQj first, XQj second, XQa strength, XQy resolver) {
        if (first != null) {
            return first.F(second, strength, resolver);
        }
        if (second != null) {
            return second.F(first, strength, resolver);
        }
        return null;
    }

    /// <summary>
    /// A null filter is ignored. The first filter for a table is stored as is, and later ones are
    /// merged with the existing one at Partial strength. A null merge result leaves the old entry
    /// in place.
    /// </summary>
    public void b(PdM table, XQj filter, XQy resolver) {
        if (filter == null) {
            return;
        }
        XQj existing = this.ContainsKey(table) ? this.s(table) : null;
        if (existing == null) {
            this.C(table, filter);
        } else {
            existing = XQM.n(existing, filter, XQa.Partial, resolver);
            if (existing != null) {
                this.C(table, existing);
            }
        }
    }

    /// <summary>
    /// Looks up the table's filter and passes it through t with no partner and then k at the
    /// requested strength. It calls s with the table and column only when column is non-negative.
    /// Any null along the way yields null.
    /// </summary>
    public XQj H(PdM table, int column, XQa strength, XQy resolver) {
        XQj filter = this.ContainsKey(table) ? this.s(table) : null;
        filter = filter == null ? null : filter.t(null, strength, resolver);
        if (filter != null) {
            filter = filter.k(strength);
        }
        if (filter != null && column >= 0) {
            filter.s(table, column);
        }
        return filter;
    }
}
}
