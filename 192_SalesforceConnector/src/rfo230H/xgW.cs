/*
 * Holds a name, an alias, field metadata and an optional value; C is true only when the name is
 * exactly $count$, matched case-sensitively.
 */
namespace rfo230H {
	internal class xgW {
		public readonly string B;
		public readonly string y;
		public readonly IZf dkf;
		public readonly string V;

		public xgW(string name, string alias, IZf field) : this(name, alias, field, null) {
		}

		public xgW(string name, string alias, IZf field, string value) {
			this.B = name;
			this.y = alias;
			this.dkf = field;
			this.V = value;
		}

		public bool C() {
			bool isCount = this.B.Equals("$count$");
			return isCount;
		}
	}
}
