/*
 * Performs a login by sending a token fetch request and capturing the token header and cookies
 * that come back. The request goes to the context url, or to the connection url when that is
 * absent, and sends the token header with the value Fetch. The results are written both to the
 * context output and to the connection.
 */
using System;
namespace belmelia
{
	/// <summary>Performs the login command.</summary>
	internal class QYN : QFF, Yl
	{
		/// <summary>Gets any message text produced by this command.</summary>
		/// <returns>The message text. This may be empty.</returns>
		public string WI()
		{
			string message = "";
			return message;
		}
		/// <summary>Performs the command to make a login request.</summary>
		/// <param name="context">The execution context.</param>
		/// <exception cref="Exception">An error occurred.</exception>
		public void Wf(QQU context)
		{
			string tokenHeaderLine = "";
			string token = "";
			string cookies = "";
			string url = context.OO("url");
			// X-CSRF-Token is the header name used when no tokenheader is supplied.
			string tokenHeader = rH.Le(context.OO("tokenheader")) ? "X-CSRF-Token" : context.OO("tokenheader");
			((QdW)context.mT()).s(true);
			er connection = (er)context.Ox("connection");
			this.D(context);
			bool flag = !rH.Le(url);
			if (!flag)
			{
				url = connection.aI("url");
			}
			// Only the first stored X-CSRF-Token header pair is blanked, and this happens before N
			// is used to build the request.
			for (int index = 0; index < this.N.Ba("header:name"); index++)
			{
				bool notToken = !this.N.gK("header:name", index).Equals("X-CSRF-Token");
				if (!notToken)
				{
					this.N.aT("header:name", null, index);
					this.N.aT("header:value", null, index);
					break;
				}
			}
			QY request = new QY(this.N, connection.aT());
			request.VG(url);
			request.r(tokenHeader, "Fetch");
			request.e().j("JSESSIONID");
			QI response = new QI(request);
			response.F();
			QOF headers = response.s();
			QOF cookieValues = response.e();
			QOJ headerNames = headers.b();
			while(headerNames.yf())
			{
				string headerName = (string)headerNames.yC();
				// Header names are matched by case-insensitive prefix, and the first match ends
				// the search.
				flag = !headerName.ToLower().StartsWith(tokenHeader.ToLower());
				if (!flag)
				{
					tokenHeaderLine = tokenHeader + ": " + headers.w(headerName).ToString();
					token = headers.w(headerName).ToString();
					break;
				}
			}
			QOJ cookieNames = cookieValues.b();
			while(cookieNames.yf())
			{
				string cookieName = (string)cookieNames.yC();
				string cookieValue = cookieValues.w(cookieName).ToString();
				int separator = cookieValue.IndexOf(";");
				flag = separator <= -1;
				if (!flag)
				{
					cookieValue = QTA.X(cookieValue, 0, separator);
				}
				flag = rH.Le(cookies);
				if (!flag)
				{
					cookies += "; ";
				}
				// Cookies are joined as name=value pairs separated by "; ", so cookies a and b
				// give "a=1; b=2".
				cookies = cookies + cookieName + "=" + cookieValue;
			}
			ez.M(cookies, this.N);
			// Success is reported when either a token header line or a cookie string was produced.
			flag = rH.Le(tokenHeaderLine) && rH.Le(cookies);
			if (!flag)
			{
				context.gC("success", "True");
				context.gC("", tokenHeaderLine);
				context.gC("", cookies);
				connection.Jz("", token);
				connection.Jz("", cookies);
			}
			else
			{
				context.gC("success", "False");
			}
			// This runs on both the success and the failure path.
			context.mW();
		}
	}
}
