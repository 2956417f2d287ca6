/*
 * Implements the one-argument ABS function: GetDocumentation returns its descriptor markup, and
 * Invoke parses the single argument as a double through ArgParser.X and returns Math.Abs of it as
 * text.
 */
using System;

namespace TwitterConnector
{
    class AbsFunction : SqlFunction, ISqlFunction
    {
        public string GetDocumentation()
        {
            string result = "<rsb:info title='ABS ( numeric_expression )' desc='Returns the absolute (positive) value of the specified numeric expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></rsb:info>";
            return result;
        }

        public override string Invoke(string[] parameters)
        {
            // Any argument count other than exactly one throws before parsing starts.
            if (parameters.Length != 1)
            {
                throw FunctionException.U("ABS", "You must set one parameter.");
            }
            double[] value = new double[]{0};
            if(!ArgParser.X(parameters[0], value)) {
                ArgParser.f("ABS", parameters[0]);
            }

            // Concatenating with "" formats the double with ToString under the current culture, so
            // -2.5 gives "2.5" with a period as the decimal separator, but a comma in cultures
            // that use one.
            string result = "" + System.Math.Abs(value[0]);
            return result;
        }
    }
}
