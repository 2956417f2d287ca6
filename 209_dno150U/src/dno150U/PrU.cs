/*
 * Builds a SOAP 1.1 envelope from state set through its setters, posts it with a PrZ client and
 * returns the reply decoded as text. Callers set the URL, method, namespace and header, plus
 * either a ready-made body or parameter lists, then call e(). B() clears most of that state for
 * reuse. PrU is handed to the client with U(this) and takes its UL callbacks: bh records a charset
 * from Content-Type and collects Set-Cookie values, c keeps received bytes, pE collects messages,
 * and the remaining callbacks do nothing.
 */
using System;
using dno150U;

namespace dno150U
{
	internal class PrU : PvF, UL
	{
		private PnY context = null;
		private byte[] receivedData = null;
		private Pes messages = new Pes();
		private string soapHeader = null;
		private string soapBody = null;
		private string namespaceUri = null;
		private string prefix = null;
		private string url = null;
		private string method = null;
		private Pes rawElements = new Pes();
		private Pes parameters = new Pes();
		private Pes leadingParameters = new Pes();
		private Pes wrappers = new Pes();
		private Pej namespaces = new Pej();
		private Pes cookies = new Pes();
		private Pej headers = new Pej();
		/// <summary>
		/// Charset taken from the reply's Content-Type by bh. It is used for decoding only while
		/// useDefaultCharset is false.
		/// </summary>
		private string responseCharset = "";
		private string defaultCharset = "utf-8";
		private bool useDefaultCharset = true;
		/// <summary>
		/// Passed to the client through T() on each send and set with Y(bool).
		/// </summary>
		protected internal bool cbu = false;

		public PrU(PnY context)
		{
			this.context = context;
		}

		/// <summary>
		/// Builds and sends one request from the current state and returns the decoded reply.
		/// Throws PcK when there is no context or when sending fails.
		/// </summary>
		public string e()
		{
			if (!(context != null))
			{
				throw new PcK("Internal MelmeTro error: ctx is null in call to ExecSoapService");
			}

			// Connection settings come from the context, with authscheme forced to NONE for this
			// client.
			PbT settings = context.GD();
			settings.ai(context.tz());
			settings.@is("authscheme", "NONE");
			PrZ client = new PrZ(settings);
			// Hands this object to the client; it implements the UL callbacks defined further
			// down.
			client.U(this);
			PHU envelope = new PHU();
			envelope.ac("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			envelope.ac("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"");
			// Writes one attribute per registered namespace prefix. The colon and prefix are
			// written only when the prefix is non-empty, so the entry stored under the empty key
			// by v(prefix, value) gets neither.
			Per prefixes = this.namespaces.e();
			while (prefixes.Gl())
			{
				string namespacePrefix = (string)prefixes.GF();
				envelope.ac("");
				if (!Pcg.IY(namespacePrefix))
				{
					envelope.ac(":");
					envelope.ac(namespacePrefix);
				}

				envelope.ac("=\"");
				envelope.ac((string)this.namespaces.H(namespacePrefix));
				envelope.ac("\"");
			}

			envelope.ac(">");
			// The header element is left out entirely when soapHeader is null or empty.
			if (!Pcg.IY(soapHeader))
			{
				envelope.ac("  <soap:Header>\r\n");
				envelope.ac(soapHeader);
				envelope.ac("  </soap:Header>\r\n");
			}

			envelope.ac("  <soap:Body>\r\n");
			// A non-empty body set through e(string) is written verbatim, and the parameter,
			// wrapper and raw lists are then ignored. Only when the body is empty is the method
			// element built from those lists.
			if (!Pcg.IY(I()))
			{
				envelope.ac(I());
			}
			else
			{
				envelope.ac("<");
				envelope.ac(this.method);
				envelope.ac("");
				envelope.ac(namespaceUri);
				envelope.ac("\">");
				// Each list entry is a single-key Pej: its first key is the element name and its
				// value is the text. Null or empty values are skipped, so no empty elements are
				// written, and the rest pass through Pcg.IS first.
				Per leadingEntries = this.leadingParameters.j();
				while (leadingEntries.Gl())
				{
					Pej entry = (Pej)leadingEntries.GF();
					Per entryKeys = entry.e();
					string name = (string)entryKeys.GF();
					string value = (string)entry.H(name);
					if (!(value == null || value.Equals("")))
					{
						envelope.ac("<");
						envelope.ac(name);
						envelope.ac(">");
						envelope.ac(Pcg.IS(value));
						envelope.ac("</");
						envelope.ac(name);
						envelope.ac(">");
					}

				}

				// Wrapper entries open here in list order, with their attribute text added after a
				// space when present. The same list is walked again after the parameters and raw
				// elements to close them.
				Per openWrappers = this.wrappers.j();
				while (openWrappers.Gl())
				{
					Pej entry = (Pej)openWrappers.GF();
					Per entryKeys = entry.e();
					string wrapperName = (string)entryKeys.GF();
					string wrapperAttributes = (string)entry.H(wrapperName);
					envelope.ac("<");
					envelope.ac(wrapperName);
					if (!Pcg.IY(wrapperAttributes))
					{
						envelope.ac(" ");
						envelope.ac(wrapperAttributes);
					}

					envelope.ac(">");
				}

				Per parameterEntries = this.parameters.j();
				while (parameterEntries.Gl())
				{
					Pej entry = (Pej)parameterEntries.GF();
					Per entryKeys = entry.e();
					string name = (string)entryKeys.GF();
					string value = (string)entry.H(name);
					if (!(value == null || value.Equals("")))
					{
						envelope.ac("<");
						envelope.ac(name);
						envelope.ac(">");
						envelope.ac(Pcg.IS(value));
						envelope.ac("</");
						envelope.ac(name);
						envelope.ac(">");
					}

				}

				// Raw elements are written unchanged, after the parameters.
				Per rawEntries = this.rawElements.j();
				while (rawEntries.Gl())
				{
					string rawElement = (string)rawEntries.GF();
					envelope.ac(rawElement);
				}

				Per closeWrappers = this.wrappers.j();
				while (closeWrappers.Gl())
				{
					Pej entry = (Pej)closeWrappers.GF();
					Per entryKeys = entry.e();
					string wrapperName = (string)entryKeys.GF();
					envelope.ac("</");
					envelope.ac(wrapperName);
					envelope.ac(">");
				}

				envelope.ac("</");
				envelope.ac(this.method);
				envelope.ac(">");
			}

			envelope.ac("  </soap:Body>\r\n");
			envelope.ac("</soap:Envelope>");
			// SOAPAction is the method name alone. Every header added through P(name, value)
			// follows it.
			client.W("SOAPAction", this.method);
			Per headerNames = this.headers.e();
			while (headerNames.Gl())
			{
				string headerName = (string)headerNames.GF();
				client.L(headerName, (string)this.headers.H(headerName));
			}

			client.v("1.0");
			client.X("text/xml; charset=utf-8");
			client.d(envelope.ToString());
			client.T(cbu);
			// On failure, text from client.k() is passed through o() and thrown as a PcK if that
			// yields anything. Otherwise the PcK carries Pcg.lG of the caught exception.
			try
			{
				client.P(this.v());
			}
			catch (System.Exception ex)
			{
				string errorText = "";
				if (!Pcg.IY(client.k()))
				{
					errorText = o(client.k());
				}

				if (!Pcg.IY(errorText))
				{
					throw new PcK(errorText);
				}

				throw new PcK(Pcg.lG(ex));
			}
			finally
			{
				// Runs after both success and failure. Y() is called only when client.e() returns
				// false.
				if (!client.e())
				{
					client.Y();
				}

			}

			// The reply bytes are read from the client, not from the receivedData field set by
			// c().
			byte[] data = client.B();
			string result = "";
			// responseCharset is tried only while useDefaultCharset is false. If decoding with it
			// throws, the code falls back to utf-8 and sets the flag so later calls skip that
			// charset.
			if (!useDefaultCharset && !Pcg.IY(responseCharset))
			{
				try
				{
					result = Pcg.ai(data, responseCharset);
				}
				catch (System.Exception)
				{
					useDefaultCharset = true;
					result = Pcg.ai(data, defaultCharset);
				}

			}
			else
			{
				result = Pcg.ai(data, defaultCharset);
			}

			return result;
		}

		/// <summary>
		/// Clears headers, cookies, URL, method, namespace, prefix, SOAP header, all parameter
		/// lists and namespaces. The body set with e(string) and cbu are left as they were, so a
		/// body kept from before still overrides the parameter lists.
		/// </summary>
		public void B()
		{
			cookies = new Pes();
			this.headers = new Pej();
			g("");
			U("");
			this.j("");
			Q("");
			parameters = new Pes();
			leadingParameters = new Pes();
			rawElements = new Pes();
			wrappers = new Pes();
			this.L("");
			this.namespaces = new Pej();
		}

		/// <summary>
		/// A null or empty prefix is stored under the empty key.
		/// </summary>
		public void v(string namespacePrefix, string namespaceValue)
		{
			if (!Pcg.IY(namespacePrefix))
			{
				this.namespaces.v(namespacePrefix, namespaceValue);
			}
			else
			{
				this.namespaces.v("", namespaceValue);
			}

		}

		public string U()
		{
			string value = soapHeader;
			return value;
		}

		public void U(string value)
		{
			soapHeader = value;
		}

		public string I()
		{
			string value = soapBody;
			return value;
		}

		public void e(string value)
		{
			soapBody = value;
		}

		public void j(string value)
		{
			this.method = value;
		}

		public void Q(string value)
		{
			namespaceUri = value;
		}

		public void g(string value)
		{
			prefix = value;
		}

		public string v()
		{
			string value = this.url;
			return value;
		}

		public void L(string value)
		{
			this.url = value;
		}

		/// <summary>
		/// Returns the field itself, the same list that bh appends Set-Cookie values to.
		/// </summary>
		public Pes L()
		{
			Pes value = cookies;
			return value;
		}

		public void P(string name, string value)
		{
			this.headers.v(name, value);
		}

		public void Y(bool value)
		{
			cbu = value;
		}

		/// <summary>
		/// This callback and the other empty ones below take no action, so their events are
		/// dropped.
		/// </summary>
		public void bK(int code, string text)
		{
		}

		public void w(string name, int code, string text)
		{
		}

		public void bc(int code, string text)
		{
		}

		public void pl(int code)
		{
		}

		public void bu(int code, string text)
		{
		}

		/// <summary>
		/// For example, Content-Type text/xml; charset=UTF-8 splits into text/xml and
		/// charset=UTF-8. The second part splits on = into two pieces, so responseCharset becomes
		/// UTF-8. A part that does not split into exactly two pieces is skipped, and the first
		/// valid charset ends the search.
		/// </summary>
		public void bh(string field, string value)
		{
			if (PHX.d(field, "content-type") && value != null)
			{
				string[] parts = Pcg.aP(value, ';');
				for (int index = 0; index < parts.Length; index++)
				{
					string part = parts[index].Trim();
					if (part.ToLower().StartsWith("charset"))
					{
						string[] pair = Pcg.aP(part, '=');
						if (pair.Length == 2)
						{
							responseCharset = pair[1].Trim();
							break;
						}

					}

				}

			}
			else if (PHX.d(field, "set-cookie") && value != null)
			{
				cookies.Add(value);
			}

		}

		public void bF(string text, bool[] flags)
		{
		}

		public void c(byte[] data, string text1, string text2, string text3, bool[] flags)
		{
			receivedData = data;
		}

		/// <summary>
		/// Messages are appended in the order they arrive.
		/// </summary>
		public void pE(string message)
		{
			messages.Add(message);
		}

		public void p(string text1, string text2, string text3, string text4, string text5, bool flag)
		{
		}

		public void pR(int code)
		{
		}

		public void x(string name, int code, string text)
		{
		}

		public void u(int code, long position, int length, byte[] data)
		{
		}

	}

}
