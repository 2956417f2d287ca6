/*
 * Signs in through an SSO URL in three steps. First, cS checks url, user, account and password.
 * Next, RequestSsoUrl posts the account and domain to session/authenticator-request and keeps the
 * returned ssoUrl. Finally, a GEE built on that URL produces the samlresponse value put into czg.
 * A SessionLoginRequest is then run through N.fY with this object as the CB callback, and its PA
 * only calls N.Ef.
 */
using System;
namespace owo220a
{
internal class OktaSsoAuthenticator : Gom, mI, CB
{
	private string ssoUrl;
	public string PB()
	{
		string result;
		result = null;
		return result;
	}
	public void cS(VTd settings)
	{
		this.p(settings);
		bool skip;
		skip = !IF.Uq(settings.HY("url"));
		string[] args;
		if (!skip)
		{
			string urlCode = "CoreException";
			string urlFormat = "The parameter \'{0}\' is missing from connection string.";
			args = new string[1];
			args[0] = "url";
			throw new Ad(urlCode, IF.sf(urlFormat, args));
		}
		skip = !IF.Uq(settings.HY("user"));
		if (!skip)
		{
			string userCode = "CoreException";
			string userFormat = "The parameter \'{0}\' is missing from connection string.";
			args = new string[1];
			args[0] = "user";
			throw new Ad(userCode, IF.sf(userFormat, args));
		}
		skip = !IF.Uq(settings.HY("account"));
		if (!skip)
		{
			string accountCode = "CoreException";
			string accountFormat = "The parameter \'{0}\' is missing from connection string.";
			args = new string[1];
			args[0] = "account";
			throw new Ad(accountCode, IF.sf(accountFormat, args));
		}
		// The password error fires only when both the password and samlresponse checks hold, so
		// either value is enough.
		skip = !IF.Uq(settings.HY("password")) || !IF.Uq(settings.HY("samlresponse"));
		if (!skip)
		{
			string passwordCode = "CoreException";
			string passwordFormat = "The parameter \'{0}\' is missing from connection string.";
			args = new string[1];
			args[0] = "password";
			throw new Ad(passwordCode, IF.sf(passwordFormat, args));
		}
		// This call must come first, because it sets ssoUrl, which the GEE on the next line uses.
		this.RequestSsoUrl();
		czg.nT("samlresponse", new GEE(ssoUrl, (dG)settings.Hn("connection")).EH(settings));
		SessionLoginRequest loginRequest;
		loginRequest = new SessionLoginRequest();
		this.N.fY((mI)loginRequest, czg, (CB)this);
	}
	private void RequestSsoUrl()
	{
		VCR requestUrl;
		requestUrl = new VCR();
		string url;
		url = this.N.HY("url");
		bool skip;
		skip = url[url.Length - 1] == '/';
		if (!skip)
		{
			url += "/";
		}
		requestUrl.AT(url).AT("session/authenticator-request");
		VCL data;
		data = new VCL();
		data.Add((object)"ACCOUNT_NAME");
		data.Add((object)this.N.HY("account"));
		data.Add((object)"AUTHENTICATOR");
		string domain;
		// The domain value is sent as the AUTHENTICATOR entry, and a failing domain stops the call
		// before any request is made.
		domain = IF.Um(this.N.HY("domain"), this.N.HY("ssoidpdomain"));
		skip = !IF.Uq(domain);
		if (!skip)
		{
			throw new Ad("CoreException", "The OKTA Domain was missed from the connection string.");
		}
		data.Add((object)domain);
		VCL body;
		body = new VCL();
		body.Add((object)"inFlightCtx");
		body.Add((object)new GjV());
		body.Add((object)"data");
		body.Add((object)data);
		VG parser;
		parser = new VG();
		string code;
		string message;
		code = null;
		message = null;
		// IG exceptions propagate unchanged, and any other failure, including the Ad thrown
		// inside, is rewrapped as an Ad coded CoreException.
		try
		{
			string response;
			response = a(requestUrl.ToString(), Gom.q(body));
			parser.s(response);
			parser.U(true);
			parser.l();
			bool success;
			success = false;
			// success defaults to false, so a reply without /json/success follows the error path.
			skip = !parser.h("/json/success");
			if (!skip)
			{
				parser.x("/json/success");
				success = IF.Us(parser.j(), false);
			}
			skip = !success;
			if (!skip)
			{
				parser.x("/json/data/ssoUrl");
				ssoUrl = IF.Uz(parser.j(), true);
				parser.x("/json/data/tokenUrl");
			}
			else
			{
				skip = !parser.h("/json/code");
				if (!skip)
				{
					parser.x("/json/code");
					code = parser.j();
				}
				skip = !parser.h("/json/message");
				if (!skip)
				{
					parser.x("/json/message");
					message = parser.j();
				}
				VCR text;
				text = new VCR();
				skip = IF.Uq(code);
				if (!skip)
				{
					// For example, code 12 with the message Bad login produces 'Error: [12] Bad
					// login'.
					text.AT("[").AT(code).AT("] ");
				}
				skip = IF.Uq(message);
				if (!skip)
				{
					text.AT(message);
				}
				// With neither code nor message, nothing is thrown and ssoUrl keeps its previous
				// value, which is null on first use.
				skip = text.F() <= 0;
				if (!skip)
				{
					throw new Ad("CoreException", "Error: " + text.ToString());
				}
			}
		}
		catch (IG ex)
		{
			throw ex;
		}
		catch (Exception ex)
		{
			throw new Ad("CoreException", IF.nW(ex), ex);
		}
	}
	public void PA(VWX response)
	{
		this.N.Ef();
	}
}
}
