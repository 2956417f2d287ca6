/*
 * Reuses tyG.H with a tvO built from "AccessToken", overriding VM so the resource comes from BW.FW
 * applied to the connection url.
 */
using System.Security.Cryptography.X509Certificates;

namespace rso200w {
	internal class tyB : tyG, vq {
		public string IE() {
			string result = "";
			return result;
		}
		public override string VM(pe connection, tvs oauth) {
			string resource = BW.FW(connection.Rb("url"), true);
			return resource;
		}
		public void qn(ipA input) {
			H(input, new tvO("AccessToken"));
		}
	}
}
