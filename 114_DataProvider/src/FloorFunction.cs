/*
 * Implements FLOOR: rejects null, converts the argument to double, applies Math.Floor and converts
 * the result through Converter.X with 0 as the fallback. For example, -2.5 floors to -3.0 before
 * that conversion.
 */
using System;

namespace DataProvider
{
    class FloorFunction : FunctionBase
    {
        public FloorFunction()
            : base("FLOOR", 11, 1, 1)
        {
        }

        public override object Evaluate(object[] b) {
            ValidateParameters(b);
            
            if (b[0] == null) {
                throw SqlErrors.r("Function", SqlErrors.W("The parameter is not a valid value.", new object[0]));
            }
            double width = Converter.j(b[0], 0d);
            return Converter.X((object)Math.Floor(width), 0);
        }
    }
}
