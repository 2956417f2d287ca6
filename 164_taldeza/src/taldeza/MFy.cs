/*
 * Base for the JSON operations. It holds the description fragments N (timeout, proxy, firewall,
 * headers, logging, Kerberos) and v (OAuth), which MFD adds to its own description. M returns JSON
 * text from one of three sources: the text input when no uri is given, a local file read through
 * MGL.K with a UTF-8 byte-order mark removed, or an Mbv request that carries parameters, a body
 * and an optional OAuth Authorization value.
 */
using System;
using System.Security.Cryptography;
using System.Text;
#pragma warning disable CA2200 // Don't throw
namespace taldeza {
	/// <summary>
	/// MFy defines the input tags that are available to the connector and retrieves the JSON data.
	/// </summary>
	internal class MFy {

		public static string x = "/";

		public static string N = "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=header:name#            desc='The name for each custom header to pass with the request.' /><input name=header:value#           desc='The value for each custom header to pass with the request.' /><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>";		
		public static string v = "<input name='version' values='Disabled,1.0,2.0' default='Disabled' desc='The OAuth version. Use OAuth to authorize requests.'/><input name='token' desc='The request token for OAuth.'/><input name='token_secret' desc='The request token secret. OAuth 1.0 only.'/><input name='sign_method' values='HMAC-SHA1,PLAINTEXT' default='HMAC-SHA1' desc='The signature method used to calculate the signature for OAuth 1.0.' /><input name='client_id' desc='The client Id. OAuth 1.0 only.'/><input name='client_secret' desc='The client secret. OAuth 1.0 only.'/><input name='other_options' desc='Other options to control the behavior of OAuth.'/>";

		protected internal string M(MLN obj) {
			// Get data and formatted version of the call
			string uri = obj.OL("uri");
			string text = obj.OL("text");
			string method = obj.OL("method");
			// The method is upper-cased only when it passes MGL.Tg, so "get" is compared later as
			// "GET".
			bool flag = !MGL.Tg(method);
			if (flag) {
				method = method.ToUpper();
			} // if
			string version = obj.OL("version");
			// Throws MGM unless at least one of uri or text passes MGL.Tg.
			flag = !MGL.Tg(uri) || !MGL.Tg(text);
			if (!flag) {
				throw new MGM("The uri or text attribute must be specified.");
			} // if
			string result;
			bool isLocal = false;
			// A uri takes precedence, and text is used only when uri fails that test.
			flag = !MGL.Tg(uri);
			if (flag) {
				try {
					System.Uri parsedUri = new System.Uri(uri);
					string host = parsedUri.Host;
					flag = (host == null || "".Equals(host));
					if (flag) {
						isLocal = true;
					} else {
						isLocal = false;
					} // if
				} catch (System.Exception err) {
					string lowerUri = uri.ToLower();
					flag = lowerUri.StartsWith("http://") || lowerUri.StartsWith("https://");
					if (flag) {
						throw new MSt("getJSONData", MGL.wI(err));
					} // if
					isLocal = true;
				} // try

				if (isLocal) {
					// These are the UTF-8 byte-order mark bytes, which are skipped when the file
					// starts with them.
					byte[] bom = new byte[] { 239, 187, 191 };
					byte[] bytes = MGL.K(obj, uri);
					try {
						flag = bytes.Length >= 3 && bytes[0] == bom[0] && bytes[1] == bom[1] && bytes[2] == bom[2];
						if (flag) {
							result = Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3);
						} else {
							result = Encoding.UTF8.GetString(bytes);
						} // if
					} catch (System.Exception) {
						throw new MGM("UTF-8 Encoding is not supported by the current system.");
					} // try
				} else {
					Mbv request = new Mbv(obj.Ok());
					request.s(uri);
					string contentType = obj.OL("contenttype");
					result = obj.OL("data");
					MDM query = new MDM();
					// OAuth signing applies only when version is exactly "1.0" or "2.0", so
					// "Disabled" or any other value turns it off.
					bool useOAuth = !MGL.Tg(version) && (version.Equals("1.0") || version.Equals("2.0"));

					// Parameters are used only when the data input fails MGL.Tg. For names a, b
					// and values 1, 2 the query is a=1&b=2; names are not encoded, and values go
					// through MFr.v under OAuth and MGL.Th otherwise.
					flag = MGL.Tg(result);
					if (flag) {
						flag = obj.Ou("paramname") > 0;
						if (flag) {
							int nameCount = obj.Ou("paramname");
							int valueCount = obj.Ou("paramvalue");
							flag = nameCount != valueCount;
							if (flag) {
								throw new MGM("Mismatch between paramname and paramvalue parameters.");
							} // if
							int i = 0;
							while (i < nameCount) {
								string paramName = obj.kQ("paramname", i);
								string paramValue = obj.kQ("paramvalue", i);
								if (i > 0) {
									query.fO("&");
								} // if
								query.fO(paramName);
								query.fO("=");
								if (useOAuth) {
									query.fO(MFr.v(paramValue));
								} else {
									query.fO(MGL.Th(paramValue));
								} // if
								i++;
							} // while
						} // if
					} // if

					// For GET and DELETE the query is added to the uri with "&" when a '?' appears
					// after position 0, and with "?" otherwise.
					flag = method.Equals("GET") || method.Equals("DELETE");
					if (flag) {
						flag = query.d() > 0;
						if (flag) {
							flag = uri.IndexOf('?') > 0;
							if (flag) {
								uri = uri + "&" + query.ToString();
							} else {
								uri = uri + "?" + query.ToString();
							} // if
						} // if
						request.s(uri);
					} else {
						// For POST and PUT the content type defaults to form encoding, and data is
						// encoded only under that type. With any other type it goes as is, and the
						// query text is set as the body. MERGE matches neither branch, so no
						// parameters or body are attached.
						flag = method.Equals("POST") || method.Equals("PUT");
						if (flag) {
							flag = MGL.Tg(contentType);
							if (flag) {
								contentType = "application/x-www-form-urlencoded";
							} // if
							flag = !MGL.Tg(result);
							if (flag) {
								flag = contentType.Equals("application/x-www-form-urlencoded");
								if (flag) {
									if (useOAuth) {
										query.fO(MFr.v(result));
									} else {
										query.fO(MGL.Th(result));
									} // if
								} else {
									query.fO(result);
								} // if
							} // if
							request.r(query.ToString());
						} // if
					} // if
					request.P(contentType);

					try {
						// Under OAuth an MFx built from obj gets the content type and, when a
						// query exists, request.v(). The result of MFr.r for the method and
						// request.e() is passed with "Authorization" to request.s before
						// request.v(method) runs.
						if (useOAuth) {
							MFx oauth = MFx.vd(obj);
							oauth.r(contentType);
							flag = query.d() > 0;
							if (flag) {
								oauth.P(request.v());
							} // if
							request.s("Authorization", MFr.r(oauth, method, request.e()));
						} // if
						request.v(method);
					} catch (System.Exception ex) {
						// On failure, a non-empty request.I() becomes the MGM message; otherwise
						// the original exception is wrapped.
						flag = request.I() != null && !request.I().Equals("");
						if (flag) {
							throw new MGM(request.I());
						} // if
						throw new MGM(ex);
					} // try

					// A null request.I() after the call throws MGM naming the method and the uri
					// input as given, without the added query.
					flag = request.I() == null;
					if (flag) {
						throw new MGM("Unable to do a " + method + " on " + obj.OL("uri"));
					} // if
					result = request.I();
				} // if
			} else {
				result = text;
			} // if
			return result;
		} // function
	} // class
} // namespace
