/*
 * Returns ifupper (first parameter, default "true") or ifnotupper (second, default "false") after
 * scanning the attribute value, so callers can substitute any pair of strings for the boolean
 * result.
 */
using System;

namespace bs160q {
	internal class LYF : LBc, Ze {
		public string fx() {
			string tq = "<rsb:info title='[rss:attr | isupper([ifupper][, ifnotupper])]'desc='Returns true (or ifupper) if all letters in the attribute value are uppercase and there is at least one character that is a letter, false (or ifnotupper) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='ifupper' desc='The optional value returned if the attribute value is uppercase.' default= 'true' /><input name='ifnotupper' desc='The optional value returned if the attribute value is not uppercase.' default= 'false' /><output desc='The string true/false or ifupper/ifnotupper as described.'/></rsb:info>";
			return tq;
		}
		public override string sQ(string val, string[] pc) {
			string ifupper = pc!=null && pc.Length>0 ? pc[0] : "true";
			string ifnotupper = pc!=null && pc.Length>1 ? pc[1] : "false";
			string rtf;
			// The scan runs only when LBL.BH(val) is false; otherwise ifnotupper comes back
			// immediately.
			if (LBL.BH(val))
				rtf = ifnotupper;
			else {
				bool hasLetter = false;
				for(int ii=0; ii<val.Length; ii++) {
					char ch = val[ii];
					// Only letters are tested, so "ABC1" yields ifupper; at least one letter is
					// required.
					if (!Char.IsLetter(ch)) continue;
					hasLetter = true;
					// The first letter that is not uppercase, such as the 'b' in "AbC", ends the
					// scan; caseless letters fail Char.IsUpper as well.
					if (!Char.IsUpper(ch)) {
						rtf = ifnotupper;
						return rtf;
					}
				}
				rtf = hasLetter ? ifupper : ifnotupper;
			}
			return rtf;
		}
	}
}
