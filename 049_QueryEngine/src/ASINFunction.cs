/*
 * Implements ASIN. Evaluate requires exactly one argument, parses it as a double and returns
 * Math.Asin of it, in radians, as text. GetDescriptor returns the fixed XML description.
 */
namespace QueryEngine
{

    using System;
    internal class AsinFunction : SqlFunctionBase, IFunctionDescriptor
    {
        // Methods
        public string GetDescriptor()
        {
            string str = "<rsb:info title='ASIN ( float_expression )' desc='Returns the arc sine, the angle in radians whose sine is the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression that specifies the sine of the angle to be returned. Values outside the range from -1 to 1 return null.' required='true' /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
            return str;
        }

        public override string Evaluate(string[] args) {
            if (args.Length != 1) {
                throw ErrorFactory4.Create("ASIN", "You must set one parameter.", new object[0]);
            }
            // The parsed value comes back through this one-element array and is passed to
            // Math.Asin. For example, 0.5 gives roughly 0.5236, which is pi/6.
            double[] value = new double[1];
            if (!NumericParser.TryParseDouble(args[0], value)) {
                NumericParser.ThrowNotNumeric("ASIN", args[0]);
            }
            return Math.Asin(value[0]).ToString();
        }

    }
}
