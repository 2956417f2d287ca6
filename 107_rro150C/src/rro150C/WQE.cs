/*
 * Returns the directory part of the path in the attribute value, first as WIS.n gives it. Only if
 * that call throws does the code cut the value at its last backslash or slash itself.
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// Path Formatter
	internal class WQE : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "()]' desc='Returns the directory name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The directory name.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			if(WIS.dl(attrValue))
				return "";
			try {
				return WIS.n(attrValue);
			} catch(System.Exception) {
			} // try
			// Max keeps whichever separator comes later, so "a/b\c" gives "a/b"; with no separator
			// the whole value stays.
			int p2 = Math.Max(attrValue.LastIndexOf("\\"), attrValue.LastIndexOf("/"));
			String trimmed = attrValue;
			if(p2 >= 0)
				trimmed = attrValue.Substring(0, p2);
			// A remainder of "." or ".." is returned as the empty string.
			if(trimmed.Equals("..") || trimmed.Equals(".")) {
				return "";
			}
			return trimmed;
		} // end OB
	} // end class
} // end namespace
