/*
 * Prepares the shared ODataService and the request settings before each connection procedure makes
 * its single OData call. Each procedure creates ConnectionHelper first and then calls
 * ApplyConnectionSettings, which relies on that order because it calls SetODataVersion and
 * SetFormat on the field. It then copies token, cookie and logon-token values from the
 * "connection" object into the settings from context.MK, and returns early when there is no
 * connection object.
 */
using System;

namespace Compression {
	
	// // // // // // // // // // // // // // // // // //
	// 
	//   Base class for the OData operations. Applies the
	//   OData version, the response format and the
	//   connection's authorization settings.
	// 
	// // // // // // // // // // // // // // // // // //
	internal class ConnectionSetupBase {
		
		/// <summary>
		/// Set by each subclass's Execute just before ApplyConnectionSettings runs; that method
		/// uses it without a null check.
		/// </summary>
		protected internal ODataService ConnectionHelper;
		
		protected internal void ApplyConnectionSettings(IRequestContext context) {
			bool skip = StringUtil.Ts(context.xx("odataversion"));
			if (!skip)
				ConnectionHelper.SetODataVersion(context.xx("odataversion"));
			
			skip = StringUtil.Ts(context.xx("format"));
			if (!skip)
				ConnectionHelper.SetFormat(context.xx("format"));
			
			object connectionObject = context.xL("connection");
			skip = connectionObject == null;
			if (skip)
				return;
			
			ServiceContext connection = (ServiceContext)connectionObject;
			string authScheme = connection.FI("AuthScheme");
			
			// the access token is required when it will not be requested
			skip = !StringUtil.HV(connection.FI("InitiateOAuth"), "OFF") || 
			(!StringUtil.Hf(authScheme, "OAUTH") && 
			!StringUtil.HV(authScheme, "AzureAD") && 
			!StringUtil.HV(authScheme, "AzureServicePrincipal") && 
			!StringUtil.HV(authScheme, "AzureServicePrincipalCert")) || 
			!StringUtil.Ts(connection.FI("OAuthAccessToken"));
			// The exception is raised only when three things hold: HV matches InitiateOAuth to
			// "OFF"; the scheme passes Hf for "OAUTH" or HV for one of the three Azure names; and
			// Ts holds for OAuthAccessToken.
			if (!skip)
				throw new CodedException("", "The OAuthAccessToken property must have a value to perform this operation!");
			
			BatchResponse settings = context.MK();
			((RowResult)(object)settings).k(true);
			
			// The access token is left out only for the sapbtp scheme, while the token secret
			// below is copied for every scheme.
			skip = StringUtil.HV(authScheme, "sapbtp");
			if (!skip)
				CopySetting(settings, connection, "OAuthAccessToken", "OAuthAccessToken");
			
			CopySetting(settings, connection, "OAuthAccessTokenSecret", "OAuthAccessTokenSecret");
			
			// The persisted cookie list is read only when CopySetting copied no authcookie. VS
			// splits it on CR LF, entries without '=' are dropped, and each remaining entry is
			// divided at its first '=' into cookiename# and cookievalue# settings.
			skip = CopySetting(settings, connection, "authcookie", "authcookie");
			if (!skip) {
				string persistedCookies = connection.FI("_persist_cookie");
				skip = StringUtil.Ts(persistedCookies);
				if (!skip) {
					string[] cookies = StringUtil.VS(persistedCookies, true, "\r\n");
					foreach (string cookie in cookies) {
						skip = cookie.IndexOf("=") <= -1;
						if (!skip) {
							settings.pL("cookiename#", StringHelper2.G(cookie, 0, cookie.IndexOf('=')));
							settings.pL("cookievalue#", StringHelper2.l(cookie, cookie.IndexOf('=') + 1));
						}
					}
				}
			}
			
			skip = StringUtil.Ts(connection.FI("_persist_sapbotoken"));
			if (!skip) {
				settings.pA("header:name", "X-SAP-LogonToken");
				settings.pA("header:value", connection.FI("_persist_sapbotoken"));
			}
		}
		
		// // // // // // // // // // // // // // // // // //
		// 
		//   Copy a connection property to the request
		//   settings. Returns true if it had a value.
		// 
		// // // // // // // // // // // // // // // // // //
		private bool CopySetting(BatchResponse settings, ServiceContext connection, string sourceName, string targetName) {
			string value = connection.FI(sourceName);
			bool copied;
			// Returns true only when Ts does not hold for the value and it was written under
			// targetName. The authcookie step uses this result to decide whether to fall back to
			// the persisted cookies.
			bool empty = StringUtil.Ts(value);
			if (!empty) {
				settings.pL(targetName, value);
				copied = true;
			}
			else {
				copied = false;
			}
			
			return copied;
		}
		
	} // end of class ConnectionSetupBase
}
