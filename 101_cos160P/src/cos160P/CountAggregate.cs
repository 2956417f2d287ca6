/*
 * Aggregate function that reads its result from an attribute already on the row rather than
 * computing it; IsAggregate always returns true.
 */
using System;
using cos160P;

namespace cos160P {
    sealed class CountAggregate : FormulaInfo {
        private string functionName;
        public CountAggregate(string name, string dataType, int minArgs, int maxArgs) : base(name, dataType, minArgs, maxArgs) {
            this.functionName = name;
        }

        /// <summary>
        /// A function named exactly "COUNT" (case-sensitive) reads the row's "count" attribute; any
        /// other name reads the attribute named by call.T in lowercase.
        /// </summary>
        public override string ReadColumnValue(HOT row, FunctionCall call, string[] arguments, string[] columns) {
            string s;
            if (this.functionName.Equals("COUNT")) {
                s = row.GetAttr("count");
            }
            else {
                s = row.GetAttr(call.T.ToLower());
            }
            return s;
        }

        public override bool IsAggregate() {
            return true;
        }
    }
}
