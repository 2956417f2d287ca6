using System;

namespace zenrovik
{
	internal partial class CTd : CTY, Xa, Xj, sL, Ce, CO, CR
	{
		public Xg v = null;

		public Cw D = null;

		public CTX p = null;

		private fg charDecoder = null;

		/// <summary>
		/// Once set, n stops buffering and decoding, and e throws it at the end.
		/// </summary>
		protected internal Exception V = null;

		protected internal fi q = new fi();

		/// <summary>
		/// Caps how many body bytes q keeps for the check in e. The test runs before each append,
		/// so the buffer can overshoot by one chunk: with 1000 bytes held, a 500-byte chunk is
		/// added, giving 1500, and later chunks are skipped.
		/// </summary>
		private int maxBufferedBytes = 0x400;

		public CTd()
		{
			// base.V is still null here, so utf-8 is used until BX calls InitDecoder again.
			InitDecoder();
		}

		public override void BX()
		{
			if (base.V.Lf("OpSettings") != null)
			{
				D = (CTO)base.V.Lf("OpSettings");
			}
			else
			{
				D = new CTO();
			}
			// A failure here is stored in V and processing continues; C reports it through e at
			// the end.
			try
			{
				((CTO)(object)D).D(base.V.yz());
				base.V.Tj("OpSettings", D);
			}
			catch (Exception ex)
			{
				V = ex;
			}
			p = J();
			((CTO)(object)D).F(p.t());
			Q(((CTO)(object)D).g(), D.WD());
			if (((CTO)(object)D).C() && p != null)
			{
				p.jj(this);
			}
			InitDecoder();
			C(((CTO)(object)D).t());
		}

		public virtual void Q(string content, string location)
		{
			F(location);
			this.jM(content);
		}

		public virtual void C(string operation)
		{
			try
			{
				v.Y(operation);
			}
			catch (dM exc)
			{
				V = exc;
				// An OK exception is treated as no error.
				if (V is OK)
				{
					V = null;
				}
			}
			finally
			{
				// OpSettings is cleared and v.b() is called whatever the outcome.
				base.V.Tj("OpSettings", null);
				v.b();
			}
			e(V);
		}

		public virtual void F(string location)
		{
			if (D == null)
			{
				D = new CTO();
			}
			D.c(base.V.yz());
			D.Xn(location);
			D.nE(true);
			C();
			l();
		}

		public virtual void jM(string content)
		{
			v = new Xg(D);
			v.W(this);
			v.g(content);
		}

		public virtual void jM(byte[] content)
		{
			v = new Xg(D);
			v.W(this);
			v.C(content);
		}

		public virtual void A()
		{
			try
			{
				p.BO();
			}
			catch (dM ex)
			{
				V = ex;
			}
		}

		public virtual void C()
		{
			CTR format = ((CTO)(object)D).J();
			// The listed formats use JSON content types and the second group uses XML; any other
			// format leaves them unset.
			if (format == CTR.d || format == CTR.m || format == CTR.p || format == CTR.g || format == CTR.K || format == CTR.V || format == CTR.Z)
			{
				D.nB("application/json");
				D.nT("application/json");
			}
			else if (format == CTR.e || format == CTR.B || format == CTR.W || format == CTR.s || format == CTR.u)
			{
				D.nB("application/xml");
				D.nT("application/xml");
			}
		}

		public virtual CTX J()
		{
			CTX result = CTX.J(((CTO)(object)D).J(), base.V);
			if (((CTO)(object)D).C())
			{
				result.jj(this);
			}
			return result;
		}

		public virtual void e(Exception error)
		{
			// Reports in order: a captured error first, rethrowing fT and dM unchanged and
			// wrapping others, then the handler's M error. Only when the handler has no M and dct
			// is 0 or 1 is an XZ built from the buffered body, and a non-empty W() is thrown with
			// code "500".
			if (error != null)
			{
				if (error is fT)
				{
					throw (fT)(object)error;
				}
				if (error is dM)
				{
					throw (dM)(object)error;
				}
				throw new dM("ExecuteRequest", fb.qu(error));
			}
			if (p.M != null)
			{
				Exception exception = p.M.v();
				if (exception != null)
				{
					throw new dM("ExecuteRequest", fb.qu(exception));
				}
			}
			else if (p.dct == 0 || p.dct == 1)
			{
				XZ response = new XZ(v.s(), D);
				response.A(true);
				response.H(q.nu());
				if (!fb.hL(base.V.Lw("__httptestfile")))
				{
					q.nq();
				}
				if (!fb.hL(response.W()))
				{
					throw new dM("500", response.W());
				}
			}
		}

		public virtual void l()
		{
			// "token" takes precedence, then "authtoken". Any token gives a Bearer header.
			// Otherwise, a basic scheme with a user or password gives a Basic header built with
			// fb.XP from "user:password". Anything else throws unless authscheme is "none"; for
			// example, a basic scheme with neither value set yields "Username and Password must be
			// specified."
			string token = base.V.Lw("token");
			if (fb.hL(token))
			{
				token = base.V.Lw("authtoken");
			}
			string user = base.V.Lw("user");
			string password = base.V.Lw("password");
			bool basicAuth = fb.he(base.V.Lw("authscheme"), "basic");
			if (!fb.hL(token))
			{
				D.nP("Bearer " + token);
			}
			else if (basicAuth && (user != null || password != null))
			{
				D.nP("Basic " + fb.XP(user + ":" + password));
			}
			else if (!fb.he(base.V.Lw("authscheme"), "none"))
			{
				if (basicAuth)
				{
					throw CTf.t("500", "Username and Password must be specified.");
				}
				throw CTf.t("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
			}
		}

		private void InitDecoder()
		{
			// utf-8 is the default, and a non-empty "charset" property overrides it. A dM raised
			// while reading the property is ignored.
			string charset = "utf-8";
			if (base.V != null)
			{
				try
				{
					string configured = base.V.Lw("charset");
					if (!fb.hL(configured))
					{
						charset = configured;
					}
				}
				catch (dM)
				{
				}
			}
			charDecoder = new fg(charset, this);
			// A CTs handler is given the same charset so that the bytes it records match.
			if (p is CTs)
			{
				((CTs)(object)p).C(charset);
			}
		}

		public virtual void k(int code, string text)
		{
		}

		public virtual void a(string name, int code, string text)
		{
		}

		public virtual void f(int code, string text)
		{
		}

		public virtual void r(int state)
		{
			// State 1 finishes the format handler through A.
			if (state == 1)
			{
				A();
			}
		}

		public virtual void L(int code, string text)
		{
		}

		public virtual void y(string name, string value)
		{
			if (fb.he(name, "Content-Type"))
			{
				p.jL(value);
				string lowered = value.ToLower();
				if (lowered.Contains("charset"))
				{
					// Adding 8 skips the text "charset=". For example, "text/xml; charset=UTF-8;
					// x" yields "UTF-8; x", which is cut at ";" to "UTF-8" and then passed through
					// fb.qG. windows-31j is first mapped to shift_jis.
					string charset = XbZ.W(value, lowered.IndexOf("charset") + 8);
					if (charset.Contains(";"))
					{
						charset = XbZ.x(charset, 0, charset.IndexOf(";"));
					}
					if (fb.he(charset, "windows-31j"))
					{
						charset = "shift_jis";
					}
					charset = fb.qG(charset);
					try
					{
						charDecoder = new fg(charset, this);
						if (p is CTs)
						{
							((CTs)(object)p).C(charset);
						}
					}
					catch (Exception ex)
					{
						// If the charset cannot be used, the error is logged at level 3 through
						// the connection's log when that is possible, and the decoder is rebuilt
						// from the configured or default charset.
						try
						{
							aj connection = (aj)base.V.Lf("connection");
							VZ log = connection.Xq();
							log.OP(3, "300", ex);
						}
						catch (dM) { }
						InitDecoder();
					}
				}
			}
		}

		public virtual void d(int code, string name, string text)
		{
		}

		public virtual void j(string name, bool[] flags)
		{
		}

		public virtual void O(string name, string value, string path, string domain, string expiry, bool secure)
		{
		}

		public virtual void n(byte[] data, string name, string value, string text, bool[] flags)
		{
		}

		public virtual void k(string text)
		{
		}

		public virtual void f(int code)
		{
			q.nq();
		}

		public virtual void P(string name, int code, string text)
		{
		}

		public virtual void n(int kind, long position, int length, byte[] data)
		{
			// Only kind 1 chunks are handled, and only while no error has been captured.
			if (kind == 1 && V == null)
			{
				try
				{
					if (q.nT() < maxBufferedBytes)
					{
						q.Y(data);
					}
					charDecoder.D(data, 0, data.Length);
				}
				catch (Exception ex)
				{
					V = ex;
				}
			}
		}

		public virtual void I(char[] buffer, int offset, int count)
		{
			p.XL(buffer, offset, count);
		}

		public virtual void nV(XRV item)
		{
			this.uj(item.jV());
		}

		public virtual void nn(hkk<XVs> rows)
		{
		}
	}
}
