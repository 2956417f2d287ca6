/*
 * Runs both branches of a UNION and returns them as one result. Ah executes the top and bottom
 * selects, cT reads both column sets, and Check verifies their counts and builds topNameMap, which
 * mz passes to EX.T. cf then reads rows, first from the top table through the base class and then
 * from the bottom table. A bottom value is converted to the top column's H() when the two differ.
 * cT must run after Ah because it reads bottomQueryTable, and hc, ch and hY reach both tables.
 */
namespace dto200R {
    using System;
    using System.Collections.Generic;

    internal class mOQ : mmJ {
        private Tp TopQueryTable;
        private Tp bottomQueryTable;
        private Afc topOp;
        private Afc bottomOp;
        private mmc<int, object> resultsReference;
        private AST[] topSelectColumns;
        private AST[] bottomSelectColumns;
        private bool cToggleReturnValues;
        private mmc<string, Acm<AST>> topNameMap = new mmc<string, Acm<AST>>();

        /// <summary>
        /// Only union.L() values (Ahg)2 and (Ahg)3 are accepted; any other value throws with the
        /// value in the message.
        /// </summary>
        internal mOQ(Oh session, mUx binder, Aff union, AOm configFlag, mAe value)
            : base(session, binder,
                         union.K().Tk(), configFlag, value) {
            var uo = union.L();

            if (uo != (Ahg)2 && uo != (Ahg)3) {
                throw new Exception(uo + " is not supported.");
            }

            if (uo == (Ahg)0) {
                resultsReference = new mmc<int, object>();
            }

            this.topOp = union.K();
            this.bottomOp = union.i();
        }

        protected override void hY(Tp dataTable) {
            base.hY(dataTable);

            if (bottomQueryTable != null) {
                bottomQueryTable.YY();
            }
        }

        /// <summary>
        /// Each branch runs through i, with mUD.F before it and mUD.q after it, and mUD.q receives
        /// any exception caught. An exception in the top branch is rethrown before the bottom
        /// branch runs.
        /// </summary>
        protected override Tp Ah(mml Pipe, AfI jd, AST[] cols, int maxSearchRows) {
            Exception t = null;
            try {
                mUD.F("*** Executing top union query *** ");
                this.TopQueryTable = i(topOp, maxSearchRows, Pipe);
            }
            catch (Exception e) {
                t = e;
                throw;
            }
            finally {
                mUD.q(t, this.TopQueryTable);
            }

            try {
                mUD.F("*** Executing bottom union query *** ");
                bottomQueryTable = i(bottomOp, maxSearchRows, Pipe);
            }
            catch (Exception e) {
                t = e;
                throw;
            }
            finally {
                mUD.q(t, bottomQueryTable);
            }

            var tableData = TopQueryTable;
            return tableData;
        }

        protected override AST[] cT(Tp datumTable, mml EX) {
            this.topSelectColumns = base.cT(datumTable, EX);
            this.bottomSelectColumns = bottomQueryTable.Yc();

            Check();

            AST[] r = this.topSelectColumns;

            return r;
        }

        /// <summary>
        /// Column counts must match: 3 top items against 2 bottom items throws with both numbers in
        /// the message.
        /// </summary>
        private void Check() {
            if (this.topSelectColumns.Length != this.bottomSelectColumns.Length) {
                string message =
                    "Queries combined using a UNION must have an equal number of items in their target lists. " +
                    "Top query items: {0}. " +
                    "Bottom query items: {1}"
                    ;

                throw new Exception(string.Format(message, this.topSelectColumns.Length,
                                       this.bottomSelectColumns.Length));
            }

            var nameMap = new mmc<string, Acm<AST>>();

            for (int c = 0; c < this.topSelectColumns.Length; ++c) {
                AST sci = this.topSelectColumns[c];
                AST desc = this.bottomSelectColumns[c];

                var scm = sci;
                var ix = sci.i();
                var l = desc.i();

                // When the top column's i() is non-negative and either below the bottom's i() or
                // the bottom's is negative, a new ASz takes the bottom value. Top 2 with bottom 5
                // gives 5, while top 5 with bottom 2, or top -1, keeps the top value.
                if (!(ix < 0 || (ix >= l && l >= 0))) {
                    ix = l;
                    scm = new ASz(scm.V(), scm.P(), scm.t(), scm.X(), scm.fh(), scm.a(),
                                                scm.fQ(), scm.H(), 0,
                                                ix, scm.b(), scm.r(), scm.C(), scm.s(),
                                                scm.K(), scm.PV(), scm.PP(), scm.Pw(),
                                                scm.Pt(), scm.PX(), scm.Pa(), ASR.a(scm));
                }

                var columnName = scm.a();
                var referenceName = scm.fQ();

                // referenceName falls back to the column name when mOS.C accepts it, and both
                // names are lower-cased before being used as keys. Each column goes into
                // topNameMap under referenceName, and also into nameMap under columnName when
                // mOS.a rejects the pair.
                if (mOS.C(referenceName)) {
                    referenceName = columnName;
                }

                referenceName = referenceName.ToLower();
                columnName = columnName.ToLower();

                PerformSchemaManagement(topNameMap, referenceName, scm, true);

                if (!mOS.a(columnName, referenceName)) {
                    PerformSchemaManagement(nameMap, columnName, scm, false);
                }
            }

            // Column-name keys are added only where no reference-name key already exists, so
            // reference names win any clash.
            foreach (string name in nameMap.a()) {
                if (!topNameMap.ContainsKey(name)) {
                    topNameMap.W(name, nameMap.E(name));
                }
            }
        }

        /// <summary>
        /// For an existing key, the non-left call leaves the list untouched. The left call skips a
        /// column already present with matching a() and fQ() under mOS.a. A new key gets a new list
        /// holding scm.
        /// </summary>
        private void PerformSchemaManagement(mmc<string, Acm<AST>> searchName, string referenceName, AST scm,
                                   bool left) {
            if (searchName.ContainsKey(referenceName)) {
                if (!left) {
                    return;
                }

                var referenceList = searchName.E(referenceName);
                IEnumerator<AST> references = referenceList.N();
                try {
                    while (references.MoveNext()) {
                        var p = references.Current;
                        if (mOS.a(p.a(), scm.a()) && mOS.a(p.fQ(), scm.fQ())) {
                            return;
                        }
                    }
                }
                finally {
                    if (references != null) {
                        references.Dispose();
                    }
                }
            }
            else {
                var reference = new Acm<AST>();
                searchName.W(referenceName, reference);
            }

            searchName.E(referenceName).Add(scm);
        }

        protected override void mz(AfI jd, mml EX, AST[] cols) {
            var lcs = new Acm<AfI>();
            lcs.Add(jd);
            EX.T(false, false, lcs, topNameMap, cols, 0);
        }

        protected override void hc(Tp datumTable) {
            base.hc(datumTable);
            bottomQueryTable.Uk(mBI.v);
            cToggleReturnValues = true;

            if (resultsReference != null) {
                resultsReference.Clear();
            }
        }

        /// <summary>
        /// A non-null top row is returned as values, not result, and its code is recorded when
        /// resultsReference exists. Once the top is exhausted, each call refills values from the
        /// next bottom row. When the toggle is off or YU() is false, it switches the toggle off and
        /// returns null. Bottom rows whose code is already recorded are skipped.
        /// </summary>
        protected override mAI cf(Tp dataTable, mAI values) {
            mAI result = base.cf(dataTable, values);
            if (result != null) {
                if (resultsReference != null) {
                    resultsReference.W(CalculateCode(result), presentMarker);
                }

                return values;
            }

            do {
                values.Clear();

                if (!cToggleReturnValues || !bottomQueryTable.YU()) {
                    cToggleReturnValues = false;
                    return null;
                }

                var datumCount = bottomQueryTable.YB();
                int cc = 0;

                while (cc < datumCount) {
                    values.fB(new mAc(BuildCustomerValue(cc, bottomQueryTable.US(cc)),
                        this.topSelectColumns[cc].H()));
                    cc++;
                }
            } while (resultsReference != null && resultsReference.ContainsKey(CalculateCode(values)));

            return values;
        }

        private object BuildCustomerValue(int index, object currency) {
            object result;
            if (this.topSelectColumns[index].H() == this.bottomSelectColumns[index].H()) {
                result = currency;
            }
            else {
                result = mBO.P(true).K(mBO.P(true).yg(currency),
                                           this.topSelectColumns[index].H(), this.topSelectColumns[index].r());
            }
            return result;
        }

        /// <summary>
        /// Rows are matched by mAI.GetHashCode alone, so two rows with equal codes count as the
        /// same row.
        /// </summary>
        private int CalculateCode(mAI values) {
            int key = values.GetHashCode();
            return key;
        }

        protected override void ch(Tp datumTable, xY rc) {
            datumTable.Uv(rc);
            if (bottomQueryTable != null) {
                bottomQueryTable.Uv(rc);
            }
        }

        private static object presentMarker = new object();
    }
}
