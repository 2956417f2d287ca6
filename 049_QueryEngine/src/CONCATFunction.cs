/*
 * Implements CONCAT. Evaluate joins all its arguments in order with an empty separator via
 * StringUtil.Join, and GetDescriptor returns the fixed XML description.
 */
namespace QueryEngine
{
    internal class ConcatFunction : SqlFunctionBase, IFunctionDescriptor
    {
        // Methods
        public string GetDescriptor()
        {
            string str = "<rsb:info title='CONCAT(string_value1, string_value2 [, string_valueN])' desc='Returns the string that is the concatenation of two or more string values.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_value1' desc='The first string to be concatenated.' req=true/><input name='string_value2' desc='The second string to be concatenated.' req=true/><input name='*' desc='The optional additional strings to be concatenated.' /><output desc='The concatenated string.' /></rsb:info>";
            return str;
        }

        public override string Evaluate(string[] args) {
            // Any number of arguments is passed straight through; for example, "ab", "c" and "d"
            // give "abcd".
            return StringUtil.Join("", args);
        }

    }
}
