/*
 * Maps attributes onto the session of the current HTTP request, lowercasing names on both read and
 * write. Reading or writing without a session throws, while listing without one returns an empty
 * list. Listed keys must match both the requested pattern and the pattern t that Ui sets on a
 * fresh copy.
 */
namespace rpo150X {
	using System;

	internal sealed class Cof : Cou {

		public string t = "*";

		private CSW http = null;

		public Cof() {
			this.http = Cpe.e();
			base.P = "_session";
		}
		public override Col Ui(string pattern, bool flag) {
			Cof session = new Cof();
			session.t = pattern;
			Col result = session;
			return result;
		}
		public override string UY(string attribute, bool flag) {
			string value = null;
			if (this.http != null && this.http.W() != null) {
				value = this.http.W().t(attribute.ToLower());
			}
			else {
				throw new CoT("rsb:session", "An http session is not associated with the current request.");
			}
			string result = value;
			return result;
		}
		public override CHM UC(string pattern, bool flag) {
			if (pattern == null) {
				pattern = "*";
			}
			CHM names = new CHM();
			if (this.http != null && this.http.W() != null) {
				string[] keys = this.http.W().n();
				for (int i = 0; i < keys.Length; i++) {
					// Key case is kept as returned, while reads and writes lowercase the name they
					// use.
					if (CXH.W(keys[i], pattern) && CXH.W(keys[i], this.t)) {
						names.Add(keys[i]);
					}
				}
			}
			CHM result = names;
			return result;
		}
		public override void UZ(string attribute, string value) {
			if (this.http != null && this.http.W() != null) {
				this.http.W().m(attribute.ToLower(), value);
			}
			else {
				throw new CoT("rsb:session", "An http session is not associated with the current request.");
			}
		}
	}
}
