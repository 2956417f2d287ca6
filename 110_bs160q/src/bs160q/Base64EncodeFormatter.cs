/*
 * Base64-encodes the attribute value through LBL.BN. fx supplies the descriptor markup.
 */
using System;

namespace bs160q
{
	internal class Base64EncodeFormatter : SingleValueFormatter, Ze
	{
		public string fx()
		{
			string text = string.Concat(new string[]
			{
				"<rsb:info title = '[rss:attr | ",
				"base64encode",
				"()]' desc='Converts the attribute value to a base 64 encoded string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The result of base 64 encoding.'/></rsb:info>"
			});
			return text;
		}

		public override string sQ(string value, string[] parameters)
		{
			string fromAttribute;
			// When LBL.BH holds for the value, the result is an empty string and LBL.BN is not
			// called.
			if (LBL.BH(value))
			{
				fromAttribute = "";
			}
			else
			{
				fromAttribute = LBL.BN(value);
			}
			return fromAttribute;
		}
	}
}
