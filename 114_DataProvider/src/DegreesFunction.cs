/*
 * Implements DEGREES: converts the argument to double with 0 as the fallback and multiplies by 180
 * / π, so π in gives 180 out.
 */
using System;

namespace DataProvider
{
    class DegreesFunction : FunctionBase
    {
        public DegreesFunction()
            : base("DEGREES", 8, 1, 1)
        {
        }

        public override object Evaluate(object[] b) {
            ValidateParameters(b);

            double x = Converter.j(b[0], 0d);
            return x * (180 / Math.PI);
        }
    }
}
