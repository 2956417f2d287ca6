/*
 * Implements ENDSWITH as a suffix test that ignores case and returns 1 or 0.
 */
using System;

namespace DataProvider
{
    class EndsWithFunction : FunctionBase
    {
        public EndsWithFunction()
            : base("ENDSWITH", 11, 2, 2)
        {
        }

        public override object Evaluate(object[] b) {
            ValidateParameters(b);
            
            // A null string returns the bool false, whereas other results are the ints 1 or 0. A
            // null suffix raises an error instead.
            if (b[0] == null) {
                return false;
            } else if (b[1] == null) {
                throw SqlErrors.r("Function", SqlErrors.W("The parameter is not a valid value.", new object[0]));
            }

            // Both sides are upper-cased first, so "Report.TXT" tested against "txt" gives 1.
            string str = Converter.q(b[0], "").ToUpper();
            string toEnd = Converter.q(b[1], "").ToUpper();

            return str.EndsWith(toEnd) ? 1 : 0;
        }
    }
}
