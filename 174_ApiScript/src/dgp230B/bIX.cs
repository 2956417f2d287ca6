/*
 * Passes each interface call on to L unchanged, except that Keu runs the base class Keu before
 * L's, and KxA may first hand a held value elsewhere.
 */
using System.Data.Common;
using System.Timers;
using System.Web;
using System.Web.Caching;
using System.Windows.Forms;
using System.Xml.Schema;

namespace dgp230B {
	#pragma warning disable 1573, 1591
	
	sealed class bIX: bIv, bIy {
		public void KxT(bool d) {
			L.KxT(d);
		}
		public void Kxs(bool d) {
			L.Kxs(d);
		}

		public override void Keu() {
			base.Keu();
			L.Keu();
		}

		public void KxA(bIj d) {
			// A nonzero lby is handed to lbx, a and L, then reset to zero so it is handed on only
			// once before L.KxA runs.
			bool isClear = this.lby == 0;
			if (!isClear) {
				this.lbx.c(this.lby);
				this.a.D(this.lby);
				L.KxI(this.lby);
				L.k();
				this.lby = 0;
			}
			L.KxA(d);
		}
		public void HZ(byte[] d, int f, int l) {
			L.HZ(d, f, l);
		}
        public void Bx(int d) {
			L.Bx(d);
		}
		public void Kxx(int d) {
			L.Kxx(d);
		}
		public void KjI() {
			L.KjI();
		}
		public void Kjr() {
			L.Kjr();
		}
		public void Kxd(string d) {
			L.Kxd(d);
		}
		public void KxI(long d) {
			L.KxI(d);
		}
	}
	
	#pragma warning restore 1573, 1591
}
