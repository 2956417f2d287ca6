/*
 * Provides the ASCII function, which returns the UTF-16 code of the first character of the first
 * argument as decimal text.
 */
namespace TwitterConnector
{
    class AsciiFunction : SqlFunction, ISqlFunction
    {
        public string GetDocumentation()
        {
            string result = "<rsb:info title='ASCII(character_expression)' desc='Returns the ASCII code value of the left-most character of the character expression.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true' /><output desc='The ASCII code value of the left-most character of the character expression.' xs:type='int'/></rsb:info>";
            return result;
        }

        public override string Invoke(string[] parameters)
        {
            // An empty argument array, a null first argument or an empty string all give "0". Any
            // arguments after the first are ignored.
            if (parameters.Length <= 0 || parameters[0] == null || parameters[0].Length == 0)
            {
                return "" + 0;
            }
            char ch = parameters[0][0];
            // The cast gives the UTF-16 code unit, so 'A' gives "65", and characters above 127
            // give values outside the ASCII range.
            string result = "" + (int)ch;
            return result;
        }
    }
}
