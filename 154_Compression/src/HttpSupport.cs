/*
 * Shared pieces for the HTTP GET and POST connectors: schema description strings, input
 * validation, redirect handling, conversion of response cookies and headers into context outputs,
 * and construction of the request settings and request object. Both connectors call ValidateInputs
 * first, then CreateRequestParams, ApplyRedirectPolicy and CreateConnection in that order. After
 * the send they use IsRedirectStatus, EncodeAsciiBase64, WriteCookies and WriteHeaders. The class
 * keeps no per-request state; its static fields are only the schema strings.
 */
using System;

namespace Compression {
	// // // // // // // // // // // // // // // // // //
	// 
	//   This class contains constants and utility functions
	//   for the HTTP request System.
	// 
	// // // // // // // // // // // // // // // // // //
	internal sealed class HttpSupport {
		
		// // // // // // // // // // // // // // // // // //
		// 
		//   Various static RSD strings.
		// 
		// // // // // // // // // // // // // // // // // //
		public static string OutputsXml = "<output name=statuscode     desc='The HTTP status code returned from the request.' /><output name=content        desc='The content of the HTTP response.' /><output name=cookie:*       desc='The cookies returned with the response.' /><output name=allcookies     desc='All of the cookies from the response, returned as a single string.' /><output name=header:*       desc='The headers returned with the response.' />";
		
		/// <summary>
		/// Included after SchemaXml by both connectors' GetSchemaXml, so a change here shows up in
		/// both schemas.
		/// </summary>
		public static string AuthInputsXml = "<input name=user            desc='The username to authenticate with if the authscheme parameter is set to something other than None.' /><input name=password        desc='The password to authenticate with if the authscheme parameter is set to something other than None.' /><input name=authscheme      desc='The authorization mechanism to use. Only relevant if user and password are provided. Valid values are BASIC, DIGEST, and NTLM. Default is BASIC.' />";
		
		/// <summary>
		/// ValidateInputs accepts the version values described here, Disabled, 1.0 and 2.0, though
		/// the connectors act only on the exact strings 1.0 and 2.0.
		/// </summary>
		public static string OAuthInputsXml = "<input name='version' desc='The OAuth version. Use OAuth to authorize the request. Default is Disabled. Valid values are Disabled,1.0,and 2.0. Default is Disabled' /><input name='token' desc='The request token for OAuth.'/><input name='token_secret' desc='The request token secret. OAuth 1.0 only.'/><input name='sign_method' desc='The signature method used to calculate the signature for OAuth 1.0. Valid values are MAC-SHA1 and PLAINTEXT. Default is HMAC-SHA1' /><input name='client_id' desc='The client Id. OAuth 1.0 only.'/><input name='client_secret' desc='The client secret. OAuth 1.0 only.'/>";
		
		/// <summary>
		/// Used only by the POST schema, since only the POST connector reads paramname# and
		/// paramvalue#.
		/// </summary>
		public static string ParamInputsXml = "<input name=paramname#  desc='The name for each parameter to pass with the request.'/><input name=paramvalue# desc='The value for each parameter to pass with the request.'/>";
		
		/// <summary>
		/// Static field initializers run in textual order, so OutputsXml is already set when this
		/// concatenation runs. If OutputsXml were declared after this field, it would still be null
		/// here and string.Concat would silently leave out the output descriptions.
		/// </summary>
		public static string SchemaXml = string.Concat(new string[] {
			uk.m("http"),
			uk.m("http", "header"),
			uk.m("http", "cookie"),
			"<ns prefix='ssl' name='http://www.schemas.example/ns?ssl/' /><input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout. Default is 60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request. Source is proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java. Source is proxy_auto. Valid values are TRUE and FALSE. Default is FALSE' /><input name='proxy_port'        desc='The port number of the proxy server. Source is proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server. Source is proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server. Source is proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server. Valid values are BASIC,DIGEST,PROPRIETARY,NONE,NTLM, and NEGOTIATE. Default is BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server. Valid value are AUTO, ALWAYS, NEVER, and TUNNEL. Default is AUTO' /><input name='firewall_server'   desc='The IP address or host name of the firewall. Source is firewall_host' /><input name='firewall_port'     desc='The port number of the firewall. Source is firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall. Source is firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall. Source is firewall_password' /><input name='firewall_type'     desc='The type of the firewall. Source is firewall_type. Valid values are NONE,TUNNEL,SOCKS4,and SOCKS5. Default is NONE' /><input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/><input name=internalconfig#     desc='Sets an internal configuration setting.'/><input name='charset'           desc='The charset of the exchanged/transferred data. Default is UTF-8' /><input name=httpversion      desc='Version of the HTTP protocol to use. Valid values are 1.0 and 1.1. Default is 1.1' /><input name=cookie:*         desc='Any cookies to add to the request.' /><input name=followredirects  desc='Whether or not to follow HTTP redirects. Valid values are TRUE and FALSE. Default is TRUE.' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted. Default is TRUSTED' /><input name='sslclientcert'     desc='The name of the certificate store for the client certificate.' /><input name='sslclientcerttype' desc='The store type of the client certificate. Valid values are USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_BLOB,P7BFILE,P7BBLOB,SSHPUBLIC_KEY_FILE,PPKFILE,PPKBLOB,XMLFILE,and XMLBLOB' /><input name='sslclientcertpassword' desc='The password of the client certificate.' /><input name='sslclientcertsubject' desc='The subject of the client certificate. Using an asterisk will find the first certificate in the store.' /><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/><input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/><output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' />",
			OutputsXml
		});
		
		
		
		// // // // // // // // // // // // // // // // // //
		// 
		//   Validate the connection parameters.
		//   Throw an exception if the parameters are not
		//   valid or fully defined.
		// 
		// // // // // // // // // // // // // // // // // //
		public static void ValidateInputs(IRequestContext context) {
			// Each check below accepts a value for which Ts holds, or one of the listed values
			// matched by HV. The first failing input throws a BatchException and later inputs go
			// unchecked; url is the only input with no empty case.
			bool valid = !StringUtil.Ts(context.xx("url"));
			if (!valid)
				throw new BatchException("URL is requireed");
			
			valid = StringUtil.Ts(context.xx("proxy_ssltype")) || 
			StringUtil.HV(context.xx("proxy_ssltype"), "AUTO") || 
			StringUtil.HV(context.xx("proxy_ssltype"), "ALWAYS") || 
			StringUtil.HV(context.xx("proxy_ssltype"), "NEVER") || 
			StringUtil.HV(context.xx("proxy_ssltype"), "TUNNEL");
			if (!valid)
				throw new BatchException("ProxySSLType should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
			
			valid = StringUtil.Ts(context.xx("proxy_authscheme")) || 
			StringUtil.HV(context.xx("proxy_authscheme"), "BASIC") || 
			StringUtil.HV(context.xx("proxy_authscheme"), "DIGEST") || 
			StringUtil.HV(context.xx("proxy_authscheme"), "PROPRIETARY") || 
			StringUtil.HV(context.xx("proxy_authscheme"), "NONE") || 
			StringUtil.HV(context.xx("proxy_authscheme"), "NTLM") || 
			StringUtil.HV(context.xx("proxy_authscheme"), "NEGOTIATE");
			if (!valid)
				throw new BatchException("ProxAuthScheme should be set to one of these values: BASIC, DIGEST, PROPRIETARY, NONE, NTLM, NEGOTIATE");

			valid = StringUtil.Ts(context.xx("proxy_auto")) || 
			StringUtil.HV(context.xx("proxy_auto"), "TRUE") || 
			StringUtil.HV(context.xx("proxy_auto"), "FALSE");
			if (!valid)
				throw new BatchException("ProxyAuto should be set to one of these values: TRUE,FALSE");
			
			valid = StringUtil.Ts(context.xx("firewall_type")) || 
			StringUtil.HV(context.xx("firewall_type"), "NONE") || 
			StringUtil.HV(context.xx("firewall_type"), "TUNNEL") || 
			StringUtil.HV(context.xx("firewall_type"), "SOCKS4") || 
			StringUtil.HV(context.xx("firewall_type"), "SOCKS5");
			if (!valid)
				throw new BatchException("FirewallType should be set to one of these values: NONE, TUNNEL, SOCKS4, SOCKS5");

			valid = StringUtil.Ts(context.xx("httpversion")) || 
			StringUtil.HV(context.xx("httpversion"), "1.0") || 
			StringUtil.HV(context.xx("httpversion"), "1.1");
			if (!valid)
				throw new BatchException("HttpVersion should be set to one of these values: 1.0, 1.1");
			
			// NOTHROW is accepted here and turned into a real setting later by
			// ApplyRedirectPolicy.
			valid = StringUtil.Ts(context.xx("followredirects")) || 
			StringUtil.HV(context.xx("followredirects"), "TRUE") || 
			StringUtil.HV(context.xx("followredirects"), "FALSE") || 
			StringUtil.HV(context.xx("followredirects"), "NOTHROW");
			if (!valid)
				throw new BatchException("FollowRedirects should be set to one of these values: TRUE,FALSE,NOTHROW");

			string certType = context.xx("sslclientcerttype");
			valid = StringUtil.Ts(certType);
			if (!valid) {
				// The client certificate type is accepted whenever StringUtil.HH returns anything
				// other than -1.
				int certTypeIndex = StringUtil.HH(certType);
				valid = certTypeIndex != -1;
				if (!valid)
					throw new BatchException("Invalid SSLClientCertType value, refer to the documentation for a list of supported values");
			}
			
			valid = StringUtil.Ts(context.xx("version")) || 
			StringUtil.HV(context.xx("version"), "Disabled") || 
			StringUtil.HV(context.xx("version"), "1.0") || 
			StringUtil.HV(context.xx("version"), "2.0");
			if (!valid)
				throw new BatchException("HttpVersion should be set to one of these values: Disabled,1.0, 2.0");
		} // end of function ValidateInputs()
		
		
		// // // // // // // // // // // // // // // // // //
		// 
		//   Check to see if the given response code is a
		//   redirect.
		// 
		// // // // // // // // // // // // // // // // // //
		public static bool IsRedirectStatus(ContentKind response) {
			// The range is 300 to 399 inclusive: 302 and 304 count, while 299 and 400 do not. Both
			// connectors call this only after a send has thrown, to decide whether to swallow the
			// failure.
			bool redirect = response.f() >= 300 && response.f() < 400;
			return redirect;
		}
		
		// // // // // // // // // // // // // // // // // //
		// 
		//   Check for the "NOTHROW" value in the
		//   "FollowRedirects" input.
		// 
		// // // // // // // // // // // // // // // // // //
		public static bool ApplyRedirectPolicy(BatchResponse settings) {
			bool noThrow = false;
			// NOTHROW, as matched by HV, is rewritten to "false" in the settings so redirects are
			// not followed. The true return tells the caller to swallow the resulting 3xx failure,
			// and any other value leaves the settings untouched and returns false.
			string followRedirects = settings.dI("followredirects");
			bool other = !StringUtil.HV(followRedirects, "nothrow");
			if (!other) {
				settings.pL("followredirects", "false");
				noThrow = true;
			}
			
			return noThrow;
		}
		
		/// <summary>
		/// Keeps only '@', ASCII digits and ASCII letters, so "my-cookie_1" becomes "mycookie1".
		/// Names that differ only in dropped characters map to the same output key, and a name with
		/// none of these characters gives an empty suffix.
		/// </summary>
		private static string CleanName(string name) {
			string cleaned = "";
			for (int index = 0; index < name.Length; index++) {
				char ch = name[index];
				bool skip = !ch.Equals('@') && 
				// '0' .. '9'
				(ch < '0' || ch > '9') && 
				// 'A' .. 'Z'
				(ch < 'A' || ch > 'Z') && 
				// 'a' .. 'z'
				(ch < 'a' || ch > 'z');
				if (!skip)
					cleaned += ch;
			}
				
			return cleaned;
		}
		
		
		// // // // // // // // // // // // // // // // // //
		// 
		//   Since there can be multiple cookies with the
		//   same name, this function adds the proper
		//   index to the cookie name before storing it on
		//   the request object.
		// 
		// // // // // // // // // // // // // // // // // //
		public static void WriteCookies(IRequestContext context, ColumnSchema cookies) {
			// allcookies collects the raw, uncleaned names as "name=value;" in enumeration order.
			// For example, a=1 plus b with values 2 and 3 gives "a=1;b=2;b=3;". It is written even
			// when there are no cookies.
			string allCookies = "";
			KeyEnumerator keys = cookies.e();
			while (keys.SO()) {
				
				string name = (string)keys.MZ();
				// A BatchPartList value writes each entry under the same "cookie:name#" key. Any
				// other value is written once under "cookie:name" without the '#'.
				bool single = !(cookies.w(name) is BatchPartList);
				if (!single) {
					BatchPartList values = (BatchPartList)cookies.w(name);
					for (int index = 0; index < values.G(); index++) {
						string value = (string)values.m(index);
						
						context.pO("cookie:" + CleanName(name) + "#", value);
						
						string previous = allCookies;
						allCookies = previous + name + "=" + value + ";";
					}
				}
				else {
					string value = (string)cookies.w(name);
					
					context.pO("cookie:" + CleanName(name), value);
					
					string previous = allCookies;
					allCookies = previous + name + "=" + value + ";";
				}
			}
			
			context.pO("allcookies", allCookies);
		}
		
		
		// // // // // // // // // // // // // // // // // //
		// 
		//   Since there can be multiple headers with the
		//   same name, this function adds the proper
		//   index to the header name before storing it on
		//   the request object.
		// 
		// // // // // // // // // // // // // // // // // //
		public static void WriteHeaders(IRequestContext context, ColumnSchema headers) {
			KeyEnumerator keys = headers.e();
			while (keys.SO()) {
				
				string name = (string)keys.MZ();
				// Uses the same split between single values and lists as WriteCookies, but
				// produces no combined output; each list entry is written under "header:name#".
				bool single = !(headers.w(name) is BatchPartList);
				if (!single) {
					BatchPartList values = (BatchPartList)headers.w(name);
					for (int index = 0; index < values.G(); index++) {
						string value = (string)values.m(index);
						
						context.pO("header:" + CleanName(name) + "#", value);
					}
				}
				else {
					string value = (string)headers.w(name);
					
					context.pO("header:" + CleanName(name), value);
				}
			}
		} // end of function WriteHeaders()
		
		
		
		public static string EncodeAsciiBase64(string text) {
			// Encoding.ASCII replaces every character above 127 with '?', so non-ASCII content is
			// not preserved in this output.
			string encoded = StringUtil.Ti(
			Cipher.j(System.Text.Encoding.ASCII.GetBytes(text)));
			return encoded;
		}
		
		
		// // // // // // // // // // // // // // // // // //
		// 
		//   Combine all of the various inputs into one.
		//   Web service actions can be overloaded so that
		//   the proper action is used depending on inputs
		//   or router values.  Each of those methods can
		//   declare different inputs and bzcause of that,
		//   sometimes the connection will have inputs that
		//   are stored on the method. To handle this, we
		//   simply combine the two into one.
		// 
		// // // // // // // // // // // // // // // // // //
		public static BatchResponse CreateRequestParams(IRequestContext context) {
			// MF's object is the one returned and later changed by ApplyRedirectPolicy and
			// CreateConnection. MK's object is passed first to StringUtil.dg, along with false.
			BatchResponse settings = context.MF();
			StringUtil.dg(context.MK(), settings, false);
			
			return settings;
		}
		
		
		// // // // // // // // // // // // // // // // // //
		// 
		//   Retrieve the connection manager based on the
		//   given inputs. The manager param is added
		//   only to be used for code organization and to
		//   separate this logic from the HttpGet and 
		//   HttpPost code, which is where this function
		//   is used.
		// 
		// // // // // // // // // // // // // // // // // //
		public static HttpRequest CreateConnection(IRequestContext context, BatchResponse settings) {
			// When dF gives no positive count for connectionpoolkey, the default key HttpOps is
			// written.
			bool hasKey = settings.dF("connectionpoolkey") > 0;
			if (!hasKey)
				settings.pL("connectionpoolkey", "HttpOps");
			
			// Verbosity falls back to the Connection object's Verbosity property only when Ts
			// holds for the settings value and the context has a Connection object.
			hasKey = !StringUtil.Ts(settings.dI("verbosity"));
			if (!hasKey) {
				ServiceContext connection = (ServiceContext)context.xL("Connection");
				hasKey = connection == null;
				if (!hasKey)
					settings.pL("verbosity", connection.FI("Verbosity"));
			}
				
			// Both defaults above are written into settings before the request is built from them
			// together with UriFormatter.ji's result.
			HttpRequest request = new HttpRequest(settings, UriFormatter.ji(context));
			
			return request;
		}
		
	} // end of class HttpSupport
	
}
