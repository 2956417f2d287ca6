/*
 * Implements CHAR. Evaluate turns one integer argument into the single character with that code,
 * and returns null for anything outside 0 to 255. GetDescriptor returns the fixed XML description.
 */
namespace QueryEngine
{

    using System;
    internal class CharFunction : SqlFunctionBase, IFunctionDescriptor
    {
        // Methods
        public string GetDescriptor()
        {
            string str = "<rsb:info title='CHAR(integer_expression)' desc='Converts the integer ASCII code to the corresponding character.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255.' req=true /><output desc='The character corresponding to the specified ASCII code. A value of null is returned if the integer is not in the range from 0 to 255.'/></rsb:info>";
            return str;
        }

        public override string Evaluate(string[] args) {
            if (args.Length != 1) {
                throw new SinkException("CHAR", ErrorFactory4.GetMessage("You must set one parameter.", new object[0]));
            }
            // A null argument yields a one-character string holding the NUL character, not null.
            if (args[0] == null) {
                return '\0'.ToString();
            }
            // -1 serves as the failure marker. If int.Parse throws on non-integer text such as
            // "abc", num stays -1 and the range test returns null, as it also does for "256".
            int num = -1;
            try {
                num = int.Parse(args[0]);
            } catch (Exception) {
            }
            if ((num >= 0) && (num <= 0xff)) {
                return ((char)num).ToString();
            }
            return null;
        }

    }
}
