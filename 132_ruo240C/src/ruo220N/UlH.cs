/*
 * The base for login handshakes over a UeD connection. DV sends a prelogin packet (type 18) and
 * parses the reply into UlM. De then reads the server's answer for option 1 into settings.h. w
 * builds a login record with UYa.V and sends it as type 16. q rejects error responses and applies
 * environment changes to settings. w(Uln) starts the TLS exchange by calling rO.
 */
using System;

namespace ruo220N
{
	internal abstract class UlH
	{
		protected internal readonly UeD dao;
		protected internal readonly Uei dap;
		protected internal UlF G;

		protected internal readonly int m = 16;
		protected internal readonly int C = 0;

		protected internal UlH(UeD connection, Uei owner)
		{
			dao = connection;
			dap = owner;
			G = 0;
		}

		internal abstract void Ob();
		internal abstract void OI();

		protected internal virtual void De(UlM preLogin, UHn settings)
		{
			nVO<PreloginOption> options = preLogin.R().h();
			try
			{
				while (options.MoveNext())
				{
					PreloginOption rr = options.Current;
					// Only option type 1 is examined, and the loop stops at the first such option
					// that has a payload.
					if (((byte)1) != rr.m)
					{
						continue;
					}
					if (rr.G == null)
					{
						continue;
					}
					byte rd = ((byte[])rr.G)[0];

					// A reply of 0 or 2 fails when settings.h already asks for encryption. A reply
					// of 1 or 3 sets settings.h to true.
					if (((byte)0) == rd)
					{
						if (settings.h)
						{
							throw UYk.f("sendPreLogin", "The server is not capable of encryption.", new object[0]);
						}
					}
					else if (((byte)1) == rd)
					{
						settings.h = true;
					}
					else if (((byte)2) == rd)
					{
						if (settings.h)
						{
							throw UYk.f("sendPreLogin", "The server is not capable of encryption.", new object[0]);
						}
					}
					else if (((byte)3) == rd)
					{
						settings.h = true;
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
		/// Any error token makes the login fail, with the messages joined and the last error's N
		/// field as the name. Change type 20 raises RoutingException.
		/// </summary>
		protected internal void q(UOn response, UHn settings)
		{
			UFj.U<Uwp>(dao.G, dao.T, 227, response.det, 3);

			if (response.des.Sy() > 0)
			{
				nDj s = new nDj();
				string ss = "";
				nVO<Uwi> errors = response.des.h();
				try
				{
					while (errors.MoveNext())
					{
						Uwi ti = errors.Current;
						if (s.K() > 0)
						{
							s.yl(Sc.l);
						}
						ss = ti.N;
						s.yl(ti.y);
					}
				}
				finally
				{
					if (errors != null)
					{
						((IDisposable)errors).Dispose();
					}
				}
				String st = "sendLogin7Record", tt = "Failed to login '{0}', {1}";
				object[] tr = new object[2];
				tr[0] = ss;
				tr[1] = s.ToString();

				throw UYk.f(st, tt, tr);
			}

			nVO<Uwp> changes = response.det.h();
			try
			{
				while (changes.MoveNext())
				{
					Uwp sw = changes.Current;
					if (sw.K == 7)
					{
						byte[] b = (byte[])sw.J;
						byte[] b1 = new byte[8];
						// The value is right-aligned into 8 bytes before USF.L reads it. For
						// example, a 5-byte value lands at indices 3 to 7, with zeros at 0 to 2.
						int z = b1.Length - b.Length;
						for (int i1 = 0; i1 < b.Length; ++i1)
						{
							b1[i1 + z] |= b[i1];
						}

						settings.G = USF.L(b1, 0);
					}
					else if (sw.K == 1)
					{
						// The previous L is kept in dau before the new string replaces it.
						settings.dau = settings.L;
						settings.L = (string)sw.J;
					}
					else if (sw.K == 20)
					{
						UFz qw = (UFz)sw.J;
						throw new RoutingException(qw.j, qw.b, qw.f);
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

			settings.k = response.m.dep;

			// F comes from deu only when deu exists, k is at least UYa.O and B is not -1.
			// Otherwise F is -1.
			if (response.deu != null && settings.k >= UYa.O && (response.deu.B() != -1))
			{
				settings.F = response.deu.B();
			}
			else
			{
				settings.F = -1;
			}
		}

		protected internal USe w(UHn settings, UeD connection, byte[] sspiData)
		{
			byte optionFlags1 = 224;
			byte optionFlags2 = 3;
			if (sspiData != null)
			{
				// Bit 128 of the second flag byte is added only when SSPI data is passed.
				optionFlags2 |= 128;
			}
			byte typeFlags = (byte)(Sc.Cf("ReadOnly", settings.JJ) ? 32 : 0);
			byte[] featureExt = null;
			// With dbh set, a feature block is built from byte 4, a 1 written by Uwt.B, byte 1 and
			// then 255.
			if (settings.dbh)
			{
				USz ext = new USz();
				ext.yu(4);
				Uwt.B(ext, 1L);
				ext.yu(1);
				ext.yu(255);
				featureExt = ext.ry();
			}

			USz t = new USz();
			UYa.V(t, settings.k, (long)settings.dbd, 0L, 0L, 0L, optionFlags1, optionFlags2, typeFlags, featureExt, 0L, new byte[4], "",
				settings.f, settings.J, (settings.O != null ? settings.O : ""), settings.i, settings.U, settings.N, settings.L, new byte[6], sspiData);

			// Sent as packet type 16. The returned stream is the server's response to be parsed.
			USe t_2 = connection.m(t.ry(), (short)16);

			return t_2;
		}

		protected internal virtual UlM DV(UeD a, bool d)
		{
			// Five option headers follow, each a type byte plus two big-endian shorts, and then
			// 255. The headers take 5 times 5 plus 1, which is 26 bytes. So the payloads sit at 26
			// (6 bytes: m and C), 32 (1 byte), 33 (1 byte), 34 (4 bytes) and 38 (1 byte).
			USz t = new USz();
			t.yu(0);
			t.yI(26);
			t.yI(6);
			t.yu(1);
			t.yI(32);
			t.yI(1);
			t.yu(2);
			t.yI(33);
			t.yI(1);
			t.yu(3);
			t.yI(34);
			t.yI(4);
			t.yu(4);
			t.yI(38);
			t.yI(1);
			t.yu(255);
			t.yk(m);
			t.yI(C);

			// d chooses 1 or 0 as the one-byte payload of option 1.
			if (d)
			{
				t.yu(1);
			}
			else
			{
				t.yu(0);
			}
			t.yu(0);
			t.yk(1);
			t.yu(0);
			USe q = (USe)a.m(t.ry(), (short)18);
			UlM t_2 = new UlM(q);

			return t_2;
		}

		protected internal void w(Uln a)
		{
			a.rO();
		}
	}
}
