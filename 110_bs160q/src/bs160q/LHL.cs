/*
 * Raises the attribute value to a power: sQ takes the exponent from the first parameter, or 2 when
 * pc is null or empty, and returns Math.Pow's result through LBL.BC, while fx returns the
 * descriptive markup.
 */
using System;

namespace bs160q {
	internal class LHL : LBc, Ze {
		public string fx() {
			string tq = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "([value])]' desc='Returns the numeric attribute value raised to the power specified by the parameter value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional power to raise the attribute value to. Default is 2.' default='2' /><output desc='Result of raising the attribute value to the specified power.'/></rsb:info>";
			return tq;
		}
		public override string sQ(string val, string[] pc) {
			double powr = 2;
			if (pc!=null && pc.Length>0)
				powr = LBL.A(pc[0], 2d);
			string rtf = LBL.BC(Math.Pow(LBL.A(val, 0d), powr));
			return rtf;
		}
	}
}
