/*
 * Implements COS: lW gives its XML description, and @or turns the single argument into a double
 * and returns its cosine as text.
 */
namespace bn230O
{
    using System;
    
    internal class CPC : CYD, CYi
    {
        public string lW() {
            return "<rsb:info title='COS ( float_expression )' desc='Returns the trigonometric cosine of the specified angle in radians in the specified expression.'><ns prefix=SqlMath        name=http://www.formatters.example/string /><input name='float_expression' desc='The float expression of the specified angle in radians.' required='true' /><output desc='The trigonometric cosine of the angle.' xs:type='double'/></rsb:info>";
        }
        
        public override string @or(string[] args)
        {
            // Only a missing argument is rejected; arguments after the first are ignored.
            if ((args.Length < 1)) {
                throw CPU.O("COS", "You must set one parameter.");
            }
            double[] value = new double[1];
            if ((!ClD.G(args[0], value))) {
                ClD.i("COS", args[0]);
            }
            // Math.Cos works in radians, so "0" gives "1"; the text follows the current culture's
            // number format.
            return string.Concat(Math.Cos(value[0]));
        }
    }
}
