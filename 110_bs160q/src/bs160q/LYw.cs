/*
 * Returns one token of the attribute value, split by the first parameter's delimiter and chosen by
 * the second parameter's 1-based index; negative indexes count from the end. Both parameters are
 * required, and index 0 or any index outside the token list yields empty text.
 */
using System;

namespace bs160q {
	internal class LYw : LBc, Ze {
		public string fx() {
			string tq = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited by the first parameter and returns the token at the index specified by the second parameter; counts from the left.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' /><input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' /><output desc='The requested token.'/></rsb:info>";
			return tq;
		}
		public override string sQ(string val, string[] pc) {
			if (pc.Length < 2)
				throw new Lva(LBL.gV(this), "You must set two parameters.");
			int index = LBL.w(pc[1], 1);
			string rtf;
			if (index == 0 || LBL.BH(val))
				rtf = "";
			else {
				// A delimiter for which LBL.BH holds falls back to a single space.
				string delim = LBL.BH(pc[0]) ? " " : pc[0];
				string[] tokens = LBL.Y(val, false, delim);
				int count = tokens.Length;
				// With three tokens, index 2 gives tokens[1], -1 gives tokens[2] and -3 gives
				// tokens[0], while 4 or -4 give empty text.
				if (index >= 1 && index <= count)
					rtf = tokens[index-1];
				else if (index < 0 && (count+index) >= 0)
					rtf = tokens[count+index];
				else
					rtf = "";
			}
			return rtf;
		}
	}
}
