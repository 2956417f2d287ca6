/*
 * Fills the OAuth settings of EBd from a Twitter connection's properties and sends the token
 * requests made with them. The constructor chooses OAuth 2.0 app-only settings when
 * use_app_only_authentication is true and a token is present. Otherwise it uses OAuth 1.0
 * endpoints with either a user/password body or a saved token, secret and verifier. J encodes the
 * parameters and puts them in the URL for GET or in the body for POST. It then passes this object
 * to EBx.j and returns the reply only when info.U() contains 200. N and w write messages and raw
 * data to the log file named by the logfile property.
 */
using System;
using System.Collections;

namespace rto150g {
	internal class EBn : EBd{

		internal Enf requestInfo;
		
		/// <summary>
		/// Sets up the OAuth settings from the connection properties.
		/// </summary>
		/// <param name="twitter">Connection information.</param>
		internal EBn(Enf twitter){
            bool appOnly = false;
			// An empty setting leaves appOnly false, and EKj.d is given false as its fallback.
			bool noAppOnlySetting = EKj.yU(twitter.Er("use_app_only_authentication"));
			if (! noAppOnlySetting ) {
				appOnly = EKj.d(twitter.Er("use_app_only_authentication"), false);
			}
			
			// App-only mode needs a token; without one, the OAuth 1.0 branch below runs even if
			// the setting is true.
			if (appOnly && !EKj.yU(twitter.Er("token"))) {
				this.t("2.0");
				
				this.U("https://api.twitter.com/oauth2/token");
				this.B(EKj.yT(twitter.Er("token")));
			} else {
				this.w(twitter.Er("oauth_client_id"));
				this.h(twitter.Er("oauth_client_secret"));
				this.U("https://api.twitter.com/oauth/access_token");
				this.j("https://api.twitter.com/oauth/authorize");
				this.K("https://api.twitter.com/oauth/request_token");
				this.R(twitter.Er("callbackurl"));
			

				// Upper-casing makes "app", "App" and "APP" match alike; "Web" is passed to BO as
				// the fallback value.
				var auth_type = EKj.BO (twitter.Er("authmode"), "Web").ToUpper();
				
				bool isApp = auth_type.Equals("APP");
				// In APP mode, neither a POST body nor a token is set here.
				if (!isApp){
				
					string User = twitter.Er ("user");
					string Password = twitter.Er("password");
				
					// The x_auth body needs both user and password; if either is empty, the stored
					// token, secret_key and verifier are used instead.
					bool missingCredentials = EKj.yU (User) || EKj.yU (Password);
					if( !missingCredentials){
						this.e("x_auth_mode=client_auth&x_auth_username=" + Eft.R (User) + "&x_auth_password="+ Eft.R (Password));
					}else{
						this.B(twitter.Er("token"));
						this.Q(twitter.Er("secret_key"));
						this.p(twitter.Er("verifier"));
					}
				}
			} 
		}
		
		/// <summary>
		/// Perform a request, such as apptoken or access token.
		/// </summary>
		/// <returns>A string of the JSON or raw response from the URL.</returns>
		public string J(Elp info, string type, string url, EVn parameters, Enf twitter){
			this.requestInfo = twitter;
			
			// Despite its name, serverResponse holds the encoded query string built from the
			// parameters; the reply is read into rawServer.
			string serverResponse = "";
			
			if(parameters != null && parameters.g() > 0){
			    EVB query = new EVB();
				var enumerator = parameters.GetEnumerator ();
				try {
					while (enumerator.MoveNext ()) {
						// EVn enumerates as DictionaryEntry items, so each Key and Value is turned
						// into text.
						var kvp = (System.Collections.DictionaryEntry)enumerator.Current;
						//post parameters if there are any
						query.xb (kvp.Key.ToString () + "=");
						query.xb (Eft.R (kvp.Value.ToString ()));
						query.xb ("&");
						
					}
				} finally {
					// Disposes the enumerator the way foreach would, even if a step above throws.
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null) {
						disposable.Dispose ();
					}
				}
				// Every pair was followed by &; passing an end index one below query.Q() lines up
				// with leaving that last separator off.
				serverResponse = EVm.B(query, 0, query.Q()-1);
			}
			
			// Upper-casing lets "get" or "Post" match; any other method adds neither a query nor a
			// body.
			type = type.ToUpper ();
			string rawServer = "";
			
			if (type.Equals ("GET")) {
				url += serverResponse.Length > 0 ? "?" + serverResponse : "";
			} else if (type.Equals ("POST")) {
				//write the bytes to the request output stream
				info.p(serverResponse);
				info.a("application/x-www-form-urlencoded");
				// Stored on this object as well as on the connection, before this object is passed
				// to EBx.j.
				e(serverResponse);
				Z("application/x-www-form-urlencoded");
			}
			
			info.K(EBx.j(this, type, url));
			
			bool isGet = type.Equals("GET");
			if (isGet){
				w(twitter, "Retreiving data from url:  " + url, twitter.Er("logfile"));
				info.j(url);
			} else if(type.Equals("POST")){
				w(twitter, "Posting to url: " + url, twitter.Er("logfile"));
				this.N(twitter, "Post Data", serverResponse, twitter.Er("logfile"));
				info.h(url);
			}
		
			
			// A match anywhere in info.U() counts. With no match, rawServer stays "" and "" is
			// returned.
			bool success = info.U().IndexOf("200") >= 0;
			if (success){
				try {					
					rawServer = info.n ();
				} catch (Exception ex) {		
					// A failure while reading is written to the console, and the method goes on
					// with an empty response.
					Console.Write (ex.StackTrace);
				}
			}
			
			this.N(twitter, "Response:", rawServer, twitter.Er("logfile"));
			string responseT = (rawServer); 
			
			string response = responseT;
			
			return response;
		}
		
		public void N(Enf twitter, string display, string httpSnippet, string logFile) {
            // Nothing is logged when logFile is empty.
            var noLog = EKj.yU(logFile);
			if (!noLog) {
				w(twitter, display, logFile);
		
                bool noSnippet = EKj.yU(httpSnippet);
				if (!noSnippet) {
                    EKA.y(logFile).s(2, httpSnippet + "\r\n");
				}
			}
			
		}
		
		public void w(Enf twitter, string display, string debug) {
            var noLog = EKj.yU(debug);
			
			// Writes the message after a CRLF, and only when debug names a file.
			if (!noLog){
				var v = twitter.Er("verbosity");
				
				bool hasVerbosity = !EKj.yU(v);
				if (!hasVerbosity){
					v = "2"; //Default is 2
				}
				
                EKA.y(debug).s(2, "\r\n" + display);
			}
			
		}
	}

}
