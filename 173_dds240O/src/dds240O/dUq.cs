/*
 * Sends DNS messages over HTTP and hands each reply to settings. fI builds the request from
 * settings.F(). Mode 0 sends the raw message bytes as the body with the dns-message content type,
 * mode 1 puts them in a dns query parameter, and mode 2 asks for a JSON answer using a name and
 * type from settings. bP() is then taken as the response and passed to settings.Dt through
 * ProcessResponse, keyed by the current host and port. ff switches the active flag and resets the
 * buffers.
 */
using System.Collections;

namespace dds240O
{
	internal sealed class dUq : OzH, dUm
	{
		private dUB settings = null;
		private WLH eventProxy = null; // event proxy
		private Hashtable fragments = new Hashtable();//fragment buffer
		private bool active = false;

		public dUq(object ae, object af, dUB ah) : base(null, af)
		{
			// mA(true) is called regardless of settings here, whereas dUU calls it only when
			// settings.h() is 2.
			mA(true);

			settings = ah;

			if (ae is WLH)
				eventProxy = (WLH)ae;
		}

		// control functions

		public bool pHO()
		{
			return active;
		}

		public void ff(bool ae)
		{
			// Activating again while active throws 104; every call replaces fragments.
			if (pHO() && ae)
				throw new WIk(104, "Control is already Active.");

			GA(settings.yW());
			active = ae;
			fragments = new Hashtable();
		}

		public void fI(byte[] ae)
		{
			// Null or empty input sends nothing.
			if (ae == null || ae.Length == 0)
				return;

			int length = ae.Length;

			switch (settings.F())
			{
				case 0: // message in body
					yC(settings.P());
					Y(ae, 0, length);

					yI("application/dns-message");
					kN("application/dns-message");
					yv(2);
					break;
				case 1: // message in query string
					yC(IWz.ii(settings.P() + "?dns=" + IWz.Z(ae), new char[]{'='}));
					kN("application/dns-message");
					yv(1);
					break;
				case 2: // json
					// The JSON form does not carry the message bytes; the query is built only from
					// settings.k() and settings.T().
					string url = settings.P() + "?name=" + settings.k() + "&ct=application/dns-json&do=false&cd=1&type=" + settings.T();

					yC(url);
					yv(1);
					break;
			}

			ProcessResponse(bP(), VS(), aJ());
		}

		// fragment processing functions

		private void ProcessResponse(byte[] data, string host, int port)
		{
			string key = host + ":" + port;

			IId buffer = null;

			if (!fragments.ContainsKey(key))
			{
				buffer = new IId();
				IIL.d(fragments, key, buffer);
			}
			else
				buffer = (IId)IIL.Q(fragments, key);

			buffer.i(data);

			// The whole buffer is delivered on every call, with no length prefix to wait for as in
			// dUU.
			settings.Dt(buffer.i(), host, port);

			try
			{
				w(false, false);
			}
			catch (WIk) {}

			buffer.T();
		}

		public override void K(int ae, string af)
		{
			if (eventProxy != null)
				eventProxy.SK(ae, af);
		}

		public override void M(string ae)
		{
			if (eventProxy != null)
				eventProxy.Dz(VS(), aJ(), ae);
		}

		public override void H(byte[] ae, string af, string ah, string ai, bool[] aj)
		{
			if (eventProxy != null)
				eventProxy.S(VS(), aJ(), ae, af, ah, ai, aj);
		}


		// public methods

		public void pHL()
		{
			base.o();
		}

		public void pHD()
		{
			base.yy();
		}

		public void pHM()
		{
			base.yf();
		}

	}
}
