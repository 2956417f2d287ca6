/*
 * Holds one column's string and flag fields and derives the lowercase key u from D, G and c. The
 * parameterless a() sets u in place; a(target) copies every other field to target and then sets
 * target.u by the same rules, so target's old u is never kept.
 */
using System;
using dno230Y;

namespace dno230Y {
	internal sealed class ColumnSettings
	{
		public string D = "";

		public string G = "";

		public string t = "";

		public string V = "";

		public string S = "";

		public string o = "";

		public string djd = "";

		public string W = "";

		public string c = "";

		public string J = "";

		public string X = "";

		public string K = "";

		public string Q = "";

		public string p = "";

		public string l = "";

		public string i = "";

		public string u = "";

		public bool dje = false;

		public bool E = true;

		public bool djf = false;

		public bool v = false;

		public bool k = false;

		public bool C = false;

		public bool F = true;

		public void a()
		{
			string name = this.D;
			// First rule: when D ends in "_name" and either c is one of the four listed kinds or G
			// ends in ",name", u drops the suffix from the last underscore; for example D
			// "Owner_name" with c "_image" gives "owner".
			bool keepWhole = !this.c.Equals("_multipleSelect") && !this.c.Equals("_document") && !this.c.Equals("_image") && !this.c.Equals("_listRecord") && !this.G.EndsWith(",name") || !this.D.EndsWith("_name");
			if (!keepWhole) {
				this.u = name.ToLower().Substring(0, name.LastIndexOf('_'));
			}
			else {
				// Second rule: the suffix is also dropped when D has an underscore past its first
				// character and G a dot past its first character, or when c is one of the four
				// kinds and D has any underscore; for example D "Ship_Id" with G "a.b" gives
				// "ship", otherwise u is all of D lowercased.
				keepWhole = (this.D.IndexOf('_') <= 0 || this.G.IndexOf('.') <= 0) && (!this.c.Equals("_multipleSelect") && !this.c.Equals("_document") && !this.c.Equals("_image") && !this.c.Equals("_listRecord") || !(this.D.IndexOf('_') > -1));
				if (!keepWhole) {
					this.u = name.ToLower().Substring(0, name.LastIndexOf('_'));
				}
				else {
					this.u = this.D.ToLower();
				}
			}
		}

		public void a(ColumnSettings target)
		{
			target.D = this.D;
			target.K = K;
			target.t = this.t;
			target.Q = Q;
			target.p = p;
			target.G = this.G;
			target.V = this.V;
			target.S = S;
			target.o = o;
			target.djd = djd;
			target.W = W;
			target.c = this.c;
			target.J = J;
			target.X = this.X;
			target.l = l;
			target.E = E;
			target.djf = djf;
			target.v = v;
			target.k = k;
			target.C = C;
			target.F = F;
			target.dje = dje;
			target.i = i;
			string name = target.D;
			bool keepWhole = !target.c.Equals("_multipleSelect") && !target.c.Equals("_document") && !target.c.Equals("_image") && !target.c.Equals("_listRecord") && !target.G.EndsWith(",name") || !target.D.EndsWith("_name");
			if (!keepWhole) {
				// The result is stored on target.
				target.u = name.ToLower().Substring(0, name.LastIndexOf('_'));
			}
			else {
				keepWhole = (this.D.IndexOf('_') <= 0 || this.G.IndexOf('.') <= 0) && (!this.c.Equals("_multipleSelect") && !this.c.Equals("_document") && !this.c.Equals("_image") && !this.c.Equals("_listRecord") || !(this.D.IndexOf('_') > -1));
				if (!keepWhole) {
					target.u = name.ToLower().Substring(0, name.LastIndexOf('_'));
				}
				else {
					target.u = this.D.ToLower();
				}
			}
		}
	}
}
