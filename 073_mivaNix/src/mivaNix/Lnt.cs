/*
 * Obtains a CSRF token line and a cookie line for later requests. The URL comes from the "url"
 * input, or else from the "_connection" object. The header name comes from "tokenheader", or else
 * defaults to "x-csrf-token". An LrE is given the URL through oe and that header with value
 * "Fetch" through gA, then he is called. The header collection (hA) and the cookie collection (hu)
 * are then scanned. The results are written to b and to X, with a success flag, and b.Ch is called
 * once.
 */
using System;
using System.Data.Common;
using System.Web;
#region Using Directives
#endregion

using CancelEventArgs = System.ComponentModel.CancelEventArgs;

using TORTETEC;

namespace mivaNix
{
	class Lnt :  Lnc,  So,  EX
	{
		/// <summary>
		/// X holds the "_connection" object fetched by the latest iC call, and the token and cookie
		/// are also written to it.
		/// </summary>
		internal LkY X = null;
		public  void  iC (LJu  b)
		{
			string token="";
			string cookie="";
			string url=b.CN("url");
			string tokenHeader=(Lck.em(b.CN("tokenheader")))?"x-csrf-token":b.CN("tokenheader");
			
			((LkJ)b.Cg()).x(true);
			LnV.J(b,b.Cg());

			LwE language=((LwE)b.lX("language.service"));
			X=language.CM("_connection");
			LkY query=language.CM("_query");
			
			if (Lck.em(url))
				url = X.lz("url");

			y = new LrE(b);
			y.oe(url);
			y.gA(tokenHeader,"Fetch");
			y.he();
			
			LAV headers=y.hA();
			LAV responseCookies=y.hu();
			LAk iterator=(LAk) headers.d();
			while(iterator.lN())
			{
				string name=(string) iterator.ly();
				// Both sides are lower-cased, so the match ignores case. The first header whose
				// name starts with the token header name wins, and the loop stops there.
				if(name.ToLower().StartsWith(tokenHeader.ToLower()))
				{
					// The line uses the configured header spelling, not the response's. For
					// example, header "X-CSRF-Token" with value "abc" and the default name gives
					// "x-csrf-token: abc".
					token=((string) tokenHeader)+(": ")+(headers.T(name).ToString());
					break;
				}
			}
			iterator=(LAk) responseCookies.d();
			while(iterator.lN())
			{
				string name=(string) iterator.ly();
				string value=((responseCookies.T(name)).ToString());
				
				// When a value contains ';', its index is passed to Lbu.w as the end position.
				int end=value.IndexOf(((string)(";")));
				if(end>-1)
				{
					value=((string) Lbu.w(value,0,end));}
				
				
				// The first cookie opens the line with "Cookie: ", and each later one is joined
				// with "; ". For example, cookies a=1 and b=2 give "Cookie: a=1; b=2".
				bool hasCookie=(!Lck.em(cookie));
				if(hasCookie)
				{
					string prior=((string) cookie);
					cookie=((string)(prior+("; "+name+"="+value)));
				}
				else
				{
					string prior=((string) cookie);
					cookie=((string)(prior+("Cookie: "+name+"="+value)));
				}
			}
			// Success is reported unless Lck.em holds for both the token and the cookie. So a
			// cookie without a token still counts as success.
			bool empty=((Lck.em(token))&&(Lck.em(cookie)));
			if(!empty)
			{
				b.eM("success","True");
				b.eM("",token);
				b.eM("",cookie);
				
				X.gh("",token);
				X.gh("",cookie);
			}
			else
			{
				b.eM("success","False");
			}
			b.Ch();
		}
		/// <summary>
		/// y holds the LrE created by the latest iC call.
		/// </summary>
		internal LrE y = null;
		public  string  gD ()
		{
			LbY info=new LbY();
			info.hM("<rsb:info    desc='Returns a CSRF token and cookie for authentication to SAP.'>");
			info.hM("<input name='URL'          desc='The base URL of the SAP OData service.' />");
			info.hM("<output name='Success'     desc='Whether or not the request was successful.' />");
			info.hM("<output name='CSRFToken'   desc='The cross-site request forgery (CSRF) token to be set in the header for subsequent requests.' />");
			info.hM("<output name='Cookie'      desc='The SAP cookie to be set in the header for subsequent requests.' />");
			info.hM("</rsb:info>");
			return info.ToString();
		}
		
		public  void  ih (LkY  b)
		{
			LJm row=((LkJ)b).I();
			ctg.Add(row);
		}
	}
}
