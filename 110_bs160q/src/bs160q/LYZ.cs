/*
 * Returns the remainder of the attribute value divided by the first parameter, which is required;
 * passing no parameter throws Lva.
 */
using System;

namespace bs160q {
	internal class LYZ : LBc, Ze {
		public string fx() {
			string tq = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "(value)]' desc='Returns the modulus of the numeric attribute value divided by the specified parameter value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The number to divide the attribute value by.' required='true' /><output desc='The modulus of the attribute value divided by the specified parameter.'/></rsb:info>";
			return tq;
		}
		public override string sQ(string val, string[] pc) {
			if (pc.Length < 1)
				throw new Lva(LBL.gV(this), "You must set one parameter.");
			// C# % on doubles keeps the dividend's sign, so -7 % 3 is -1, and any x % 0 is NaN.
			string rtf = LBL.BC((LBL.A(val, 0d)%LBL.A(pc[0], 1d)));
			return rtf;
		}
	}
}
