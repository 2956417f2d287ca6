using System;
using rro150C;
using WanEA;

namespace rro150C {
	// HTML Formatter
	internal class WQH : WIN, Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | escapecharacter(toescape, escapewith)]' desc='Escapes toescape with escapewith.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='toescape' desc='The character to escape.' required='true' /><input name='escapewith' desc='The character to escape the character.' required='true' /><output desc='The escaped string.'/></rsb:info>";
			return myFormatString;
		} // end jD

		/// <summary>
		/// Only the first character of each parameter is used.
		/// </summary>
		public override string OB(string attrValue, string[] p) {
			if(p.Length < 2) throw new CodedException(WIS.Px(this), "You passed an incorrect number of arguments to " + WIS.Px(this));
			if(p[0].Length <= 0 || p[1].Length <= 0) throw new CodedException(WIS.Px(this), "You passed incorrect arguments to " + WIS.Px(this));
			String ret = "";

			char toescape = p[0][0];
			char escapewith = p[1][0];

			for (int i=0; i<attrValue.Length; i++) {
				// A doubled toescape is read as already escaped and kept as one character, or as two
				// when escapewith is toescape. A lone one, including a trailing one, gets escapewith
				// in front of it.
				if (attrValue[i] == toescape) {
					if (i+1 < attrValue.Length) {
						if(attrValue[i+1] != toescape) {
							ret+=escapewith;
							ret+=attrValue[i];
						} else {
							ret+=attrValue[i];
							if (escapewith == toescape) {
								ret+=attrValue[i+1];
							}
							i++;
						} // end if
					} else { // end if
						ret+=escapewith;
						ret+=attrValue[i];
					} // end if
				} else {
					ret+=attrValue[i];
				} // end if
			} // end for
			return ret;
		} // end OB
	} // end class
} // end namespace
