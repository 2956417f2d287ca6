/*
 * Implements ATAN. Evaluate takes exactly one argument, parses it as a double and returns its arc
 * tangent in radians as text. GetDescriptor returns the fixed XML description.
 */
namespace QueryEngine
{

    using System;
    internal class AtanFunction : SqlFunctionBase, IFunctionDescriptor
    {
        // Methods
        public string GetDescriptor()
        {
            string str = "<rsb:info title='ATAN ( float_expression )' desc='Returns the arc tangent, the angle in radians whose tangent is the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression that specifies the tangent of the angle to be returned.' required='true' /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
            return str;
        }

        public override string Evaluate(string[] args) {
            if (args.Length != 1) {
                throw ErrorFactory4.Create("ATAN", "You must set one parameter.", new object[0]);
            }
            // Math.Atan accepts any finite input, so no range check follows the parse. For
            // example, 1 yields about 0.7854, which is pi/4.
            double[] value = new double[1];
            if (!NumericParser.TryParseDouble(args[0], value)) {
                NumericParser.ThrowNotNumeric("ATAN", args[0]);
            }
            return Math.Atan(value[0]).ToString();
        }

    }
}
