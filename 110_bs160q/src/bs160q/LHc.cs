/*
 * Subtracts the first parameter, or 1 when pc is null or empty, from the attribute value and
 * returns the difference through LBL.BC.
 */
namespace bs160q {
	internal class LHc : LBc, Ze {
		public string fx() {
			string tq = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "([value])]' desc='Returns the difference between the numeric attribute value and the value specified by the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to subtract the attribute value by.' default='1' /><output desc='Result of subtracting the specified parameter value from the attribute value .'/></rsb:info>";
			return tq;
		}
		public override string sQ(string val, string[] pc) {
			double dsub = 1;
			if (pc!=null && pc.Length>0)
				dsub = LBL.A(pc[0], 1d);
			// Operand order matters: an attribute value of 10 with parameter 4 produces 6, not -4,
			// before LBL.BC.
			string rtf = LBL.BC((LBL.A(val, 0d)-dsub));
			return rtf;
		}
	}
}
