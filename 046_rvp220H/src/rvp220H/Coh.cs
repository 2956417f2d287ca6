using System;
using System.Management;
namespace rvp220H {
	internal class Coh : SFC {
		internal CZe s;
		internal string L = "";
		internal int w = 0;
		private static string Location(CZe c) {
			string s = "";
			if(c != null && c.F != null && c.F.fsb != null)s += "\n File: " + Ctt.K(c.F.fsb)+ "\n Line: " +
				(c.L - c.F.f);
			String yc = s;
			return yc;
		}
		internal Coh(string d, string k, CZe u) : base(d, k, Location(u)) {
			if(u != null && u.F != null) {
				L = Ctt.K(u.F.fsb);
				w = (u.L - u.F.f);
			}
			this.s = u;
		}
	}
}
