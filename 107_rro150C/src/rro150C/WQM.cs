/*
 * Counts the occurrences of the first parameter inside the attribute value and returns the count
 * as text through WIS.dm.
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// String Formatter
	internal class WQM : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | count(substring)]' desc='Returns the number of occurrences in the attribute value of a substring specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The substring to search for in the attribute value.' required='true' /><output desc='The number of occurrences of the substring.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			if(p.Length < 1)
				throw new CodedException(WIS.Px(this), "You must set at least one parameter.");
			string count = p[0];
			int i = 0;
			int j = 0;
			// Each search resumes just past the previous match, so matches never overlap: "aaaa"
			// with "aa" counts 2, and "aaa" counts 1; if WIS.dl holds for the substring the loop
			// is skipped and 0 is returned.
			while(!WIS.dl(count) && (j = attrValue.IndexOf(count, j)) != -1) {
				j += p[0].Length;
				i++;
			}
			return WIS.dm(i);
		} // end OB
	} // end class
} // end namespace
