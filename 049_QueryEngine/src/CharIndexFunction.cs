/*
 * Implements CHARINDEX. Evaluate accepts two or three arguments, reorders them for a shared
 * ArgumentCombiner and returns its result unchanged. GetDescriptor returns the fixed XML
 * description.
 */
namespace QueryEngine
{
    internal class CharIndexFunction : SqlFunctionBase, IFunctionDescriptor
    {
        // Fields
        private static ArgumentCombiner combiner = new ArgumentCombiner();

        // Methods
        public string GetDescriptor()
        {
            string str = "<rsb:info title='CHARINDEX(expressionToFind ,expressionToSearch [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></rsb:info>";
            return str;
        }

        public override string Evaluate(string[] args) {
            string left = null;
            if (args.Length < 2) {
                throw ErrorFactory4.Create(StringUtil.GetTypeName(this), "You must set at least two parameters.", new object[0]);
            }
            if (args.Length > 3) {
                throw ErrorFactory4.Create(StringUtil.GetTypeName(this), "You can set at most three parameters.", new object[0]);
            }
            // The combiner takes the string to search first and the rest as an array, so the SQL
            // argument order is swapped. CHARINDEX('b', 'abc') becomes Invoke("abc", ["b"]). With
            // a start location of 2, it becomes Invoke("abc", ["b", "2"]).
            if (args.Length == 2) {
                left = combiner.Invoke(args[1], new string[] { args[0] });
            } else {
                left = combiner.Invoke(args[1], new string[] { args[0], args[2] });
            }
            return left;
        }

    }
}
