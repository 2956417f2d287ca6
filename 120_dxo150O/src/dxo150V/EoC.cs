/*
 * Copies Xero connection settings onto the input item of a stored-procedure call. Eou.so calls C
 * before its nz hook, so the values copied here are already on the item when a subclass remaps
 * names.
 */
using MelmeTro;

namespace dxo150V {
	internal class EoC {
		/// <summary>
		/// The connection is the "_connection" item of the "language.service" object taken from the
		/// context. Each setting is copied only when it is non-empty, so a blank connection value
		/// leaves whatever the target already holds. Most keys keep their name. Several are written
		/// in lower case (Resource becomes resource, RepeatElement becomes repeatelement), and
		/// OAuthLaunchBrowserCmd becomes launch_browser_cmd.
		/// </summary>
		public static void C(EPu context, EBS target) {
			ElX languageService = (ElX)context.ry("language.service");
			EBS connection = languageService.rr("_connection");
			if (!EXS.Ul(connection.GetAttr("Resource"))) { target.SetAttr("resource", connection.GetAttr("Resource")); }
			if (!EXS.Ul(connection.GetAttr("RepeatElement"))) { target.SetAttr("repeatelement", connection.GetAttr("RepeatElement")); }
			if (!EXS.Ul(connection.GetAttr("XeroAppAuthentication"))) { target.SetAttr("XeroAppAuthentication", connection.GetAttr("XeroAppAuthentication")); }
			if (!EXS.Ul(connection.GetAttr("ConnectionObject"))) { target.SetAttr("connectionobject", connection.GetAttr("ConnectionObject")); }
			if (!EXS.Ul(connection.GetAttr("IncludeArchived"))) { target.SetAttr("includeArchived", connection.GetAttr("IncludeArchived")); }
			if (!EXS.Ul(connection.GetAttr("OAuthAccessToken"))) { target.SetAttr("OAuthAccessToken", connection.GetAttr("OAuthAccessToken")); }
			if (!EXS.Ul(connection.GetAttr("OAuthAccessTokenSecret"))) { target.SetAttr("OAuthAccessTokenSecret", connection.GetAttr("OAuthAccessTokenSecret")); }
			if (!EXS.Ul(connection.GetAttr("OAuthClientId"))) { target.SetAttr("OAuthClientId", connection.GetAttr("OAuthClientId")); }
			if (!EXS.Ul(connection.GetAttr("OAuthClientSecret"))) { target.SetAttr("OAuthClientSecret", connection.GetAttr("OAuthClientSecret")); }
			if (!EXS.Ul(connection.GetAttr("OAuthRefreshToken"))) { target.SetAttr("OAuthRefreshToken", connection.GetAttr("OAuthRefreshToken")); }
			if (!EXS.Ul(connection.GetAttr("OAuthLaunchBrowserCmd"))) { target.SetAttr("launch_browser_cmd", connection.GetAttr("OAuthLaunchBrowserCmd")); }
			if (!EXS.Ul(connection.GetAttr("CertificateStore"))) { target.SetAttr("CertificateStore", connection.GetAttr("CertificateStore")); }
			if (!EXS.Ul(connection.GetAttr("CertificateStoreType"))) { target.SetAttr("CertificateStoreType", connection.GetAttr("CertificateStoreType")); }
			if (!EXS.Ul(connection.GetAttr("CertificateStorePassword"))) { target.SetAttr("CertificateStorePassword", connection.GetAttr("CertificateStorePassword")); }
			if (!EXS.Ul(connection.GetAttr("CertificateSubject"))) { target.SetAttr("CertificateSubject", connection.GetAttr("CertificateSubject")); }
			if (!EXS.Ul(connection.GetAttr("UseManagedSecurityAPI"))) { target.SetAttr("usemanagedsecurityapi", connection.GetAttr("UseManagedSecurityAPI")); }
			// EXS.Dj is called on both items only after every copy has been made.
			EXS.Dj(target, connection);
		}
	}
}
