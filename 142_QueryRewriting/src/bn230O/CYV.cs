/*
 * Implements ACOS: @or requires exactly one argument and returns Math.Acos of its double value as
 * text, or null when the value lies outside -1 to 1.
 */
namespace bn230O
{
    using System;
    
    /// <summary>
    /// ACOS: one argument is parsed as double, as in ASIN.
    /// </summary>
    internal class CYV : CYD, CYi
    {
        public string lW() {
            return "<rsb:info title='ACOS ( float_expression )' desc='Returns the arc cosine, the angle in radians whose cosine is the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/string /><input name='float_expression' desc='The float expression that specifies the cosine of the angle to be returned. Values outside the range from -1 to 1 return null.' req=true /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
        }

        public override string @or(string[] args)
        {
            if ((args.Length != 1)) {
                throw CPU.O("ACOS", "You must set one parameter.");
            }
            double[] value = new double[1];
            if ((!ClD.G(args[0], value))) {
                // A failure here goes to ClD.E rather than the ClD.i used by the other math
                // functions.
                ClD.E("ACOS", args[0]);
            }
            // Because the comparisons are negated, NaN passes this test and Math.Acos returns NaN
            // instead of null. "0.5" gives about 1.0472, and "2" gives null.
            if ((!(-1 > value[0]) 
                        && !(value[0] > 1))) {
                return string.Concat(Math.Acos(value[0]));
            }
            return null;
        }
    }
}
