/*
 * Provides the ASIN function: Invoke requires one argument, parses it as a double through
 * ArgParser.X and returns Math.Asin of it, in radians, as text; GetDocumentation returns its
 * descriptor markup.
 */
using System;

namespace TwitterConnector
{
    class AsinFunction : SqlFunction, ISqlFunction
    {
        public string GetDocumentation()
        {
            string result = "<rsb:info title='ASIN ( float_expression )' desc='Returns the arc sine, the angle in radians whose sine is the specified float expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the sine of the angle to be returned. Values outside the range from -1 to 1 return null.' required='true' /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
            return result;
        }

        public override string Invoke(string[] parameters)
        {
            // Any argument count other than one throws a FunctionException.
            if (parameters.Length != 1)
            {
                throw FunctionException.U("ASIN", "You must set one parameter.");
            }
            double[] value = new double[]{0};
            if(!ArgParser.X(parameters[0], value)) {
                ArgParser.f("ASIN", parameters[0]);
            }

            // Math.Asin(1) gives about 1.5708, which is π/2, and the text is formatted with the
            // current culture.
            string result = "" + System.Math.Asin(value[0]);
            return result;
        }
    }
}
