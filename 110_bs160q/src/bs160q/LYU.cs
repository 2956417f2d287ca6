/*
 * Returns ifspace (first parameter, default "true") only when every character of the attribute
 * value is white space, and ifnotspace (second, default "false") otherwise, including when
 * LBL.BH(val) holds.
 */
using System;

namespace bs160q {
	internal class LYU : LBc, Ze {
		public string fx() {
			string tq = "<rsb:info title='[rss:attr | isspace([ifspace][, ifnotspace])]' desc='Return true (or ifspace) if there are only white-space characters in the attribute value and there is at least one character, false (or ifnotspace) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='ifspace' desc='The optional value returned if the attribute value is a space.' default= 'true' /><input name='ifnotspace' desc='The optional value returned if the attribute value is not a space.' default= 'false' /><output desc='The string true/false or ifspace/ifnotspace as described.'/></rsb:info>";
			return tq;
		}
		public override string sQ(string val, string[] pc) {
			string ifspace = pc!=null && pc.Length>0 ? pc[0] : "true";
			string ifnotspace = pc!=null && pc.Length>1 ? pc[1] : "false";
			string rtf;
			if (LBL.BH(val))
				rtf = ifnotspace;
			else {
				for(int ii=0; ii<val.Length; ii++) {
					char ch = val[ii];
					// Char.IsWhiteSpace also accepts tabs, line breaks and Unicode spaces, so "
					// \t\n" yields ifspace; the first other character, such as the 'x' in " x ",
					// returns ifnotspace at once.
					if (!Char.IsWhiteSpace(ch)) {
						rtf = ifnotspace;
						return rtf;
					}
				}
				rtf = ifspace;
			}
			return rtf;
		}
	}
}
