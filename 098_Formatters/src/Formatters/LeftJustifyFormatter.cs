/*
 * Pads the attribute value on the right with a fill character up to a requested width; values
 * already at or beyond that width come back unchanged.
 */
namespace Formatters
{
	using System;
	
	internal class LeftJustifyFormatter : FormatterBase, IFormatter
	{
		public string GetDocumentation()
		{
			string r = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "(integer_width[, character])]' desc='Returns the attribute value left-justified in a string of length specified by the first parameter. " + "Padding is done using the fillchar specified by the second parameter.'" + ">" + "<ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. The default is a space.' default=' ' /><output desc='The string left justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/></rsb:info>";
			
			return r;
		}
		public override string Evaluate(string a, string[] b)
		{
			if (!(((b.Length >= 1))))
			{
				throw new ConfigException(HttpUtil.pL(this), "You must set at least one parameter.");
			}

			char chr = ' ';
			
			// A second parameter supplies the fill character and only its first character is used,
			// so "-=" pads with '-'; without it the fill is a space.
			if (!(((b.Length <= 1))))
			{
				chr = b[1][0];
			}
			
			int width = HttpUtil.P(b[0], 0);
			
			// If HttpUtil.P gives 5, "ab" with '.' gets a three-character pad and becomes "ab...",
			// while "abcdef" is returned as is.
			if (!(((a.Length >= width))))
			{
				int padwidth = width - a.Length;
				
				string pad = "";
				
				for (int i = 0; i < padwidth; ++i)
				{
					pad += chr;
				}
				
				return a + pad;
			}

			return a;
		}
	}
}
