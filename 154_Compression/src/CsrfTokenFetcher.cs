/*
 * Fetches a CSRF token and session cookies with one request that carries a fetch header, then
 * publishes them as output and session values. Run takes the URL from the request attribute or
 * from the connection. It builds the request from the shared Parameters after ConfigureRequest,
 * then rewrites the stored cookie header for later requests.
 */
using System;

namespace Compression
{
	internal class CsrfTokenFetcher : ODataRequestWriter, IRequestPart
	{

		public string GetDescription()
		{
			string description = "";
			return description;
		}

		public void Run(IRequestContext context)
		{
			string tokenLine = "";
			string token = "";
			string cookies = "";
			string url = context.GetAttribute("url");
			// The header name defaults to X-CSRF-Token when no tokenheader attribute is given.
			string headerName = StringUtil.IsEmpty(context.GetAttribute("tokenheader")) ? "X-CSRF-Token" : context.GetAttribute("tokenheader");
			((RowResult) context.GetInput()).SetRawOutput(true);
			DriverConnection connection = (DriverConnection) context.GetObject("connection");
			this.ConfigureRequest(context);
			int index;
			bool flag = !StringUtil.IsEmpty(url);
			if (!flag)
			{
				url = connection.GetProperty("url");
			}
			index = 0;
			// Clears only the first stored X-CSRF-Token header (exact-case match), so the fetch
			// does not resend an old token.
			while (index < this.Parameters.GetValueCount("header:name"))
			{
				flag = !this.Parameters.GetValueAt("header:name", index).Equals("X-CSRF-Token");
				if (!flag)
				{
					this.Parameters.SetValueAt("header:name", (string) null, index);
					this.Parameters.SetValueAt("header:value", (string) null, index);
					break;
				}
				index++;
			}
			HttpRequest request = new HttpRequest(this.Parameters, connection.GetHttpOptions());
			request.SetUrl(url);
			request.AddHeader(headerName, "Fetch");
			// JSESSIONID is dropped so the fetch starts without the previous session cookie.
			request.GetCookies().Remove("JSESSIONID");
			ContentKind response = new ContentKind(request);
			response.Send();
			ColumnSchema headers = response.GetResponseHeaders();
			ColumnSchema responseCookies = response.GetResponseCookies();
			KeyEnumerator keys = headers.GetKeys();
			while (keys.MoveNext())
			{
				string name = (string) keys.GetCurrent();
				// Case-insensitive prefix match; the first matching response header supplies the
				// token.
				flag = !name.ToLower().StartsWith(headerName.ToLower());
				if (!flag)
				{
					tokenLine = headerName + ": " + headers.Get(name).ToString();
					token = headers.Get(name).ToString();
					break;
				}
			}
			keys = responseCookies.GetKeys();
			while (keys.MoveNext())
			{
				string cookieName = (string) keys.GetCurrent();
				string cookieValue = responseCookies.Get(cookieName).ToString();
				// Keeps only the part before the first semicolon, so "abc; Path=/" becomes "abc".
				// Pairs are joined with "; ".
				int separator = cookieValue.IndexOf(";");
				flag = separator <= -1;
				if (!flag)
				{
					cookieValue = StringHelper2.Substring(cookieValue, 0, separator);
				}
				flag = StringUtil.IsEmpty(cookies);
				if (!flag)
				{
					cookies += "; ";
				}
				cookies = cookies + cookieName + "=" + cookieValue;
			}
			UriFormatter.SetCookieHeader(cookies, this.Parameters);
			// Success is reported when either a token or any cookie was found.
			flag = StringUtil.IsEmpty(tokenLine) && StringUtil.IsEmpty(cookies);
			if (!flag)
			{
				context.SetOutput("success", "True");
				context.SetOutput("", tokenLine);
				context.SetOutput("", cookies);
				connection.SetSessionValue("", token);
				connection.SetSessionValue("", cookies);
			}
			else
			{
				context.SetOutput("success", "False");
			}
			context.Push();
		}
	}
}
