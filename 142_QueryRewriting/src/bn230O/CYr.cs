/*
 * Implements ABS: @or requires exactly one argument and returns the absolute value of its double
 * form as text.
 */
namespace bn230O
{
    using System;
    
    internal class CYr : CYD, CYi
    {
        public string lW() {
            return "<rsb:info title='ABS ( numeric_expression )' desc='Returns the absolute (positive) value of the specified numeric expression.'><ns prefix=SqlMath        name=http://www.formatters.example/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></rsb:info>";
        }
        
        public override string @or(string[] args)
        {
            if ((args.Length != 1)) {
                throw CPU.O("ABS", "You must set one parameter.");
            }
            double[] value = new double[1];
            if ((!ClD.G(args[0], value))) {
                ClD.i("ABS", args[0]);
            }
            // Because the value goes through double, "-3" gives "3" and "-2.5" gives "2.5". In a
            // culture that uses a decimal comma, the result is "2,5".
            return string.Concat(Math.Abs(value[0]));
        }
    }
}
