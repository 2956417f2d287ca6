using System;

using MelmeTro;

namespace dwo240f
{
	/*  <remarks> "[rss:attr | lsplit(delimiter, integer_index)] 
	    Splits the string represented by the attribute value into tokens delimited by the first parameter and returns the token at the index specified by the second parameter; counts from the left."
	    </remarks>
	*/

	internal class JNs : JEP, RSBFormatter
  	{
		/// <summary> Obtains human-readable information about the formatter. </summary>
		public String Info()
		{
			String info = "<rsb:info title='[rss:attr | " + LA.hn(this) + "(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited by the first parameter and returns the token at the index specified by the second parameter; counts from the left.'>"
+"<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
+"<input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' />"
+"<input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' />"
+"<output desc='The requested token.'/>"
+"</rsb:info>"; return info;
		}

		/// <summary> Formats the input string with a series of transformations. </summary>
		/// <remarks> This method takes a sequence of formatters to apply to the input. It sequentially applies each formatter to the input passing in the extra arguments listed after it. </remarks>
		/// <param name="input"> The input string. </param>
		/// <param name="args"> The formatter parameters; the delimiter and the index of the requested token. </param>
		/// <returns> The formatted string. </returns>
		public override String Format(String input, params String[] args)
		{
			// args must not be null here; only its length is checked.
			if (args.Length < 2)
				throw new RSBException(LA.hn(this), "You must set two parameters.");
			// A missing or unparsable index defaults to 1, the first token.
			Int32 index = LA.LQ(args[1], 1);
			// Index 0 and empty input both give an empty string, since indexes count from 1.
			if (index == 0 || LA.Gh(input))
			{
				return "";
			}
			// An empty delimiter falls back to a single space.
			String delimz = (LA.Gh(args[0])) ? " " : args[0];
			String[] splitsz = LA.oj(input, false, delimz);
			Int32 length = splitsz.Length;
			// Positive indexes are one-based from the left, so with tokens a,b,c an index of 2
			// returns b.
			if (index >= 1 && index <= length)
			{
				index--;
			}
			else if (index < 0 && (length + index) >= 0)
			{
				index = length + index;
			}
			else
			{
				// Any index outside the token range returns an empty string rather than throwing.
				return "";
			}
			return splitsz[index];
		}
	}

	/*  <remarks> "[rss:attr | match(pattern[, index][, option])] 
	    Searches the string represented by the attribute value for an occurrence of the regular expression supplied in the pattern parameter. Returns the first match if index value is not specified otherwise returns the numbered match."
	    </remarks>
	*/

	internal class JNg : JEP, RSBFormatter
  	{
		/// <summary> Obtains human-readable information about the formatter. </summary>
		public String Info()
		{
			String info = "<rsb:info title='[rss:attr | " + LA.hn(this) + "(pattern[, index][, option])]' desc='Searches the string represented by the attribute value for an occurrence of the regular expression supplied in the pattern parameter.'>"
+"<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
+"<input name='pattern' desc='The regular expression pattern to match.' required='true' />"
+"<input name='index'   desc='The optional numbered index of the match to return. The default is 0.' default='0'/>"
+"<input name='option'  desc='The optional comma-separated list of regular expression options. Some of the commonly used options are IgnoreCase, Multiline, Singleline, and IgnorePatternWhitespace.' default='' />"
+"<input name='group'   desc='The named group of the match to return.  Only valid if a name is provided in the regex.  Setting this value to \\'all\\' will return a comma-seperated list of all group matches in the specified index.' />"
+"<output                     desc='The result of the regular expression match.'/>"
+"</rsb:info>"; return info;
		}
		/// <summary>Extracts the group or groups from a given regex.</summary>
		/// <param name="m">Regex match object.</param>
		/// <param name="group">The group or groups to extract from match.</param>
		/// <returns>The string value in the regex group.</returns>
		private String ExtractGroup(System.Text.RegularExpressions.Match m, String group)
		{
				// With no group named, the whole matched text is returned.
				if (LA.Gh(group))
				{
					return m.Value;
				}
				else if (LA.NE(group, "all"))
				{
					//Add all group names and groups into a comma sepereated list.
					Int32 i = m.Groups.Count;
					JqO l = new JqO();
					for (int j = 0; j < i; j++)
					{
						l.Pu(m.Groups[j].Value);

						// The comma is added only between groups, so three groups give "g0,g1,g2"
						// with no trailing comma. Group 0 is the whole match.
						if (j < (i - 1))
						{
							l.Pu(',');
						}
					}
					return l.ToString();
				}
				else
				{
					//Generally a numeric string is passed in, so we try to convert it to an integer.
					if (LA.hM(group))
					{
						Int32 n = LA.LQ(group, 0);
						return m.Groups[n].Value;
					}
					return m.Groups[group].Value;
				}
		}
		/// <summary> Formats the input string with a series of transformations. </summary>
		/// <remarks> This method takes a sequence of formatters to apply to the input. It sequentially applies each formatter to the input passing in the extra arguments listed after it. </remarks>
		/// <param name="input"> The input string. </param>
		/// <param name="args"> The formatter parameters; pattern and options to match on and the resulting index hit. </param>
		/// <returns> The formatted string. </returns>
		public override String Format(String input, params String[] args)
		{
			if (args.Length < 1)
				throw new RSBException(LA.hn(this), "You must set at least one parameter.");
			
			// Empty or missing input is returned as it is, without running the pattern.
			if (LA.Gh(input))
				return input;

			// An empty pattern yields an empty string instead of matching everywhere.
			if (LA.Gh(args[0]))
				return "";

			// -1 marks that no index was given, so only the first match is searched. An unparsable
			// given index becomes 0, which gives the same first match through the full match list.
			Int32 index = -1;
			if (args.Length > 1)
				index = LA.LQ(args[1], 0);

			System.Text.RegularExpressions.RegexOptions regOpt = System.Text.RegularExpressions.RegexOptions.None;
			if (args.Length > 2)
			{
				// Options are found by substring test on the lowercased text, so separators and
				// case do not matter. Note that "singleline" also holds no "multiline", so each
				// test is independent.
				String opt = args[2].ToLower();
				if (opt.IndexOf("singleline") >= 0)
					regOpt = regOpt | System.Text.RegularExpressions.RegexOptions.Singleline;
				if (opt.IndexOf("multiline") >= 0)
					regOpt = regOpt | System.Text.RegularExpressions.RegexOptions.Multiline;
				if (opt.IndexOf("ignorecase") >= 0)
					regOpt = regOpt | System.Text.RegularExpressions.RegexOptions.IgnoreCase;
				if (opt.IndexOf("ignorepatternwhitespace") >= 0)
					regOpt = regOpt | System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace;
			}

			String groupName = null;
			if (args.Length > 3)
			{
				groupName = args[3];
			}

			String retval;
			// Without an index a single Match call is enough; a failed match yields an empty value
			// from the match object.
			if (index < 0)
			{
				retval = ExtractGroup(System.Text.RegularExpressions.Regex.Match(input, args[0], regOpt),groupName);
			}
			else
			{
				System.Text.RegularExpressions.Regex matcher = new System.Text.RegularExpressions.Regex(args[0], regOpt);
				System.Text.RegularExpressions.MatchCollection matches = matcher.Matches(input);

				// An index past the last match returns an empty string.
				if (index >= matches.Count)
				{
					retval = "";
				}
				else
				{
					retval = ExtractGroup(matches[index],groupName);
				}
			}
			return retval;
		}
	}

	/*  <remarks> "[rss:attr | mathadd(value)]
	    Returns the sum of the numeric attribute value and the specified parameter.."
	    </remarks>
	*/

	internal class JND : JET
	{
	}

	/*  <remarks> "[rss:attr | modulus(value)]
	    Returns the remainder of the numeric attribute value divided by the specified parameter."
	    </remarks>
	*/

	internal class JNJ : JEP, RSBFormatter
  	{
		/// <summary> Obtains human-readable information about the formatter. </summary>
		public String Info()
		{
			String info = "<rsb:info title='[rss:attr | " + LA.hn(this) + "(value)]' desc='Returns the modulus of the numeric attribute value divided by the specified parameter value.'>"
+"<ns prefix=Math             name=http://www.melmetro.com/formatters/math />"
+"<input name='value' desc='The number to divide the attribute value by.' required='true' />"
+"<output desc='The modulus of the attribute value divided by the specified parameter.'/>"
+"</rsb:info>"; return info;
		}

		/// <summary> Formats the input string with a series of transformations. </summary>
		/// <remarks> This method takes a sequence of formatters to apply to the input. It sequentially applies each formatter to the input passing in the extra arguments listed after it. </remarks>
		/// <param name="input"> The input string. </param>
		/// <param name="args"> The formatter parameters; 'value' numeric to divide the attribute by. </param>
		/// <returns> The formatted string. </returns>
		public override String Format(String input, params String[] args)
		{
			// args must not be null here; only its length is checked.
			Boolean hasValue = args.Length >= 1;
			if (hasValue == false) throw new RSBException(LA.hn(this), "You must set one parameter.");
			// The left side and the divisor are converted with different fallbacks, so an
			// unparsable divisor does not fall back to the same value as an unparsable attribute.
			Lf left = JLP.U(input, Lf.s);
			Lf right = JLP.U(args[0], Lf.aut);
			// The remainder is computed by the numeric helper and turned back into text by the
			// same converter family.
			String retval = JLP.v(left.R(right));
			return retval;
		}
	}

	/*  <remarks> "[rss:attr | mathmod(value)]
	    Returns the remainder of the numeric attribute value divided by the specified parameter."
	    </remarks>
	*/

	internal class JNV : JNJ
	{
	}
}
