/*
 * Serializes primitive values into byte buffers, runs a TLS handshake whose records travel through
 * the connection, and builds and interprets the PreLogin and Login7 exchanges of a SQL Server
 * connection. The second namespace block registers provider metadata and converts column values
 * between type codes. KWU and KWJ turn integers, floats and strings into bytes, KWU through a KOa
 * buffer and KWJ through a growable array. KWC.Re encodes a PreLogin request with KWU, KWB parses
 * the reply into KWd options, Rc applies the encryption option to the settings, r encodes the
 * Login7 record and q applies its reply. KWP only moves its handshake state forward inside wF, and
 * its send and receive calls throw until that state reaches done.
 */
#pragma warning disable 1591

namespace ruo240C
{
	
	using System;

	/// <summary> A primitive-writing stream.  This stream contains all of the methods
	/// that write known lengthed strings, dates, times, etc.
	/// 
	/// </summary>
	internal class KWU:KYP
	{
		/// <summary>
		/// Base-class destination of every write; KWJ overrides wV, so a KWJ writes into its own
		/// array instead of this buffer.
		/// </summary>
		private KOa buffer = new KOa();
		/// <summary>
		/// Shared by all fixed-width writers; its bytes are overwritten on the next call, so wV
		/// must consume them before returning.
		/// </summary>
		private byte[] scratch = new byte[8];
		private static System.Text.Encoding ascii = System.Text.Encoding.ASCII;
		private static System.Text.Encoding unicode = System.Text.Encoding.Unicode;

        public KWU()
		{
			
		}

		/// <summary>
		/// Writes only the low 8 bits of b; for example 0x1FF writes 0xFF.
		/// </summary>
		public void  ia(int b) 
		{
			scratch[0] = (byte) (255 & b);
			wV(scratch, 0, 1);
		}

		/// <summary>
		/// uX, uK, uw and ul write the low 2, 3, 4 or 8 bytes of b, most significant first;
		/// uX(0x1234) writes 0x12 then 0x34.
		/// </summary>
		public void  uX(int b)
		{
			scratch[1] = (byte) (255 & b);
			scratch[0] = (byte) (255 & (b >> 8));
			wV(scratch, 0, 2);
		}

		public void  uK(int b)
		{
			scratch[2] = (byte) (255 & b);
			scratch[1] = (byte) (255 & (b >> 8));
			scratch[0] = (byte) (255 & (b >> 16));
			wV(scratch, 0, 3);
		}

		public void  uw(int b)
		{
			scratch[3] = (byte) (255 & b);
			scratch[2] = (byte) (255 & (b >> 8));
			scratch[1] = (byte) (255 & (b >> 16));
			scratch[0] = (byte) (255 & (b >> 24));
			wV(scratch, 0, 4);
		}

		public void  ul(long b)
		{
			scratch[7] = (byte) (255 & b);
			scratch[6] = (byte) (255 & (b >> 8));
			scratch[5] = (byte) (255 & (b >> 16));
			scratch[4] = (byte) (255 & (b >> 24));
			scratch[3] = (byte) (255 & (b >> 32));
			scratch[2] = (byte) (255 & (b >> 40));
			scratch[1] = (byte) (255 & (b >> 48));
            scratch[0] = (byte) (255 & (b >> 56));
			wV(scratch, 0, 8);
		}

		public void  uY(float b)
		{
		}

		public void  ug(double b)
		{
		}

		/// <summary>
		/// iQ, ih, iZ and ud are the least-significant-first counterparts; iQ(0x1234) writes 0x34
		/// then 0x12.
		/// </summary>
		public void  iQ(int b)
		{
			scratch[0] = (byte) (255 & b);
			scratch[1] = (byte) (255 & (b >> 8));
			wV(scratch, 0, 2);
		}

		public void  ih(int b)
		{
			scratch[0] = (byte) (255 & b);
			scratch[1] = (byte) (255 & (b >> 8));
			scratch[2] = (byte) (255 & (b >> 16));
			wV(scratch, 0, 3);
		}

		public void  iZ(int b)
		{
			scratch[0] = (byte) (255 & b);
			scratch[1] = (byte) (255 & (b >> 8));
			scratch[2] = (byte) (255 & (b >> 16));
			scratch[3] = (byte) (255 & (b >> 24));
			wV(scratch, 0, 4);
		}

        public void ud(long b)
        {
            scratch[0] = (byte)(255 & b);
            scratch[1] = (byte)(255 & (b >> 8));
            scratch[2] = (byte)(255 & (b >> 16));
            scratch[3] = (byte)(255 & (b >> 24));
            scratch[4] = (byte)(255 & (b >> 32));
            scratch[5] = (byte)(255 & (b >> 40));
            scratch[6] = (byte)(255 & (b >> 48));
            scratch[7] = (byte)(255 & (b >> 56));
            wV(scratch, 0, 8);
        }

		public void  us(float b)
		{
			n(b);
		}

		public void  uP(double b)
		{
			E(b);
		}

		public void  uV(byte[] b)
		{
			wV(b, 0, b.Length);
		}

		/// <summary>
		/// Returns the encoded byte count, which equals the number of bytes appended.
		/// </summary>
		public int Rg(System.String b, System.Text.Encoding c)
		{
			byte[] bytes = I(b, c);
			
			uV(bytes);
			
			return bytes.Length;
		}

		/// <summary>
		/// Any failure from the buffer is rethrown as an IOException carrying its message; KWJ
		/// replaces this path entirely.
		/// </summary>
		public virtual void wV(byte[] b, int c, int d)
		{
			try
			{
				buffer.x(b, c, d);
			}
			catch (System.Exception e)
			{
				I(e);
			}
		}

		/// <summary>
		/// Encoding.Unicode is UTF-16 with little-endian code units, so "AB" appends the four bytes
		/// 41 00 42 00.
		/// </summary>
		public void D(System.String b)
		{
			byte[] bytes = I(b, unicode);
			uV(bytes);
		}
		
		/// <summary>
		/// Copies the BitConverter bytes, so the order written is the machine's byte order rather
		/// than an explicit order like uw or iZ; E does the same with eight bytes.
		/// </summary>
		public void n(float b)
		{
			byte[] raw = System.BitConverter.GetBytes(b);
			byte[] bytes = new byte[4];
			bytes[0] = raw[0];
			bytes[1] = raw[1];
			bytes[2] = raw[2];
			bytes[3] = raw[3];
			uV(bytes);
		}

		public void E(double b)
		{
			byte[] raw = System.BitConverter.GetBytes(b);
			byte[] bytes = new byte[8];
			bytes[0] = raw[0];
			bytes[1] = raw[1];
			bytes[2] = raw[2];
			bytes[3] = raw[3];
			bytes[4] = raw[4];
			bytes[5] = raw[5];
			bytes[6] = raw[6];
			bytes[7] = raw[7];
			uV(bytes);
		}

		/// <summary> Get the array of bytes that compose the internal buffer of this stream.</summary>
		public virtual byte[] Th()
		{
			return buffer.O();
		}

		/// <summary> Zero the internal buffer of this stream.</summary>
		public virtual void  TZ()
		{
			buffer.W();
		}

        /// <summary>
        /// Always throws; a null exception falls back to the message in ErrorMessages.xx.
        /// </summary>
        private void I(System.Exception b)
		{
			if (b != null)
			{
                String message = "";
                message = b.Message;
                throw new System.IO.IOException(message);
            }
			throw new System.IO.IOException(ErrorMessages.xx);
		}

		/// <summary>
		/// Returns null for a null string; an encoding failure surfaces as an IOException whose
		/// message comes from KaK.E.
		/// </summary>
		public static byte[] I(System.String b, System.Text.Encoding c)
		{
			if (b == null)
			{
				return null;
			}

            try
			{
                return c.GetBytes(b);
			}
			catch (System.Exception exc)
			{
				throw new System.IO.IOException(KaK.E(exc));
			}		
		}

		/// <summary>
		/// Drains b in chunks of up to 1024 bytes, appending each chunk's reported length, until
		/// b.I returns -1; a read that returns 0 does not end the loop.
		/// </summary>
		public static byte[] W(KGl b)
		{
			int c;
			byte[] d = new byte[1024];
		    KOa output = new KOa();

		    while ((c = b.I(d, 0, d.Length)) != - 1)
			{
                output.x(d, 0, c);
			}

		    byte[] result = output.O();
			return result;
		}
	}

	/// <summary> A primitive-writing stream that stores an internal buffer.</summary>
	internal class KWJ:KWU, KWm
	{
		/// <summary>
		/// Number of valid bytes in data; anything at or past this index is stale.
		/// </summary>
		private int count = 0;

        private byte[] data = new byte[4096];

		/// <summary> Construct an empty data output stream.</summary>
		public KWJ() : base()
		{
		}
		
		/// <summary>
		/// Grows data to the next multiple of its current length strictly above b, then moves the
		/// first count bytes across. For count 4000 and a 200-byte write, b is 4200 and the new
		/// size is (4200 / 4096 + 1) * 4096 = 8192.
		/// </summary>
		private void  EnsureCapacity(int b)
		{
			byte[] tmp = new byte[((b / data.Length) + 1) * data.Length];
			KtU.I(data, 0, tmp, 0, count);
			data = tmp;
		}
		
		/// <summary>
		/// Grows only when the d bytes would not fit in the remaining space, then appends them at
		/// count.
		/// </summary>
		public override void  wV(byte[] b, int c, int d)
		{
			if (d > (data.Length - count))
			{
				EnsureCapacity(count + d);
			}
			KtU.I(b, c, data, count, d);
			count += d;
		}
		
		/// <summary>
		/// Only rewinds count; the old bytes stay in data until they are overwritten.
		/// </summary>
		public override void  TZ()
		{
			count = 0;
		}
		
		/// <summary>
		/// Returns the whole backing array, not a trimmed copy, so callers must pair it with I() to
		/// know how many bytes are valid.
		/// </summary>
		public override byte[] Th()
		{
			return data;
		}
		
		public int I()
		{
			return count;
		}
		
		/// <summary>
		/// H takes instances from this shared pool and Bd hands them back; neither H nor Bd touches
		/// count itself.
		/// </summary>
		private static KdW<KWJ> pool = new KdW<KWJ>(5);
		
		public static KWJ H()
		{
			KWJ stream = pool.I();
			return stream;
		}
		
		public void  Bd()
		{
			pool.I(this);
		}
	}

	/// <summary> Required to handle the client handshake of the TLS protocol. 
	/// </summary>
	internal sealed class KWP:KWF, KWE
	{
        /// <summary>
        /// The state only moves forward, from Start to Continue to Finishing to Done, and only
        /// inside wF.
        /// </summary>
        private static int HandshakeStart = 0;
        private static int HandshakeContinue = 1;
        private static int HandshakeFinishing = 2;
        private static int HandshakeDone = 3;

        private readonly NWz tls;
		private readonly KdE connection;
		private readonly tU log;
		private readonly RG certValidator;
		private string logId;
		private KWY dispatcher;
		private int state;
		System.String serverCert = null;
		/// <summary>
		/// Set by RF; when the second handshake round fails, wF throws this message in place of the
		/// caught exception.
		/// </summary>
		System.String lastError = null;

		/// <summary>
		/// Takes the log id, logger and certificate validator from the connection, then configures
		/// tls before any handshake starts; debug output is enabled only when e.X is at least 5.
		/// </summary>
		public KWP(KdE b, KxE e)
		{
			connection = b;
			logId = b.dla;
			log = b.F;
			certValidator = b.dlb;

			tls = new NWz(this, this);

			tls.S(true);

			tls.A(4032);
			tls.W("*");

			tls.f("HostName=" + e.x);

			tls.f("SSLIncludeCertChain=True");
			tls.f("ReuseSSLSession=False");

			if (e.X >= 5)
			{
				tls.f("DebugEnabled=True");
			}

			if (!UK.Eq(e.k))
			{
				tls.n(e.w, e.k, e.r, e.f);
			}

			serverCert = e.l;

			RR.j(serverCert, tls, log, logId);

			state = HandshakeStart;
		}
		
		/// <summary>
		/// Starts the handshake through tls.v; KWC.D wraps any failure raised from here.
		/// </summary>
		public void  Bs()
		{
			tls.v();
		}
		
		/// <summary>
		/// Sending is refused until state is HandshakeDone; the data is logged at levels 4 and 5
		/// before it is handed to tls.C.
		/// </summary>
		public void wR(byte[] b, int e, int f)
		{
			if (state != HandshakeDone)
			{
				throw new System.Exception("The Tls handshake process has not been finished.");
			}
			if (log != null)
			{
				log.R(4, OE.dP.Pi(logId), "Send Begin - Length: " + f);
				log.Y(5, OE.dP.Pi(logId), b, e, f);
			}
			
			tls.C(b, e, f, 1);
			
			if (log != null)
			{
				log.R(3, OE.dP.Pi(logId), "Send End.");
			}
		}
		
		/// <summary>
		/// Received bytes also require a finished handshake and are passed unchanged to tls.G.
		/// </summary>
		public void wM(byte[] b, int e, int f)
		{
			if (state != HandshakeDone)
			{
				throw new System.Exception("The Tls handshake process has not been finished.");
			}
			
			tls.G(b, e, f);
		}
		
		public void uF(KWY b)
		{
			dispatcher = b;
		}
		
		/// <summary>
		/// Requires both a finished handshake and a dispatcher set through uF; after logging, the
		/// bytes go unchanged to dispatcher.wc.
		/// </summary>
		public void wN(byte[] b, int e, int f)
		{
			if (state != HandshakeDone)
			{
				throw new System.Exception("The Tls handshake process has not been finished.");
			}
			
			if (dispatcher == null)
			{
				throw new System.Exception("The Dispatcher has not been set.");
			}
			
			if (log != null)
			{
				log.R(3, OE.dK.Pi(logId), "DataIn, Length: " + f);
				log.Y(5, OE.dK.Pi(logId), b, e, f);
			}
			
			dispatcher.wc(b, e, f);
		}

		public void RF(int b, string e)
		{
			if (log != null)
			{
				log.R(0, OE.dh.Pi(logId), "SSL|Tls error with code " + b + ", " + e);
			}
			lastError = e;
		}

		public void Z(byte[] b, String e, String f, String g, bool[] h)
		{}
		
		public void BP()
		{}
		
		/// <summary>
		/// Behaviour depends on state. In Start, a copy of the f bytes is sent with connection.Ri
		/// using 18, the state becomes Continue and the reply is fed to tls.G. Continue repeats
		/// that round, setting Finishing once Ri returns and Done after the reply is fed in. In
		/// Done the bytes go to connection.we. Calls made while the state is Finishing do nothing.
		/// </summary>
		public void wF(byte[] b, int e, int f)
		{
			if (state == HandshakeStart)
			{
				byte[] cert = new byte[f];
				KtU.I(b, e, cert, 0, f);

				byte[] tlsOutMsg = null;

				try
				{
					// The state advances only after Ri succeeds, so a failure leaves it at Start.
					tlsOutMsg = connection.Ri(cert, 18);
				}
				catch (System.Exception exc)
				{
					if (log != null)
					{
						log.R(0, OE.dh.Pi(logId), UK.Io(exc));
					}
					throw exc;
				}

				state = HandshakeContinue;

				tls.G(tlsOutMsg, 0, tlsOutMsg.Length);
			}
			else if (state == HandshakeContinue)
			{
				byte[] acc = new byte[f];
				KtU.I(b, e, acc, 0, f);

				byte[] tlsOutMsg = null;

				try
				{
					tlsOutMsg = connection.Ri(acc, 18);
					state = HandshakeFinishing;
				}
				catch (System.Exception exc)
				{
					if (log != null)
					{
						log.R(0, OE.dh.Pi(logId), UK.Io(exc));
					}

					// A TLS error stored by RF gives a more specific message than the exception
					// from the connection.
					if (lastError != null)
					{
						throw new System.Exception(lastError);
					}

					throw exc;
				}

				tls.G(tlsOutMsg, 0, tlsOutMsg.Length);

				state = HandshakeDone;
			}
			else if (state == HandshakeDone)
			{
				try
				{
					connection.we(b, e, f);
				}
				catch (System.Exception exc)
				{
					throw exc;
				}
			}
		}
		
		public void BX()
		{}
		
		/// <summary>
		/// h[0] is the accept flag shared with the caller. The certificate from settings is checked
		/// with RR.Y only when certValidator.Q() is false and h[0] is not already set; a tE from
		/// that check is logged and leaves h[0] unchanged. certValidator.w runs in every case and
		/// may change h[0] before it is logged.
		/// </summary>
		public void sd(byte[] b, String e, String f, String g, bool[] h)
		{
            try
            {
                if (!certValidator.Q() && !h[0])
                {
                    h[0] = RR.Y(UK.Et(serverCert), log, b, h[0]);
                }
            }
			catch (tE exc)
			{
				if (log != null)
				{
					log.R(0, OE.dh.Pi(logId), KaK.E(exc));
				}
			}

			certValidator.w(log, b, tls, h);
			
			if (log != null)
			{
				log.R(2, OE.dh.Pi(logId), "SSLServerAuthentication");
				log.R(3, OE.dh.Pi(logId), "CertEncoded: ");
				log.Y(3, OE.dh.Pi(logId), b, 0, b.Length);
				log.R(3, OE.dh.Pi(logId), "Subject: " + e);
				log.R(3, OE.dh.Pi(logId), "Issuer: " + f);
				log.R(3, OE.dh.Pi(logId), "Status: " + g);
				log.R(3, OE.dh.Pi(logId), "Accept: " + (h[0]?"true":"false"));
			}
		}
		
		public void uc(String b)
		{
			if (log != null)
			{
				log.R(4, OE.dh.Pi(logId), "fireSSLStatus:" + b);
			}
		}
    }

	internal abstract class KWi
	{
		public abstract KxE BK();

		public abstract long Bw();

		public abstract void ue(long b);

		public abstract bool Bl();

		public abstract void uo(bool b);

		internal abstract KCO BY();

		protected KWi()
		{
		}
	}

	internal abstract class KWC
	{
		protected internal readonly KdE dik;
		protected internal readonly KdU d;
		protected internal KWs w;

		internal abstract void BT();

		internal abstract void BB();

		/// <summary>
		/// S and K form the VERSION payload that Re writes: four bytes holding 16, then two bytes
		/// holding 0.
		/// </summary>
		protected internal readonly int S = 16;
		protected internal readonly int K = 0;

		protected internal KWC(KdE b, KdU c)
		{
			dik = b;
			d = c;
			w = null;
		}

		/// <summary>
		/// Uses only the first type-1 option that carries data, then breaks; c.din records whether
		/// encryption is in effect. Value 0 fails if encryption was requested, 2 fails only when it
		/// was requested and c.s is false, 1 and 3 turn encryption on, and any other value changes
		/// nothing.
		/// </summary>
		protected internal virtual void Rc(KWB b, KxE c)
		{
			Kdi.U(dik.F, b.p());

			Kts<KWd> options = b.p().v();
			try
			{
				while (options.MoveNext())
				{
					KWd option = options.Current;
					if (option.h != 1)
					{
						continue;
					}
					if (option.M == null)
					{
						continue;
					}

					// Only the first byte of the option data is examined.
					byte encryption = ((byte[])option.M)[0];
					if (encryption == 0)
					{
						if (c.din)
						{
							throw KqO.D("sendPreLogin", "The server is not capable of encryption.", new object[0]);
						}
					}
					else if (encryption == 1)
					{
						c.din = true;
					}
					else if (encryption == 2)
					{
						if (c.din && !c.s)
						{
							throw KqO.D("sendPreLogin", "The server is not capable of encryption.", new object[0]);
						}
					}
					else if (encryption == 3)
					{
						c.din = true;
					}
					break;
				}
			}
			finally
			{
				if (options != null)
				{
					((IDisposable)options).Dispose();
				}
			}
		}

		/// <summary>
		/// Any error in the reply aborts the login: all error texts are joined with UK.aua, and the
		/// name of the last error goes into the message. Otherwise each change is applied in order.
		/// A type-20 change throws KWq at once, which skips the later changes and the c.dir and
		/// c.dje updates.
		/// </summary>
		protected internal void q(KzB b, KxE c)
		{
			Kdi.O(dik.F, b);

			if (b.b.Rl() > 0)
			{
				KOO messages = new KOO();
				string name = "";
				Kts<KzF> errors = b.b.v();
				try
				{
					while (errors.MoveNext())
					{
						KzF error = errors.Current;
						if (messages.I() > 0)
						{
							messages.iJ(UK.aua);
						}
						name = error.a;
						messages.iJ(error.r);
					}
				}
				finally
				{
					if (errors != null)
					{
						((IDisposable)errors).Dispose();
					}
				}
				throw KqO.D("sendLogin7Record", "Failed to login '{0}', {1}", new object[] { name, messages.ToString() });
			}

			Kts<KzJ> changes = b.W.v();
			try
			{
				while (changes.MoveNext())
				{
					KzJ change = changes.Current;
					if (change.u == 7)
					{
						// Right-aligns the value in eight bytes before KYY.vH reads it; a 5-byte
						// value lands at indexes 3 to 7, and the first three bytes stay zero.
						byte[] value = (byte[])change.S;
						byte[] padded = new byte[8];
						int offset = padded.Length - value.Length;
						for (int n = 0; n < value.Length; n++)
						{
							padded[n + offset] = value[n];
						}
						c.m = KYY.vH(padded, 0);
					}
					else if (change.u == 1)
					{
						// Keeps the previous value in c.N before the new one is stored.
						c.N = c.T;
						c.T = (string)change.S;
					}
					else
					{
						if (change.u == 20)
						{
							KsY routing = (KsY)change.S;
							throw new KWq(routing.a, routing.O, routing.r);
						}
						if (change.u == 4)
						{
							// The value parsed by UK.Po with 4096 goes to both the connection and
							// d, so the two stay in step.
							c.R = UK.Po((string)change.S, 4096);
							dik.Ts(c.R);
							d.n(c.R);
						}
					}
				}
			}
			finally
			{
				if (changes != null)
				{
					((IDisposable)changes).Dispose();
				}
			}

			c.dir = b.R.l;
			// c.dje stays -1 unless b.dmu exists, c.dir is at least KqF.T and b.dmu.f() reports
			// something other than -1.
			if (b.dmu == null || c.dir < KqF.T || b.dmu.f() == -1)
			{
				c.dje = -1;
			}
			else
			{
				c.dje = b.dmu.f();
			}
		}

		/// <summary>
		/// Builds the Login7 record from settings b, sends it with c.n using 16 and returns the raw
		/// reply for q. A non-null e sets bit 128 of the second option flags and is passed to
		/// KqF.H. typeFlags gets 32 when b.ux matches ReadOnly. The feature block is built only
		/// when b.djd is set.
		/// </summary>
		protected internal KYi r(KxE b, KdE c, byte[] e)
		{
			byte optionFlags1 = 224;
			byte optionFlags2 = 3;
			if (e != null)
			{
				optionFlags2 |= 128;
			}
			byte typeFlags = (byte)(UK.Xd("ReadOnly", b.ux) ? 32 : 0);

			byte[] featureExt = null;
			if (b.djd)
			{
				KWU feature = new KWU();
				feature.ia(4);
				Kqs.S(feature, 1L);
				feature.ia(1);
				feature.ia(255);
				featureExt = feature.Th();
			}

			// Process id, connection id, host name and client id are sent as zeros or empty
			// values, and a null application name becomes empty.
			long clientProcessId = 0L;
			byte[] connectionId = new byte[4];
			string hostName = "";
			string userName = b.I;
			string password = b.u;
			string appName = b.Y != null ? b.Y : "";
			string serverName = b.x;
			string libraryName = b.diq;
			string language = b.M;
			string database = b.T;
			byte[] clientId = new byte[6];

			KWU login = new KWU();
			KqF.H(login, b.dir, b.R, 0L, 0L, 0L, optionFlags1, optionFlags2, typeFlags, featureExt, clientProcessId, connectionId, hostName, userName, password, appName, serverName, libraryName, language, database, clientId, e);
			byte[] record = login.Th();
			KYi response = c.n(record, 16);
			return response;
		}

		/// <summary>Sends a PreLogin request over the connection and decodes the options in the response.
		/// </summary>
		/// <param name="b">The connection to send the request on.</param>
		/// <param name="c">Whether to request encryption.</param>
		protected internal virtual KWB Re(KdE b, bool c)
		{
			// Each table entry is a type byte followed by a big-endian two-byte offset and length;
			// all entries are written before any data, and the data follows in the same order.
			KWU sw = new KWU();

			int dataOffset = 26; // length of this PRELOGIN packet header
			int verlength = 6;
			int enclength = 1;

			// VERSION
			sw.ia(0x00); sw.uX(dataOffset); sw.uX(verlength);
			// Five entries of five bytes plus the terminator give the first offset 26 (5 * 5 + 1).
			// The data then sits at 26, 32, 33, 34 and 38, for 39 bytes in all.
			dataOffset += verlength;

			// ENCRYPTION
			sw.ia(0x01); sw.uX(dataOffset); sw.uX(enclength);
			dataOffset += enclength;

			// INSTOPT
			sw.ia(0x02); sw.uX(dataOffset); sw.uX(1);
			dataOffset += 1;

			// THREADID
			sw.ia(0x03); sw.uX(dataOffset); sw.uX(4);
			dataOffset += 4;

			// MARS
			sw.ia(0x04); sw.uX(dataOffset); sw.uX(1);
			dataOffset += 1;

			// TERMINATOR
			sw.ia(0xFF);

			// VERSION (6 bytes)
			sw.uw(S);
			sw.uX(K);

			// ENCRYPTION
			if (c)
			{
				sw.ia(0x01);
			}
			else
			{
				sw.ia(0x00);
			}

			// INSTOPT
			sw.ia(0x00);

			// THREADID
			sw.uw(1);

			// MARS
			sw.ia(0x00);

			// Send PreLogin REQUEST
			KYi response = b.n(sw.Th(), 18);
			// The reply is parsed at once; KWB reads option data sequentially, so it relies on the
			// server listing the data in table order.
			KWB d = new KWB(response);
			return d;
		}

		/// <summary>
		/// Any exception from starting the handshake is rethrown through KqO.D under sendPreLogin,
		/// with the original message inserted.
		/// </summary>
		protected internal void D(KWF b)
		{
			try
			{
				b.Bs();
			}
			catch (System.Exception exc)
			{
				String method = "sendPreLogin";
				String message = "The driver could not establish a secure connection to SQL " +
                            "Server by using Secure Sockets Layer (SSL) encryption. {0}";
				throw KqO.D(method, message, new object[] { exc.Message });
			}
		}
	}

    internal sealed class KWB
    {
        private vaG<KWd> options;

        /// <summary>
        /// Reads entries until the 255 terminator, storing two TR values as offset y and length f,
        /// then appends a terminator entry of zeros. Each option's f bytes are then read with uR in
        /// list order. The offsets are never used to seek, so the data areas must follow one
        /// another in table order; zero-length options and the terminator keep M null.
        /// </summary>
        protected internal KWB(KYi reader)
        {
            options = new vaG<KWd>();
            KWd option = null;
            int type;

            while ((type = reader.TX()) != 255)
            {
                option = new KWd(type);
                option.y = reader.TR();
                option.f = reader.TR();
                options.Add(option);
            }
            option = new KWd(type);
            option.f = 0;
            option.y = 0;
            options.Add(option);

            Kts<KWd> items = options.v();
            try
            {
                while (items.MoveNext())
                {
                    KWd item = items.Current;
                    if (item.f <= 0)
                        continue;
                    byte[] data = reader.uR(item.f);
                    item.M = data;
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }
        }

        public vaG<KWd> p()
        {
            return options;
        }
    }

    /// <summary> Encapsulates a single PreLogin criterion. Pairs the name of the criterion with its offset and length.
    /// 
    /// </summary>
    sealed class KWd
    {
        /// <summary>
        /// Option type as read from the table; 255 marks the terminator entry.
        /// </summary>
        public readonly int h;

        /// <summary>
        /// Option data filled in by KWB, or null when the length is not positive.
        /// </summary>
        public object M = null;

        public int f;

        /// <summary>
        /// Offset as read from the table; KWB never seeks to it.
        /// </summary>
        public int y;
        /// <summary> Constructor that sets the name of this PreLogin criterion</summary>
        protected internal KWd(int b)
        {
            h = b;
        }
    }

    /// <summary>
    /// Carries the three routing fields thrown by q; j returns the port and H the server.
    /// </summary>
    sealed class KWq : Exception
    {
        private readonly int protocol;
        private readonly int port;
        private readonly string server;

        public KWq(int b, int c, string d)
        {
            protocol = b;
            port = c;
            server = d;
        }

        public int j()
        {
            return port;
        }

        public System.String H()
        {
            return server;
        }
    }

    /// <summary>
    /// Stores the connection set through y and the KdU set through f for subclasses; Ba is declared
    /// to return a KWC.
    /// </summary>
    internal abstract class KWz
    {
		protected internal KdE r;
		protected internal KdU R;

		internal abstract KWC Ba();

		public void y(KdE b)
		{
			r = b;
		}

		public void f(KdU b)
		{
			R = b;
		}

		protected KWz()
		{
		}
	}
}

namespace ruo240C
{
	using System;

	/// <summary>
	/// The static constructor fills the parser-function map f, the metadata table b and the Gva.Q
	/// list once per process, and t builds a provider from settings c.
	/// </summary>
	internal class KxH
	{
		/* Parser Functions */
		public static GYl<string, Type> f = new GYl<string, Type>();
		public static GYl<string, Type> V = new GYl<string, Type>();

		/* Protocol Provider Meta Data */
		public static GGm b = new GGm();

		/* Quote Char */
		private static string o = "\"";
		private static string l = "\"";

		/// <summary>
		/// Checks the user name for the NTLM, Password or Kerberos methods before building
		/// anything. The handler receives the channel only after the channel is created from it, so
		/// the two refer to each other, and the provider wraps the channel.
		/// </summary>
		public static Uq t(il c, GGK d)
		{
            dB context = new dB((iN)c);
			vtF inner = new vtF(context.E(), null);
			KCm handler = new KCm(context, inner);

			string ssoAuthMethod = c.wl("");

            if (UK.Xd(ssoAuthMethod, "NTLM"))
            {
                U(c, "NTLM");
            }
			else if (UK.cU(new string[] { "Password", "Kerberos" }, ssoAuthMethod, true))
            {
                O(c, ssoAuthMethod);
            }

			inner.q(2);

			ds channel = new ds(context, handler);
			channel.U(c);
			handler.H(channel);

			vOU provider = new vOU(context.E(), channel);
			return provider;
		}

		/// <summary>
		/// NTLM requires a user name unless IntegratedSecurity is true; a tE while reading that
		/// setting leaves it false.
		/// </summary>
		private static void U(il c, string d)
		{
			bool e = false;
			try
			{
				e = UK.PT(c.wl("IntegratedSecurity"), false);
			}
			catch (tE)
			{}

			if (UK.Eq(c.wl("user")) && !e)
			{
				throw new Exception(KqO.S("The Username is missing.", new object[]{}));
			}
		}

		/// <summary>
		/// Password and Kerberos always require a user name.
		/// </summary>
		private static void O(il c, string d)
		{
			if (UK.Eq(c.wl("user")))
			{
				throw new Exception(KqO.S("The Username is missing.", new object[]{}));
			}
		}

		/// <summary>
		/// Static field initialisers such as o and l run before this body, so the quote values are
		/// already set when they are registered.
		/// </summary>
		static KxH()
		{
			f.f("MELMETRO.SQLADOOPS.SQLREFRESHOAUTHTOKEN", typeof(Kds));
			f.f("MELMETRO.SQLADOOPS.SQLGETOAUTHACCESSTOKEN", typeof(Kds));
			f.f("MELMETRO.SQLADOOPS.SQLGETOAUTHAUTHORIZATIONURL", typeof(Kdz));

			b.j(GGJ.V, typeof(KCE));
			b.j(GGJ.H, false);
			b.j(GGJ.n, true);
			b.j(GGJ.P, "General");
			b.j(GGJ.G, true);
			b.j(GGJ.e, true);
			b.j(GGJ.X, false);
			b.j(GGJ.L, true);
			b.j(GGJ.S, true);
			b.j(GGJ.A, true);
			b.j(GGJ.i, o);
			b.j(GGJ.w, l);
			b.j(GGJ.T, true);
			b.j(GGJ.s, "CONCAT,INSERT,LEFT,LTRIM,LENGTH,LOCATE,LCASE,REPEAT,REPLACE,RIGHT,RTRIM,SUBSTRING,UCASE,ASCII,CHAR,LOCATE_2,SOUNDEX,SPACE,BIT_LENGTH,CHAR_LENGTH,OCTET_LENGTH,POSITION");
			b.j(GGJ.x, "ABS,ACOS,ASIN,ATAN,ATAN2,CEILING,COS,COT,EXP,FLOOR,LOG,MOD,SIGN,SIN,SQRT,TAN,PI,RAND,DEGREES,LOG10,POWER,RADIANS,ROUND,TRUNCATE");
			b.j(GGJ.Q, "NOW,CURDATE,DAYOFMONTH,DAYOFWEEK,DAYOFYEAR,MONTH,QUARTER,WEEK,YEAR,CURTIME,HOUR,MINUTE,SECOND,TIMESTAMPADD,TIMESTAMPDIFF,DAYNAME,MONTHNAME,CURRENT_DATE,CURRENT_TIME,CURRENT_TIMESTAMP,EXTRACT");
			b.j(GGJ.d, "database");
			b.j(GGJ.Y, true);
			b.j(GGJ.J, true);
			b.j(GGJ.R, true);
			b.j(GGJ.M, new Kql());
			// vzU.p receives its own Kql instance, separate from the one stored under GGJ.M.
			vzU.p(new Kql());
			b.j(GGJ.r, vGv.Y);
			b.j(GGJ.h, false);
			b.j(GGJ.y, false);
			b.j(GGJ.z, false);
			b.j(GGJ.m, "yyyy-MM-dd HH:mm:ss.fff");
			b.j(GGJ.C, new[] { "Server", "Database" });
			b.j(GGJ.I, "*");
			b.j(GGJ.U, true);
			b.j(GGJ.F, "user,password");
			b.j(GGJ.k, false);
			b.j(GGJ.v, true);
			b.j(GGJ.N, new[] { "RefObjectName=BASE_OBJECT_NAME" });
			b.j(GGJ.O, typeof(Kxv));
			b.j(GGJ.u, "FullFunction");
			b.j(GGJ.p, new[] { "FunctionSubstitute", "ReplaceAliasInProjection", "FormulaAlias", "ResolveTableAlias", "WrapSubExpr" });

			/***************************
			* SubClass Replacement List
			 ****************************/
			Gva.Q.Add(new KCi());
			Gva.Q.Add(new KCY());
			Gva.Q.Add(new KCW());
			Gva.Q.Add(new KCx());
			Gva.Q.Add(new KCC());
			Gva.Q.Add(new KCB());
			Gva.Q.Add(new KCd());
			Gva.Q.Add(new KCs());
			Gva.Q.Add(new KCq());
			Gva.Q.Add(new KCz());
			Gva.Q.Add(new KBH());
			Gva.Q.Add(new KBv());
			Gva.Q.Add(new KBG());
			Gva.Q.Add(new KBK());
			Gva.Q.Add(new KBR());
			Gva.Q.Add(new KBl());
			Gva.Q.Add(new KBN());
			Gva.Q.Add(new KBt());
			Gva.Q.Add(new KBO());
			Gva.Q.Add(new KBa());
			Gva.Q.Add(new KBU());
			Gva.Q.Add(new KBm());
			Gva.Q.Add(new KBJ());
			Gva.Q.Add(new KBF());
			Gva.Q.Add(new KBE());
			Gva.Q.Add(new KBP());
			Gva.Q.Add(new KBi());
			Gva.Q.Add(new KBY());
			Gva.Q.Add(new KBW());
			Gva.Q.Add(new KBx());
			Gva.Q.Add(new KBC());
			Gva.Q.Add(new KBB());
			Gva.Q.Add(new KBs());
			Gva.Q.Add(new KBq());
			Gva.Q.Add(new KBz());
		}
	}

	/// <summary>
	/// RY answers with TABLE and SYNONYM, and Rg with VIEW.
	/// </summary>
	internal sealed class Kxv : vaU
	{
		public override string[] RY()
		{
			return new string[]{"TABLE", "SYNONYM"};
		}

		public override string[] Rg()
		{
			return new string[]{"VIEW"};
		}
	}

	internal abstract class KxG
	{
		private GOB converter;

		private readonly KOO text = new KOO();

		protected KxG(GOB b, KxE d)
		{
			converter = b;
			Q = d;
		}

		/// <summary>
		/// Converts b from type code d.A() to target code f, and returns b unchanged when the codes
		/// match or b is null. A source of 6 or 5 must be a DateTime and 17 a TimeSpan; each is
		/// wrapped in a ti carrying the matching flag and then converted further. Source 9 with
		/// target 16 returns the converter's string upper-cased. Targets 3, 14, 10, 11, 12, 15, 8
		/// and 7 use converter methods with zero or false defaults, and any other target goes to
		/// converter.Pl with d.k().
		/// </summary>
		protected object I(object b, GGH d, int f)
		{
			if (f == d.A())
			{
				return b;
			}

			if (null == b)
			{
				return b;
			}

			if ((d.A() == 6))
			{
				if (f == 6)
				{
					// no conversion necessary
					return b;
				}

				ti stamp = new ti((DateTime)b);
				stamp.ux(ti.f);
				b = stamp;
			}
			else if (d.A() == 5)
			{
				if (f == 5)
				{
					// no conversion necessary
					return b;
				}

				ti stamp = new ti((DateTime)b);
				stamp.ux(ti.l);
				b = stamp;
			}
			else if (d.A() == 17)
			{
				if (f == 17)
				{
					// no conversion necessary
					return b;
				}

				// With source 17 and target 9, the ticks become a ti that falls through the switch
				// into converter.Pl(stamp, 9, d.k(), null).
				ti stamp = new ti(((TimeSpan)b).Ticks);
				stamp.ux(ti.t);
				b = stamp;
			}
			else if (d.A() == 9)
			{
				if (f == 16)
				{
					string s = (string) converter.Pl(b, 16, 0, null);
					// A null conversion result stays null.
					return s?.ToUpper();
				}
			}

			switch (f)
			{
				case 3:
					return converter.ls(b, false);
				case 14:
					return converter.ld(b, 0);
				case 10:
					return converter.wZ(b, 0);
				case 11:
					return converter.wh(b, 0);
				case 12:
					return converter.wQ(b, 0L);
				case 15:
					return converter.lX(b, 0f);
				case 8:
					return converter.lP(b, 0d);
				case 7:
					return converter.lK(b, zero);
			}

			return converter.Pl(b, f, d.k(), null);
		}

		/// <summary>
		/// Default passed when converting to target 7.
		/// </summary>
		private static readonly decimal zero = 0;

		/// <summary>
		/// Set from d by the constructor.
		/// </summary>
		protected internal KxE Q;

		protected internal abstract KxE BQ();
	}
}

#pragma warning restore 1591
