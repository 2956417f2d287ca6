/*
 * Chooses the result code that DU reports in a pTR phase. Code 1 is reported when the tree or its
 * statement is missing, when the table's k() is not null, or when statement.i() is true. Code 2 is
 * reported only when ExactMatchesOnly is on, statement.yv() is not null, neither l() nor a nonzero
 * Sf().l() holds, and the pTm matcher's A().C() is zero for the table's columns. Every other case
 * leaves code 0. The connection must be set through Df before DU is called.
 */
using System;

namespace eeo160j {
    internal class pTT : SiV {
        private km connection;

        /// <summary>
        /// Try to acquire the phase with the information in the SlateSQL tree.
        /// </summary>
        /// <param name="tree">eeo160j.Scn object, representing the SlateSQL tree.</param>
        /// <returns>eeo160j.pTR object, holding the result of the acquisition.</returns>
        public CaldaVio DU(Scn tree) {
            pTR phase = new pTR();
            phase.s = (Scm)0;
            bool exactMatches;
            SwZ statement;
            SQG table;
            SGS schema;
            SGS tableInfo;
            ScV tableData;
            Za columns;
            pTm matcher;
            // A null tree or a null statement returns code 1 at once, before the connection is
            // used.
            if (tree == null || tree.A().V() == null) {
                phase.s = (Scm)1;
                return phase;
            }
            exactMatches = this.connection.w("ExactMatchesOnly", true);
            statement = (SwZ)tree.A().V();

            if (statement.yp().k() != null) {
                phase.s = (Scm)1;
                return phase;
            }

            if (statement.i()) {
                phase.s = (Scm)1;
                return phase;
            }
            if (exactMatches && statement.yv() != null) {
                if (!(statement.l() || statement.Sf() != null && statement.Sf().l() != (SQn)0)) {
                    table = statement.yp();
                    try {
                        // Both lookups take the catalog, schema and the statement's u() value, and
                        // their results are pooled below.
                        schema = this.connection.F(table.r(), table.u(), statement.u(), true);
                        tableInfo = this.connection.m(table.r(), table.u(), statement.u(), true);
                        tableData = null;
                        // Table data is taken only when the two lookups hold exactly one entry
                        // between them, from whichever holds it. In every other case tableData
                        // stays null. Any exception from the column lookup or the matching is
                        // swallowed by the empty catch, so the phase keeps code 0.
                        if (schema.J() + tableInfo.J() == 1) {
                            if (schema.J() > 0) {
                                tableData = schema.V(0);
                            }
                            else {
                                tableData = tableInfo.V(0);
                            }
                        }
                        columns = new Za(um.n(this.connection, tableData.w(), tableData.n(), tableData.P()));
                        matcher = new pTm();
                        matcher.l(statement, columns);
                        if (matcher.A().C() == 0) {
                            phase.s = (Scm)2;
                        }
                    }
                    catch (Exception) {
                    }
                }
            }

            return phase;
        }
        
        /// <summary>
        /// Retrieves connection.
        /// </summary>
        /// <returns>object, representing the connection.</returns>
        public kQ yx() {
            kQ result = this.connection;
            return result;
        }

        /// <summary>
        /// Sets the connection.
        /// </summary>
        /// <param name="connection">object, representing the connection.</param>
        public void Df(kQ connection) {
            // The connection is stored as km, so a kQ that is not a km fails this cast with an
            // InvalidCastException.
            this.connection = (km)((object)connection);
        }
    }
}
