/*
 * Sends a request described by the input and feeds the reply into either the XML reader Bk or the
 * JSON reader pd, chosen by useXML. HW requires accesstoken and sends it under Bearer or OAuth
 * depending on UseNewOAuthVersion. It also sets matching media types, gives postdata to http and
 * sets up paging, then calls http.v with requesttype. This object is passed to http.N, so O
 * receives headers and a(kind, ...) receives data, which it copies into d for o() and passes to
 * the active reader. Failures are held in error and rethrown before the reader is finished.
 */
using System;
using evdefen.util;
using evdefen.core.host;
using evdefen.core.data.streams;
using evdefen.core.data.streams.http;
using evdefen.core.meta.soap;
namespace fn200a
{
	internal class ppO : QC, WB, Wp
	{
		public void HW(WhO input)
		{
			string accesstoken = (string) input.sO("accesstoken");
			if (FO.Se(accesstoken))
			{
					throw ppE.T("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
			}
			this.useXml = FO.mA((string) input.sO("useXML"), false);
			request = new WR(input.rm());
			if (FO.mA((string) input.sO("UseNewOAuthVersion"), false))
			{
				request.ds("Bearer " + accesstoken);
			} else
			{
				request.ds("OAuth " + accesstoken);
			}
			// When verbosity is 3 or higher, request.mj(10000) is skipped.
			if (FO.mG((string) input.sO("verbosity"), 0) < 3)
			{
					request.mj(10000);
			}
			// dt and dk both get the same media type, application/xml or application/json.
			if (this.useXml)
			{
					request.dt("application/xml");
					request.dk("application/xml");
			}
			else
			{
					request.dt("application/json");
					request.dk("application/json");
			}
			http = new Wm(request);
			http.N(this);
			http.J((string) input.sO("postdata"));
			if (this.useXml)
			{
					this.xmlReader = new Bk(input);
					this.xmlReader.M(true);
					this.xmlReader.K(true);
					this.xmlReader.Q(true);
					this.xmlReader.G(false);
			}
			else
			{
					jsonReader = new pd(input);
					jsonReader.Q(true);
					jsonReader.A(false);
					jsonReader.y(false);
					jsonReader.C(pd.H);
			}
			// InitReader must come after the reader is created, because it calls R or K on
			// whichever reader was just built.
			InitReader(input, this.useXml);
			string requestType = (string) input.sO("requesttype");
			try
			{
					http.v(requestType);
			}
			catch (Exception ex)
			{
					// A failure is kept unless requestOperation matches select and either http.I()
					// is 404 or o() contains Invalid LoginId. So a select that gets a 404 finishes
					// with whatever was read, while an insert that gets a 404 rethrows.
					if (!(FO.mj((string) input.sO("requestOperation"), "select") && (!FO.mj((string) input.sO("requestOperation"), "select") || (http.I() == 404 || o().Contains("Invalid LoginId")))))
					{
							error = ex;
					}
			}
			if (error != null)
			{
					// error can be the exception caught above or a kv stored by a during
					// streaming. Either one stops HW before the reader's final call.
					throw (kv) error;
			}
			if (this.useXml)
			{
					this.xmlReader.k();
			}
			else
			{
					jsonReader.Y();
			}
		}
		private void InitReader(WhO input, bool xml)
		{
			WXa paging = new WXa();
			string repeatElement = (string) input.sO("repeatElementXPath");
			if (xml)
			{
					this.xmlReader.R(paging, repeatElement, true);
			}
			else
			{
					// Only the JSON path tells paging about /json/NextPage and rows@next; the XML
					// reader receives an untouched WXa.
					paging.Q("/json/NextPage", "rows@next");
					jsonReader.K(paging, repeatElement, true);
			}
		}
		public void s(int c, string e)
		{
		}
		public void F(string c, int e, string f)
		{
		}
		public void P(int c, string e)
		{
		}
		public void P(int c)
		{
		}
		public void r(int c, string e)
		{
		}
		/// <summary>
		/// Only the Content-Type header is acted on, and jsonReader takes precedence when both
		/// readers are set.
		/// </summary>
		public void O(string name, string value)
		{
			if (FO.mj(name, "Content-Type"))
			{
					if (jsonReader != null)
					{
							jsonReader.o(value);
					}
					else if (this.xmlReader != null)
					{
							this.xmlReader.I(value);
					}
			}
		}
		public void i(int c, string e, string f)
		{
		}
		public void Y(string c, bool[] e)
		{
		}
		public void m(string c, string e, string f, string g, string h, bool j)
		{
		}
		public void a(byte[] c, string e, string f, string g, bool[] h)
		{
		}
		public void r(string c)
		{
		}
		public void O(int c)
		{
		}
		public void b(string c, int e, string f)
		{
		}
		public void a(int kind, long position, int length, byte[] data)
		{
			// Data is used only for kind 1, and nothing more is processed once error is set.
			if (kind == 1 && error == null)
			{
					try
					{
							cte.I(data);
							// d.p(cte) runs only while d.U() is below errorBufferLimit. The check
							// comes before the append, so a chunk is still added whole when U() is
							// 1000.
							if (this.d.U() < errorBufferLimit)
							{
									this.d.p(cte);
							}
							if (useXml)
							{
									this.xmlReader.T(cte.L());
							}
							else
							{
									jsonReader.G(cte.L());
							}
					}
					catch (kv ex)
					{
							error = ex;
					}
			}
		}
		public string o()
		{
			// o returns d.L(); HW searches this text for Invalid LoginId.
			string text = (string) (d.L());
			return text;
		}
		public string Hq()
		{
			string result = "";
			return result;
		}
		private pd jsonReader;
		private Bk xmlReader;
		private Wm http;
		private WR request;
		private bool useXml;
		private Exception error = null;
		protected internal Fk cte = new Fk();
		protected internal Fk d = new Fk();
		private int errorBufferLimit = 1024;
	}

}
