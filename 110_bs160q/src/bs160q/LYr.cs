/*
 * Returns ifleap (first parameter, default "true") or ifnotleap (second, default "false"),
 * depending on Lpt.J for the year taken from the attribute value.
 */
namespace bs160q {
	internal class LYr : LBc, Ze {
		public string fx() {
			string tq = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "([ifleap][, ifnotleap])]' desc='Returns true (or ifleap) if the 4-digit year represented by the attribute value is a leap year, false (or ifnotleap) otherwise.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='ifleap'    desc='The optional value returned if the attribute value is a leap year.' default='true'  /><input name='ifnotleap' desc='The optional value returned if the attribute value is not a leap year.' default='false' /><output desc='True (or ifleap) if the year is leap. False (or ifnotleap) otherwise.' /></rsb:info>";
			return tq;
		}
		public override string sQ(string val, string[] pc) {
			string ifleap = pc!=null && pc.Length>0 ? pc[0] : "true";
			string ifnotleap = pc!=null && pc.Length>1 ? pc[1] : "false";
			string rtf;

			// When LBL.BH(val) holds, Lpt.J is not consulted and ifnotleap is returned.
			if (LBL.BH(val)) {
				rtf = ifnotleap;
			} else {
				// The year comes from LBL.w with 1 as its fallback argument, and that integer
				// alone decides the outcome through Lpt.J.
				int year = LBL.w(val, 1);
				rtf = Lpt.J(year) ? ifleap : ifnotleap;
			}
			return rtf;
		}
	}
}
