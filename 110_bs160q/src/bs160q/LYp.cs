/*
 * Compares the attribute value numerically with the required first parameter. It returns ifless
 * (second parameter, default "true") when the value is strictly smaller, otherwise ifnotless
 * (third, default "false"). Passing no parameter throws Lva.
 */
using System;

namespace bs160q {
	internal class LYp : LBc, Ze {
		public string fx() {
			string tq = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "(value[, ifless][, ifnotless])]' desc='Returns true (or ifless) if the attribute value is less than the parameter value, false (or ifnotless) otherwise.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifless'    desc='The optional value returned if the attribute value is less than the parameter value.' default='true'  /><input name='ifnotless' desc='The optional value returned if the attribute value is not less than the parameter value.' default='false' /><output desc='The string true/false or ifless/ifnotless as described.'/></rsb:info>";
			return tq;
		}
		public override string sQ(string val, string[] pc) {
			if (pc.Length < 1)
				throw new Lva(LBL.gV(this), "You must set one parameter.");
			double dval = LBL.A(val, 0d);
			double param = LBL.A(pc[0], 0d);
			string ifless = pc!=null && pc.Length>1 ? pc[1] : "true";
			string ifnotless = pc!=null && pc.Length>2 ? pc[2] : "false";
			// The comparison is strict: equal numbers such as 5 and 5 yield ifnotless, while 3
			// against 5 yields ifless; both sides pass 0 as LBL.A's fallback argument.
			string rtf = dval < param ? ifless : ifnotless;
			return rtf;
		}
	}
}
