using System;

using MelmeTro;

namespace dwo240f
{
	/*  <remarks> "[rss:attr | jsescape([padwithquotes])] 
	    Converts the value to a JavaScript-escaped, single-line string."
	    </remarks>
	*/

	internal class JBf : JEP, RSBFormatter
  	{
		/// <summary> Obtains human-readable information about the formatter. </summary>
		public String Info()
		{
			String info = "<rsb:info title='[rss:attr | jsescape([padwithquotes])]' desc='Converts the value to a JavaScript-escaped, single-line string.'>"
+"<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
+"<input name='padwithquotes' desc='Whether to pad quotes for the escaped value.' def='false' />"
+"<output desc='A JavaScript-escaped value.'/>"
+"</rsb:info>"; return info;
		}

		/// <summary> Formats the input string with a series of transformations. </summary>
		/// <remarks> This method takes a sequence of formatters to apply to the input. It sequentially applies each formatter to the input passing in the extra arguments listed after it. </remarks>
		/// <param name="input"> The input string. </param>
		/// <param name="args"> The formatter parameters; whether to pad quotes for the escaped value. </param>
		/// <returns> The formatted string. </returns>
		public override String Format(String input, params String[] args)
		{
			Boolean padWithQuotes = false;
			// Only a first argument equal to true, ignoring case, turns quoting on; any other text
			// leaves it off. A null first element would throw here.
			if (args != null && args.Length > 0 && "true".Equals(args[0].ToLower()))
					padWithQuotes = true;
			// The quoting choice is passed straight to the escaping helper, which produces the
			// whole result.
			String retval = LA.NY(input, padWithQuotes);
			return retval;
		}
	}

	/*  <remarks> "[rss:attr | jsonescape()]
	    Converts the attribute value to a JSON-escaped, single-line string."
	    </remarks>
	*/

	internal class JBI : JEP, RSBFormatter
  	{
		/// <summary> Obtains human-readable information about the formatter. </summary>
		public String Info()
		{
			String info = "<rsb:info title='[rss:attr | jsonescape()]' desc='Converts the attribute value to a JSON-escaped, single-line string.'>"
+"<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
+"<output desc='A JSON-escaped version of the attribute value.'/>"
+"</rsb:info>"; return info;
		}

		/// <summary> Formats the input string with a series of transformations. </summary>
		/// <remarks> This method takes a sequence of formatters to apply to the input. It sequentially applies each formatter to the input passing in the extra arguments listed after it. </remarks>
		/// <param name="input"> The input string. </param>
		/// <param name="args"> This parameter is currently not used. </param>
		/// <returns> The formatted string. </returns>
		public override String Format(String input, params String[] args)
		{
			String retval = LA.Ga(input);
			return retval;
		}
	}

	/*  <remarks> "[rss:attr | ljust] 
	    Left-justifies the string."
	    </remarks>
	*/

	internal class JBY : JEP, RSBFormatter
  	{
		/// <summary> Obtains human-readable information about the formatter. </summary>
		public String Info()
		{
			String info = "<rsb:info title='[rss:attr | " + LA.hn(this) + "(integer_width[, character])]' desc='Returns the attribute value left-justified in a string of length specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'>"
+"<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
+"<input name='width'     desc='The total width of the output string.' required='true'/>"
+"<input name='character' desc='The optional character used for padding. The default is a space.' default=' ' />"
+"<output desc='The string left justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/>"
+"</rsb:info>"; return info;
		}


		/// <summary> Formats the input string with a series of transformations. </summary>
		/// <remarks> This method takes a sequence of formatters to apply to the input. It sequentially applies each formatter to the input passing in the extra arguments listed after it. </remarks>
		/// <param name="input"> The input string to be padded. </param>
		/// <param name="args"> The formatter parameters; the width and the optional padding character. </param>
		/// <returns> The formatted string. </returns>
		public override String Format(String input, params String[] args)
		{
			// args must not be null here; only its length is checked.
			if (args.Length < 1)
				throw new RSBException(LA.hn(this), "You must set at least one parameter.");
			Char fillChar = ' '; // default
			if (args.Length > 1)
				fillChar = args[1][0];
			// A width that does not parse falls back to 0, which leaves the input unchanged.
			Int32 width = LA.LQ(args[0], 0);
			// The sign of the width picks the side: positive pads on the right, negative pads on
			// the left. For input "ab" and width -5 the result is three fill characters followed
			// by "ab".
			Int32 absWidth = Math.Abs(width);
			String retval;
			// Input as long as or longer than the width is returned unchanged, never truncated.
			if (input.Length < absWidth)
			{
				Int32 nfills = absWidth - input.Length;
				String fills = "";
				for (int i = 0; i < nfills; i++)
					fills = fills + fillChar;
				retval = width >= 0 ? input + fills : fills + input;
			}
			else
			{
				retval = input;
			}
			
			return retval;
		}
	}

	/*  <remarks> "[rss:attr | just] 
	    Justifies the string."
	    </remarks>
	*/

	internal class JBX : JBY
	{
	}
}
