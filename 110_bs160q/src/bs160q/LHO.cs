/*
 * Rounds the attribute value to cnt decimal places by scaling with 10^cnt, applying Math.Round and
 * scaling back; cnt comes from the first parameter or defaults to 2.
 */
using System;

namespace bs160q {
	internal class LHO : LBc, Ze {
		public string fx() {
			string tq = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "([integer_value])]' desc='Returns the numeric attribute value rounded to the number of decimal places specified by the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional number of decimal places. Default is 2.' default='2' /><output desc='Result of rounding the attribute value to the specified number of decimal places.'/></rsb:info>";
			return tq;
		}
		public override string sQ(string val, string[] pc) {
			int cnt = 2;
			if (pc!=null && pc.Length>0)
				cnt = LBL.w(pc[0], 2);
			double dval = LBL.A(val, 0d);
			dval *= Math.Pow(10.0, (double)cnt);
			// Math.Round rounds halves to even: 1.125 with cnt 2 scales to 112.5, rounds to 112
			// and divides back to 1.12.
			dval = Math.Round(dval);
			dval /= Math.Pow(10.0, (double)cnt);
			string rtf = LBL.BC(dval);
			return rtf;
		}
	}
}
