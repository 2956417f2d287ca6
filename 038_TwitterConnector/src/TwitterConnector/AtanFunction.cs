/*
 * Provides the ATAN function: Invoke requires one argument, parses it as a double through
 * ArgParser.X and returns Math.Atan of it, in radians, as text; GetDocumentation returns its
 * descriptor markup.
 */
using System;

namespace TwitterConnector
{
    class AtanFunction : SqlFunction, ISqlFunction
    {
        public string GetDocumentation()
        {
            string result = "<rsb:info title='ATAN ( float_expression )' desc='Returns the arc tangent, the angle in radians whose tangent is the specified float expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the tangent of the angle to be returned.' required='true' /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
            return result;
        }

        public override string Invoke(string[] parameters)
        {
            // Any argument count other than one throws a FunctionException.
            if (parameters.Length != 1)
            {
                throw FunctionException.U("ATAN", "You must set one parameter.");
            }
            double[] value = new double[]{0};
            if(!ArgParser.X(parameters[0], value)) {
                ArgParser.f("ATAN", parameters[0]);
            }

            // Math.Atan accepts any double, so there is no range check here. Atan(1) gives about
            // 0.7854, which is π/4.
            string result = "" + System.Math.Atan(value[0]);
            return result;
        }
    }
}
