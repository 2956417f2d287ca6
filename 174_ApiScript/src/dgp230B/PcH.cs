/*
 * Holds state shared by query nodes: defaults for optional features, two expression slots that can
 * be read as integers, and stored values that TA copies into a clone.
 */
namespace dgp230B {

	public abstract class PcH : PHR {
		protected bool chk = false;
		protected PTX chh;
		protected PTX chi;
		protected PTX chj;
		protected PNv chl;
		protected PTX s;
		protected Pck chm;

		protected PcH(Hs context) : base (context) {
		}

		public abstract void Td(PTk<PcX> orderings);

		public abstract PTk<PcX> sA();

		public virtual void TI(bool value) {
		}

		/// <summary>
		/// These defaults return false, or a new empty list on each call.
		/// </summary>
		public virtual bool ss() {
			bool result = false;
			return result;
		}

		public virtual PTk<PLM> sd() {
			var result = new PTk<PLM>();
			return result;
		}

		public virtual PTk<PTX> sI() {
			var result = new PTk<PTX>();
			return result;
		}

		public virtual bool sr() {
			bool result = false;
			return result;
		}

		public void k(bool value) {
			chk = value;
		}

		public bool L() {
			bool result = chk;
			return result;
		}

		public void n(PTX value) {
			chi = value;
		}

		public PTX E() {
			var result = chi;
			return result;
		}

		public void v(PTX value) {
			chh = value;
		}

		public PTX b() {
			var result = chh;
			return result;
		}

		public void b(PTX value) {
			s = value;
		}

		public PTX U() {
			var result = s;
			return result;
		}

		/// <summary>
		/// Reads chi as an integer, returning -1 when chi is null or the read throws. p() does the
		/// same for chh.
		/// </summary>
		public int R() {
			int fallback = -1;
			try {
				if(chi != null) {
					return chi.su().U(fallback);
				}
			} catch(global::System.Exception) {
			}

			return fallback;
		}

		public int p() {
			int fallback = -1;
			try {
				if(chh != null) {
					return chh.su().U(fallback);
				}
			} catch(global::System.Exception) {
			}

			return fallback;
		}

		public PNv i() {
			var result = chl;
			return result;
		}

		public void D(PNv value) {
			chl = value;
		}

		public bool c() {
			var result = PQa.G(Al());
			return result;
		}

		public void E(Pck value) {
			chm = value;
		}

		public Pck a() {
			var result = chm;
			return result;
		}

		/// <summary>
		/// Only chj is deep-copied. The other fields share their objects between the source and the
		/// copy, so changes to those objects show in both.
		/// </summary>
		protected override void TA(PHR source) {
			base.TA(source);
			PcH other = (PcH)source;
			chh = other.chh;
			chi = other.chi;
			chj = (other.chj == null) ? null : (PTX)other.chj.Ag();
			chk = other.chk;
			chl = other.chl;
			s = other.s;
			chm = other.chm;
		}
	}
}
