/*
 * Carries mutable state as fields; four predicates report whether either index of a pair has moved
 * off its -1 default.
 */
namespace rfo220k {
	internal sealed class HUD {
		internal string cpm = "xml";
		internal int I = -1, M = -1, o = -1, C = -1, r = -1, S = -1, H = -1, t = -1;
		internal string g = "", k = "";
		private string m = "";
		internal string[] J;
		internal bool v = true, N = false, cpn = false, j = false, cpo = false, cpp = false, i = false, cpq = false, d = false;
		internal string E;
		internal string[] h = new string[0], cpr = new string[0], cps = new string[0];

		internal bool VN() {
			// Unlike the other predicates, a set index is not enough: I = 0 with i false still
			// returns false.
			return (I > -1 || M > -1) && i;
		}

		internal bool Vj() {
			return o > -1 || C > -1;
		}

		internal bool VX() {
			return r > -1 || S > -1;
		}

		internal bool VI() {
			return H > -1 || t > -1;
		}

		public string Vp() {
			return m;
		}

		public void O(string value) {
			m = value;
		}
	}
}
