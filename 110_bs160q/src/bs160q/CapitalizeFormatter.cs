/*
 * Uppercases the first character of the attribute value when that character is a letter. The rest
 * of the value comes from Lja.O(value, 1).
 */
using System;

namespace bs160q
{
	internal class CapitalizeFormatter : SingleValueFormatter, Ze
	{
		public string fx()
		{
			string text = string.Concat(new string[]
			{
				"<rsb:info title='[rss:attr | ",
				"capitalize",
				"()]' desc='Returns the original attribute value with only its first character capitalized.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The attribute value with its first letter capitalized.'/></rsb:info>"
			});
			return text;
		}

		public override string sQ(string value, string[] parameters)
		{
			string text;
			if (LBL.BH(value))
			{
				text = "";
			}
			else
			{
				// A first character that is not a letter, such as a digit, is kept exactly as it
				// is.
				char c = value[0];
				if (char.IsLetter(c))
				{
					c = char.ToUpper(c);
				}
				text = c + Lja.O(value, 1);
			}
			return text;
		}
	}
}
