/*
 * Declares a type with no state and only a public parameterless constructor.
 */
using System.Transactions;
using QueryRewriting;

namespace QueryRewriting {
    internal class ValueConverter2 {
        public ValueConverter2() {
        }
    }
}
