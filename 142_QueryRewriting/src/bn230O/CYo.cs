/*
 * Implements ASIN: @or requires exactly one argument and returns Math.Asin of its double value as
 * text.
 */
namespace bn230O
{
    using System;
    
    internal class CYo : CYD, CYi
    {
        public string lW() {
            return "<rsb:info title='ASIN ( float_expression )' desc='Returns the arc sine, the angle in radians whose sine is the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/string /><input name='float_expression' desc='The float expression that specifies the sine of the angle to be returned. Values outside the range from -1 to 1 return null.' required='true' /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
        }
        
        public override string @or(string[] args)
        {
            if ((args.Length != 1)) {
                throw CPU.O("ASIN", "You must set one parameter.");
            }
            double[] value = new double[1];
            // value[0] is read after this check whether or not ClD.G returned true.
            if ((!ClD.G(args[0], value))) {
                ClD.i("ASIN", args[0]);
            }
            // Values outside -1 to 1 are not filtered, so "2" reaches Math.Asin and yields NaN;
            // "1" gives about 1.5708 (π/2).
            return string.Concat(Math.Asin(value[0]));
        }
    }
}
