using System;

using MelmeTro;

namespace dwo240f
{
	/*  <remarks> "[rss:attr | isspace([ifspace][, ifnotspace])] 
	    Return true (or ifspace) if there are only white-space characters in the attribute value and there is at least one character, false (or ifnotspace) otherwise."
	    </remarks>
	*/

	internal class JBP : JEP, RSBFormatter
  	{
		/// <summary> Obtains human-readable information about the formatter. </summary>
		public String Info()
		{
			String info = "<rsb:info title='[rss:attr | isspace([ifspace][, ifnotspace])]' desc='Return true (or ifspace) if there are only white-space characters in the attribute value and there is at least one character, false (or ifnotspace) otherwise.'>"
+"<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
+"<input name='ifspace' desc='The optional value returned if the attribute value is a space.' default= 'true' />"
+"<input name='ifnotspace' desc='The optional value returned if the attribute value is not a space.' default= 'false' />"
+"<output desc='The string true/false or ifspace/ifnotspace as described.'/>"
+"</rsb:info>"; return info;
		}

		/// <summary> Formats the input string with a series of transformations. </summary>
		/// <remarks> This method takes a sequence of formatters to apply to the input. It sequentially applies each formatter to the input passing in the extra arguments listed after it. </remarks>
		/// <param name="input"> The input string. </param>
		/// <param name="args"> The formatter parameters; optional value returned if the attribute value is a space and optional value returned if the attribute value is not a space. </param>
		/// <returns> The formatted string. </returns>
		public override String Format(String input, params String[] args)
		{
			String ifSpace = (args != null && args.Length > 0) ? args[0] : "true";
			String ifNotSpace = (args != null && args.Length > 1) ? args[1] : "false";

			// An empty or missing input has no whitespace to test and returns ifNotSpace, so at
			// least one character is required.
			if (LA.Gh(input)) return ifNotSpace;

			for (int i = 0; i < input.Length; i++)
			{
				Char c = input[i];
				// Any single non-whitespace character ends the scan; tabs and line breaks count as
				// whitespace just like spaces.
				if (!Char.IsWhiteSpace(c)) return ifNotSpace;
			}
			return ifSpace;
		}
	}
}
