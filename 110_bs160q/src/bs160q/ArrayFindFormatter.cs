/*
 * Finds a string in a multi-valued attribute. It implements Ze directly instead of deriving from a
 * single-value base class, so sQ receives the whole values array and returns a 1-based position
 * formatted by LBL.BJ.
 */
using System;

namespace bs160q
{
	internal class ArrayFindFormatter : Ze
	{
		public string fx()
		{
			string text = string.Concat(new string[]
			{
				"<rsb:info title='[rss:attr | ",
				"arrayfind",
				"(substring)]' desc='Returns the index at which the string is found in the attribute array. The index is 1 based.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='searchstring' desc='The string to search for in the original value.' required='true' /><output desc='The index at which the string is found.  If the string is not found, -1 is returned.'/></rsb:info>"
			});
			return text;
		}

		public string sQ(string[] values, string[] parameters)
		{
			if (parameters.Length < 1)
			{
				throw new Lva(LBL.gV(this), "You must set one parameter.");
			}
			// The match is an exact, case-sensitive string.Equals, and null entries are skipped.
			// The first hit wins: values x, y, y searched for y give 2, and no hit gives -1.
			for (int i = 0; i < values.Length; i++)
			{
				if (values[i] != null && values[i].Equals(parameters[0]))
				{
					return LBL.BJ(i + 1);
				}
			}
			return LBL.BJ(-1);
		}
	}
}
