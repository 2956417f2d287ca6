/*
 * Maps an mUI node to a result through two subclass hooks. cx sends a node whose Qp() is null to
 * Bl as an mBw, sends any other node to cz, and gives the default result for null. The base
 * constructor runs Qx before any derived constructor body, so Qx sees none of the fields that body
 * assigns. mOY answers both hooks with one mmA created in Qx, while mOc builds a chained mmw from
 * the entries of its fromNode in Bl and gives null from cz.
 */
namespace dto200R {
    using System;
    using System.Collections.Generic;

    internal abstract class mOA<TResult, TArgs> : mYp<TResult, TArgs> {
        protected mOA(TArgs source) {
            CreateExpression(source);
        }

        public abstract TResult kf();

        /// <summary>
        /// Any src whose Qp() is null must be an mBw&lt;TArgs&gt;, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public TResult cx(mUI<TArgs> src, TArgs compilerArgs) {
            TResult result;

            // A null src skips both calls and gets the default result.
            if (src != null && src.Qp() == null) {
                result = TransformBooleanNode((mBw<TArgs>)src, compilerArgs);
            }
            else if (src != null) {
                result = TransformNodeExpression(src, compilerArgs);
            }
            else {
                TResult n = default(TResult);
                result = n;
            }

            return result;
        }

        private TResult TransformNodeExpression(mUI<TArgs> s, TArgs k) {
            try {
                return cz(s, k);
            }
            catch (Exception) {
                throw;
            }
        }

        private TResult TransformBooleanNode(mBw<TArgs> s, TArgs n) {
            try {
                return Bl(s, n);
            }
            catch (Exception) {
                throw;
            }
        }

        private void CreateExpression(TArgs compilerArgs) {
            Qx(compilerArgs);
        }

        protected abstract TResult cz(mUI<TArgs> s, TArgs n);
        protected abstract TResult Bl(mBw<TArgs> s, TArgs n);
        protected abstract void Qx(TArgs n);
    }

    internal class mOY : mOA<mml, TS> {
        private mmA expression;

        internal mOY(TS compilerArgs) : base(compilerArgs) {
        }

        /// <summary>
        /// expression is created here, during the base constructor, and fv(false) is then applied
        /// to it through kf.
        /// </summary>
        protected override void Qx(TS args) {
            expression = new mmA();

            CreateExpression(false);
        }

        public override mml kf() {
            mml result = expression;
            return result;
        }

        private void CreateExpression(bool g) {
            this.kf().fv(g);
        }

        /// <summary>
        /// Only an mBw has b() applied to it. Both hooks hand back the same mmA instance created in
        /// Qx.
        /// </summary>
        protected override mml cz(mUI<TS> src, TS n) {
            if (src is mBw<TS>) {
                ((mBw<TS>)src).b(this.kf());
            }
            return this.kf();
        }

        protected override mml Bl(mBw<TS> s, TS n) {
            s.E(this.kf());
            return this.kf();
        }
    }

    internal class mOc : mOA<mmw, TS> {
        private mml sourceNode = null;
        /// <summary>
        /// Null until Bl has run, so kf returns null before that.
        /// </summary>
        private mmw recordset;
        private mUx binder;

        public override mmw kf() {
            mmw result = recordset;
            return result;
        }

        /// <summary>
        /// binder and sourceNode are assigned after the base constructor has already called Qx, so
        /// they cannot be used from Qx.
        /// </summary>
        internal mOc(TS compilerArgs, mUx function, mml fromNode)
            : base(compilerArgs) {
            binder = function;
            sourceNode = fromNode;
        }

        private mmw ConvertToSql(mBw<TS> src, TS k) {
            try {
                recordset = C(src, k);
                recordset.mn(sourceNode, 0, null);
                return recordset;
            }
            catch (Exception) {
                throw;
            }
        }

        private void PopulateUnMatchedColumns(mmw query, mBw<TS> src) {
            // tableCount is 1 when SU.b accepts sourceNode.QB().Iw(); otherwise it comes from QD.
            // The unmatched count is always the fixed 10.
            const int filler = 10;
            int tableCount = SU.b(sourceNode.QB().Iw()) ? 1 : this.QD(src);
            int columnCount = this.Qe(src);
            int unmatchedColumnCount = filler;
            int allColumnCount = sourceNode.QB().In().b();

            query.Af(tableCount, columnCount, unmatchedColumnCount, allColumnCount);
        }

        /// <summary>
        /// Walks sourceNode.fI(0) in order, creating one mmw per entry through binder.Ul and
        /// linking each to the previous one with fn, so rs heads the chain. An empty list fails at
        /// list[0]. The first entry uses (AOm)9, and entry n takes its type from V().L() of entry
        /// n-1. Example: for A, B, C where A's type is 1 and B's is 0, A is added and then cleared,
        /// B is added, containsLeft is set and C is skipped, so Ql receives {B}.
        /// </summary>
        protected virtual mmw C(mBw<TS> src, TS k) {
            var list = sourceNode.fI(0);

            var node = list[0];

            var nodeJoinType = node.V();

            var rs = this.NewRecordset(src.d(), node, (AOm)9);

            var allUsedSelectLists = new HashSet<AfI>();

            bool containsRight = false;

            bool containsLeft = false;

            var bottomRs = rs;

            for (int n = 1; n < list.Count; n++) {
                if (!(containsRight || containsLeft)) {
                    allUsedSelectLists.Add(node);
                }

                var joinType = nodeJoinType.L();

                if (joinType == (AOm)1) {
                    allUsedSelectLists.Clear();
                }
                else if (joinType == (AOm)2) {
                    containsRight = true;
                    allUsedSelectLists.Clear();
                }
                else if (joinType == (AOm)0) {
                    containsLeft = true;
                }

                var raf = list[n];

                var thisRs = this.NewRecordset(src.d(), raf, joinType);

                bottomRs.fn(thisRs);

                bottomRs = thisRs;

                nodeJoinType = raf.V();
                node = raf;
            }

            if (!(containsRight || containsLeft)) {
                allUsedSelectLists.Add(node);
            }

            sourceNode.QB().Ql(allUsedSelectLists);

            PopulateUnMatchedColumns(rs, src);

            return rs;
        }

        /// <summary>
        /// QD and Qe require src.d() to be an Afg; the cast throws otherwise.
        /// </summary>
        protected virtual int QD(mBw<TS> src) {
            Afg table = (Afg)src.d();
            int p = table.u();
            int result = p;
            return result;
        }

        protected virtual int Qe(mBw<TS> src) {
            Afg tableRef = (Afg)src.d();
            int p = tableRef.L();
            int result = p;
            return result;
        }

        private mmw NewRecordset(PELBEDOR node, AfI raf, AOm joinType) {
            mmw structure = binder.Ul(node, raf, joinType);
            return structure;
        }

        protected override mmw cz(mUI<TS> s, TS k) {
            mmw result = null;
            return result;
        }

        protected override mmw Bl(mBw<TS> s, TS k) {
            mmw r = ConvertToSql(s, k);
            return r;
        }

        protected override void Qx(TS compilerArgs) {
        }
    }
}
