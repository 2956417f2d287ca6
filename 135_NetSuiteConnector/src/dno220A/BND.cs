/*
 * Holds string settings and a flag, with P linking to a further node that E copies recursively.
 */
namespace dno220A {
	internal class BND {
		public BND P = null;

		public string H = "";
		public string p = "";
		public string b = "";
		public string O = "";
		public string G = "";
		public string L = "";
		public string y = "";
		public string dnq = "";
		public string c = "";
		public string q = "";
		public string t = "";
		public string a = "";
		public string V = "";
		public bool j = false;

		public void E(BND d) {
			// A missing link in the target is created with the same class as this one's link, BNE,
			// BNX or BND, then filled by the recursive call; field c is not copied.
			if (d.P == null && this.P != null) {
				if (this.P is BNE) {
					d.P = new BNE();
				} else if (this.P is BNX) {
					d.P = new BNX();
				} else {
					d.P = new BND();
				}
			}

			if (d.P != null && this.P != null) {
				this.P.E(d.P);
			}

			d.H = this.H;
			d.p = this.p;
			d.b = this.b;
			d.V = this.V;
			d.O = this.O;
			d.G = this.G;
			d.L = this.L;
			d.y = this.y;
			d.dnq = this.dnq;
			d.q = this.q;
			d.t = this.t;
			d.a = this.a;
			d.j = this.j;
		}
	}
}
