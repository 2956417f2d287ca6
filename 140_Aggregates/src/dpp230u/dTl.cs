/*
 * Wraps a single-table select in an outer dXI over a derived table that holds an inner dXI.
 * Columns are mapped with dTW.Y, and the PG entries are moved outward with x. dTY also uses x: it
 * gathers the columns that ordering entries reference, builds one mapping with dTW.P, and returns
 * rewritten GTF entries, emptying the list it was given.
 */
using System;
namespace dpp230u {
    internal class dTl : dTK {
        public dTl(dTB b) : base(b) {
        }
        /// <summary>
        /// Always reports false for this step.
        /// </summary>
        public override bool MN() {
            bool result = false;
            return result;
        }
        /// <summary>
        /// A null or empty ordering gives an empty list and leaves the input untouched. Otherwise
        /// each new GTF copies i(), c() and F() from the original with its X() expression remapped,
        /// and the input list is cleared at the end.
        /// </summary>
        public static GOn<GTF> x(dTB query, GOn<GTF> ordering, GXr table, GOn<GOT> outerColumns, GOn<GOT> innerColumns, dna<string, string> aggregates, GOn<GOT> extraColumns) {
            GOn<GTF> result = new GOn<GTF>();
            if (ordering == null || ordering.B() == 0) {
                return result;
            }
            // Hint kind 6 controls column collection. Every entry adds to one referenced list, so
            // a single mapping serves all of them.
            Gnn<object> hints = query.p((GzX)6);
            GOn<GOT> referenced = new GOn<GOT>();
            GOE<GTF> orderEnumerator = ordering.T();
            try {
                while (orderEnumerator.MoveNext()) {
                    GTF current = orderEnumerator.Current;
                    dTU.q(current.X(), hints, referenced, query, true);
                }
            } finally {
                ((IDisposable)orderEnumerator).Dispose();
            }
            dna<GOT, GOT> mapping = dTW.P(query, referenced, table, outerColumns, innerColumns, aggregates, extraColumns);
            GOE<GTF> rewriteEnumerator = ordering.T();
            try {
                while (rewriteEnumerator.MoveNext()) {
                    GTF current = rewriteEnumerator.Current;
                    GOF expression = dTW.O(current.X(), mapping);
                    result.Add(new GTF(expression, current.i(), current.c(), current.F()));
                }
            } finally {
                ((IDisposable)rewriteEnumerator).Dispose();
            }
            ordering.Clear();
            return result;
        }
        protected override GTz ue(dTB query, dEF context) {
            GOU statement = query.V();
            if (!(statement is GXd)) {
                return null;
            }
            GOn<GXr> tableList = ((GXd)statement).J();
            // A statement with several sources, no source, or a source whose Gq() is true is not
            // rewritten.
            GXr first = (tableList.B() <= 0) ? null : tableList.c(0);
            if (tableList.B() > 1 || first == null || first.Gq()) {
                return null;
            }
            GXr source = statement.oM();
            object info = query.U(source);
            dXI outer = new dXI((GXd)statement);
            // The inner query uses dXI mode 2 with flag true only when the source info is a dXK
            // reporting U(); otherwise it is a plain dXI.
            dXI inner = (!(info is dXK)) ? new dXI((GXd)statement) : (((dXK)info).U() ? new dXI((GXd)statement, true, (dXI.fI)2) : new dXI((GXd)statement));
            ((GTz)inner).g(null);
            inner.c(null);
            outer.yv(null);
            outer.X((GOJ)null);
            // The outer query keeps no i() entries, only the inner PP() flag.
            outer.i(new GOn<GOF>(), inner.PP());
            string alias = statement.H();
            string name = statement.oM().R();
            GXr derived = new GXr((GTz)inner, alias, name);
            outer.Db(derived);
            GOn<GOT> innerColumns = inner.oS();
            GOn<GOT> outerColumns = new GOn<GOT>();
            outer.yh(outerColumns);
            GOn<GOT> innerSelect = new GOn<GOT>();
            inner.yh(innerSelect);
            // Returns null when dTW.Y cannot map the columns.
            if (!dTW.Y(query, innerColumns, derived, outerColumns, innerSelect, null, outer.V())) {
                return null;
            }
            GOn<GTF> ordering = x(query, inner.PG(), derived, outerColumns, innerSelect, null, outer.V());
            outer.DK(ordering);
            return outer;
        }
    }
}
