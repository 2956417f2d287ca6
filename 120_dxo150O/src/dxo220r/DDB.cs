/*
 * Checks the request settings, asks a license server for a trial or keyed license, and saves the
 * reply as a ".lic" file in an existing directory. A missing product key selects the trial path,
 * which also requires a name and email. The reply is rejected unless its text starts with
 * "REGEDIT4". Download and write failures are rethrown through Aq.F with the original exception
 * attached.
 */
using System;

namespace dxo220r
{
	#region N
	sealed class DDB : Jr {
		public string Vq() {return null;}
		public void lj(XWG d) {
			string name = d.mA("Name");
			string email = d.mA("Email");
			string productKey = d.mA("ProductKey");
			string fileLocation = d.mA("FileLocation");

			// Without a product key a trial license is requested, which
			// needs the user's name and email.
			if (nG.FR(productKey)) {
				if (nG.FR(name)) {
					throw Aq.F("", "The 'Name' is required.");
				}
				if (nG.FR(email)) {
					throw Aq.F("", "The 'Email' is required.");
				}
			}

			// Verify the location
			if (nG.FR(fileLocation)) {
				throw Aq.F("", "The 'FileLocation' is required.");
			}
			if (!nG.z(fileLocation)) {
				throw Aq.F("", "The location doesn't exist. '{0}'", fileLocation);
			}
			if (!nG.Fo(fileLocation)) {
				throw Aq.F("", "The FileLocation should be a directory name.");
			}

			string server = M.u;
			string product = M.x;
			string licenseName = M.P;
			String langSet = M.t("Lang");
			// When no language setting is present, default
			// to main English language.
			String isoLang = (nG.FR(langSet) || nG.FI("en", langSet)) ? "lic.vendor.example" : "lic.vendor.example/" + langSet;

			// Only used in error messages, to say which kind of license failed.
			string fileContent = nG.FR(productKey) ? "trial license" : "license";

			string nodeid = T.Y();

			Xvz qs = new Xvz();

			// The same name value is sent as both uid and name.
			qs.nZ(StringConstants.cCLequal).nZ(isoLang).nZ("/lic/").nZ("?prod=").nZ(server).nZ("&nodeid=").nZ(nodeid).nZ(StringConstants.cCLequal).nZ(product).nZ("&uid=").nZ(name).nZ("&name=").nZ(name).nZ("&email=").nZ(email).nZ("&canemail=").nZ("0").nZ("&c=").nZ("1").nZ("&setup=").nZ("true");
			if (nG.FR(productKey)) {
				qs.nZ("&a=").nZ("itrial");
				qs.nZ("&exp=").nZ("0");
			} else {
				qs.nZ("&sno=").nZ(productKey);
				qs.nZ(StringConstants.cCDcreate).nZ("true");
				qs.nZ("&a=").nZ("xset");
			}

			// The reply is read with n() only after tv() returns without throwing.
			DJ client = new DJ(null, this);
			try {
				client.tM("EncodeURL=true");
				client.a(1);
				client.tv(qs.ToString());
			} catch (System.Exception e) {
				throw Aq.F("", "Unable to download {0} file: {1}", fileContent, nG.BE(e),
					e);
			}

			// Read the response
			byte[] blob = client.n();
			string html = (nG.BT(blob));
			// On mismatch the whole reply text goes into the error message.
			if (!html.StartsWith("REGEDIT4")) {
				throw Aq.F("", "Invalid {0} data: {1}", fileContent, html);
			}

			// Write license data to file
			string fileName = nG.M(fileLocation, licenseName + ".lic");
			try {
				EC.O(Ei.J, html, fileName, 2, false);
			} catch (System.Exception e) {
				throw Aq.F("", "Unable to write {0} file: {1}", fileContent, nG.BE(e),
					e);
			}
		}
	}
	#endregion
}
