/*
 * Fronts a single LZJ connection, created as an LZG for the given host and port, and forwards
 * nearly every call to it. h(true) replaces that connection with a fresh sDD given only the stored
 * host and port. Listeners, logger, certificate and settings applied earlier stay on the discarded
 * object, so h must be called before them. Setters specific to sDD do nothing unless the swap
 * happened, and rh does nothing after it.
 */
using System;

namespace esp230y
{
	internal class LZN
	{
		public LZN(string text, int n)
			: base()
		{
			this.connection = new LZG(text, n);
			this.host = text;
			this.port = n;
		}

		/// <summary>
		/// Only a kR applies: each string from Ns.ge is passed to the connection as a setting, then
		/// certificate-chain inclusion is forced on and the validator from sc.j replaces the
		/// default. Any other kI returns with nothing changed, including the validator.
		/// </summary>
		public void G(kI kI)
		{
			if (!(kI is kR))
			{
				return;
			}
			MIh<string> settings = Ns.ge((kR)(object)kI);
			LLN<string> enumerator = settings.V();
			try
			{
				string current;
				while (enumerator.MoveNext())
				{
					current = enumerator.get_Current();
					this.connection.ru(current);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			this.connection.ru("SSLIncludeCertChain=true");
			this.connection.uO(sc.j(kI));
		}

		public void B()
		{
			this.connection.ru("LogSSLPackets=true");
		}

		public void h(bool b)
		{
			if (b)
			{
				this.connection = new sDD();
				this.connection.ul(this.host);
				this.connection.uv(this.port);
			}
		}

		public void Q(string value)
		{
			if (this.connection is sDD)
			{
				((sDD)this.connection).P(value);
			}
		}

		public void T(int port)
		{
			if (this.connection is sDD)
			{
				((sDD)this.connection).V(port);
			}
		}

		public void N(string value)
		{
			if (this.connection is sDD)
			{
				((sDD)this.connection).k(value);
			}
		}

		public void C(string value)
		{
			if (this.connection is sDD)
			{
				((sDD)this.connection).o(value);
			}
		}

		public void B(string value)
		{
			if (this.connection is sDD)
			{
				((sDD)this.connection).E(value);
			}
		}

		public string W(string s)
		{
			return this.connection.ru(s);
		}

		public void y(int port)
		{
			// Goes to rK, which ignores 0.
			this.connection.rK(port);
		}

		public void s(int n, string text, string text2, string text3)
		{
			this.connection.Ob(n, text, text2, text3);
		}

		public void M(int port, string value, string ruleName, string scheme)
		{
			if (this.connection is sDD)
			{
				((sDD)this.connection).P(port, value, ruleName, scheme);
			}
		}

		public void P(string value)
		{
			if (this.connection is sDD)
			{
				((sDD)this.connection).T(value);
			}
		}

		public void Z(string certificateStore)
		{
			this.connection.rz(certificateStore);
		}

		public void SG(Tc logger)
		{
			this.connection.um(logger);
		}

		public void Sh(string value)
		{
			this.connection.uS(value);
		}

		public void SQ(LZc dataListener)
		{
			this.connection.uI(dataListener);
		}

		public void ST(LZh bytesReceivedListenerWrapper)
		{
			this.connection.uI(bytesReceivedListenerWrapper);
		}

		public void SN(byte[] array)
		{
			this.connection.ue(array);
		}

		public void SC(string value)
		{
			this.connection.uc(value);
		}

		public void SB(string value)
		{
			this.connection.un(value);
		}

		public void SW(int port)
		{
			this.connection.uJ(port);
		}

		public void Sy(string value)
		{
			this.connection.uf(value);
		}

		public void SP(string value)
		{
			this.connection.uq(value);
		}

		public void SZ(int port)
		{
			this.connection.uH(port);
		}

		public bool E()
		{
			return this.connection.ur();
		}

		public void rG(bool b)
		{
			this.connection.uw(b);
		}

		public void Q()
		{
			this.connection.uu();
		}

		public void T()
		{
			this.connection.tm();
		}

		public void k()
		{
			this.connection.tS();
		}

		public void rh(fG listener)
		{
			if (this.connection is LZG)
			{
				((LZG)this.connection).k(listener);
			}
		}

		/// <summary>
		/// Starts as an LZG and becomes an sDD only through h(true); the type checks throughout
		/// decide which calls take effect.
		/// </summary>
		private LZJ connection;

		private string host;

		private int port;
	}
}
