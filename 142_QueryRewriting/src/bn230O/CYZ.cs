/*
 * Implements CHARINDEX by reordering its arguments for a shared hYG instance. The text to search
 * goes first, followed by the text to find and, when given, the start location.
 */
namespace bn230O
{
    internal class CYZ : CYD, CYi
    {
        public string lW() {
            return "<rsb:info title='CHARINDEX(expressionToFind ,expressionToSearch [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.formatters.example/string /><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></rsb:info>";
        }

        public override string @or(string[] args)
        {
            // Fewer than two or more than three arguments throw before any call is made.
            if ((args.Length < 2)) {
                throw CPU.O(lk.HZ(this), "You must set at least two parameters.");
            }
            if ((args.Length > 3)) {
                throw CPU.O(lk.HZ(this), "You can set at most three parameters.");
            }
            if ((args.Length == 2)) {
                // CHARINDEX('b', 'abc') becomes IndexOfFunction.BW("abc", ["b"]). With a start of
                // "2", it becomes BW("abc", ["b", "2"]).
                return IndexOfFunction.BW(args[1], new string[] {
                            args[0]});
            }

            return IndexOfFunction.BW(args[1], new string[] {
                        args[0],
                        args[2]});
        }
        
        /// <summary>
        /// One static instance serves every call.
        /// </summary>
        private static hYG IndexOfFunction = new hYG();
    }
}
