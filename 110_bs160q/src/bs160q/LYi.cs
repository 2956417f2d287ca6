/*
 * Left-justifies the attribute value. The required first parameter sets the total width, and the
 * optional second supplies the fill character, a space by default. Values already at least that
 * wide are returned unchanged and never truncated.
 */
using System;

namespace bs160q {
	internal class LYi : LBc, Ze {
		public string fx() {
			string tq = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "(integer_width[, character])]' desc='Returns the attribute value left-justified in a string of length specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. The default is a space.' default=' ' /><output desc='The string left justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/></rsb:info>";
			return tq;
		}
		public override string sQ(string val, string[] pc) {
			if (pc.Length < 1)
				throw new Lva(LBL.gV(this), "You must set at least one parameter.");
			char fillchar = ' ';
			if (pc.Length > 1) {
				// Only the first character of the second parameter is used, so "*-" pads with '*'.
				fillchar = pc[1][0];
			}
			int length = LBL.w(pc[0], 0);
			string rtf;
			if (val.Length < length) {
				// Example: val "ab", width 5 and fill '*' give count 3, so the result is "ab***".
				int count = length-val.Length;
				string fill = "";
				for(int cnt=0; cnt<count; cnt++) {
					fill = fill + fillchar;
				}
				rtf = val + fill;
			} else {
				rtf = val;
			}
			return rtf;
		}
	}
}
