/*
 * Passes the input and a BuG made from "AdminAuthURL" to U.
 */
namespace drarozo {
	class BKO: BEr, yB
	{
		public void Xv(AyI input) {
            U(input, new BuG("AdminAuthURL"));
		}
	}
}
