/*
 * Base for the single-request REST operations: y builds the HTTP request for a URL and stores its
 * Ub in w, which subclasses then send and check.
 */
using System;

namespace obdevan
{
	internal class dIa
	{
		// Public Members
		public Ub w;

		// Helper Methods
		public void y(Uqm context, string url)
		{
			dO request = new dO(context.FU());
			w = new Ub(request);
			// In the ntlm case a form digest is fetched first; otherwise the OAuth access token is
			// sent as a Bearer authorization.
			if (Lc.Mx(context.PY(""), "ntlm"))
			{
				a(request, url);
			}
			else
			{
				request.z("Bearer " + context.PY("OAuthAccessToken"));
			}
			request.hR("application/json;odata=verbose");
			request.l("application/json;odata=verbose");
			// Set after a, which points the same request at contextinfo; this call restores the
			// operation's own URL.
			request.JN(url);
		}

		public void a(dO request, string url)
		{
			if (url.IndexOf("/_api/") > -1)
			{
				url = UJJ.a(url, 0, url.IndexOf("/_api/") + 6);
				request.JN(url + "contextinfo");
				Ub response = new Ub(request);
				string body = new dg().Q(response);
				Xce document = new Xce();
				document.SP(body);
				if (document.SS("/GetContextWebInformation/FormDigestValue"))
				{
					document.a("/GetContextWebInformation/FormDigestValue");
					request.G("X-RequestDigest", document.f());
				}
			}
		}
	}
}
