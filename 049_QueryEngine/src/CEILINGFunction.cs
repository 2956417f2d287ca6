/*
 * Implements CEILING. Evaluate parses its first argument as a double and returns
 * NumericParser.Ceiling of it as text. GetDescriptor returns the fixed XML description.
 */
namespace QueryEngine
{
    internal class CeilingFunction : SqlFunctionBase, IFunctionDescriptor
    {
        // Methods
        public string GetDescriptor()
        {
            string str = "<rsb:info title='CEILING ( numeric_expression )' desc='Returns the smallest integer greater than or equal to the specified numeric expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The smallest integer greater than or equal to the specified numeric expression.' xs:type='int'/></rsb:info>";
            return str;
        }

        public override string Evaluate(string[] args) {
            // Only an empty argument list is rejected. Arguments after the first pass this check
            // and are ignored, because only args[0] is parsed and rounded.
            if (args.Length < 1) {
                throw ErrorFactory4.Create("CEILING", "At least one parameter is required.", new object[0]);
            }
            double[] value = new double[1];
            if (!NumericParser.TryParseDouble(args[0], value)) {
                NumericParser.ThrowNotNumeric("CEILING", args[0]);
            }
            return NumericParser.Ceiling(value[0]).ToString();
        }

    }
}
