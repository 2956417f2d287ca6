using System;

using MelmeTro;

namespace dwo240f
{
	/*  <remarks> "[rss:attr | isupper([ifupper][, ifnotupper])] 
	    Returns true (or ifupper) if all letters in the attribute value are uppercase and there is at least one character that is a letter, false (or ifnotupper) otherwise."
	    </remarks>
	*/

	internal class JBC : JEP, RSBFormatter
  	{
		/// <summary> Obtains human-readable information about the formatter. </summary>
		public String Info()
		{
			String info = "<rsb:info title='[rss:attr | isupper([ifupper][, ifnotupper])]'desc='Returns true (or ifupper) if all letters in the attribute value are uppercase and there is at least one character that is a letter, false (or ifnotupper) otherwise.'>"
+"<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
+"<input name='ifupper' desc='The optional value returned if the attribute value is uppercase.' default= 'true' />"
+"<input name='ifnotupper' desc='The optional value returned if the attribute value is not uppercase.' default= 'false' />"
+"<output desc='The string true/false or ifupper/ifnotupper as described.'/>"
+"</rsb:info>"; return info;
		}

		/// <summary> Formats the input string with a series of transformations. </summary>
		/// <remarks> This method takes a sequence of formatters to apply to the input. It sequentially applies each formatter to the input passing in the extra arguments listed after it. </remarks>
		/// <param name="input"> The input string. </param>
		/// <param name="args"> The formatter parameters; optional value returned if the attribute value is uppercase and optional value returned if the attribute value is not uppercase. </param>
		/// <returns> The formatted string. </returns>
		public override String Format(String input, params String[] args)
		{
			String ifUpper = (args != null && args.Length > 0) ? args[0] : "true";
			String ifNotUpper = (args != null && args.Length > 1) ? args[1] : "false";

			// An empty or missing input returns ifNotUpper before the loop, so at least one
			// character is required.
			if (LA.Gh(input)) return ifNotUpper;

			bool hasLetter = false;
			for (int i = 0; i < input.Length; i++)
			{
				Char c = input[i];
				// Only letters must be uppercase, so "ABC", "AB1" and "A B" pass while "Ab" returns
				// ifNotUpper, and at least one letter is required.
				if (!Char.IsLetter(c)) continue;
				hasLetter = true;
				if (!Char.IsUpper(c)) return ifNotUpper;
			}
			return hasLetter ? ifUpper : ifNotUpper;
		}
	}

	/*  <remarks> "[rss:attr | join(string)]
	    Joins the attribute value (interpreted as a collection) with the specified delimiter and returns the resulting string."
	    </remarks>
	*/

	internal class JBT : JBJ
	{
	}
}
