/*
 * Capitalizes the first letter of each word in the attribute value, where a new word starts after
 * a space, period, double quote, carriage return or line feed. fx supplies the descriptor markup.
 */
using System;

namespace bs160q
{
	internal class CapitalizeAllFormatter : SingleValueFormatter, Ze
	{
		public string fx()
		{
			string text = string.Concat(new string[]
			{
				"<rsb:info title='[rss:attr | ",
				"capitalizeall",
				"()]' desc='Returns the original attribute value with the first character of all words capitalized.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The attribute value with the first letter of all words capitalized.'/></rsb:info>"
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
				Lme stringBuilder = new Lme();
				char[] array = value.ToCharArray();
				// The flag starts set, so the first letter of the value is uppercased. A
				// non-letter does not clear the flag, so in 1st the s is uppercased.
				bool flag = true;
				for (int i = 0; i < array.Length; i++)
				{
					char c = array[i];
					if (flag && char.IsLetter(c))
					{
						stringBuilder.GW(char.ToUpper(c));
						flag = false;
					}
					else
					{
						stringBuilder.GW(c);
					}
					// The reset happens after the current character is handled. In a b.c, each of
					// a, b and c is uppercased.
					if (c == ' ' || c == '.' || c == '"' || c == '\r' || c == '\n')
					{
						flag = true;
					}
				}
				text = stringBuilder.ToString();
			}
			return text;
		}
	}
}
