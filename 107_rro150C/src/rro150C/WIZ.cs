/*
 * Centers the attribute value in a field of the width given by the first parameter, padding with
 * the first character of the second parameter or a space, while jD returns the XML description of
 * those inputs.
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// String Formatter
	internal class WIZ : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | center(integer_width[, character])]' desc='Returns the attribute value centered in a string of width specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. If not specified this defaults to a space.' default=' ' /><output desc='The centered string.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			if(p.Length < 1)
				throw new CodedException(WIS.Px(this), "You must set one parameter.");
			char character = ' ';
			if(p.Length > 1)
				character = p[1][0];
			long finalWidth = WIS.r(p[0], 0);
			// A value already at least finalWidth long comes back unchanged, so this never
			// truncates.
			if(attrValue.Length < finalWidth) {
				string pad = "";
				long len = finalWidth - attrValue.Length;
				for(int i = 0; i < (len/2); i++) {
					pad = pad + character;
				} // end for
				// An odd shortfall puts the extra fill character on the left: width 7 and "ab"
				// give len 5, so two characters go on each side plus one more on the left.
				attrValue = pad + ((len-(len/2)) == (len/2)?"":character+"") + attrValue + pad;
			} // end if
			return attrValue;
		} // end OB
	} // end class
} // end namespace
