/*
 * Implements ACOS. Evaluate requires exactly one argument and parses it as a double. It returns
 * null when the value lies outside [-1, 1], and otherwise returns the arc cosine in radians as
 * text. GetDescriptor returns the fixed XML description.
 */
namespace QueryEngine
{

    using System;
    /// <summary>
    /// ACOS parses its argument as a double, as ASIN does.
    /// </summary>
    internal class AcosFunction : SqlFunctionBase, IFunctionDescriptor
    {
        // Fields
        internal static char[] CharBuffer;

        // Methods
        public string GetDescriptor()
        {
            string str = "<rsb:info title='ACOS ( float_expression )' desc='Returns the arc cosine, the angle in radians whose cosine is the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression that specifies the cosine of the angle to be returned. Values outside the range from -1 to 1 return null.' req=true /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
            return str;
        }

        public override string Evaluate(string[] args) {
            if (args.Length != 1) {
                throw ErrorFactory4.Create("ACOS", "You must set one parameter.", new object[0]);
            }
            double[] numArray = new double[1];
            if (!NumericParser.TryParseDouble(args[0], numArray)) {
                NumericParser.ThrowNotFloat("ACOS", args[0]);
            }
            // The range check runs after parsing, so only numeric input reaches it. An input of
            // 1.5 returns null without calling Math.Acos, while 1 gives 0 and -1 gives pi.
            if ((-1d > numArray[0]) || (numArray[0] > 1d)) {
                return null;
            }
            return Math.Acos(numArray[0]).ToString();
        }

    }
}
