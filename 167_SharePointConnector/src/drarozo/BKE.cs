/*
 * Fills request settings, points the URL at the site's _api endpoint, then runs base processing.
 */
namespace drarozo {
	class BKE: BpB, yB
	{
		public void Xv(AyI input) {
			base.D(input);
			BuG.D(dzj, input, dzc);
			dzc.YY("url", dzd + "_api");
			base.uu(input);
		}
		string yB.qf() {
			string pz = this.w();
			return pz;
		}
	}
}
