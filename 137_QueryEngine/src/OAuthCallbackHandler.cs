/*
 * Runs a local HTTP endpoint that takes the browser redirect at the end of an OAuth sign-in. It
 * pulls the authorization code or implicit-flow token out of the request's query string and stores
 * it, with related values, on the bound OAuthSettings object. Incoming bytes reach OnDataReceived
 * and are buffered in stringStream until a chunk is flagged complete. A GET request then goes to
 * StoreUrlParameters, plus GetImplicitToken (version 2.0 with implicit grant) or
 * GetAuthorizationCode. The reply is the success page once a value is found, the error page when
 * the query shows an error or an earlier redirect, and otherwise a script that moves a URL
 * fragment into the query.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;

namespace QueryEngine
{
	/// <summary>
	///  AuthenticationCodeListener
	/// </summary>
	sealed class OAuthCallbackHandler : CommandOptions, CommandSettings
	{
		/// <summary>
		/// The listener is handed this object, which implements the callback members below.
		/// </summary>
		ProviderRequest m_listener = null;
		OAuthSettings m_parent = null;
		/// <summary>
		/// True while the flow awaits a final reply; cleared when the success or error page is
		/// sent, when StopListening runs, or on any exception in OnDataReceived.
		/// </summary>
		bool m_waitHttpFinish = false;
		/// <summary>
		/// Set once a success page is sent; after that OnDataReceived skips further GET requests
		/// and sends them no reply.
		/// </summary>
		bool m_isResponseOK = false;
		string okResponse = "";
		string errorResponse = "";
		/// <summary>
		/// Accumulates request text across partial chunks until one arrives with isComplete set.
		/// </summary>
		SqlBuilder stringStream = new SqlBuilder();

		#region Constructor method
		/// <summary>
		/// Initialization
		/// </summary>
		/// <param name="parent">The settings object to bind</param>
		public OAuthCallbackHandler(OAuthSettings parent)
		{
			// SetThreadCount can later replace the value passed to tq here.
			m_listener = new ProviderRequest(this);
			m_listener.tq(3);
			m_listener.th(0x10000);
			m_listener.tt(true);
			m_parent = parent;
		}
		#endregion

		#region HTTP interface
		public OAuthSettings GetSettings()
		{
			OAuthSettings parent = m_parent;
			return parent;
		}
		public void SetResponding(bool b)
		{
			m_waitHttpFinish = b;
		}

		public bool IsResponding()
		{
			bool flag = m_waitHttpFinish;
			return flag;
		}

		public void BeginListening()
		{
			this.SetResponding(true);
			m_listener.to(true);
		}

		/// <summary>
		/// m_isResponseOK is left as it is, so a handler that already answered with success keeps
		/// ignoring GET requests.
		/// </summary>
		public void StopListening()
		{
			this.SetResponding(false);
			m_listener.n();
		}

		public void Shutdown()
		{
			m_listener.B();
		}

		public void SetTimeout(int port)
		{
			m_listener.tD(port);
		}

		public int GetTimeout()
		{
			int port = m_listener.W();
			return port;
		}

		public void SetHostName(string host)
		{
			m_listener.tb(host);
		}

		public string GetHostName()
		{
			string host = m_listener.V();
			return host;
		}

		public bool IsResponseSent()
		{
			bool flag = m_isResponseOK;
			return flag;
		}

		public bool IsRunning()
		{
			bool flag = m_listener.M();
			return flag;
		}

		public void SetThreadCount(int state)
		{
			m_listener.tq(state);
		}

		/// <summary>
		/// Runs the id bytes through StringUtil.jU, uses the result with SymmetricCipher.j to
		/// decrypt the stored text, and hands the bytes to the listener; any exception is swallowed
		/// and nothing is passed on.
		/// </summary>
		public void LoadEncryptedPage()
		{
			string key = "tG4WDTIdlQUMYxUzpgs4KZHM+9Bl/XYAwMgu69SP9F7k99OzcHPKGxIRmQJBUDgAZorJ0HXoKDmVZjDNeaVDOxDpoUwrHp9ywKGlBbo9ZLz1s68egxxMZwItJHOEftvzTA1qTrQPoIADYI3N6iL5EayldWI7cGYcG5UPSX3wJvPFwgxBvpq2OIoTSnsqEq4d42wn5oH5/GvB9+7yio8zPoWJFRhLC0o8TemoA2LrkempiRAUskWDpDM92WoiynLHfmBxj/hQW7bsyWC+5k3q79vQUGh/5icGLYo/MItzdY/McPQYjRgNJbYp++58Jph9USZ9NWwhczxCDNo8FTcwKUr3BCaFjysJgO1+BUGx1ReB8+v00//GBe4geq5kNwYXdZqKx1zpVAmN+hA9hMyOt5FNvmjPn01Rk0nRWGjN4hf+4HkieIRPoOTgIwsUuT2cxDTgwB+/TiY/9zlsszcDw192OTNB5Pra8jms0AXUwABPcleeJqJb6N0epfco+pexwS3I/pku6Kl97vVNjWmzaByc/LSDSD3jD4Adasq7xHhgFPJSFBsSKpzqXLC6V2rr7uR1o1WByhG9rJplaNmYuQK8DIWAriO7aImXdse7uhirk+a1qvaYV3egWKvXlUO9Zj7s+3jOy3H1Z/Mg4W93hHEl3qrmkBpBZdGhSsZIy4FCKLTPyrYFJKoLAra3BUIL873hBSpZr5jLa2A4L8MIZ4GghbfmjW+Xr/2xnteMQ4KHYcPxP699c8EliT1hBGcGFM+RYe/IGNczLTvoaHG/JEOFjTuAA0S2Qu85vb81iXtvVDVo+4l+0NFWOlO1GCdWY83NpYsbZ/0pAiAPLpxlWvmFHjS9FgbqKtw6kqnKAkqP/QPA8LoeIr87uIKc2+WOh3ZC2tnk2AZJhgjYbYQVUFrD2Qou8LRkBHuFDet8L0grJxehY5cWMB6nU78DFn7ZxFJ7Vr+5fFkRcPGSOc7SahsU98e02rzHgCjSQIWV+eIpN5HSOLJqh+Jv4kNV5UiCnxEC0Num7t4fADRB1emPn0RpdS24J25/IMhn1hqowZoX/4qS1IUPIA/q+v1W7+ZJJrQuXBw0O6dfon4FMFVkIBiN/BoQTjn4rU4KWV5+vjzkjyb8QFDBI+RyvSpzIf1+bOjmNrwD3tsariVTDAp+NvZWiAchhnEpkvTnh1vCKpWmgzsJvkT6+R6eazL/bpohBV3WVbrzXFMIr8iOGSWn25mv8MbUiJjgUsefMzP7/Its4IG7q+PIMjXCKKrq+mOTIEMuM1ICJ52uzOa6dW3C0wmlrcFd1l4TvgrYIrsvgEZo4IqFhDBOav2nTq++nPHe4EvgdBpkcZBY3tuNQzTc2+HIfj+1/YK9eAHk5TeBjF5UfyRQW4tLe4Xj8o2S9U23i9nyMbTQQW+v9YbsgccOGj9+/5B4ZLWLoKrChip0mrBrejmjzAa7BS30iFzliRqZpr7X/FB9a9mfGglfUjLF1CRlZU7KjMcTp6UuRBFTNpENvQFwyHm0ZdMaS+dYn4y1Z2omB5JTxU7KzJEMxsVvriACjEJuLH3tfc2wCFUW5SwSxghM5uxAmCqEoEej7D0wsMS6deoxZ5WFDrI64eX8sG9MB5UJen/OBAVuooAdTM7QJbL2B2U99EHzqZi9+TFARvSjNTEk9eFxz2qOXRj+RPOvmnzAuoskJ1W4qisRTEL+TJNIkYzWQUqRP1DdoaplmBQ30w0ZjszVREol7E54wAC0ffMU0kntczO0G0Ej4yZHiKkDVa374c5O5wZN8oMtThsBy8886UOk+mVw3IupH2O55xf+chnEvIVYdVVR0VYfktXJO0ASsfeWDHMn1EgSl8EK82VIb348CoINAZWmUtSWNMpp0RvbkRamhMCvNwts8p7vPEetm5LeP8UMc5uvm8VYcWfm3zWSp1kC7tFUnXiBCKj8ItwHtcTZO59h18F7f/e1sVQnQlw7fXJWixuZbmpn2Md1XOC+SfiQHRVKiA==";
			byte[] id = Encoding.ASCII.GetBytes("PAGE_KEY_PLACEHOLDER");
			try
			{
				byte[] text = SymmetricCipher.j(StringUtil.jU(id), key);
				m_listener.R(7, text, "test", "*");
			}
			catch (Exception)
			{
				return;
			}
		}

		public void SetSuccessPage(string response)
		{
			okResponse = response;
		}

		public void SetErrorPage(string response)
		{
			errorResponse = response;
		}

		public string GetParameter(string name)
		{
			string value = m_listener.tu(name);
			return value;
		}
		#endregion
		#region Process the first GET method request sent to the local address
		/// <summary>
		/// Returns the value whose key equals m_parent.VerifierParameterName(), after storing it
		/// with m_parent.Verifier, or an empty string when there is no '?' past index 0 or no key
		/// matches. The query runs from after the first '?' to the next space, so "GET /cb?code=abc
		/// HTTP/1.1" yields "code=abc". The error, error_description and error_uri values read
		/// before the match are passed to the parent as they come.
		/// </summary>
		private string GetAuthorizationCode(string request)
		{
			if (request.IndexOf('?') > 0)
			{
				// The "&melmetro=true" marker switches on a second decoding step for every value.
				bool urlSafe = request.Contains("&melmetro=true");

				string requestData = LikeMatcher.R(request, request.IndexOf('?') + 1, request.IndexOf(' ', request.IndexOf('?')));
				JsonArray keys = new JsonArray();
				JsonArray values = new JsonArray();
				try
				{
				// A CdcException from parsing is ignored, and the loop runs over whatever the two
				// arrays hold.
				StringUtil.R(requestData, keys, values, 1, new string[] {"&","="}, true);
				}
				catch (CdcException ex)
				{
				}
				for (int i=0;i<keys.Y();i++)
				{
					string key = (string)keys.Q(i);
					string val = (string)values.Q(i);
					if (StringUtil.wF(key)) continue;

					try
					{
						// If decoding throws, the value is kept as it was and is still matched
						// against the keys.
						val = StringUtil.ww(val);
						if (urlSafe)
							val = StringUtil.jw(val);
					}
					catch (Exception ex) {}

					if (m_parent.VerifierParameterName().Equals(key))
					{
						m_parent.Verifier(val);
						// Returns at the first match, so error fields placed after it in the query
						// are not read.
						return val;
					}
					else if (key.Equals("error"))
					{
						m_parent.JwtKeyPath(val);
					}
					else if (key.Equals("error_description"))
					{
						m_parent.AuthCode(val);
					}
					else if (key.Equals("error_uri"))
					{
						m_parent.ResponseCode(val);
					}
				}
			}

			return "";
		}
		#endregion

		#region Process HTTP requests directly from this object
		/// <summary>
		/// Copies every query pair into m_parent.UrlParams(), skipping pairs for which
		/// StringUtil.wF(val) is true. Unlike the other parsers it tests the value rather than the
		/// key, and it applies only one decoding step.
		/// </summary>
		private void StoreUrlParameters(string request)
		{
			if (request.IndexOf('?') > 0)
			{
				string requestData = LikeMatcher.R(request, request.IndexOf('?') + 1, request.IndexOf(' ', request.IndexOf('?')));
				JsonArray requestKeyValues = new JsonArray();
				JsonArray requestValues = new JsonArray();
				try
				{
				StringUtil.R(requestData, requestKeyValues, requestValues, 1, new string[] {"&","="}, true);
				}
				catch (CdcException ex)
				{
				}

				for (int i=0;i<requestKeyValues.Y();i++)
				{
					string key = (string)requestKeyValues.Q(i);
					string val = (string)requestValues.Q(i);

					if (StringUtil.wF(val)) continue;

					try
					{
						val = StringUtil.ww(val);
					}
					catch (CdcException ex) {}

					m_parent.UrlParams().R(key, val);
				}
			}
		}
		#endregion

		#region Perform authorization request
		/// <summary>
		/// Parses the query only when the version, read through StringUtil.AS with "1.0" as
		/// fallback, equals "2.0"; otherwise it returns an empty string. access_token goes to
		/// Token, refresh_token to RefreshToken, and expires_in, converted by StringUtil.Aq with -1
		/// as fallback, to MaxRedirects.
		/// </summary>
		private string GetImplicitToken(string request)
		{
			if (request.IndexOf('?') > 0)
			{
				string resultString = "";

				string version = StringUtil.AS(m_parent.Version(), "1.0");

				if (version.Equals("2.0"))
				{
					bool urlSafe = false;

					if (request.IndexOf('?') > 0)
					{
						urlSafe = request.IndexOf("&melmetro=true") > -1;

						string requestData = LikeMatcher.R(request, request.IndexOf('?') + 1, request.IndexOf(' ', request.IndexOf('?')));
						JsonArray requestKeyValues = new JsonArray();
						JsonArray requestValues = new JsonArray();
						try
						{
						StringUtil.R(requestData, requestKeyValues, requestValues, 1, new string[] {"&","="}, true);
						}
						catch (CdcException ex)
						{
						}
						for (int i=0;i<requestKeyValues.Y();i++)
						{
							string key = (string)requestKeyValues.Q(i);
							string val = (string)requestValues.Q(i);

							// A value that fails to decode is dropped entirely, unlike in
							// GetAuthorizationCode, where it is kept raw.
							try
							{
								val = StringUtil.ww(val);
							}
							catch (Exception ex) { continue; }

							if (key.Equals("access_token"))
							{
								// The returned string holds the once-decoded value; only the copy
								// stored in Token gets the second step when the marker is present.
								resultString = val;

								if (urlSafe)
								{
									try
									{
										m_parent.Token(StringUtil.jw(val));
									}
									catch (Exception ex) {}
								}
								else
								{
									m_parent.Token(val);
								}
							}
							if (key.Equals("refresh_token"))
							{
								m_parent.RefreshToken(val);
							}
							if (key.Equals("expires_in"))
							{
								try
								{
									m_parent.MaxRedirects(StringUtil.Aq(val, -1));
								}
								catch (Exception ex) {}
							}
						}
					}
				}

				return resultString;
			}

			return "";
		}
		#endregion

		#region OAuthListener Member
		/// <summary>
		/// Left empty; of the callbacks, only OnDataReceived has behaviour.
		/// </summary>
		public void OnErrorInfo(string sRemoteHost, int port, string data)
		{
		}

		public void OnFlagsReceived(string sRemoteHost, int port, bool[] isComplete)
		{
		}

		public void OnDataReceived(string sRemoteHost, byte[] buffer, bool isComplete)
		{
			try
			{
				if (buffer.Length > 0)
				{
					string request = StringUtil.Mi(buffer, "UTF-8");
					stringStream.Py(request);

					if (isComplete)
					{
						request = stringStream.ToString();
						// Empties the buffer so the next request starts fresh.
						stringStream.W(0);
					}
					else
					{
						return;
					}

					#region Parse content

					// Only GET requests are handled; favicon requests and every request after a
					// success reply get no answer.
					if (request.StartsWith("GET ") && !(StringUtil.k(request, "favicon.ico", true) || m_isResponseOK))
					{

						// The blank line that ends the headers is added together with
						// Content-Length below.
						string response = "HTTP/1.1 200 OK\r\nContent-Type: text/html\r\n";

						string result = "";

						this.StoreUrlParameters(request);

						if (StringUtil.Ay(GetSettings().Version(), "2.0") && StringUtil.Ay(GetSettings().GrantType(), "implicit"))
						{
							result = this.GetImplicitToken(request);
						}
						else
						{
							result = this.GetAuthorizationCode(request);
						}

						if (!(StringUtil.wF(result)))
						{
							// Content-Length uses the string's character count.
							response = response + "Content-Length: " + okResponse.Length + "\r\n\r\n";
							response = response + okResponse;

							m_isResponseOK = true;
							m_listener.Y(sRemoteHost, response);
							this.SetResponding(false);
						}
						else
						{
							// The script below appends &redirect=1, so an empty result on that
							// reload means the fragment held no value either, and the error page
							// is sent.
							if (request.Contains("&redirect=1") || request.Contains("error="))
							{
								response = response + "Content-Length: " + errorResponse.Length + "\r\n\r\n";
								response = response + errorResponse;

								m_isResponseOK = false;

								m_listener.Y(sRemoteHost, response);
								this.SetResponding(false);
							}
							else
							{
								// Values in a URL fragment never reach the server; this script
								// turns "/cb#access_token=x" into "/cb?access_token=x&redirect=1"
								// and reloads. The waiting flag stays set for that second request.
								string responseData = "<script lang='javascript'>var url = window.location.toString();if (url.indexOf(\"#\") > -1) {url = url + \"&redirect=1\";window.location=url.replace(/#/, \"?\");}</script>";

								response = response + "Content-Length: " + responseData.Length + "\r\n\r\n";
								response = response + responseData;

								m_listener.Y(sRemoteHost, response);
							}
						}
					}

					#endregion
				}
			}
			catch (Exception ex)
			{
				// Any failure ends the wait and sends the exception message as raw text, with no
				// HTTP status line.
				this.SetResponding(false);
				m_listener.Y(sRemoteHost, "ERROR:" + ex.Message);
			}
		}

		public void OnStatusReceived(string sRemoteHost, int port, string data)
		{
		}

		public void OnNameReceived(string sRemoteHost, int port, string data)
		{
		}
		#endregion

		#region GSSLEventListener Member
		public void OnClosed(string sRemoteHost)
		{
		}
		#endregion

		public void OnHeaderReceived(string sRemoteHost, string sCertFingerprint)
		{
		}

		public void OnPacketReceived(string sRemoteHost, byte[] data, string domain, string uri, string cookie, bool[] allowCookie)
		{
		}

		public void OnMessageReceived(string sRemoteHost, string sRemoteHostAddr, string sRemoteHostPort, int[] verificationFlags, string[] certFingerprint, string[] issuerFingerprint, string[] status)
		{
		}
	}

	/// <summary>
	/// Its only constructor is private, so no instance can be created from outside the class.
	/// </summary>
	internal class ResponseHelpers
	{
		private ResponseHelpers()
		{
		}
	}
}
