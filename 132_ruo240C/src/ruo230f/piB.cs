/*
 * Carries out the pre-login and login exchange for a connection. DT builds the pre-login packet,
 * Do reads the server's encryption answer into the settings, t runs the secure-channel setup and
 * rewraps its failure, and d builds the login packet. V applies the login response: it throws on
 * any error, and otherwise records environment changes and the server version. F and s are the
 * fixed values written first in the pre-login data.
 */
using System;
using CByte = System.Byte;

namespace ruo230f
{
	internal abstract class piB
	{
		protected internal readonly pad k;

		protected internal readonly ptV n;

		protected internal readonly int F = 16;

		protected internal readonly int s = 0;

		protected internal piG M;

		internal abstract void jf();

		internal abstract void jN();

		protected internal piB(pad b, ptV c)
		{
			this.k = b;
			this.n = c;
			this.M = default(piG);
		}

		protected internal virtual void Do(piq b, pNd c)
		{
			// Only the first option with A equal to 1 and non-null data is examined, since the
			// loop breaks after it. Its first byte decides: 0 fails if c.s is already set, 1 and 3
			// set c.s, 2 fails if c.s or c.k is set.
			paL.Q(this.k.d, b.g());
			peG<piw> options = null;
			try
			{
				options = b.g().O();
				while (options.MoveNext())
				{
					piw option = options.get_Current();
					if (1 != option.A)
					{
						continue;
					}
					if (null == option.c)
					{
						continue;
					}
					CByte encryption = ((CByte[])option.c)[0];
					if (0 == encryption)
					{
						if (c.s)
						{
							throw prh.M("sendPreLogin", "The server is not capable of encryption.", new object[0]);
						}
					}
					else if (1 == encryption)
					{
						c.s = true;
					}
					else if (2 == encryption)
					{
						if (c.s || c.k)
						{
							throw prh.M("sendPreLogin", "The server is not capable of encryption.", new object[0]);
						}
					}
					else if (3 == encryption)
					{
						c.s = true;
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

		protected internal void V(poq b, pNd c)
		{
			paL.k(this.k.d, b);
			peh messages = new peh();
			string errorSource = "";
			peG<poX> errors = b.r.O();
			try
			{
				while (errors.MoveNext())
				{
					poX error = errors.get_Current();
					// Messages are joined with qr.awo, and errorSource keeps the V of the last
					// error seen.
					if (messages.h() > 0)
					{
						messages.aa(qr.awo);
					}
					errorSource = error.V;
					messages.aa(error.n);
				}
			}
			finally
			{
				if (errors != null)
				{
					((IDisposable)errors).Dispose();
				}
			}
			if (b.r.Ec() > 0)
			{
				string methodName = "sendLogin7Record";
				string message = "Failed to login '{0}', {1}";
				object[] args = new object[]
				{
					errorSource,
					messages.ToString()
				};
				throw prh.M(methodName, message, args);
			}
			peG<poc> envChanges = b.Y.O();
			try
			{
				while (envChanges.MoveNext())
				{
					poc envChange = envChanges.get_Current();
					if (7 == envChange.s)
					{
						byte[] raw = (byte[])envChange.h;
						byte[] padded = new byte[8];
						// The raw value is right-aligned into 8 bytes before pYe.h reads it, e.g.
						// 4 raw bytes land in positions 4 to 7 behind zeros.
						int offset = padded.Length - raw.Length;
						for (int i = 0; i < raw.Length; i++)
						{
							padded[i + offset] = raw[i];
						}
						c.e = pYe.h(padded, 0);
					}
					else if (1 == envChange.s)
					{
						// The previous c.H is saved in c.ebh before it is replaced.
						c.ebh = c.H;
						c.H = (string)envChange.h;
					}
					else if (20 == envChange.s)
					{
						pre routing = (pre)envChange.h;
						// A type-20 change ends login by throwing pij with the routing fields.
						throw new pij(routing.m, routing.r, routing.F);
					}
				}
			}
			finally
			{
				if (envChanges != null)
				{
					((IDisposable)envChanges).Dispose();
				}
			}
			c.d = b.h.ehu;
			// ebt falls back to -1 when no C data arrived, when the version in c.d is below phX.B,
			// or when C reports -1.
			if (b.C == null || c.d < phX.B || -1 == b.C.y())
			{
				c.ebt = -1;
			}
			else
			{
				c.ebt = b.C.y();
			}
		}

		protected internal pYL d(pNd b, pad c, byte[] f)
		{
			byte optionFlags1 = 224;
			byte optionFlags2 = 3;
			if (f != null)
			{
				// Setting bit 128 in the second flags byte marks that f is supplied.
				optionFlags2 |= 128;
			}
			byte typeFlags = (byte)(qr.cj("ReadOnly", b.vi) ? 32 : 0);
			byte[] featureExtension = null;
			if (b.ebs)
			{
				pYV featureWriter = new pYV();
				featureWriter.ab(4);
				phG.e(featureWriter, 1L);
				featureWriter.ab(1);
				featureWriter.ab(255);
				featureExtension = featureWriter.mT();
			}
			long timezone = 0L;
			byte[] clientLcid = new byte[4];
			string hostName = "";
			string userName = b.M;
			string password = b.v;
			string appName = (b.S != null) ? b.S : "";
			string serverName = b.i;
			string clientInterfaceName = b.B;
			string language = b.r;
			string database = b.H;
			byte[] clientId = new byte[6];
			pYV loginWriter = new pYV();
			phX.y(loginWriter, b.d, b.g, 0L, 0L, 0L, optionFlags1, optionFlags2, typeFlags, featureExtension, timezone, clientLcid, hostName, userName, password, appName, serverName, clientInterfaceName, language, database, clientId, f);
			byte[] tds = loginWriter.mT();
			pYL result = c.k(tds, 16);
			return result;
		}

		protected internal virtual piq DT(pad b, bool c)
		{
			// The option table is five entries of a type byte plus 2-byte offset and length (25
			// bytes), ended by 255, so data starts at 26. The data is F in 4 bytes plus s in 2 at
			// offset 26, the c flag at 32, a zero at 33, the value 1 in 4 bytes at 34, and a zero
			// at 38, matching the offsets written.
			pYV writer = new pYV();
			writer.ab(0);
			writer.qo(26);
			writer.qo(6);
			writer.ab(1);
			writer.qo(32);
			writer.qo(1);
			writer.ab(2);
			writer.qo(33);
			writer.qo(1);
			writer.ab(3);
			writer.qo(34);
			writer.qo(4);
			writer.ab(4);
			writer.qo(38);
			writer.qo(1);
			writer.ab(255);
			writer.qp(this.F);
			writer.qo(this.s);
			if (c)
			{
				writer.ab(1);
			}
			else
			{
				writer.ab(0);
			}
			writer.ab(0);
			writer.qp(1);
			writer.ab(0);
			pYL packet = b.k(writer.mT(), 18);
			piq result = new piq(packet);
			return result;
		}

		protected internal void t(piX b)
		{
			try
			{
				// Any failure in mH is rethrown through prh.M with the original message appended.
				b.mH();
			}
			catch (Exception ex)
			{
				string methodName = "sendPreLogin";
				string message = "The driver could not establish a secure connection to SQL Server by using Secure Sockets Layer (SSL) encryption. {0}";
				object[] args = new object[]
				{
					ex.Message
				};
				throw prh.M(methodName, message, args);
			}
		}
	}
}
