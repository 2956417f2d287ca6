/*
 * Holds fourteen string fields that default to empty and six flags, of which J and m start true; R
 * copies every one of them onto another instance.
 */
namespace dno150L {
	internal sealed class ColumnInfo {
		public string b = "";
		public string H = "";
		public string I = "";
		public string a = "";
		public string l = "";
		public string E = "";
		public string f = "";
		public string K = "";
		public string S = "";
		public string ckq = "";
		public string w = "";
		public string X = "";
		public string T = "";
		public string o = "";
		public bool J = true;
		public bool V = false;
		public bool ckr = false;
		public bool i = false;
		public bool c = false;
		public bool m = true;

		/// <summary>
		/// Overwrites all twenty fields of d with this instance's values, so d must be non-null.
		/// </summary>
		public void R(ColumnInfo d) {
			d.b = this.b;
			d.X = this.X;
			d.I = this.I;
			d.T = this.T;
			d.H = this.H;
			d.a = this.a;
			d.l = this.l;
			d.E = this.E;
			d.f = this.f;
			d.K = this.K;
			d.S = this.S;
			d.ckq = this.ckq;
			d.w = this.w;
			d.o = o;
			d.J = this.J;
			d.V = this.V;
			d.ckr = this.ckr;
			d.i = this.i;
			d.c = this.c;
			d.m = this.m;
		}
	}
}
