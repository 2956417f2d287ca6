/*
 * Renews the session by posting the previous session token in a RENEW request to the connection's
 * session/token-request endpoint, authorized with the stored master token. The new master and
 * session tokens and their validity seconds from the JSON reply are stored in the context under
 * data.* keys, and then context.Ef() is called.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace owo220a
{
	internal class GFk : mI
	{
		public string PB()
		{
			return null;
		}

		public void cS(VTd context)
		{
			VCR urlBuilder = new VCR();
			dG connection = (dG)context.Hn("connection");
			string url = connection.XH("url");
			// Adds a slash only when the url lacks one, so the path segment joins cleanly.
			if (url[url.Length - 1] != '/')
			{
				url += "/";
			}
			string masterToken = connection.XH("_persist_mastertoken");
			string sessionToken = connection.XH("_persist_previous_sessiontoken");
			urlBuilder.AT(url).AT("session/token-request").AT("?");
			// Each call gets a fresh GUID as its requestId.
			urlBuilder.AT("requestId=").AT(Guid.NewGuid().ToString());
			VCL requestBody = new VCL();
			requestBody.Add("requestType");
			requestBody.Add("RENEW");
			requestBody.Add("oldSessionToken");
			requestBody.Add(sessionToken);
			sessionToken = null;
			VG json = new VG();
			string masterValidity;
			string sessionValidity;
			try
			{
				string response = GdW.g(urlBuilder.ToString(), GdW.a(requestBody), "application/snowflake", masterToken, connection);
				Exception ex = GdW.q(response);
				// GFI.x runs on the connection before the error propagates. The throw is caught
				// below and rewrapped in Ad, as is any parse failure.
				if (ex != null)
				{
					GFI.x(connection);
					throw ex;
				}
				json.l("StringProcessingOptions=3");
				json.s(response);
				json.U(true);
				json.l();
				json.x("$.data.masterToken");
				masterToken = json.j();
				json.x("$.data.sessionToken");
				sessionToken = json.j();
				json.x("$.data.validityInSecondsMT");
				masterValidity = json.j();
				json.x("$.data.validityInSecondsST");
				sessionValidity = json.j();
			}
			catch (Exception ex2)
			{
				throw new Ad("CoreException", IF.nW(ex2), ex2);
			}
			context.TW("success", "True");
			context.TW("data.mastertoken", masterToken);
			context.TW("data.token", sessionToken);
			context.TW("data.masterValidityInSeconds", masterValidity);
			context.TW("data.validityinseconds", sessionValidity);
			context.Ef();
		}
	}
}
