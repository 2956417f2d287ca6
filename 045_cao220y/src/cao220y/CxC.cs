/*
 * Extends the base auth settings: aj takes the result of Cxs.aj, then forces the callback flag on
 * and the endpoint version to 2.0, and copies a scope when one is available.
 */
namespace cao220y {
	using System.Windows.Forms;

	internal class CxC : Cxs {

		protected internal string C = "AuthURL";

		public CxC() {

		}

		public CxC(string authUrl) {
			C = authUrl;
		}

		public override sQO aj(sns context) {
			sQO ret = base.aj(context);

			tOu connection = (tOu)context.Us("connection");
			string grantType = connection.sn("oauthgranttype");

			ret.eG("useEvdeFenCallback", "true");
			ret.eG("oauthendpointversion", "2.0");
			// A scope on the context takes precedence over the connection's; when both are empty,
			// no scope is set.
			if (!tEv.Un(context.UV("scope"))) {
				ret.eG("scope", context.UV("scope"));
			} else if (!tEv.Un(connection.sn("scope"))) {
				ret.eG("scope", connection.sn("scope"));
			}

			return ret;
		}

		public override string ln() {
			string ret = "";
			return ret;
		}

		public override string lO() {
			string ret = "";
			return ret;
		}
	}
}
