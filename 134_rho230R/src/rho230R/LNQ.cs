/*
 * Normalizes one query, or each side of an LGM by recursion, after first running an LQL visitor
 * over it. A query that LEM.s reports, or whose H() value matches "NO_TABLE_QUERY_TABLE" through
 * KO.RE, has its sources, conditions and lists cleared, and nothing more is done to it. For other
 * queries, the select list from Wq() is scanned. Some aggregate columns whose first argument is an
 * LUS are replaced at their index by LBM columns built from the function's K() value.
 */
namespace rho230R {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Normalization step that clears the clauses of queries without a table and
    /// replaces aggregates over literals in the select list.
    /// </summary>
    /// <seealso cref="rho230R.LUU" />
    internal sealed class LNQ : LUU {
        /// <summary>
        /// Initializes a new instance of the <see cref="LNQ">LNQ</see> class.
        /// </summary>
        /// <param name="previous">The previous step.</param>
        /// <param name="errors">The collected errors.</param>
        public LNQ(LUU previous, System.Collections.Generic.IList<System.Exception> errors) : base(previous, errors) { }

        /// <summary>
        /// Applies the step to the specified statement.
        /// </summary>
        /// <param name="statement">The statement.</param>
        /// <param name="context">The context.</param>
        public override void GE(LOA statement, EA context) {
            if (!(statement is LGK)) {
                return;
            }

            if (statement is LGM) {
                this.GE(((LGM)(statement)).c(), context);
                this.GE(((LGM)(statement)).V(), context);
                return;
            }

            LGy query = (LGy)statement;

            LQL visitor = new LQL(this, this.x, context);
            query.Uq(visitor);

            if (LEM.s(query) || KO.RE("NO_TABLE_QUERY_TABLE", query.H())) {
                query.Un(null);
                query.D(new LOj<LGB>());
                query.y((LBL)null);
                query.c(null);
                query.V(null);
                query.r(new LOj<LBL>(), false);
                query.XC(new LOj<LGL>());
                return;
            }

            LOj<LBt> columns = query.Wq();
            for (int index = 0; index < columns.x(); index++) {
                LBt column = columns.L(index);

                if (column is LBz) {
                    LBz function = (LBz)column;
                    string name = function.N();

                    bool skip = false;
                    // SUM is always left untouched. KO.Ao is applied to the function name before
                    // it is compared, while DISTINCT below is compared against the raw inner name.
                    if (KO.RE("SUM", KO.Ao(name))) {
                        skip = true;
                    }

                    // COUNT and COUNT_BIG are skipped unless their first argument is a DISTINCT
                    // function whose own first argument is an LUS. Example: COUNT(DISTINCT 5)
                    // becomes an LBM that keeps the function's K() and holds a NUMERIC LUD of "1".
                    if (KO.RE("COUNT", KO.Ao(name))
                        || KO.RE("COUNT_BIG", KO.Ao(name))) {
                        LBL argument = function.Q().L(0);
                        if (argument is LBz) {
                            LBz inner = (LBz)argument;
                            if (KO.RE("DISTINCT", inner.N())
                                && inner.Q().L(0) is LUS) {
                                LUD one =
                                    new LUD(LUV.NUMERIC, "1");
                                columns.H(
                                    index,
                                    ((LBt)(new LBM(((LBt)(function)).K(), new LUS(one)))));
                                continue;
                            }
                        }

                        skip = true;
                    }

                    if (skip) {
                        continue;
                    }

                    // Any other function is replaced only when LUC.f accepts its name and its
                    // first argument is an LUS; that literal becomes the value of the new column.
                    bool replaceable = LUC.f(name);
                    if (!replaceable) {
                        continue;
                    }

                    if (!(function.Q().L(0) is LUS)) {
                        continue;
                    }

                    columns.H(index, ((LBt)(new LBM(((LBt)(function)).K(), (LUS)function.Q().L(0)))));
                }
            }
        }
    }
}
