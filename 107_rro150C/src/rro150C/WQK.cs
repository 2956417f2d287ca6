/*
 * Replaces each tab in the attribute value with a fixed run of spaces whose length comes from
 * WIS.r on the first parameter, eight when there is none.
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// String Formatter
	internal class WQK : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | extendtabs([integer_width])]' desc='Replaces all tab characters found in the attribute value with spaces. If the tab size specified by the parameter is not given, a default tab size of 8 characters is used.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width' desc='The optional tab width, defaults to 8 if not specified.' default='8' /><output desc='The original string value with tabs replaced by space characters.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			int defaultTabWidth = 8;
			if(p != null && p.Length > 0)
				defaultTabWidth = WIS.r(p[0], 8);
			// Every tab becomes the same run, whatever its column, so "a\tb" with width 4 gives "a
			// b" and not padding to a tab stop; a width of zero or less builds an empty run and
			// just removes the tabs.
			string tab = "";
			for (int i = 0; i < defaultTabWidth; i++) {
				tab += " ";
			} // end for
			return attrValue.Replace("\t", tab);
		} // end OB
	} // end class
} // end namespace
