/*
 * Implements ATN2. Evaluate takes exactly two arguments, the y-coordinate first and the
 * x-coordinate second. It parses both as doubles and returns Math.Atan2(y, x) in radians as text.
 * GetDescriptor returns the fixed XML description.
 */
namespace QueryEngine
{

    using System;
    /// <summary>
    /// ATN2(y, x). Either coordinate may be negative, so the result lies in [-pi, pi].
    /// </summary>
    internal class Atan2Function : SqlFunctionBase, IFunctionDescriptor
    {
        // Methods
        public string GetDescriptor()
        {
            string str = "<rsb:info title='ATN2 ( float_expression1 , float_expression2 )' desc='Returns the angle in radians between the positive x-axis and the ray from the origin to the point (y, x) where x and y are the values of the two specified float expressions.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression1' desc='The float expression that is the y-coordinate.' required='true' /><input name='float_expression2' desc='The float expression that is the x-coordinate.' required='true' /><output desc='The angle in radians between the two coordinates.' xs:type='double'/></rsb:info>";
            return str;
        }

        public override string Evaluate(string[] args) {
            if (args.Length != 2) {
                throw ErrorFactory4.Create("ATN2", "Two parameters are required.", new object[0]);
            }
            double[] value = new double[1];
            if (!NumericParser.TryParseDouble(args[0], value)) {
                NumericParser.ThrowNotNumeric("ATN2", args[0]);
            }
            // The one-element buffer is reused for the second parse, so y must be copied out here
            // or x would overwrite it. Example: arguments 1 and -1 give Atan2(1, -1), about
            // 2.3562.
            double y = value[0];
            if (!NumericParser.TryParseDouble(args[1], value)) {
                NumericParser.ThrowNotNumeric("ATN2", args[1]);
            }
            return Math.Atan2(y, value[0]).ToString();
        }

    }
}
