/*
 * Wraps whole-word, case-insensitive occurrences of the keyword parameter in a yellow-background
 * span.
 */
using System.Text.RegularExpressions;

namespace valritec
{
	// Highlights occurrences of the keyword specified.
	internal class AlB : Ank, gU
	{

		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "(keyword)]' desc='Highlights occurrences of the specified keyword for easier viewing.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='keyword' desc='The keyword to highlight.' required='true'/><output desc='The highlighted HTML string.' /></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    string replacement, pattern, result;

            if(parameters.Length < 1)
            {
                throw new Amy(Any.Ql(this), "You must set one parameter.");
            }
            // When Any.Rx holds for the keyword, the attribute comes back unchanged.
            if(Any.Rx(parameters[0]))
            {
                result= value;
            }
            else
            {
                // Every match is replaced by the keyword as typed, so highlighting Cat in "cat and
                // CAT" shows both words as Cat.
                replacement = "<span style='background-color:#FFFF00'>" + parameters[0] + "</span>";
                // The keyword passes through Any.Qb before being placed between \b word
                // boundaries.
                pattern = "\\b" + Any.Qb(parameters[0]) + "\\b";
            	result = Regex.Replace(value, pattern, replacement,RegexOptions.IgnoreCase);
            }

			return result;
		}

		public AlB()
		{
	}
    }
}
