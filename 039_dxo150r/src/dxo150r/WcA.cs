/*
 * Copies connection settings into the parameter set that a Xero operation runs with. The single
 * static method reads the "_connection" item of the method's "language.service" object and
 * forwards a fixed list of keys, some of them renamed, into ioEx. WcS.uE calls it after choosing
 * its handler and before its nz hook, so WcT can still adjust the values written here.
 */
using MelmeTro;
using evdefen.data.xeroado.oauth;

namespace dxo150r {
//START CLASS DEF
/// <summary>
/// Method used to support interaction with the OAuth methods of the driver.
/// </summary>
internal class WcA {

	public static void rx(WmT method, WBW ioEx) {
		WXq ioLanguage = (WXq)method.il("language.service");
		WBW ioAuth = ioLanguage.ii("_connection");
		
		// Each block forwards a value only when WdW.UJ returns false for it; otherwise ioEx gets
		// no write for that key.
		if (!WdW.UJ(ioAuth.nr("Resource"))) {
			ioEx.rw("resource", ioAuth.nr("Resource"));
		}
		if (!WdW.UJ(ioAuth.nr("RepeatElement"))) {
			ioEx.rw("repeatelement", ioAuth.nr("RepeatElement"));
		}
		if (!WdW.UJ(ioAuth.nr("XeroAppAuthentication"))) {
			ioEx.rw("XeroAppAuthentication", ioAuth.nr("XeroAppAuthentication"));
		}
		
		if (!WdW.UJ(ioAuth.nr("ConnectionObject"))) {
			ioEx.rw("connectionobject", ioAuth.nr("ConnectionObject"));
		}
		
		if (!WdW.UJ(ioAuth.nr("IncludeArchived"))) {
			ioEx.rw("includeArchived", ioAuth.nr("IncludeArchived"));
		}
		
		if (!WdW.UJ(ioAuth.nr("OAuthAccessToken"))) {
			ioEx.rw("OAuthAccessToken", ioAuth.nr("OAuthAccessToken"));
		}
		
		if (!WdW.UJ(ioAuth.nr("OAuthAccessTokenSecret"))) {
			ioEx.rw("OAuthAccessTokenSecret", ioAuth.nr("OAuthAccessTokenSecret"));
		}
		
		if (!WdW.UJ(ioAuth.nr("OAuthClientId"))) {
			ioEx.rw("OAuthClientId", ioAuth.nr("OAuthClientId"));
		}
		
		if (!WdW.UJ(ioAuth.nr("OAuthClientSecret"))) {
			ioEx.rw("OAuthClientSecret", ioAuth.nr("OAuthClientSecret"));
		}
		
		if (!WdW.UJ(ioAuth.nr("OAuthRefreshToken"))) {
			ioEx.rw("OAuthRefreshToken", ioAuth.nr("OAuthRefreshToken"));
		}

		if (!WdW.UJ(ioAuth.nr("OAuthLaunchBrowserCmd"))) {
			// Target names can differ from source names: OAuthLaunchBrowserCmd becomes
			// launch_browser_cmd and Resource becomes resource, while the OAuth token keys keep
			// their names.
			ioEx.rw("launch_browser_cmd", ioAuth.nr("OAuthLaunchBrowserCmd"));
		}
		
		if (!WdW.UJ(ioAuth.nr("CertificateStore"))){
			ioEx.rw("CertificateStore", ioAuth.nr("CertificateStore"));
		}
		
		if (!WdW.UJ(ioAuth.nr("CertificateStoreType"))){
			ioEx.rw("CertificateStoreType", ioAuth.nr("CertificateStoreType"));
		}
		
		if (!WdW.UJ(ioAuth.nr("CertificateStorePassword"))){
			ioEx.rw("CertificateStorePassword", ioAuth.nr("CertificateStorePassword"));
		}
		
		if (!WdW.UJ(ioAuth.nr("CertificateSubject"))){
			ioEx.rw("CertificateSubject", ioAuth.nr("CertificateSubject"));
		}
		
		if (!WdW.UJ(ioAuth.nr("UseManagedSecurityAPI"))){
			ioEx.rw("usemanagedsecurityapi", ioAuth.nr("UseManagedSecurityAPI"));
		}
		
		// WdW.sc gets both sets only after every forwarded key has been written.
		WdW.sc(ioEx, ioAuth);
	}
}
//END CLASS DEF
}
