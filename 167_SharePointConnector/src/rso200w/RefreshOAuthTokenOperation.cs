/*
 * Refreshes an OAuth access token for a SharePoint site. execute gets the host name and realm from
 * siteURL, puts the token endpoint and refresh parameters on the request's ConnectInfo, runs the
 * refresh through LookupConnectProcedureExecutor, and stores ConnectInfo back on the request.
 * refreshAccessTokenHandler turns a response's message text into an exception.
 */
using System;

namespace rso200w {


internal class RefreshOAuthTokenOperation : SimpleProcedureOperation, OAuthLookupConnectProcedureOperation {

	public void execute(Request req) {
		ConnectInfo connectInfo = OAuthHelper.getConnectInfoObject(req);
		string hostname, sprealm;
		ParameterCollection collection;
		String requestURL;

		try {
			connectInfo.setConnectMethod("refresh");

			hostname = OAuthHelper.getHostname(req.getParameterValue("siteURL"));

			sprealm = OAuthHelper.getSPRealm(req, req.getParameterValue("siteURL"));

			// Both lookups must give non-empty values, because the realm goes into the endpoint,
			// client_id and resource, and the host goes into resource.
			if (Strings.isNullOrEmpty(hostname)) {
				throw new SDKException("SharePoint Exception", "Retrieving SharePoint host name failed.");
			}
			if (Strings.isNullOrEmpty(sprealm)) {
				throw new SDKException("SharePoint Exception", "Retrieving SharePoint realm failed.");
			}

			connectInfo.setAuthTokenUrl(Strings.format(OAuthHelper.tokenEndpoint, sprealm));
        	collection = new ParameterCollection();
			// For example, client_id "abc" with realm "r1" gives "abc@r1". The resource is
			// PRINCIPAL + "/" + host + "@r1".
			collection.setValue("client_id", req.getParameterValue("client_id") + "@" + sprealm);
			collection.setValue("resource", OAuthHelper.PRINCIPAL + "/" + hostname + "@" + sprealm);
			connectInfo.setRefreshAccessTokenParameters(collection);
            connectInfo.setRefreshToken(req.getParameterValue("oauthrefreshtoken"));
            LookupConnectProcedureExecutor.refreshRequestedOAuthTokens(connectInfo, req, true, 0);

			// Stored back on the request only when the refresh completes without an SDKException.
			OAuthHelper.setConnectInfoObject(req, connectInfo);
		} catch (SDKException exception) {
			// Attaches the query request URL to an ErrorMessage for context. The original
			// exception is rethrown whether or not that step succeeds.
			try {
				requestURL = connectInfo.getQueryRequestUrl();
				ErrorMessage requestInfo = new ErrorMessage(req);
				requestInfo.setOperation(this);
				requestInfo.setMessage(requestURL);
			} catch (Exception) {
				throw exception;
			}
			throw exception;
		}
	}

	public void refreshAccessTokenHandler(Request request) {
		String message  =  request.getResponseMessage().getText("message");
		// Always throws. The response message is used as the localization key, so it is translated
		// only if it matches a table entry exactly.
		throw ExceptionLocalizer.getException("500", message);
	}

	public void resultHandler(Vector<Role> roles) { }

	public String getAuthToken() {
		String authToken = "";
		return authToken;
	}

public RefreshOAuthTokenOperation() {}
}
}
