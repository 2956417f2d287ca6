/*
 * Implements ASCII. Evaluate returns the numeric code of the first character of its first argument
 * as text, and GetDescriptor returns the fixed XML description.
 */
namespace QueryEngine
{
    internal class AsciiFunction : SqlFunctionBase, IFunctionDescriptor
    {
        // Methods
        public string GetDescriptor()
        {
            string str = "<rsb:info title='ASCII(character_expression)' desc='Returns the ASCII code value of the left-most character of the character expression.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true' /><output desc='The ASCII code value of the left-most character of the character expression.' xs:type='int'/></rsb:info>";
            return str;
        }

        public override string Evaluate(string[] args) {
            string left = null;
            // No argument, a null argument or an empty string all yield "0" rather than an error.
            // Further arguments are ignored. The code is the UTF-16 value of the first char, so
            // "Hello" gives "72".
            if ((args.Length == 0) || (args[0] == null) || (args[0].Length == 0)) {
                return "0";
            }
            left = ((int)args[0][0]).ToString();
            return left;
        }
    }
}
