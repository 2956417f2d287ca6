/*
 * Forwards both overrides, LG and PS, unchanged to one cTO instance created at construction.
 */
namespace dno150L {
	internal class cTk : dE {
		private cTO inner = null;

		public cTk() {
			inner = new cTO();
		}

		public override ckX<string> LG() {
			ckX<string> result = inner.LG();
			return result;
		}

		public override string PS(string a, hv b) {
			string RVal = inner.PS(a, b);
			return RVal;
		}
	}
}
