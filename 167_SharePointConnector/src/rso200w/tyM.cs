/*
 * B builds a tCp client from settings and the resource from the virtual Vy. It gives the client l
 * and c from oauth unless the connection's OAuthGrantType is CLIENT, sets e from iscdataapp or
 * UseEvdeFenCallback (default false) and calls p. Unlike tyG.H, it reads the grant type only from
 * the connection.
 */
using System.Security.Cryptography.X509Certificates;

namespace rso200w {
	internal class tyM : vq {
		public void B(ipA input, tvs oauth) {
			ieB settings = oauth.Do(input);
			pe connection = (pe)input.hn("connection");
			tCp client = new tCp(Vy(connection, oauth), settings);
			if (BW.wy(connection.Rb("OAuthGrantType")) || !BW.FY(connection.Rb("OAuthGrantType"), "CLIENT")) {
				client.l = oauth.Et();
				client.c = oauth.ED();
			}
			client.e = BW.FK(settings.WR("iscdataapp"), BW.FK(settings.WR("UseEvdeFenCallback"), false));
			client.p(input, settings);
		}
		public virtual string Vy(pe connection, tvs oauth) {
			string resource = oauth.O();
			return resource;
		}
		public virtual void qn(ipA input) {
		}
		public string IE() {
			string result = "";
			return result;
		}
	}
}
