/*
 * Implements ATAN: @or requires exactly one argument and returns Math.Atan of its double value as
 * text.
 */
namespace bn230O
{
    using System;
    
    internal class CYU : CYD, CYi
    {
        public string lW() {
            return "<rsb:info title='ATAN ( float_expression )' desc='Returns the arc tangent, the angle in radians whose tangent is the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/string /><input name='float_expression' desc='The float expression that specifies the tangent of the angle to be returned.' required='true' /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
        }

        public override string @or(string[] args)
        {
            // Unlike COS, extra arguments are rejected here.
            if ((args.Length != 1)) {
                throw CPU.O("ATAN", "You must set one parameter.");
            }
            double[] value = new double[1];
            // value[0] is read after this check whether or not ClD.G returned true.
            if ((!ClD.G(args[0], value))) {
                ClD.i("ATAN", args[0]);
            }
            // The result is in radians between -π/2 and π/2; "1" gives about 0.785398 (π/4).
            return string.Concat(Math.Atan(value[0]));
        }
    }
}
