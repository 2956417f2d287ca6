/*
 * Implements COT by dividing the cosine of the parsed argument by its sine.
 */
namespace bn230O
{
    using System;
    
    internal class CPh : CYD, CYi
    {
        public string lW() {
            return "<rsb:info title='COT ( float_expression )' desc='Returns the trigonometric cotangent of the angle in radians specified by float_expression.'><ns prefix=SqlMath        name=http://www.formatters.example/string /><input name='float_expression' desc='The float expression of the angle in radians.' required='true' /><output desc='Returns the trigonometric cotangent of the angle in radians.' xs:type='double'/></rsb:info>";
        }

        public override string @or(string[] args)
        {
            if ((args.Length < 1)) {
                throw CPU.O("COT", "You must set one parameter.");
            }
            double[] value = new double[1];
            if ((!ClD.G(args[0], value))) {
                ClD.i("COT", args[0]);
            }
            // A zero sine is not special-cased, so "0" gives positive infinity rather than an
            // error. "3.141592653589793" gives about -8.2e15, because Math.Sin of that value is
            // not exactly zero.
            return string.Concat((Math.Cos(value[0]) / Math.Sin(value[0])));
        }
    }
}
