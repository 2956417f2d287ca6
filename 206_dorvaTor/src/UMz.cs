/*
 * Passes RP and GG straight to a UPJ instance, so both return exactly what UPJ computes.
 */
using dorvaTor;

namespace dorvaTor {
	internal class UMz : Pn {
		private UPJ evaluator = new UPJ();
        public UMz() { }


		public override UBF<string> RP() {
			UBF<string> col = evaluator.RP();
			return col;
		}
		
		public override string GG(string key, cM objs) {
			string val = evaluator.GG(key, objs);
			return val;
		}
		
	}
}
