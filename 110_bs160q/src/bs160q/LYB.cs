/*
 * Returns the caller's iflower string (first parameter, default "true") or ifnotlower (second,
 * default "false") after a character scan of the attribute value; each parameter can be omitted
 * independently.
 */
using System;

namespace bs160q {
	internal class LYB : LBc, Ze {
		public string fx() {
			string tq = "<rsb:info title='[rss:attr | islower([iflower][, ifnotlower])]'desc='Returns true (or iflower) if all letters in the attribute value are lowercase and there is at least one character that is a letter, false (or ifnotlower) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='iflower' desc='The optional value returned if the attribute value is lowercase.' default= 'true' /><input name='ifnotlower' desc='The optional value returned if the attribute value is not lowercase.' default= 'false' /><output desc='The string true/false or iflower/ifnotlower as described.'/></rsb:info>";
			return tq;
		}
		public override string sQ(string val, string[] pc) {
			string iflower = pc!=null && pc.Length>0 ? pc[0] : "true";
			string ifnotlower = pc!=null && pc.Length>1 ? pc[1] : "false";
			string rtf;
			// When LBL.BH(val) holds, the scan is skipped and ifnotlower is returned at once.
			if (LBL.BH(val))
				rtf = ifnotlower;
			else {
				bool hasLetter = false;
				for(int ii=0; ii<val.Length; ii++) {
					char ch = val[ii];
					// Only the letters must be lowercase: "abc1" or "a b" yields iflower; at
					// least one letter is required.
					if (!Char.IsLetter(ch)) continue;
					hasLetter = true;
					// Letters without case, such as CJK ideographs, pass Char.IsLetter but fail
					// Char.IsLower, so they also end the scan with ifnotlower.
					if (!Char.IsLower(ch)) {
						rtf = ifnotlower;
						return rtf;
					}
				}
				rtf = hasLetter ? iflower : ifnotlower;
			}
			return rtf;
		}
	}
}
