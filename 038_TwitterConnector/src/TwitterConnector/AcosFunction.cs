/*
 * Provides the ACOS function: GetDocumentation returns its descriptor markup, and Invoke requires
 * one argument, parses it, range-checks it and returns Math.Acos of it, in radians, as text.
 */
using System;

namespace TwitterConnector
{
    /// <summary>
    /// ACOS parses a double, as the other functions do. Input outside [-1, 1]
    /// returns null instead of NaN.
    /// </summary>
    class AcosFunction : SqlFunction, ISqlFunction
    {
        public string GetDocumentation()
        {
            string result = "<rsb:info title='ACOS ( float_expression )' desc='Returns the arc cosine, the angle in radians whose cosine is the specified float expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the cosine of the angle to be returned. Values outside the range from -1 to 1 return null.' req=true /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
            return result;
        }

        public override string Invoke(string[] parameters)
        {
            if (parameters.Length != 1)
            {
                throw FunctionException.U("ACOS", "You must set one parameter.");
            }
            // value is a one-element array holding 0 that is passed to ArgParser.X, and the number
            // is then read from value[0]. When X returns false, ArgParser.v is called with the
            // function name and the raw text.
            double[] value = new double[]{0};
            if(!ArgParser.X(parameters[0], value)) {
                ArgParser.v("ACOS", parameters[0]);
            }

            // The check runs before Math.Acos, which would otherwise give NaN for these inputs.
            // For example, 1.5 returns null, while 1.0 returns "0".
            if (-1.0 > value[0] || value[0] > 1.0)
            {
                return null;
            }

            string result = "" + System.Math.Acos(value[0]);
            return result;
        }
    }
}
