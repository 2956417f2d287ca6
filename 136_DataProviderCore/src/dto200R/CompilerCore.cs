/*
 * Rewrites a select statement into another shape before it reaches an mcA compiler, with one
 * subclass per kind of select. mOB.H drives each rewrite: it asks the subclass's Qw for a new
 * select built from the vk given to the constructor and returns null when Qw declines. Otherwise
 * function.cQ turns the new select into a fresh vk, which goes to Um. mOO's Um builds the mcA and
 * hands it the from-table set through E, and of the classes here only mOh calls E. mOg handles
 * COUNT and SUM selects, mOT handles MIN and MAX selects, mOh handles items carrying P()
 * expressions, and mOf takes its select from an mcw.
 */
namespace dto200R {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal abstract class mOB {

        private kh tracker;
        private vk Cache;

        protected abstract Afc Qw(vk data);

        protected abstract mcA Um(mUx function, vk data, bool aggDisallowed);

        protected mOB(vk data, kh track) {
            tracker = track;
            Cache = data;
        }

        /// <summary>
        /// Looks up the tracker's YR entry, but only for an AgR node. Any other node type, a null
        /// entry, or an entry whose Yz() is false gives null, so callers can treat null as meaning
        /// there is no usable entry.
        /// </summary>
        protected Qk M(Agm parent) {
            if (!(parent is AgR)) {
                return null;
            }

            var extensions = tracker.YR((AgR)parent);

            if (extensions == null || !extensions.Yz()) {
                return null;
            }

            return extensions;
        }

        /// <summary>
        /// True only for a non-null entry whose Yn() holds and which is not an mUA. The subclasses
        /// add a node to their toConvert list only when this returns false.
        /// </summary>
        protected bool q(Qk nodeExtension) {
            bool result = nodeExtension != null && nodeExtension.Yn() && !(nodeExtension is mUA);
            return result;
        }

        /// <summary>
        /// Returns null without building anything when the subclass's Qw rejects the cached vk. The
        /// true passed to Um is the aggDisallowed flag, and mOf replaces it with its provider's
        /// value.
        /// </summary>
        public mcA H(mUx function) {
            var select = Qw(Cache);

            if (select == null) {
                return null;
            }

            // The rewritten select is wrapped in an AfA and goes into function.cQ along with the
            // original vk. The vk that cQ returns, not Cache, is what Um compiles.
            vk arg = function.cQ(Cache, new AfA((PELBEDOR)select));

            return this.Um(function, arg, true);
        }
    }

    internal abstract class mOO : mOB {
        /// <summary>
        /// Stays null unless a subclass calls E. H runs Qw before Um, so a value set inside Qw
        /// reaches the compiler.
        /// </summary>
        private AfI fromTable = null;

        protected mOO(vk a, kh c) : base(a, c) {
        }

        protected void E(AfI g) {
            fromTable = g;
        }

        protected override mcA Um(mUx function, vk data, bool aggDisallowed) {
            var compiler = new mcA(function, data, fromTable, aggDisallowed);
            return compiler;
        }
    }

    /// <summary>
    /// Rewrites a select whose items are all COUNT or SUM aggregates and whose M() is an Agh
    /// comparing such an aggregate with a qualifying operand. The aggregate moves into a derived
    /// select, and the outer select compares against that derived select.
    /// </summary>
    internal sealed class mOg : mOO {
        /// <summary>
        /// Filled as a side effect of IsCountAggregate, both from the select-list scan and from
        /// ToEqNode. Qw gives up when the list is still empty.
        /// </summary>
        private Acm<AgR> toConvert = new Acm<AgR>();

        public mOg(vk data, kh track) : base(data, track) {
        }

        /// <summary>
        /// Each call builds a new AgR named COUNT with a single AhA operand. NewCountNode is used
        /// at every site, so the inner select, the outer comparison and each outer item each get
        /// their own node.
        /// </summary>
        private AgR CreateCountNode() {
            var ops = new AOn<Agm>();
            ops.Add(new AhA());

            var countNode = new AgR(countName, ops);

            return countNode;
        }

        private AgR NewCountNode() {
            AgR item = CreateCountNode();
            return item;
        }

        /// <summary>
        /// Accepts a node only when its TR() result is non-null and its P() equals 11. Inside an
        /// aggregate (subQuery true), C(-1000) must also equal 1, while the comparison operand
        /// checked by ToEqNode skips that extra test.
        /// </summary>
        private bool IsCountArgument(Agm source, bool subQuery) {
            Afn cat = source.TR();

            if (cat == null || cat.P() != 11 || (subQuery && !(cat.C(-1000) == 1))) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Needs a usable tracker entry from M whose Yw() passes mOS.a against COUNT or SUM, and a
        /// u() with G() equal to 1 whose single entry passes IsCountArgument. The AgR cast is safe
        /// because M returns non-null only for AgR. A match is recorded in toConvert only when q
        /// rejects the entry, but true is returned either way.
        /// </summary>
        private bool IsCountAggregate(Agm source) {
            var parentAggregate = M(source);

            if (parentAggregate == null) {
                return false;
            }

            var func = parentAggregate.Yw();

            if (mOS.a(func, countName) || mOS.a(func, sumName)) {
                var args = ((AgR)source).u();

                if (args != null && args.G() == 1 && IsCountArgument(args.F(0), true)) {
                    if (!q(parentAggregate)) {
                        toConvert.Add((AgR)source);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a new Agh in which the aggregate side is replaced by an Agn on a fresh COUNT
        /// node, keeping the operator H() and the other operand. The left side W() is tried first:
        /// with W() passing IsCountAggregate and b() passing IsCountArgument, the result is
        /// Agh(Agn(COUNT), H(), b()). Any root that is not an Agh, or that matches neither way
        /// round, gives null.
        /// </summary>
        private Agh ToEqNode(Agg root) {
            if (!(root is Agh)) {
                return null;
            }

            var evaluation = (Agh)root;

            if (IsCountAggregate(evaluation.W()) && IsCountArgument(evaluation.b(), false)) {
                return new Agh((Agm)new Agn(NewCountNode().y()), evaluation.H(), evaluation.b());
            }

            if (IsCountAggregate(evaluation.b()) && IsCountArgument(evaluation.W(), false)) {
                return new Agh(evaluation.W(), evaluation.H(), (Agm)new Agn(NewCountNode().y()));
            }

            return null;
        }

        /// <summary>
        /// Each early return leaves the query unchanged. The select must be an Afg, fg() and fc()
        /// must be empty, none of the Tk() flags Z, L, d or j may be set, every item must pass
        /// IsCountAggregate, M() must convert through ToEqNode, and toConvert must hold at least
        /// one node.
        /// </summary>
        protected override Afc Qw(vk data) {
            var aSelect = data.cJ().u().s();

            if (!(aSelect is Afg)) {
                return null;
            }

            if (aSelect.fg() != null && aSelect.fg().G() > 0) {
                return null;
            }

            if (aSelect.fc() != null && aSelect.fc().G() > 0) {
                return null;
            }

            var top = aSelect.Tk();

            if (top.Z() || top.L() || top.d() || top.j()) {
                return null;
            }

            // This scan also adds to toConvert, so it has to run before the toConvert check below.
            System.Collections.Generic.IEnumerator<AgU> enums = aSelect.TS().V();
            try {
                while (enums.MoveNext()) {
                    AgU n = enums.Current;
                    if (!IsCountAggregate(n)) {
                        return null;
                    }
                }
            }
            finally {
                if (enums != null) {
                    enums.Dispose();
                }
            }

            var filter = ToEqNode(((Afg)aSelect).M());

            if (filter == null) {
                return null;
            }

            // The check comes after ToEqNode because the IsCountAggregate calls made inside
            // ToEqNode add to toConvert as well.
            if (toConvert.TT() == 0) {
                return null;
            }

            // aggGen becomes the inner select. It is wrapped in an AfI built from aSelect.F() and
            // Tk().r(), and below it gets F(null) and has its items replaced by a single COUNT
            // node.
            var aggGen = (Afg)aSelect.TI();
            var table = new AfI((Afc)aggGen, aSelect.F(), aSelect.Tk().r());
            var aList = new AOn<AgU>();
            enums = aSelect.TS().V();
            try {
                while (enums.MoveNext()) {
                    AgU g = enums.Current;
                    // Each outer item becomes an Agn on the derived table, pairing a new COUNT
                    // node's y() with the original item's y(). Every item g therefore keeps its
                    // own y() while reading from the inner select.
                    var aField = new Agn(table, NewCountNode().y(), g.y());
                    aList.Add(aField);
                }
            }
            finally {
                if (enums != null) {
                    enums.Dispose();
                }
            }

            // wrapper is a second TI() result of aSelect. It gets F(null), then the derived table
            // through gp, the converted comparison through gD and the new items through gx.
            var wrapper = (Afg)aSelect.TI();

            wrapper.F((Agg)null);

            var src = new AOn<AgU>();
            src.Add(NewCountNode());

            aggGen.F((Agg)null);
            aggGen.gx(src);
            wrapper.gp(table);
            wrapper.gD(filter);
            wrapper.gx(aList);

            return wrapper;
        }

        private static string sumName = "SUM";

        private static string countName = "COUNT";
    }

    /// <summary>
    /// Rewrites a select whose items are all MIN or MAX of one Agn, over a single E() entry with no
    /// M(). The result reads the column through top.TI(), has one ATn entry set through gn, and
    /// receives an Afz through t().
    /// </summary>
    internal sealed class mOT : mOO {
        private Acm<AgR> toConvert = new Acm<AgR>();

        public mOT(vk data, kh track) : base(data, track) {
        }

        /// <summary>
        /// Works like IsCountAggregate but accepts MIN or MAX with an Agn argument. The AgR cast is
        /// safe because M returns non-null only for AgR. A match joins toConvert only when q
        /// rejects its tracker entry.
        /// </summary>
        private bool IsMinMaxAggregate(Agm source) {
            Qk parentAggregate = base.M(source);

            if (parentAggregate == null) {
                return false;
            }

            var func = parentAggregate.Yw();

            // Return if this is not a compatible aggregate function for this optimization.
            if (!mOS.a(func, minName) && !mOS.a(func, maxName)) {
                return false;
            }

            // Check function's arguments.
            // Must be 1 argument, must be a local column reference.
            var args = ((AgR)source).u();
            if (args == null || args.G() != 1 || !(args.F(0) is Agn)) {
                return false;
            }

            if (!this.q(parentAggregate)) {
                toConvert.Add((AgR)source);
            }

            return true;
        }

        protected override Afc Qw(vk data) {
            var aSelect = data.cJ().u().s();

            if (!(aSelect is Afg)) {
                return null;
            }

            if (aSelect.fg() != null && aSelect.fg().G() > 0) {
                return null;
            }

            if (aSelect.fc() != null && aSelect.fc().G() > 0) {
                return null;
            }

            var wrapper = (Afg)aSelect;

            // M() must be null and E() must be non-null with G() equal to 1; otherwise the query
            // is left unchanged.
            if (wrapper.M() != null) {
                return null;
            }

            var table = wrapper.E();
            if (table == null || table.G() != 1) {
                return null;
            }

            var top = aSelect.Tk();

            if (top.Z() || top.L() || top.d() || top.j()) {
                return null;
            }

            System.Collections.Generic.IEnumerator<AgU> enums = aSelect.TS().V();
            try {
                while (enums.MoveNext()) {
                    AgU n = enums.Current;
                    if (!IsMinMaxAggregate(n)) {
                        return null;
                    }
                }
            }
            finally {
                if (enums != null) {
                    enums.Dispose();
                }
            }

            // first and last come from the first node in toConvert. Every later node must have
            // mOS.a accept both its column F() against first.F() and its own F() against last.F();
            // otherwise Qw returns null.
            Agn first = null;
            AgR last = null;
            AOn<AgU> list = null;

            System.Collections.Generic.IEnumerator<AgR> enums2 = toConvert.N();
            try {
                while (enums2.MoveNext()) {
                    AgR n2 = enums2.Current;
                    var fun = n2.u();
                    if (fun == null || fun.G() > 1) {
                        return null;
                    }

                    var arg = fun.F(0);
                    if (!(arg is Agn)) {
                        return null;
                    }

                    var localColRef = (Agn)arg;

                    // Check first/last columns reference the same local column.
                    if (first == null) {
                        first = localColRef;
                        last = n2;
                    } else if (!mOS.a(first.F(), localColRef.F()) || !mOS.a(last.F(), n2.F())) {
                        return null;
                    }

                    // Each converted item reads the column F() through top.TI() and keeps the
                    // aggregate's y().
                    var nodeField = new Agn((AfI)top.TI(), localColRef.F(), n2.y());

                    if (list == null) {
                        list = new AOn<AgU>();
                    }

                    list.Add(nodeField);
                }
            }
            finally {
                if (enums2 != null) {
                    enums2.Dispose();
                }
            }

            // first is null only when toConvert was empty, that is, when q accepted the entry of
            // every aggregate.
            if (first == null) {
                return null;
            }
            else {
                // The direction comes from the first node's F(). When mOS.a accepts it against
                // MIN, the ATn gets (AOI)0; otherwise it gets (AOI)1.
                bool isMin = mOS.a(last.F(), minName);

                var altMethod = (Afg)aSelect.TI();

                altMethod.gx(list);

                var method = new Agn((AfI)top.TI(), first.F());

                var when = new ATn(method, (AOI)(isMin ? 0 : 1), true, false);

                var opers = new AOn<ATn>();
                opers.Add(when);

                altMethod.gn(opers);
                altMethod.t(new Afz((Ahl)4, "1"));

                return altMethod;
            }
        }

        /// <summary>
        /// Refuses to build a compiler when metadata.Bf gives a column whose OT() is (AvB)1. It
        /// also refuses when OT() is (AvB)2 and the mce's M() holds after y(col, false). Any other
        /// OT() value falls through to the base Um.
        /// </summary>
        protected override mcA Um(mUx function, vk data, bool aggDisallowed) {
            Avh query = data.cJ();

            pI metadata = function.QJ();
            pv col = metadata.Bf(data.cJ());

            if (col.OT() == (AvB)2) {
                var c = new mce(query.u().i(), function.QR(), function.Qz());

                c.y(col, false);

                if (c.M()) {
                    return null;
                }
            }
            else if (col.OT() == (AvB)1) {
                return null;
            }

            return base.Um(function, data, aggDisallowed);
        }

        private static string minName = "MIN";

        private static string maxName = "MAX";
    }

    /// <summary>
    /// Takes its select from the mcw provider instead of rewriting the cached vk. It passes the
    /// provider's kY() to the compiler in place of the aggDisallowed flag that H supplies.
    /// </summary>
    internal sealed class mOf : mOO {

        private mcw provider;

        public mOf(mcw function, vk data, kh track) : base(data, track) {
            this.provider = function;
        }

        protected override Afc Qw(vk data) {
            Afc select = this.provider.u();
            return select;
        }

        protected override mcA Um(mUx function, vk data, bool aggDisallowed) {
            mcA compiler = base.Um(function, data, this.provider.kY());
            return compiler;
        }
    }

    /// <summary>
    /// Rewrites a select whose items carry P() expressions. Each such item is computed in its own
    /// derived select, and these derived selects are chained onto the original sources.
    /// </summary>
    internal sealed class mOh : mOO {
        public mOh(vk data, kh track) : base(data, track) {
        }

        protected override Afc Qw(vk data) {
            Afc NonPartitioned = data.cJ().u().s();

            if (!(NonPartitioned is Afg)) {
                return null;
            }

            var sourceValues = NonPartitioned.TS();
            Acm<AgR> partitionSelectColumns = null;

            // Only AgR items with a non-null P() are collected. One whose F() fails mBR.i makes Qw
            // return null, and any other item is left as it is.
            System.Collections.Generic.IEnumerator<AgU> enumss = sourceValues.V();
            try {
                while (enumss.MoveNext()) {
                    AgU column = enumss.Current;

                    if (!(column is AgR)) {
                        continue;
                    }

                    AgR node = (AgR)column;
                    var partitionExpr = node.P();
                    if (partitionExpr == null) {
                        continue;
                    }

                    if (partitionSelectColumns == null) {
                        partitionSelectColumns = new Acm<AgR>();
                    }

                    if (!mBR.i(node.F())) {
                        return null;
                    }

                    partitionSelectColumns.Add(node);
                }
            }
            finally {
                if (enumss != null) {
                    enumss.Dispose();
                }
            }

            if (partitionSelectColumns == null) {
                return null;
            }

            // If the query contains a group clause, it cannot be compiled into a
            // partition.
            var selectWithGroup = NonPartitioned.fg();
            // Unlike the other rejections, a non-empty fg() throws instead of returning null, so
            // the caller gets an error rather than an unchanged query.
            if (selectWithGroup != null && selectWithGroup.G() > 0) {
                throw new System.Exception(
                                       "Cannot use GROUP BY in a query containing OVER clause.");
            }

            // Create the wrapping aggregate select.
            // We'll use this new select to execute the first part on the sorted results
            // of
            // the base query (wrap the base select as the derived table), and on top of
            // it
            // we'll use the partition expressions to reset the group by.
            var wrapperSelect = (Afg)NonPartitioned.TI();
            // sourceSelectList belongs to wrapperSelect, while the positions to replace are found
            // in sourceValues of the original select. Both lists must therefore hold their items
            // in the same order.
            var sourceSelectList = wrapperSelect.TS();

            // partitionsBy and orderBys are parallel lists: index i of each belongs to the i-th
            // collected item, and the chain built below reads them together.
            var partitionsBy = new Acm<AfI>();
            var orderBys = new Acm<Agg>();

            System.Collections.Generic.IEnumerator<AgR> enumsss = partitionSelectColumns.N();
            try {
                while (enumsss.MoveNext()) {
                    AgR ss = enumsss.Current;
                    var pa = ss.P();
                    var so = pa.i();

                    // A P() with a non-empty o() or a non-null N() is not handled, and the whole
                    // rewrite is abandoned.
                    var overOrder = pa.o();
                    if (overOrder != null && overOrder.G() > 0) {
                        return null;
                    }

                    if (pa.N() != null) {
                        return null;
                    }

                    var grouped = new AOn<AgU>();
                    // The derived select is named from mcw.C(ss.F()) plus "_partition". If mcw.C
                    // returned "x", both AfI names would be "x_partition".
                    var partitionName = string.Concat(mcw.C(ss.F()), "_partition");

                    // grouped starts with a new AgR built from the item's F(), y() and u(), and
                    // each i() entry of P() is appended to it below. leftQuery gets grouped
                    // through gx, the i() entries through F, and an empty list through gn.
                    var newSelect = new AgR(ss.F(), ss.y(), ss.u());
                    grouped.Add(newSelect);

                    var leftQuery = (Afg)NonPartitioned.TI();
                    leftQuery.gx(grouped);
                    leftQuery.F(so, false);
                    leftQuery.gn(new AOn<ATn>());

                    var innerSource = new AfI((Afc)leftQuery, partitionName, partitionName);

                    // fix up the sources list
                    for (int j = 0; j < sourceValues.G(); ++j) {
                        // The (object) cast makes this a reference comparison, so only the exact
                        // item ss is replaced, by an Agn reading ss.y() from the derived select.
                        // The loop stops at the first match.
                        if ((object)sourceValues.F(j) == ss) {
                            var columnRef = new Agn(innerSource, ss.y());
                            sourceSelectList.RemoveAt(j);
                            sourceSelectList.s(j, columnRef);
                            break;
                        }
                    }

                    // Create the order by.
                    // For partitions: order by partitions, order by
                    var orderBy = new Acm<Agh>();
                    System.Collections.Generic.IEnumerator<Agm> enumsss2 = so.V();
                    try {
                        while (enumsss2.MoveNext()) {
                            var orderBySource = enumsss2.Current;
                            // Each i() entry must be an AgU. Two TI() results are taken from it:
                            // one is appended to grouped, and the other is joined with (ABe)1 to
                            // the same y() read from the derived select.
                            if (!(orderBySource is AgU)) {
                                return null;
                            }

                            var leftNode = (AgU)orderBySource.TI();
                            var right = (AgU)orderBySource.TI();

                            grouped.Add(right);

                            orderBy.Add(new Agh((Agm)leftNode, (ABe)1,
                                       (Agm)new Agn(innerSource, leftNode.y())));
                        }
                    }
                    finally {
                        if (enumsss2 != null) {
                            enumsss2.Dispose();
                        }
                    }

                    // The pairs are folded left to right with (ABe)1, so entries a, b and c give
                    // Agh(Agh(a, 1, b), 1, c). With no entries the result stays null.
                    Agg totalOrderByCriteria = null;
                    var elemCount = orderBy.TT();
                    if (elemCount > 0) {
                        totalOrderByCriteria = (Agg)orderBy.gc(0);
                        for (int j = 1; j < elemCount; ++j) {
                            totalOrderByCriteria = new Agh((Agm)totalOrderByCriteria, (ABe)1,
                                       (Agm)orderBy.gc(j));
                        }
                    }

                    partitionsBy.Add(innerSource);
                    orderBys.Add(totalOrderByCriteria);
                }
            }
            finally {
                if (enumsss != null) {
                    enumsss.Dispose();
                }
            }

            ATc accumulated = null;

            // The chain is built from the last collected item back to the first, so the first ends
            // up outermost. With items 0 and 1, acc becomes ATc(3, mcR.r(p1, null), o1), and then
            // ATc(3, mcR.r(p0, acc), o0).
            for (int i = partitionsBy.TT() - 1; i >= 0; --i) {
                var r = mcR.r(partitionsBy.gc(i), accumulated);

                var order = orderBys.gc(i);

                accumulated = new ATc((AOm)3, r, order);
            }

            var sources = wrapperSelect.E();
            var lstSingle = sources.G() == 1;

            // Sources are then wrapped from the last back to the second, each through the L() and
            // M() of the V() of the source before it, and a null V() abandons the rewrite. With
            // sources S0 and S1, mcR.r(S1, chain) goes into an ATc made from S0.V(), and mcR.r(S0,
            // that ATc) gives newFrom.
            for (int i = sources.G() - 1; i >= 1; --i) {
                var r = mcR.r(sources.F(i), accumulated);

                var prev = sources.F(i - 1);

                var prevNext = prev.V();

                if (prevNext == null) {
                    return null;
                } else {
                    accumulated = new ATc(prevNext.L(), r, prevNext.M());
                }
            }

            var newFrom = mcR.r(sources.F(0), accumulated);

            wrapperSelect.gx(sourceSelectList);
            wrapperSelect.gp(newFrom);

            // Only when the select had a single source is newFrom handed to E, so that mOO.Um
            // passes it to mcA.
            if (lstSingle) {
                E(newFrom);
            }

            return wrapperSelect;
        }
    }
}
