/*
 * Outputs the rate-limit rows that SiO.d has cached for each tenant.
 */
namespace dxo220r {
	using ncq220r;
	using pir220r;

	internal class SiX : Snf, Jr {
		public string Vq() {
			string a = "";
			return a;
		}
		public void lj(XWG context) {
			this.h(context);
			SiO.N(context);
		}
	}
}
