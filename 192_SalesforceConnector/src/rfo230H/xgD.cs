/*
 * Holds the parts of a dotted name and an optional alias; ToString joins them back together.
 */
namespace rfo230H {
	internal class xgD {
		public readonly string[] j;
		public readonly string C;
		public readonly bool R;

		public xgD(IcB<string> parts, string alias) {
			this.j = parts.q();
			this.C = alias;
			// A first part ending in _queryall, in any case, sets R and loses those 9 characters:
			// Account_QueryAll becomes Account.
			this.R = this.j[0].ToLower().EndsWith("_queryall");

			if (this.R) {
				string lowered = this.j[0].ToLower();
				this.j[0] = this.j[0].Substring(0, lowered.Length - 9);
			}
		}

		public string u() {
			string last = this.j[this.j.Length - 1];
			return last;
		}

		public override string ToString() {
			string text = Ec.eR(".", this.j) + (this.C == null ? "" : " " + this.C);
			return text;
		}
	}
}
