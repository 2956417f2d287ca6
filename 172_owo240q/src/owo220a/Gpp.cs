using System.Windows.Forms;

using System.Net.Sockets;


namespace owo220a {
	/// <summary>
	/// The GetConnect is called to do anything needed to the establish
	/// the connection to the physical data source using the
	/// information provided.
	/// </summary>
	internal class Gpp : GpY, mI {
		public string PB() {
			string result = null;
			return result;
		}

		public void cS(VTd callback) {
			this.D(callback);

			GNA.k(callback, this.V);
			IF.Uq(callback.EO(), this.V, false);

			string operationName = callback.HY("OperationName");

			// The authenticator is read before the connection properties below are changed.
			string authenticator = this.V.HH("oauthauthenticator");

			GNX.k(this.V);
			// Pass through the state, and the configured scope when none is given.
			bool flag = IF.Uq(callback.HY("state"));
			// State is copied only when the caller gives a non-empty value.
			if (!flag) {
				this.V.nT("state", callback.HY("state"));
			}
			// The configured scope is used only when the caller gives no scope and a scope is
			// configured.
			flag = !IF.Uq(callback.HY("scope")) || IF.Uq(cyq.XH("scope"));
			if (!flag) {
				this.V.nT("scope", cyq.XH("scope"));
			}

			// The SSO authorization URL request also passes the caller's port to its handler.
			flag = IF.Uj("GetSSOAuthorizationURL", operationName);
			if (flag) {
				this.V.nT("port", callback.HY("port"));
				callback.TR( (mI)new GjC(), this.V);
				return;
			}

			flag = IF.UT("GetOAuthAccessToken", operationName);
			if (flag) {
				// Each OAuth operation goes to a separate handler when the authenticator is
				// "azure"; token requests and token refreshes share that handler.
				flag = IF.Uj(authenticator, "azure");
				if (flag) {
					callback.TR( (mI)new GjT(), this.V);
				} else {
					callback.TR( (mI)new Gjm(), this.V);
				}
				return;
			}

			flag = IF.UT("GetOAuthAuthorizationUrl", operationName);
			if (flag) {
				flag = IF.Uj(authenticator, "azure");
				if (flag) {
					callback.TR( (mI)new GjF(), this.V);
				} else {
					callback.TR( (mI)new Gjs(), this.V);
				}
				return;
			}
			flag = IF.UT("RefreshOAuthAccessToken", operationName);
			if (flag) {
				flag = IF.Uj(authenticator, "azure");
				if (flag) {
					callback.TR( (mI)new GjT(), this.V);
				} else {
					callback.TR( (mI)new Gdh(), this.V);
				}
			}
		}
	}
}
