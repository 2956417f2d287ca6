/*
 * Clears dzf, C and g, points the URL at the site's _api endpoint, then runs base processing.
 */
namespace drarozo {
	class BKK: Bps, yB
	{
		public void Xv(AyI input) {
			base.D(input);
			dzf = false;
			((BMy)this).C = false;
			g = false;
			BuG.D(dzj, input, dzc);
			dzc.YY("url", dzd + "_api");
			base.uu(input);
		}
		string yB.qf() {
			string pz = T();
			return pz;
		}
	}
}
