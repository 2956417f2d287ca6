/*
 * Moves a single-table select into a derived table. The inner query keeps the source columns, and
 * the outer query selects them by name, with the original condition rewritten against the derived
 * table and placed through yv. The static i performs that condition rewrite for other steps too:
 * it gathers the columns the condition references, asks dTW.P for an old-to-new column mapping,
 * and applies it with dTW.O. ue follows the same sequence inline after building the outer column
 * list.
 */
using System;
namespace dpp230u {
    internal class dTK : dTY {
        public dTK(dTB b) : base(b) {
        }
        /// <summary>
        /// The cast is needed because dTW.O returns a GOF.
        /// </summary>
        private static GOJ Remap(GOJ condition, dna<GOT, GOT> mapping) => (GOJ)dTW.O(condition, mapping);
        /// <summary>
        /// Returns null for a null condition. Referenced columns are collected using hint kind 5,
        /// and aggregates and extraColumns are passed to dTW.P unchanged.
        /// </summary>
        public static GOJ i(dTB query, GOJ condition, GXr table, GOn<GOT> outerColumns, GOn<GOT> innerColumns, dna<string, string> aggregates, GOn<GOT> extraColumns) {
            if (condition == null) {
                return null;
            }
            Gnn<object> hints = query.p((GzX)5);
            GOn<GOT> referenced = new GOn<GOT>();
            dTU.q(condition, hints, referenced, query, true);
            dna<GOT, GOT> mapping = dTW.P(query, referenced, table, outerColumns, innerColumns, aggregates, extraColumns);
            return Remap(condition, mapping);
        }
        protected override GTz ue(dTB query, dEF context) {
            GOU statement = query.V();
            if (!(statement is GXd)) {
                return null;
            }
            GOn<GXr> tableList = ((GXd)statement).J();
            // tableList.c(0) needs at least one entry; an empty list is skipped.
            if (tableList == null || tableList.B() == 0 || tableList.B() > 1 || tableList.c(0).Gq()) {
                return null;
            }
            // Outer is cloned from inner before inner is modified, so outer still carries the
            // original X() condition and everything else the following steps clear on inner.
            GXd inner = (GXd)statement.oN();
            GXd outer = (GXd)inner.oN();
            // Outer loses yv and its Db source, gets i(empty, inner.PP()) and an empty V list. Its
            // source is replaced by the derived table further down.
            outer.yv(null);
            outer.Db(null);
            outer.i(new GOn<GOF>(), inner.PP());
            outer.V(new GOn<GXr>());
            ((GTz)inner).g(null);
            inner.c(null);
            inner.DK(new GOn<GTF>());
            inner.X((GOJ)null);
            GOn<GOT> innerColumns = inner.oS();
            GOn<GOT> outerColumns = new GOn<GOT>();
            GOE<GOT> columnEnumerator = innerColumns.T();
            try {
                while (columnEnumerator.MoveNext()) {
                    GOT current = columnEnumerator.Current;
                    // Each outer column is a GFF naming the inner column's W() twice. For example,
                    // an inner column with W() "price" yields GFF("price", "price").
                    outerColumns.Add(new GFF(current.W(), current.W()));
                }
            } finally {
                ((IDisposable)columnEnumerator).Dispose();
            }
            outer.yh(outerColumns);
            // The condition is read from the outer clone, which still holds the original. Hint
            // kind 5 controls which columns dTU.q collects.
            GOJ condition = outer.X();
            Gnn<object> hints = query.p((GzX)5);
            GOn<GOT> referenced = new GOn<GOT>();
            dTU.q(condition, hints, referenced, query, true);
            // The derived table reuses the single source's R() as its name and F() as its alias.
            string name = tableList.c(0).R();
            string alias = tableList.c(0).F();
            GXr derived = new GXr((GTz)inner, alias, name);
            outer.Db(derived);
            // No aggregate map is passed, and the extra column list is empty.
            dna<GOT, GOT> mapping = dTW.P(query, referenced, derived, outerColumns, innerColumns, null, new GOn<GOT>());
            inner.yh(innerColumns);
            // The rewritten condition goes into yv, and X is cleared.
            GOJ rewritten = Remap(condition, mapping);
            outer.yv(rewritten);
            outer.X((GOJ)null);
            return outer;
        }
    }
}
