/*
 * bG fetches a token and session cookies. It clears one X-CSRF-Token header entry from q and
 * builds a tpD for the url, using the connection's url when the context has none, with the token
 * header set to Fetch. After tCR.L runs, it takes the first header from client.x() whose name
 * starts with the token header name, and joins the entries of client.q() into a cookie string. The
 * results go to tvk.F, the context and the connection.
 */
using System;
using System.Security;

namespace cao220y
{
	internal class Cuy : CuD, tGa
	{
		public string bz()
		{
			string result = "";
			return result;
		}
		
		public void bG(sns context) 
		{
			string tokenLine = "";
			string token = "";
			
			string cookies = "";
			string url = context.UV("url");
			// The header name is X-CSRF-Token unless the context supplies a tokenheader.
			string tokenHeader = (tEv.Un(context.UV("tokenheader")) ? "X-CSRF-Token" : context.UV("tokenheader"));
			
			((sQa)(object)context.ma()).v(true);
			
			tBx connection = (tBx)context.Us("connection");
			this.k(context);
			DiB query = (DiB)context.Us("query");
			
			if (tEv.Un(url))
			{
				url = connection.sn("url");
			}
			// Only the first entry named exactly X-CSRF-Token, case-sensitively, is cleared, by
			// nulling both its name and its value at the same index.
			for (int index = 0; index < q.Uy("header:name"); index++)
			{
				if (q.sz("header:name", index).Equals("X-CSRF-Token"))
				{
					q.Ib("header:name", null, index);
					q.Ib("header:value", null, index);
					break;
				}
			}
			
			tpD request = new tpD(q);
			request.Dc(url);
			request.i(tokenHeader, "Fetch");
			request.h().h("JSESSIONID");
			
			tCR client = new tCR(request);
			client.L();
			
			szW headers = client.x();
			szW cookieHeaders = client.q();
			
			szy names = headers.J();
			for (; names.aU();)
			{
				string name = (string)names.at();
				// The match ignores case and checks only the prefix; tokenLine uses the configured
				// header name rather than the received one.
				if (name.ToLower().StartsWith(tokenHeader.ToLower()))
				{
					tokenLine = tokenHeader + ": " + headers.W(name).ToString();
					token = headers.W(name).ToString();
					break;
				}
			}
			
			names = cookieHeaders.J();
			for (; names.aU();)
			{
				string cookieName = (string)names.at();
				string cookieValue = cookieHeaders.W(cookieName).ToString();
				// Each value is cut with Clm.R at its first semicolon, and the pairs are joined
				// with "; ", e.g. a=1; b=2.
				int separator = cookieValue.IndexOf(";");
				if (separator > -1)
				{
					cookieValue = Clm.R(cookieValue, 0, separator);
				}
				if (!tEv.Un(cookies))
				{
					cookies += "; ";
				}
				cookies = cookies + cookieName + "=" + cookieValue;
			}
			
			tvk.F(cookies, q);
			
			// Success needs only one of the two, a token or cookies.
			if (!tEv.Un(tokenLine) || !tEv.Un(cookies))
			{
				context.sV("success", "True");
				context.sV("", tokenLine);
				context.sV("", cookies);
				
				connection.Vz("", token);
				connection.Vz("", cookies);
			}
			else
			{
				context.sV("success", "False");
			}
			
			context.af();
		}
	}
}
