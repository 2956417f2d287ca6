using System;

using MelmeTro;

namespace dwo240f
{
	/*  <remarks> "[rss:attr | islower([iflower][, ifnotlower])] 
	    Returns true (or iflower) if all letters in the attribute value are lowercase and there is at least one character that is a letter, false (or ifnotlower) otherwise."
	    </remarks>
	*/

	internal class JBk : JEP, RSBFormatter
  	{
		/// <summary> Obtains human-readable information about the formatter. </summary>
		public String Info()
		{
			String info = "<rsb:info title='[rss:attr | islower([iflower][, ifnotlower])]'desc='Returns true (or iflower) if all letters in the attribute value are lowercase and there is at least one character that is a letter, false (or ifnotlower) otherwise.'>"
+"<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
+"<input name='iflower' desc='The optional value returned if the attribute value is lowercase.' default= 'true' />"
+"<input name='ifnotlower' desc='The optional value returned if the attribute value is not lowercase.' default= 'false' />"
+"<output desc='The string true/false or iflower/ifnotlower as described.'/>"
+"</rsb:info>"; return info;
		}

		/// <summary> Formats the input string with a series of transformations. </summary>
		/// <remarks> This method takes a sequence of formatters to apply to the input. It sequentially applies each formatter to the input passing in the extra arguments listed after it. </remarks>
		/// <param name="input"> The input string. </param>
		/// <param name="args"> The formatter parameters; optional value returned if the attribute value is lowercase and optional value returned if the attribute value is not lowercase. </param>
		/// <returns> The formatted string. </returns>
		public override String Format(String input, params String[] args)
		{
			String ifLower = (args != null && args.Length > 0) ? args[0] : "true";
			String ifNotLower = (args != null && args.Length > 1) ? args[1] : "false";

			// An empty or missing input never counts as lowercase and returns ifNotLower before
			// the loop touches it.
			if (LA.Gh(input)) return ifNotLower;

			bool hasLetter = false;
			for (int i = 0; i < input.Length; i++)
			{
				Char c = input[i];
				// Every letter must be lowercase and at least one letter must appear; digits,
				// spaces and punctuation are ignored, so "abc" and "ab c" pass, "aBc" and "12" do not.
				if (Char.IsLetter(c) && !Char.IsLower(c)) return ifNotLower;
				if (Char.IsLetter(c)) hasLetter = true;
			}
			return hasLetter ? ifLower : ifNotLower;
		}
	}
}
