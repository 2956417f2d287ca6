/*
 * Implements ATN2: @or parses two arguments as y and x, in that order, and returns Math.Atan2(y,
 * x) as text.
 */
namespace bn230O
{
    using System;
    
    internal class CYw : CYD, CYi
    {
        public string lW() {
            return "<rsb:info title='ATN2 ( float_expression1 , float_expression2 )' desc='Returns the angle in radians between the positive x-axis and the ray from the origin to the point (y, x) where x and y are the values of the two specified float expressions.'><ns prefix=SqlMath        name=http://www.formatters.example/string /><input name='float_expression1' desc='The float expression that is the y-coordinate.' required='true' /><input name='float_expression2' desc='The float expression that is the x-coordinate.' required='true' /><output desc='The angle in radians between the two coordinates.' xs:type='double'/></rsb:info>";
        }

        public override string @or(string[] args)
        {
            if ((args.Length != 2)) {
                throw CPU.O("ATN2", "Two parameters are required.");
            }
            double[] value = new double[1];
            if ((!ClD.G(args[0], value))) {
                ClD.i("ATN2", args[0]);
            }
            // y is copied out before the same array is reused for the second argument, which
            // overwrites value[0].
            double y = value[0];
            if ((!ClD.G(args[1], value))) {
                ClD.i("ATN2", args[1]);
            }
            double x = value[0];
            // Atan2 picks the quadrant from both signs, so (1, 1) gives about 0.785398 and (0, -1)
            // gives about 3.14159.
            return string.Concat(Math.Atan2(y, x));
        }
    }
}
