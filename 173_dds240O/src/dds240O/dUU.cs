/*
 * Sends DNS messages over a connection and reassembles the replies. fI puts two length bytes in
 * front of each message, opens the connection or reopens it when the configured host or port has
 * changed, then sends the prefixed bytes. Data arriving through je is appended to a buffer in
 * fragments keyed by host and port. Once that buffer holds a complete length-prefixed message, the
 * payload goes to settings.Dt. ff switches the active flag and drops any partial buffers, and the
 * event overrides forward to eventProxy when one was supplied.
 */
using System;
using System.Collections;

namespace dds240O
{
	internal sealed class dUU : OzC, dUm
	{
		private dUB settings = null;
		private WLH eventProxy = null; // event proxy
		private Hashtable fragments = new Hashtable(); // fragment buffer
		private bool active = false;

		/// <summary>
		/// When ae is not a WLH, eventProxy stays null and every event override below does nothing.
		/// </summary>
		public dUU(object ae, object af, dUB ah) : base(null, af)
		{
			settings = ah;

			if (ae is WLH)
				eventProxy = (WLH)ae;

			if (settings.h() == 2)
				mA(true);
		}

		// control functions

		public bool pHO()
		{
			return active;
		}

		public void ff(bool ae)
		{
			// Activating twice throws 104, but deactivating is always allowed; either call
			// replaces fragments, so partly received data from before is dropped.
			if (pHO() && ae)
				throw new WIk(104, "Control is already Active.");

			GA(settings.yW());
			active = ae;
			fragments = new Hashtable();
		}

		public void fI(byte[] ae)
		{
			// Null or empty input returns without touching the connection.
			if (ae == null || ae.Length == 0)
				return;

			int length = ae.Length; // b/4 adding the additional header size

			string host = settings.Ps();
			int port = settings.Py();

			byte[] header = IWz.iT(length, 2);
			ae = IWz.ie(header, ae); // add two-byte datagram length header
			// length now counts the two prefix bytes, so Lc sends header and payload together: a
			// 40-byte message goes out as 42 bytes.
			length += 2;

			GW(0);

			// An open connection is reused only if it already targets the configured host and
			// port; otherwise SetConnected(false) runs before the target changes and
			// SetConnected(true) after.
			if (Vc() == true)
			{
				if (!(VS().Equals(host) && aJ() == port))
				{
					SetConnected(false);

                    yt(host);
					Kx(port);

					SetConnected(true);
				}
			}
			else
			{
                // Before the first connection, yH and yp are also taken from settings.
                yH(settings.Pk());
                yp(settings.PH());

                yt(host);
				Kx(port);

				SetConnected(true);
			}

			Lc(ae, 0, length);
		}

		private void SetConnected(bool connected)
		{
			// settings.yW() is restored afterwards, the same value ff passes to GA, so 60 applies
			// only around the yX call.
			GA(60);

			yX(connected);

			GA(settings.yW());
		}

		// fragment processing functions

		private void ProcessFragment(byte[] data, string host, int port)
		{
			// Buffers are keyed as host:port, so data from different servers never lands in the
			// same buffer.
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

			// expected comes from the first two buffered bytes and the check leaves those two
			// bytes out: with expected 30, a Y() of 32 completes a message while 20 waits for more
			// data.
			int expected = IWz.n(buffer.i(), 0, 2);

			if (buffer.Y() - 2 >= expected)
			{
				byte[] packet = new byte[expected];
				Array.Copy(buffer.i(), 2, packet, 0, expected);
				settings.Dt(packet, host, port);

				// expected + 2 covers the two prefix bytes plus the payload just delivered.
				buffer.U(0, expected + 2);

				try
				{
					// A WIk from w(false, false) is swallowed, so it never reaches the caller of
					// je after the message has been delivered.
					w(false, false);
				}
				catch (WIk) {}
			}
		}

		public override void je(byte[] ae, bool af)
		{
			// Incoming data is keyed by the current remote host and port.
			ProcessFragment(ae, VS(), aJ());
		}

		public override void K(int ae, string af)
		{
			if (eventProxy != null)
				eventProxy.SK(ae, af);
		}

		public override void M(string ae)
		{
			if (eventProxy != null)
				eventProxy.Dz(ar(), aJ(), ae);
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
