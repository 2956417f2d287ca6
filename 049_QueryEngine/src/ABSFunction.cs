/*
 * Implements the ABS query function. GetDescriptor returns a fixed XML description, and Evaluate
 * parses its single argument as a double and returns the absolute value as text.
 */
namespace QueryEngine
{

    using System;
    internal class AbsFunction : SqlFunctionBase, IFunctionDescriptor
    {
        // Methods
        public string GetDescriptor()
        {
            string str = "<rsb:info title='ABS ( numeric_expression )' desc='Returns the absolute (positive) value of the specified numeric expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></rsb:info>";
            return str;
        }

        public override string Evaluate(string[] args) {
            if (args.Length != 1) {
                throw ErrorFactory4.Create("ABS", "You must set one parameter.", new object[0]);
            }
            // TryParseDouble writes its result into this one-element array. On failure,
            // ThrowNotNumeric receives the function name and the raw text. The result is formatted
            // by double.ToString, which follows the current culture; for example, -2.5 gives 2.5.
            double[] value = new double[1];
            if (!NumericParser.TryParseDouble(args[0], value)) {
                NumericParser.ThrowNotNumeric("ABS", args[0]);
            }
            return Math.Abs(value[0]).ToString();
        }

    }
}
