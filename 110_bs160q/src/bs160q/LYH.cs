/*
 * Passes the attribute value to LBL.BS and returns its result unchanged; pc is ignored, and fx
 * returns the descriptive markup for this formatter.
 */
using System;

namespace bs160q {
	internal class LYH : LBc, Ze {
		public string fx() {
			string tq = "<rsb:info title='[rss:attr | jsonescape()]' desc='Converts the attribute value to a JSON-escaped, single-line string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A JSON-escaped version of the attribute value.'/></rsb:info>";
			return tq;
		}
		public override string sQ(string val, string[] pc) {
			string rtf = LBL.BS(val);
			return rtf;
		}
	}
}
