/*
 * Builds the matcher used for a criterion value. Booleans, doubles and fwS errors become equality
 * matchers under the none operator. Any other value is turned into text and a leading operator is
 * stripped. The rest is tried as a boolean, then a number, then an error literal, and ends as a
 * start-anchored, case-insensitive wildcard match.
 */
namespace rxo220B {
    internal sealed class fDo {

        ///
        /// Build the condition value for the specified criteria expression.
        ///
        /// @param value
        /// @param ignoreCase
        ///
        public static fDf D(object value, bool ignoreCase) {
            if (value is bool) {
                return new fDD(RelationalOperator.hkh, (bool) value);
            } else if (value is double) {
                return new fDw(RelationalOperator.hkh, (double) value, ignoreCase);
            } else if (value is fwS) {
                return new fDb(RelationalOperator.hkh, (fwS) value);
            } else {
                string str = fDt.I(value);
                RelationalOperator relation = RelationalOperator.A(str);
                // For example, ">=5" selects U, drops its two characters and leaves "5" for the
                // parsers below.
                if (relation != RelationalOperator.hkh) {
                    str = RRR.M(str, relation.t().Length);
                }
                bool[] boolResult = new bool[1];
                if (fDt.e(str, boolResult, ignoreCase, false, false, false, true)) {
                    return new fDD(relation, boolResult[0]);
                }
                double[] numberResult = new double[1];
                if (fDt.e(str, numberResult, ignoreCase, false, true, false, true, false)) {
                    return new fDw(relation, numberResult[0], ignoreCase);
                }
                fwS error = fwS.N(str);
                if (error != null) {
                    return new fDb(relation, error);
                }
                return new fDk(relation, str, true, true);
            }
        }
    }
}
