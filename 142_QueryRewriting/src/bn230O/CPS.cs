/*
 * Implements CONTAINS: @or requires exactly two arguments and forwards them to a shared hBf
 * instance, with the text to search as the first argument.
 */
namespace bn230O
{
    internal class CPS : CYD, CYi
    {
        public string lW() {
            return "<rsb:info title='CONTAINS(expressionToSearch, expressionToFind)' desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.'><ns prefix=SqlString         name=http://www.formatters.example/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req='true'/><input name='expressionToFind' desc='The character expression to find.' req='true'/><output desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.' xs:type='int'/></rsb:info>";
        }
        
        public override string @or(string[] args)
        {
            if ((args.Length != 2)) {
                throw CPU.O(lk.HZ(this), "Two parameters are required.");
            }
            // The search term is followed by the literal strings "1" and "0", the two values that
            // the output described in lW can take.
            string result = ContainsFunction.BW(args[0], new string[] {
                        args[1],
                        "1",
                        "0"});
            return result;
        }

        /// <summary>
        /// One static instance serves every call.
        /// </summary>
        private static hBf ContainsFunction = new hBf();
    }
}
