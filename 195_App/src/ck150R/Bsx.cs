namespace ck150R {
	using System;
	using System.Net;
	using System.Text;

	internal class Bsx {

		public static string o = "/";
		/// <summary>
		/// Reads the JSON data from a local file or a REST service, returning it in a plain string.
		/// </summary>
		/// <param name="request">The [query] attribute list used to make the request.</param>
		/// <returns>A string ready to process.</returns>
		protected internal string p ( BDr request ) {
			string uri = request.GC("uri");
			string text = request.GC("text");
			string method = request.GC("method");

			// The method is upper-cased so that a value such as "post" matches the comparisons
			// below.
			if ( !BHF.qd(method) ) {
				method = method.ToUpper();
			}
			string version = request.GC("version");

			// When both are given, uri is used and text is ignored.
			if ( BHF.qd(uri) && BHF.qd(text) ) {
				throw new BHW("The uri or text attribute must be specified.");
			}
			
			string result;
			bool isFilePath = false;

			if ( !BHF.qd(uri) ) {
				try {

					Uri parsedUri = new Uri(uri);

					if ( parsedUri.Host == null || "".Equals(parsedUri.Host) ) {
						isFilePath = true;
					} else {
						isFilePath = false;
					}

				} catch (Exception ex) {
					String lowerUri = uri.ToLower();

					// An http or https string that fails to parse is reported as an error rather
					// than retried as a file.
					if ( lowerUri.StartsWith("http://") || lowerUri.StartsWith("https://") ) {
						throw new BDs("getJSONData", BHF.sg(ex));
					}
					// If that didn't work, the uri is probably a file path
					isFilePath = true;
				}
				
				if (isFilePath) {
					// The content is read as UTF-8, skipping a byte order mark
					byte[] content;
					byte[] bom = { (byte) 0xEF, (byte) 0xBB, (byte) 0xBF };
					content = BHF.M(request, uri);
					try {
						// The length test keeps short files safe. A two-byte file, for example, is
						// decoded whole without indexing past its end.
						if (content.Length >= 3 && content[0] == bom[0] && content[1] == bom[1] && content[2] == bom[2]) {
							result = System.Text.Encoding.UTF8.GetString(content, 3, content.Length - 3);
						} else {
							result = System.Text.Encoding.UTF8.GetString(content);
						}
					} catch (Exception) {
						throw new BHW("UTF-8 Encoding is not supported by the current system.");
					}
				} else {
					// The URI is the URL to the REST service
					BKL client = new BKL(request.Gf());
					// The client gets the uri now and again further down, after GET and DELETE
					// parameters have been appended to it.
					client.L(uri);

					string contentType = request.GC("contenttype");

					// The data input is kept in result. Named parameters are built only when data
					// is empty, so data and paramname# are not combined.
					result = request.GC("data");
					BTa parameters = new BTa();

					if (BHF.qd(result)) {
						if ( request.Gs("paramname") > 0 ) {
							int nameCount = request.Gs("paramname");
							int valueCount = request.Gs("paramvalue");

							// For example, two names with one value throw BHW before any parameter
							// is written.
							if ( nameCount != valueCount ) {
								throw new BHW("Mismatch between paramname and paramvalue parameters.");
							}

							for ( int index = 0; index < nameCount; index++ ) {
								String name = request.fE("paramname", index);
								String value = request.fE("paramvalue", index);

								// Pairs are joined with &, so names a and b with values 1 and 2
								// give a=1&b=2 (values encoded).
								if ( index > 0 ) {
									parameters.wr("&");
								}
								parameters.wr(name);
								parameters.wr("=");

								// Values are encoded with BKi.h when the OAuth version is 1.0 or
								// 2.0, and with BHF.ql otherwise.
								if (!BHF.qd(version) && (version.Equals("1.0") || version.Equals("2.0"))) {
									parameters.wr(BKi.h(value));
								} else {
									parameters.wr(BHF.ql(value));
								}
							}
						}
					}

					if ( method.Equals("GET") || method.Equals("DELETE") ) {
						if ( parameters.N() > 0 ) {
							if (uri.IndexOf('?') > 0) {
								uri = uri + "&" + parameters.ToString();
							} else {
								uri = uri + "?" + parameters.ToString();
							}
						}
						client.L(uri);
					} else if ( method.Equals("POST") || method.Equals("PUT") ) {
						// An empty content type defaults to form encoding, so plain data is
						// encoded like a parameter.
						if ( BHF.qd(contentType) ) {
							contentType = "application/x-www-form-urlencoded";
						}

						// Data is encoded only for form content. Any other content type sends the
						// data as given.
						if (!BHF.qd(result)) {
							if (contentType.Equals("application/x-www-form-urlencoded")) {
								if (!BHF.qd(version) && (version.Equals("1.0") || version.Equals("2.0"))) {
									parameters.wr(BKi.h(result));
								} else {
									parameters.wr(BHF.ql(result));
								}
							} else {
								parameters.wr(result);
							}
						}

						client.d(parameters.ToString());
					}
					// The content type is set whatever the method is.
					client.V(contentType);
					
					// Set header information for authorization
					try {
						//OAuth Information
						if (!BHF.qd(version) && (version.Equals("1.0") || version.Equals("2.0"))) {
							// The OAuth object is built from the request. When parameters were
							// written, it also takes client.R() for the signature.
							BKn oauth = BKn.aO(request);
							oauth.Eh(contentType);
							
							if (parameters.N() > 0) {
								//params for the hash
								oauth.Z(client.R());
							}
							// The header is computed from the method and client.T(), so it must be
							// set after the uri and body above.
							client.N("Authorization", BKi.e(oauth, method, client.T()));
						}

						// The request is sent last, once the uri, body, content type and headers
						// are all in place.
						client.F(method);
					} catch ( Exception ex ) {
						// When the failed call left response text, that text becomes the error
						// message. Otherwise the original exception is wrapped.
						if ( client.e() != null && !client.e().Equals("")) {
							throw new BHW(client.e());
						} else {
							throw new BHW(ex);
						}
					}

					// The message names the uri input as given, not the uri with appended
					// parameters.
					if ( client.e() == null ) {
						throw new BHW("Unable to do a " + method + " on " + request.GC("uri"));
					}
					result = client.e();
				}
			} else {
				result = text;
			}
			return result;
		}

		/// <summary>
		/// These proxy, firewall, header and logging inputs are spliced into BsF's input catalogue.
		/// </summary>
		public static string y = "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=header:name#            desc='The name for each custom header to pass with the request.' /><input name=header:value#           desc='The value for each custom header to pass with the request.' /><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>";
		/// <summary>
		/// p compares the version input against 1.0 and 2.0, and Bss.R fills several of the keys
		/// named here.
		/// </summary>
		public static string I = "<input name='version' values='Disabled,1.0,2.0' default='Disabled' desc='The OAuth version. Use OAuth to authorize requests.'/><input name='token' desc='The request token for OAuth.'/><input name='token_secret' desc='The request token secret. OAuth 1.0 only.'/><input name='sign_method' values='HMAC-SHA1,PLAINTEXT' default='HMAC-SHA1' desc='The signature method used to calculate the signature for OAuth 1.0.' /><input name='client_id' desc='The client Id. OAuth 1.0 only.'/><input name='client_secret' desc='The client secret. OAuth 1.0 only.'/><input name='other_options' desc='Other options to control the behavior of OAuth.'/>"; // OAuth inputs
	}
}
