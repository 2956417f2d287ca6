/*
 * Rewrites a select by cloning it and wrapping the clone, through dTU.F, in an outer statement
 * that carries the original F() limit. ue first decides whether the clause read through k() stays
 * on the clone or moves to the outer result, depending on whether hint kind 8 is present. When it
 * moves, and the clone has no oI, Po or PG entries, oa, X or aggregate column, and the query info
 * is a dXK reporting U(), the clone is replaced by a dXI wrapper and the limit is registered with
 * the context. ContainsAggregate and HasNoAggregate supply the aggregate test for that last
 * condition.
 */
using System;
namespace dpp230u {
    internal class dTI : dTl {
        public dTI(dTB b) : base(b) {
        }
        /// <summary>
        /// Recurses through nested GFE arguments and returns true as soon as dXa.V accepts the
        /// function's own i() or that of any nested function, so an aggregate wrapped inside
        /// another function still counts.
        /// </summary>
        private static bool ContainsAggregate(GFE function) {
            if (dXa.V(function.i())) {
                return true;
            }
            GOE<GOF> argumentEnumerator = function.J().T();
            // The enumerator is disposed in finally, so the early return inside the loop still
            // releases it.
            try {
                while (argumentEnumerator.MoveNext()) {
                    GOF current = argumentEnumerator.Current;
                    if (current is GFE && ContainsAggregate((GFE)current)) {
                        bool result = true;
                        return result;
                    }
                }
            } finally {
                ((IDisposable)argumentEnumerator).Dispose();
            }
            return false;
        }
        /// <summary>
        /// True only when no column is a GFE containing an aggregate; non-GFE columns are ignored,
        /// and an empty list yields true.
        /// </summary>
        private static bool HasNoAggregate(GOn<GOT> columns) {
            GOE<GOT> columnEnumerator = columns.T();
            try {
                while (columnEnumerator.MoveNext()) {
                    GOT current = columnEnumerator.Current;
                    if (current is GFE && ContainsAggregate((GFE)current)) {
                        bool result = false;
                        return result;
                    }
                }
            } finally {
                ((IDisposable)columnEnumerator).Dispose();
            }
            return true;
        }
        /// <summary>
        /// Always reports false for this step.
        /// </summary>
        public override bool MN() {
            bool result = false;
            return result;
        }
        /// <summary>
        /// Returns null for non-GXd statements; otherwise it always returns the statement built by
        /// dTU.F.
        /// </summary>
        protected override GTz ue(dTB query, dEF context) {
            GOU statement = query.V();
            if (!(statement is GXd)) {
                return null;
            }
            // Works on a copy from oN(); the k() clause and F() limit are read before any setter
            // runs on the clone.
            GXd clone = (GXd)query.V().oN();
            GOF clause = clone.k();
            GOF limit = clone.F();
            // The clause stays on the clone only when it exists and hint kind 8 is absent. In that
            // case skipRewrite is true, c(null) is never called, and the result gets no clause of
            // its own.
            bool skipRewrite = clause != null && query.p((GzX)8) == null;
            ((GTz)clone).g(null);
            if (!skipRewrite) {
                clone.c(null);
                GXr source = statement.oM();
                object info = query.U(source);
                // All of these must hold: the info is a dXK reporting U(), oI is false, there is
                // no clause, Po and PG are absent or empty, oa and X are null, and no column
                // contains an aggregate.
                if (info is dXK && ((dXK)info).U() && !clone.oI() && clause == null && (clone.Po() == null || clone.Po().B() == 0) && (clone.PG() == null || clone.PG().B() == 0) && clone.oa() == null && clone.X() == null && HasNoAggregate(clone.oS())) {
                    clone = new dXI(clone, true, (dXI.fI)2);
                    // The limit is registered with the context as a copy from oN(), keyed by the
                    // new dXI's oM() source.
                    if (limit != null) {
                        context.Lv(clone.oM(), (GOF)limit.oN());
                    }
                }
            }
            // The alias comes from dTU.X given a fixed seed string. dTU.F builds the outer
            // statement around the clone with that alias and the original limit.
            string alias = dTU.X("mq1234567890");
            GXd result = dTU.F(clone, alias, limit);
            // The clause removed from the clone is moved onto the outer result. When the clause
            // stayed on the clone, this step is skipped.
            if (!skipRewrite) {
                result.c(clause);
            }
            return result;
        }
    }
}
