/*
 * Runs one web request and feeds its response to an SKd handler, cpq. bn loads or creates an SKx
 * under OpSettings and picks cpq from the SKx's response type. It then sets the content types and
 * credential, creates the gY client l, and runs the named operation through h. Response callbacks
 * follow: O picks a charset from Content-Type, g buffers and decodes stream-type-1 bytes, Q passes
 * character chunks to cpq, and H(1) finishes cpq. Errors collected in N are thrown through Oe once
 * the operation ends.
 */
using System;

namespace ehp200V
{
	internal partial class SKj : SKp, gl, gd, CZ, Sj, SM, SQ
	{
		/// <summary>
		/// Created by OV; h runs the operation on it and always calls l.O afterwards.
		/// </summary>
		public gY l;

		public Sn U;

		public SKd cpq;

		private dx decoder;

		/// <summary>
		/// First error seen while loading settings, decoding or finishing cpq; g stops decoding
		/// once it is set, and h passes it to Oe.
		/// </summary>
		protected internal Exception N = null;

		/// <summary>
		/// Holds response bytes that g adds; Oe hands A.F() to the error reader.
		/// </summary>
		protected internal dp A = new dp();

		/// <summary>
		/// g adds a buffer to A only while A.E() is below this value.
		/// </summary>
		private int maxBufferedBytes = 1024;

		public SKj()
		{
			// L is still null here, so this decoder always uses utf-8; bn builds it again once L
			// is set.
			InitializeDecoder();
		}

		public override void bn()
		{
			// A failure while the SKx is loaded and stored is kept in N instead of being thrown,
			// so it surfaces later through h.
			if (L.Hn("OpSettings") != null)
			{
				U = (SKx)L.Hn("OpSettings");
			}
			else
			{
				U = new SKx();
			}
			try
			{
				((SKx)U).s(L.Md());
				L.yS("OpSettings", U);
			}
			catch (Exception ex)
			{
				N = ex;
			}
			cpq = bP();
			((SKx)U).D(cpq.U());
			q(((SKx)U).I(), U.Oz());
			if (((SKx)U).L() && cpq != null)
			{
				cpq.OA(this);
			}
			// Built again now that L exists, so a charset parameter takes effect, and now that cpq
			// exists, so an SKM receives the charset.
			InitializeDecoder();
			this.h(((SKx)U).E());
		}

		public virtual void q(string inSourceWSDLURL, string inWSDLText)
		{
			p(inWSDLText);
			OV(inSourceWSDLURL);
		}

		/// <summary>
		/// A dB error is thrown again at once and any other CQ goes to Oe. The finally block always
		/// clears OpSettings and calls l.O, and Oe(N) runs only when the operation did not throw.
		/// </summary>
		public virtual void h(string operationName)
		{
			try
			{
				l.B(operationName);
			}
			catch (CQ ex)
			{
				if (ex is dB)
				{
					throw ex;
				}
				Oe(ex);
				if (N is WO)
				{
					N = null;
				}
			}
			finally
			{
				L.yS("OpSettings", null);
				l.O();
			}
			Oe(N);
		}

		/// <summary>
		/// Creates the SKx if needed and fills it from L.Md() and the given text. br and by then
		/// set the content types and the credential on U.
		/// </summary>
		public virtual void p(string inWSDLText)
		{
			if (U == null)
			{
				U = new SKx();
			}
			U.s(L.Md());
			U.BH(inWSDLText);
			U.uQ(true);
			br();
			by();
		}

		/// <summary>
		/// Both OV overloads replace l with a new gY over U and pass this object to l.x; this one
		/// gives l an address, the other a byte array.
		/// </summary>
		public virtual void OV(string strAddress)
		{
			l = new gY(U);
			l.x(this);
			l.L(strAddress);
		}

		public virtual void OV(byte[] abWsdlArray)
		{
			l = new gY(U);
			l.x(this);
			l.t(abWsdlArray);
		}

		/// <summary>
		/// Called from H(1); a CQ from cpq.bg is stored in N instead of being thrown.
		/// </summary>
		public virtual void p()
		{
			try
			{
				cpq.bg();
			}
			catch (CQ ex)
			{
				N = ex;
			}
		}

		/// <summary>
		/// JSON types, and Default, set application/json in both U.ui and U.m, and XML types set
		/// application/xml; other types, such as File or Csv, leave both unchanged.
		/// </summary>
		public virtual void br()
		{
			SKU sKU = ((SKx)U).o();
			if (sKU == SKU.Json || sKU == SKU.JsonRows || sKU == SKU.JsonAggregate || sKU == SKU.JsonAlternate || sKU == SKU.JsonExtended || sKU == SKU.JsonOther || sKU == SKU.Default)
			{
				U.ui("application/json");
				U.m("application/json");
			}
			else if (sKU == SKU.Xml || sKU == SKU.XmlOther || sKU == SKU.XmlRows || sKU == SKU.XmlAggregate || sKU == SKU.XmlExtended)
			{
				U.ui("application/xml");
				U.m("application/xml");
			}
		}

		/// <summary>
		/// The new handler gets this object through OA only when the SKx's L() is true.
		/// </summary>
		public virtual SKd bP()
		{
			SKd sKd = SKd.q(((SKx)U).o(), L);
			if (((SKx)U).L())
			{
				sKd.OA(this);
			}
			return sKd;
		}

		/// <summary>
		/// A given exception is always thrown, a CQ as it is and any other wrapped with
		/// "ExecuteRequest". Otherwise an error from cpq.R is thrown. Only when cpq.R is null and
		/// cpq.C is 0 or 1 does a go reader inspect A's bytes, and its U() text is thrown as CQ if
		/// dZ.rK is false for it.
		/// </summary>
		public virtual void Oe(Exception ex)
		{
			if (ex != null)
			{
				if (ex is CQ)
				{
					throw (CQ)ex;
				}
				throw new CQ("ExecuteRequest", dZ.AE(ex));
			}
			if (cpq.R != null)
			{
				Exception ex2 = cpq.R.U();
				if (ex2 != null)
				{
					throw new CQ("ExecuteRequest", dZ.AE(ex2));
				}
				return;
			}
			if (cpq.C == 0 || cpq.C == 1)
			{
				go errorReader = new go(l.c(), U);
				errorReader.G(true);
				errorReader.v(A.F());
				if (!dZ.rK(L.Wu("")))
				{
					A.s();
				}
				if (!dZ.rK(errorReader.U()))
				{
					throw new CQ("500", errorReader.U());
				}
			}
		}

		/// <summary>
		/// token, or else authtoken, gives a Bearer value. Failing that, basic mode with a non-null
		/// user or password gives Basic with user:password passed through dZ.qU; a null part joins
		/// as empty, so a null user and password p give ":p". With neither, an error is thrown
		/// unless the mode matches "none".
		/// </summary>
		public virtual void by()
		{
			string token = L.Wu("token");
			if (dZ.rK(token))
			{
				token = L.Wu("authtoken");
			}
			string user = L.Wu("user");
			string password = L.Wu("password");
			bool basicAuth = dZ.Ik(L.Wu(""), "basic");
			if (!dZ.rK(token))
			{
				U.Z("Bearer " + token);
			}
			else if (basicAuth && (user != null || password != null))
			{
				U.Z("Basic " + dZ.qU(user + ":" + password));
			}
			else if (!dZ.Ik(L.Wu(""), "none"))
			{
				if (basicAuth)
				{
					throw SKQ.p("500", "Username and Password must be specified.");
				}
				throw SKQ.p("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
			}
		}

		/// <summary>
		/// Falls back to utf-8 and ignores a CQ from reading the charset parameter; when cpq is an
		/// SKM it gets the same charset.
		/// </summary>
		private void InitializeDecoder()
		{
			string charset = "utf-8";
			if (L != null)
			{
				try
				{
					string text = L.Wu("charset");
					if (!dZ.rK(text))
					{
						charset = text;
					}
				}
				catch (CQ)
				{
				}
			}
			decoder = new dx(charset, this);
			if (cpq is SKM)
			{
				((SKM)cpq).v(charset);
			}
		}

		public virtual void W(int iHandle, string strName)
		{
		}

		public virtual void e(string strName, int iHandle, string strValue)
		{
		}

		public virtual void H(int iHandle, string strName)
		{
		}

		/// <summary>
		/// Only handle 1 triggers p, which calls cpq.bg.
		/// </summary>
		public virtual void H(int iHandle)
		{
			if (iHandle == 1)
			{
				p();
			}
		}

		public virtual void M(int iHandle, string strName)
		{
		}

		/// <summary>
		/// For a Content-Type header, cpq.OP gets the raw value before the charset, if any,
		/// replaces the decoder.
		/// </summary>
		public virtual void O(string strName, string strValue)
		{
			if (dZ.Ik(strName, "Content-Type"))
			{
				cpq.OP(strValue);
				if (strValue.ToLower().Contains("charset"))
				{
					// The offset 8 is the length of "charset=", and anything from the first ';' on
					// is cut off through gYZ.x.
					string text = gYZ.G(strValue, strValue.IndexOf("charset") + 8);
					if (text.Contains(";"))
					{
						text = gYZ.x(text, 0, text.IndexOf(";"));
					}
					if (dZ.Ik(text, "windows-31j"))
					{
						text = "shift_jis";
					}
					text = dZ.AK(text);
					try
					{
						decoder = new dx(text, this);
						if (cpq is SKM)
						{
							((SKM)cpq).v(text);
						}
					}
					catch (Exception exc)
					{
						try
						{
							jY connection = (jY)L.Hn("connection");
							ve handler = connection.dX();
							handler.gn(3, "300", exc);
						}
						catch (CQ)
						{
						}
						InitializeDecoder();
					}
				}
			}
		}

		public virtual void X(int iHandle, string strName, string strValue)
		{
		}

		public virtual void b(string strEncoding, bool[] sslBuffering)
		{
		}

		public virtual void d(string strContentTypeValue, string strTagName, string strNamespaceValue, string strDataTypeValue, string strAttributeValue, bool sslBuffering)
		{
		}

		public virtual void g(byte[] evdeFenValue, string strTagName, string strNamespaceValue, string strDataTypeValue, bool[] sslBuffering)
		{
		}

		public virtual void M(string ssoTokenValue)
		{
		}

		public virtual void O(int totalStreamSize)
		{
			A.s();
		}

		public virtual void i(string strName, int iHandle, string strValue)
		{
		}

		public virtual void g(int streamType, long lDataWritten, int len, byte[] buffer)
		{
			// Only stream type 1 is handled, and only while N is null; the first failure is kept
			// in N.
			if (streamType == 1 && N == null)
			{
				try
				{
					if (A.E() < maxBufferedBytes)
					{
						A.E(buffer);
					}
					decoder.s(buffer, 0, buffer.Length);
				}
				catch (Exception ex)
				{
					N = ex;
				}
			}
		}

		public virtual void Q(char[] buffer, int off, int len)
		{
			cpq.dz(buffer, off, len);
		}

		/// <summary>
		/// Passes mData.Mn() to rz, which runs the SCj handlers on it.
		/// </summary>
		public virtual void fg(gMn mData)
		{
			rz(mData.Mn());
		}

		public virtual void fd(nKT<gfd> mUserData)
		{
		}
	}
}
