/*
 * Implements CEILING: @or parses the first argument as a double and returns the text of what ClD.b
 * yields for it.
 */
namespace bn230O
{
    internal class CYt : CYD, CYi
    {
        public string lW() {
            return "<rsb:info title='CEILING ( numeric_expression )' desc='Returns the smallest integer greater than or equal to the specified numeric expression.'><ns prefix=SqlMath        name=http://www.formatters.example/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The smallest integer greater than or equal to the specified numeric expression.' xs:type='int'/></rsb:info>";
        }
        
        public override string @or(string[] args)
        {
            // Only a missing argument is rejected; anything after the first is ignored.
            if ((args.Length < 1)) {
                throw CPU.O("CEILING", "At least one parameter is required.");
            }
            double[] value = new double[1];
            // value[0] is read after this check whether or not ClD.G returned true.
            if ((!ClD.G(args[0], value))) {
                ClD.i("CEILING", args[0]);
            }
            return string.Concat(ClD.b(value[0]));
        }
    }
}
