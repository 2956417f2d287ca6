/*
 * Implements CONCAT: lW describes it, and @or hands all the arguments to lk.bj after an empty
 * leading string and returns the result.
 */
namespace bn230O
{
    internal class CPG : CYD, CYi
    {
        public string lW() {
            return "<rsb:info title='CONCAT(string_value1, string_value2 [, string_valueN])' desc='Returns the string that is the concatenation of two or more string values.'><ns prefix=SqlString         name=http://www.formatters.example/string /><input name='string_value1' desc='The first string to be concatenated.' req=true/><input name='string_value2' desc='The second string to be concatenated.' req=true/><input name='*' desc='The optional additional strings to be concatenated.' /><output desc='The concatenated string.' /></rsb:info>";
        }
        
        public override string @or(string[] args)
        {
            // No argument count is checked here, so zero or one argument also reaches lk.bj.
            string result = lk.bj("", args);
            return result;
        }
    }
}
