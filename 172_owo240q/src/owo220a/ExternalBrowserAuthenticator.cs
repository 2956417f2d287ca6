/*
 * Sends the externalbrowser authenticator request and keeps the sign-in details from the reply. cS
 * checks user and may take the account from the host part of url. It then posts account, port,
 * client version and user to session/authenticator-request and feeds the reply through
 * AuthenticatorResponseHandler. If the handler saw a true success value, ssourl, tokenurl and
 * proofkey are written into settings, followed by settings.Ef(). Otherwise an Ad built from the
 * reply's message and code is thrown.
 */
using System;
namespace owo220a
{
internal class ExternalBrowserAuthenticator : Gom, mI
{
	public string PB()
	{
		string result;
		result = null;
		return result;
	}
	public void cS(VTd settings)
	{
		this.p(settings);
		string clientVersion;
		clientVersion = this.N.HY("snowflakeversion");
		string url;
		url = this.N.HY("url");
		string user;
		user = this.N.HY("user");
		string account;
		account = this.N.HY("account");
		bool skip;
		skip = !IF.Uq(user);
		if (!skip)
		{
			string code = "CoreException";
			string format = "The parameter \'{0}\' is missing from connection string.";
			string[] args = new string[1];
			args[0] = "user";
			throw new Ad(code, IF.sf(format, args));
		}
		int schemeIndex;
		int dotIndex;
		skip = !IF.Uq(account) || IF.Uq(url);
		if (!skip)
		{
			schemeIndex = url.IndexOf("://");
			dotIndex = url.IndexOf(".");
			skip = schemeIndex <= 0 || dotIndex <= schemeIndex;
			if (!skip)
			{
				account = VCm.t(url, schemeIndex + 3, dotIndex);
			}
		}
		int port;
		port = IF.z(this.N.HY("port"), 80);
		VCR requestUrl;
		requestUrl = new VCR();
		try
		{
			requestUrl.AT(url);
			// An empty url makes this index throw, and the catch below turns that into an Ad with
			// an empty code.
			skip = url[url.Length - 1] == '/';
			if (!skip)
			{
				requestUrl.AT("/");
			}
			requestUrl.AT("session/authenticator-request");
		}
		catch (Exception ex)
		{
			Exception error;
			error = ex;
			throw new Ad("", IF.nW(error), error);
		}
		VCL data;
		// data is a flat list of alternating keys and values, and body nests it under 'data' next
		// to a new GjV under 'inFlightCtx'.
		data = new VCL();
		data.Add((object)"ACCOUNT_NAME");
		data.Add((object)account);
		data.Add((object)"AUTHENTICATOR");
		data.Add((object)"externalbrowser");
		data.Add((object)"BROWSER_MODE_REDIRECT_PORT");
		data.Add((object)port);
		data.Add((object)"CLIENT_APP_VERSION");
		data.Add((object)clientVersion);
		data.Add((object)"CLIENT_APP_ID");
		data.Add((object)"JDBC");
		data.Add((object)"LOGIN_NAME");
		data.Add((object)user);
		VCL body;
		body = new VCL();
		body.Add((object)"inFlightCtx");
		body.Add((object)new GjV());
		body.Add((object)"data");
		body.Add((object)data);
		ExternalBrowserAuthenticator.AuthenticatorResponseHandler handler;
		handler = new ExternalBrowserAuthenticator.AuthenticatorResponseHandler();
		VG parser;
		parser = new VG((VE)handler);
		// IG exceptions pass through unchanged, any other failure becomes an Ad coded
		// CoreException, and the parser is disposed on every path.
		try
		{
			string response;
			response = a(requestUrl.ToString(), Gom.q(body));
			parser.s(response);
			parser.U(false);
			parser.l("StringProcessingOptions=1");
			parser.l("CacheContent=False");
			parser.l();
		}
		catch (IG ex)
		{
			throw ex;
		}
		catch (Exception ex)
		{
			Exception error;
			error = ex;
			throw new Ad("CoreException", IF.nW(error), error);
		}
		finally
		{
			parser.Dispose();
		}
		// Success starts false and changes only on a parsed success value, so a reply without that
		// field takes the error branch.
		skip = !handler.Success;
		if (!skip)
		{
			settings.TW("ssourl", handler.SsoUrl);
			settings.TW("tokenurl", handler.TokenUrl);
			settings.TW("proofkey", handler.ProofKey);
			settings.Ef();
		}
		else
		{
			VCR message;
			message = new VCR();
			// For example, the message Bad account with code 12 gives 'Bad account(12)'.
			skip = IF.Uq(handler.Message);
			if (!skip)
			{
				message.AT(handler.Message);
			}
			skip = IF.Uq(handler.Code);
			if (!skip)
			{
				message.AT("(").AT(handler.Code).AT(")");
			}
			throw new Ad("CoreException", message.ToString());
		}
	}
	/// <summary>
	/// Collects fields from parse callbacks. l records the current key, E stores the value under a
	/// recognised key, and V clears the key; the remaining callbacks ignore their events.
	/// </summary>
	internal sealed class AuthenticatorResponseHandler : VE
	{
		public bool Success;
		public string SsoUrl;
		public string TokenUrl;
		public string ProofKey;
		public string Code;
		public string Message;
		private string currentKey;
		public AuthenticatorResponseHandler()
		{
			Success = false;
		}
		public void E(string value)
		{
			bool skip;
			skip = !IF.Uj("tokenUrl", this.currentKey);
			if (!skip)
			{
				TokenUrl = this.NullIfLiteral(value);
			}
			else
			{
				skip = !IF.Uj("ssoUrl", this.currentKey);
				if (!skip)
				{
					SsoUrl = this.NullIfLiteral(value);
				}
				else
				{
					skip = !IF.Uj("proofkey", this.currentKey);
					if (!skip)
					{
						this.ProofKey = this.NullIfLiteral(value);
					}
					else
					{
						skip = !IF.Uj("success", this.currentKey);
						if (!skip)
						{
							try
							{
								// If the conversion throws, Success keeps its earlier value.
								Success = IF.Us(value, false);
							}
							catch (Exception)
							{
							}
						}
						else
						{
							skip = !IF.Uj("code", this.currentKey);
							if (!skip)
							{
								this.Code = this.NullIfLiteral(value);
							}
							else
							{
								skip = !IF.Uj("message", this.currentKey);
								if (!skip)
								{
									Message = this.NullIfLiteral(value);
								}
							}
						}
					}
				}
			}
		}
		public void i()
		{
		}
		public void V(string name)
		{
			this.currentKey = null;
		}
		public void B(int index, string name)
		{
		}
		public void u(string name)
		{
		}
		public void Q(string name)
		{
		}
		public void H()
		{
		}
		public void l(string name)
		{
			this.currentKey = name;
		}
		/// <summary>
		/// Turns the literal text null into a real null. Every other value, including null itself,
		/// is returned unchanged.
		/// </summary>
		private string NullIfLiteral(string value)
		{
			string result;
			bool keep;
			keep = value == null || !value.Equals("null");
			if (!keep)
			{
				result = null;
			}
			else
			{
				result = value;
			}
			return result;
		}
	}
}
}
