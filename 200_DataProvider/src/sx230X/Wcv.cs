/*
 * Sets up connection settings. After base.wA it passes Region to Q. A non-empty CustomURL gets a
 * trailing slash and turns virtual hosting off; without one, usevirtualhosting goes to Q. WEh.o
 * runs last.
 */
using sz282X;

namespace sx230X
{
	internal class Wcv : Tov
	{
		public override void wA(dKl command, Ja connection, Txg settings) {
			this.E = Tov.rp.FP;
			base.wA(command, connection, settings);
			Q("Region", false);
			string customUrl;
			bool noCustomUrl = Ba.ik(connection.Nx("CustomURL"));
			if (!noCustomUrl) {
				customUrl = connection.Nx("CustomURL");
				bool endsWithSlash = Ba.CT(customUrl, "/", true);
				if (!endsWithSlash) {
					customUrl += "/";
				}
				settings.BO("CustomURL", customUrl);
				settings.BO("usevirtualhosting", "false");
			} else {
				Q("usevirtualhosting", false);
			}
			WEh.o(settings, connection);
		}
	}
}
