/*
 * Implements EXP: rejects null, converts the argument to float with 1 as the fallback, and returns
 * Math.Pow(Math.E, x) as a double. Going through float limits the input to about seven significant
 * digits.
 */
using System;

namespace DataProvider
{
    class ExpFunction : FunctionBase
    {
        public ExpFunction()
            : base("EXP", 8, 1, 1)
        {
        }

        public override object Evaluate(object[] b) {
            ValidateParameters(b);
            
            if (b[0] == null) {
                throw SqlErrors.r("Function", SqlErrors.W("The parameter is not a valid value.", new object[0]));
            }
            float width = Converter.f(b[0], 1f);
            return Math.Pow(Math.E, (double)width);
        }
    }
}
