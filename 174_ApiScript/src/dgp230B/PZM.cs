/*
 * Fluent builder that produces a copy of one expression, optionally with a new alias and flag and
 * a new table. Set the expression with k() and any alias or table with X() and U(), then call W();
 * each setter returns this for chaining.
 */
namespace dgp230B {
    internal sealed class PZM {
        /// <summary>
        /// The one-argument form always sets the flag to true.
        /// </summary>
        public PZM X(string alias) {
            newAlias = alias;
            newAliasFlag = true;
            return this;
        }

        public PZM X(string alias, bool flag) {
            newAlias = alias;
            newAliasFlag = flag;
            return this;
        }

        public PZM k(PTX value) {
            expression = value;
            return this;
        }

        public PZM U(PcF table) {
            newTable = table;
            return this;
        }

        /// <summary>
        /// If no expression was set, it falls through to the last branch and returns null.
        /// </summary>
        public PTX W() {
            PTX result;

            if (expression is PLb) {
                PLb function = (PLb)expression;

                if (newAlias != null) {
                    result = new PLb(function.U(), newAlias, function.y(), newAliasFlag, function.E());
                } else if (function.sj()) {
                    result = new PLb(function.U(), function.y(), function.E());
                } else {
                    result = expression;
                }
            } else if (expression is PNs) {
                result = new PNs(newTable != null ? newTable : ((PNs)expression).sw());
            } else if (expression is PLX) {
                PLX column = (PLX)expression;

                if (newAlias != null) {
                    // The new PLX takes the new table if one was set, else the column's own sw();
                    // null goes in the fourth constructor slot.
                    result = new PLX(newTable != null ? newTable : column.sw(), column.U(), newAlias, null, newAliasFlag);
                } else {
                    result = new PLX(newTable != null ? newTable : column.sw(), column.U());
                }
            } else if (expression is PTR) {
                // newAlias may be null here; sM() must be a PNe or the cast throws
                // InvalidCastException.
                result = new PTR(newAlias, (PNe)((PTR)expression).sM());
            } else {
                result = expression;
            }

            return result;
        }

        private string newAlias = null;
        private bool newAliasFlag = false;
        private PTX expression = null;
        private PcF newTable = null;
    }
}
